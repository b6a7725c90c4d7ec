// Stand-in for the xbim IFC toolkit (not served here): IFC4 entity classes over the generic entity core; each attribute reads its STEP position.
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgServiceElements;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Ifc4.Kernel
{
    public abstract class IfcRoot : StepEntity, IIfcRoot
    {
        public IfcGloballyUniqueId GlobalId { get { return Text(0); } set { Put(0, (string)value); } }
        public IfcLabel? Name { get { return Label(2); } set { Put(2, (string)value); } }
        /// <summary>
        /// Description has only a getter here, so this stub cannot write it, while xbim's
        /// IfcRoot.Description can be both read and set.
        /// </summary>
        public IfcText? Description { get { var s = Text(3); return s == null ? (IfcText?)null : s; } }
    }
    public abstract class IfcObjectDefinition : IfcRoot, IIfcObjectDefinition
    {
        public IEnumerable<IIfcRelAggregates> IsDecomposedBy { get { return Inverse<IfcRelAggregates>(4); } }
        /// <summary>Adds o to this one's decomposition, in its existing IfcRelAggregates or a new one.</summary>
        protected void AddDecomposition(IfcObjectDefinition o)
        {
            var rel = Inverse<IfcRelAggregates>(4).FirstOrDefault() ?? Model.Instances.New<IfcRelAggregates>(r => r.RelatingObject = this);
            rel.Set<IfcObjectDefinition>(5).Add(o);
        }
    }
    public abstract class IfcObject : IfcObjectDefinition, IIfcObject
    {
        public IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get { return Inverse<IfcRelDefinesByProperties>(4); } }
        public IEnumerable<IIfcRelDefinesByType> IsTypedBy { get { return Inverse<IfcRelDefinesByType>(4); } }
    }
    public abstract class IfcProduct : IfcObject, IIfcProduct
    {
        public IfcObjectPlacement ObjectPlacement { get { return Ref<IfcObjectPlacement>(5); } set { Put(5, value); } }
        public IfcProductDefinitionShape Representation { get { return Ref<IfcProductDefinitionShape>(6); } set { Put(6, value); } }
        public IIfcSpatialElement IsContainedIn { get { return Inverse<IfcRelContainedInSpatialStructure>(4).FirstOrDefault()?.RelatingStructure; } }
    }
    public class IfcProject : IfcObjectDefinition, IIfcProject
    {
        public IfcUnitAssignment UnitsInContext { get { return Ref<IfcUnitAssignment>(8); } set { Put(8, value); } }
        /// <summary>Units (millimetre, square and cubic metre) and a 3D "Model" context at the origin.</summary>
        public void Initialize(ProjectUnits units)
        {
            // This stub ignores its units argument and always sets the same three SI units
            // (millimetre length, square metre area, cubic metre volume) and one 3D "Model"
            // context. xbim's IfcProject.Initialize reads the ProjectUnits value to choose which
            // units to create.
            UnitsInContext = Model.Instances.New<IfcUnitAssignment>();
            UnitsInContext.SetOrChangeSiUnit(IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE, IfcSIPrefix.MILLI);
            UnitsInContext.SetOrChangeSiUnit(IfcUnitEnum.AREAUNIT, IfcSIUnitName.SQUARE_METRE, null);
            UnitsInContext.SetOrChangeSiUnit(IfcUnitEnum.VOLUMEUNIT, IfcSIUnitName.CUBIC_METRE, null);
            var context = Model.Instances.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Model";
                c.Put(2, 3L);
                c.Put(3, 1e-5);
                c.WorldCoordinateSystem = Model.Instances.New<IfcAxis2Placement3D>(a => a.Location = Model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0)));
            });
            List(7).Add(context);
        }
        public void AddSite(IfcSite site) { AddDecomposition(site); }
        public void AddBuilding(IfcBuilding building) { AddDecomposition(building); }
    }
    public class IfcTypeObject : IfcObjectDefinition, IIfcTypeObject
    {
        public IItemSet<IIfcPropertySetDefinition> HasPropertySets { get { return Set<IIfcPropertySetDefinition>(5); } }
    }
    public class IfcTypeProduct : IfcTypeObject { }
    public class IfcProxy : IfcProduct, IIfcProxy { }
    public class IfcGroup : IfcObject, IIfcGroup { }
    public abstract class IfcPropertySetDefinition : IfcRoot, IIfcPropertySetDefinition
    {
        public IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions { get { return new[] { this }; } }
    }
    public class IfcPropertySet : IfcPropertySetDefinition, IIfcPropertySet
    {
        public IEnumerable<IIfcProperty> HasProperties { get { return Set<IIfcProperty>(4); } }
    }
    public class IfcRelAggregates : IfcRoot, IIfcRelAggregates
    {
        public IIfcObjectDefinition RelatingObject { get { return Ref<IIfcObjectDefinition>(4); } set { Put(4, value); } }
        public IEnumerable<IIfcObjectDefinition> RelatedObjects { get { return Set<IIfcObjectDefinition>(5); } }
    }
    public class IfcRelDefinesByProperties : IfcRoot, IIfcRelDefinesByProperties
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects { get { return Set<IIfcObjectDefinition>(4); } }
        public IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get { return Ref<IIfcPropertySetDefinitionSelect>(5); } }
    }
    public class IfcRelDefinesByType : IfcRoot, IIfcRelDefinesByType
    {
        public IEnumerable<IIfcObject> RelatedObjects { get { return Set<IIfcObject>(4); } }
        public IIfcTypeObject RelatingType { get { return Ref<IIfcTypeObject>(5); } }
    }
    public class IfcRelAssignsToGroup : IfcRoot, IIfcRelAssignsToGroup
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects { get { return Set<IIfcObjectDefinition>(4); } }
        public IIfcGroup RelatingGroup { get { return Ref<IIfcGroup>(6); } }
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    using Xbim.Ifc4.Kernel;

    public abstract class IfcElement : IfcProduct, IIfcElement
    {
        public IEnumerable<IIfcRelFillsElement> FillsVoids { get { return Inverse<IfcRelFillsElement>(5); } }
    }
    public abstract class IfcBuildingElement : IfcElement { }
    public abstract class IfcSpatialElement : IfcProduct, IIfcSpatialElement
    {
        public IfcLabel? LongName { get { return Label(7); } }
    }
    public abstract class IfcSpatialStructureElement : IfcSpatialElement, IIfcSpatialStructureElement
    {
        public IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements { get { return Inverse<IfcRelContainedInSpatialStructure>(5); } }
        public IfcElementCompositionEnum? CompositionType { get { return Enum<IfcElementCompositionEnum>(8); } set { PutEnum(8, value); } }
        /// <summary>Contains p in this element, through its existing IfcRelContainedInSpatialStructure or a new one.</summary>
        public void AddElement(IfcProduct p)
        {
            var rel = Inverse<IfcRelContainedInSpatialStructure>(5).FirstOrDefault() ?? Model.Instances.New<IfcRelContainedInSpatialStructure>(r => r.RelatingStructure = this);
            rel.Set<IfcProduct>(4).Add(p);
        }
    }
    public class IfcSite : IfcSpatialStructureElement, IIfcSite
    {
        public void AddBuilding(IfcBuilding building) { AddDecomposition(building); }
    }
    public class IfcBuilding : IfcSpatialStructureElement, IIfcBuilding
    {
        public void AddToSpatialDecomposition(IfcBuildingStorey storey) { AddDecomposition(storey); }
    }
    public class IfcBuildingStorey : IfcSpatialStructureElement, IIfcBuildingStorey
    {
        /// <summary>
        /// Elevation has only a getter here, so this stub cannot write it, while xbim's
        /// IfcBuildingStorey.Elevation can also be set.
        /// </summary>
        public IfcLengthMeasure? Elevation { get { var v = Real(9); return v == null ? (IfcLengthMeasure?)null : v.Value; } }
    }
    public class IfcSpace : IfcSpatialStructureElement, IIfcSpace { }
    public class IfcElementAssembly : IfcElement, IIfcElementAssembly { }
    public class IfcCivilElement : IfcElement { }
    public class IfcDistributionElement : IfcElement { }
    public class IfcDistributionControlElement : IfcDistributionElement { }
    public class IfcDistributionFlowElement : IfcDistributionElement { }
    public abstract class IfcElementComponent : IfcElement { }
    public class IfcFurnishingElement : IfcElement { }
    public class IfcGeographicElement : IfcElement { }
    public class IfcTransportElement : IfcElement { }
    public class IfcVirtualElement : IfcElement { }
    public abstract class IfcFeatureElement : IfcElement { }
    public abstract class IfcFeatureElementAddition : IfcFeatureElement { }
    public class IfcProjectionElement : IfcFeatureElementAddition { }
    public class IfcSurfaceFeature : IfcFeatureElement { }
    public abstract class IfcFeatureElementSubtraction : IfcFeatureElement, IIfcFeatureElementSubtraction { }
    public class IfcOpeningElement : IfcFeatureElementSubtraction, IIfcOpeningElement { }
    public class IfcOpeningStandardCase : IfcOpeningElement { }
    public class IfcVoidingFeature : IfcFeatureElementSubtraction { }
    public abstract class IfcElementType : IfcTypeProduct { }
    public abstract class IfcBuildingElementType : IfcElementType { }
    public class IfcCivilElementType : IfcElementType { }
    public class IfcDistributionElementType : IfcElementType { }
    public abstract class IfcDistributionControlElementType : IfcDistributionElementType { }
    public abstract class IfcDistributionFlowElementType : IfcDistributionElementType { }
    public class IfcElementAssemblyType : IfcElementType { }
    public abstract class IfcElementComponentType : IfcElementType { }
    public class IfcFurnishingElementType : IfcElementType { }
    public class IfcGeographicElementType : IfcElementType { }
    public class IfcTransportElementType : IfcElementType { }
    public class IfcSystem : IfcGroup, IIfcSystem { }
    public class IfcElementQuantity : IfcPropertySetDefinition, IIfcElementQuantity
    {
        public IEnumerable<IIfcPhysicalQuantity> Quantities { get { return Set<IIfcPhysicalQuantity>(5); } }
    }
    public class IfcRelContainedInSpatialStructure : IfcRoot, IIfcRelContainedInSpatialStructure
    {
        public IEnumerable<IIfcProduct> RelatedElements { get { return Set<IIfcProduct>(4); } }
        public IIfcSpatialElement RelatingStructure { get { return Ref<IIfcSpatialElement>(5); } set { Put(5, value); } }
    }
    public class IfcRelVoidsElement : IfcRoot, IIfcRelVoidsElement
    {
        public IIfcElement RelatingBuildingElement { get { return Ref<IIfcElement>(4); } }
        public IIfcFeatureElementSubtraction RelatedOpeningElement { get { return Ref<IIfcFeatureElementSubtraction>(5); } }
    }
    public class IfcRelFillsElement : IfcRoot, IIfcRelFillsElement
    {
        public IIfcOpeningElement RelatingOpeningElement { get { return Ref<IIfcOpeningElement>(4); } }
        public IIfcElement RelatedBuildingElement { get { return Ref<IIfcElement>(5); } }
    }
}

