// Stand-in for the KSJ SDK's small utilities: enum descriptions, point conversion, tolerant double
// comparison.
using System;
using System.ComponentModel;
using System.Reflection;
using Bentley.GeometryNET;

namespace KSJ.SDK.PlatformNET.Enum
{
    public static class KSJEnum
    {
        /// <summary>The value's [Description], or its name.</summary>
        public static string GetDescrption(System.Enum value)
        {
            string name = value.ToString();
            var field = value.GetType().GetField(name);
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : name;
        }
    }
}

namespace KSJ.SDK.Tools
{
    public static class ConvertTool
    {
        /// <summary>The point's X, Y and Z as a new point: the stand-in's XYZ type is DPoint3d itself.</summary>
        public static DPoint3d DPoint3dToXYZ(DPoint3d point) { return new DPoint3d(point.X, point.Y, point.Z); }
    }
}

namespace KSJ.PublicFunc.Util
{
    public static class MathUtility
    {
        public static bool DoubleEqual(this double a, double b, double eps) { return Math.Abs(a - b) <= eps; }
        public static bool DoubleUnEqual(this double a, double b, double eps) { return !DoubleEqual(a, b, eps); }
    }
}
