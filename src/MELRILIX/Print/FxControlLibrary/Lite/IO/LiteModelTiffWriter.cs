/*
 * Each Lite page becomes one TIFF directory. The file is opened when the first page is written and
 * closed by Commit, which Dispose also calls. A page is drawn onto a white Gray8 bitmap whose
 * canvas is scaled once from DIPs to pixels, the mask first and the data over it. It is then
 * copied row by row into the directory. Typefaces are cached in a static dictionary keyed by font
 * file path and shared by all writers. Outside PDFs go to the inherited WriteOutsidePdfAsPictures.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using BitMiracle.LibTiff.Classic;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using SkiaSharp;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Writes Lite documents as one multi-page TIFF file (8-bit grayscale, 200 dots per inch,
    /// Deflate compressed) through LibTiff.NET: each page is drawn with SkiaSharp, its laser mask
    /// beneath, into a gray bitmap: rectangles, images and text in the TrueType faces that
    /// FontFileLocator finds. Outside PDFs are added as pictures of their pages.
    /// </summary>
    public class LiteModelTiffWriter : LiteModelWriterBase
    {
        private const int Dpi = 200;
        /// <summary>
        /// 200 / 96 ≈ 2.083: a page of 816 × 1056 DIPs becomes 1700 × 2200 pixels, which is 8.5 ×
        /// 11 inches.
        /// </summary>
        private const double PixelsPerDip = Dpi / 96.0;
        private const string DefaultFont = "Arial";

        /// <summary>
        /// Keys ignore case, so one file path in different casing shares a typeface; entries are
        /// never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SKTypeface> _typefaces = new ConcurrentDictionary<string, SKTypeface>(StringComparer.OrdinalIgnoreCase);

        private Tiff m_tiff;
        private int m_pageCount;

        protected override void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage)
        {
            // Without an output file, pages are dropped and m_pageCount stays as it is.
            if (string.IsNullOrEmpty(OutputFile))
            {
                return;
            }
            if (m_tiff == null)
            {
                // GetFullPath keeps GetDirectoryName from returning an empty string for a bare
                // file name.
                string folder = Path.GetDirectoryName(Path.GetFullPath(OutputFile));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                m_tiff = Tiff.Open(OutputFile, "w");
            }

            int width = (int)Math.Round((page.Width > 0 ? page.Width : 816) * PixelsPerDip);
            int height = (int)Math.Round((page.Height > 0 ? page.Height : 1056) * PixelsPerDip);
            // Gray8 stores one byte per pixel, so every color drawn ends up as a shade of gray.
            using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Gray8, SKAlphaType.Opaque)))
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                // Because the canvas is scaled here, the Draw methods work in DIPs and don't
                // convert.
                canvas.Scale((float)PixelsPerDip);
                if (maskPage != null)
                {
                    DrawPage(canvas, maskPage);
                }
                DrawPage(canvas, page);
                canvas.Flush();

                // Tags are set again for every page, since each directory carries its own.
                m_tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                m_tiff.SetField(TiffTag.IMAGEWIDTH, width);
                m_tiff.SetField(TiffTag.IMAGELENGTH, height);
                m_tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                m_tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                m_tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                m_tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                m_tiff.SetField(TiffTag.COMPRESSION, Compression.ADOBE_DEFLATE);
                m_tiff.SetField(TiffTag.ROWSPERSTRIP, 64);
                m_tiff.SetField(TiffTag.XRESOLUTION, (double)Dpi);
                m_tiff.SetField(TiffTag.YRESOLUTION, (double)Dpi);
                m_tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                // A zero-based page index; a total of 0 tells readers the page count is not known.
                m_tiff.SetField(TiffTag.PAGENUMBER, m_pageCount, 0);
                // Bitmap rows may be padded, with RowBytes greater than the width. Each row is
                // therefore taken from y × RowBytes, exactly width bytes long.
                byte[] pixels = bitmap.Bytes;
                byte[] row = new byte[width];
                for (int y = 0; y < height; y++)
                {
                    Buffer.BlockCopy(pixels, y * bitmap.RowBytes, row, 0, width);
                    m_tiff.WriteScanline(row, y);
                }
            }
            // Ends this page's directory, so the next page opens a new one.
            m_tiff.WriteDirectory();
            m_pageCount++;
        }

        protected override int WriteOutsidePdf(FixedDocument document)
        {
            return WriteOutsidePdfAsPictures(document);
        }

        /// <summary>Closes the TIFF file.</summary>
        public override void Commit()
        {
            // Setting m_tiff to null makes a repeated Commit or Dispose harmless.
            if (m_tiff != null)
            {
                m_tiff.Dispose();
                m_tiff = null;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Closes the file even when Commit was never called.
            Commit();
        }

        private void DrawPage(SKCanvas canvas, FixedPage page)
        {
            // Listed images lie beneath the page's elements.
            if (page.Images != null)
            {
                foreach (Model.Image image in page.Images)
                {
                    DrawImage(canvas, page, image);
                }
            }
            foreach (Element element in GetPageElements(page))
            {
                Model.Rectangle rectangle = element as Model.Rectangle;
                TextBlockBase text = element as TextBlockBase;
                Model.Image image = element as Model.Image;
                if (rectangle != null)
                {
                    DrawRectangle(canvas, rectangle);
                }
                else if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    // Empty text is filtered out above, before any font lookup.
                    DrawText(canvas, text);
                }
                else if (image != null)
                {
                    DrawImage(canvas, page, image);
                }
            }
        }

        private static void DrawRectangle(SKCanvas canvas, Model.Rectangle rectangle)
        {
            // Coordinates stay in DIPs; the canvas scale turns them into pixels.
            SKRect rect = SKRect.Create((float)rectangle.Left, (float)rectangle.Top, (float)rectangle.Width, (float)rectangle.Height);
            if (!rectangle.FillColor.IsEmpty && rectangle.FillColor.A > 0)
            {
                using (SKPaint paint = new SKPaint { Color = ToSKColor(rectangle.FillColor) })
                {
                    canvas.DrawRect(rect, paint);
                }
            }
            if (!rectangle.StrokeColor.IsEmpty && rectangle.StrokeColor.A > 0 && rectangle.StrokeThickness > 0)
            {
                // The border lies inside the rectangle, as WPF draws it.
                float thickness = (float)rectangle.StrokeThickness;
                // The stroke is centered on its path, so the rectangle is inset by half the
                // thickness. Left 0, Top 0, 100 × 50 with thickness 4 becomes 2, 2, 96 × 46, and
                // the border covers exactly the original outer edge.
                rect.Inflate(-thickness / 2, -thickness / 2);
                using (SKPaint paint = new SKPaint { Color = ToSKColor(rectangle.StrokeColor), Style = SKPaintStyle.Stroke, StrokeWidth = thickness })
                {
                    canvas.DrawRect(rect, paint);
                }
            }
        }

        private static void DrawText(SKCanvas canvas, TextBlockBase textBlock)
        {
            bool bold = IsBold(textBlock);
            // The bold flag handed back by FontFileLocator is not used again here.
            string fontFile = FontFileLocator.Find(string.IsNullOrEmpty(textBlock.FontType) ? DefaultFont : textBlock.FontType, ref bold);
            SKTypeface typeface = _typefaces.GetOrAdd(fontFile, f => SKTypeface.FromFile(f));
            string alignment = textBlock is TextBlock ? ((TextBlock)textBlock).HorizontalAlignment : null;
            // Without a width there is no box to align within, so left alignment is used.
            SKTextAlign align = textBlock.Width <= 0 ? SKTextAlign.Left
                : string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase) ? SKTextAlign.Center
                : string.Equals(alignment, "Right", StringComparison.OrdinalIgnoreCase) ? SKTextAlign.Right : SKTextAlign.Left;
            // The x position is the anchor for the alignment: centered text at Left 100 with Width
            // 200 is drawn around x = 200.
            float x = (float)(textBlock.Left + (align == SKTextAlign.Center ? textBlock.Width / 2 : align == SKTextAlign.Right ? textBlock.Width : 0));
            using (SKPaint paint = new SKPaint { Typeface = typeface, TextSize = (float)GetFontSize(textBlock), TextAlign = align, IsAntialias = true })
            {
                paint.Color = textBlock.Foreground.IsEmpty ? SKColors.Black : ToSKColor(textBlock.Foreground);
                // Skia's ascent is negative, so subtracting it puts the first baseline below Top,
                // with the top of the glyphs at Top.
                float baseline = (float)textBlock.Top - paint.FontMetrics.Ascent;
                foreach (string line in textBlock.Text.Replace("\r\n", "\n").Split('\n'))
                {
                    canvas.DrawText(line, x, baseline, paint);
                    // Lines are spaced at 1.15 × the text size, in DIPs.
                    baseline += paint.TextSize * 1.15f;
                }
            }
        }

        private void DrawImage(SKCanvas canvas, FixedPage page, Model.Image image)
        {
            byte[] data = GetImageBytes(page, image);
            // Decode returns null for data it can't read; the using statement allows a null
            // picture.
            using (SKBitmap picture = data == null ? null : SKBitmap.Decode(data))
            {
                if (picture == null)
                {
                    return;
                }
                // Without a size, the picture's pixel count is taken as DIPs and is scaled by the
                // canvas like everything else.
                float width = image.Width > 0 ? (float)image.Width : picture.Width;
                float height = image.Height > 0 ? (float)image.Height : picture.Height;
                canvas.DrawBitmap(picture, SKRect.Create((float)image.Left, (float)image.Top, width, height));
            }
        }

        private static SKColor ToSKColor(Color color)
        {
            // SKColor takes red, green, blue and then alpha, unlike FromArgb.
            return new SKColor(color.R, color.G, color.B, color.A);
        }
    }
}