namespace Xbim.Ifc4.SharedBldgElements
{
    using Xbim.Ifc4.Kernel;

    public class IfcWall : IfcBuildingElement, IIfcWall { }
    public class IfcWallStandardCase : IfcWall, IIfcWallStandardCase { }
    public class IfcWallElementedCase : IfcWall { }
    public class IfcSlab : IfcBuildingElement, IIfcSlab { }
    public class IfcSlabStandardCase : IfcSlab { }
    public class IfcSlabElementedCase : IfcSlab { }
    public class IfcRoof : IfcBuildingElement, IIfcRoof { }
    public class IfcColumn : IfcBuildingElement { }
    public class IfcColumnStandardCase : IfcColumn { }
    public class IfcBeam : IfcBuildingElement { }
    public class IfcBeamStandardCase : IfcBeam { }
    public class IfcMember : IfcBuildingElement { }
    public class IfcMemberStandardCase : IfcMember { }
    public class IfcPlate : IfcBuildingElement { }
    public class IfcPlateStandardCase : IfcPlate { }
    public class IfcDoor : IfcBuildingElement, IIfcDoor { }
    public class IfcDoorStandardCase : IfcDoor { }
    public class IfcWindow : IfcBuildingElement, IIfcWindow { }
    public class IfcWindowStandardCase : IfcWindow { }
    public class IfcStair : IfcBuildingElement, IIfcStair { }
    public class IfcStairFlight : IfcBuildingElement { }
    public class IfcRamp : IfcBuildingElement { }
    public class IfcRampFlight : IfcBuildingElement { }
    public class IfcChimney : IfcBuildingElement { }
    public class IfcShadingDevice : IfcBuildingElement { }
    public class IfcRailing : IfcBuildingElement, IIfcRailing { }
    public class IfcCurtainWall : IfcBuildingElement, IIfcCurtainWall { }
    public class IfcBuildingElementProxy : IfcBuildingElement { }
    public class IfcCovering : IfcBuildingElement, IIfcCovering
    {
        public IfcCoveringTypeEnum? PredefinedType { get { return Enum<IfcCoveringTypeEnum>(8); } }
    }
    public class IfcBeamType : IfcBuildingElementType { }
    public class IfcBuildingElementProxyType : IfcBuildingElementType { }
    public class IfcChimneyType : IfcBuildingElementType { }
    public class IfcColumnType : IfcBuildingElementType { }
    public class IfcCoveringType : IfcBuildingElementType { }
    public class IfcCurtainWallType : IfcBuildingElementType { }
    public class IfcDoorType : IfcBuildingElementType { }
    public class IfcMemberType : IfcBuildingElementType { }
    public class IfcPlateType : IfcBuildingElementType { }
    public class IfcRailingType : IfcBuildingElementType { }
    public class IfcRampType : IfcBuildingElementType { }
    public class IfcRampFlightType : IfcBuildingElementType { }
    public class IfcRoofType : IfcBuildingElementType { }
    public class IfcShadingDeviceType : IfcBuildingElementType { }
    public class IfcSlabType : IfcBuildingElementType { }
    public class IfcStairType : IfcBuildingElementType { }
    public class IfcStairFlightType : IfcBuildingElementType { }
    public class IfcWallType : IfcBuildingElementType { }
    public class IfcWindowType : IfcBuildingElementType { }
}

