/*
 * Converts the physical simple quantities of an IFC product into plain cached records. Each
 * quantity becomes one IfcPropertyInfo, and all of them go into a single IfcPropertySetInfo. One
 * entry point takes an Ifc4-interface product and collects quantities through its property
 * relations. The other takes an Ifc2x3 product and reads its PhysicalSimpleQuantities collection.
 * Both use the same per-quantity ladder: the exact boxed type of the measure value chooses an int
 * (tag 1), a float (tag 2) or a text description (tag 3). Both return null when the product has no
 * quantity, and neither keeps state between calls, so every call builds a fresh set.
 */
using System;
using System.Linq;

using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.UtilityResource;

using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.UtilityResource;
using Xbim.Ifc2x3.Kernel;


namespace ViewerXbimInterface
{
    /// <summary>
    /// Interface with XbimToolkit .NET assemblies.
    /// 
    /// This class can read IFC data from a model in memory
    /// 
    /// </summary>

	public partial class XbimInterface
	{
        
        ///Analogue auslesen der Quantities und Umwandlung in einfache Strukturen zum zwischenspeichern beim Laden
        public IfcPropertySetInfo getQuantitiesFromElementForCaching(Xbim.Ifc4.Interfaces.IIfcProduct theElement)
        {
            // The set name is fixed. Quantities from several element quantity sets on one product
            // are merged under this one name, and the names of the source sets are not kept.
            string propSetName = "Quantities (IfcElementQuantity)";
            // Stays null until the loop meets its first quantity. A product with no qualifying
            // quantity therefore makes the method return null rather than an empty set, and
            // callers must test for null.
            IfcPropertySetInfo propertySetInfo = null;

            // The query walks the product's IsDefinedBy relations and keeps only property
            // relations whose definition is an element quantity set. It flattens the Quantities of
            // every such set into one sequence and drops anything that is not a physical simple
            // quantity. A product defined by two quantity sets yields the quantities of both, one
            // set after the other, each in its own order.
            foreach (Xbim.Ifc4.Interfaces.IIfcPhysicalSimpleQuantity quantity in theElement.IsDefinedBy
                    .OfType<Xbim.Ifc4.Interfaces.IIfcRelDefinesByProperties>()
                    .Where(r => r.RelatingPropertyDefinition is Xbim.Ifc4.Interfaces.IIfcElementQuantity)
                    .Select(rel => rel.RelatingPropertyDefinition as Xbim.Ifc4.Interfaces.IIfcElementQuantity)
                    .SelectMany(eq => eq.Quantities)
                    .OfType<Xbim.Ifc4.Interfaces.IIfcPhysicalSimpleQuantity>())
            {

                // Creating the set here, rather than before the loop, is what makes the method
                // return null for an empty sequence. Moving the creation above the loop would turn
                // the callers' null check into an empty-list check.
                if (propertySetInfo == null)
                {
                    propertySetInfo = new IfcPropertySetInfo();
                    propertySetInfo.Name = propSetName;
                }

                // Each branch tests a schema class or a quantity interface. A quantity class without its own
                // branch below falls through to the final else and is cached as text carrying its
                // type name.
                if (quantity is Xbim.Ifc4.Interfaces.IIfcQuantityArea)
                {
                    // The is test just above already matched, so this as conversion yields the
                    // same object typed as the area interface.
                    Xbim.Ifc4.Interfaces.IIfcQuantityArea ifcQuantityArea = quantity as Xbim.Ifc4.Interfaces.IIfcQuantityArea;

                    if (ifcQuantityArea != null)
                    {
                        // AreaValue.Value is tested as a boxed object by exact type. A boxed
                        // double fails the int, Int64 and float tests and reaches the double
                        // branch, so exactly one branch fires and the tests themselves never
                        // convert between numeric types.
                        if (ifcQuantityArea.AreaValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityArea.AreaValue.Value;
                            // Tag 1 means ValueInt carries the number. In every branch of this
                            // method the field that is set is the one its tag names, so a reader
                            // of the cache can choose the field from TypeOfValue alone.
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is Int64)
                        {
                            // A long such as 42 converts to 42. A long outside the Int32 range,
                            // for example 5000000000, makes Convert.ToInt32 throw an
                            // OverflowException, which the empty catch below swallows.
                            Int64 longValue = (Int64)ifcQuantityArea.AreaValue.Value;
                            // Starts at 0 because this is the value that survives when the
                            // conversion throws. The record is then still added with tag 1 and
                            // ValueInt 0.
                            int intValue = 0;
                            try
                            {
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            // Direct unboxing to float works only because the float test matched
                            // the exact boxed type. Unboxing a boxed double as float would throw
                            // InvalidCastException, which is why doubles have their own branch
                            // below.
                            theProp.ValueFloat = (float)ifcQuantityArea.AreaValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is double)
                        {
                            // Doubles are narrowed to single precision for the cache and keep
                            // about seven significant digits. An area of 12.3456789 is stored as
                            // roughly 12.345679.
                            float floatValue = Convert.ToSingle((double)ifcQuantityArea.AreaValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            // Any other boxed type, for example a decimal, is still listed, but as
                            // text naming its runtime type. The prefix plus GetType gives text
                            // such as "Unknown Value Type: System.Decimal".
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityArea.AreaValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc2x3.QuantityResource.IfcQuantityLength)
                {
                    // This branch reads the Ifc2x3 LengthValue and runs the same int, Int64,
                    // float, double ladder as the area branch. An object belongs to only one of
                    // the two length classes, so testing the Ifc2x3 class before the Ifc4 class
                    // decides nothing between them.
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityLength ifcQuantityLength = quantity as Xbim.Ifc2x3.QuantityResource.IfcQuantityLength;

                    if (ifcQuantityLength != null)
                    {
                        // A boxed int length such as 250 is unboxed unchanged and cached as
                        // ValueInt 250 with tag 1.
                        if (ifcQuantityLength.LengthValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityLength.LengthValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityLength.LengthValue.Value;
                            int intValue = 0;
                            try
                            {
                                // As in the area branch, a long outside the Int32 range leaves
                                // intValue at 0 once the overflow is swallowed.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityLength.LengthValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is double)
                        {
                            // A length of 3.5 held as a boxed double lands here and is cached as
                            // 3.5f with tag 2. 3.5 is exactly representable in single precision,
                            // so nothing is lost; values with more than about seven significant
                            // digits are rounded.
                            float floatValue = Convert.ToSingle((double)ifcQuantityLength.LengthValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityLength.LengthValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc4.QuantityResource.IfcQuantityLength)
                {
                    // This is the only Ifc4 schema class tested in this method; the area, volume and
                    // weight branches test Ifc4 interfaces and the others test Ifc2x3 classes.
                    Xbim.Ifc4.QuantityResource.IfcQuantityLength ifcLengthMeasure = quantity as Xbim.Ifc4.QuantityResource.IfcQuantityLength;

                    if (ifcLengthMeasure != null)
                    {
                        // Same exact-type ladder, applied to the Ifc4 class's LengthValue.Value.
                        if (ifcLengthMeasure.LengthValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcLengthMeasure.LengthValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcLengthMeasure.LengthValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcLengthMeasure.LengthValue.Value;
                            int intValue = 0;
                            try
                            {
                                // The Int32 range runs from -2147483648 to 2147483647. Any long
                                // outside it throws here and ends up as 0.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcLengthMeasure.LengthValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcLengthMeasure.LengthValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcLengthMeasure.LengthValue.Value is double)
                        {
                            // Narrowing follows the same rule as the other double branches: the
                            // value is rounded to the nearest single, so precision beyond about
                            // seven digits is dropped.
                            float floatValue = Convert.ToSingle((double)ifcLengthMeasure.LengthValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            // This text names the type of the boxed value, not the type of the
                            // quantity. The loop's final else is the one that names the quantity's
                            // class.
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcLengthMeasure.LengthValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc4.Interfaces.IIfcQuantityVolume)
                {
                    Xbim.Ifc4.Interfaces.IIfcQuantityVolume ifcQuantityVolume = quantity as Xbim.Ifc4.Interfaces.IIfcQuantityVolume;

                    if (ifcQuantityVolume != null)
                    {
                        // Volume uses the same four-way test on VolumeValue.Value. A boxed int 8
                        // is unboxed directly and cached as ValueInt 8 with tag 1.
                        if (ifcQuantityVolume.VolumeValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityVolume.VolumeValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityVolume.VolumeValue.Value;
                            int intValue = 0;
                            try
                            {
                                // An out-of-range volume, for instance 3000000000 held as a long,
                                // throws here and is cached as 0 with tag 1.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityVolume.VolumeValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is double)
                        {
                            // A volume of 0.1 held as a double becomes the nearest float, about
                            // 0.100000001. Comparing a cached float for equality with the source
                            // double can therefore fail.
                            float floatValue = Convert.ToSingle((double)ifcQuantityVolume.VolumeValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            // Only reached when the boxed volume value is none of int, Int64,
                            // float or double; the entry then keeps the name and describes the
                            // value type as text with tag 3.
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityVolume.VolumeValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc4.Interfaces.IIfcQuantityWeight)
                {
                    Xbim.Ifc4.Interfaces.IIfcQuantityWeight ifcQuantityWeight = quantity as Xbim.Ifc4.Interfaces.IIfcQuantityWeight;

                    if (ifcQuantityWeight != null)
                    {
                        // Weight follows the same ladder on WeightValue.Value, and the first exact
                        // type match decides the branch.
                        if (ifcQuantityWeight.WeightValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityWeight.WeightValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is Int64)
                        {
                            // 2147483647 converts unchanged, but 2147483648, one past the Int32
                            // maximum, throws and leaves 0.
                            Int64 longValue = (Int64)ifcQuantityWeight.WeightValue.Value;
                            int intValue = 0;
                            try
                            {
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityWeight.WeightValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is double)
                        {
                            // A weight of 1250.5 held as a double is exactly representable in
                            // single precision and is cached as 1250.5f with tag 2.
                            float floatValue = Convert.ToSingle((double)ifcQuantityWeight.WeightValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityWeight.WeightValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else
                {
                    // Quantities with no branch above, such as count and time quantities, end
                    // here. The record keeps the quantity's name, but its value is replaced by
                    // text built from the runtime class name, with tag 3, so the measured value
                    // itself is not cached. The (02) marker tells this fallback apart from the
                    // (03) text written by the Ifc2x3 method.
                    string propName = "Unknown Property Type (02): ";
                    propName += quantity.GetType().ToString();
                    IfcPropertyInfo theProp = new IfcPropertyInfo();
                    theProp.Name = quantity.Name;
                    theProp.ValueString = propName;
                    theProp.TypeOfValue = 3;
                    propertySetInfo._propertyInfoList.Add(theProp);
                }
            }


            // Null when no quantity was found. Otherwise the one set, holding exactly one record
            // for each quantity in enumeration order, because every branch adds exactly one
            // record.
            return propertySetInfo;
        }
        /// <summary>
        /// Ifc2x3 counterpart of the method above. It reads the product's PhysicalSimpleQuantities
        /// directly instead of walking IsDefinedBy relations, and all four of its branches test
        /// Ifc2x3 quantity classes. Tags, conversions, the fixed set name and the null result for a
        /// product with no quantities are the same as above.
        /// </summary>
        public IfcPropertySetInfo getQuantitiesFromElementForCaching_2x3(Xbim.Ifc2x3.Kernel.IfcProduct theElement)
        {
            // Same fixed name as the Ifc4-interface method, so cached sets from both methods look
            // alike to their consumers.
            string propSetName = "Quantities (IfcElementQuantity)";
            IfcPropertySetInfo propertySetInfo = null;

            // The foreach explicitly casts each item of PhysicalSimpleQuantities to the Ifc4
            // interface IIfcPhysicalSimpleQuantity, checked at run time. The branches below then
            // test the same object against Ifc2x3 classes, while quantity.Name is read through the
            // interface.
            foreach (Xbim.Ifc4.Interfaces.IIfcPhysicalSimpleQuantity quantity in theElement.PhysicalSimpleQuantities)
            {

                // Same lazy creation as in the other method: an empty collection gives a null
                // result.
                if (propertySetInfo == null)
                {
                    propertySetInfo = new IfcPropertySetInfo();
                    propertySetInfo.Name = propSetName;
                }

                // All four branches test Ifc2x3 classes. Ifc2x3 count and time quantities have no
                // branch and fall to the final else.
                if (quantity is Xbim.Ifc2x3.QuantityResource.IfcQuantityArea)
                {
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityArea ifcQuantityArea = quantity as Xbim.Ifc2x3.QuantityResource.IfcQuantityArea;

                    if (ifcQuantityArea != null)
                    {
                        // A boxed double area of 24.75 skips the int, Int64 and float tests and is
                        // cached by the double branch as ValueFloat 24.75 with tag 2.
                        if (ifcQuantityArea.AreaValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityArea.AreaValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityArea.AreaValue.Value;
                            int intValue = 0;
                            try
                            {
                                // Out-of-range longs throw here and leave 0 in intValue. A cached
                                // 0 with tag 1 can therefore mean either a true zero or a value
                                // that did not fit in Int32.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityArea.AreaValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityArea.AreaValue.Value is double)
                        {
                            // Convert.ToSingle on a double rounds to the nearest single. A value
                            // beyond the float range becomes infinity rather than throwing.
                            float floatValue = Convert.ToSingle((double)ifcQuantityArea.AreaValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            // The text comes from the runtime type of the boxed value. The record
                            // keeps the quantity name and uses tag 3, with ValueString as the only
                            // field set.
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityArea.AreaValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc2x3.QuantityResource.IfcQuantityLength)
                {
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityLength ifcQuantityLength = quantity as Xbim.Ifc2x3.QuantityResource.IfcQuantityLength;

                    if (ifcQuantityLength != null)
                    {
                        // Same ladder on LengthValue.Value: the first exact type match wins, and
                        // only one record is added for this quantity.
                        if (ifcQuantityLength.LengthValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityLength.LengthValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityLength.LengthValue.Value;
                            int intValue = 0;
                            try
                            {
                                // A long length outside the Int32 range ends up as 0 with tag 1,
                                // just like the area case.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityLength.LengthValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityLength.LengthValue.Value is double)
                        {
                            // For example, a length of 0.3 held as a double is cached as about
                            // 0.300000012 after narrowing.
                            float floatValue = Convert.ToSingle((double)ifcQuantityLength.LengthValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityLength.LengthValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume)
                {
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume ifcQuantityVolume = quantity as Xbim.Ifc2x3.QuantityResource.IfcQuantityVolume;

                    if (ifcQuantityVolume != null)
                    {
                        // Volume follows the same exact-type ladder on VolumeValue.Value.
                        if (ifcQuantityVolume.VolumeValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityVolume.VolumeValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityVolume.VolumeValue.Value;
                            int intValue = 0;
                            try
                            {
                                // A volume held as a long within the Int32 range, such as 1000,
                                // converts unchanged; a larger one leaves 0.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityVolume.VolumeValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityVolume.VolumeValue.Value is double)
                        {
                            // Every non-integer volume is cached at single precision, so the cache
                            // never holds more than float accuracy for volumes.
                            float floatValue = Convert.ToSingle((double)ifcQuantityVolume.VolumeValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityVolume.VolumeValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else if (quantity is Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight)
                {
                    Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight ifcQuantityWeight = quantity as Xbim.Ifc2x3.QuantityResource.IfcQuantityWeight;

                    if (ifcQuantityWeight != null)
                    {
                        // Weight uses the same four tests on WeightValue.Value, in the same order
                        // as the other branches.
                        if (ifcQuantityWeight.WeightValue.Value is int)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = (int)ifcQuantityWeight.WeightValue.Value;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is Int64)
                        {
                            Int64 longValue = (Int64)ifcQuantityWeight.WeightValue.Value;
                            int intValue = 0;
                            try
                            {
                                // A weight held as a long that overflows Int32 is swallowed here
                                // and cached as 0.
                                intValue = Convert.ToInt32(longValue);
                            }
                            catch (Exception e)
                            {

                            }
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueInt = intValue;
                            theProp.TypeOfValue = 1;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is float)
                        {
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = (float)ifcQuantityWeight.WeightValue.Value;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else if (ifcQuantityWeight.WeightValue.Value is double)
                        {
                            // A weight of 75.25 held as a double is exactly representable and is
                            // stored as 75.25f with tag 2.
                            float floatValue = Convert.ToSingle((double)ifcQuantityWeight.WeightValue.Value);
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueFloat = floatValue;
                            theProp.TypeOfValue = 2;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                        else
                        {
                            string valueType = "Unknown Value Type: ";
                            valueType += ifcQuantityWeight.WeightValue.Value.GetType().ToString();
                            IfcPropertyInfo theProp = new IfcPropertyInfo();
                            theProp.Name = quantity.Name;
                            theProp.ValueString = valueType;
                            theProp.TypeOfValue = 3;
                            propertySetInfo._propertyInfoList.Add(theProp);
                        }
                    }
                }
                else
                {
                    // The (03) marker tells this fallback apart from the (02) text of the
                    // Ifc4-interface method, so a cached entry shows which method produced it. The
                    // quantity name is kept, but its value is replaced by its class name.
                    string propName = "Unknown Property Type (03): ";
                    propName += quantity.GetType().ToString();
                    IfcPropertyInfo theProp = new IfcPropertyInfo();
                    theProp.Name = quantity.Name;
                    theProp.ValueString = propName;
                    theProp.TypeOfValue = 3;
                    propertySetInfo._propertyInfoList.Add(theProp);
                }
            }


            // Null when PhysicalSimpleQuantities was empty. Otherwise one record for each
            // quantity, in the collection's order.
            return propertySetInfo;
        }
        
    }
}
