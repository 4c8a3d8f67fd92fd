using System.Collections.Generic;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Core
{
    /// <summary>A return's transmittal entries by the transmittal report (special form) that prints them.</summary>
    public class TransmittalMap : Dictionary<SpecialFormType, TransmittalData>
    {
    }
}