namespace Xbim.Ifc4.SharedComponentElements
{
    public class IfcBuildingElementPart : IfcElementComponent, IIfcBuildingElementPart { }
    public class IfcDiscreteAccessory : IfcElementComponent { }
    public class IfcFastener : IfcElementComponent { }
    public class IfcMechanicalFastener : IfcElementComponent { }
    public class IfcVibrationIsolator : IfcElementComponent { }
    public class IfcBuildingElementPartType : IfcElementComponentType { }
    public class IfcDiscreteAccessoryType : IfcElementComponentType { }
    public class IfcFastenerType : IfcElementComponentType { }
    public class IfcMechanicalFastenerType : IfcElementComponentType { }
    public class IfcVibrationIsolatorType : IfcElementComponentType { }
}

namespace Xbim.Ifc4.StructuralElementsDomain
{
    public class IfcFooting : IfcBuildingElement { }
    public class IfcPile : IfcBuildingElement { }
    public class IfcFootingType : IfcBuildingElementType { }
    public class IfcPileType : IfcBuildingElementType { }
    public abstract class IfcReinforcingElement : IfcElementComponent { }
    public class IfcReinforcingBar : IfcReinforcingElement, IIfcReinforcingBar { }
    public class IfcReinforcingMesh : IfcReinforcingElement, IIfcReinforcingMesh { }
    public class IfcTendon : IfcReinforcingElement { }
    public class IfcTendonAnchor : IfcReinforcingElement { }
    public abstract class IfcReinforcingElementType : IfcElementComponentType { }
    public class IfcReinforcingBarType : IfcReinforcingElementType { }
    public class IfcReinforcingMeshType : IfcReinforcingElementType { }
    public class IfcTendonType : IfcReinforcingElementType { }
    public class IfcTendonAnchorType : IfcReinforcingElementType { }
}

