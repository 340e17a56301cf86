// Stand-in for SignaturePad.Forms: a pad that keeps the strokes drawn on it, raises StrokeCompleted and Cleared,
// and renders the strokes to a PNG image. Setting Strokes stands for a finger drawing them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(SignaturePadView), 12.0);

        List<Point[]> strokes = new List<Point[]>();

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public double CaptionFontSize { get => (double)GetValue(CaptionFontSizeProperty); set => SetValue(CaptionFontSizeProperty, value); }

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        public bool IsBlank => strokes.Count == 0;
        public IEnumerable<Point> Points => strokes.SelectMany(s => s);

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => strokes.Select(s => s.AsEnumerable()).ToList();
            set
            {
                strokes = (value ?? Enumerable.Empty<IEnumerable<Point>>()).Select(s => s.ToArray()).Where(s => s.Length > 0).ToList();
                (IsBlank ? Cleared : StrokeCompleted)?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank) return Task.FromResult<Stream>(null);
            // A JPEG request throws NotSupportedException here, whereas SignaturePad.Forms itself
            // can encode the signature as JPEG as well as PNG, so any caller that passes
            // SignatureImageFormat.Jpeg gets an exception from this pad.
            if (format != SignatureImageFormat.Png) throw new NotSupportedException("Only PNG images are made here.");
            var pen = Math.Max(1, (int)Math.Ceiling(StrokeWidth));
            var all = Points.ToList();
            double minX = shouldCrop ? all.Min(p => p.X) - pen : 0, minY = shouldCrop ? all.Min(p => p.Y) - pen : 0;
            int w = (int)Math.Ceiling((shouldCrop ? all.Max(p => p.X) + pen : Math.Max(WidthRequest, all.Max(p => p.X) + pen)) - minX) + 1;
            int h = (int)Math.Ceiling((shouldCrop ? all.Max(p => p.Y) + pen : Math.Max(HeightRequest, all.Max(p => p.Y) + pen)) - minY) + 1;
            var rgba = new byte[w * h * 4];
            var c = StrokeColor;
            void Dot(double x, double y)
            {
                for (int dy = -pen / 2; dy <= pen / 2; dy++)
                    for (int dx = -pen / 2; dx <= pen / 2; dx++)
                    {
                        int px = (int)Math.Round(x - minX) + dx, py = (int)Math.Round(y - minY) + dy;
                        if (px < 0 || py < 0 || px >= w || py >= h) continue;
                        int i = (py * w + px) * 4;
                        rgba[i] = (byte)(c.R * 255); rgba[i + 1] = (byte)(c.G * 255); rgba[i + 2] = (byte)(c.B * 255); rgba[i + 3] = 255;
                    }
            }
            foreach (var s in strokes)
            {
                Dot(s[0].X, s[0].Y);
                for (int k = 1; k < s.Length; k++)
                {
                    int steps = (int)Math.Ceiling(s[k - 1].Distance(s[k])) + 1;
                    for (int t = 1; t <= steps; t++)
                        Dot(s[k - 1].X + (s[k].X - s[k - 1].X) * t / steps, s[k - 1].Y + (s[k].Y - s[k - 1].Y) * t / steps);
                }
            }
            return Task.FromResult<Stream>(new MemoryStream(EncodePng(w, h, rgba)));
        }

        static byte[] EncodePng(int w, int h, byte[] rgba)
        {
            var raw = new byte[(w * 4 + 1) * h];
            for (int y = 0; y < h; y++) Buffer.BlockCopy(rgba, y * w * 4, raw, y * (w * 4 + 1) + 1, w * 4);
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)w); BigEndian(header, 4, (uint)h);
            header[8] = 8; header[9] = 6; // 8-bit RGBA
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var buffer = new byte[4];
            BigEndian(buffer, 0, (uint)data.Length); png.Write(buffer, 0, 4);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buffer, 0, ~crc); png.Write(buffer, 0, 4);
        }

        static void BigEndian(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24); buffer[at + 1] = (byte)(value >> 16); buffer[at + 2] = (byte)(value >> 8); buffer[at + 3] = (byte)value;
        }
    }
}
