// A stand-in for the Revit host program's API (points, vectors, transforms), which is not rebuilt.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public double X { get; } public double Y { get; } public double Z { get; }
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public XYZ Multiply(double f) => new XYZ(X * f, Y * f, Z * f);
        public XYZ Negate() => Multiply(-1.0);
        public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
        public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public XYZ Normalize() { double l = Math.Sqrt(DotProduct(this)); return l == 0 ? this : Multiply(1.0 / l); }
    }

    public class UV
    {
        public double U { get; } public double V { get; }
        public UV(double u, double v) { U = u; V = v; }
    }

    public class Transform
    {
        public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);
        public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);
        public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);
        public XYZ Origin { get; set; } = new XYZ();
        public static Transform Identity => new Transform();
        /// <summary>
        /// Any index other than 0 or 1 gives BasisZ here; Revit throws for indices outside 0 to 2.
        /// </summary>
        public XYZ get_Basis(int i) => i == 0 ? BasisX : i == 1 ? BasisY : BasisZ;
        public bool HasReflection => BasisX.CrossProduct(BasisY).DotProduct(BasisZ) < 0;
        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X) + BasisY.Multiply(v.Y) + BasisZ.Multiply(v.Z);
        public XYZ OfPoint(XYZ p) => OfVector(p) + Origin;
        public Transform Multiply(Transform right) => new Transform { BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ), Origin = OfPoint(right.Origin) };
    }

    public class DoubleArray
    {
        private readonly double[] _values;
        public DoubleArray(params double[] values) { _values = values; }
        public int Size => _values.Length;
        public double this[int i] { get => _values[i]; set => _values[i] = value; }
    }
}
