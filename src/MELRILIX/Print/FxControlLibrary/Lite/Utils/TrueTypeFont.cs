using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MELRILIX.Print.FxControlLibrary.Lite.Utils
{
    /// <summary>
    /// The outlines and advance widths of a TrueType font file, enough to draw text without a
    /// graphics library: character map (format 4), glyph outlines (simple and composite glyphs,
    /// quadratic curves flattened to lines), horizontal metrics. Units are font units, y upwards.
    /// </summary>
    internal sealed class TrueTypeFont
    {
        private static readonly ConcurrentDictionary<string, TrueTypeFont> s_fonts = new ConcurrentDictionary<string, TrueTypeFont>(StringComparer.OrdinalIgnoreCase);

        private readonly byte[] m_data;
        private readonly Dictionary<string, int> m_tables = new Dictionary<string, int>();
        private readonly int m_numberOfHMetrics;
        private readonly bool m_longLoca;
        private readonly int m_cmap;

        private TrueTypeFont(byte[] data)
        {
            m_data = data;
            int numTables = U16(4);
            for (int i = 0; i < numTables; i++)
            {
                int record = 12 + 16 * i;
                m_tables[Encoding.ASCII.GetString(data, record, 4)] = (int)U32(record + 8);
            }
            int head = m_tables["head"];
            UnitsPerEm = U16(head + 18);
            m_longLoca = S16(head + 50) != 0;
            int hhea = m_tables["hhea"];
            Ascender = S16(hhea + 4);
            m_numberOfHMetrics = U16(hhea + 34);
            m_cmap = FindUnicodeCmap();
        }

        public int UnitsPerEm { get; private set; }

        public int Ascender { get; private set; }

        /// <summary>The font of a file, read once per process.</summary>
        public static TrueTypeFont Load(string path)
        {
            return s_fonts.GetOrAdd(path, p => new TrueTypeFont(File.ReadAllBytes(p)));
        }

        public int GetGlyphIndex(char character)
        {
            if (m_cmap < 0)
            {
                return 0;
            }
            int segCountX2 = U16(m_cmap + 6);
            int endCodes = m_cmap + 14;
            int startCodes = endCodes + segCountX2 + 2;
            int idDeltas = startCodes + segCountX2;
            int idRangeOffsets = idDeltas + segCountX2;
            for (int segment = 0; segment < segCountX2; segment += 2)
            {
                if (U16(endCodes + segment) < character)
                {
                    continue;
                }
                int start = U16(startCodes + segment);
                if (start > character)
                {
                    return 0;
                }
                int delta = S16(idDeltas + segment);
                int rangeOffset = U16(idRangeOffsets + segment);
                if (rangeOffset == 0)
                {
                    return (character + delta) & 0xFFFF;
                }
                int glyph = U16(idRangeOffsets + segment + rangeOffset + 2 * (character - start));
                return glyph == 0 ? 0 : (glyph + delta) & 0xFFFF;
            }
            return 0;
        }

        public int GetAdvanceWidth(int glyph)
        {
            int hmtx = m_tables["hmtx"];
            return U16(hmtx + 4 * Math.Min(glyph, m_numberOfHMetrics - 1));
        }

        /// <summary>The glyph's closed contours as polygons in font units.</summary>
        public List<List<double[]>> GetContours(int glyph)
        {
            List<List<double[]>> contours = new List<List<double[]>>();
            AddContours(glyph, 1, 0, 0, 1, 0, 0, contours, 0);
            return contours;
        }

        private void AddContours(int glyph, double a, double b, double c, double d, double dx, double dy, List<List<double[]>> contours, int depth)
        {
            int loca = m_tables["loca"];
            int offset = m_longLoca ? (int)U32(loca + 4 * glyph) : U16(loca + 2 * glyph) * 2;
            int next = m_longLoca ? (int)U32(loca + 4 * glyph + 4) : U16(loca + 2 * glyph + 2) * 2;
            if (next <= offset || depth > 8)
            {
                return;
            }
            int position = m_tables["glyf"] + offset;
            int numberOfContours = S16(position);
            position += 10;
            if (numberOfContours < 0)
            {
                AddComposite(position, a, b, c, d, dx, dy, contours, depth);
                return;
            }

            int[] endPoints = new int[numberOfContours];
            for (int i = 0; i < numberOfContours; i++)
            {
                endPoints[i] = U16(position + 2 * i);
            }
            position += 2 * numberOfContours;
            position += 2 + U16(position);
            int count = numberOfContours == 0 ? 0 : endPoints[numberOfContours - 1] + 1;
            byte[] flags = new byte[count];
            for (int i = 0; i < count; i++)
            {
                byte flag = m_data[position++];
                flags[i] = flag;
                if ((flag & 8) != 0)
                {
                    int repeat = m_data[position++];
                    while (repeat-- > 0 && i + 1 < count)
                    {
                        flags[++i] = flag;
                    }
                }
            }
            int[] xs = ReadCoordinates(flags, ref position, 2, 16);
            int[] ys = ReadCoordinates(flags, ref position, 4, 32);

            int first = 0;
            foreach (int last in endPoints)
            {
                List<double[]> contour = new List<double[]>();
                int n = last - first + 1;
                for (int i = 0; i < n; i++)
                {
                    int current = first + i;
                    int following = first + (i + 1) % n;
                    double[] p = Transform(xs[current], ys[current], a, b, c, d, dx, dy);
                    double[] q = Transform(xs[following], ys[following], a, b, c, d, dx, dy);
                    bool pOn = (flags[current] & 1) != 0;
                    bool qOn = (flags[following] & 1) != 0;
                    if (pOn)
                    {
                        contour.Add(p);
                    }
                    else
                    {
                        // An off-curve point is the control point of a curve between the on-curve
                        // points (real or implied midpoints) on either side of it.
                        int previous = first + (i + n - 1) % n;
                        double[] o = Transform(xs[previous], ys[previous], a, b, c, d, dx, dy);
                        double[] from = (flags[previous] & 1) != 0 ? o : Mid(o, p);
                        double[] to = qOn ? q : Mid(p, q);
                        for (int step = 1; step <= 4; step++)
                        {
                            double t = step / 4.0;
                            double u = 1 - t;
                            contour.Add(new[] { u * u * from[0] + 2 * u * t * p[0] + t * t * to[0], u * u * from[1] + 2 * u * t * p[1] + t * t * to[1] });
                        }
                    }
                }
                if (contour.Count > 1)
                {
                    contours.Add(contour);
                }
                first = last + 1;
            }
        }

        private void AddComposite(int position, double a, double b, double c, double d, double dx, double dy, List<List<double[]>> contours, int depth)
        {
            int flags;
            do
            {
                flags = U16(position);
                int glyph = U16(position + 2);
                position += 4;
                double ox;
                double oy;
                if ((flags & 1) != 0)
                {
                    ox = S16(position);
                    oy = S16(position + 2);
                    position += 4;
                }
                else
                {
                    ox = (sbyte)m_data[position];
                    oy = (sbyte)m_data[position + 1];
                    position += 2;
                }
                double ca = 1, cb = 0, cc = 0, cd = 1;
                if ((flags & 8) != 0)
                {
                    ca = cd = F2Dot14(position);
                    position += 2;
                }
                else if ((flags & 0x40) != 0)
                {
                    ca = F2Dot14(position);
                    cd = F2Dot14(position + 2);
                    position += 4;
                }
                else if ((flags & 0x80) != 0)
                {
                    ca = F2Dot14(position);
                    cb = F2Dot14(position + 2);
                    cc = F2Dot14(position + 4);
                    cd = F2Dot14(position + 6);
                    position += 8;
                }
                if ((flags & 2) == 0)
                {
                    // Components placed by matching points are drawn unmoved.
                    ox = 0;
                    oy = 0;
                }
                double[] offset = Transform(ox, oy, a, b, c, d, dx, dy);
                AddContours(glyph, ca * a + cb * c, ca * b + cb * d, cc * a + cd * c, cc * b + cd * d, offset[0], offset[1], contours, depth + 1);
            }
            while ((flags & 0x20) != 0);
        }

        private int[] ReadCoordinates(byte[] flags, ref int position, int shortFlag, int sameFlag)
        {
            int[] values = new int[flags.Length];
            int value = 0;
            for (int i = 0; i < flags.Length; i++)
            {
                if ((flags[i] & shortFlag) != 0)
                {
                    int delta = m_data[position++];
                    value += (flags[i] & sameFlag) != 0 ? delta : -delta;
                }
                else if ((flags[i] & sameFlag) == 0)
                {
                    value += S16(position);
                    position += 2;
                }
                values[i] = value;
            }
            return values;
        }

        private int FindUnicodeCmap()
        {
            int cmap = m_tables["cmap"];
            int count = U16(cmap + 2);
            for (int i = 0; i < count; i++)
            {
                int platform = U16(cmap + 4 + 8 * i);
                int encoding = U16(cmap + 6 + 8 * i);
                int subtable = cmap + (int)U32(cmap + 8 + 8 * i);
                if ((platform == 3 && encoding == 1 || platform == 0) && U16(subtable) == 4)
                {
                    return subtable;
                }
            }
            return -1;
        }

        private static double[] Transform(double x, double y, double a, double b, double c, double d, double dx, double dy)
        {
            return new[] { a * x + c * y + dx, b * x + d * y + dy };
        }

        private static double[] Mid(double[] p, double[] q)
        {
            return new[] { (p[0] + q[0]) / 2, (p[1] + q[1]) / 2 };
        }

        private double F2Dot14(int position)
        {
            return S16(position) / 16384.0;
        }

        private int U16(int position)
        {
            return (m_data[position] << 8) | m_data[position + 1];
        }

        private int S16(int position)
        {
            return (short)U16(position);
        }

        private uint U32(int position)
        {
            return (uint)((m_data[position] << 24) | (m_data[position + 1] << 16) | (m_data[position + 2] << 8) | m_data[position + 3]);
        }
    }
}
