/*
 * Builds an in-memory price list of forms for one software system code and answers lookups by form
 * name. The constructor stores its arguments and immediately calls Load. Load picks a fixed XML
 * catalog by System through GetCatalogDef, parses it, and hands each Form element to
 * ProcessOneLine. ProcessOneLine turns the element's attributes into a CmPricingRecord through the
 * attribute helpers and adds it to CmPricingRecords, keyed by name. GetCatalogRecord then reads
 * that dictionary, which is filled once and stays null when no catalog applies. Country and Year
 * are stored but play no part in choosing the catalog.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// This class loads the pricing table catalog for the respective 
    /// tax software (c, f, i, k, p, s, x, y). 
    /// </summary>
    public class CmFormsPricingCatalog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CmFormsPricingCatalog" /> class.
        /// </summary>
        /// <param name="country">The country.</param>
        /// <param name="year">The year.</param>
        /// <param name="system">The system.</param>
        /// <exception cref="System.ArgumentNullException">
        /// country
        /// </exception>
        public CmFormsPricingCatalog(string country, int year, string system)
        {
            // An empty country is rejected with the same ArgumentNullException as a null one. Year
            // and System are not checked: any year is accepted, and a null or unknown system
            // leaves the catalog unloaded instead of throwing.
            if (String.IsNullOrEmpty(country))
                throw new ArgumentNullException("country");

            // All three properties are set before Load runs, because GetCatalogDef switches on
            // System; calling Load first would always fall into the empty default branch.
            this.Country = country;
            // Year is only exposed to callers; nothing in this class varies the catalog text by
            // year.
            this.Year = year;
            // System is matched exactly and case-sensitively, so only the uppercase codes in
            // GetCatalogDef select a catalog; for example "c" ends in the default branch.
            this.System = system;

            // Loading happens inside the constructor, so an XML parse error or a duplicate form
            // name surfaces as an exception from the constructor call itself.
            this.Load();
        }

        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country { get; private set; }

        /// <summary>
        /// Gets the year.
        /// </summary>
        /// <value>
        /// The year.
        /// </value>
        public int Year { get; private set; }

        /// <summary>
        /// Gets the tax software.
        /// </summary>
        /// <value>
        /// The system.
        /// </value>
        public string System { get; private set; }

        /// <summary>
        /// Gets the CM pricing records.
        /// </summary>
        /// <value>
        /// The CM pricing records.
        /// </value>
        public Dictionary<string, CmPricingRecord> CmPricingRecords { get; private set; }

        /// <summary>
        /// Gets the catalog record.
        /// </summary>
        /// <param name="formName">Name of the form.</param>
        /// <returns></returns>
        public CmPricingRecord GetCatalogRecord(string formName)
        {
            // Three cases give null instead of throwing: no catalog was loaded (the dictionary
            // stays null), the dictionary is empty, or the name is not a key. Keys use the default
            // string comparison, so "cm_cltr" does not find the record stored as "CM_CLTR". A null
            // formName reaches ContainsKey only when records exist, and there the dictionary
            // throws ArgumentNullException.
            if (CmPricingRecords == null || CmPricingRecords.Count < 1 ||
                !this.CmPricingRecords.ContainsKey(formName))
                return null;

            // The stored instance itself is returned, so changes a caller makes to its settable
            // properties are seen by every later lookup of that name. For System "C", asking for
            // "CINVOICE" yields Price 1.15 and FormNumber 60303.
            return CmPricingRecords[formName];
        }


        /// <summary>
        /// Loads the records for the current project and tax year.
        /// </summary>
        private void Load()
        {
            // Get this projects forms definition
            XmlDocument xmlDoc = new XmlDocument();
            // The catalog text comes from a fixed string chosen by System; an unknown code returns
            // an empty string, which ends loading at the next check.
            string catalogDef = this.GetCatalogDef();
            
            // Returning here leaves CmPricingRecords null, which GetCatalogRecord treats as having
            // no records.
            if (string.IsNullOrEmpty(catalogDef))
                return;

            // LoadXml throws XmlException on malformed text; the embedded catalogs use
            // single-quoted attributes, which are valid XML.
            xmlDoc.LoadXml(catalogDef);

            // Give me my root
            XmlNode root = xmlDoc.SelectSingleNode("CmCatalog");

            // The XPath is relative to the document node, so it matches only a top-level CmCatalog
            // element; any other root name leaves the catalog unloaded.
            if (root == null)
                return;

            // Give me all my Form nodes
            XmlNodeList formNodes = root.SelectNodes("Form");
            // Only child elements named Form are taken; the whitespace between them in the literal
            // is not selected. The dictionary is created after this check, so a catalog without
            // Form elements also leaves CmPricingRecords null rather than empty.
            if (formNodes == null || formNodes.Count < 1)
                return;

            // Create the form records dictionary
            this.CmPricingRecords = new Dictionary<string, CmPricingRecord>();

            // For each node, process it
            foreach (XmlNode item in formNodes)
                this.ProcessOneLine(item);
        }

        /// <summary>
        /// Processes one line read from the pricing table catalog.
        /// </summary>
        /// <param name="node">The node.</param>
        private void ProcessOneLine(XmlNode node)
        {
            // A null node or one without an attribute collection is skipped and adds no record.
            if (node == null || node.Attributes == null)
                return;

            //<Form name="CM_CLTR" num="60404" btnum="60004" desc="Cover Letter" 
            //charge="0.85" xc1="" xc3="" xc4="A" xc5=""/>

            string formName = CmFormsPricingCatalog.GetStringValue(node.Attributes["name"]);
            // Numbers are read as ushort, so they must lie between 0 and 65535. An absent,
            // negative, out-of-range or non-numeric attribute becomes 0; for example num='65100'
            // parses to 65100, while 70000 would become 0.
            ushort formNumber = CmFormsPricingCatalog.GetShortValue(node.Attributes["num"]);
            // A btnum of '0', as on CM_USER, gives the same 0 as a missing attribute, so the two
            // cases cannot be told apart afterwards.
            ushort btFormNum = CmFormsPricingCatalog.GetShortValue(node.Attributes["btnum"]);
            // charge='0.85' becomes the double 0.85; an absent or unparsable charge becomes 0, the
            // same price as an explicit '0.0'.
            double price = CmFormsPricingCatalog.GetDoubleValue(node.Attributes["charge"]);
            // The name read above becomes the dictionary key in the Add below. A missing name
            // gives the key "", and Dictionary.Add throws ArgumentException if one name appears
            // twice in a catalog, which aborts the constructor.
            string description = CmFormsPricingCatalog.GetStringValue(node.Attributes["desc"]);
            // My XCs
            string xc1 = CmFormsPricingCatalog.GetStringValue(node.Attributes["xc1"]);
            // The xc attributes are carried through as raw strings without interpretation; any
            // absent one becomes an empty string.
            string xc3 = CmFormsPricingCatalog.GetStringValue(node.Attributes["xc3"]);
            string xc4 = CmFormsPricingCatalog.GetStringValue(node.Attributes["xc4"]);
            string xc5 = CmFormsPricingCatalog.GetStringValue(node.Attributes["xc5"]);

            // Add it to the dictionary
            CmPricingRecords.Add(formName, new CmPricingRecord()
            {
                FormName = formName,
                FormNumber = formNumber,
                BigTableFormNumber = btFormNum,
                Price = price,
                Description = description,
                XC1=xc1,
                XC3 = xc3,
                XC4 = xc4,
                XC5 = xc5
                
                
            });
        }



        #region Ancillary Methods
        /// <summary>
        /// Gets the short value.
        /// </summary>
        /// <param name="attr">The attribute.</param>
        /// <returns></returns>
        private static ushort GetShortValue(XmlAttribute attr)
        {
            // Both failure paths return 0, so ProcessOneLine never has to handle an exception for
            // a bad or missing number.
            if (attr == null)
                return 0;

            ushort toRet;

            // TryParse rejects anything outside 0 to 65535 instead of wrapping it, so an oversized
            // number becomes 0 rather than a smaller wrong value.
            if (!ushort.TryParse(attr.Value, out toRet))
                return 0;

            return toRet;
        }

        /// <summary>
        /// Gets the double value.
        /// </summary>
        /// <param name="attr">The attribute.</param>
        /// <returns></returns>

        private static double GetDoubleValue(XmlAttribute attr)
        {
            if (attr == null)
                return 0;

            double toRet;
            // double.TryParse without a culture argument follows the current thread culture's
            // number format, so the decimal separator it expects depends on the machine's
            // settings.
            if (!double.TryParse(attr.Value, out toRet))
                return 0;

            return toRet;
        }


        /// <summary>
        /// Gets the string value.
        /// </summary>
        /// <param name="attr">The attribute.</param>
        /// <returns></returns>
        private static string GetStringValue(XmlAttribute attr)
        {
            // A missing attribute and an empty value both give string.Empty, so every string
            // property of a record is non-null.
            if (attr == null)
                return string.Empty;

            if (!string.IsNullOrEmpty(attr.Value))
                return attr.Value;

            return string.Empty;
        }

        /// <summary>
        /// Gets the catalog definition.
        /// </summary>
        /// <returns></returns>
        private string GetCatalogDef()
        {
            // Chooses one of eight fixed catalogs. The catalogs share form names but differ in
            // which forms they list and what they charge, so one name can price differently:
            // CINVOICE is 1.25 under "I" and "P" but 1.15 under the others.
            switch (this.System)
            {
                // Fourteen forms, with CINVOICE at 1.15, CM_USER at 0.0 and every other form at
                // 0.85.
                case "C":
                    // Each literal is a complete document whose Form attributes match what
                    // ProcessOneLine reads: name, num, btnum, desc, charge, xc1, xc3, xc4 and xc5;
                    // no catalog has an xc2 attribute.
                    return @"<CmCatalog>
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
                // The "C" list plus CM_K1 at 0.60, giving fifteen forms.
                case "F":
                    return @"<CmCatalog>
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
                // Fifteen forms: the "C" forms with CINVOICE raised to 1.25 and CM_ERL to 0.95,
                // plus CM_PPOL at 0.0.
                case "I":
                    return @"<CmCatalog>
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
                // Nine forms. This is the only catalog with CM_SUMRE, and it omits CM_CNSNT,
                // CM_TLFD1, CM_ELFD1, CM_ELFD, CM_ELST and CM_ERL; CM_CLTR is priced 0.0 here.
                case "K":
                    return @"<CmCatalog>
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
                // Fourteen forms: the "C" forms without CM_ERL, with CINVOICE at 1.25 and CM_K1
                // added at 0.65.
                case "P":
                    return @"<CmCatalog>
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
                // Fifteen forms, as in "F" but with CM_K1 at 0.65. CM_ELFD is the one entry in any
                // catalog whose 'A' sits in xc3 instead of xc4, so its XC3 is "A" and its XC4 is
                // empty.
                case "S":
                    return @"<CmCatalog>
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
                // Twelve forms without CM_CNSNT, CM_ERL or CM_K1; CM_TLST is 0.80 and CM_CLTR is
                // 0.0.
                case "X":
                    return @"<CmCatalog>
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
                // Nine forms in which CINVOICE at 1.15 is the only nonzero charge. CM_FIFD and
                // CM_FIST use numbers 65444 and 65454 here instead of 60444 and 60454, while their
                // btnum stays 60004.
                case "Y":
                    return @"<CmCatalog>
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
                // Any other code ends here, including null and lowercase letters, and Load treats
                // the empty string as no catalog.
                default:
                    return string.Empty;
            }
        }
        #endregion Ancillary Methods
    }
}
