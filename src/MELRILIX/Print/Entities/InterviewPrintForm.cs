using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A data-entry (interview) form of the data-entry listing: the form occurrence with the boxes
    /// entered on it and the form it is attached to.
    /// </summary>
    public class InterviewPrintForm : IPrintForm
    {
        /// <summary>Takes the identity of <paramref name="form"/> (name, number, unit, entity, sheet).</summary>
        public InterviewPrintForm(PrintForm form)
        {
            Name = form.Name;
            MenuName = form.MenuName;
            LongMenuName = form.LongMenuName;
            FormNumber = form.FormNumber;
            FormType = form.FormType;
            UnitCode = form.UnitCode;
            CurrentEntity = form.CurrentEntity;
            CurrentSheet = form.CurrentSheet;
            LiteFileName = form.LiteFileName;
            LetterTemplateGUID = form.LetterTemplateGUID;
            LetterGUID = form.LetterGUID;
            FieldInfo = new List<DataEntryString>();
        }

        public string Name { get; set; }

        public string MenuName { get; set; }

        public string LongMenuName { get; set; }

        public ushort FormNumber { get; set; }

        public PrintFormType FormType { get; set; }

        public string UnitCode { get; set; }

        public uint CurrentEntity { get; set; }

        public int CurrentSheet { get; set; }

        public string LiteFileName { get; set; }

        public string LetterTemplateGUID { get; set; }

        public string LetterGUID { get; set; }

        public bool WaterMarkVoucher { get; set; }

        /// <summary>The form this occurrence is attached to; null when it stands alone.</summary>
        public AttachForm AttachFormInfo { get; set; }

        /// <summary>The entered boxes, in box order.</summary>
        public List<DataEntryString> FieldInfo { get; set; }
    }
}
