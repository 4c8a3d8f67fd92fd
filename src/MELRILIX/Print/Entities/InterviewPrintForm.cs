using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A data-entry (interview) form of the data-entry listing: a print form (the form occurrence,
    /// printed like any other form) with the boxes entered on it and the form it is attached to.
    /// </summary>
    public class InterviewPrintForm : PrintForm
    {
        /// <summary>Takes every property of <paramref name="form"/>.</summary>
        public InterviewPrintForm(PrintForm form)
            : base(form)
        {
            FieldInfo = new List<DataEntryString>();
        }

        /// <summary>The form this occurrence is attached to; null when it stands alone.</summary>
        public AttachForm AttachFormInfo { get; set; }

        /// <summary>The entered boxes, in box order.</summary>
        public List<DataEntryString> FieldInfo { get; set; }
    }
}
