// Stand-in for the host's COM interop (Bentley.Interop.MicroStationDGN): the Application object over
// the session's active design file, and its point and matrix value types.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;

namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdCoordAxis { msdCoordAxisX = 0, msdCoordAxisY = 1, msdCoordAxisZ = 2 }

    public struct Point3d
    {
        public double X, Y, Z;
    }

    /// <summary>A 3x3 matrix by rows.</summary>
    public struct Matrix3d
    {
        public Point3d RowX, RowY, RowZ;
    }

    public class ModelReference
    {
        internal ModelReference(DgnModel model) { Model = model; }
        public DgnModel Model { get; private set; }
        public string Name { get { return Model.ModelName; } }
    }

    public class DesignFile
    {
        internal DesignFile(DgnFile file) { File = file; }
        public DgnFile File { get; private set; }
        public string FullName { get { return File.FullName; } }
        public IEnumerable<ModelReference> Models { get { return File.Models.Select(m => new ModelReference(m)).ToList(); } }
    }

    public class Application
    {
        public static Application Instance { get; } = new Application();

        /// <summary>The session's active design file, or null when none is open.</summary>
        public DesignFile ActiveDesignFile
        {
            get { var f = Session.Instance.ActiveFile; return f == null ? null : new DesignFile(f); }
        }

        public Point3d Point3dFromXYZ(double x, double y, double z) { return new Point3d { X = x, Y = y, Z = z }; }

        public Matrix3d Matrix3dZero() { return new Matrix3d(); }

        /// <summary>The rotation that turns the direction of v0 into the direction of v1 (about their common normal).</summary>
        public Matrix3d Matrix3dFromRotationBetweenVectors(ref Point3d v0, ref Point3d v1)
        {
            double[] a = Unit(v0.X, v0.Y, v0.Z) ?? new double[] { 1, 0, 0 }, b = Unit(v1.X, v1.Y, v1.Z) ?? a; // a zero vector: no turn
            double cos = a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
            double sin = Math.Sqrt(Math.Max(0, 1 - cos * cos));
            double[] k = Unit(a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]);
            if (k == null) // parallel: no turn, or opposite: half a turn about an axis normal to v0
                k = cos > 0 ? new double[] { 0, 0, 1 } : Unit(-a[1], a[0], 0) ?? new double[] { 1, 0, 0 };
            // Rodrigues: R = cos I + sin [k]x + (1 - cos) k k^T
            double t = 1 - cos;
            Func<double, double, double, Point3d> p = (x, y, z) => new Point3d { X = x, Y = y, Z = z };
            return new Matrix3d
            {
                RowX = p(cos + t * k[0] * k[0], t * k[0] * k[1] - sin * k[2], t * k[0] * k[2] + sin * k[1]),
                RowY = p(t * k[1] * k[0] + sin * k[2], cos + t * k[1] * k[1], t * k[1] * k[2] - sin * k[0]),
                RowZ = p(t * k[2] * k[0] - sin * k[1], t * k[2] * k[1] + sin * k[0], cos + t * k[2] * k[2]),
            };
        }

        static double[] Unit(double x, double y, double z)
        {
            double m = Math.Sqrt(x * x + y * y + z * z);
            return m < 1e-12 ? null : new[] { x / m, y / m, z / m };
        }
    }
}
