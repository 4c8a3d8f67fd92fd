using System;
using System.IO;
using System.IO.Compression;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    /// <summary>
    /// Decodes a non-interlaced PNG with 8-bit samples (gray, gray+alpha, RGB, RGBA or palette)
    /// into gray values and alpha, for drawing images into a GrayRaster.
    /// </summary>
    internal static class PngDecoder
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>False when the bytes are not a PNG this decoder reads.</summary>
        public static bool TryDecode(byte[] png, out int width, out int height, out byte[] gray, out byte[] alpha)
        {
            width = height = 0;
            gray = alpha = null;
            if (png.Length < 8 || !CompareSignature(png))
            {
                return false;
            }
            int colorType = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream compressed = new MemoryStream();
            int position = 8;
            while (position + 8 <= png.Length)
            {
                int length = ReadInt(png, position);
                string type = System.Text.Encoding.ASCII.GetString(png, position + 4, 4);
                int data = position + 8;
                if (type == "IHDR")
                {
                    width = ReadInt(png, data);
                    height = ReadInt(png, data + 4);
                    colorType = png[data + 9];
                    if (png[data + 8] != 8 || png[data + 12] != 0)
                    {
                        return false;
                    }
                }
                else if (type == "PLTE")
                {
                    palette = new byte[length];
                    Array.Copy(png, data, palette, 0, length);
                }
                else if (type == "tRNS")
                {
                    transparency = new byte[length];
                    Array.Copy(png, data, transparency, 0, length);
                }
                else if (type == "IDAT")
                {
                    compressed.Write(png, data, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                position = data + length + 4;
            }

            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (channels == 0 || width <= 0 || height <= 0)
            {
                return false;
            }
            int stride = width * channels;
            byte[] raw = new byte[height * stride];
            compressed.Position = 2;
            using (DeflateStream inflater = new DeflateStream(compressed, CompressionMode.Decompress))
            {
                byte[] previous = new byte[stride];
                byte[] line = new byte[stride];
                for (int y = 0; y < height; y++)
                {
                    int filter = inflater.ReadByte();
                    ReadFully(inflater, line);
                    Unfilter(filter, line, previous, channels);
                    Array.Copy(line, 0, raw, y * stride, stride);
                    byte[] swap = previous;
                    previous = line;
                    line = swap;
                }
            }

            gray = new byte[width * height];
            alpha = new byte[width * height];
            for (int i = 0; i < width * height; i++)
            {
                int r, g, b, a = 255;
                int s = i * channels;
                if (colorType == 3)
                {
                    int index = raw[s];
                    r = palette[3 * index];
                    g = palette[3 * index + 1];
                    b = palette[3 * index + 2];
                    a = transparency != null && index < transparency.Length ? transparency[index] : 255;
                }
                else if (channels <= 2)
                {
                    r = g = b = raw[s];
                    a = channels == 2 ? raw[s + 1] : 255;
                }
                else
                {
                    r = raw[s];
                    g = raw[s + 1];
                    b = raw[s + 2];
                    a = channels == 4 ? raw[s + 3] : 255;
                }
                gray[i] = (byte)((r * 299 + g * 587 + b * 114) / 1000);
                alpha[i] = (byte)a;
            }
            return true;
        }

        private static void Unfilter(int filter, byte[] line, byte[] previous, int bytesPerPixel)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int left = i >= bytesPerPixel ? line[i - bytesPerPixel] : 0;
                int up = previous[i];
                int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
                int predictor;
                switch (filter)
                {
                    case 1: predictor = left; break;
                    case 2: predictor = up; break;
                    case 3: predictor = (left + up) / 2; break;
                    case 4: predictor = Paeth(left, up, upLeft); break;
                    default: predictor = 0; break;
                }
                line[i] = (byte)(line[i] + predictor);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static void ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    throw new InvalidDataException("PNG image data ends early.");
                }
                read += count;
            }
        }

        private static int ReadInt(byte[] data, int position)
        {
            return (data[position] << 24) | (data[position + 1] << 16) | (data[position + 2] << 8) | data[position + 3];
        }

        private static bool CompareSignature(byte[] png)
        {
            for (int i = 0; i < s_signature.Length; i++)
            {
                if (png[i] != s_signature[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
