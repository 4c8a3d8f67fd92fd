// Stands in for Aspose.Words, a paid library that can't be had: reads a .docx's paragraphs and saves them as PDF or XPS through the plain page model (PageText). No licence is ever made.
using System;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf,
        Xps
    }

    /// <summary>The licence resources are absent and no key is made: SetLicense leaves the library unlicensed.</summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }

    /// <summary>A Word document: the paragraphs of the .docx read from the stream.</summary>
    public class Document
    {
        private readonly List<string> m_paragraphs;

        public Document(Stream stream)
        {
            m_paragraphs = PageText.ReadDocx(stream);
        }

        /// <summary>The document keeps the field results stored in it; there is no field engine to recompute them.</summary>
        public void UpdateFields()
        {
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            List<TextPage> pages = PageText.Layout(m_paragraphs);
            switch (saveFormat)
            {
                case SaveFormat.Pdf:
                    PageText.WritePdf(pages, stream);
                    break;
                case SaveFormat.Xps:
                    PageText.WriteXps(pages, stream);
                    break;
                default:
                    throw new NotSupportedException("Save format " + saveFormat + " is not supported.");
            }
        }
    }
}

namespace Aspose.Words.Saving
{
    /// <summary>Options of a save; the module names the type but sets none.</summary>
    public class SaveOptions
    {
    }
}
