using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    public static class FormattingHelper
    {
        /// <summary>
        /// The "X out" text of a field: the field's format with every character position shown as
        /// X, so a form can be printed to show where each field's data goes.
        /// </summary>
        public static string GetXoutFormattedValue(FieldProperties fieldProperties)
        {
            switch (fieldProperties.DataType)
            {
                case DataType.Check:
                    return "X";
                case DataType.SocialSecurityNumber:
                    return "XXX-XX-XXXX";
                case DataType.PhoneNumber:
                    return "(XXX) XXX-XXXX";
                case DataType.Money:
                    return "XXX,XXX,XXX";
                case DataType.Float:
                    return "XXXXXXX.XX";
                case DataType.Percent:
                    return "XXX.XX%";
                default:
                    return "XXXXXXXXXX";
            }
        }
    }
}
