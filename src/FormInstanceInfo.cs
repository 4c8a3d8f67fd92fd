/*
 * Carries the result of PrintUtility.GetAbsoluteBoxNumber: the form number and name, plus the box,
 * sheet and entity of the matching link occurrence, or the passed-in box and sheet with entity 1
 * when none matched.
 */
namespace MELRILIX.Print.Printing.Classes
{
    public class FormInstanceInfo
    {
        public FormInstanceInfo()
        {
            Form = 0;
            FormName = string.Empty;
            Sheet = 0;
            Box = 0;
            AliasFormNumber = 0;
            AliasFormName = string.Empty;
        }

        public ushort Form
        {
            get;
            set;
        }

        public string FormName
        {
            get;
            set;
        }

        public int Sheet
        {
            get;
            set;
        }

        public short Box
        {
            get;
            set;
        }

        public ushort AliasFormNumber
        {
            get;
            set;
        }

        public string AliasFormName
        {
            get;
            set;
        }

        /// <summary>
        /// Left at 0 by the constructor; GetAbsoluteBoxNumber sets it only when both its view
        /// binder and view meta exist.
        /// </summary>
        public uint Entity
        {
            get;
            set;
        }
    }
}
