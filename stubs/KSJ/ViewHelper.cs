// Stand-in for the KSJ SDK's view and file helpers (KSJ.SDK.MstnNet.Helper, KSJ.PublicFunc.MstnNet):
// the host has no screen, so a "view capture" draws the active model's geometry in plan into a PNG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace KSJ.SDK.MstnNet.Helper
{
    public static class KSJViewHelper
    {
        /// <summary>Draws every line, circle and text of the active model (children included) projected on
        /// the XY plane, fitted to an image of the given size: black on white.</summary>
        public static void PrintViewScreen(string pngPath, Size size)
        {
            var lines = new List<DPoint3d[]>();
            var texts = new List<Element>();
            var model = Session.Instance.GetActiveDgnModel();
            if (model != null)
                foreach (var e in model.GetGraphicElements()) Collect(e, lines, texts);

            // A text's box: from its origin, about one height per character wide.
            var all = lines.SelectMany(l => l).Concat(texts.SelectMany(t => new[] { TextOrigin(t), TextOrigin(t) + new DVector3d(t.Text.Length * t.Radius, t.Radius, 0) })).ToList();
            double minX = all.Count > 0 ? all.Min(p => p.X) : 0, maxX = all.Count > 0 ? all.Max(p => p.X) : 1;
            double minY = all.Count > 0 ? all.Min(p => p.Y) : 0, maxY = all.Count > 0 ? all.Max(p => p.Y) : 1;
            const float margin = 20;
            double scale = Math.Min((size.Width - 2 * margin) / Math.Max(maxX - minX, 1e-9), (size.Height - 2 * margin) / Math.Max(maxY - minY, 1e-9));
            double offX = (size.Width - (maxX - minX) * scale) / 2, offY = (size.Height - (maxY - minY) * scale) / 2;
            Func<DPoint3d, PointF> toPixel = p => new PointF((float)(offX + (p.X - minX) * scale), (float)(size.Height - offY - (p.Y - minY) * scale));

            using (var bitmap = new Bitmap(size.Width, size.Height))
            using (var g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(Color.Black, 1))
            {
                g.Clear(Color.White);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                foreach (var line in lines) g.DrawLines(pen, line.Select(toPixel).ToArray());
                foreach (var t in texts)
                {
                    float height = (float)Math.Max(8, t.Radius * scale);
                    using (var font = new Font(FontFamily.GenericSansSerif, height, GraphicsUnit.Pixel))
                    {
                        var at = toPixel(TextOrigin(t));
                        g.DrawString(t.Text, font, Brushes.Black, at.X, at.Y - height);
                    }
                }
                string path = pngPath.Replace('\\', '/');
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                using (var stream = File.Create(path)) bitmap.Save(stream, ImageFormat.Png);
            }
        }

        static void Collect(Element e, List<DPoint3d[]> lines, List<Element> texts)
        {
            if (!string.IsNullOrEmpty(e.Text)) texts.Add(e);
            else if (e is EllipseElement && e.Points.Count >= 2) lines.Add(Circle(e.Points));
            else if (e.Points.Count >= 2) lines.Add(e.Points.ToArray());
            foreach (var c in e.Children) Collect(c, lines, texts);
        }

        // A circle as a closed polygon: Points[0] centre, Points[1] rim, Points[2] (if any) the rim a quarter turn on.
        static DPoint3d[] Circle(List<DPoint3d> p)
        {
            DVector3d u = p[1] - p[0], v = p.Count > 2 ? p[2] - p[0] : new DVector3d(-u.Y, u.X, 0);
            return Enumerable.Range(0, 49).Select(i => p[0] + u * Math.Cos(i * Math.PI / 24) + v * Math.Sin(i * Math.PI / 24)).ToArray();
        }

        static DPoint3d TextOrigin(Element t)
        {
            var d = t as DisplayableElement;
            return d != null ? d.Origin : t.Points.FirstOrDefault();
        }
    }
}

namespace KSJ.PublicFunc.MstnNet
{
    public static class DgnFileUtil
    {
        public static List<DgnModel> GetFileAllModel(DgnFile file)
        {
            return file == null ? new List<DgnModel>() : file.Models.ToList();
        }
    }
}
