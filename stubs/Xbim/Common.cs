// Stand-in for the xbim IFC toolkit (not served here): entity core, instance collection, item sets, model factors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Xbim.Common.Geometry;

namespace Xbim.Common
{
    public delegate void ReportProgressDelegate(int percentProgress, object userState);

    public enum ProjectUnits { SIUnitsUK }

    public static class XbimLogging
    {
        public static ILoggerFactory LoggerFactory { get; set; }
    }

    public interface IPersistEntity
    {
        int EntityLabel { get; }
    }

    /// <summary>One STEP entity instance: its attribute values by position, as read or as set.
    /// Values are null ($), long, double, string, StepEnum, List&lt;object&gt;, StepTyped, an entity, or StepEntity.Derived (*).</summary>
    public class StepEntity : IPersistEntity
    {
        public static readonly object Derived = new object();
        public int EntityLabel { get; internal set; }
        internal Xbim.Ifc.IfcStore Model;
        internal List<object> Values = new List<object>();
        internal string StepName;

        internal object Raw(int i) { return i < Values.Count ? Values[i] : null; }
        internal object Get(int i) { var v = Raw(i); return v is StepTyped t ? t.Value : v; }
        internal void Put(int i, object v) { while (Values.Count <= i) Values.Add(null); Values[i] = v; }
        internal T Ref<T>(int i) where T : class { return Get(i) as T; }
        internal string Text(int i) { return Get(i) as string; }
        internal Xbim.Ifc4.MeasureResource.IfcLabel? Label(int i) { var s = Text(i); return s == null ? (Xbim.Ifc4.MeasureResource.IfcLabel?)null : s; }
        internal double? Real(int i) { var v = Get(i); return v is double || v is long ? Convert.ToDouble(v) : (double?)null; }
        internal bool? Bool(int i) { var v = Get(i) as StepEnum; return v == null ? (bool?)null : v.Name == "T"; }
        internal T? Enum<T>(int i) where T : struct { var v = Get(i) as StepEnum; T e; return v != null && System.Enum.TryParse(v.Name, out e) ? e : (T?)null; }
        internal void PutEnum(int i, object e) { Put(i, e == null ? null : new StepEnum(e.ToString())); }
        internal List<object> List(int i) { var l = Get(i) as List<object>; if (l == null) Put(i, l = new List<object>()); return l; }
        internal ItemSet<T> Set<T>(int i) where T : class { return new ItemSet<T>(List(i), o => o as T, v => v); }
        /// <summary>Inverse relation: the instances of type T whose attributes point at this one.</summary>
        internal IEnumerable<T> Inverse<T>(int attribute) where T : StepEntity
        {
            return Model.Instances.OfType<T>().Where(r => { var a = r.Get(attribute); return a == this || (a is List<object> l && l.Contains(this)); });
        }
    }

    public class StepEnum
    {
        public readonly string Name;
        public StepEnum(string name) { Name = name; }
    }

    /// <summary>A typed value in a select attribute, as IFCLABEL('x').</summary>
    public class StepTyped
    {
        public readonly string TypeName;
        public readonly object Value;
        public StepTyped(string typeName, object value) { TypeName = typeName; Value = value; }
    }

    public interface IItemSet<T> : IEnumerable<T>
    {
        void Add(T item);
        void AddRange(IEnumerable<T> items);
        T GetAt(int index);
    }

