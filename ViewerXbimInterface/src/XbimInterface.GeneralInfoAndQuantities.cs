/*
 * Copies an IFC element's descriptive data and its quantity values into the scene handler as named
 * properties, each grouped under a property-set name and passed the caller's placeOnGroup flag.
 * The general-info methods take their values either from the live element or from
 * _generalInfoDict, a cache keyed by entity label, depending on _usePropSetCaching. The quantity
 * method follows the element's property relations down to its simple physical quantities. It then
 * picks the int, float or string setter from each value's runtime type.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Xbim.Common;
using Xbim.IO.Esent;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.ModelGeometry.Scene;
using Xbim.Common.Geometry;

using daltaRio;

namespace ViewerXbimInterface {
	public partial class XbimInterface {
		#region IFC2x3-related

		/// <summary>
		/// IFC2x3 variant. Without caching, each value is read from the element and EntityLabel is
		/// always written. With caching, an element that has no dictionary entry gets no properties
		/// at all, not even its label.
		/// </summary>
		public void addGeneralInfoFromElement_2x3( Xbim.Ifc2x3.Kernel.IfcProduct theElement, bool placeOnGroup = false ) {
			string _pset_Name = "IfcElement Information";

			// The cached path only forwards strings prepared earlier, so the two branches must
			// produce the same property names to look identical to the scene.
			if (!_usePropSetCaching) {
				if (theElement.Name.HasValue)
					_sceneHandlerDotNET.setStringProperty( _pset_Name, "Name", theElement.Name.ToString(), placeOnGroup );

				// The element type shown is the CLR class name of the loaded object, not an
				// attribute stored in the IFC file.
				if (null != theElement.GetType() && null != theElement.GetType().Name)
					_sceneHandlerDotNET.setStringProperty( _pset_Name, "Element type", theElement.GetType().Name, placeOnGroup );

				// The containing element is cast to IIfcRoot only to reach its Name, which then
				// becomes the "Location" text.
				if (null != theElement.IsContainedIn)
					_sceneHandlerDotNET.setStringProperty( _pset_Name, "Location", ((IIfcRoot)theElement.IsContainedIn).Name.ToString(), placeOnGroup );

				_sceneHandlerDotNET.setIntProperty( _pset_Name, "EntityLabel", theElement.EntityLabel, placeOnGroup );

				if (theElement.GlobalId != null)
					_sceneHandlerDotNET.setStringProperty( _pset_Name, "GlobalId", theElement.GlobalId.ToString(), placeOnGroup );
			} else {
				IfcGeneralInfo appInfo;

				// A cache miss silently skips the element, so the dictionary must be filled before
				// these calls if the properties are to appear.
				if (_generalInfoDict.TryGetValue( theElement.EntityLabel, out appInfo )) {
					if (appInfo.Name != null)
						_sceneHandlerDotNET.setStringProperty( _pset_Name, "Name", appInfo.Name, placeOnGroup );

					if (appInfo.ElementType != null)
						_sceneHandlerDotNET.setStringProperty( _pset_Name, "Element type", appInfo.ElementType, placeOnGroup );

					if (appInfo.Location != null)
						_sceneHandlerDotNET.setStringProperty( _pset_Name, "Location", appInfo.Location, placeOnGroup );

					// The label comes from the element itself rather than the cache entry, because
					// it is the dictionary key and is always known here.
					_sceneHandlerDotNET.setIntProperty( _pset_Name, "EntityLabel", theElement.EntityLabel, placeOnGroup );

					if (appInfo.GlobalId != null)
						_sceneHandlerDotNET.setStringProperty( _pset_Name, "GlobalId", appInfo.GlobalId, placeOnGroup );
				}
			}
		}

		#endregion

		#region IFC4-related

		/// <summary>
		/// IFC4 variant with the same two paths as the 2x3 method. The cached path can also record
		/// opening and fill relations. isOpeningElement only decides which property name such a
		/// relation is stored under.
		/// </summary>
		public void addGeneralInfoFromElement( IIfcProduct theElement, bool placeOnGroup = false, bool isOpeningElement = false ) {
			string pset_Name = "IfcElement Information";

			if (!_usePropSetCaching) {
				if (theElement.Name.HasValue)
					_sceneHandlerDotNET.setStringProperty( pset_Name, "Name", theElement.Name.ToString(), placeOnGroup );

				if (null != theElement.GetType() && null != theElement.GetType().Name)
					_sceneHandlerDotNET.setStringProperty( pset_Name, "Element type", theElement.GetType().Name, placeOnGroup );

				if (null != theElement.IsContainedIn)
					_sceneHandlerDotNET.setStringProperty( pset_Name, "Location", theElement.IsContainedIn.Name.ToString(), placeOnGroup );

				_sceneHandlerDotNET.setIntProperty( pset_Name, "EntityLabel", theElement.EntityLabel, placeOnGroup );

				if (theElement.GlobalId != null)
					_sceneHandlerDotNET.setStringProperty( pset_Name, "GlobalId", theElement.GlobalId.ToString(), placeOnGroup );
			} else {
				IfcGeneralInfo appInfo;

				// Missing cache entries again mean nothing is written, including the opening data
				// below.
				if (_generalInfoDict.TryGetValue( theElement.EntityLabel, out appInfo )) {
					if (appInfo.Name != null)
						_sceneHandlerDotNET.setStringProperty( pset_Name, "Name", appInfo.Name, placeOnGroup );

					if (appInfo.ElementType != null)
						_sceneHandlerDotNET.setStringProperty( pset_Name, "Element type", appInfo.ElementType, placeOnGroup );

					if (appInfo.Location != null)
						_sceneHandlerDotNET.setStringProperty( pset_Name, "Location", appInfo.Location, placeOnGroup );

					_sceneHandlerDotNET.setIntProperty( pset_Name, "EntityLabel", theElement.EntityLabel, placeOnGroup );

					if (appInfo.GlobalId != null)
						_sceneHandlerDotNET.setStringProperty( pset_Name, "GlobalId", appInfo.GlobalId, placeOnGroup );

					// Opening data exists only on the cached path and is written only when
					// _processOpeningElements is set. It goes into a separate internal property
					// set rather than the visible one.
					if (_processOpeningElements) {
						// A label of 0 or below means no related element. With label 17 and
						// isOpeningElement false, OpeningElementId = 17 is set; with
						// isOpeningElement true, FillElementId = 17 is set instead.
						if (0 < appInfo.RelatedOpeningOrFillElementEntityLabel) {
							if (isOpeningElement) {
								_sceneHandlerDotNET.setIntProperty( "BIMXplorer INTERNAL", "FillElementId", appInfo.RelatedOpeningOrFillElementEntityLabel, placeOnGroup );
							} else {
								_sceneHandlerDotNET.setIntProperty( "BIMXplorer INTERNAL", "OpeningElementId", appInfo.RelatedOpeningOrFillElementEntityLabel, placeOnGroup );
							}
						}
						
						// The array of opening labels is written independently of the single label
						// above, and is skipped when the cache holds no array.
						if (null != appInfo._relatedOpeningElementEntityLabelArray) {
							_sceneHandlerDotNET.setIntArrayProperty( "BIMXplorer INTERNAL", "OpeningElementIds", appInfo._relatedOpeningElementEntityLabelArray, placeOnGroup );
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Adds the element's quantities property set to the 3D representation.
		/// </summary>
		/// <param name="theElement">Element.</param>
		public void addQuantitiesFromElement( IIfcProduct theElement, bool placeOnGroup = false ) {
			// All quantities land in one property set regardless of which quantity set they came
			// from, so equal names from different sets reach the setter one after another in
			// enumeration order.
			string pset_Name = "Quantities (IfcElementQuantity)";
			// Keeps only property relations whose definition is an element quantity set, flattens
			// the quantities of every such set, and drops everything that is not a simple physical
			// quantity, such as complex quantities. The query is lazy and runs when the loop below
			// enumerates it.
			var qtos = theElement.IsDefinedBy.OfType<IIfcRelDefinesByProperties>()
											 .Where( r => r.RelatingPropertyDefinition is IIfcElementQuantity )
											 .Select( rel => rel.RelatingPropertyDefinition as IIfcElementQuantity )
											 .SelectMany( eq => eq.Quantities )
											 .OfType<IIfcPhysicalSimpleQuantity>();

			// Branches are tested in a fixed order (area, length interface, length class, volume,
			// weight), and a quantity is handled only by the first branch that matches.
			foreach (var singleValueQto in qtos) 
			{
				if ((singleValueQto as IIfcQuantityArea) is IIfcQuantityArea ifcAreaQuantity) 
				{
					var attr = ifcAreaQuantity.AreaValue;
					// A quantity whose value is unset is skipped and produces no property.
					if (attr != null) 
					{
						// The setter is chosen from the boxed runtime type of the value: int and
						// long go to the int setter, float and double to the float setter, and
						// anything else becomes a descriptive string.
						if (ifcAreaQuantity.AreaValue.Value is int) {
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, (int)ifcAreaQuantity.AreaValue.Value, placeOnGroup );
						} else if (ifcAreaQuantity.AreaValue.Value is long) {
							// A long is narrowed to int. A value outside the int range, for
							// example 3,000,000,000, makes Convert.ToInt32 throw
							// OverflowException; the exception is swallowed and 0 is written.
							long val = (long)ifcAreaQuantity.AreaValue.Value;
							int intVal = 0;
							try {
								intVal = Convert.ToInt32( val );
							} catch (Exception ) {
							}
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, intVal, placeOnGroup );

						} else if (ifcAreaQuantity.AreaValue.Value is float) {
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, (float)ifcAreaQuantity.AreaValue.Value, placeOnGroup );
						} else if (ifcAreaQuantity.AreaValue.Value is double) {
							double val = (double)ifcAreaQuantity.AreaValue.Value;
							// Doubles are narrowed to float, which keeps about seven significant
							// digits, so 12.3456789012 is stored as roughly 12.34568.
							float floatVal = Convert.ToSingle( val );
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, floatVal, placeOnGroup );
						} else {
							// Instead of dropping an unsupported value, the property records its
							// type name so the quantity still shows up under its name.
							string s = "Unknown Value Type: ";
							s += ifcAreaQuantity.AreaValue.Value.GetType().ToString();
							_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
						}
					}
				} 
				else if ((singleValueQto as IIfcQuantityLength) is IIfcQuantityLength ifcIfcQuantityLength) 
				{
					// Length values follow the same int/long/float/double dispatch and overflow
					// handling as areas.
					var attr = ifcIfcQuantityLength.LengthValue;
					if (attr != null) 
					{
						if (ifcIfcQuantityLength.LengthValue.Value is int) {
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, (int)ifcIfcQuantityLength.LengthValue.Value, placeOnGroup );
						} else if (ifcIfcQuantityLength.LengthValue.Value is long) {
							long val = (long)ifcIfcQuantityLength.LengthValue.Value;
							int intVal = 0;
							try {
								intVal = Convert.ToInt32( val );
							} catch (Exception ) {
							}
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, intVal, placeOnGroup );
						} else if (ifcIfcQuantityLength.LengthValue.Value is float) {
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, (float)ifcIfcQuantityLength.LengthValue.Value, placeOnGroup );
						} else if (ifcIfcQuantityLength.LengthValue.Value is double) {
							double val = (double)ifcIfcQuantityLength.LengthValue.Value;
							float floatVal = Convert.ToSingle( val );
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, floatVal, placeOnGroup );
						} else {
							string s = "Unknown Value Type: ";
							s += ifcIfcQuantityLength.LengthValue.Value.GetType().ToString();
							_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
						}
					}
				} 
				else if ((singleValueQto as Xbim.Ifc4.QuantityResource.IfcQuantityLength) is Xbim.Ifc4.QuantityResource.IfcQuantityLength ifcQuantityLength) 
				{
					// Matches the concrete IFC4 length class rather than the interface and applies
					// the same conversion rules.
					var attr = ifcQuantityLength.LengthValue;
					if (attr != null) 
					{
						if (ifcQuantityLength.LengthValue.Value is int) {
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, (int)ifcQuantityLength.LengthValue.Value, placeOnGroup );
						} else if (ifcQuantityLength.LengthValue.Value is long) {
							long val = (long)ifcQuantityLength.LengthValue.Value;
							int intVal = 0;
							try {
								intVal = Convert.ToInt32( val );
							} catch (Exception ) {
							}
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, intVal, placeOnGroup );
						} else if (ifcQuantityLength.LengthValue.Value is float) {
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, (float)ifcQuantityLength.LengthValue.Value, placeOnGroup );
						} else if (ifcQuantityLength.LengthValue.Value is double) {
							double val = (double)ifcQuantityLength.LengthValue.Value;
							float floatVal = Convert.ToSingle( val );
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, floatVal, placeOnGroup );
						} else {
							string s = "Unknown Value Type: ";
							s += ifcQuantityLength.LengthValue.Value.GetType().ToString();
							_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
						}
					}
				} 
				else if ((singleValueQto as IIfcQuantityVolume) is IIfcQuantityVolume ifcQuantityVolume) 
				{
					// Volume values use the same conversion rules, including 0 for a long that
					// does not fit in an int.
					var attr = ifcQuantityVolume.VolumeValue;
					if (attr != null) 
					{
						if (ifcQuantityVolume.VolumeValue.Value is int) {
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, (int)ifcQuantityVolume.VolumeValue.Value, placeOnGroup );
						} else if (ifcQuantityVolume.VolumeValue.Value is long) {
							long val = (long)ifcQuantityVolume.VolumeValue.Value;
							int intVal = 0;
							try {
								intVal = Convert.ToInt32( val );
							} catch (Exception) {
							}
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, intVal, placeOnGroup );
						} else if (ifcQuantityVolume.VolumeValue.Value is float) {
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, (float)ifcQuantityVolume.VolumeValue.Value, placeOnGroup );
						} else if (ifcQuantityVolume.VolumeValue.Value is double) {
							double val = (double)ifcQuantityVolume.VolumeValue.Value;
							float floatVal = Convert.ToSingle( val );
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, floatVal, placeOnGroup );
						} else {
							string s = "Unknown Value Type: ";
							s += ifcQuantityVolume.VolumeValue.Value.GetType().ToString();
							_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
						}
					}
				} 
				else if ((singleValueQto as IIfcQuantityWeight) is IIfcQuantityWeight ifcQuantityWeight) 
				{
					// Weight values use the same conversion rules as the other quantity kinds.
					var attr = ifcQuantityWeight.WeightValue;
					if (attr != null) 
					{
						if (ifcQuantityWeight.WeightValue.Value is int) {
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, (int)ifcQuantityWeight.WeightValue.Value, placeOnGroup );

						} else if (ifcQuantityWeight.WeightValue.Value is long) {
							long val = (long)ifcQuantityWeight.WeightValue.Value;
							int intVal = 0;
							try {
								intVal = Convert.ToInt32( val );
							} catch (Exception ) {
							}
							_sceneHandlerDotNET.setIntProperty( pset_Name, singleValueQto.Name, intVal, placeOnGroup );
						} else if (ifcQuantityWeight.WeightValue.Value is float) {
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, (float)ifcQuantityWeight.WeightValue.Value, placeOnGroup );
						} else if (ifcQuantityWeight.WeightValue.Value is double) {
							double val = (double)ifcQuantityWeight.WeightValue.Value;
							float floatVal = Convert.ToSingle( val );
							_sceneHandlerDotNET.setFloatProperty( pset_Name, singleValueQto.Name, floatVal, placeOnGroup );
						} else {
							string s = "Unknown Value Type: ";
							s += ifcQuantityWeight.WeightValue.Value.GetType().ToString();
							_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
						}
					}
				} 
				else 
				{
					// Simple quantities of any other kind, such as counts or times, are not
					// converted. Their property records the CLR type name with the "(01)" marker
					// instead of a value.
					string s = "Unknown Property Type (01): ";
					s += singleValueQto.GetType().ToString();
					_sceneHandlerDotNET.setStringProperty( pset_Name, singleValueQto.Name, s, placeOnGroup );
				}
			}
		}
	}
}
