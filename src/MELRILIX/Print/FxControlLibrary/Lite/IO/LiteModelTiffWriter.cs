using System;
using System.Drawing;
using System.IO;
using BitMiracle.LibTiff.Classic;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Writes Lite documents as one multi-page TIFF file (8-bit grayscale, 200 dots per inch,
    /// Deflate compressed) through LibTiff.NET: each page is drawn with its laser mask beneath
    /// into a gray raster, rectangles, PNG images and TrueType text at their positions. Outside
    /// PDFs cannot be drawn here and are left out.
    /// </summary>
    public class LiteModelTiffWriter : LiteModelWriterBase
    {
        private const int Dpi = 200;
        private const double PixelsPerDip = Dpi / 96.0;
        private const string DefaultFont = "Arial";

        private Tiff m_tiff;
        private int m_pageCount;

        protected override void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage)
        {
            if (string.IsNullOrEmpty(OutputFile))
            {
                return;
            }
            if (m_tiff == null)
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(OutputFile));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                m_tiff = Tiff.Open(OutputFile, "w");
            }

            GrayRaster raster = new GrayRaster((int)Math.Round((page.Width > 0 ? page.Width : 816) * PixelsPerDip), (int)Math.Round((page.Height > 0 ? page.Height : 1056) * PixelsPerDip));
            if (maskPage != null)
            {
                DrawPage(raster, maskPage);
            }
            DrawPage(raster, page);

            m_tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
            m_tiff.SetField(TiffTag.IMAGEWIDTH, raster.Width);
            m_tiff.SetField(TiffTag.IMAGELENGTH, raster.Height);
            m_tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
            m_tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            m_tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
            m_tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            m_tiff.SetField(TiffTag.COMPRESSION, Compression.ADOBE_DEFLATE);
            m_tiff.SetField(TiffTag.ROWSPERSTRIP, 64);
            m_tiff.SetField(TiffTag.XRESOLUTION, (double)Dpi);
            m_tiff.SetField(TiffTag.YRESOLUTION, (double)Dpi);
            m_tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
            m_tiff.SetField(TiffTag.PAGENUMBER, m_pageCount, 0);
            byte[] row = new byte[raster.Width];
            for (int y = 0; y < raster.Height; y++)
            {
                Buffer.BlockCopy(raster.Pixels, y * raster.Width, row, 0, raster.Width);
                m_tiff.WriteScanline(row, y);
            }
            m_tiff.WriteDirectory();
            m_pageCount++;
        }

        /// <summary>Closes the TIFF file.</summary>
        public override void Commit()
        {
            if (m_tiff != null)
            {
                m_tiff.Dispose();
                m_tiff = null;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            Commit();
        }

        private void DrawPage(GrayRaster raster, FixedPage page)
        {
            if (page.Images != null)
            {
                foreach (Model.Image image in page.Images)
                {
                    DrawImage(raster, page, image);
                }
            }
            foreach (Element element in GetPageElements(page))
            {
                Model.Rectangle rectangle = element as Model.Rectangle;
                TextBlockBase text = element as TextBlockBase;
                Model.Image image = element as Model.Image;
                if (rectangle != null)
                {
                    DrawRectangle(raster, rectangle);
                }
                else if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    DrawText(raster, text);
                }
                else if (image != null)
                {
                    DrawImage(raster, page, image);
                }
            }
        }

        private static void DrawRectangle(GrayRaster raster, Model.Rectangle rectangle)
        {
            double left = rectangle.Left * PixelsPerDip;
            double top = rectangle.Top * PixelsPerDip;
            double width = rectangle.Width * PixelsPerDip;
            double height = rectangle.Height * PixelsPerDip;
            if (!rectangle.FillColor.IsEmpty && rectangle.FillColor.A > 0)
            {
                raster.FillRectangle(left, top, width, height, ToGray(rectangle.FillColor));
            }
            if (!rectangle.StrokeColor.IsEmpty && rectangle.StrokeColor.A > 0 && rectangle.StrokeThickness > 0)
            {
                double thickness = Math.Max(1, rectangle.StrokeThickness * PixelsPerDip);
                byte gray = ToGray(rectangle.StrokeColor);
                raster.FillRectangle(left, top, width, thickness, gray);
                raster.FillRectangle(left, top + height - thickness, width, thickness, gray);
                raster.FillRectangle(left, top, thickness, height, gray);
                raster.FillRectangle(left + width - thickness, top, thickness, height, gray);
            }
        }

        private static void DrawText(GrayRaster raster, TextBlockBase textBlock)
        {
            bool bold = IsBold(textBlock);
            TrueTypeFont font = TrueTypeFont.Load(FontFileLocator.Find(string.IsNullOrEmpty(textBlock.FontType) ? DefaultFont : textBlock.FontType, ref bold));
            double size = GetFontSize(textBlock) * PixelsPerDip;
            byte gray = textBlock.Foreground.IsEmpty ? (byte)0 : ToGray(textBlock.Foreground);
            string alignment = textBlock is TextBlock ? ((TextBlock)textBlock).HorizontalAlignment : null;
            double top = textBlock.Top * PixelsPerDip;
            foreach (string line in textBlock.Text.Replace("\r\n", "\n").Split('\n'))
            {
                double left = textBlock.Left * PixelsPerDip;
                double width = textBlock.Width * PixelsPerDip;
                if (width > 0 && (string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase) || string.Equals(alignment, "Right", StringComparison.OrdinalIgnoreCase)))
                {
                    double free = width - raster.DrawText(font, line, 0, 0, size, gray, true);
                    left += string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase) ? free / 2 : free;
                }
                raster.DrawText(font, line, left, top, size, gray, false);
                top += size * 1.15;
            }
        }

        private void DrawImage(GrayRaster raster, FixedPage page, Model.Image image)
        {
            byte[] data = GetImageBytes(page, image);
            int width, height;
            byte[] gray, alpha;
            if (data == null || !PngDecoder.TryDecode(data, out width, out height, out gray, out alpha))
            {
                return;
            }
            double drawWidth = (image.Width > 0 ? image.Width : width) * PixelsPerDip;
            double drawHeight = (image.Height > 0 ? image.Height : height) * PixelsPerDip;
            raster.DrawImage(gray, alpha, width, height, image.Left * PixelsPerDip, image.Top * PixelsPerDip, drawWidth, drawHeight);
        }

        private static byte ToGray(Color color)
        {
            int luminance = (color.R * 299 + color.G * 587 + color.B * 114) / 1000;
            return (byte)((luminance * color.A + 255 * (255 - color.A)) / 255);
        }
    }
}
