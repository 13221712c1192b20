// Stand-in for Microsoft.Ink (Tablet PC ink). Ink keeps strokes as lists of points in ink space (HIMETRIC, 0.01 mm)
// and reads and writes them in this stand-in's own text form ("ink:" then strokes "x,y x,y;..."), plain or Base64;
// the Ink Serialized Format of real tablets isn't decoded and loading it throws. The renderer draws the strokes
// with GDI+ at 96 dpi, scaled as asked; the clipboard copy puts that drawing on the Windows clipboard.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.Ink
{
    public enum PersistenceFormat { InkSerializedFormat, Base64InkSerializedFormat, Gif, Base64Gif }
    [Flags] public enum InkClipboardFormats { None = 0, InkSerializedFormat = 1, Bitmap = 0x40, EnhancedMetafile = 0x20, Default = 0x67 }
    public enum InkClipboardModes { Default = Copy, Copy = 0, Cut, ExtractOnly, DelayedCopy }

    public class Strokes : List<Point[]>
    {
        /// <summary>The rectangle round every point, in ink space.</summary>
        public Rectangle GetBoundingBox()
        {
            var all = this.SelectMany(s => s).ToList();
            if (all.Count == 0) return Rectangle.Empty;
            int x = all.Min(p => p.X), y = all.Min(p => p.Y);
            return new Rectangle(x, y, all.Max(p => p.X) - x, all.Max(p => p.Y) - y);
        }
    }

    public class Ink : IDisposable
    {
        private const string Header = "ink:";
        public Strokes Strokes { get; } = new Strokes();

        public void Load(byte[] data)
        {
            string text = Encoding.ASCII.GetString(data ?? new byte[0]).Trim('\0', ' ', '\r', '\n');
            if (!text.StartsWith(Header))
            {
                try { text = Encoding.ASCII.GetString(Convert.FromBase64String(text)); } catch (FormatException) { }
            }
            if (!text.StartsWith(Header)) throw new ArgumentException("The data is not ink this stand-in can read.", nameof(data));
            Strokes.Clear();
            foreach (string stroke in text.Substring(Header.Length).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Strokes.Add(stroke.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',')).Select(p => new Point(int.Parse(p[0], CultureInfo.InvariantCulture), int.Parse(p[1], CultureInfo.InvariantCulture))).ToArray());
        }

        public byte[] Save(PersistenceFormat format)
        {
            string text = Header + string.Join(";", Strokes.Select(s => string.Join(" ", s.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture)))));
            byte[] raw = Encoding.ASCII.GetBytes(text);
            switch (format)
            {
                case PersistenceFormat.Base64InkSerializedFormat: return Encoding.ASCII.GetBytes(Convert.ToBase64String(raw));
                case PersistenceFormat.Gif:
                case PersistenceFormat.Base64Gif:
                    using (var ms = new System.IO.MemoryStream())
                    using (Bitmap bmp = Renderer.ToBitmap(Strokes))
                    {
                        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                        return format == PersistenceFormat.Gif ? ms.ToArray() : Encoding.ASCII.GetBytes(Convert.ToBase64String(ms.ToArray()));
                    }
                default: return raw;
            }
        }

        /// <summary>Adds copies of the strokes, moved and scaled to fill the rectangle.</summary>
        public void AddStrokesAtRectangle(Strokes strokes, Rectangle destination)
        {
            Rectangle box = strokes.GetBoundingBox();
            double sx = box.Width == 0 ? 1 : (double)destination.Width / box.Width, sy = box.Height == 0 ? 1 : (double)destination.Height / box.Height;
            foreach (Point[] s in strokes.ToList())
                Strokes.Add(s.Select(p => new Point(destination.X + (int)((p.X - box.X) * sx), destination.Y + (int)((p.Y - box.Y) * sy))).ToArray());
        }

        /// <summary>Puts the strokes (all when null), drawn as a bitmap, on the clipboard.</summary>
        public System.Windows.Forms.IDataObject ClipboardCopy(Strokes strokes, InkClipboardFormats formats, InkClipboardModes mode)
        {
            var data = new System.Windows.Forms.DataObject();
            using (Bitmap bmp = Renderer.ToBitmap(strokes ?? Strokes))
            {
                if ((formats & InkClipboardFormats.Bitmap) != 0) data.SetImage(new Bitmap(bmp));
                if ((formats & InkClipboardFormats.InkSerializedFormat) != 0) data.SetData("Ink Serialized Format", Save(PersistenceFormat.InkSerializedFormat));
            }
            if (mode != InkClipboardModes.ExtractOnly) System.Windows.Forms.Clipboard.SetDataObject(data, true);
            if (mode == InkClipboardModes.Cut) (strokes ?? Strokes).Clear();
            return data;
        }

        public void Dispose() { }
    }

    public class InkPicture
    {
        public Ink Ink { get; set; } = new Ink();
    }

    public class Renderer
    {
        private float scaleX = 1, scaleY = 1;

        public void Scale(float x, float y) { scaleX *= x; scaleY *= y; }

        /// <summary>Draws the strokes; ink space (HIMETRIC) maps to pixels at 96 dpi, then the scale applies.</summary>
        public void Draw(Graphics g, Strokes strokes)
        {
            const float himetricPerPixel = 2540f / 96f;
            GraphicsState state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.ScaleTransform(scaleX / himetricPerPixel, scaleY / himetricPerPixel);
            using (var pen = new Pen(Color.Black, himetricPerPixel * 2))
                foreach (Point[] s in strokes.Where(s => s.Length > 0))
                    if (s.Length == 1) g.FillEllipse(Brushes.Black, s[0].X - himetricPerPixel, s[0].Y - himetricPerPixel, himetricPerPixel * 2, himetricPerPixel * 2);
                    else g.DrawLines(pen, s);
            g.Restore(state);
        }

        internal static Bitmap ToBitmap(Strokes strokes)
        {
            Rectangle box = strokes.GetBoundingBox();
            var bmp = new Bitmap(Math.Max(1, (box.Right * 96 / 2540) + 4), Math.Max(1, (box.Bottom * 96 / 2540) + 4));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                new Renderer().Draw(g, strokes);
            }
            return bmp;
        }
    }
}
