namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Enumeration of field format types.
    /// </summary>
    public enum FieldFormatType
    {
        /// <summary>
        /// Show field in in percentage format without decimal.
        /// </summary>
        FORMS_TYPE_FXPERCENT = 80, 

        /// <summary>
        /// Show field value in floating point format.
        /// </summary>
        FORMS_TYPE_FXFLOAT = 0x30,
        
        /// <summary>
        /// Show field value in fixed point format.
        /// </summary>
        UFMT_NUMBER = 0x10,
        
        /// <summary>
        /// Show field value in percentage format.
        /// </summary>
        FMT_PERCENT = 0x25,
        
        /// <summary>
        /// Show field value in currency format with dollar sign.
        /// </summary>
        FMT_DOLLAR = 0x24,
        
        /// <summary>
        /// Show field value in number format with comma delimuter
        /// </summary>
        FMT_NUMBER = 0x23,
        
        /// <summary>
        /// Show field value in pennies format with comma delimeter.
        /// </summary>
        FORMS_PENNIES_TYPE = 0x24,

        /// <summary>
        /// Display as Australian Tax File Number
        /// </summary>
        FORMS_TYPE_FX_AUS_TFN = 84,
        
        /// <summary>
        /// Display as Australian Business Number
        /// </summary>
        FORMS_TYPE_FX_AUS_ABN = 77,

        /// <summary>
        /// Display as Australian Tax Agent Number
        /// </summary>
        FORMS_TYPE_FX_AUS_TAN = 81,
        
        /// <summary>
        /// Display as Australian Client Reference Number
        /// </summary>
        FORMS_TYPE_FX_AUS_CRN = 85,

        /// <summary>
        /// Show field value in enumeration format.
        /// </summary>
        FORMS_TYPE_FXENUM = 69,
        
        /// <summary>
        /// Show field value in string format.
        /// </summary>
        FORMS_TYPE_FXSTRING = 49,
        
        /// <summary>
        /// Show field value in SSN format.
        /// </summary>
        FORMS_TYPE_FXSSNUMBER = 50,
        
        /// <summary>
        /// Show field value in tax id format.
        /// </summary>
        FORMS_TYPE_FXTAXID = 51,
        
        /// <summary>
        /// Show field value in string mmdd format.
        /// </summary>
        FORMS_TYPE_FXSTRING_MMDD = 52,
        
        /// <summary>
        /// Show field value in string mmyy format.
        /// </summary>
        FORMS_TYPE_FXSTRING_MMYY = 53,
        
        /// <summary>        
        /// Show field value in string mmddyy format.
        /// </summary>
        FORMS_TYPE_FXSTRING_MMDDYY = 56,
        
        /// <summary>
        /// Show field as Australian Date String in dd-mm-yy format
        /// </summary>
        FORMS_TYPE_FX_AUS_STR_MMDDYY = 75,
        
        /// <summary>
        /// Show field value in long string format.
        /// </summary>
        FORMS_TYPE_FXLONGSTRING = 54,
        
        /// <summary>
        /// Show field value in work sheet format.
        /// </summary>
        FORMS_TYPE_FXWORKSHEET = 55,
        
        /// <summary>
        /// Show field as Australian Date String in dd-mm format
        /// </summary>
        FORMS_TYPE_FX_AUS_STRING_MMDD = 74,

        /// <summary>
        /// Show field value in paragraph format.
        /// </summary>
        FORMS_TYPE_FXSTRING_PARAGRAPH = 57,
        
        /// <summary>
        /// Show field as Australian Date dd-Mon-yyyy
        /// </summary>
        FORMS_TYPE_FX_AUS_DATE = 79,
        
        /// <summary>
        /// Show field as Australian Date dd-Mon-yy
        /// </summary>
        FORMS_TYPE_FX_AUS_DATE_SHORT = 82,
        
        /// <summary>
        /// Show field value in date format.
        /// </summary>
        FORMS_TYPE_FXDATE = 65,
        
        /// <summary>
        /// Show field value in short date format.
        /// </summary>
        FORMS_TYPE_FXDATESHORT = 71
    }
}