namespace Xbim.Ifc4.SharedBldgServiceElements
{
    public class IfcDistributionChamberElement : IfcDistributionFlowElement { }
    public class IfcEnergyConversionDevice : IfcDistributionFlowElement { }
    public class IfcFlowController : IfcDistributionFlowElement { }
    public class IfcFlowFitting : IfcDistributionFlowElement { }
    public class IfcFlowMovingDevice : IfcDistributionFlowElement { }
    public class IfcFlowSegment : IfcDistributionFlowElement, IIfcFlowSegment { }
    public class IfcFlowStorageDevice : IfcDistributionFlowElement { }
    public class IfcFlowTerminal : IfcDistributionFlowElement { }
    public class IfcFlowTreatmentDevice : IfcDistributionFlowElement { }
    public class IfcDistributionChamberElementType : IfcDistributionFlowElementType { }
    public abstract class IfcEnergyConversionDeviceType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowControllerType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowFittingType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowMovingDeviceType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowSegmentType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowStorageDeviceType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowTerminalType : IfcDistributionFlowElementType { }
    public abstract class IfcFlowTreatmentDeviceType : IfcDistributionFlowElementType { }
}

namespace Xbim.Ifc4.SharedFacilitiesElements
{
    public class IfcFurniture : IfcFurnishingElement { }
    public class IfcSystemFurnitureElement : IfcFurnishingElement { }
    public class IfcFurnitureType : IfcFurnishingElementType { }
    public class IfcSystemFurnitureElementType : IfcFurnishingElementType { }
}

