namespace MELRILIX.Print.DataAccess
{
    /// <summary>
    /// Control bytes of a diagnostic or transmittal text block (the TransBlock data of the print
    /// offset data). Every other byte is text, with CR LF for a line break. DocumentBase reads a
    /// control byte and then its parameters: a field byte is followed by an 11-byte
    /// FixedFormFieldControlBlock, FBID_FIXEDPARAM by a 4-byte FixedParameterControlBlock and
    /// FBID_NEWLINE by the new line's margin. 0x1A is the separate end-of-block byte.
    /// </summary>
    public enum FIXEDBLOCKS : byte
    {
        /// <summary>End of the form's text.</summary>
        FBID_ENDFORM = 0x00,

        /// <summary>Sets the margin of the line that starts here (the next byte is the margin).</summary>
        FBID_NEWLINE = 0x01,

        /// <summary>A field value, padded to the field's length.</summary>
        FBID_GET_FLD = 0x02,

        /// <summary>A field value as it is.</summary>
        FBID_SET_FLD = 0x03,

        /// <summary>A field value whose occurrence is the entry's parameter.</summary>
        FBID_GETSET_FLD = 0x04,

        /// <summary>An overridden field value, padded to the field's length.</summary>
        FBID_OVER_FLD = 0x05,

        /// <summary>The entry's parameter, formatted.</summary>
        FBID_FIXEDPARAM = 0x06,

        /// <summary>A line skip that may fall on any page.</summary>
        FBID_ANYPAGE = 0x07
    }
}
