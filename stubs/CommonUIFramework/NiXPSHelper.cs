// Stands in for the shell's NiXPS helper (an XPS-to-PDF library that can't be had): reads the XPS package's page text and sizes and writes them as PDF pages through the Aspose stand-in's page model (PDFsharp); no renderer, so only Glyphs text is carried over, and there are no bookmarks.
using System.IO;
using Aspose;

namespace MELRILIX.CommonUIFramework.Controls.PDFHelper
{
    public static class NiXPSHelper
    {
        public static bool ConvertToPDFWithBookMarks(string xpsFile, string pdfFile)
        {
            using (FileStream input = File.OpenRead(xpsFile))
            using (FileStream output = new FileStream(pdfFile, FileMode.Create))
            {
                PageText.WritePdf(PageText.ReadXps(input), output);
            }
            return true;
        }
    }
}
