// Stand-in for the KSJ SDK's host helpers (KSJ.SDK.MstnNet): key-ins, progress bar (console),
// active file/model, units, and the element factories (circle, line, line string, swept solid).
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace KSJ.SDK.MstnNet
{
    public static class KSJKeyIn
    {
        /// <summary>Sends a key-in to the host, which runs it through its key-in tables.</summary>
        public static void KeyIn(string keyin) { Session.Instance.Keyin(keyin); }

        /// <summary>Sends a key-in and returns once it has run (the host runs key-ins at once).</summary>
        public static void SynchronizedKeyIn(string keyin) { Session.Instance.Keyin(keyin); }
    }

    /// <summary>A progress bar written to the console: the title, then a line every 10 percent.</summary>
    public static class KSJProgressBar
    {
        static string s_title;
        static int s_min, s_max, s_lastTenth;

        public static void StartProgressBar(string title, int min, int max)
        {
            s_title = title; s_min = min; s_max = max; s_lastTenth = -1;
            Console.WriteLine(title);
        }

        public static void UpdateProgressBar(int value, string text)
        {
            int span = Math.Max(1, s_max - s_min);
            int percent = Math.Max(0, Math.Min(100, (value - s_min) * 100 / span));
            if (percent / 10 == s_lastTenth && string.IsNullOrEmpty(text)) return;
            s_lastTenth = percent / 10;
            Console.WriteLine("  {0}% {1}", percent, text);
        }

        public static void EndProgressBar() { Console.WriteLine("{0} 完成", s_title); }
    }

    public static class GeneralUtil
    {
        public static Bentley.Interop.MicroStationDGN.Application ComApp { get { return Bentley.Interop.MicroStationDGN.Application.Instance; } }
        public static DgnFile ActiveFile { get { return Session.Instance.GetActiveDgnFile(); } }
    }

    public static class KSJView
    {
        /// <summary>Makes the first 3D model of the active file the active model (left as it is when the file has none).</summary>
        public static void MakeThreeDViewActive()
        {
            var file = Session.Instance.GetActiveDgnFile();
            var model = file == null ? null : file.Models.FirstOrDefault(m => m.Is3d);
            if (model != null) Session.Instance.ActiveModel = model;
        }
    }

    public static class KSJApplication
    {
        /// <summary>A circle in the plane of the rotation's first two columns (the third is its normal).
        /// The last argument is the host's fill mode; callers pass 0 (outline), the only kind drawn.</summary>
        public static Element CreateCircleElement1(DPoint3d center, double radius, DMatrix3d rotation, int fillMode = 0)
        {
            var circle = new EllipseElement(center, center + rotation.Multiply(new DPoint3d(radius, 0, 0)), radius);
            // Points[2]: a second rim point a quarter turn on, so that the circle's plane follows every transform.
            circle.Points.Add(center + rotation.Multiply(new DPoint3d(0, radius, 0)));
            return circle;
        }

        /// <summary>A line string through the points, or null for fewer than two.</summary>
        public static Element CreateLineElement1(List<DPoint3d> points)
        {
            return points == null || points.Count < 2 ? null : new LineStringElement(points);
        }

        public static Element CreateLineElement2(DPoint3d start, DPoint3d end) { return new LineElement(start, end); }

        /// <summary>The solid swept by the profile along the path, or null when either is missing.</summary>
        public static Element SweepProfileAlongPath3(Element profile, Element path)
        {
            return profile == null || path == null ? null : new SurfaceOrSolidElement(profile, path);
        }
    }

    public static class KSJModel
    {
        /// <summary>Makes the model of the active file with this name the active one (reported when there is none).</summary>
        public static void ActivateAndDisplay(string modelName)
        {
            var file = Session.Instance.GetActiveDgnFile();
            var model = file == null ? null : file.Models.FirstOrDefault(m => m.ModelName == modelName);
            if (model == null) Console.WriteLine("没有模型 {0}", modelName);
            else Session.Instance.ActiveModel = model;
        }
    }

    public static class UnitUtil
    {
        /// <summary>Host units (UORs) per metre.</summary>
        public static double UORsPerMeter { get { return Units.UORsPerMeter; } }
    }
}
