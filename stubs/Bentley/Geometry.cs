// Stand-in for the host's geometry library (Bentley.GeometryNET): plain vector maths in metres.
using System;

namespace Bentley.GeometryNET
{
    public struct DPoint3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DPoint3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static DPoint3d Zero { get { return new DPoint3d(0, 0, 0); } }
        public static DPoint3d FromXYZ(double x, double y, double z) { return new DPoint3d(x, y, z); }
        public static DPoint3d Add(DPoint3d origin, DVector3d dir, double dist)
        {
            return new DPoint3d(origin.X + dir.X * dist, origin.Y + dir.Y * dist, origin.Z + dir.Z * dist);
        }
        public double Distance(DPoint3d other) { return (this - other).Magnitude; }

        public static DVector3d operator -(DPoint3d a, DPoint3d b) { return new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static DPoint3d operator +(DPoint3d a, DPoint3d b) { return new DPoint3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static DPoint3d operator +(DPoint3d a, DVector3d b) { return new DPoint3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static DPoint3d operator *(DPoint3d a, double s) { return new DPoint3d(a.X * s, a.Y * s, a.Z * s); }
        public static implicit operator DPoint3d(DVector3d v) { return new DPoint3d(v.X, v.Y, v.Z); }

        public override string ToString() { return string.Format("({0}, {1}, {2})", X, Y, Z); }
    }

    public struct DVector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DVector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public DVector3d(DPoint3d from, DPoint3d to) : this(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        public static DVector3d UnitX { get { return new DVector3d(1, 0, 0); } }
        public static DVector3d UnitY { get { return new DVector3d(0, 1, 0); } }
        public static DVector3d UnitZ { get { return new DVector3d(0, 0, 1); } }

        public double Magnitude { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
        public double DotProduct(DVector3d v) { return X * v.X + Y * v.Y + Z * v.Z; }
        public DVector3d CrossProduct(DVector3d v)
        {
            return new DVector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }
        public void NormalizeInPlace()
        {
            double m = Magnitude;
            if (m > 0) { X /= m; Y /= m; Z /= m; }
        }
        public Angle AngleTo(DVector3d v)
        {
            return Angle.FromRadians(Math.Atan2(CrossProduct(v).Magnitude, DotProduct(v)));
        }
        public static DVector3d operator -(DVector3d v) { return new DVector3d(-v.X, -v.Y, -v.Z); }
        public static DVector3d operator *(DVector3d v, double s) { return new DVector3d(v.X * s, v.Y * s, v.Z * s); }
    }

    /// <summary>Row-major 3x3 matrix; Multiply applies it to a column vector.</summary>
    public struct DMatrix3d
    {
        /// <summary>
        /// A default DMatrix3d leaves M null, and Multiply and the * operator then treat it as the
        /// identity in this stub, unlike Bentley.GeometryNET, where a default DMatrix3d is the
        /// all-zero matrix.
        /// </summary>
        public double[] M;

        public DMatrix3d(double[] values) { M = values; }

        public static DMatrix3d Identity { get { return new DMatrix3d(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }); } }

        public static DMatrix3d FromColumns(DVector3d x, DVector3d y, DVector3d z)
        {
            return new DMatrix3d(new double[] { x.X, y.X, z.X, x.Y, y.Y, z.Y, x.Z, y.Z, z.Z });
        }

        /// <summary>Rotation about axis 0 (X), 1 (Y) or 2 (Z), counter-clockwise.</summary>
        public static DMatrix3d Rotation(int axis, Angle angle)
        {
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians);
            switch (axis)
            {
                case 0: return new DMatrix3d(new double[] { 1, 0, 0, 0, c, -s, 0, s, c });
                case 1: return new DMatrix3d(new double[] { c, 0, s, 0, 1, 0, -s, 0, c });
                default: return new DMatrix3d(new double[] { c, -s, 0, s, c, 0, 0, 0, 1 });
            }
        }

        public DPoint3d Multiply(DPoint3d p)
        {
            double[] m = M ?? Identity.M;
            return new DPoint3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z,
                                m[3] * p.X + m[4] * p.Y + m[5] * p.Z,
                                m[6] * p.X + m[7] * p.Y + m[8] * p.Z);
        }

        public static DMatrix3d operator *(DMatrix3d a, DMatrix3d b)
        {
            double[] x = a.M ?? Identity.M, y = b.M ?? Identity.M, r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[i * 3 + j] = x[i * 3] * y[j] + x[i * 3 + 1] * y[3 + j] + x[i * 3 + 2] * y[6 + j];
            return new DMatrix3d(r);
        }
    }

    public struct Angle
    {
        public double Radians { get; private set; }

        public static Angle FromRadians(double radians) { return new Angle { Radians = radians }; }
        public static Angle PI { get { return FromRadians(Math.PI); } }
        public static Angle operator *(Angle a, double s) { return FromRadians(a.Radians * s); }
    }
}
