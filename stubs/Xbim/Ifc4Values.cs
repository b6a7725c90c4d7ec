// Stand-in for the xbim IFC toolkit (not served here): IFC defined types (labels, measures) and the global id.
using System;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.MeasureResource
{
    public struct IfcLabel : IIfcValue
    {
        readonly string _v;
        public IfcLabel(string v) { _v = v; }
        public object Value { get { return _v; } }
        public override string ToString() { return _v ?? ""; }
        public static implicit operator IfcLabel(string v) { return new IfcLabel(v); }
        public static implicit operator string(IfcLabel v) { return v._v; }
    }

    public struct IfcText : IIfcValue
    {
        readonly string _v;
        public IfcText(string v) { _v = v; }
        public object Value { get { return _v; } }
        public override string ToString() { return _v ?? ""; }
        public static implicit operator IfcText(string v) { return new IfcText(v); }
        public static implicit operator string(IfcText v) { return v._v; }
    }

    public struct IfcIdentifier : IIfcValue
    {
        readonly string _v;
        public IfcIdentifier(string v) { _v = v; }
        public object Value { get { return _v; } }
        public override string ToString() { return _v ?? ""; }
        public static implicit operator IfcIdentifier(string v) { return new IfcIdentifier(v); }
        public static implicit operator string(IfcIdentifier v) { return v._v; }
    }

    /// <summary>
    /// This stub's IfcBoolean converts only from bool, while the library's also converts implicitly
    /// to bool.
    /// </summary>
    public struct IfcBoolean : IIfcValue
    {
        readonly bool _v;
        public IfcBoolean(bool v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator IfcBoolean(bool v) { return new IfcBoolean(v); }
    }

    /// <summary>
    /// This stub's IfcInteger has no implicit conversions, while the library's converts to and from
    /// long.
    /// </summary>
    public struct IfcInteger : IIfcValue
    {
        readonly long _v;
        public IfcInteger(long v) { _v = v; }
        public object Value { get { return _v; } }
    }

    /// <summary>
    /// This stub's IfcPositiveInteger converts only to long, while the library's also converts
    /// implicitly from long.
    /// </summary>
    public struct IfcPositiveInteger : IIfcValue
    {
        readonly long _v;
        public IfcPositiveInteger(long v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator long(IfcPositiveInteger v) { return v._v; }
    }

    public struct IfcReal : IIfcValue
    {
        readonly double _v;
        public IfcReal(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator IfcReal(double v) { return new IfcReal(v); }
        public static implicit operator double(IfcReal v) { return v._v; }
    }

    public struct IfcLengthMeasure : IIfcValue
    {
        readonly double _v;
        public IfcLengthMeasure(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator IfcLengthMeasure(double v) { return new IfcLengthMeasure(v); }
        public static implicit operator double(IfcLengthMeasure v) { return v._v; }
    }

    /// <summary>
    /// The area, volume and mass measures in this stub convert only to double, while the library's
    /// also convert implicitly from double, so assigning a double to one compiles only against the
    /// library.
    /// </summary>
    public struct IfcAreaMeasure : IIfcValue
    {
        readonly double _v;
        public IfcAreaMeasure(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator double(IfcAreaMeasure v) { return v._v; }
    }

    public struct IfcVolumeMeasure : IIfcValue
    {
        readonly double _v;
        public IfcVolumeMeasure(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator double(IfcVolumeMeasure v) { return v._v; }
    }

    public struct IfcMassMeasure : IIfcValue
    {
        readonly double _v;
        public IfcMassMeasure(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator double(IfcMassMeasure v) { return v._v; }
    }

    public struct IfcNormalisedRatioMeasure : IIfcValue
    {
        readonly double _v;
        public IfcNormalisedRatioMeasure(double v) { _v = v; }
        public object Value { get { return _v; } }
        public static implicit operator IfcNormalisedRatioMeasure(double v) { return new IfcNormalisedRatioMeasure(v); }
        public static implicit operator double(IfcNormalisedRatioMeasure v) { return v._v; }
    }

    /// <summary>Builds the value of a typed STEP value such as IFCLABEL('x'); a type not listed here is taken by the kind of its payload.</summary>
    public static class IfcValueFactory
    {
        public static IIfcValue Create(string typeName, object v)
        {
            switch (typeName)
            {
                case "IFCLABEL": return new IfcLabel(v as string);
                case "IFCTEXT": return new IfcText(v as string);
                case "IFCIDENTIFIER": return new IfcIdentifier(v as string);
                case "IFCLENGTHMEASURE": case "IFCPOSITIVELENGTHMEASURE": return new IfcLengthMeasure(Convert.ToDouble(v));
                case "IFCAREAMEASURE": return new IfcAreaMeasure(Convert.ToDouble(v));
                case "IFCVOLUMEMEASURE": return new IfcVolumeMeasure(Convert.ToDouble(v));
                case "IFCMASSMEASURE": return new IfcMassMeasure(Convert.ToDouble(v));
                case "IFCPOSITIVEINTEGER": return new IfcPositiveInteger(Convert.ToInt64(v));
            }
            if (v is string) return new IfcLabel((string)v);
            if (v is long) return new IfcInteger((long)v);
            if (v is double) return new IfcReal((double)v);
            if (v is Xbim.Common.StepEnum) return new IfcBoolean(((Xbim.Common.StepEnum)v).Name == "T");
            return null;
        }
    }
}

namespace Xbim.Ifc4.UtilityResource
{
    public struct IfcGloballyUniqueId
    {
        const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        readonly string _v;
        public IfcGloballyUniqueId(string v) { _v = v; }
        public override string ToString() { return _v ?? ""; }
        public static implicit operator IfcGloballyUniqueId(string v) { return new IfcGloballyUniqueId(v); }
        public static implicit operator string(IfcGloballyUniqueId v) { return v._v; }

        /// <summary>A new GUID in the 22-character IFC form: its 128 bits as 2 bits, then 21 groups of 6 bits.</summary>
        public static IfcGloballyUniqueId NewId()
        {
            var b = Guid.NewGuid().ToByteArray();
            var c = new char[22];
            for (int i = 0, bit = 0; i < 22; i++)
            {
                int v = 0;
                for (int k = i == 0 ? 2 : 6; k > 0; k--, bit++) v = v * 2 + ((b[bit / 8] >> (7 - bit % 8)) & 1);
                c[i] = Digits[v];
            }
            return new string(c);
        }
    }
}
