// Stands in for the product's exception library (Melrilix.ProSystemFx.PfxExceptions): the application exception and the policy that logs an exception and says whether to rethrow it, handed on to the print module's own policy.
using System;
using MELRILIX.Print.ShellServices;

namespace Melrilix.ProSystemFx.PfxExceptions
{
    public class PfxApplicationException : Exception
    {
        public PfxApplicationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public static class PfxExceptionPolicy
    {
        /// <summary>Logs the exception; true when the caller must rethrow it.</summary>
        public static bool HandleApplicationException(Exception exception)
        {
            return PrintExceptionHelper.HandleApplicationException(exception);
        }
    }
}
