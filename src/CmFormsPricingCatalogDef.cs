/*
 * Holds correspondence-form pricing catalogs as XML text: eight string constants, each with a
 * CmCatalog root and one Form element per form. Every Form carries a name, a form number (num), a
 * btnum that groups related numbers, a description, a charge written as decimal text with a
 * period, and xc1, xc3, xc4 and xc5 attributes (there is no xc2). Attribute values use single
 * quotes, so the verbatim strings need no escaped double quotes. The class only stores this text
 * and has no logic. The catalogs differ in which forms they list and in a few charges.
 */
namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Because these are const, the compiler copies each string into every assembly that references
    /// it, so an edited charge reaches callers in other assemblies only after those assemblies are
    /// rebuilt. Some rules hold across all eight catalogs. Every entry with btnum 0 has charge 0.0,
    /// and every catalog ends with CM_USER at 65100. Several num values share one btnum: 60101 and
    /// 60111 both map to 60001, and 60404 through 60464 all map to 60004.
    /// </summary>
    public static class CmFormsPricingCatalogDef
    {
        /// <summary>
        /// Fifteen forms. This is the only catalog with CM_PPOL (65000, btnum 0, no charge) and the
        /// only one that prices CM_ERL at 0.95 rather than 0.85. CINVOICE costs 1.25, and there is
        /// no CM_K1 entry. CM_CNSNT is the one form whose num equals its btnum (12351), and it
        /// appears only in the first five catalogs.
        /// </summary>
        public const string USI2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_CNSNT' num='12351' btnum='12351' desc='Consent Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.25' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ERL' num='65007' btnum='60007' desc='Estimate Reminder Letter' charge='0.95' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_PPOL' num='65000' btnum='0' desc='Privacy Policy' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Fifteen forms: the same list as the catalog above, minus CM_PPOL and plus CM_K1 at 65006
        /// with btnum 60006. CINVOICE drops from 1.25 to 1.15 and CM_ERL from 0.95 to 0.85. The K-1
        /// letter is priced at 0.60, lower than the 0.65 used in the two other catalogs that list
        /// it.
        /// </summary>
        public const string USF2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_CNSNT' num='12351' btnum='12351' desc='Consent Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_K1' num='65006' btnum='60006' desc='K-1 Letter' charge='0.60' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ERL' num='65007' btnum='60007' desc='Estimate Reminder Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Fourteen forms: like the preceding catalog but with no CM_ERL entry, so a search of this
        /// text by name CM_ERL or num 65007 finds nothing. CINVOICE is back at 1.25 and CM_K1 is
        /// 0.65. Every other letter stays at 0.85, and CM_USER remains free.
        /// </summary>
        public const string USP2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_CNSNT' num='12351' btnum='12351' desc='Consent Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.25' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_K1' num='65006' btnum='60006' desc='K-1 Letter' charge='0.65' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Fifteen forms, with CINVOICE at 1.15, CM_K1 at 0.65 and CM_ERL at 0.85. Here CM_ELFD
        /// carries 'A' in xc3 and leaves xc4 empty. In every other entry of all eight catalogs the
        /// 'A' sits in xc4, so a check on xc4 gives a different result for this single entry.
        /// </summary>
        public const string USS2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_CNSNT' num='12351' btnum='12351' desc='Consent Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='A' xc4='' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_K1' num='65006' btnum='60006' desc='K-1 Letter' charge='0.65' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ERL' num='65007' btnum='60007' desc='Estimate Reminder Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Fourteen forms: the full letter set with CINVOICE at 1.15 and CM_ERL at 0.85, but with
        /// neither CM_K1 nor CM_PPOL. Apart from the missing K-1 entry and the xc3/xc4 placement in
        /// the previous catalog, its charges and attributes match that catalog entry for entry.
        /// </summary>
        public const string USC2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_CNSNT' num='12351' btnum='12351' desc='Consent Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ERL' num='65007' btnum='60007' desc='Estimate Reminder Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Nine forms, a reduced set with no CM_CNSNT, no CM_TLFD1 and none of the three extension
        /// letters. CM_CLTR is free (0.0). CM_SUMRE (65002, btnum 0, no charge) appears in no other
        /// catalog. The transmittal and filing-instruction letters keep 0.85, and CINVOICE is 1.15.
        /// </summary>
        public const string USK2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_SUMRE' num='65002' btnum='0' desc='Summary Record' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Nine forms. CINVOICE at 1.15 is the only non-zero charge; every letter is 0.0. CM_FIFD
        /// and CM_FIST use nums 65444 and 65454 instead of the 60444 and 60454 used elsewhere, yet
        /// they keep btnum 60004. A match by num therefore behaves differently here than in the
        /// other catalogs, while a match by btnum does not.
        /// </summary>
        public const string USY2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='65444' btnum='60004' desc='Federal Filing Instruction' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='65454' btnum='60004' desc='State/City Filing Instruction' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";

        /// <summary>
        /// Twelve forms, with no CM_CNSNT, CM_ERL or CM_K1. CM_CLTR is free and CINVOICE is 1.15.
        /// CM_TLST is priced at 0.80, the only transmittal letter in any catalog charged something
        /// other than 0.85 or 0.0.
        /// </summary>
        public const string USX2011CmCatalog =
            @"<CmCatalog>
            <Form name='CM_TLFD1' num='60101' btnum='60001' desc='COMBINED TRANSMITTAL LETTER' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLFD' num='60111' btnum='60001' desc='Federal Transmittal Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_TLST' num='60202' btnum='60002' desc='State/City Transmittal Letter' charge='0.80' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CINVOICE' num='60303' btnum='60003' desc='Client Statement' charge='1.15' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_CLTR' num='60404' btnum='60004' desc='Cover Letter' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD1' num='60414' btnum='60004' desc='Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELFD' num='60424' btnum='60004' desc='Federal Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_ELST' num='60434' btnum='60004' desc='State Extension Letter' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIFD' num='60444' btnum='60004' desc='Federal Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_FIST' num='60454' btnum='60004' desc='State/City Filing Instruction' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='TRANS' num='60464' btnum='60004' desc='Filing Instructions' charge='0.85' xc1='' xc3='' xc4='A' xc5=''/>
            <Form name='CM_USER' num='65100' btnum='0' desc='User Defined Letters' charge='0.0' xc1='' xc3='' xc4='A' xc5=''/>
            </CmCatalog>";
    }
}
