using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    /// <summary>
    /// An 8-bit grayscale page image (0 black, 255 white) that rectangles, polygons, images and
    /// TrueType text are drawn into, in pixels. Used where no graphics library may be used.
    /// </summary>
    internal sealed class GrayRaster
    {
        public GrayRaster(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new byte[width * height];
            for (int i = 0; i < Pixels.Length; i++)
            {
                Pixels[i] = 255;
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public byte[] Pixels { get; private set; }

        public void FillRectangle(double left, double top, double width, double height, byte gray)
        {
            int x0 = Clamp((int)Math.Round(left), Width);
            int y0 = Clamp((int)Math.Round(top), Height);
            int x1 = Clamp((int)Math.Round(left + Math.Max(width, 1)), Width);
            int y1 = Clamp((int)Math.Round(top + Math.Max(height, 1)), Height);
            for (int y = y0; y < y1; y++)
            {
                for (int x = x0; x < x1; x++)
                {
                    Pixels[y * Width + x] = gray;
                }
            }
        }

        /// <summary>Fills polygons by the non-zero rule, sampling at pixel centres.</summary>
        public void FillPolygons(IList<List<double[]>> polygons, byte gray)
        {
            if (polygons.Count == 0)
            {
                return;
            }
            double minY = polygons.SelectMany(p => p).Min(p => p[1]);
            double maxY = polygons.SelectMany(p => p).Max(p => p[1]);
            List<KeyValuePair<double, int>> crossings = new List<KeyValuePair<double, int>>();
            for (int y = Clamp((int)Math.Floor(minY), Height); y < Clamp((int)Math.Ceiling(maxY) + 1, Height); y++)
            {
                double sampleY = y + 0.5;
                crossings.Clear();
                foreach (List<double[]> polygon in polygons)
                {
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        double[] p = polygon[i];
                        double[] q = polygon[(i + 1) % polygon.Count];
                        if ((p[1] <= sampleY) == (q[1] <= sampleY))
                        {
                            continue;
                        }
                        double x = p[0] + (sampleY - p[1]) * (q[0] - p[0]) / (q[1] - p[1]);
                        crossings.Add(new KeyValuePair<double, int>(x, q[1] > p[1] ? 1 : -1));
                    }
                }
                crossings.Sort((m, n) => m.Key.CompareTo(n.Key));
                int winding = 0;
                for (int i = 0; i < crossings.Count - 1; i++)
                {
                    winding += crossings[i].Value;
                    if (winding == 0)
                    {
                        continue;
                    }
                    int x0 = Clamp((int)Math.Ceiling(crossings[i].Key - 0.5), Width);
                    int x1 = Clamp((int)Math.Ceiling(crossings[i + 1].Key - 0.5), Width);
                    for (int x = x0; x < x1; x++)
                    {
                        Pixels[y * Width + x] = gray;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one line of text with its top at the given position. The size is the em height
        /// in pixels. Returns the advance width in pixels.
        /// </summary>
        public double DrawText(TrueTypeFont font, string text, double left, double top, double size, byte gray, bool measureOnly)
        {
            double scale = size / font.UnitsPerEm;
            double baseline = top + font.Ascender * scale;
            double x = left;
            foreach (char character in text)
            {
                int glyph = font.GetGlyphIndex(character);
                if (!measureOnly)
                {
                    double originX = x;
                    List<List<double[]>> contours = font.GetContours(glyph)
                        .Select(c => c.Select(p => new[] { originX + p[0] * scale, baseline - p[1] * scale }).ToList())
                        .ToList();
                    FillPolygons(contours, gray);
                }
                x += font.GetAdvanceWidth(glyph) * scale;
            }
            return x - left;
        }

        /// <summary>Draws an image (gray values with alpha 0-255) scaled into the rectangle.</summary>
        public void DrawImage(byte[] gray, byte[] alpha, int imageWidth, int imageHeight, double left, double top, double width, double height)
        {
            int x0 = (int)Math.Round(left);
            int y0 = (int)Math.Round(top);
            int w = (int)Math.Round(width);
            int h = (int)Math.Round(height);
            for (int y = Math.Max(0, y0); y < Math.Min(Height, y0 + h); y++)
            {
                int sourceY = (y - y0) * imageHeight / h;
                for (int x = Math.Max(0, x0); x < Math.Min(Width, x0 + w); x++)
                {
                    int source = sourceY * imageWidth + (x - x0) * imageWidth / w;
                    int target = y * Width + x;
                    Pixels[target] = (byte)((gray[source] * alpha[source] + Pixels[target] * (255 - alpha[source])) / 255);
                }
            }
        }

        private static int Clamp(int value, int size)
        {
            return Math.Max(0, Math.Min(size, value));
        }
    }
}