namespace Xbim.Ifc4.HvacDomain
{
    public class IfcAirTerminal : IfcFlowTerminal { }
    public class IfcAirTerminalBox : IfcFlowController { }
    public class IfcAirToAirHeatRecovery : IfcEnergyConversionDevice { }
    public class IfcBoiler : IfcEnergyConversionDevice { }
    public class IfcBurner : IfcEnergyConversionDevice { }
    public class IfcChiller : IfcEnergyConversionDevice { }
    public class IfcCoil : IfcEnergyConversionDevice { }
    public class IfcCompressor : IfcFlowMovingDevice { }
    public class IfcCondenser : IfcEnergyConversionDevice { }
    public class IfcCooledBeam : IfcEnergyConversionDevice { }
    public class IfcCoolingTower : IfcEnergyConversionDevice { }
    public class IfcDamper : IfcFlowController { }
    public class IfcDuctFitting : IfcFlowFitting { }
    public class IfcDuctSegment : IfcFlowSegment { }
    public class IfcDuctSilencer : IfcFlowTreatmentDevice { }
    public class IfcEngine : IfcEnergyConversionDevice { }
    public class IfcEvaporativeCooler : IfcEnergyConversionDevice { }
    public class IfcEvaporator : IfcEnergyConversionDevice { }
    public class IfcFan : IfcFlowMovingDevice { }
    public class IfcFilter : IfcFlowTreatmentDevice { }
    public class IfcFlowMeter : IfcFlowController { }
    public class IfcHeatExchanger : IfcEnergyConversionDevice { }
    public class IfcHumidifier : IfcEnergyConversionDevice { }
    public class IfcMedicalDevice : IfcFlowTerminal { }
    public class IfcPipeFitting : IfcFlowFitting { }
    public class IfcPipeSegment : IfcFlowSegment { }
    public class IfcPump : IfcFlowMovingDevice { }
    public class IfcSpaceHeater : IfcFlowTerminal { }
    public class IfcTank : IfcFlowStorageDevice { }
    public class IfcTubeBundle : IfcEnergyConversionDevice { }
    public class IfcUnitaryEquipment : IfcEnergyConversionDevice { }
    public class IfcValve : IfcFlowController { }
    public class IfcAirTerminalType : IfcFlowTerminalType { }
    public class IfcAirTerminalBoxType : IfcFlowControllerType { }
    public class IfcAirToAirHeatRecoveryType : IfcEnergyConversionDeviceType { }
    public class IfcBoilerType : IfcEnergyConversionDeviceType { }
    public class IfcBurnerType : IfcEnergyConversionDeviceType { }
    public class IfcChillerType : IfcEnergyConversionDeviceType { }
    public class IfcCoilType : IfcEnergyConversionDeviceType { }
    public class IfcCompressorType : IfcFlowMovingDeviceType { }
    public class IfcCondenserType : IfcEnergyConversionDeviceType { }
    public class IfcCooledBeamType : IfcEnergyConversionDeviceType { }
    public class IfcCoolingTowerType : IfcEnergyConversionDeviceType { }
    public class IfcDamperType : IfcFlowControllerType { }
    public class IfcDuctFittingType : IfcFlowFittingType { }
    public class IfcDuctSegmentType : IfcFlowSegmentType { }
    public class IfcDuctSilencerType : IfcFlowTreatmentDeviceType { }
    public class IfcEngineType : IfcEnergyConversionDeviceType { }
    public class IfcEvaporativeCoolerType : IfcEnergyConversionDeviceType { }
    public class IfcEvaporatorType : IfcEnergyConversionDeviceType { }
    public class IfcFanType : IfcFlowMovingDeviceType { }
    public class IfcFilterType : IfcFlowTreatmentDeviceType { }
    public class IfcFlowMeterType : IfcFlowControllerType { }
    public class IfcHeatExchangerType : IfcEnergyConversionDeviceType { }
    public class IfcHumidifierType : IfcEnergyConversionDeviceType { }
    public class IfcMedicalDeviceType : IfcFlowTerminalType { }
    public class IfcPipeFittingType : IfcFlowFittingType { }
    public class IfcPipeSegmentType : IfcFlowSegmentType { }
    public class IfcPumpType : IfcFlowMovingDeviceType { }
    public class IfcSpaceHeaterType : IfcFlowTerminalType { }
    public class IfcTankType : IfcFlowStorageDeviceType { }
    public class IfcTubeBundleType : IfcEnergyConversionDeviceType { }
    public class IfcUnitaryEquipmentType : IfcEnergyConversionDeviceType { }
    public class IfcValveType : IfcFlowControllerType { }
}

