// A stand-in for the Revit host program's API (rendering assets), which is not rebuilt.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType { DUT_METERS, DUT_CENTIMETERS, DUT_MILLIMETERS, DUT_DECIMETERS, DUT_DECIMAL_FEET, DUT_DECIMAL_INCHES }
}

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetType { Appearance, Schema }
    public enum AssetPropertyType { Unknown, Boolean, Enumeration, Integer, Double1, Distance, Double3, Double4, String, Reference, Properties, Asset }

    public class AssetProperty
    {
        private readonly List<AssetProperty> _connected = new List<AssetProperty>();
        public string Name { get; }
        public AssetPropertyType Type { get; }
        public AssetProperty(string name, AssetPropertyType type) { Name = name; Type = type; }
        /// <summary>
        /// Nothing can connect a property in this stub, so this count is always zero, while in
        /// Revit properties can have connected assets such as texture maps.
        /// </summary>
        public int NumberOfConnectedProperties => _connected.Count;
        public IList<AssetProperty> GetAllConnectedProperties() => _connected.AsReadOnly();
        public AssetProperty GetConnectedProperty(int index) => _connected[index];
    }

    public class AssetProperties : AssetProperty
    {
        private readonly List<AssetProperty> _properties;
        public AssetProperties(string name, AssetPropertyType type, IEnumerable<AssetProperty> properties) : base(name, type) { _properties = properties.ToList(); }
        public int Size => _properties.Count;
        public AssetProperty this[int index] => _properties[index];
        public AssetProperty Get(int index) => _properties[index];
    }

    public class Asset : AssetProperties
    {
        public string LibraryName { get; set; } = "";
        public string Title { get; set; } = "";
        public Asset(string name, params AssetProperty[] properties) : base(name, AssetPropertyType.Asset, properties) { }
    }

    public class AssetPropertyString : AssetProperty { public string Value { get; } public AssetPropertyString(string name, string value) : base(name, AssetPropertyType.String) { Value = value; } }
    public class AssetPropertyInteger : AssetProperty { public int Value { get; } public AssetPropertyInteger(string name, int value) : base(name, AssetPropertyType.Integer) { Value = value; } }
    public class AssetPropertyBoolean : AssetProperty { public bool Value { get; } public AssetPropertyBoolean(string name, bool value) : base(name, AssetPropertyType.Boolean) { Value = value; } }
    public class AssetPropertyEnum : AssetProperty { public int Value { get; } public AssetPropertyEnum(string name, int value) : base(name, AssetPropertyType.Enumeration) { Value = value; } }
    public class AssetPropertyReference : AssetProperty { public AssetPropertyReference(string name) : base(name, AssetPropertyType.Reference) { } }

    public class AssetPropertyDouble : AssetProperty
    {
        public double Value { get; }
        public AssetPropertyDouble(string name, double value) : this(name, value, AssetPropertyType.Double1) { }
        protected AssetPropertyDouble(string name, double value, AssetPropertyType type) : base(name, type) { Value = value; }
    }

    public class AssetPropertyDistance : AssetPropertyDouble
    {
        public DisplayUnitType DisplayUnitType { get; }
        public AssetPropertyDistance(string name, double value, DisplayUnitType unit) : base(name, value, AssetPropertyType.Distance) { DisplayUnitType = unit; }
    }

    public class AssetPropertyDoubleArray3d : AssetProperty
    {
        private readonly double[] _values;
        public AssetPropertyDoubleArray3d(string name, double x, double y, double z) : base(name, AssetPropertyType.Double3) { _values = new[] { x, y, z }; }
        public IList<double> GetValueAsDoubles() => _values;
    }

    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        private readonly double[] _values;
        public AssetPropertyDoubleArray4d(string name, double r, double g, double b, double a) : base(name, AssetPropertyType.Double4) { _values = new[] { r, g, b, a }; }
        public IList<double> GetValueAsDoubles() => _values;
    }
}
