// A stand-in for the Revit host program's API (document, elements, parameters), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { INVALID = -1, OST_Walls = -2000, OST_Floors, OST_Furniture, OST_GenericModel, OST_Planting, OST_Mass, OST_CurtainWallPanels, OST_CurtainWallMullions, OST_Materials, OST_Views, OST_RvtLinks }
    public enum BuiltInParameter { INVALID = -1, FUNCTION_PARAM, MATERIAL_ID_PARAM }
    public enum BuiltInParameterGroup { INVALID = -1, PG_IDENTITY_DATA, PG_DIMENSIONS, PG_MATERIALS, PG_CONSTRAINTS, PG_TEXT, PG_DATA }
    public enum ParameterType { Invalid, Text, Integer, Number, Length, Area, Volume, YesNo, Material }
    public enum StorageType { None, Integer, Double, String, ElementId }
    public enum ViewType { Undefined, FloorPlan, Section, ThreeD }
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }
    public enum WallFunction { Interior, Exterior }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public int IntegerValue { get; }
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) : this((int)category) { }
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => Equals(a, b);
        public static bool operator !=(ElementId a, ElementId b) => !Equals(a, b);
        public override string ToString() => IntegerValue.ToString();
    }

    public class Category
    {
        public string Name { get; }
        public ElementId Id { get; }
        public Category(BuiltInCategory category, string name) { Id = new ElementId(category); Name = name; }
    }

    public class Color
    {
        public byte Red { get; } public byte Green { get; } public byte Blue { get; }
        /// <summary>
        /// IsValid is always true in this stub, while a Revit Color can report itself invalid, such
        /// as when it holds no value.
        /// </summary>
        public bool IsValid => true;
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
    }

    public class Definition
    {
        public string Name { get; set; }
        public BuiltInParameterGroup ParameterGroup { get; set; }
        public ParameterType ParameterType { get; set; }
        public BuiltInParameter BuiltInParameter { get; set; } = BuiltInParameter.INVALID;
    }

    public class Parameter
    {
        private readonly object _value;
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public Parameter(Definition definition, object value)
        {
            Definition = definition;
            _value = value;
            StorageType = value is string ? StorageType.String : value is double ? StorageType.Double : value is int ? StorageType.Integer : value is ElementId ? StorageType.ElementId : StorageType.None;
        }
        public string AsString() => _value as string;
        public double AsDouble() => _value is double d ? d : 0.0;
        public int AsInteger() => _value is int i ? i : 0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;
    }

    public class ParameterMap
    {
        private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
        public bool Insert(string key, Parameter item) { if (_parameters.ContainsKey(key)) return false; _parameters.Add(key, item); return true; }
        public ParameterMapIterator ForwardIterator() => new ParameterMapIterator(_parameters.Values.ToList());
        internal IEnumerable<Parameter> Values => _parameters.Values;
    }

    public class ParameterMapIterator
    {
        private readonly IList<Parameter> _items;
        private int _position = -1;
        internal ParameterMapIterator(IList<Parameter> items) { _items = items; }
        public bool MoveNext() => ++_position < _items.Count;
        public object Current => _items[_position];
    }

    /// <summary>
    /// Labels here are built from the enum name, while Revit returns its own localized display
    /// label, which need not match that name.
    /// </summary>
    public static class LabelUtils
    {
        // PG_IDENTITY_DATA gives "Identity Data".
        public static string GetLabelFor(BuiltInParameterGroup group) =>
            string.Join(" ", group.ToString().Replace("PG_", "").Split('_').Select(w => w.Substring(0, 1) + w.Substring(1).ToLowerInvariant()));
    }

    public class Document
    {
        private readonly List<Element> _elements = new List<Element>();
        private readonly Dictionary<ElementId, Element> _byId = new Dictionary<ElementId, Element>();
        public string Title { get; set; }
        public View ActiveView { get; set; }
        public IList<Element> Elements => _elements.AsReadOnly();
        public Element GetElement(ElementId id) => id != null && _byId.TryGetValue(id, out Element e) ? e : null;

        // Gives the element the next free id in this document and keeps it.
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_elements.Count + 1);
            element.Document = this;
            _elements.Add(element);
            _byId.Add(element.Id, element);
            return element;
        }
    }

    public class Element
    {
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public string Name { get; set; } = "";
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();
        public Category Category { get; set; }
        public Location Location { get; set; }
        public ParameterMap ParametersMap { get; } = new ParameterMap();
        public ElementType Type { get; set; }
        public GeometryElement Geometry { get; set; }
        public virtual ElementId GetTypeId() => Type?.Id ?? ElementId.InvalidElementId;
        /// <summary>
        /// The options are ignored in this stub, while Revit uses them, such as the detail level
        /// and view, to choose which geometry it returns.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
        /// <summary>
        /// Only the view's HiddenElementIds count in this stub, while Revit also takes hidden
        /// categories and other view settings into account.
        /// </summary>
        public bool IsHidden(View view) => view != null && view.HiddenElementIds.Contains(Id);
        public Parameter get_Parameter(BuiltInParameter parameter) => ParametersMap.Values.FirstOrDefault(p => p.Definition.BuiltInParameter == parameter);
    }

    public class ElementType : Element { }
    public class Family : Element { }
    public class FamilySymbol : ElementType { public Family Family { get; set; } }
    public class WallType : ElementType { }
    public class FloorType : ElementType { }
    public class RevitLinkType : ElementType { }
    public class Group : Element { }
    public class ProjectLocation : Element { }
    public class SpatialElement : Element { }

    public class Material : Element
    {
        public Color Color { get; set; }
        public int Transparency { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public class AppearanceAssetElement : Element
    {
        public Asset RenderingAsset { get; set; }
        public Asset GetRenderingAsset() => RenderingAsset;
    }

    public class Instance : Element
    {
        public Transform Transform { get; set; } = Transform.Identity;
        public Transform GetTransform() => Transform;
    }

    public class FamilyInstance : Instance
    {
        public FamilySymbol Symbol { get; }
        public Element Host { get; set; }
        public XYZ HandOrientation => Transform.BasisX;
        public XYZ FacingOrientation => Transform.BasisY;
        // Its geometry is the symbol's geometry placed by the instance transform.
        public FamilyInstance(FamilySymbol symbol, Transform transform)
        {
            Symbol = symbol; Type = symbol; Transform = transform;
            Geometry = new GeometryElement(new GeometryInstance(symbol, transform));
            Location = new LocationPoint { Point = transform.Origin };
        }
    }

    public class RevitLinkInstance : Instance
    {
        private readonly Document _linkDocument;
        public RevitLinkInstance(RevitLinkType type, Document linkDocument, Transform transform)
        {
            Type = type; _linkDocument = linkDocument; Transform = transform; Geometry = new GeometryElement();
        }
        public Document GetLinkDocument() => _linkDocument;
    }

    public class ImportInstance : Instance { }
    public class PointCloudInstance : Instance { }

    public class CurtainGrid
    {
        public List<ElementId> PanelIds { get; } = new List<ElementId>();
        public List<ElementId> MullionIds { get; } = new List<ElementId>();
        public ICollection<ElementId> GetPanelIds() => PanelIds;
        public ICollection<ElementId> GetMullionIds() => MullionIds;
    }

    public class CurtainGridSet : List<CurtainGrid> { public int Size => Count; }
    public class CurtainSystem : Element { public CurtainGridSet CurtainGrids { get; } = new CurtainGridSet(); }
    public class RoofBase : Element { public CurtainGridSet CurtainGrids { get; } = new CurtainGridSet(); }
    public class FootPrintRoof : RoofBase { }
    public class ExtrusionRoof : RoofBase { }
    public class Wall : Element { public CurtainGrid CurtainGrid { get; set; } public WallType WallType => Type as WallType; }
    public class Floor : Element { public FloorType FloorType => Type as FloorType; }

    public class View : Element
    {
        public ViewType ViewType { get; set; }
        public bool IsTemplate { get; set; }
        public XYZ Origin { get; set; }
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();
    }

    public class ViewOrientation3D
    {
        public XYZ EyePosition { get; } public XYZ UpDirection { get; } public XYZ ForwardDirection { get; }
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection) { EyePosition = eyePosition; UpDirection = upDirection; ForwardDirection = forwardDirection; }
    }

    public class View3D : View
    {
        public bool IsPerspective { get; set; }
        public ViewOrientation3D Orientation { get; set; }
        public ViewOrientation3D GetOrientation() => Orientation;
        public View3D() { ViewType = ViewType.ThreeD; Category = new Category(BuiltInCategory.OST_Views, "Views"); }
    }

    public abstract class ElementFilter { public abstract bool PassesFilter(Element element); }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;
        public ElementCategoryFilter(BuiltInCategory category) { _categoryId = new ElementId(category); }
        public override bool PassesFilter(Element element) => element.Category != null && element.Category.Id == _categoryId;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;
        public FilteredElementCollector(Document document) { _elements = document.Elements; }
        // The elements that the view shows: those with geometry that it does not hide.
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            View view = document.GetElement(viewId) as View;
            _elements = document.Elements.Where(e => e.Geometry != null && !e.IsHidden(view));
        }
        public FilteredElementCollector WherePasses(ElementFilter filter) { _elements = _elements.Where(filter.PassesFilter); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { _elements = _elements.Where(e => !(e is ElementType)); return this; }
        /// <summary>
        /// With no filter applied, this stub still lists every element, while Revit throws when
        /// such a collector is turned into a list or iterated.
        /// </summary>
        public IList<Element> ToElements() => _elements.ToList();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(ToElements());
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FilteredElementIterator
    {
        private readonly IList<Element> _elements;
        private int _position = -1;
        internal FilteredElementIterator(IList<Element> elements) { _elements = elements; }
        public bool MoveNext() => ++_position < _elements.Count;
        public void Reset() { _position = -1; }
        public Element Current => _elements[_position];
    }

    /// <summary>
    /// This stub adds duplicates and always returns true, while Revit's ElementSet holds each
    /// element once.
    /// </summary>
    public class ElementSet : List<Element> { public bool Insert(Element element) { Add(element); return true; } }
    public class DocumentSet : List<Document> { }
}
