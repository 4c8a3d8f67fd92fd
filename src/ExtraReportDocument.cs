/*
 * Holds one run of extra report text and breaks it into pages of at most 53 wrapped lines of 67
 * characters, with the header at the top of each page. The builder calls PrepareSingleExtraReport
 * once per transmittal block. A header block becomes the header; other blocks are decoded and
 * appended line by line, and filled pages go to a pending list that is returned to the caller.
 * FinalizeReportData moves the current page and the pending pages into ReportBodyList, which the
 * builder later turns into fixed pages. _LinesAvailable tracks the free lines on the current page
 * throughout.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;
using System.Collections.Generic;
using System.Text;

namespace MELRILIX.Print.Printing.Classes
{
    public class ExtraReportDocument : DocumentBase
    {
        /// <summary>
        /// _ReportContent is the page being filled, _ReportContentList holds completed pages
        /// waiting for FinalizeReportData, and _ReportBodyList is the final page list read by the
        /// builder.
        /// </summary>
        string _xamlFile;
        IReturn m_Return;
        StringBuilder _ReportContent;
        List<string> _ReportContentList;
        List<string> _ReportBodyList;

#pragma warning disable 649
        /// <summary>
        /// Free lines left on the current page; starts at a full page and drops by one for each
        /// appended line.
        /// </summary>
        private int _LinesAvailable = _MaxLinePerPage;//default;
#pragma warning restore 649

        /// <summary>
        /// A page holds 53 lines including the header, and text is wrapped at 67 characters when
        /// lines are counted.
        /// </summary>
        private const int _MaxLinePerPage = 53;
        private const int _MaxCharPerPage = 67;

        /// <summary>
        /// Every read asks ReportingHelper for the mask page again.
        /// </summary>
        public FixedPage ExtraReportFxPage
        {
            get
            {
                return ReportingHelper.GetFxLaserMaskXAML(m_Return, _xamlFile);
            }
        }

        public System.Windows.Documents.FixedPage ExtraReportPage
        {
            get
            {
                return ReportingHelper.GetLaserMaskXAML(_xamlFile, m_Return);
            }
        }

        public string ReportContent
        {
            get
            {
                return _ReportContent.ToString();
            }
        }

        public List<string> ReportBodyList
        {
            get
            {
                return _ReportBodyList;
            }
        }

        public string LaserXamlFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Header text, set by a header block or by the second constructor; each new page starts
        /// with it.
        /// </summary>
        public string DocHeader
        {
            get
            {
                return HeaderContent.Data;
            }
        }

        public ExtraReportDocument(int year, string country, string prodType, IReturn iReturn, string laserXamlFilename)
            : base(year, country, prodType, iReturn)
        {
            _xamlFile = laserXamlFilename;
            m_Return = iReturn;
            _ReportBodyList = new List<string>();
            _ReportContent = new StringBuilder();
            LaserXamlFilename = laserXamlFilename;
        }

        /// <summary>
        /// Creates a document for a page whose text is already known, as the builder does for
        /// spilled pages. The free-line count drops by the wrapped length of that text, so a
        /// 20-line text leaves 33 lines free.
        /// </summary>
        public ExtraReportDocument(int year, string country, string prodType, IReturn iReturn, string laserXamlFilename, string pageContent, string headerContent)
            : base(year, country, prodType, iReturn)
        {
            _xamlFile = laserXamlFilename;
            m_Return = iReturn;
            _ReportBodyList = new List<string>();
            _ReportContent = new StringBuilder();
            _ReportContent.Append(pageContent);

            List<string> reportbodylist = LineWrapHelper.Wrap(_ReportContent.ToString(), _MaxCharPerPage);
            if (reportbodylist != null && reportbodylist.Count > 0)
            {
                _LinesAvailable -= reportbodylist.Count;
            }

            // The header is stored with its wrapped line count so later pages can reserve room for
            // it.
            HeaderContent = new DocumentHeader { Data = headerContent, Length = LineWrapHelper.Wrap(headerContent, _MaxCharPerPage).Count };
            LaserXamlFilename = laserXamlFilename;
        }

        /// <summary>
        /// Adds one decoded block to the current page. It returns the completed pages held so far,
        /// or null when no page has been completed since the last FinalizeReportData. footer and
        /// head stay 0, and tail comes from the skip-after count; all three go to FormatContent.
        /// </summary>
        public List<string> PrepareSingleExtraReport(DiagTableEntry transEntry, Entities.TransDataDTO transData, bool fitInSamePage)
        {
            int nPages = 1;//default

            string temp = string.Empty;
            int dataLength = 0;
            byte[] m_Data;
            bool isHeader = false;
            int footer = 0, head = 0, tail = 0;

            if (!System.DBNull.Value.Equals(transData.DataLength))
            {
                dataLength = transData.DataLength;
            }

            // don't need it so far
            if (!System.DBNull.Value.Equals(transData.fAttachPrev))
            {
                bool nAttachPrev = transData.fAttachPrev;
            }
            if (!System.DBNull.Value.Equals(transData.fAttachNext))
            {
                bool nAttachNext = transData.fAttachNext;
            }
            if (!System.DBNull.Value.Equals(transData.nSkipAfter))
            {
                tail = transData.nSkipAfter;
            }
            if (!System.DBNull.Value.Equals(transData.fHeader))
            {
                isHeader = transData.fHeader;
            }

            // Process the transmittal data byte array
            if (!System.DBNull.Value.Equals(transData.data))
            {
                m_Data = transData.data;

                // A positive parameter is passed as the numeric parameter, otherwise 0 is passed.
                if (transEntry.DiagParam > 0)
                {
                    temp = FormatContent(footer, tail, head, DecodeDiagText(dataLength, m_Data, transEntry.DiagParam.ToString(), System.Convert.ToUInt32(transEntry.DiagParam), false, false));
                }
                else
                {
                    temp = FormatContent(footer, tail, head, DecodeDiagText(dataLength, m_Data, transEntry.DiagParam.ToString(), 0, false, false));
                }

                // A header block replaces the header and is appended to the current page, leaving
                // 53 lines less its length free; a 3-line header leaves 50.
                if (isHeader)
                {
                    DocumentHeader header = new DocumentHeader();
                    header.Data = temp;
                    header.Length = LineWrapHelper.Wrap(temp, _MaxCharPerPage).Count;
                    HeaderContent = header;
                    _ReportContent.Append(temp);
                    _LinesAvailable = _MaxLinePerPage - HeaderContent.Length;
                }
                else
                {
                    List<string> bodyContent = LineWrapHelper.Wrap(temp, _MaxCharPerPage);
                    int len = bodyContent.Count;

                    if (_ReportContent != null)
                    {
                        // An empty page is first given the header, so every page begins with it.
                        if (_ReportContent.Length == 0)
                        {
                            _ReportContent.Append(HeaderContent.Data);
                            _LinesAvailable = _MaxLinePerPage;
                            _LinesAvailable = _LinesAvailable - HeaderContent.Length;
                        }
                    }

                    // When the block does not fit, a must-fit block or a full page first closes
                    // the current page, but only if it holds more than the header, and then starts
                    // a fresh page.
                    if (len > _LinesAvailable)
                    {
                        if (fitInSamePage || _LinesAvailable <= 0)
                        {
                            _LinesAvailable = _MaxLinePerPage - HeaderContent.Length;
                            if (_ReportContentList == null)
                            {
                                _ReportContentList = new List<string>();
                            }

                            if (_ReportContent.Length > HeaderContent.Data.Length)
                            {
                                _ReportContentList.Add(_ReportContent.ToString());
                                _ReportContent.Remove(0, _ReportContent.Length);
                                _ReportContent.Append(HeaderContent.Data);
                                _LinesAvailable = _MaxLinePerPage;
                                _LinesAvailable = _LinesAvailable - HeaderContent.Length;
                            }
                        }
                        // Example: with a 3-line header, 10 lines free and a block of 65 lines,
                        // ceil(55 / 50) adds 2 pages, so nPages is 3.
                        if (len > _LinesAvailable)
                        {
                            // Lines beyond the current page go to further pages, each holding
                            // 53 lines less the heading.
                            nPages += System.Convert.ToInt32(System.Math.Ceiling(System.Convert.ToDouble(len - _LinesAvailable) / (_MaxLinePerPage - HeaderContent.Length)));
                            if (_ReportContentList == null)
                            {
                                _ReportContentList = new List<string>();
                            }
                        }
                    }

                    // j carries over from page to page, so each page continues where the previous
                    // one stopped. In the example above the three pages take 10, 50 and 5 lines.
                    int j = 0;
                    for (int i = 0; i < nPages; i++)
                    {
                        // From the second page on, the full page is stored and a new page opens
                        // with the heading. The line count is reset to 53 less the heading.
                        if (i > 0)
                        {
                            _LinesAvailable = _MaxLinePerPage;
                            _LinesAvailable = _LinesAvailable - HeaderContent.Length;
                            _ReportContentList.Add(_ReportContent.ToString());
                            _ReportContent.Remove(0, _ReportContent.Length);
                            _ReportContent.Append(HeaderContent.Data);
                        }

                        while (j < bodyContent.Count)
                        {
                            // A full page takes no further line.
                            if (_LinesAvailable <= 0)
                            {
                                break;
                            }

                            _ReportContent.Append(bodyContent[j]);

                            _LinesAvailable--;
                            j++;
                        }
                    }

                    // Once any page has been completed, the current page is also moved to the list
                    // and the buffer is emptied, so the caller receives every page of the block
                    // and ReportContent is left empty.
                    if (_ReportContentList != null)
                    {
                        _ReportContentList.Add(_ReportContent.ToString());
                        _ReportContent.Remove(0, _ReportContent.Length);
                    }
                }
            }

            return _ReportContentList;
        }

        /// <summary>
        /// Moves pending text into ReportBodyList, the current page first and then the completed
        /// pages. Nothing moves when the current page is empty, so pages still in the pending list
        /// stay there.
        /// </summary>
        public void FinalizeReportData()
        {
            if (_ReportContent.Length > 0)
            {
                _ReportBodyList.Add(_ReportContent.ToString());
                if (_ReportContentList != null && _ReportContentList.Count > 0)
                {
                    _ReportBodyList.AddRange(_ReportContentList);
                    _ReportContentList.Clear();
                    _ReportContentList = null;
                }
                _ReportContent.Remove(0, _ReportContent.Length);
            }
        }
    }
}
