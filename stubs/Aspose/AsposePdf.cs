// Stands in for Aspose.Pdf, a paid library that can't be had: opens PDFs with PDFsharp and XPS packages through the plain page model (PageText), and saves PDF or XPS. PDF page content is not re-rendered into XPS (no renderer): an XPS made from a PDF has its pages and their sizes. No licence is ever made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public enum SaveFormat
    {
        Pdf,
        Xps
    }

    public enum PdfFormat
    {
        v_1_4
    }

    public enum ConvertErrorAction
    {
        Delete
    }

    /// <summary>The licence resources are absent and no key is made: SetLicense leaves the library unlicensed.</summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }

    /// <summary>How a document stream is read; the base reads PDF.</summary>
    public class LoadOptions
    {
    }

    /// <summary>Reads the stream as an XPS package.</summary>
    public class XpsLoadOptions : LoadOptions
    {
    }

    public class XpsSaveOptions
    {
    }

    public class PageCollection
    {
        internal PageCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    /// <summary>A PDF document (PDFsharp), or the pages of an XPS package.</summary>
    public class Document : IDisposable
    {
        private PdfDocument m_pdf;
        private readonly List<TextPage> m_xpsPages;

        public Document(string fileName)
        {
            m_pdf = PdfReader.Open(fileName, PdfDocumentOpenMode.Modify);
        }

        public Document(MemoryStream stream, LoadOptions options)
        {
            if (options is XpsLoadOptions)
            {
                m_xpsPages = PageText.ReadXps(stream);
            }
            else
            {
                m_pdf = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            }
        }

        public PageCollection Pages
        {
            get { return new PageCollection(m_pdf != null ? m_pdf.PageCount : m_xpsPages.Count); }
        }

        /// <summary>Marks the PDF as the given version; PDFsharp writes nothing a PDF 1.4 reader can't take, so nothing is deleted. The log stream is left empty.</summary>
        public void Convert(Stream log, PdfFormat format, ConvertErrorAction action)
        {
            if (m_pdf != null)
            {
                m_pdf.Version = 14;
            }
        }

        public void Save(Stream stream, SaveFormat format)
        {
            if (format == SaveFormat.Xps)
            {
                PageText.WriteXps(GetPages(), stream);
            }
            else if (m_pdf != null)
            {
                m_pdf.Save(stream, false);
            }
            else
            {
                PageText.WritePdf(m_xpsPages, stream);
            }
        }

        public void Save(string fileName, SaveFormat format)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                Save(stream, format);
            }
        }

        public void Save(string fileName, XpsSaveOptions options)
        {
            Save(fileName, SaveFormat.Xps);
        }

        private List<TextPage> GetPages()
        {
            return m_xpsPages ?? m_pdf.Pages.Cast<PdfPage>().Select(p => new TextPage { Width = p.Width.Point / 0.75, Height = p.Height.Point / 0.75 }).ToList();
        }

        public void Dispose()
        {
            if (m_pdf != null)
            {
                m_pdf.Dispose();
                m_pdf = null;
            }
        }
    }
}
