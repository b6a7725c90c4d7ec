// Stand-in for the xbim IFC toolkit (not served here): points, vectors, matrices (row-vector convention) and shape data types.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xbim.Common.Geometry
{
    public interface IVector3D
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public struct XbimVector3D : IVector3D
    {
        public XbimVector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
        public XbimVector3D Normalized() { var l = Length; return l > 0 ? new XbimVector3D(X / l, Y / l, Z / l) : this; }
        public double DotProduct(XbimVector3D v) { return X * v.X + Y * v.Y + Z * v.Z; }
        public XbimVector3D CrossProduct(XbimVector3D v) { return new XbimVector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
        public static XbimVector3D operator *(XbimVector3D v, double f) { return new XbimVector3D(v.X * f, v.Y * f, v.Z * f); }
    }

    public struct XbimPoint3D
    {
        public XbimPoint3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XbimPoint3D operator -(XbimPoint3D p, XbimVector3D v) { return new XbimPoint3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z); }
        public static XbimVector3D operator -(XbimPoint3D a, XbimPoint3D b) { return new XbimVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    }

    /// <summary>4x4 matrix, points as row vectors (translation in the fourth row); a * b applies a, then b.
    /// The default value is the identity.</summary>
    public struct XbimMatrix3D
    {
        readonly double[] _m;

        public XbimMatrix3D(double[] m) { _m = m; }
        public XbimMatrix3D(XbimVector3D x, XbimVector3D y, XbimVector3D z, XbimVector3D offset)
            : this(new[] { x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, offset.X, offset.Y, offset.Z, 1 }) { }

        double this[int row, int col] { get { return _m != null ? _m[row * 4 + col] : (row == col ? 1.0 : 0.0); } }

        public double M11 { get { return this[0, 0]; } }
        public double M12 { get { return this[0, 1]; } }
        public double M13 { get { return this[0, 2]; } }
        public double M14 { get { return this[0, 3]; } }
        public double M21 { get { return this[1, 0]; } }
        public double M22 { get { return this[1, 1]; } }
        public double M23 { get { return this[1, 2]; } }
        public double M24 { get { return this[1, 3]; } }
        public double M31 { get { return this[2, 0]; } }
        public double M32 { get { return this[2, 1]; } }
        public double M33 { get { return this[2, 2]; } }
        public double M34 { get { return this[2, 3]; } }
        public double OffsetX { get { return this[3, 0]; } }
        public double OffsetY { get { return this[3, 1]; } }
        public double OffsetZ { get { return this[3, 2]; } }
        public double M44 { get { return this[3, 3]; } }
        public XbimVector3D Translation { get { return new XbimVector3D(OffsetX, OffsetY, OffsetZ); } }

        public static XbimMatrix3D CreateTranslation(double x, double y, double z)
        {
            return new XbimMatrix3D(new XbimVector3D(1, 0, 0), new XbimVector3D(0, 1, 0), new XbimVector3D(0, 0, 1), new XbimVector3D(x, y, z));
        }

        public static XbimMatrix3D Multiply(XbimMatrix3D a, XbimMatrix3D b)
        {
            var m = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++)
                        m[r * 4 + c] += a[r, k] * b[k, c];
            return new XbimMatrix3D(m);
        }

        public static XbimMatrix3D operator *(XbimMatrix3D a, XbimMatrix3D b) { return Multiply(a, b); }

        public static bool Equal(XbimMatrix3D a, XbimMatrix3D b)
        {
            for (int i = 0; i < 16; i++)
                if (Math.Abs(a[i / 4, i % 4] - b[i / 4, i % 4]) > 1e-9) return false;
            return true;
        }

        public XbimPoint3D Transform(XbimPoint3D p)
        {
            return new XbimPoint3D(p.X * M11 + p.Y * M21 + p.Z * M31 + OffsetX, p.X * M12 + p.Y * M22 + p.Z * M32 + OffsetY, p.X * M13 + p.Y * M23 + p.Z * M33 + OffsetZ);
        }

        public override string ToString()
        {
            var s = new string[16];
            for (int i = 0; i < 16; i++) s[i] = this[i / 4, i % 4].ToString(System.Globalization.CultureInfo.InvariantCulture);
            return string.Join(",", s);
        }
    }

    /// <summary>A unit normal packed into two bytes: inclination and azimuth in steps of 1/252 of a half and a full turn.</summary>
    public struct XbimPackedNormal
    {
        const int Steps = 252;
        readonly byte _u, _v;
        public XbimPackedNormal(byte u, byte v) { _u = u; _v = v; }
        public XbimPackedNormal(XbimVector3D n)
        {
            n = n.Normalized();
            _v = (byte)Math.Round(Math.Acos(Math.Max(-1, Math.Min(1, n.Z))) / Math.PI * Steps / 2);
            _u = (byte)(Math.Round((Math.Atan2(n.Y, n.X) + Math.PI) / (2 * Math.PI) * Steps) % Steps);
        }
        public XbimVector3D Normal
        {
            get
            {
                double lat = _v * 2 * Math.PI / Steps, az = _u * 2 * Math.PI / Steps - Math.PI;
                return new XbimVector3D(Math.Sin(lat) * Math.Cos(az), Math.Sin(lat) * Math.Sin(az), Math.Cos(lat));
            }
        }
        public void Write(BinaryWriter bw) { bw.Write(_u); bw.Write(_v); }
    }

    public enum XbimGeometryRepresentationType { OpeningsAndAdditionsIncluded, OpeningsAndAdditionsExcluded, OpeningsAndAdditionsOnly }

    public enum XbimBooleanOperationMode { Multiple, Individual, MultipleWithIndividualFallback }

    public interface IXbimShapeGeometryData
    {
        byte[] ShapeData { get; }
    }

    public interface IXbimMeshGeometry3D
    {
        int TriangleIndexCount { get; }
        IEnumerable<XbimPoint3D> Positions { get; }
        IEnumerable<XbimVector3D> Normals { get; }
        IList<int> TriangleIndices { get; }
    }

    public class XbimShapeInstance
    {
        public int IfcProductLabel { get; set; }
        public int ShapeGeometryLabel { get; set; }
        public int StyleLabel { get; set; }
        public XbimGeometryRepresentationType RepresentationType { get; set; }
        public XbimMatrix3D Transformation { get; set; }
    }

    public class XbimRegion
    {
        public int Population { get; set; }
        public XbimPoint3D Centre { get; set; }
    }

    public interface IGeometryStoreReader : IDisposable
    {
        IEnumerable<int> StyleIds { get; }
        IEnumerable<IEnumerable<XbimRegion>> ContextRegions { get; }
    }

    public interface IGeometryStore : IDisposable
    {
        IGeometryStoreReader BeginRead();
    }
}
