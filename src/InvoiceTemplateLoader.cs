/*
 * Builds an ordered list of invoice template lines from an XML template and can write them out as
 * text. Each constructor stores the country, year, system and optional path, then calls Load at
 * once, so Lines is filled before the object is returned. Load reads the file at Path if it
 * exists, and otherwise asks InvoiceTemplates for the template of System. Load walks the
 * BillTemplate/Line nodes, and IsApplicable keeps only the entries whose year rule matches Year.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace MELRILIX.Print.Printing.Classes
{
    public sealed class InvoiceTemplateLoader
    {
        #region Constants
        /// <summary>
        /// Year rule that matches any Year in IsApplicable.
        /// </summary>
        private const string AllYears = "*";
        /// <summary>
        /// Returned by GetShortValue when an id or code attribute is missing or is not a valid
        /// short.
        /// </summary>
        public const short NoCode = -10;

        public const string HeaderSection = "header";
        public const string InfoSection = "info";
        public const string FyiSection = "fyi";
        public const string PageBreak = " PAGE";

        #endregion

        #region Private fields.
        /// <summary>
        /// Filled only by Load, through ProcessOneLine and ProcessDetailsList, in document order.
        /// </summary>
        private List<TemplateLine> _lines = new List<TemplateLine>();
        #endregion


        /// <summary>
        /// A templatePath that names no existing file does not throw here; Load falls back to the
        /// template for system instead.
        /// </summary>
        public InvoiceTemplateLoader(string country, int year, string system, string templatePath)
        {
            if (string.IsNullOrEmpty(country))
                throw new ArgumentNullException("country");

            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            Country = country;
            Year = year;
            System = system;
            Path = templatePath;
            Load();
        }

        /// <summary>
        /// With Path empty, Load always uses the template chosen by system.
        /// </summary>
        public InvoiceTemplateLoader(string country, int year, string system)
        {
            if (string.IsNullOrEmpty(country))
                throw new ArgumentNullException("country");

            Country = country;
            Year = year;
            System = system;
            Path = string.Empty;
            Load();
        }

        #region Public properties.
        public string Country { get; private set; }
        public int Year { get; private set; }
        public string System { get; private set; }

        public string Path { get; private set; }

        public List<TemplateLine> Lines
        {
            get { return _lines; }
        }
        #endregion



        #region Private methods
        private void Load()
        {
            var invoiceFormat = new XmlDocument();

            if (!string.IsNullOrEmpty(Path) && File.Exists(Path))
            {
                invoiceFormat.Load(Path);
            }
            else
            {
                // Embeded Templates.
                var template = InvoiceTemplates.GetTemplate(System);
                invoiceFormat.LoadXml(template);
            }

            var rootNode = invoiceFormat.SelectSingleNode("BillTemplate");

            // A document without a BillTemplate root leaves Lines empty instead of throwing.
            if (rootNode == null) return;

            var lineNodes = rootNode.SelectNodes("Line");

            if (lineNodes == null || lineNodes.Count < 1) return;

            // A Line with no children is one entry; a Line with children picks one variant from
            // its LineDetail children.
            foreach (XmlNode lineNode in lineNodes)
            {
                if (!lineNode.HasChildNodes)
                {
                    ProcessOneLine(lineNode);
                    continue;
                }

                // Node with child nodes.
                var detailNodes = lineNode.SelectNodes("LineDetail");

                // A Line that has children but no LineDetail discards every line gathered so far
                // and stops, so the whole template yields an empty list.
                if (detailNodes == null || detailNodes.Count < 1)
                {
                    _lines.Clear();
                    return;
                }

                // Only the first LineDetail whose year rule matches is added; a Line with no
                // matching detail adds nothing.
                foreach (XmlNode detailNode in detailNodes)
                {
                    if (ProcessDetailsList(lineNode, detailNode))
                        break;
                }
            }
        }

        private void ProcessOneLine(XmlNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            if (node.Attributes == null)
                return;

            var years = GetStringValue(node.Attributes["years"]);

            if (!IsApplicable(years))
                return;

            var id = GetShortValue(node.Attributes["id"]);
            var section = GetStringValue(node.Attributes["section"]);
            var code = GetShortValue(node.Attributes["code"]);
            var value = GetStringValue(node.Attributes["val"]);
            var format = GetStringValue(node.Attributes["format"]);

            _lines.Add(new TemplateLine
            {
                Id = id,
                Section = section,
                Code = code,
                Value = value,
                Format = format
            });
        }

        /// <summary>
        /// Merges a Line with one of its LineDetail children: id and code come from the parent, and
        /// section, val and format come from the detail. Returns true only when an entry was added,
        /// which tells Load to stop scanning the siblings.
        /// </summary>
        private bool ProcessDetailsList(XmlNode parentNode, XmlNode node)
        {
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            if (parentNode.Attributes == null)
                return false;

            if (node == null)
                throw new ArgumentNullException("node");

            if (node.Attributes == null)
                return false;

            var year = GetStringValue(node.Attributes["year"]);

            if (!IsApplicable(year))
                return false;

            var id = GetShortValue(parentNode.Attributes["id"]);
            var section = GetStringValue(node.Attributes["section"]);
            var code = GetShortValue(parentNode.Attributes["code"]);
            var value = GetStringValue(node.Attributes["val"]);
            var format = GetStringValue(node.Attributes["format"]);

            _lines.Add(new TemplateLine
            {
                Id = id,
                Section = section,
                Code = code,
                Value = value,
                Format = format
            });

            return true;
        }

        /// <summary>
        /// Examples with Year 2017: "*" and "2017" match; "2015+" matches because 2017 &gt;= 2015;
        /// "2020+" does not. An empty or missing attribute never matches, so such a line is
        /// skipped.
        /// </summary>
        private bool IsApplicable(string years)
        {
            if (string.IsNullOrEmpty(years))
                return false;

            if (years == AllYears)
                return true;

            if (years == Year.ToString(CultureInfo.InvariantCulture))
                return true;

            if (years.EndsWith("+"))
            {
                int val;
                // A bare "+" leaves an empty string, which fails to parse and so does not match.
                if (!int.TryParse(years.Substring(0, years.Length - 1), out val))
                    return false;

                return Year >= val;
            }
            return false;
        }

        private short GetShortValue(XmlAttribute attr)
        {
            if (attr == null)
                return NoCode;

            short val;
            // Text that is not a number, or that lies outside the range of short, such as "40000",
            // also yields NoCode.
            if (!short.TryParse(attr.Value, out val))
                return NoCode;

            return val;
        }

        /// <summary>
        /// Callers always get a non-null string, so a missing attribute and an empty one are
        /// treated the same.
        /// </summary>
        private string GetStringValue(XmlAttribute attr)
        {
            if (attr == null)
                return string.Empty;

            if (!string.IsNullOrEmpty(attr.Value))
                return attr.Value;

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Appends to the file, so earlier content and the output of earlier calls stay in place.
        /// </summary>
        public void SaveTemplateToFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            if (_lines == null || _lines.Count < 1)
                return;

            foreach (var line in _lines)
            {
                // Value serves as the composite format and Format as its single argument. For
                // example, Value "Total: {0}" with Format "N2" writes "Total: N2". Braces in Value
                // that do not form a valid format item make string.Format throw a FormatException.
                var value = string.Format(line.Value, line.Format);
                File.AppendAllText(path, value + Environment.NewLine);
            }
        }
    }


    public sealed class TemplateLine
    {
        public short Id { get; set; }
        public string Section { get; set; }
        public short Code { get; set; }
        public string Value { get; set; }
        public string Format { get; set; }
    }
}
