using MELRILIX.Print.FxControlLibrary.Lite;
using System.Windows;
using System.Windows.Controls;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Provide a set of constant for control canvas layers.
    /// </summary>
    public static class ControlCanvasLayer
    {
        /// <summary>
        /// Constant of watermark canvas layer inde.
        /// </summary>
        public const int WaterMark = 0;

        /// <summary>
        /// Constant of header canvas layer index.
        /// </summary>
        public const int Header = 1;

        /// <summary>
        /// Constant of footer canvas layer index.
        /// </summary>
        public const int Footer = 2;

        /// <summary>
        /// Constant of page number canvas layer index.
        /// </summary>
        public const int PageNumber = 3;       
        
    }
}
