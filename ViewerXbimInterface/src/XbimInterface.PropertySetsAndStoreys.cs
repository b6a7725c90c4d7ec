/*
 * Turns IFC data from xBIM models into entries on the scene handler and into property-set info
 * records. The quantity and property-set methods walk IFC 2x3 or IFC4 collections and check the
 * runtime type of each boxed value. They narrow long to int and double to float, then pass the
 * result with a group label to the matching _sceneHandlerDotNET set*Property call.
 * ExtractBuildingStoreys picks a display name for each storey and reads its Elevation attribute,
 * then uses TraverseObjectPlacement to collect the placement chain, multiplies it out and scales
 * the Z offset by _oneMetre before registering the storey. ExtractQuantityValueAndAddToPropsetInfo
 * applies the same narrowing but appends IfcPropertyInfo objects to a list instead of calling the
 * scene handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xbim.Ifc;
using Xbim.IO.Esent;

using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc2x3.TopologyResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.BuildingElements;
using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.Interfaces;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.MaterialResource;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc2x3.ProfileResource;

using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using IfcStore = Xbim.Ifc.IfcStore;
using Xbim.Common.Geometry;
using Xbim.ModelGeometry.Scene;
using Xbim.ModelGeometry.Scene.Extensions;

using daltaRio;

namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        /// <summary>
        /// Sends the simple physical quantities of an IFC 2x3 product to the scene handler under
        /// one fixed group label. Only area, length, volume and weight quantities yield numbers;
        /// any other quantity type becomes a string entry naming its CLR type. placeOnGroup is
        /// passed through unchanged, and unlike the property-set methods there is no
        /// placeOnPropertyHolder argument.
        /// </summary>
        public void addQuantitiesFromElement_2x3(Xbim.Ifc2x3.Kernel.IfcProduct theElement, bool placeOnGroup = false)
        {
            // In this case we are only interested in ElementQuantities (not PhysicalComplexQuantity).
            // ... and only Areas, Lengths, Volumes, and Weights

            string groupLabel = "Quantities (IfcElementQuantity)";

            // Each quantity is tested against the four measure classes in order, area, length,
            // volume, then weight, and only the first match is used.
            foreach (var tempPropElem in ((Xbim.Ifc2x3.Kernel.IfcObject)theElement).PhysicalSimpleQuantities)
            {
                if (tempPropElem is Xbim.Ifc2x3.QuantityResource.IfcQuantityArea)
                {
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityArea ifcQtyArea =
                        (tempPropElem as Xbim.Ifc2x3.QuantityResource.IfcQuantityArea);

                    if (ifcQtyArea != null)
                    {
                        var ifcArea = ifcQtyArea.AreaValue;
                        // Value is a boxed object, and each "is" test matches only that exact
                        // boxed type, so the order int, long, float, double decides which setter
                        // runs; an int never reaches the long branch.
                        if (ifcQtyArea.AreaValue.Value is int)
                        {
                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (int)ifcQtyArea.AreaValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyArea.AreaValue.Value is long)
                        {
                            // A long is narrowed to int because the scene handler has only an int
                            // setter for whole numbers.
                            long tempValLong = (long)((long)ifcQtyArea.AreaValue.Value);
                            int tempValInt = 0;
                            try
                            {
                                // Convert.ToInt32 throws OverflowException outside the int range;
                                // the empty catch then leaves tempValInt at 0, so for example
                                // 3,000,000,000 is sent as 0 instead of stopping the loop.
                                tempValInt = System.Convert.ToInt32(tempValLong);
                            }
                            catch (Exception e) { }

                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValInt, placeOnGroup);
                        }
                        else if (ifcQtyArea.AreaValue.Value is float)
                        {
                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (float)ifcQtyArea.AreaValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyArea.AreaValue.Value is double)
                        {
                            double tempVal = (double)((double)ifcQtyArea.AreaValue.Value);
                            // Convert.ToSingle rounds to the nearest float, so 12.3456789012
                            // arrives as about 12.345679; values beyond the float range become
                            // infinity rather than throwing.
                            float tempValFloat = System.Convert.ToSingle(tempVal);

                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValFloat, placeOnGroup);
                        }
                        else
                        {
                            // Any other boxed type is still recorded, as readable text such as
                            // "Unknown Value Type: " followed by the full type name, so the
                            // quantity does not vanish from the group.
                            string tempValStr = "Unknown Value Type: ";
                            tempValStr = tempValStr + ifcQtyArea.AreaValue.Value.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValStr, placeOnGroup);
                        }
                    }
                }
                else if (tempPropElem is Xbim.Ifc2x3.QuantityResource.IfcQuantityLength)
                {
                    // Length quantities go through the same int, long, float, double, fallback
                    // chain as areas, reading LengthValue instead of AreaValue.
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityLength ifcQtyLength =
                        (tempPropElem as Xbim.Ifc2x3.QuantityResource.IfcQuantityLength);

                    if (ifcQtyLength != null)
                    {
                        var ifcLength = ifcQtyLength.LengthValue;
                        if (ifcQtyLength.LengthValue.Value is int)
                        {
                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (int)ifcQtyLength.LengthValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyLength.LengthValue.Value is long)
                        {
                            long tempValLong = (long)((long)ifcQtyLength.LengthValue.Value);
                            int tempValInt = 0;
                            try
                            {
                                // Same overflow rule as for areas: an out-of-range long is
                                // reported as 0.
                                tempValInt = System.Convert.ToInt32(tempValLong);
                            }
                            catch (Exception e) { }

                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValInt, placeOnGroup);
                        }
                        else if (ifcQtyLength.LengthValue.Value is float)
                        {
                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (float)ifcQtyLength.LengthValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyLength.LengthValue.Value is double)
                        {
                            double tempVal = (double)((double)ifcQtyLength.LengthValue.Value);
                            // The double is rounded to float precision before it reaches the float
                            // setter.
                            float tempValFloat = System.Convert.ToSingle(tempVal);

                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValFloat, placeOnGroup);
                        }
                        else
                        {
                            string tempValStr = "Unknown Value Type: ";
                            tempValStr = tempValStr + ifcQtyLength.LengthValue.Value.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValStr, placeOnGroup);
                        }
                    }
                }
                else if (tempPropElem is Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume)
                {
                    // Volume quantities follow the identical type chain on VolumeValue.
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume ifcQtyVol =
                        (tempPropElem as Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume);

                    if (ifcQtyVol != null)
                    {
                        var ifVolume = ifcQtyVol.VolumeValue;
                        if (ifcQtyVol.VolumeValue.Value is int)
                        {
                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (int)ifcQtyVol.VolumeValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyVol.VolumeValue.Value is long)
                        {
                            long tempValLong = (long)((long)ifcQtyVol.VolumeValue.Value);
                            int tempValInt = 0;
                            try
                            {
                                // An out-of-range long volume is reported as 0 because the
                                // exception is swallowed.
                                tempValInt = System.Convert.ToInt32(tempValLong);
                            }
                            catch (Exception e) { }

                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValInt, placeOnGroup);
                        }
                        else if (ifcQtyVol.VolumeValue.Value is float)
                        {
                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (float)ifcQtyVol.VolumeValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyVol.VolumeValue.Value is double)
                        {
                            double tempVal = (double)((double)ifcQtyVol.VolumeValue.Value);
                            // The double volume is rounded to float, matching the other measures.
                            float tempValFloat = System.Convert.ToSingle(tempVal);

                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValFloat, placeOnGroup);
                        }
                        else
                        {
                            string tempValStr = "Unknown Value Type: ";
                            tempValStr = tempValStr + ifcQtyVol.VolumeValue.Value.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValStr, placeOnGroup);
                        }
                    }
                }
                else if (tempPropElem is Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight)
                {
                    // Weight quantities follow the identical type chain on WeightValue.
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight ifcQtyWeight =
                        (tempPropElem as Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight);

                    if (ifcQtyWeight != null)
                    {
                        var ifcWeight = ifcQtyWeight.WeightValue;
                        if (ifcQtyWeight.WeightValue.Value is int)
                        {
                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (int)ifcQtyWeight.WeightValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyWeight.WeightValue.Value is long)
                        {
                            long tempValLong = (long)((long)ifcQtyWeight.WeightValue.Value);
                            int tempValInt = 0;
                            try
                            {
                                // An out-of-range long weight is reported as 0 because the
                                // exception is swallowed.
                                tempValInt = System.Convert.ToInt32(tempValLong);
                            }
                            catch (Exception e) { }

                            _sceneHandlerDotNET.setIntProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValInt, placeOnGroup);
                        }
                        else if (ifcQtyWeight.WeightValue.Value is float)
                        {
                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, (float)ifcQtyWeight.WeightValue.Value, placeOnGroup);
                        }
                        else if (ifcQtyWeight.WeightValue.Value is double)
                        {
                            double tempVal = (double)((double)ifcQtyWeight.WeightValue.Value);
                            // The double weight is rounded to float, matching the other measures.
                            float tempValFloat = System.Convert.ToSingle(tempVal);

                            _sceneHandlerDotNET.setFloatProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValFloat, placeOnGroup);
                        }
                        else
                        {
                            string tempValStr = "Unknown Value Type: ";
                            tempValStr = tempValStr + ifcQtyWeight.WeightValue.Value.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempValStr, placeOnGroup);
                        }
                    }
                }
                else
                {
                    // A quantity that is none of the four measures, such as a count quantity, is
                    // written as text naming its type. The "(04)" tag tells these entries apart
                    // from the "(05)" and "(06)" texts of the property-set methods; the name is
                    // read through the IFC4 interface cast.
                    string tempTypeStr = "Unknown Property Type (04): ";
                    tempTypeStr = tempTypeStr + tempPropElem.GetType().ToString();

                    _sceneHandlerDotNET.setStringProperty(groupLabel, ((Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity)tempPropElem).Name, tempTypeStr, placeOnGroup);
                }
            }
        }

        public void addPropertySets_2x3_cached(int elementLabel, bool placeOnGroup = false, bool placeOnPropertyHolder = false)
        {
            
        }

        /// <summary>
        /// Copies IFC 2x3 property sets to the scene handler, one group per set, labelled with the
        /// set's Name. Only single-value properties yield typed values; any other property kind
        /// becomes a text entry. Both placement flags are forwarded unchanged to every setter call.
        /// </summary>
        public void addPropertySets_2x3(IEnumerable<Xbim.Ifc2x3.Kernel.IfcPropertySet> thePropSetIEnum, bool placeOnGroup = false, bool placeOnPropertyHolder = false)
        {
            foreach (Xbim.Ifc2x3.Kernel.IfcPropertySet tempPropSet in thePropSetIEnum)
            {
                string groupLabel = ((Xbim.Ifc2x3.Kernel.IfcRoot)tempPropSet).Name.ToString();

                // A set whose HasProperties is null adds nothing, not even an empty group.
                var props = tempPropSet.HasProperties;

                if (props != null)
                {
                    foreach (var tempPropElem in props)
                    {
                        // Only IfcPropertySingleValue carries a NominalValue read here; other
                        // property kinds fall to the "(05)" text entry.
                        if (tempPropElem is Xbim.Ifc2x3.PropertyResource.IfcPropertySingleValue)
                        {
                            Xbim.Ifc2x3.PropertyResource.IfcPropertySingleValue prop = tempPropElem as Xbim.Ifc2x3.PropertyResource.IfcPropertySingleValue;

                            if (prop != null)
                            {
                                Xbim.Ifc2x3.MeasureResource.IfcValue myNominalValue = prop.NominalValue;

                                // A single-value property without a NominalValue is skipped
                                // entirely, so nothing is written under its name.
                                if (myNominalValue != null)
                                {
                                    // The test order is int, long, float, bool, string, double.
                                    // Unlike quantities, bool and string values get their own
                                    // setters here.
                                    if (myNominalValue.Value is int)
                                    {
                                        _sceneHandlerDotNET.setIntProperty(groupLabel, tempPropElem.Name, (int)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is long)
                                    {
                                        long tempValLong = (long)((long)myNominalValue.Value);
                                        int tempValInt = 0;
                                        try
                                        {
                                            // Outside the int range the conversion throws and the
                                            // catch leaves 0, so such a property shows as 0.
                                            tempValInt = System.Convert.ToInt32(tempValLong);
                                        }
                                        catch (Exception e) { }

                                        _sceneHandlerDotNET.setIntProperty(groupLabel, tempPropElem.Name, tempValInt, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is float)
                                    {
                                        _sceneHandlerDotNET.setFloatProperty(groupLabel, tempPropElem.Name, (float)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is bool)
                                    {
                                        _sceneHandlerDotNET.setBoolProperty(groupLabel, tempPropElem.Name, (bool)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is string)
                                    {
                                        // Text values are passed as-is, with no prefix added.
                                        _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, (string)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is double)
                                    {
                                        double tempVal = (double)((double)myNominalValue.Value);
                                        // Doubles are rounded to float because the handler takes
                                        // only float for real numbers.
                                        float tempValFloat = System.Convert.ToSingle(tempVal);

                                        _sceneHandlerDotNET.setFloatProperty(groupLabel, tempPropElem.Name, tempValFloat, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else
                                    {
                                        // Other boxed types become text naming their CLR type, so
                                        // the property still appears in the group.
                                        string tempValStr = "Unknown Value Type: ";
                                        tempValStr = tempValStr + myNominalValue.Value.GetType().ToString();

                                        _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, tempValStr, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Property kinds other than single value are written as text tagged
                            // "(05)" with the runtime type name, under the property's own name.
                            string tempValStr = "Unknown Property Type (05): ";
                            tempValStr = tempValStr + tempPropElem.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, tempValStr, 
                                placeOnGroup, placeOnPropertyHolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as addPropertySets_2x3 but through the IFC4 interfaces, so it accepts
        /// property sets from any model whose entities implement IIfcPropertySet. Unsupported
        /// property kinds are tagged "(06)".
        /// </summary>
        public void addPropertySets(IEnumerable<Xbim.Ifc4.Interfaces.IIfcPropertySet> thePropSetIEnum, bool placeOnGroup = false, bool placeOnPropertyHolder = false)
        {
            foreach (Xbim.Ifc4.Interfaces.IIfcPropertySet tempPropSet in thePropSetIEnum)
            {
                string groupLabel = ((Xbim.Ifc4.Interfaces.IIfcRoot)tempPropSet).Name.ToString();

                // A null HasProperties skips the whole set without creating a group entry.
                var props = tempPropSet.HasProperties;

                if (props != null)
                {
                    foreach (var tempPropElem in props)
                    {
                        if (tempPropElem is Xbim.Ifc4.Interfaces.IIfcPropertySingleValue)
                        {
                            Xbim.Ifc4.Interfaces.IIfcPropertySingleValue prop = tempPropElem as Xbim.Ifc4.Interfaces.IIfcPropertySingleValue;

                            if (prop != null)
                            {
                                Xbim.Ifc4.Interfaces.IIfcValue myNominalValue = prop.NominalValue;

                                if (myNominalValue != null)
                                {
                                    // Same type order as the 2x3 method: int, long, float, bool,
                                    // string, double, then a text fallback.
                                    if (myNominalValue.Value is int)
                                    {
                                        _sceneHandlerDotNET.setIntProperty(groupLabel, tempPropElem.Name, (int)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is long)
                                    {
                                        long tempValLong = (long)((long)myNominalValue.Value);
                                        int tempValInt = 0;
                                        try
                                        {
                                            // An out-of-range long is sent as 0 because the
                                            // exception is caught and ignored.
                                            tempValInt = System.Convert.ToInt32(tempValLong);
                                        }
                                        catch (Exception e) { }

                                        _sceneHandlerDotNET.setIntProperty(groupLabel, tempPropElem.Name, tempValInt, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is float)
                                    {
                                        _sceneHandlerDotNET.setFloatProperty(groupLabel, tempPropElem.Name, (float)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is bool)
                                    {
                                        _sceneHandlerDotNET.setBoolProperty(groupLabel, tempPropElem.Name, (bool)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is string)
                                    {
                                        _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, (string)myNominalValue.Value, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else if (myNominalValue.Value is double)
                                    {
                                        double tempVal = (double)((double)myNominalValue.Value);
                                        // The double is rounded to float before the float setter
                                        // is called.
                                        float tempValFloat = System.Convert.ToSingle(tempVal);

                                        _sceneHandlerDotNET.setFloatProperty(groupLabel, tempPropElem.Name, tempValFloat, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                    else
                                    {
                                        // Unrecognised value types are reported as text naming
                                        // their CLR type.
                                        string tempValStr = "Unknown Value Type: ";
                                        tempValStr = tempValStr + myNominalValue.Value.GetType().ToString();

                                        _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, tempValStr, 
                                            placeOnGroup, placeOnPropertyHolder);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-single-value properties are written as text tagged "(06)" with
                            // their runtime type name.
                            string tempValStr = "Unknown Property Type (06): ";
                            tempValStr = tempValStr + tempPropElem.GetType().ToString();

                            _sceneHandlerDotNET.setStringProperty(groupLabel, tempPropElem.Name, tempValStr, 
                                placeOnGroup, placeOnPropertyHolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the relative-placement matrices of a placement and all its ancestors into
        /// matrixList. The recursion on PlacementRelTo runs before this placement's own matrix is
        /// appended, so the list is ordered from the outermost ancestor down to the given
        /// placement. The flag is only ever set to true, never cleared, so the caller must start it
        /// at false.
        /// </summary>
        public void TraverseObjectPlacement(List<XbimMatrix3D> matrixList, Xbim.Ifc4.Interfaces.IIfcObjectPlacement objPlacement, ref bool placementReferencesIfcSite)
        {
            if (objPlacement == null)
            {
                return;
            }

            // The flag is raised if any placement in the chain has the same entity label as the
            // stored site placement id.
            if (objPlacement.EntityLabel == _ifcSitePlacementId)
                placementReferencesIfcSite = true;

            // Only local placements add matrices or continue the chain; any other placement kind
            // ends the walk at that point without adding anything.
            if (objPlacement is Xbim.Ifc4.Interfaces.IIfcLocalPlacement)
            {
                Xbim.Ifc4.Interfaces.IIfcLocalPlacement localObjPlacement = objPlacement as Xbim.Ifc4.Interfaces.IIfcLocalPlacement;
                if (localObjPlacement.PlacementRelTo != null)
                {
                    // Recursing first means the parent's matrices land earlier in the list. For a
                    // chain storey → building → site, the list becomes [site, building, storey].
                    TraverseObjectPlacement(matrixList, localObjPlacement.PlacementRelTo, ref placementReferencesIfcSite);
                }

                if (localObjPlacement.RelativePlacement != null)
                {
                    // A local placement without a RelativePlacement still passes on its parent's
                    // matrices but adds none of its own.
                    matrixList.Add(localObjPlacement.RelativePlacement.ToMatrix3D());
                }
            }
        }

        /// <summary>
        /// For every building storey in the model, picks a display name and works out an elevation.
        /// It prints the elevation to the console and, when a placement chain exists, registers the
        /// storey with the scene handler. It returns without doing anything when either the scene
        /// handler or the model is null.
        /// </summary>
        public void ExtractBuildingStoreys(IfcStore theModel, string fileName, XbimMatrix3D theWcsMatrix)
        {
            if ((_sceneHandlerDotNET == null))
            {
                return;
            }

            if (theModel == null)
            {
                return;
            }

            foreach (Xbim.Ifc4.Interfaces.IIfcBuildingStorey theStorey in
                theModel.Instances.OfType<Xbim.Ifc4.Interfaces.IIfcBuildingStorey>())
            {
                // The name falls back from Name to LongName to "UNNAMED"; an empty string counts
                // as missing at each step.
                bool nameNotFound = false;
                string nameStr = "";

                nameNotFound = false;
                var nameOpt = theStorey.Name;
                nameStr = nameOpt.HasValue ? nameOpt.Value : null;
                if (nameStr == null)
                {
                    nameNotFound = true;
                }
                else if (nameStr.Length < 1)
                {
                    nameNotFound = true;
                }

                if (nameNotFound)
                {
                    nameNotFound = false;
                    nameOpt = theStorey.LongName;
                    nameStr = nameOpt.HasValue ? nameOpt.Value : null;
                    if (nameStr == null)
                    {
                        nameNotFound = true;
                    }
                    else if (nameStr.Length < 1)
                    {
                        nameNotFound = true;
                    }
                }

                if (nameNotFound)
                {
                    nameStr = "UNNAMED";
                }

                // The Elevation attribute is read only when it holds a float or a double; any
                // other type leaves foundElevationVal false.
                float rawElevationValFloat = 0;
                bool foundElevationVal = false;

                if (theStorey.Elevation.HasValue)
                {
                    var storeyElevation = theStorey.Elevation.Value;
                    if (storeyElevation.Value is float)
                    {
                        rawElevationValFloat = (float)((float)storeyElevation.Value);
                        foundElevationVal = true;
                    }
                    else if (storeyElevation.Value is double)
                    {
                        double tempElevationVal = (double)((double)(storeyElevation.Value));
                        rawElevationValFloat = System.Convert.ToSingle(tempElevationVal);
                        foundElevationVal = true;
                    }
                }

                bool foundTotalValue = false;
                // matrixList stays null when the storey has no ObjectPlacement, which later
                // selects the elevation-only branch.
                List<XbimMatrix3D> matrixList = null;
                bool placementReferencesIfcSite = false;

                var localPlacement = theStorey.ObjectPlacement;
                if (localPlacement != null)
                {
                    matrixList = new List<XbimMatrix3D>();

                    TraverseObjectPlacement(matrixList, localPlacement, ref placementReferencesIfcSite);
                }

                // The product starts from a default-constructed matrix and is built up in list
                // order.
                XbimMatrix3D combinedTransform = new XbimMatrix3D();

                if ((matrixList != null) && (matrixList.Count > 0))
                {
                    foundTotalValue = true;
                    for (int u = 0; u < matrixList.Count; u++)
                    {
                        // Each more local matrix is put on the left of the running product, so
                        // [site, building, storey] gives storey × building × site applied to the
                        // starting matrix.
                        combinedTransform = XbimMatrix3D.Multiply(matrixList[u], combinedTransform);
                    }

                    // A placement-derived elevation overrides the Elevation attribute. It is the
                    // combined Z offset divided by _oneMetre: with _oneMetre at 1000 and OffsetZ
                    // at 3500 the result is 3.5.
                    rawElevationValFloat = ((float)combinedTransform.OffsetZ) / _oneMetre;
                }

                if (foundTotalValue)
                {
                    float checkElevation = rawElevationValFloat;
                    // When the chain passed through the site placement, the WCS matrix's Z offset,
                    // scaled the same way, is subtracted. For example, a raw 3.5 with a WCS
                    // OffsetZ of 1000 and _oneMetre of 1000 gives 2.5.
                    if (placementReferencesIfcSite)
                    {
                        checkElevation = rawElevationValFloat - ((float)theWcsMatrix.OffsetZ) / _oneMetre;
                    }

                    // Both the raw and the adjusted elevations are printed; only the adjusted one
                    // is stored.
                    _sceneHandlerDotNET.printConsoleStr(nameStr + " (Raw Elevation = " + rawElevationValFloat.ToString() + ")");
                    _sceneHandlerDotNET.printConsoleStr(nameStr + " (Mod Elevation = " + checkElevation.ToString() + ")");

                    // Only storeys whose placement chain produced at least one matrix are
                    // registered through addStoreyInfo.
                    _sceneHandlerDotNET.addStoreyInfo(nameStr, checkElevation);
                }
                else if (foundElevationVal)
                {
                    // A storey with only an Elevation attribute is printed but not registered.
                    _sceneHandlerDotNET.printConsoleStr(nameStr + " (Elevation = " + rawElevationValFloat.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Appends one IfcPropertyInfo for a boxed value to the set's list and returns true; it
        /// returns false and adds nothing when the set info or the value is null. It expects
        /// _propertyInfoList to exist already. Only the field matching TypeOfValue is filled, so
        /// readers must check TypeOfValue before reading ValueInt, ValueFloat or ValueString.
        /// </summary>
        private bool ExtractQuantityValueAndAddToPropsetInfo(IfcPropertySetInfo thePropSetInfo, string thePropName, object thePropValue)
        {
            if ((thePropSetInfo == null) || (thePropValue == null))
            {
                return false;
            }

            if ((thePropValue == null))
            {
                return false;
            }

            // There is no bool or string branch, so such values take the fallback and are stored
            // as text such as "Unknown Value Type: System.String".
            if (thePropValue is int)
            {
                IfcPropertyInfo tempProp = new IfcPropertyInfo();
                tempProp.Name = thePropName;
                tempProp.ValueInt = (int)thePropValue;
                tempProp.TypeOfValue = IfcPropertyType.Int;
                thePropSetInfo._propertyInfoList.Add(tempProp);
            }
            else if (thePropValue is long)
            {
                long tempValLong = (long)((long)thePropValue);
                int tempValInt = 0;
                try
                {
                    // An out-of-range long throws here; the catch keeps 0, and the entry is stored
                    // as Int 0.
                    tempValInt = System.Convert.ToInt32(tempValLong);
                }
                catch (Exception e) { }

                IfcPropertyInfo tempProp = new IfcPropertyInfo();
                tempProp.Name = thePropName;
                tempProp.ValueInt = tempValInt;
                tempProp.TypeOfValue = IfcPropertyType.Int;
                thePropSetInfo._propertyInfoList.Add(tempProp);
            }
            else if (thePropValue is float)
            {
                IfcPropertyInfo tempProp = new IfcPropertyInfo();
                tempProp.Name = thePropName;
                tempProp.ValueFloat = (float)thePropValue;
                tempProp.TypeOfValue = IfcPropertyType.Float;
                thePropSetInfo._propertyInfoList.Add(tempProp);
            }
            else if (thePropValue is double)
            {
                double tempVal = (double)((double)thePropValue);
                // Doubles are rounded to float and stored with TypeOfValue Float, the same as
                // native floats.
                float tempValFloat = System.Convert.ToSingle(tempVal);

                IfcPropertyInfo tempProp = new IfcPropertyInfo();
                tempProp.Name = thePropName;
                tempProp.ValueFloat = tempValFloat;
                tempProp.TypeOfValue = IfcPropertyType.Float;
                thePropSetInfo._propertyInfoList.Add(tempProp);
            }
            else
            {
                // Other types are kept as a String entry naming their CLR type, so the name still
                // appears in the list.
                string tempValStr = "Unknown Value Type: ";
                tempValStr = tempValStr + thePropValue.GetType().ToString();

                IfcPropertyInfo tempProp = new IfcPropertyInfo();
                tempProp.Name = thePropName;
                tempProp.ValueString = tempValStr;
                tempProp.TypeOfValue = IfcPropertyType.String;
                thePropSetInfo._propertyInfoList.Add(tempProp);
            }

            return true;
        }
    }
}
