using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintTaxIntegration;

namespace MELRILIX.Print.DataAccess.Classes
{
    /// <summary>
    /// Reads the module's print offset data: a plain XML file that ships with the module
    /// (PrintOffsetData.xml beside the assembly, or the file the appSettings entry
    /// "PrintOffsetData" names). Per tax system (year, country, product) it holds each form's menu
    /// name and titles, the print form records and the transmittal text blocks.
    /// </summary>
    public class DBComponent : IDisposable
    {
        /// <summary>appSettings key of the offset data file.</summary>
        public const string OffsetDataSetting = "PrintOffsetData";

        private XDocument m_offsetData;

        /// <summary>The offset data file in use.</summary>
        public static string OffsetDataPath
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[OffsetDataSetting];
                return string.IsNullOrWhiteSpace(configured)
                    ? Path.Combine(Path.GetDirectoryName(typeof(DBComponent).Assembly.Location), "PrintOffsetData.xml")
                    : configured;
            }
        }

        /// <summary>
        /// The menu name and titles of every form of the tax system, by form name: the first entry
        /// is the menu name, the second the long title.
        /// </summary>
        public void GetMenuNameAndTitlesFromOffsetDB(int year, string country, string productId, out Dictionary<string, StringCollection> formTitles)
        {
            formTitles = new Dictionary<string, StringCollection>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement form in TaxSystem(year, country, productId).Elements("Form"))
            {
                var titles = new StringCollection();
                titles.AddRange(form.Elements("Title").Select(t => t.Value).ToArray());
                formTitles[(string)form.Attribute("name")] = titles;
            }
        }

        /// <summary>The transmittal blocks of the tax system whose index is in <paramref name="blockIndices"/>, in file order.</summary>
        public List<TransDataDTO> GetTransmitalInfoDTOByBlockIndex(int year, string country, string productId, List<int> blockIndices)
        {
            var blocks = new List<TransDataDTO>();
            foreach (XElement block in TaxSystem(year, country, productId).Elements("TransBlock"))
            {
                int index = Number(block, "index");
                if (blockIndices == null || !blockIndices.Contains(index))
                {
                    continue;
                }

                byte[] data = HexToBytes(((string)block.Element("Data") ?? string.Empty));
                blocks.Add(new TransDataDTO
                {
                    BlockIndex = index,
                    LeftMargin = Number(block, "leftMargin"),
                    RightMargin = Number(block, "rightMargin"),
                    TopMargin = Number(block, "topMargin"),
                    BottomMargin = Number(block, "bottomMargin"),
                    nSkipBefore = Number(block, "skipBefore"),
                    nSkipAfter = Number(block, "skipAfter"),
                    fNewPage = Flag(block, "newPage"),
                    fHeader = Flag(block, "header"),
                    fMustFit = Flag(block, "mustFit"),
                    fAllCaps = Flag(block, "allCaps"),
                    fAttachPrev = Flag(block, "attachPrev"),
                    fAttachNext = Flag(block, "attachNext"),
                    fHFFirst = Flag(block, "hfFirst"),
                    fHFLast = Flag(block, "hfLast"),
                    fHFAll = Flag(block, "hfAll"),
                    fHFSkip = Flag(block, "hfSkip"),
                    LaserImg = (string)block.Attribute("laserImg") ?? string.Empty,
                    data = data,
                    DataLength = data.Length
                });
            }

            return blocks;
        }

        /// <summary>
        /// The print form ("Forte") records of the tax system of one form type (e.g. "I", the
        /// data-entry forms) and unit, in file order, with the form's menu name and long title.
        /// </summary>
        public List<ForteRecordDTO> GetForteRecords(int year, string country, string productId, string formType, string unitCode)
        {
            Dictionary<string, StringCollection> titles;
            GetMenuNameAndTitlesFromOffsetDB(year, country, productId, out titles);
            return TaxSystem(year, country, productId).Elements("Forte")
                .Where(f => string.Equals((string)f.Attribute("type"), formType, StringComparison.OrdinalIgnoreCase)
                    && string.Equals((string)f.Attribute("unit"), unitCode, StringComparison.OrdinalIgnoreCase))
                .Select(f =>
                {
                    string name = (string)f.Attribute("form");
                    StringCollection formTitles;
                    titles.TryGetValue(name, out formTitles);
                    return new ForteRecordDTO
                    {
                        OutputFormName = name,
                        MenuName = formTitles != null && formTitles.Count > 0 ? formTitles[0] : name,
                        LongMenuName = formTitles != null && formTitles.Count > 1 ? formTitles[1] : string.Empty,
                        UnitCode = (string)f.Attribute("unit")
                    };
                }).ToList();
        }

        private IEnumerable<XElement> TaxSystemElements()
        {
            if (m_offsetData == null)
            {
                m_offsetData = XDocument.Load(OffsetDataPath);
            }

            return m_offsetData.Root.Elements("TaxSystem");
        }

        internal XElement TaxSystem(int year, string country, string productId)
        {
            return TaxSystemElements().FirstOrDefault(t => Number(t, "year") == year
                && string.Equals((string)t.Attribute("country"), country, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)t.Attribute("product"), productId, StringComparison.OrdinalIgnoreCase))
                ?? new XElement("TaxSystem");
        }

        private static int Number(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool Flag(XElement element, string name)
        {
            return string.Equals((string)element.Attribute(name), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The block's data bytes are stored as hexadecimal pairs; white space between them is ignored.</summary>
        private static byte[] HexToBytes(string hex)
        {
            string digits = new string(hex.Where(c => !char.IsWhiteSpace(c)).ToArray());
            var bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(digits.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }

        public void Dispose()
        {
            m_offsetData = null;
        }
    }
}
