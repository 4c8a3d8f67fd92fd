using System;
using System.Diagnostics.CodeAnalysis;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Container for objects used to access the Fx framework.
    /// </summary>
    public class PrintFxContextHelper : IDisposable
    {
        /// <summary>
        /// Fx Context object
        /// </summary>
        /// <value>The fx context.</value>
        public PrintFxContext FxContext { get; private set; }

        /// <summary>
        /// Sets the print context.
        /// </summary>
        /// <param name="taxReturn">The tax return.</param>
        /// <param name="organizerReturn"></param>
        /// <param name="isServerPrint"></param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void SetPrintContext(IReturn taxReturn, IReturn organizerReturn, bool isServerPrint)
        {
            // A null return leaves FxContext unset, so callers must allow for a null FxContext
            // afterwards.
            if (taxReturn == null)
            {
                return;
            }

            FxContext = new PrintFxContext(taxReturn.GetTaxSystem());
            var returnManager = new ReturnManager(FxContext);
            // Print mode is switched on before the manager is attached to the context and
            // initialised with the return.
            returnManager.GetOptions().PrintModeOn = true;
            returnManager.IsServerModeOn = isServerPrint;
            FxContext.SetReturnManager(returnManager);
            // Initialisation comes last, after the options, server mode and context link are in
            // place.
            returnManager.ReInitAfterCalc(taxReturn);

            if (organizerReturn != null)
            {
                // The organizer return is mapped to the same options object, so it also sees print
                // mode.
                ReturnOptionsMap.AddReturn(organizerReturn, returnManager.GetOptions());
            }
        }

        #region Dispose Handling

        private bool _alreadyDisposed = false;

        /// <summary>
        /// Release allocated resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <param name="reallyDispose">if set to <c>true</c> [really dispose].</param>
        /// </summary>
        protected virtual void Dispose(bool reallyDispose)
        {
            // We're being asked to release resources
            if (!_alreadyDisposed)
            {
                // With no context, this returns before the flag below is set, so a later call
                // checks again.
                if (FxContext == null)
                {
                    return;
                }

                // Disposing the context also disposes the return manager it owns.
                FxContext.Dispose();
                FxContext = null;
            }

            // Tracking has to be done outside of the if (!_alreadyDisposed) because this
            // method can be called multiple times.  So set here for clarity.
            _alreadyDisposed = true;
        }

        #endregion
    }
}
