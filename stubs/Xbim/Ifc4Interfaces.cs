// Stand-in for the xbim IFC toolkit (not served here): the IFC4 interfaces that the importer reads, with the members it reads.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Ifc4.Interfaces
{
    public enum IfcCoveringTypeEnum { CEILING, FLOORING, CLADDING, ROOFING, MOLDING, SKIRTINGBOARD, INSULATION, MEMBRANE, SLEEVING, WRAPPING, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// Only three unit types are defined in this stub, while the library's IfcUnitEnum has the full
    /// IFC4 list, so any other unit type has no value here.
    /// </summary>
    public enum IfcUnitEnum { AREAUNIT, LENGTHUNIT, VOLUMEUNIT }
    /// <summary>
    /// Only three SI unit names are defined in this stub, while the library's IfcSIUnitName lists
    /// every IFC4 SI unit.
    /// </summary>
    public enum IfcSIUnitName { METRE, SQUARE_METRE, CUBIC_METRE }
    public enum IfcSIPrefix { EXA, PETA, TERA, GIGA, MEGA, KILO, HECTO, DECA, DECI, CENTI, MILLI, MICRO, NANO, PICO, FEMTO, ATTO }
    public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }

    public interface IIfcValue : Xbim.Ifc2x3.MeasureResource.IfcValue { }
    public interface IIfcRoot : IPersistEntity
    {
        IfcGloballyUniqueId GlobalId { get; }
        IfcLabel? Name { get; }
        IfcText? Description { get; }
    }
    public interface IIfcObjectDefinition : IIfcRoot { IEnumerable<IIfcRelAggregates> IsDecomposedBy { get; } }
    public interface IIfcObject : IIfcObjectDefinition
    {
        IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
        IEnumerable<IIfcRelDefinesByType> IsTypedBy { get; }
    }
    public interface IIfcProduct : IIfcObject
    {
        IfcObjectPlacement ObjectPlacement { get; }
        IIfcSpatialElement IsContainedIn { get; }
    }
    public interface IIfcElement : IIfcProduct { IEnumerable<IIfcRelFillsElement> FillsVoids { get; } }
    public interface IIfcSpatialElement : IIfcProduct { IfcLabel? LongName { get; } }
    public interface IIfcSpatialStructureElement : IIfcSpatialElement { IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements { get; } }
    public interface IIfcBuildingStorey : IIfcSpatialStructureElement { IfcLengthMeasure? Elevation { get; } }
    public interface IIfcSite : IIfcSpatialStructureElement { }
    public interface IIfcBuilding : IIfcSpatialStructureElement { }
    public interface IIfcSpace : IIfcSpatialStructureElement { }
    public interface IIfcProject : IIfcObjectDefinition { }
    public interface IIfcProxy : IIfcProduct { }
    public interface IIfcGroup : IIfcObject { }
    public interface IIfcSystem : IIfcGroup { }
    public interface IIfcTypeObject : IIfcObjectDefinition { IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; } }
    public interface IIfcCovering : IIfcElement { IfcCoveringTypeEnum? PredefinedType { get; } }
    public interface IIfcFeatureElementSubtraction : IIfcElement { }
    public interface IIfcOpeningElement : IIfcFeatureElementSubtraction { }
    public interface IIfcFlowSegment : IIfcElement { }
    public interface IIfcReinforcingBar : IIfcElement { }
    public interface IIfcReinforcingMesh : IIfcElement { }
    public interface IIfcDoor : IIfcElement { }
    public interface IIfcWindow : IIfcElement { }
    public interface IIfcWall : IIfcElement { }
    public interface IIfcWallStandardCase : IIfcWall { }
    public interface IIfcBuildingElementPart : IIfcElement { }
    public interface IIfcRoof : IIfcElement { }
    public interface IIfcCurtainWall : IIfcElement { }
    public interface IIfcStair : IIfcElement { }
    public interface IIfcRailing : IIfcElement { }
    public interface IIfcElementAssembly : IIfcElement { }
    public interface IIfcSlab : IIfcElement { }

    public interface IIfcObjectPlacement : IPersistEntity { }
    public interface IIfcAxis2Placement : IPersistEntity { }
    public interface IIfcLocalPlacement : IIfcObjectPlacement
    {
        IfcObjectPlacement PlacementRelTo { get; }
        IIfcAxis2Placement RelativePlacement { get; }
    }

    public interface IIfcRelAggregates : IIfcRoot
    {
        IIfcObjectDefinition RelatingObject { get; }
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
    }
    public interface IIfcRelContainedInSpatialStructure : IIfcRoot
    {
        IIfcSpatialElement RelatingStructure { get; }
        IEnumerable<IIfcProduct> RelatedElements { get; }
    }
    public interface IIfcRelFillsElement : IIfcRoot
    {
        IIfcOpeningElement RelatingOpeningElement { get; }
        IIfcElement RelatedBuildingElement { get; }
    }
    public interface IIfcRelVoidsElement : IIfcRoot
    {
        IIfcElement RelatingBuildingElement { get; }
        IIfcFeatureElementSubtraction RelatedOpeningElement { get; }
    }
    public interface IIfcRelDefinesByType : IIfcRoot
    {
        IIfcTypeObject RelatingType { get; }
        IEnumerable<IIfcObject> RelatedObjects { get; }
    }
    public interface IIfcRelDefinesByProperties : IIfcRoot
    {
        IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; }
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
    }
    public interface IIfcRelAssignsToGroup : IIfcRoot
    {
        IIfcGroup RelatingGroup { get; }
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
    }

    public interface IIfcPropertySetDefinitionSelect : IPersistEntity { IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions { get; } }
    public interface IIfcPropertySetDefinition : IIfcPropertySetDefinitionSelect, IIfcRoot { }
    public interface IIfcPropertySet : IIfcPropertySetDefinition { IEnumerable<IIfcProperty> HasProperties { get; } }
    public interface IIfcProperty : IPersistEntity { IfcIdentifier Name { get; } }
    public interface IIfcPropertySingleValue : IIfcProperty { IIfcValue NominalValue { get; } }
    public interface IIfcElementQuantity : IIfcPropertySetDefinition { IEnumerable<IIfcPhysicalQuantity> Quantities { get; } }
    public interface IIfcPhysicalQuantity : IPersistEntity { IfcLabel Name { get; } }
    public interface IIfcPhysicalSimpleQuantity : IIfcPhysicalQuantity { }
    public interface IIfcQuantityArea : IIfcPhysicalSimpleQuantity { IfcAreaMeasure AreaValue { get; } }
    public interface IIfcQuantityLength : IIfcPhysicalSimpleQuantity { IfcLengthMeasure LengthValue { get; } }
    public interface IIfcQuantityVolume : IIfcPhysicalSimpleQuantity { IfcVolumeMeasure VolumeValue { get; } }
    public interface IIfcQuantityWeight : IIfcPhysicalSimpleQuantity { IfcMassMeasure WeightValue { get; } }

    public interface IIfcMaterial : IPersistEntity { IfcLabel Name { get; } }
    public interface IIfcSurfaceStyle : IPersistEntity { }
}
