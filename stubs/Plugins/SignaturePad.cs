// Stand-in for the Xamarin.Controls.SignaturePad.Forms package (not served by any registry here).
// There is no touch screen: the host draws by adding strokes (lists of points), and the pad
// renders them as a PNG image; an empty pad gives no image (null), as the real one does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// The image formats a signature can be exported in.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }

    /// <summary>
    /// How the signature image is drawn.
    /// </summary>
    public struct ImageConstructionSettings
    {
        public Color? BackgroundColor { get; set; }
    }

    /// <summary>
    /// The pad the user signs on.
    /// </summary>
    public class SignaturePadView : View
    {
        public List<List<Point>> Strokes { get; } = new List<List<Point>>();

        public bool IsBlank => !Strokes.Any(s => s.Count > 0);

        /// <summary>
        /// Unlike the real pad, which draws strokes in the view's stroke color and width, this stub
        /// inks each stroke as a one-pixel black line. Of the settings it reads only the background
        /// color.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }
            var points = Strokes.SelectMany(s => s).ToList();
            int width = (int)Math.Ceiling(points.Max(p => p.X)) + 2;
            int height = (int)Math.Ceiling(points.Max(p => p.Y)) + 2;
            Color bg = settings.BackgroundColor ?? Color.White;
            var rows = new byte[height, width];
            foreach (var stroke in Strokes)
            {
                for (int i = 0; i < stroke.Count; i++)
                {
                    Point a = stroke[i], b = stroke[Math.Min(i + 1, stroke.Count - 1)];
                    int steps = (int)Math.Max(1, Math.Ceiling(a.Distance(b)));
                    for (int k = 0; k <= steps; k++)
                    {
                        int x = (int)Math.Round(a.X + (b.X - a.X) * k / steps);
                        int y = (int)Math.Round(a.Y + (b.Y - a.Y) * k / steps);
                        if (x >= 0 && y >= 0)
                        {
                            rows[y, x] = 1;
                        }
                    }
                }
            }
            return Task.FromResult<Stream>(new MemoryStream(EncodePng(rows, width, height, bg)));
        }

        static byte[] EncodePng(byte[,] ink, int width, int height, Color bg)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = ink[y, x] == 1 ? Color.Black : bg;
                    raw.WriteByte((byte)(c.R * 255));
                    raw.WriteByte((byte)(c.G * 255));
                    raw.WriteByte((byte)(c.B * 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            WriteBigEndian(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                buf[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, buf, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            WriteBigEndian(buf, 8 + data.Length, ~crc);
            s.Write(buf, 0, buf.Length);
        }

        static void WriteBigEndian(byte[] buf, int offset, uint value)
        {
            buf[offset] = (byte)(value >> 24);
            buf[offset + 1] = (byte)(value >> 16);
            buf[offset + 2] = (byte)(value >> 8);
            buf[offset + 3] = (byte)value;
        }
    }
}
