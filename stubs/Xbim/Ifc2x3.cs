// Stand-in for the xbim IFC toolkit (not served here): IFC2x3 classes, each derived from the IFC4 class of the same entity, or,
// for an element or element type that IFC4 lacks or puts under another supertype, from its IFC2x3 supertype;
// the IFC2x3 supertypes that the importer only casts to are interfaces.
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc2x3.Kernel
{
    public interface IfcRoot { IfcLabel? Name { get; } }
    public interface IfcObject : IfcRoot { IEnumerable<IIfcPhysicalSimpleQuantity> PhysicalSimpleQuantities { get; } }
    /// <summary>
    /// These IFC2x3 classes derive from the IFC4 classes in this stub, so a cast of one of them to
    /// an IFC4 class succeeds here; in xbim, the IFC2x3 and IFC4 entity classes are separate, and
    /// an IFC2x3 entity shares only the Xbim.Ifc4.Interfaces types with IFC4 entities.
    /// </summary>
    public abstract class IfcProduct : Ifc4.Kernel.IfcProduct, IfcObject
    {
        public new IfcTypeObject IsTypedBy { get { return base.IsTypedBy.Select(r => r.RelatingType).OfType<IfcTypeObject>().FirstOrDefault(); } }
        public IEnumerable<IfcPropertySet> PropertySets { get { return IsDefinedBy.Select(r => r.RelatingPropertyDefinition).OfType<IfcPropertySet>(); } }
        public IEnumerable<IIfcPhysicalSimpleQuantity> PhysicalSimpleQuantities
        {
            get { return IsDefinedBy.Select(r => r.RelatingPropertyDefinition).OfType<IIfcElementQuantity>().SelectMany(q => q.Quantities).OfType<IIfcPhysicalSimpleQuantity>(); }
        }
    }
    public class IfcTypeObject : Ifc4.Kernel.IfcTypeObject
    {
        public IEnumerable<IfcPropertySet> PropertySets { get { return HasPropertySets.OfType<IfcPropertySet>(); } }
    }
    public class IfcPropertySet : Ifc4.Kernel.IfcPropertySet, IfcRoot { }
}

namespace Xbim.Ifc2x3.MeasureResource
{
    public interface IfcValue { object Value { get; } }
}

namespace Xbim.Ifc2x3.PropertyResource
{
    public class IfcPropertySingleValue : Ifc4.PropertyResource.IfcPropertySingleValue { }
}

namespace Xbim.Ifc2x3.QuantityResource
{
    public class IfcQuantityArea : Ifc4.QuantityResource.IfcQuantityArea { }
    public class IfcQuantityLength : Ifc4.QuantityResource.IfcQuantityLength { }
    public class IfcQuantityVolume : Ifc4.QuantityResource.IfcQuantityVolume { }
    public class IfcQuantityWeight : Ifc4.QuantityResource.IfcQuantityWeight { }
}

namespace Xbim.Ifc2x3.ProductExtension
{
    public abstract class IfcElement : Ifc4.ProductExtension.IfcElement { }
    public class IfcSite : Ifc4.ProductExtension.IfcSite { }
    public class IfcBuilding : Ifc4.ProductExtension.IfcBuilding { }
    public class IfcOpeningElement : Ifc4.ProductExtension.IfcOpeningElement { }
    public class IfcElectricalElement : IfcElement { }
    public class IfcEquipmentElement : IfcElement { }
    public abstract class IfcSpatialStructureElementType : Ifc4.ProductExtension.IfcElementType { }
    public class IfcSpaceType : IfcSpatialStructureElementType { }
}

namespace Xbim.Ifc2x3.StructuralElementsDomain
{
    public abstract class IfcBuildingElementComponent : Ifc4.ProductExtension.IfcBuildingElement { }
    public class IfcBuildingElementPart : IfcBuildingElementComponent, IIfcBuildingElementPart { }
    public class IfcEdgeFeature : Ifc4.ProductExtension.IfcFeatureElementSubtraction { }
    public class IfcChamferEdgeFeature : IfcEdgeFeature { }
    public class IfcRoundedEdgeFeature : IfcEdgeFeature { }
}

namespace Xbim.Ifc2x3.SharedComponentElements
{
    public class IfcMechanicalFastener : Ifc4.SharedComponentElements.IfcFastener { }
    public class IfcMechanicalFastenerType : Ifc4.SharedComponentElements.IfcFastenerType { }
    public class IfcVibrationIsolatorType : Ifc4.SharedComponentElements.IfcDiscreteAccessoryType { }
}

namespace Xbim.Ifc2x3.ElectricalDomain
{
    public class IfcElectricDistributionPoint : Ifc4.SharedBldgServiceElements.IfcFlowController { }
    public class IfcElectricHeaterType : Ifc4.SharedBldgServiceElements.IfcFlowTerminalType { }
}

namespace Xbim.Ifc2x3.HVACDomain
{
    public class IfcSpaceHeaterType : Ifc4.SharedBldgServiceElements.IfcEnergyConversionDeviceType { }
}

namespace Xbim.Ifc2x3.PlumbingFireProtectionDomain
{
    public class IfcGasTerminalType : Ifc4.SharedBldgServiceElements.IfcFlowTerminalType { }
}

namespace Xbim.Ifc2x3.GeometricConstraintResource
{
    public class IfcLocalPlacement : Ifc4.GeometricConstraintResource.IfcLocalPlacement { }
}

namespace Xbim.Ifc2x3.GeometryResource
{
    public class IfcAxis2Placement3D : Ifc4.GeometryResource.IfcAxis2Placement3D { }
    public class IfcAxis2Placement2D : Ifc4.GeometryResource.IfcAxis2Placement2D { }
    public class IfcDirection : Ifc4.GeometryResource.IfcDirection { }
    public class IfcCartesianPoint : Ifc4.GeometryResource.IfcCartesianPoint { }
}

namespace Xbim.Ifc2x3.UtilityResource
{
    public class IfcApplication : Ifc4.UtilityResource.IfcApplication { }
}