namespace Xbim.Ifc4.ElectricalDomain
{
    public class IfcAudioVisualAppliance : IfcFlowTerminal { }
    public class IfcCableCarrierFitting : IfcFlowFitting { }
    public class IfcCableCarrierSegment : IfcFlowSegment { }
    public class IfcCableFitting : IfcFlowFitting { }
    public class IfcCableSegment : IfcFlowSegment { }
    public class IfcCommunicationsAppliance : IfcFlowTerminal { }
    public class IfcElectricAppliance : IfcFlowTerminal { }
    public class IfcElectricDistributionBoard : IfcFlowController { }
    public class IfcElectricFlowStorageDevice : IfcFlowStorageDevice { }
    public class IfcElectricGenerator : IfcEnergyConversionDevice { }
    public class IfcElectricMotor : IfcEnergyConversionDevice { }
    public class IfcElectricTimeControl : IfcFlowController { }
    public class IfcJunctionBox : IfcFlowFitting { }
    public class IfcLamp : IfcFlowTerminal { }
    public class IfcLightFixture : IfcFlowTerminal { }
    public class IfcMotorConnection : IfcEnergyConversionDevice { }
    public class IfcOutlet : IfcFlowTerminal { }
    public class IfcProtectiveDevice : IfcFlowController { }
    public class IfcProtectiveDeviceTrippingUnit : IfcDistributionControlElement { }
    public class IfcSolarDevice : IfcEnergyConversionDevice { }
    public class IfcSwitchingDevice : IfcFlowController { }
    public class IfcTransformer : IfcEnergyConversionDevice { }
    public class IfcAudioVisualApplianceType : IfcFlowTerminalType { }
    public class IfcCableCarrierFittingType : IfcFlowFittingType { }
    public class IfcCableCarrierSegmentType : IfcFlowSegmentType { }
    public class IfcCableFittingType : IfcFlowFittingType { }
    public class IfcCableSegmentType : IfcFlowSegmentType { }
    public class IfcCommunicationsApplianceType : IfcFlowTerminalType { }
    public class IfcElectricApplianceType : IfcFlowTerminalType { }
    public class IfcElectricDistributionBoardType : IfcFlowControllerType { }
    public class IfcElectricFlowStorageDeviceType : IfcFlowStorageDeviceType { }
    public class IfcElectricGeneratorType : IfcEnergyConversionDeviceType { }
    public class IfcElectricMotorType : IfcEnergyConversionDeviceType { }
    public class IfcElectricTimeControlType : IfcFlowControllerType { }
    public class IfcJunctionBoxType : IfcFlowFittingType { }
    public class IfcLampType : IfcFlowTerminalType { }
    public class IfcLightFixtureType : IfcFlowTerminalType { }
    public class IfcMotorConnectionType : IfcEnergyConversionDeviceType { }
    public class IfcOutletType : IfcFlowTerminalType { }
    public class IfcProtectiveDeviceType : IfcFlowControllerType { }
    public class IfcProtectiveDeviceTrippingUnitType : IfcDistributionControlElementType { }
    public class IfcSolarDeviceType : IfcEnergyConversionDeviceType { }
    public class IfcSwitchingDeviceType : IfcFlowControllerType { }
    public class IfcTransformerType : IfcEnergyConversionDeviceType { }
}

namespace Xbim.Ifc4.BuildingControlsDomain
{
    public class IfcActuator : IfcDistributionControlElement { }
    public class IfcAlarm : IfcDistributionControlElement { }
    public class IfcController : IfcDistributionControlElement { }
    public class IfcFlowInstrument : IfcDistributionControlElement { }
    public class IfcSensor : IfcDistributionControlElement { }
    public class IfcUnitaryControlElement : IfcDistributionControlElement { }
    public class IfcActuatorType : IfcDistributionControlElementType { }
    public class IfcAlarmType : IfcDistributionControlElementType { }
    public class IfcControllerType : IfcDistributionControlElementType { }
    public class IfcFlowInstrumentType : IfcDistributionControlElementType { }
    public class IfcSensorType : IfcDistributionControlElementType { }
    public class IfcUnitaryControlElementType : IfcDistributionControlElementType { }
}

namespace Xbim.Ifc4.PlumbingFireProtectionDomain
{
    public class IfcFireSuppressionTerminal : IfcFlowTerminal { }
    public class IfcInterceptor : IfcFlowTreatmentDevice { }
    public class IfcSanitaryTerminal : IfcFlowTerminal { }
    public class IfcStackTerminal : IfcFlowTerminal { }
    public class IfcWasteTerminal : IfcFlowTerminal { }
    public class IfcFireSuppressionTerminalType : IfcFlowTerminalType { }
    public class IfcInterceptorType : IfcFlowTreatmentDeviceType { }
    public class IfcSanitaryTerminalType : IfcFlowTerminalType { }
    public class IfcStackTerminalType : IfcFlowTerminalType { }
    public class IfcWasteTerminalType : IfcFlowTerminalType { }
}

namespace Xbim.Ifc4.PropertyResource
{
    public class IfcPropertySingleValue : StepEntity, IIfcPropertySingleValue
    {
        public IfcIdentifier Name { get { return Text(0); } }
        public IIfcValue NominalValue { get { var t = Raw(2) as StepTyped; return t == null ? null : IfcValueFactory.Create(t.TypeName, t.Value); } }
    }
}

namespace Xbim.Ifc4.QuantityResource
{
    public abstract class IfcPhysicalSimpleQuantity : StepEntity, IIfcPhysicalSimpleQuantity
    {
        public IfcLabel Name { get { return Text(0); } }
        protected double Measure { get { return Real(3) ?? 0; } }
    }
    public class IfcQuantityLength : IfcPhysicalSimpleQuantity, IIfcQuantityLength { public IfcLengthMeasure LengthValue { get { return Measure; } } }
    public class IfcQuantityArea : IfcPhysicalSimpleQuantity, IIfcQuantityArea { public IfcAreaMeasure AreaValue { get { return new IfcAreaMeasure(Measure); } } }
    public class IfcQuantityVolume : IfcPhysicalSimpleQuantity, IIfcQuantityVolume { public IfcVolumeMeasure VolumeValue { get { return new IfcVolumeMeasure(Measure); } } }
    public class IfcQuantityWeight : IfcPhysicalSimpleQuantity, IIfcQuantityWeight { public IfcMassMeasure WeightValue { get { return new IfcMassMeasure(Measure); } } }
}

