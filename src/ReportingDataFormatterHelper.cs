/*
 * Turns raw report field values into display strings according to a control block's format code or
 * a DataFormator value. The two control-block entry points pass the block's format and decimal
 * count to private Format overloads that share one switch. They differ only in where upper-casing
 * comes from: sysVars._curUpper for parameter blocks, or the block's Uppercase flag for form-field
 * blocks. Numeric codes go through FormatNumericData, text codes get '=' marker handling and
 * casing, and date codes become month/day/year text. FormatFixedFieldData then pads a formatted
 * value to a fixed width.
 */
using System;
using System.Text;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    public partial class ReportingDataFormatterHelper
    {
        /// <summary>
        /// Parameter blocks have no case flag of their own, so upper-casing follows the system
        /// variable _curUpper.
        /// </summary>
        public static string DataFormatforFixedParameterControlBlock(object value, FixedParameterControlBlock cb, SystemVariable sysVars, bool newPage)
        {
            return Format(value, cb.Format, sysVars, cb.Ndec, newPage);
        }

        /// <summary>
        /// Form-field blocks upper-case text only when their Uppercase field is the character 'Y';
        /// any other character leaves the casing unchanged.
        /// </summary>
        public static string DataFormatforFixedFormFieldControlBlock(object value, FixedFormFieldControlBlock cb, SystemVariable sysVars, bool newPage)
        {
            return Format(value, cb.Format, sysVars, cb.Ndec, newPage, cb.Uppercase == 'Y');
        }

        /// <summary>
        /// Returns an empty string for a null value or for a default-case value that is neither a
        /// StringField nor a DoubleField.
        /// </summary>
        private static string Format(Object value, byte format, SystemVariable sysVars, int nDec, bool newPage)
        {
            var displayText = string.Empty;
            if (value != null)
            {
                // Only codes 37 and 80 are treated as percentages; the other numeric codes use the
                // same call with percentage false.
                bool percentage = format == 37 || format == 80;
                switch (format)
                {
                    case 16:
                    case 36:
                    case 37:
                    case 48:
                    case 80:
                        // Convert.ToUInt16 throws OverflowException when nDec is negative or above
                        // 65535, so the block's decimal count must fall in that range.
                        displayText = FormatNumericData(sysVars, value, Convert.ToUInt16(nDec), percentage);
                        break;
                    case 49:
                        // Code 49 requires a StringField value; any other type makes this cast
                        // throw.
                        string strValue = ((StringField)value).ToString();
                        int equalIndex = strValue.IndexOf('=');
                        int size = strValue.Length;

                        // Only the first '=' is examined, and one at the very end is left alone
                        // (for example, "abc=" stays). "=Name" loses the '=' to give "Name", and
                        // "a==B" loses both to give "aB". "x=5", or "a==5", is cut at the '=' to
                        // give "x" or "a", while "a= b" stays unchanged because a space follows.
                        if (equalIndex != -1 && equalIndex + 1 < size)
                        {
                            if (Char.IsLetter(strValue[equalIndex + 1]))
                            {
                                strValue = strValue.Remove(equalIndex, 1);
                            }
                            else if (strValue[equalIndex + 1] == '=' && equalIndex + 2 < size && Char.IsLetter(strValue[equalIndex + 2]))
                            {
                                strValue = strValue.Remove(equalIndex, 2);
                            }
                            else if (strValue[equalIndex + 1] != ' ' && equalIndex + 1 < size)
                            {
                                strValue = strValue.Remove(equalIndex);
                            }
                        }
                        // When _curUpper is positive the whole string is upper-cased, and the
                        // new-page capitalisation below is skipped.
                        if (sysVars._curUpper > 0)
                        {
                            displayText = strValue.ToUpper();
                        }
                        else
                        {
                            displayText = strValue;

                            if (newPage)
                            {
                                if (!string.IsNullOrEmpty(displayText) && Char.IsLetter(displayText[0]))
                                {
                                    StringBuilder builder = new StringBuilder(displayText);
                                    // The replace is limited to index 0 with length 1, so only the
                                    // first character changes; "amount due" becomes "Amount due"
                                    // and the later 'a' is untouched.
                                    builder.Replace(displayText[0], Char.ToUpper(displayText[0]), 0, 1);
                                    displayText = builder.ToString();
                                }
                            }
                        }
                        break;
                    case 65:
                    case 71:
                        // Date codes require an IntField. The integer is converted by
                        // DateConversion.ConvertJulianToGregorian and written as a two-digit month
                        // and day with a four-digit year.
                        IntField dateValue = (IntField)value;
                        int inputDate = dateValue.Value;
                        displayText = String.Format("{0:MM/dd/yyyy}", DateConversion.ConvertJulianToGregorian(inputDate));
                        break;
                    default:
                        // Unlisted codes fall back to plain text: a StringField's ToString, or a
                        // DoubleField's raw _value with no decimal or percentage handling.
                        if (value is StringField)
                        {
                            displayText = ((StringField)value).ToString();
                        }
                        else if (value is DoubleField)
                        {
                            DoubleField number = (DoubleField)value;
                            displayText = number._value.ToString();
                        }
                        break;
                }
            }
            return displayText;
        }

        /// <summary>
        /// Same logic as the overload above, except that upper-casing is decided by the upperCase
        /// argument rather than sysVars._curUpper.
        /// </summary>
        private static string Format(Object value, byte format, SystemVariable sysVars, int nDec, bool newPage, bool upperCase)
        {
            var displayText = string.Empty;
            if (value != null)
            {
                bool percentage = format == 37 || format == 80;
                switch (format)
                {
                    case 16:
                    case 36:
                    case 37:
                    case 48:
                    case 80:
                        displayText = FormatNumericData(sysVars, value, Convert.ToUInt16(nDec), percentage);
                        break;
                    case 49:
                        string strValue = ((StringField)value).ToString();
                        int equalIndex = strValue.IndexOf('=');
                        int size = strValue.Length;

                        if (equalIndex != -1 && equalIndex + 1 < size)
                        {
                            if (Char.IsLetter(strValue[equalIndex + 1]))
                            {
                                strValue = strValue.Remove(equalIndex, 1);
                            }
                            else if (strValue[equalIndex + 1] == '=' && equalIndex + 2 < size && Char.IsLetter(strValue[equalIndex + 2]))
                            {
                                strValue = strValue.Remove(equalIndex, 2);
                            }
                            else if (strValue[equalIndex + 1] != ' ' && equalIndex + 1 < size)
                            {
                                strValue = strValue.Remove(equalIndex);
                            }
                        }
                        // A true flag upper-cases everything and skips the new-page capitalisation
                        // of the first letter.
                        if (upperCase)
                        {
                            displayText = strValue.ToUpper();
                        }
                        else
                        {
                            displayText = strValue;

                            if (newPage)
                            {
                                if (!string.IsNullOrEmpty(displayText) && Char.IsLetter(displayText[0]))
                                {
                                    StringBuilder builder = new StringBuilder(displayText);
                                    builder.Replace(displayText[0], Char.ToUpper(displayText[0]), 0, 1);
                                    displayText = builder.ToString();
                                }
                            }
                        }
                        break;
                    case 65:
                    case 71:
                        IntField dateValue = (IntField)value;
                        int inputDate = dateValue.Value;
                        displayText = String.Format("{0:MM/dd/yyyy}", DateConversion.ConvertJulianToGregorian(inputDate));
                        break;
                    default:
                        if (value is StringField)
                        {
                            displayText = ((StringField)value).ToString();
                        }
                        else if (value is DoubleField)
                        {
                            DoubleField number = (DoubleField)value;
                            displayText = number._value.ToString();
                        }
                        break;
                }
            }
            return displayText;
        }

        /// <summary>
        /// we retrieved value from the Output Form, we have to apply the same formatting as legacy rating on it.
        /// </summary>
        /// <returns>formated number</returns>
        public static string Format(Object value, DataFormator formattype, SystemVariable sysVars)
        {
            // Enum values not handled by the switch, as well as a None value of another type,
            // return an empty string.
            var displayText = string.Empty;
            switch(formattype) 
            {
                case DataFormator.Commas:
                case DataFormator.Pennies:
                case DataFormator.NegBracket:
                    // Commas, Pennies and NegBracket all make the identical call with zero
                    // decimals and no percentage; the enum value itself is not passed on.
                    displayText = FormatNumericData(sysVars, value, 0, false);
                    break;
                case DataFormator.UpperCase:
                    // UpperCase requires value to be a plain string rather than a StringField, and
                    // casing again follows sysVars._curUpper.
                    displayText = sysVars._curUpper > 0d ? ((string)value).ToUpper() : (string)value;
                    break;
                case DataFormator.None:
                    if (value is StringField)
                    {
                        displayText = ((StringField)value).ToString();
                    }
                    else if (value is DoubleField)
                    {
                        DoubleField number = (DoubleField)value;
                        displayText = number._value.ToString();
                    }

                    break;
            }

            return displayText;
        }

        /// <summary>
        /// Numeric data is right-aligned by padding on the left, and text is left-aligned by
        /// padding on the right. For example, "42" with width 5 gives "   42" and "AB" gives "AB
        /// ". Data longer than paddingLen is returned unchanged rather than cut, and a negative
        /// paddingLen throws ArgumentOutOfRangeException.
        /// </summary>
        public static string FormatFixedFieldData(string data, bool isNumeric, int paddingLen)
        {
            string stringToDisplay;
            if (isNumeric)
            {
                stringToDisplay = data.PadLeft(paddingLen, ' ');
            }
            else
            {
                stringToDisplay = data.PadRight(paddingLen, ' ');
            }
            return stringToDisplay;
        }
    }
}
