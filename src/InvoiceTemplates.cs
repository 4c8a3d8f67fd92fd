/*
 * Holds one fixed invoice layout for each of eight single-letter system keys and hands it out by
 * key. GetTemplate checks the key, matches it against eight literal letters and returns the
 * matching private static string, or an empty string when nothing matches. Each string is an XML
 * fragment: its BillTemplate root repeats the letter in a system attribute, and its Line children
 * carry an id, a section, a code, a years filter, display text with a {0} slot and a printf-style
 * format. No code in this class parses or fills that XML, and no call order is needed because the
 * static fields are initialised before GetTemplate can read them.
 */
using System;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Every template shares one skeleton: three header lines with an empty code, numbered sections
    /// from 10 up to 160, a section 'fyi' holding two code-less lines, and section 170 last. Within
    /// a section the same code can recur, typically on a blank spacer and on a heading (code 151 in
    /// section 10, 351 in section 60). Sub-total lines end in ' S', and the two net-fee lines end
    /// in ' T': code 902 has an amount slot and 903 has the literal NONE. Wherever format is
    /// non-empty, val contains {0}; wherever format is empty, val has no {0}.
    /// </summary>
    public static class InvoiceTemplates
    {
        /// <summary>
        /// Maps a system letter to its template by exact, case-sensitive comparison. For example,
        /// "P" returns USPMemoBillTemplate, whose root reads system='P', while "p", "PP" or " P"
        /// match no case and fall through to the empty-string return. Callers must treat an empty
        /// result as no template; null or empty input is reported by an exception instead. For all
        /// eight mapped keys, the letter passed in equals the system attribute of the returned XML.
        /// Every call for the same letter returns the same string object, and since C# strings are
        /// immutable, no caller can alter it.
        /// </summary>
        public static string GetTemplate(string system)
        {
            // Rejects both null and "" before the switch runs. A string of spaces passes this
            // check and reaches the default branch, which produces an empty result.
            if (string.IsNullOrEmpty(system))
            {
                // The same exception type, naming the parameter "system", is raised for an empty
                // string as for null, so the exception type alone does not tell the two cases
                // apart.
                throw new ArgumentNullException("system");
            }           
            // A C# switch on a string uses ordinal equality, so only the exact one-character
            // strings below are recognised. The order of the cases does not matter because every
            // label is distinct.
            switch (system)
            {
                // "C" selects the layout whose basic form line shows FORM 1120 and which carries
                // both consolidated-charge lines, codes 227 and 228, for every year.
                case "C":
                    // The basic line in the returned text formats a count and an amount as %2u, a
                    // run of spaces, then %8.2f. For example, count 1 and amount 250 give ' 1',
                    // the spaces, then '  250.00'.
                    return USCMemoBillTemplate;
                // "F" selects the layout that lists four basic form lines under codes 103 to 106:
                // FORM 1041, 1041/grantor return, custodial/agency letter and FORM 5227.
                case "F":
                    return USFMemoBillTemplate;
                // "I" selects the FORM 1040 layout, which is the only template with an EXTRA
                // REPORTS line (code 369).
                case "I":
                    return USIMemoBillTemplate;
                // "K" selects the FORM 5500 layout, which has the fewest Line elements and is the
                // only template with a code 888 line.
                case "K":
                    // Box charges in the returned text use %5u %5.2f, a run of spaces, then %8.2f.
                    // For example, 3, 1.5 and 4.5 give '    3  1.50', the spaces, then '    4.50'.
                    return USKMemoBillTemplate;
                // "P" selects the FORM 1065 layout, where the federal consolidated charge line
                // carries years='2010+' instead of '*'.
                case "P":
                    return USPMemoBillTemplate;
                // "S" selects the FORM 1120S layout, which repeats the C layout line for line
                // apart from its form labels.
                case "S":
                    return USSMemoBillTemplate;
                // "X" selects the layout with four FORM 990 variants under codes 103 to 106.
                case "X":
                    // Section 60 item lines in the returned text use %4u %5.2f %7.2f. For example,
                    // 2, 3.25 and 6.5 give '   2  3.25    6.50'.
                    return USXMemoBillTemplate;
                // "Y" selects the layout with FORM 706, 709 and 709-A lines under codes 103 to
                // 105.
                case "Y":
                    return USYMemoBillTemplate;
                // Any other non-empty key leaves the switch here and ends at the empty-string
                // return. This includes lower-case forms of the letters above and longer strings
                // that start with them.
                default:
                    break;
            }      
            // String.Empty is returned rather than null, so a caller can test the length without a
            // null check. Passing it to an XML parser such as XmlDocument.LoadXml throws, because
            // it has no root element.
            return string.Empty;
        }
        /// <summary>
        /// Template for key C, with 116 Line elements numbered 1 to 116 in document order. Being a
        /// verbatim literal, it keeps the indentation, the line breaks and the runs of spaces
        /// inside each val exactly. Attributes use single quotes, so no quote escaping is needed,
        /// and &amp; and ' in text are written as &amp;amp; and &amp;apos;. Lines whose val is '
        /// PAGE' open most sections from 40 on, with code 112 before sections 40 and 60 and code
        /// 111 elsewhere. Section 71 holds only the COMPUTE GROSS FEE line, and the basic line,
        /// code 102, shows FORM 1120.
        /// </summary>
        private static string USCMemoBillTemplate = @"<BillTemplate system='C'> <!-- BILL4 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='102' years='*' val='         BASIC FEDERAL FORM 1120          {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='151' years='*' val='' format=''/>
            <Line id='9' section='10' code='151' years='*' val='         FEDERAL FORMS AND SCHEDULES' format=''/>
            <Line id='10' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='11' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='12' section='10' code='151' years='*' val='' format=''/>
            <Line id='13' section='10' code='154' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='16' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='19' section='30' code='321' years='*' val='' format=''/>
            <Line id='20' section='30' code='322' years='*' val='            COMPACT RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='21' section='30' code='321' years='*' val='' format=''/>
            <Line id='22' section='30' code='323' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='23' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='24' section='40' code='201' years='*' val='' format=''/>
            <Line id='25' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='26' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='27' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='28' section='40' code='201' years='*' val='' format=''/>
            <Line id='29' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='30' section='50' code='111' years='*' val=' PAGE' format=''/>
            <Line id='31' section='50' code='301' years='*' val='' format=''/>
            <Line id='32' section='50' code='302' years='*' val='            BASIC RETURN DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='33' section='50' code='301' years='*' val='' format=''/>
            <Line id='34' section='50' code='303' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='35' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='36' section='60' code='351' years='*' val='' format=''/>
            <Line id='37' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='38' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='39' section='60' code='227' years='*' val='            FEDERAL CONSOLIDATED CHARGE {0}' format='%4u %5.2f %7.2f'/>
            <Line id='40' section='60' code='228' years='*' val='            STATE CONSOLIDATED CHARGE   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='41' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='42' section='60' code='364' years='*' val='            NEXT YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='43' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='44' section='60' code='366' years='*' val='            CURR YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='45' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='46' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='47' section='60' code='223' years='*' val='            DEPLETION PER SHAREHOLDER   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='48' section='60' code='224' years='*' val='            ADD&apos;L FINANCIAL STATEMENTS  {0}' format='%4u %5.2f %7.2f'/>
            <Line id='49' section='60' code='225' years='*' val='            EXTRA K-1                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='50' section='60' code='226' years='*' val='            SHAREHOLDER NAME/ADDRESS    {0}' format='%4u %5.2f %7.2f'/>
            <Line id='51' section='60' code='357' years='*' val='            ADDITIONAL COPIES 1120      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='52' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='53' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='54' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='55' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='56' section='60' code='351' years='*' val='' format=''/>
            <Line id='57' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='58' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='59' section='70' code='471' years='*' val='' format=''/>
            <Line id='60' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='61' section='70' code='471' years='*' val='' format=''/>
            <Line id='62' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='63' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='64' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='65' section='80' code='401' years='*' val='' format=''/>
            <Line id='66' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='67' section='80' code='401' years='*' val='' format=''/>
            <Line id='68' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='69' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='70' section='90' code='761' years='*' val='' format=''/>
            <Line id='71' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='72' section='90' code='761' years='*' val='' format=''/>
            <Line id='73' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='74' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='75' section='100' code='391' years='*' val='' format=''/>
            <Line id='76' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='77' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='78' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='79' section='100' code='391' years='*' val='' format=''/>
            <Line id='80' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='81' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='82' section='110' code='501' years='*' val='' format=''/>
            <Line id='83' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='84' section='110' code='501' years='*' val='' format=''/>
            <Line id='85' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='86' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='87' section='120' code='551' years='*' val='' format=''/>
            <Line id='88' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='89' section='120' code='551' years='*' val='' format=''/>
            <Line id='90' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='91' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='92' section='130' code='771' years='*' val='' format=''/>
            <Line id='93' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='94' section='130' code='771' years='*' val='' format=''/>
            <Line id='95' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='96' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='97' section='140' code='781' years='*' val='' format=''/>
            <Line id='98' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='99' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='100' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='101' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='102' section='140' code='781' years='*' val='' format=''/>
            <Line id='103' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='104' section='150' code='881' years='*' val='' format=''/>
            <Line id='105' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='106' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='107' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='108' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='109' section='150' code='881' years='*' val='' format=''/>
            <Line id='110' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='111' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='112' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='113' section='fyi' code='' years='*' val='' format=''/>
            <Line id='114' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='115' section='170' code='911' years='*' val='' format=''/>
            <Line id='116' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key F, with 107 Line elements. The format attribute uses printf-style
        /// notation: %8.2f right-aligns a number in 8 columns with two decimals, so 12.5 becomes '
        /// 12.50'. %-25.25s left-aligns text padded or cut to exactly 25 characters, and
        /// %1c-%1c-%1c prints three single characters joined by hyphens, such as A-B-C. Unlike C,
        /// section 10 opens with four basic form lines, codes 103 to 106, and sections 30 and 50
        /// are absent. The depletion line, code 223, reads PER BENEFICIARY.
        /// </summary>
        private static string USFMemoBillTemplate = @"<BillTemplate system='F'> <!-- BILL8 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='103' years='*' val='         BASIC FEDERAL FORM 1041          {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='104' years='*' val='         FEDERAL FORM 1041/GRANTOR RETURN {0}' format='%2u               %8.2f'/>
            <Line id='9' section='10' code='105' years='*' val='         CUSTODIAL/AGENCY LETTER          {0}' format='%2u               %8.2f'/>
            <Line id='10' section='10' code='106' years='*' val='         BASIC FEDERAL FORM 5227          {0}' format='%2u               %8.2f'/>
            <Line id='11' section='10' code='151' years='*' val='' format=''/>
            <Line id='12' section='10' code='151' years='*' val='         FEDERAL FORMS AND SCHEDULES' format=''/>
            <Line id='13' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='14' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='15' section='10' code='151' years='*' val='' format=''/>
            <Line id='16' section='10' code='154' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='19' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='20' section='20' code='251' years='*' val='' format=''/>
            <Line id='21' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='22' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='23' section='40' code='201' years='*' val='' format=''/>
            <Line id='24' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='25' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='26' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='27' section='40' code='201' years='*' val='' format=''/>
            <Line id='28' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='29' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='30' section='60' code='351' years='*' val='' format=''/>
            <Line id='31' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='32' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='33' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='34' section='60' code='364' years='*' val='            NEXT YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='35' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='36' section='60' code='366' years='*' val='            CURR YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='37' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='38' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='39' section='60' code='223' years='*' val='            DEPLETION PER BENEFICIARY   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='40' section='60' code='225' years='*' val='            EXTRA K-1                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='41' section='60' code='226' years='*' val='            BENEFICIARY ADDRESS LIST    {0}' format='%4u %5.2f %7.2f'/>
            <Line id='42' section='60' code='357' years='*' val='            ADDITIONAL COPIES 1041      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='43' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='44' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='45' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='46' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='47' section='60' code='351' years='*' val='' format=''/>
            <Line id='48' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='49' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='50' section='70' code='471' years='*' val='' format=''/>
            <Line id='51' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='52' section='70' code='471' years='*' val='' format=''/>
            <Line id='53' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='54' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='55' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='56' section='80' code='401' years='*' val='' format=''/>
            <Line id='57' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='58' section='80' code='401' years='*' val='' format=''/>
            <Line id='59' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='60' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='61' section='90' code='761' years='*' val='' format=''/>
            <Line id='62' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='63' section='90' code='761' years='*' val='' format=''/>
            <Line id='64' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='65' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='66' section='100' code='391' years='*' val='' format=''/>
            <Line id='67' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='68' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='69' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='70' section='100' code='391' years='*' val='' format=''/>
            <Line id='71' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='72' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='73' section='110' code='501' years='*' val='' format=''/>
            <Line id='74' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='75' section='110' code='501' years='*' val='' format=''/>
            <Line id='76' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='77' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='78' section='120' code='551' years='*' val='' format=''/>
            <Line id='79' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='80' section='120' code='551' years='*' val='' format=''/>
            <Line id='81' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='82' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='83' section='130' code='771' years='*' val='' format=''/>
            <Line id='84' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='85' section='130' code='771' years='*' val='' format=''/>
            <Line id='86' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='87' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='88' section='140' code='781' years='*' val='' format=''/>
            <Line id='89' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='90' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='91' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='92' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='93' section='140' code='781' years='*' val='' format=''/>
            <Line id='94' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='95' section='150' code='881' years='*' val='' format=''/>
            <Line id='96' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='97' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='98' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='99' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='100' section='150' code='881' years='*' val='' format=''/>
            <Line id='101' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='102' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='103' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='104' section='fyi' code='' years='*' val='' format=''/>
            <Line id='105' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='106' section='170' code='911' years='*' val='' format=''/>
            <Line id='107' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key I, with 111 Line elements and basic line code 102 reading FORM 1040.
        /// Its code 887 Line shows the year pattern used by every template except Y. The parent has
        /// years='...' with an empty val and format, and its two LineDetail children carry
        /// year='2008' (here N.CAROLINA text) and year='2009+' (NEW YORK CITY text), each with its
        /// own val and format. Every other Line here has years='*'. Its depreciation lines say
        /// STATE where C, F, P, S and Y say ST/BK.
        /// </summary>
        private static string USIMemoBillTemplate = @"<BillTemplate system='I'> <!-- BILL0 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='102' years='*' val='         BASIC FEDERAL FORM 1040          {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='151' years='*' val='' format=''/>
            <Line id='9' section='10' code='151' years='*' val='         FEDERAL FORMS AND SCHEDULES' format=''/>
            <Line id='10' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='11' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='12' section='10' code='151' years='*' val='' format=''/>
            <Line id='13' section='10' code='154' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='16' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='19' section='30' code='321' years='*' val='' format=''/>
            <Line id='20' section='30' code='322' years='*' val='            COMPACT RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='21' section='30' code='321' years='*' val='' format=''/>
            <Line id='22' section='30' code='323' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='23' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='24' section='40' code='201' years='*' val='' format=''/>
            <Line id='25' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='26' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='27' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='28' section='40' code='201' years='*' val='' format=''/>
            <Line id='29' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='30' section='50' code='111' years='*' val=' PAGE' format=''/>
            <Line id='31' section='50' code='301' years='*' val='' format=''/>
            <Line id='32' section='50' code='302' years='*' val='            BASIC RETURN DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='33' section='50' code='301' years='*' val='' format=''/>
            <Line id='34' section='50' code='303' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='35' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='36' section='60' code='351' years='*' val='' format=''/>
            <Line id='37' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='38' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='39' section='60' code='369' years='*' val='            EXTRA REPORTS                          {0}' format='%7.2f'/>
            <Line id='40' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='41' section='60' code='364' years='*' val='            NEXT YEAR STATE DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='42' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='43' section='60' code='366' years='*' val='            CURR YEAR STATE DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='44' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='45' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='46' section='60' code='357' years='*' val='            ADDITIONAL COPIES           {0}' format='%4u %5.2f %7.2f'/>
            <Line id='47' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='48' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='49' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            N.CAROLINA  ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='50' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='51' section='60' code='351' years='*' val='' format=''/>
            <Line id='52' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='53' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='54' section='70' code='471' years='*' val='' format=''/>
            <Line id='55' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='56' section='70' code='471' years='*' val='' format=''/>
            <Line id='57' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='58' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='59' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='60' section='80' code='401' years='*' val='' format=''/>
            <Line id='61' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='62' section='80' code='401' years='*' val='' format=''/>
            <Line id='63' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='64' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='65' section='90' code='761' years='*' val='' format=''/>
            <Line id='66' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='67' section='90' code='761' years='*' val='' format=''/>
            <Line id='68' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='69' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='70' section='100' code='391' years='*' val='' format=''/>
            <Line id='71' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='72' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='73' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='74' section='100' code='391' years='*' val='' format=''/>
            <Line id='75' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='76' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='77' section='110' code='501' years='*' val='' format=''/>
            <Line id='78' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='79' section='110' code='501' years='*' val='' format=''/>
            <Line id='80' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='81' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='82' section='120' code='551' years='*' val='' format=''/>
            <Line id='83' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='84' section='120' code='551' years='*' val='' format=''/>
            <Line id='85' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='86' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='87' section='130' code='771' years='*' val='' format=''/>
            <Line id='88' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='89' section='130' code='771' years='*' val='' format=''/>
            <Line id='90' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='91' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='92' section='140' code='781' years='*' val='' format=''/>
            <Line id='93' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='94' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='95' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='96' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='97' section='140' code='781' years='*' val='' format=''/>
            <Line id='98' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='99' section='150' code='881' years='*' val='' format=''/>
            <Line id='100' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='101' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='102' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='103' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='104' section='150' code='881' years='*' val='' format=''/>
            <Line id='105' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='106' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='107' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='108' section='fyi' code='' years='*' val='' format=''/>
            <Line id='109' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='110' section='170' code='911' years='*' val='' format=''/>
            <Line id='111' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key K, with basic line FORM 5500 under code 102. Section 10 ends at the
        /// code 153 sub-total with no S-marked 154 line, and section 20 has box charges (252) but
        /// no asset charges (253). Section 60 keeps only labels, additional copies, the code 354
        /// line whose format starts with a 25-character text field, and the electronic filing edits
        /// 886, 887 and 888; code 888 carries years='2014+'. Sections 30 and 50 are absent, and the
        /// section 10 heading reads FORMS AND SCHEDULES without FEDERAL, as in X and Y.
        /// </summary>
        private static string USKMemoBillTemplate = @"<BillTemplate system='K'> <!-- BILL7 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='102' years='*' val='         BASIC FEDERAL FORM 5500          {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='151' years='*' val='' format=''/>
            <Line id='9' section='10' code='151' years='*' val='         FORMS AND SCHEDULES' format=''/>
            <Line id='10' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='11' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='12' section='20' code='251' years='*' val='' format=''/>
            <Line id='13' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='16' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='17' section='40' code='201' years='*' val='' format=''/>
            <Line id='18' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='19' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='20' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='21' section='40' code='201' years='*' val='' format=''/>
            <Line id='22' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='23' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='24' section='60' code='351' years='*' val='' format=''/>
            <Line id='25' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='26' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='27' section='60' code='357' years='*' val='            ADDITIONAL COPIES           {0}' format='%4u %5.2f %7.2f'/>
            <Line id='28' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='29' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='30' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='29' section='60' code='888' years='2014+' val='            FORM 8955-SSA ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            <Line id='31' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='32' section='60' code='351' years='*' val='' format=''/>
            <Line id='33' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='34' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='35' section='70' code='471' years='*' val='' format=''/>
            <Line id='36' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='37' section='70' code='471' years='*' val='' format=''/>
            <Line id='38' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='39' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='40' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='41' section='80' code='401' years='*' val='' format=''/>
            <Line id='42' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='43' section='80' code='401' years='*' val='' format=''/>
            <Line id='44' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='45' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='46' section='90' code='761' years='*' val='' format=''/>
            <Line id='47' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='48' section='90' code='761' years='*' val='' format=''/>
            <Line id='49' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='50' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='51' section='100' code='391' years='*' val='' format=''/>
            <Line id='52' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='53' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='54' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='55' section='100' code='391' years='*' val='' format=''/>
            <Line id='56' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='57' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='58' section='110' code='501' years='*' val='' format=''/>
            <Line id='59' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='60' section='110' code='501' years='*' val='' format=''/>
            <Line id='61' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='62' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='63' section='120' code='551' years='*' val='' format=''/>
            <Line id='64' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='65' section='120' code='551' years='*' val='' format=''/>
            <Line id='66' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='67' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='68' section='130' code='771' years='*' val='' format=''/>
            <Line id='69' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='70' section='130' code='771' years='*' val='' format=''/>
            <Line id='71' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='72' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='73' section='140' code='781' years='*' val='' format=''/>
            <Line id='74' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='75' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='76' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='77' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='78' section='140' code='781' years='*' val='' format=''/>
            <Line id='79' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='80' section='150' code='881' years='*' val='' format=''/>
            <Line id='81' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='82' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='83' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='84' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='85' section='150' code='881' years='*' val='' format=''/>
            <Line id='86' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='87' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='88' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='89' section='fyi' code='' years='*' val='' format=''/>
            <Line id='90' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='91' section='170' code='911' years='*' val='' format=''/>
            <Line id='92' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        private static string USPMemoBillTemplate = @"<BillTemplate system='P'> <!-- BILL5 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='102' years='*' val='         BASIC FEDERAL FORM 1065          {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='151' years='*' val='' format=''/>
            <Line id='9' section='10' code='151' years='*' val='         FEDERAL FORMS AND SCHEDULES' format=''/>
            <Line id='10' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='11' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='12' section='10' code='151' years='*' val='' format=''/>
            <Line id='13' section='10' code='154' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='16' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='19' section='30' code='321' years='*' val='' format=''/>
            <Line id='20' section='30' code='322' years='*' val='            COMPACT RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='21' section='30' code='321' years='*' val='' format=''/>
            <Line id='22' section='30' code='323' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='23' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='24' section='40' code='201' years='*' val='' format=''/>
            <Line id='25' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='26' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='27' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='28' section='40' code='201' years='*' val='' format=''/>
            <Line id='29' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='30' section='50' code='111' years='*' val=' PAGE' format=''/>
            <Line id='31' section='50' code='301' years='*' val='' format=''/>
            <Line id='32' section='50' code='302' years='*' val='            BASIC RETURN DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='33' section='50' code='301' years='*' val='' format=''/>
            <Line id='34' section='50' code='303' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='35' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='36' section='60' code='351' years='*' val='' format=''/>
            <Line id='37' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='38' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='39' section='60' code='227' years='2010+' val='            FEDERAL CONSOLIDATED CHARGE {0}' format='%4u %5.2f %7.2f'/>
            <Line id='40' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='41' section='60' code='364' years='*' val='            NEXT YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='42' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='43' section='60' code='366' years='*' val='            CURR YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='44' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='45' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='46' section='60' code='223' years='*' val='            DEPLETION PER PARTNER       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='47' section='60' code='224' years='*' val='            ADD&apos;L FINANCIAL STATEMENTS  {0}' format='%4u %5.2f %7.2f'/>
            <Line id='48' section='60' code='225' years='*' val='            EXTRA K-1                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='49' section='60' code='226' years='*' val='            PARTNER NAME/ADDRESS LIST   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='50' section='60' code='357' years='*' val='            ADDITIONAL COPIES 1065      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='51' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='52' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='53' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            N.CAROLINA  ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='54' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='55' section='60' code='351' years='*' val='' format=''/>
            <Line id='56' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='57' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='58' section='70' code='471' years='*' val='' format=''/>
            <Line id='59' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='60' section='70' code='471' years='*' val='' format=''/>
            <Line id='61' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='62' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='63' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='64' section='80' code='401' years='*' val='' format=''/>
            <Line id='65' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='66' section='80' code='401' years='*' val='' format=''/>
            <Line id='67' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='68' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='69' section='90' code='761' years='*' val='' format=''/>
            <Line id='70' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='71' section='90' code='761' years='*' val='' format=''/>
            <Line id='72' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='73' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='74' section='100' code='391' years='*' val='' format=''/>
            <Line id='75' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='76' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='77' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='78' section='100' code='391' years='*' val='' format=''/>
            <Line id='79' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='80' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='81' section='110' code='501' years='*' val='' format=''/>
            <Line id='82' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='83' section='110' code='501' years='*' val='' format=''/>
            <Line id='84' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='85' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='86' section='120' code='551' years='*' val='' format=''/>
            <Line id='87' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='88' section='120' code='551' years='*' val='' format=''/>
            <Line id='89' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='90' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='91' section='130' code='771' years='*' val='' format=''/>
            <Line id='92' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='93' section='130' code='771' years='*' val='' format=''/>
            <Line id='94' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='95' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='96' section='140' code='781' years='*' val='' format=''/>
            <Line id='97' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='98' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='99' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='100' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='101' section='140' code='781' years='*' val='' format=''/>
            <Line id='102' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='103' section='150' code='881' years='*' val='' format=''/>
            <Line id='104' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='105' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='106' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='107' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='108' section='150' code='881' years='*' val='' format=''/>
            <Line id='109' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='110' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='111' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='112' section='fyi' code='' years='*' val='' format=''/>
            <Line id='113' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='114' section='170' code='911' years='*' val='' format=''/>
            <Line id='115' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key S, with 116 Line elements. Its ids, sections, codes, years and formats
        /// match the C template line for line, including both consolidated charges 227 and 228 with
        /// years='*'. Only the basic form label (FORM 1120S) and the additional-copies label
        /// differ, and each is followed by one space fewer than in C, so {0} stays in the same
        /// column. The two layouts are separate literals, so a change to one leaves the other
        /// untouched.
        /// </summary>
        private static string USSMemoBillTemplate = @"<BillTemplate system='S'> <!-- BILL6 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='102' years='*' val='         BASIC FEDERAL FORM 1120S         {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='151' years='*' val='' format=''/>
            <Line id='9' section='10' code='151' years='*' val='         FEDERAL FORMS AND SCHEDULES' format=''/>
            <Line id='10' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='11' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='12' section='10' code='151' years='*' val='' format=''/>
            <Line id='13' section='10' code='154' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='16' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='19' section='30' code='321' years='*' val='' format=''/>
            <Line id='20' section='30' code='322' years='*' val='            COMPACT RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='21' section='30' code='321' years='*' val='' format=''/>
            <Line id='22' section='30' code='323' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='23' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='24' section='40' code='201' years='*' val='' format=''/>
            <Line id='25' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='26' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='27' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='28' section='40' code='201' years='*' val='' format=''/>
            <Line id='29' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='30' section='50' code='111' years='*' val=' PAGE' format=''/>
            <Line id='31' section='50' code='301' years='*' val='' format=''/>
            <Line id='32' section='50' code='302' years='*' val='            BASIC RETURN DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='33' section='50' code='301' years='*' val='' format=''/>
            <Line id='34' section='50' code='303' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='35' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='36' section='60' code='351' years='*' val='' format=''/>
            <Line id='37' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='38' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='39' section='60' code='227' years='*' val='            FEDERAL CONSOLIDATED CHARGE {0}' format='%4u %5.2f %7.2f'/>
            <Line id='40' section='60' code='228' years='*' val='            STATE CONSOLIDATED CHARGE   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='41' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='42' section='60' code='364' years='*' val='            NEXT YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='43' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='44' section='60' code='366' years='*' val='            CURR YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='45' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='46' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='47' section='60' code='223' years='*' val='            DEPLETION PER SHAREHOLDER   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='48' section='60' code='224' years='*' val='            ADD&apos;L FINANCIAL STATEMENTS  {0}' format='%4u %5.2f %7.2f'/>
            <Line id='49' section='60' code='225' years='*' val='            EXTRA K-1                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='50' section='60' code='226' years='*' val='            SHAREHOLDER NAME/ADDRESS    {0}' format='%4u %5.2f %7.2f'/>
            <Line id='51' section='60' code='357' years='*' val='            ADDITIONAL COPIES 1120S     {0}' format='%4u %5.2f %7.2f'/>
            <Line id='52' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='53' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='54' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='55' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='56' section='60' code='351' years='*' val='' format=''/>
            <Line id='57' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='58' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='59' section='70' code='471' years='*' val='' format=''/>
            <Line id='60' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='61' section='70' code='471' years='*' val='' format=''/>
            <Line id='62' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='63' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='64' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='65' section='80' code='401' years='*' val='' format=''/>
            <Line id='66' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='67' section='80' code='401' years='*' val='' format=''/>
            <Line id='68' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='69' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='70' section='90' code='761' years='*' val='' format=''/>
            <Line id='71' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='72' section='90' code='761' years='*' val='' format=''/>
            <Line id='73' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='74' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='75' section='100' code='391' years='*' val='' format=''/>
            <Line id='76' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='77' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='78' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='79' section='100' code='391' years='*' val='' format=''/>
            <Line id='80' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='81' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='82' section='110' code='501' years='*' val='' format=''/>
            <Line id='83' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='84' section='110' code='501' years='*' val='' format=''/>
            <Line id='85' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='86' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='87' section='120' code='551' years='*' val='' format=''/>
            <Line id='88' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='89' section='120' code='551' years='*' val='' format=''/>
            <Line id='90' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='91' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='92' section='130' code='771' years='*' val='' format=''/>
            <Line id='93' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='94' section='130' code='771' years='*' val='' format=''/>
            <Line id='95' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='96' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='97' section='140' code='781' years='*' val='' format=''/>
            <Line id='98' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='99' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='100' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='101' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='102' section='140' code='781' years='*' val='' format=''/>
            <Line id='103' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='104' section='150' code='881' years='*' val='' format=''/>
            <Line id='105' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='106' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='107' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='108' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='109' section='150' code='881' years='*' val='' format=''/>
            <Line id='110' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='111' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='112' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='113' section='fyi' code='' years='*' val='' format=''/>
            <Line id='114' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='115' section='170' code='911' years='*' val='' format=''/>
            <Line id='116' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key X, with 102 Line elements. Section 10 lists four basic lines under
        /// codes 103 to 106 (FORM 990, 990-EZ, 990-PF and 990-C) and ends at the 153 sub-total
        /// without a 154 line, so the first S-marked sub-total is section 20's code 258. Sections
        /// 30 and 50 are absent, and the depreciation labels say STATE. Code 887 follows the
        /// 2008/2009+ LineDetail pattern, with MISSISSIPPI text for 2008.
        /// </summary>
        private static string USXMemoBillTemplate = @"<BillTemplate system='X'> <!-- BILL9 -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='103' years='*' val='         BASIC FEDERAL FORM 990           {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='104' years='*' val='         BASIC FEDERAL FORM 990-EZ        {0}' format='%2u               %8.2f'/>
            <Line id='9' section='10' code='105' years='*' val='         BASIC FEDERAL FORM 990-PF        {0}' format='%2u               %8.2f'/>
            <Line id='10' section='10' code='106' years='*' val='         BASIC FEDERAL FORM 990-C         {0}' format='%2u               %8.2f'/>
            <Line id='11' section='10' code='151' years='*' val='' format=''/>
            <Line id='12' section='10' code='151' years='*' val='         FORMS AND SCHEDULES' format=''/>
            <Line id='13' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='14' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='15' section='20' code='251' years='*' val='' format=''/>
            <Line id='16' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='18' section='20' code='251' years='*' val='' format=''/>
            <Line id='19' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='20' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='21' section='40' code='201' years='*' val='' format=''/>
            <Line id='22' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='23' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='24' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='25' section='40' code='201' years='*' val='' format=''/>
            <Line id='26' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='27' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='28' section='60' code='351' years='*' val='' format=''/>
            <Line id='29' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='30' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='31' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='32' section='60' code='364' years='*' val='            NEXT YEAR STATE DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='33' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='34' section='60' code='366' years='*' val='            CURR YEAR STATE DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='35' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='36' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='37' section='60' code='357' years='*' val='            ADDITIONAL COPIES           {0}' format='%4u %5.2f %7.2f'/>
            <Line id='38' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='39' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='40' section='60' code='887' years='...' val='' format=''>
              <LineDetail year='2008' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
              <LineDetail year='2009+' val='            NEW YORK CITY ELECTRONIC FILING EDIT   {0}' format='%7.2f'/>
            </Line>
            <Line id='41' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='42' section='60' code='351' years='*' val='' format=''/>
            <Line id='43' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='44' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='45' section='70' code='471' years='*' val='' format=''/>
            <Line id='46' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='47' section='70' code='471' years='*' val='' format=''/>
            <Line id='48' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='49' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='50' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='51' section='80' code='401' years='*' val='' format=''/>
            <Line id='52' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='53' section='80' code='401' years='*' val='' format=''/>
            <Line id='54' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='55' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='56' section='90' code='761' years='*' val='' format=''/>
            <Line id='57' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='58' section='90' code='761' years='*' val='' format=''/>
            <Line id='59' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='60' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='61' section='100' code='391' years='*' val='' format=''/>
            <Line id='62' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='63' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='64' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='65' section='100' code='391' years='*' val='' format=''/>
            <Line id='66' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='67' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='68' section='110' code='501' years='*' val='' format=''/>
            <Line id='69' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='70' section='110' code='501' years='*' val='' format=''/>
            <Line id='71' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='72' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='73' section='120' code='551' years='*' val='' format=''/>
            <Line id='74' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='75' section='120' code='551' years='*' val='' format=''/>
            <Line id='76' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='77' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='78' section='130' code='771' years='*' val='' format=''/>
            <Line id='79' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='80' section='130' code='771' years='*' val='' format=''/>
            <Line id='81' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='82' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='83' section='140' code='781' years='*' val='' format=''/>
            <Line id='84' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='85' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='86' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='87' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='88' section='140' code='781' years='*' val='' format=''/>
            <Line id='89' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='90' section='150' code='881' years='*' val='' format=''/>
            <Line id='91' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='92' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='93' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='94' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='95' section='150' code='881' years='*' val='' format=''/>
            <Line id='96' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='97' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='98' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='99' section='fyi' code='' years='*' val='' format=''/>
            <Line id='100' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='101' section='170' code='911' years='*' val='' format=''/>
            <Line id='102' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";
        /// <summary>
        /// Template for key Y, with 101 Line elements and basic lines FORM 706, 709 and 709-A under
        /// codes 103 to 105. It is the only template whose code 887 Line has years='*' and its own
        /// val and format instead of LineDetail children, so it carries a single MISSISSIPPI label
        /// with no per-year alternative. Like K and X, it has no 154 sub-total and a section 10
        /// heading without FEDERAL. Sections 30 and 50 are absent.
        /// </summary>
        private static string USYMemoBillTemplate = @"<BillTemplate system='Y'> <!-- BILLY -->
            <Line id='1' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='2' section='header' code='' years='*' val='         PFX FEE CALCULATION             QTY   AT      AMT     AMT' format=''/>
            <Line id='3' section='header' code='' years='*' val='--------------------------------------------------------------------------------' format=''/>
            <Line id='4' section='10' code='121' years='*' val='' format=''/>
            <Line id='5' section='10' code='122' years='*' val='         RERUN CODE..........{0}' format='%1c-%1c-%1c'/>
            <Line id='6' section='10' code='101' years='*' val='' format=''/>
            <Line id='7' section='10' code='103' years='*' val='         BASIC FEDERAL FORM 706           {0}' format='%2u               %8.2f'/>
            <Line id='8' section='10' code='104' years='*' val='         BASIC FEDERAL FORM 709           {0}' format='%2u               %8.2f'/>
            <Line id='9' section='10' code='105' years='*' val='         BASIC FEDERAL FORM 709-A         {0}' format='%2u               %8.2f'/>
            <Line id='10' section='10' code='151' years='*' val='' format=''/>
            <Line id='11' section='10' code='151' years='*' val='         FORMS AND SCHEDULES' format=''/>
            <Line id='12' section='10' code='152' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='13' section='10' code='153' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='14' section='20' code='251' years='*' val='' format=''/>
            <Line id='15' section='20' code='252' years='*' val='         BOX CHARGES                   {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='16' section='20' code='253' years='*' val='         ASSET CHARGES                 {0}' format='%5u %5.2f         %8.2f'/>
            <Line id='17' section='20' code='251' years='*' val='' format=''/>
            <Line id='18' section='20' code='258' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='19' section='40' code='112' years='*' val=' PAGE' format=''/>
            <Line id='20' section='40' code='201' years='*' val='' format=''/>
            <Line id='21' section='40' code='201' years='*' val='         STATE &amp; CITY FORMS &amp; SCHEDULES' format=''/>
            <Line id='22' section='40' code='202' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='23' section='40' code='204' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='24' section='40' code='201' years='*' val='' format=''/>
            <Line id='25' section='40' code='205' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='26' section='60' code='112' years='*' val=' PAGE' format=''/>
            <Line id='27' section='60' code='351' years='*' val='' format=''/>
            <Line id='28' section='60' code='351' years='*' val='         ADDITIONAL ITEMS' format=''/>
            <Line id='29' section='60' code='368' years='*' val='            MULTI-STATE CHARGE                     {0}' format='%7.2f'/>
            <Line id='30' section='60' code='363' years='*' val='            NEXT YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='31' section='60' code='364' years='*' val='            NEXT YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='32' section='60' code='365' years='*' val='            CURR YEAR DEPR ASSETS       {0}' format='%4u %5.2f %7.2f'/>
            <Line id='33' section='60' code='366' years='*' val='            CURR YEAR ST/BK DEPR ASSETS {0}' format='%4u %5.2f %7.2f'/>
            <Line id='34' section='60' code='367' years='*' val='            LABELS                      {0}' format='%4u %5.2f %7.2f'/>
            <Line id='35' section='60' code='222' years='*' val='            DEPLETION                   {0}' format='%4u %5.2f %7.2f'/>
            <Line id='36' section='60' code='357' years='*' val='            ADDITIONAL COPIES           {0}' format='%4u %5.2f %7.2f'/>
            <Line id='37' section='60' code='354' years='*' val='            {0}' format='%-25.25s     %2u %5.2f %7.2f'/>
            <Line id='38' section='60' code='886' years='*' val='            FEDERAL ELECTRONIC FILING EDIT         {0}' format='%7.2f'/>
            <Line id='39' section='60' code='887' years='*' val='            MISSISSIPPI ELECTRONIC FILING EDIT     {0}' format='%7.2f'/>
            <Line id='40' section='60' code='355' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='41' section='60' code='351' years='*' val='' format=''/>
            <Line id='42' section='60' code='356' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='43' section='70' code='111' years='*' val=' PAGE' format=''/>
            <Line id='44' section='70' code='471' years='*' val='' format=''/>
            <Line id='45' section='70' code='472' years='*' val='            MAXIMUM RETURN DISCOUNT                        {0}' format='%8.2f'/>
            <Line id='46' section='70' code='471' years='*' val='' format=''/>
            <Line id='47' section='70' code='473' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='48' section='71' code='400' years='*' val=' COMPUTE GROSS FEE' format=''/>
            <Line id='49' section='80' code='111' years='*' val=' PAGE' format=''/>
            <Line id='50' section='80' code='401' years='*' val='' format=''/>
            <Line id='51' section='80' code='402' years='*' val='            RERUN DISCOUNT                                 {0}' format='%8.2f'/>
            <Line id='52' section='80' code='401' years='*' val='' format=''/>
            <Line id='53' section='80' code='403' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='54' section='90' code='111' years='*' val=' PAGE' format=''/>
            <Line id='55' section='90' code='761' years='*' val='' format=''/>
            <Line id='56' section='90' code='762' years='*' val='            REVIEW DISCOUNT                                {0}' format='%8.2f'/>
            <Line id='57' section='90' code='761' years='*' val='' format=''/>
            <Line id='58' section='90' code='763' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='59' section='100' code='111' years='*' val=' PAGE' format=''/>
            <Line id='60' section='100' code='391' years='*' val='' format=''/>
            <Line id='61' section='100' code='392' years='*' val='            REMOTE ENTRY DISCOUNT                          {0}' format='%8.2f'/>
            <Line id='62' section='100' code='394' years='*' val='            LASER PRINTBACK DISCOUNT                       {0}' format='%8.2f'/>
            <Line id='63' section='100' code='395' years='*' val='            REMOTE ENTRY/LASER PRINTBACK DISCOUNT          {0}' format='%8.2f'/>
            <Line id='64' section='100' code='391' years='*' val='' format=''/>
            <Line id='65' section='100' code='393' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='66' section='110' code='111' years='*' val=' PAGE' format=''/>
            <Line id='67' section='110' code='501' years='*' val='' format=''/>
            <Line id='68' section='110' code='502' years='*' val='            EXPEDITE CHARGE                                {0}' format='%8.2f'/>
            <Line id='69' section='110' code='501' years='*' val='' format=''/>
            <Line id='70' section='110' code='503' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='71' section='120' code='111' years='*' val=' PAGE' format=''/>
            <Line id='72' section='120' code='551' years='*' val='' format=''/>
            <Line id='73' section='120' code='552' years='*' val='            PRIORITY CHARGE                                {0}' format='%8.2f'/>
            <Line id='74' section='120' code='551' years='*' val='' format=''/>
            <Line id='75' section='120' code='553' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='76' section='130' code='111' years='*' val=' PAGE' format=''/>
            <Line id='77' section='130' code='771' years='*' val='' format=''/>
            <Line id='78' section='130' code='772' years='*' val='            PREVIEW DISCOUNT                               {0}' format='%8.2f'/>
            <Line id='79' section='130' code='771' years='*' val='' format=''/>
            <Line id='80' section='130' code='773' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='81' section='140' code='111' years='*' val=' PAGE' format=''/>
            <Line id='82' section='140' code='781' years='*' val='' format=''/>
            <Line id='83' section='140' code='781' years='*' val='         SPECIAL HANDLING' format=''/>
            <Line id='84' section='140' code='782' years='*' val='            CONFIDENTIAL PACKAGING                {0}' format='%7.2f'/>
            <Line id='85' section='140' code='785' years='*' val='            SPECIAL DISPATCH SHIPPING             {0}' format='%7.2f'/>
            <Line id='86' section='140' code='783' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='87' section='140' code='781' years='*' val='' format=''/>
            <Line id='88' section='140' code='784' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='89' section='150' code='881' years='*' val='' format=''/>
            <Line id='90' section='150' code='881' years='*' val='         OTHER ITEMS' format=''/>
            <Line id='91' section='150' code='882' years='*' val='            CLIENT ORGANIZER                      {0}' format='%7.2f'/>
            <Line id='92' section='150' code='885' years='*' val='            PROFORMA                              {0}' format='%7.2f'/>
            <Line id='93' section='150' code='883' years='*' val='               SUB-TOTAL.................................. {0}' format='%8.2f'/>
            <Line id='94' section='150' code='881' years='*' val='' format=''/>
            <Line id='95' section='150' code='884' years='*' val='         SUB-TOTAL........................................ {0} S' format='%8.2f'/>
            <Line id='96' section='160' code='902' years='*' val='         NET FEE.......................................... {0} T' format='%8.2f'/>
            <Line id='97' section='160' code='903' years='*' val='         NET FEE..........................................     NONE T' format=''/>
            <Line id='98' section='fyi' code='' years='*' val='' format=''/>
            <Line id='99' section='fyi' code='' years='*' val='                  FOR YOUR INFORMATION ONLY,  INVOICE TO FOLLOW' format=''/>
            <Line id='100' section='170' code='911' years='*' val='' format=''/>
            <Line id='101' section='170' code='912' years='*' val='         OFX RETURN CENTER PRINT CHARGE................... {0}' format='%8.2f'/>
            </BillTemplate>";

    }
}