namespace Xbim.Ifc4.MaterialResource
{
    public class IfcMaterial : StepEntity, IIfcMaterial
    {
        public IfcLabel Name { get { return Text(0); } }
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    public class IfcSIUnit : StepEntity
    {
        public IfcUnitEnum? UnitType { get { return Enum<IfcUnitEnum>(1); } }
        public IfcSIPrefix? Prefix { get { return Enum<IfcSIPrefix>(2); } }
    }
    public class IfcUnitAssignment : StepEntity
    {
        public IEnumerable<IfcSIUnit> Units { get { return Set<IfcSIUnit>(0); } }
        /// <summary>Sets the SI unit of unitType, replacing the one that is there.</summary>
        public void SetOrChangeSiUnit(IfcUnitEnum unitType, IfcSIUnitName name, IfcSIPrefix? prefix)
        {
            var unit = Units.FirstOrDefault(u => u.UnitType == unitType);
            if (unit == null) List(0).Add(unit = Model.Instances.New<IfcSIUnit>());
            unit.Put(0, Derived);
            unit.PutEnum(1, unitType);
            unit.PutEnum(2, prefix);
            unit.PutEnum(3, name);
        }
    }
}

namespace Xbim.Ifc4.UtilityResource
{
    public class IfcApplication : StepEntity
    {
        public IfcLabel ApplicationFullName { get { return Text(2); } }
    }
}

namespace Xbim.Ifc4.GeometricConstraintResource
{
    public abstract class IfcObjectPlacement : StepEntity, IIfcObjectPlacement { }
    public class IfcLocalPlacement : IfcObjectPlacement, IIfcLocalPlacement
    {
        public IfcObjectPlacement PlacementRelTo { get { return Ref<IfcObjectPlacement>(0); } set { Put(0, value); } }
        public IIfcAxis2Placement RelativePlacement { get { return Ref<IIfcAxis2Placement>(1); } set { Put(1, value); } }
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    public abstract class IfcRepresentationItem : StepEntity { }
    public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem { }
    public class IfcCartesianPoint : IfcGeometricRepresentationItem
    {
        public void SetXYZ(double x, double y, double z) { Put(0, new List<object> { x, y, z }); }
        public XbimPoint3D XbimPoint3D() { var c = List(0).Select(System.Convert.ToDouble).Concat(new[] { 0.0, 0.0, 0.0 }).ToArray(); return new XbimPoint3D(c[0], c[1], c[2]); }
    }
    public class IfcDirection : IfcGeometricRepresentationItem
    {
        public void SetXYZ(double x, double y, double z) { Put(0, new List<object> { x, y, z }); }
        public XbimVector3D XbimVector3D() { var c = List(0).Select(System.Convert.ToDouble).Concat(new[] { 0.0, 0.0, 0.0 }).ToArray(); return new XbimVector3D(c[0], c[1], c[2]); }
    }
    public class IfcAxis2Placement3D : IfcGeometricRepresentationItem, IIfcAxis2Placement
    {
        public IfcCartesianPoint Location { get { return Ref<IfcCartesianPoint>(0); } set { Put(0, value); } }
        public IfcDirection Axis { get { return Ref<IfcDirection>(1); } set { Put(1, value); } }
        public IfcDirection RefDirection { get { return Ref<IfcDirection>(2); } set { Put(2, value); } }
    }
    public class IfcAxis2Placement2D : IfcGeometricRepresentationItem, IIfcAxis2Placement
    {
        public IfcCartesianPoint Location { get { return Ref<IfcCartesianPoint>(0); } }
        public IfcDirection RefDirection { get { return Ref<IfcDirection>(1); } }
    }
    public class IfcCartesianTransformationOperator3D : IfcGeometricRepresentationItem
    {
        public IfcDirection Axis1 { get { return Ref<IfcDirection>(0); } set { Put(0, value); } }
        public IfcDirection Axis2 { get { return Ref<IfcDirection>(1); } set { Put(1, value); } }
        public IfcCartesianPoint LocalOrigin { get { return Ref<IfcCartesianPoint>(2); } set { Put(2, value); } }
        public IfcReal? Scale { get { return Real(3); } set { Put(3, (double?)value); } }
        public IfcDirection Axis3 { get { return Ref<IfcDirection>(4); } set { Put(4, value); } }
    }
    public class IfcCartesianTransformationOperator3DnonUniform : IfcCartesianTransformationOperator3D
    {
        public IfcReal? Scale2 { get { return Real(5); } set { Put(5, (double?)value); } }
        public IfcReal? Scale3 { get { return Real(6); } set { Put(6, (double?)value); } }
    }
    public class IfcRepresentationMap : StepEntity
    {
        public IIfcAxis2Placement MappingOrigin { get { return Ref<IIfcAxis2Placement>(0); } set { Put(0, value); } }
        public IfcShapeRepresentation MappedRepresentation { get { return Ref<IfcShapeRepresentation>(1); } set { Put(1, value); } }
    }
    public class IfcMappedItem : IfcRepresentationItem
    {
        public IfcRepresentationMap MappingSource { get { return Ref<IfcRepresentationMap>(0); } set { Put(0, value); } }
        public IfcCartesianTransformationOperator3D MappingTarget { get { return Ref<IfcCartesianTransformationOperator3D>(1); } set { Put(1, value); } }
    }
}

namespace Xbim.Ifc4.GeometricModelResource
{
    public class IfcCartesianPointList3D : GeometryResource.IfcGeometricRepresentationItem
    {
        public IItemSet<IItemSet<IfcLengthMeasure>> CoordList
        {
            get { return new ItemSet<IItemSet<IfcLengthMeasure>>(List(0), l => new ItemSet<IfcLengthMeasure>((List<object>)l, v => System.Convert.ToDouble(v), v => (double)v), s => s); }
        }
    }
    public class IfcTriangulatedFaceSet : GeometryResource.IfcGeometricRepresentationItem
    {
        public IfcCartesianPointList3D Coordinates { get { return Ref<IfcCartesianPointList3D>(0); } set { Put(0, value); } }
        public IfcBoolean? Closed { get { var b = Bool(2); return b == null ? (IfcBoolean?)null : b.Value; } set { Put(2, value == null ? null : new StepEnum((bool)value.Value.Value ? "T" : "F")); } }
        public IItemSet<IItemSet<IfcPositiveInteger>> CoordIndex
        {
            get { return new ItemSet<IItemSet<IfcPositiveInteger>>(List(3), l => new ItemSet<IfcPositiveInteger>((List<object>)l, v => new IfcPositiveInteger(System.Convert.ToInt64(v)), v => (long)v), s => s); }
        }
    }
}

namespace Xbim.Ifc4.RepresentationResource
{
    public class IfcGeometricRepresentationContext : StepEntity
    {
        public IfcLabel? ContextType { get { return Label(1); } set { Put(1, (string)value); } }
        public double? Precision { get { return Real(3); } }
        public IIfcAxis2Placement WorldCoordinateSystem { get { return Ref<IIfcAxis2Placement>(4); } set { Put(4, value); } }
    }
    public class IfcShapeRepresentation : StepEntity
    {
        public IfcGeometricRepresentationContext ContextOfItems { get { return Ref<IfcGeometricRepresentationContext>(0); } set { Put(0, value); } }
        public IfcLabel? RepresentationIdentifier { get { return Label(1); } set { Put(1, (string)value); } }
        public IfcLabel? RepresentationType { get { return Label(2); } set { Put(2, (string)value); } }
        public IItemSet<IfcRepresentationItem> Items { get { return Set<IfcRepresentationItem>(3); } }
    }
    public class IfcProductDefinitionShape : StepEntity
    {
        public IItemSet<IfcShapeRepresentation> Representations { get { return Set<IfcShapeRepresentation>(2); } }
    }
}

namespace Xbim.Ifc4.PresentationAppearanceResource
{
    public class IfcColourRgb : StepEntity
    {
        public IfcNormalisedRatioMeasure Red { get { return Real(1) ?? 0; } set { Put(1, (double)value); } }
        public IfcNormalisedRatioMeasure Green { get { return Real(2) ?? 0; } set { Put(2, (double)value); } }
        public IfcNormalisedRatioMeasure Blue { get { return Real(3) ?? 0; } set { Put(3, (double)value); } }
    }
    public class IfcSurfaceStyleShading : StepEntity
    {
        public IfcColourRgb SurfaceColour { get { return Ref<IfcColourRgb>(0); } set { Put(0, value); } }
        public IfcNormalisedRatioMeasure? Transparency { get { return Real(1); } set { Put(1, (double?)value); } }
    }
    public class IfcSurfaceStyleRendering : IfcSurfaceStyleShading { }
    public class IfcSurfaceStyle : StepEntity, IIfcSurfaceStyle
    {
        public IItemSet<StepEntity> Styles { get { return Set<StepEntity>(2); } }
    }
    public class IfcPresentationStyleAssignment : StepEntity
    {
        public IItemSet<StepEntity> Styles { get { return Set<StepEntity>(0); } }
    }
    public class IfcStyledItem : StepEntity
    {
        public IfcRepresentationItem Item { get { return Ref<IfcRepresentationItem>(0); } set { Put(0, value); } }
        public IItemSet<StepEntity> Styles { get { return Set<StepEntity>(1); } }
    }
}
