using System;

namespace MELRILIX.Print.Entities
{
    /// <summary>The return's options sent with a correspondence (letter) request.</summary>
    public class CorrespondenceReturnOptions
    {
        public Guid returnID { get; set; }

        public bool SysVarsIsInternalMode { get; set; }

        public bool IsLetterMasked { get; set; }
    }
}