    /// <summary>A list attribute seen through converters between stored values and T.</summary>
    public class ItemSet<T> : IItemSet<T>
    {
        readonly List<object> _list;
        readonly Func<object, T> _read;
        readonly Func<T, object> _write;
        public ItemSet(List<object> list, Func<object, T> read, Func<T, object> write) { _list = list; _read = read; _write = write; }
        public void Add(T item) { _list.Add(_write(item)); }
        public void AddRange(IEnumerable<T> items) { foreach (var item in items) Add(item); }
        /// <summary>The item at index; inner lists missing up to index are created.</summary>
        public T GetAt(int index) { while (_list.Count <= index) _list.Add(new List<object>()); return _read(_list[index]); }
        public IEnumerator<T> GetEnumerator() { return _list.Select(_read).Where(x => x != null).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The instances of a model by label.</summary>
    public class EntityCollection : IEnumerable<StepEntity>
    {
        readonly Xbim.Ifc.IfcStore _model;
        readonly SortedDictionary<int, StepEntity> _entities = new SortedDictionary<int, StepEntity>();
        internal EntityCollection(Xbim.Ifc.IfcStore model) { _model = model; }

        public StepEntity this[int label] { get { StepEntity e; return _entities.TryGetValue(label, out e) ? e : null; } }
        public IEnumerable<T> OfType<T>() { return _entities.Values.OfType<T>(); }
        /// <summary>
        /// The activate argument is ignored in this stub, so the same instances come back either
        /// way; in xbim it makes the returned entities load their attribute values as they are
        /// enumerated.
        /// </summary>
        public IEnumerable<T> OfType<T>(bool activate) { return OfType<T>(); }
        public T New<T>() where T : StepEntity, new() { return New<T>(null); }
        public T New<T>(Action<T> init) where T : StepEntity, new()
        {
            var e = new T();
            Add(e, _entities.Count == 0 ? 1 : _entities.Keys.Last() + 1);
            var root = e as Xbim.Ifc4.Kernel.IfcRoot;
            if (root != null) root.GlobalId = Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId.NewId();
            init?.Invoke(e);
            return e;
        }
        internal void Add(StepEntity e, int label) { e.EntityLabel = label; e.Model = _model; _entities[label] = e; }
        public IEnumerator<StepEntity> GetEnumerator() { return _entities.Values.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Commit and Dispose do nothing in this stub, so changes to entities take effect at once and
    /// stay even without Commit; in xbim, a transaction disposed without Commit rolls its changes
    /// back.
    /// </summary>
    public class XbimTransaction : IDisposable
    {
        public void Commit() { }
        public void Dispose() { }
    }

    public interface IModelFactors
    {
        double OneMetre { get; }
        double OneMeter { get; }
        double OneMilliMetre { get; }
        double OneMilliMeter { get; }
        double Precision { get; set; }
        double PrecisionFeature { get; set; }
        double DeflectionTolerance { get; set; }
        double DeflectionAngle { get; set; }
        double RebarAndRailingDeflectionAngle { get; set; }
        double FuzzyFactorGeometryIndividual { get; set; }
        double FuzzyFactorGeometryMultiple { get; set; }
        double FuzzyFactorFeatureIndividual { get; set; }
        double FuzzyFactorFeatureMultiple { get; set; }
        XbimBooleanOperationMode BooleanOperationModeGeometry { get; set; }
        XbimBooleanOperationMode BooleanOperationModeFeature { get; set; }
        bool CheckTopoStateGeometry { get; set; }
        bool CheckTopoStateFeature { get; set; }
        bool UnifyStateGeometry { get; set; }
        bool UnifyStateFeature { get; set; }
    }

    /// <summary>Units from the project's length unit; the tuning values are kept only (no meshing uses them).</summary>
    public class XbimModelFactors : IModelFactors
    {
        /// <summary>
        /// Only OneMetre and Precision are set by this stub, and every other tuning value stays
        /// zero or false until assigned; the xbim constructor derives defaults for the deflection
        /// and fuzzy values from the model's units.
        /// </summary>
        public XbimModelFactors(double oneMetre, double precision) { OneMetre = oneMetre; Precision = precision; }
        public double OneMetre { get; }
        public double OneMeter { get { return OneMetre; } }
        public double OneMilliMetre { get { return OneMetre / 1000.0; } }
        public double OneMilliMeter { get { return OneMilliMetre; } }
        public double Precision { get; set; }
        public double PrecisionFeature { get; set; }
        public double DeflectionTolerance { get; set; }
        public double DeflectionAngle { get; set; }
        public double RebarAndRailingDeflectionAngle { get; set; }
        public double FuzzyFactorGeometryIndividual { get; set; }
        public double FuzzyFactorGeometryMultiple { get; set; }
        public double FuzzyFactorFeatureIndividual { get; set; }
        public double FuzzyFactorFeatureMultiple { get; set; }
        public XbimBooleanOperationMode BooleanOperationModeGeometry { get; set; }
        public XbimBooleanOperationMode BooleanOperationModeFeature { get; set; }
        public bool CheckTopoStateGeometry { get; set; }
        public bool CheckTopoStateFeature { get; set; }
        public bool UnifyStateGeometry { get; set; }
        public bool UnifyStateFeature { get; set; }
    }
}

namespace Xbim.Common.Exceptions
{
    public class XbimException : Exception
    {
        public XbimException(string message) : base(message) { }
    }
}

namespace Xbim.Common.Step21
{
    /// <summary>
    /// This stub has only Ifc4x1, while xbim's enumeration also names other schema versions such as
    /// Ifc2X3 and Ifc4.
    /// </summary>
    public enum XbimSchemaVersion { Ifc4x1 }

    public class StepFileHeader
    {
        public string TimeStamp { get; set; }
        public string FileSchema { get; set; }
    }
}


namespace Xbim.Common.XbimExtensions
{
    public static class BinaryReaderExtensions
    {
        public static XbimPackedNormal ReadPackedNormal(this BinaryReader br)
        {
            return new XbimPackedNormal(br.ReadByte(), br.ReadByte());
        }
    }
}
