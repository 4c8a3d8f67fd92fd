// Stands in for the product's tax UI: the options of each open return.
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.UI.Entities
{
    public class ReturnOptions
    {
        /// <summary>True while the return is being printed.</summary>
        public bool PrintModeOn { get; set; }
    }

    public static class ReturnOptionsMap
    {
        private static readonly Dictionary<IReturn, ReturnOptions> Options = new Dictionary<IReturn, ReturnOptions>();

        public static void AddReturn(IReturn taxReturn, ReturnOptions options)
        {
            lock (Options)
            {
                Options[taxReturn] = options;
            }
        }

        public static void RemoveReturn(IReturn taxReturn)
        {
            lock (Options)
            {
                Options.Remove(taxReturn);
            }
        }
    }
}
