/*
 * Reads an opened IFC model and builds lookup tables keyed by entity label, which the viewer can
 * query later without walking the model again. The work runs as a fixed series of passes over
 * model instances. Products come first. Relationship passes then enrich those records with opening
 * and fill links, spatial location and aggregation groups. When property sets are requested,
 * single-value properties are cached before the property sets that gather them, and property sets
 * before the type objects and definition relations that point at them. Every pass reads or writes
 * the shared dictionaries held in fields of this partial class, so moving a pass ahead of the one
 * that fills its lookup table silently drops data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using daltaRio;

using Microsoft.Extensions.Logging;

using Serilog;
using Serilog.Enrichers;
using Serilog.Extensions.Logging;

using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc2x3.QuantityResource;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgServiceElements;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.ModelGeometry.Scene;

using System.Collections.Concurrent;

namespace ViewerXbimInterface
{
  public partial class XbimInterface
  {
    /// <summary>
    /// Fills _generalInfoDict and, when aggregation handling is on, _aggregatesInfoDict and
    /// _aggregatedObjectsToSkipWhileIterating. When extractPropertySets is true it also fills the
    /// property, property set, system, quantity, type object and material dictionaries, and
    /// attaches the relevant ones to each product record. numberOfIfcElement receives the number of
    /// IIfcProduct instances. Each dictionary is built with Add, which throws on a duplicate key,
    /// so each pass relies on every entity label appearing once in the instances it enumerates.
    /// </summary>
    public void CacheAllPropertiesFromFile
    (
      IfcStore theModel,
      bool extractPropertySets, 
      bool importIfcSpace,
      ref int numberOfIfcElement
    )
    {
      // Without a scene handler there is nowhere to log progress, so nothing is cached and the
      // dictionaries keep whatever an earlier call left in them.
      if (_sceneHandlerDotNET == null)
      {
        return;
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile");

      // A null model also leaves every dictionary untouched. The ref count is not written in this
      // case, so the caller's value survives.
      if (theModel == null)
      {
        return;
      }

      // The product table is replaced on every call. Records are keyed by entity label, which is
      // the key every later pass uses to find a product again.
      _generalInfoDict = new Dictionary<int, IfcGeneralInfo>();
      int numIfcProduct = 0;
      foreach (IIfcProduct ifcProduct in theModel.Instances.OfType<IIfcProduct>())
      {
        int productID = ifcProduct.EntityLabel;
        ++numIfcProduct;

        // The flag is handed to each record when it is built; the record is created even when the
        // product has no name or GlobalId.
        IfcGeneralInfo ifcGeneralInfo = new IfcGeneralInfo(extractPropertySets);
                
        if ( ifcProduct.Name != null )
        {
          ifcGeneralInfo.Name = ifcProduct.Name.ToString();
        }

        // ElementType holds the runtime class name of the entity object, not a type string taken
        // from the file. A wall read through xbim therefore yields that entity's class name, such
        // as IfcWall or IfcWallStandardCase.
        if (ifcProduct.GetType() != null && ifcProduct.GetType().Name != null)
        {
          ifcGeneralInfo.ElementType = ifcProduct.GetType().Name;
        }

        int entityLabel = ifcProduct.EntityLabel;
        ifcGeneralInfo.EntityLabel = entityLabel;
        IfcGloballyUniqueId globalID = ifcProduct.GlobalId;
        if (globalID != null)
        {
          ifcGeneralInfo.GlobalId = globalID.ToString();
        }

        // From here on a product missing from this table is ignored by every relationship pass,
        // because each of them goes through TryGetValue on this dictionary.
        _generalInfoDict.Add(entityLabel, ifcGeneralInfo);
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile - 01");

      // The count is written before the relationship passes. The caller receives it even when
      // property extraction is later skipped.
      numberOfIfcElement = numIfcProduct;

      // Opening and fill links are only gathered when _processOpeningElements is set; otherwise
      // RelatedOpeningOrFillElementEntityLabel keeps whatever IfcGeneralInfo starts with.
      if (_processOpeningElements)
      {
        int numValidRelFillsElement = 0;
        int numTotalRelFillsElement = 0;
        foreach (IIfcRelFillsElement currRelFillsElm in theModel.Instances.OfType<IIfcRelFillsElement>())
        {
          numTotalRelFillsElement += 1;
          IIfcOpeningElement openingElement = currRelFillsElm.RelatingOpeningElement;
          IIfcElement fillElement = currRelFillsElm.RelatedBuildingElement;
          // A relation with either end missing is skipped entirely, so neither side gets a partner
          // label.
          if (openingElement != null && fillElement != null)
          {
            int openingEntityLabel = openingElement.EntityLabel;
            int fillEntityLabel = fillElement.EntityLabel;

            IfcGeneralInfo fillGeneralInfo;
            // The link is written both ways: the door or window records its opening, and the
            // opening records its filler. If an element takes part in several fill relations, the
            // last one enumerated wins. Only the fill side counts toward numValidRelFillsElement.
            if (_generalInfoDict.TryGetValue(fillEntityLabel, out fillGeneralInfo))
            {
              fillGeneralInfo.RelatedOpeningOrFillElementEntityLabel = openingEntityLabel;
              numValidRelFillsElement += 1;
            }

            IfcGeneralInfo openingGeneralInfo;
            if (_generalInfoDict.TryGetValue(openingEntityLabel, out openingGeneralInfo))
            {
              openingGeneralInfo.RelatedOpeningOrFillElementEntityLabel = fillEntityLabel;
            }
          }
        }
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile - 02");

      // Void relations attach openings to the element they cut. Unlike fill links, one host can
      // collect many openings.
      if (_processOpeningElements)
      {
        int numValidRelVoidsElement = 0;
        int numTotalRelVoidsElement = 0;
        foreach (IIfcRelVoidsElement currRelVoidsElm in theModel.Instances.OfType<IIfcRelVoidsElement>())
        {
          ++numTotalRelVoidsElement;
          IIfcOpeningElement openingElement = null;
          if (currRelVoidsElm.RelatedOpeningElement != null)
          {
            // The related feature may be some other kind of feature element; the cast leaves
            // openingElement null for those, and the relation is then skipped.
            openingElement = currRelVoidsElm.RelatedOpeningElement as IIfcOpeningElement;
          }
          IIfcElement voidedElement = currRelVoidsElm.RelatingBuildingElement;
          if (openingElement != null && voidedElement != null)
          {
            // Only walls, standard-case walls and building element parts keep a list of their
            // openings. Slabs, beams and other hosts are skipped here even when they have
            // openings.
            if (voidedElement is IIfcWall || voidedElement is IIfcWallStandardCase || 
                voidedElement is IIfcBuildingElementPart )
            {
              int openingEntityLabel = openingElement.EntityLabel;
              int voidedEntityLabel = voidedElement.EntityLabel;

              IfcGeneralInfo voidedGeneralInfo;
              if (_generalInfoDict.TryGetValue(voidedEntityLabel, out voidedGeneralInfo))
              {
                // The array is created lazily on the first opening. A host with no qualifying
                // openings keeps a null array, and readers must allow for that.
                if (voidedGeneralInfo._relatedOpeningElementEntityLabelArray == null)
                {
                  voidedGeneralInfo._relatedOpeningElementEntityLabelArray = new IntArrayDotNET();
                }
                // Example: a wall cut by two windows and a door gets three PushBack calls, one per
                // IfcRelVoidsElement, in model enumeration order.
                voidedGeneralInfo._relatedOpeningElementEntityLabelArray.PushBack(openingEntityLabel);
                numValidRelVoidsElement += 1;
              }
            }
          }
        }
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile - 03");

      int numValidRels = 0;
      int numTotalRels = 0;
      // Direct spatial containment sets Location to the name of the storey, space or other spatial
      // element holding the product. If a product sits in several containment relations, the last
      // one enumerated wins.
      foreach (IIfcRelContainedInSpatialStructure relCont in theModel.Instances.OfType<IIfcRelContainedInSpatialStructure>())
      {
        numTotalRels++;
        IIfcSpatialElement ifcSpatialElement = relCont.RelatingStructure;
        if (ifcSpatialElement != null)
        {
          string spatialElementName = ifcSpatialElement.Name.ToString();
          IEnumerable<IIfcProduct> relatedElementsList = relCont.RelatedElements;
          if (relatedElementsList != null)
          {
            foreach (IIfcProduct ifcProduct in relatedElementsList)
            {
              IfcGeneralInfo ifcAnimInfo;
              if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out ifcAnimInfo))
              {
                ifcAnimInfo.Location = spatialElementName;
              }
              // This counter rises for every related product, whether or not it was found in the
              // product table.
              numValidRels++;
            }
          }
        }
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile - 04");

      int numValidAggregates = 0;
      int numTotalAggregates = 0;
      // The aggregation tables are only recreated when _handleAggregation is set. Without it they
      // are never written in this method, because aggregatingProduct below stays null.
      if (_handleAggregation)
      {
        _aggregatesInfoDict = new Dictionary<int, IfcAggregatesInfo>();
        _aggregatedObjectsToSkipWhileIterating = new Dictionary<int, bool>();
      }

      int numExtraAggregatesAdded = 0;
      foreach (IIfcRelAggregates relAggregates in theModel.Instances.OfType<IIfcRelAggregates>())
      {
        numTotalAggregates += 1;
        string locationStr = null;
        IIfcProduct aggregatingProduct = null;
        // Aggregation serves two purposes here. It passes a location down to parts that have none,
        // and it groups the parts of certain assemblies so they can be treated as one object.
        IIfcObjectDefinition aggregatingObject = relAggregates.RelatingObject;
        if (aggregatingObject != null)
        {
          // When the parent is a spatial element, its own name becomes the location. For example,
          // a storey decomposed into spaces gives each space that storey's name, unless
          // containment already set one.
          if (aggregatingObject is IIfcSpatialElement)
          {
            if ( aggregatingObject.Name != null )
            {
              locationStr = aggregatingObject.Name.ToString();
            }
          }
          else
          {
            // Parents that are neither spatial elements nor products contribute nothing. The whole
            // relation is skipped, parts included.
            if ( !(aggregatingObject is IIfcProduct ) )
            {
              continue;
            }

            if (_handleAggregation)
            {
              // Only roofs, curtain walls, stairs, walls, railings, element assemblies and slabs
              // become aggregate groups. Other product parents only pass on their location.
              if (aggregatingObject is IIfcRoof || aggregatingObject is IIfcCurtainWall || 
                  aggregatingObject is IIfcStair || aggregatingObject is IIfcWall || 
                  aggregatingObject is IIfcRailing || aggregatingObject is IIfcElementAssembly || 
                  aggregatingObject is IIfcSlab )
              {
                aggregatingProduct = aggregatingObject as IIfcProduct;
              }
            }

            IfcGeneralInfo ifcAnimInfo;
            // A product parent passes on the location it holds at this moment. A parent whose own
            // location is set by an aggregation relation enumerated later passes nothing to its
            // parts here.
            if (_generalInfoDict.TryGetValue(aggregatingObject.EntityLabel, out ifcAnimInfo))
            {
              if (ifcAnimInfo.Location != null)
              {
                locationStr = ifcAnimInfo.Location;
              }
            }
            
          }

          // A relation is only worth visiting when it supplies either a location or a group to
          // fill.
          if (locationStr != null || aggregatingProduct != null)
          {
            IEnumerable<IIfcObjectDefinition> relatedObjectsList = relAggregates.RelatedObjects;
            if (relatedObjectsList != null)
            {
              IfcAggregatesInfo ifcAggrInfo = null;
              if (aggregatingProduct != null)
              {
                ifcAggrInfo = new IfcAggregatesInfo();
                ifcAggrInfo.EntityLabel = aggregatingProduct.EntityLabel;
              }

              foreach (IIfcObjectDefinition ifcObjDef in relatedObjectsList)
              {
                if (ifcObjDef is IIfcProduct)
                {
                  if (ifcAggrInfo != null)
                  {
                    IIfcProduct relatedProduct = ifcObjDef as IIfcProduct;
                    if (relatedProduct != null)
                    {
                      ifcAggrInfo._relatedObjectsList.Add(relatedProduct);
                      // Each part of a grouped assembly is flagged by label in
                      // _aggregatedObjectsToSkipWhileIterating. This lets later iteration handle
                      // the part through its parent's group rather than on its own.
                      _aggregatedObjectsToSkipWhileIterating.Add(relatedProduct.EntityLabel, true);
                    }
                  }

                  IfcGeneralInfo ifcAnimInfo;
                  if (_generalInfoDict.TryGetValue(ifcObjDef.EntityLabel, out ifcAnimInfo))
                  {
                    // Location is only filled when still empty, so direct spatial containment from
                    // the previous pass takes precedence over anything inherited through
                    // aggregation. numValidAggregates counts these fills only.
                    if (ifcAnimInfo.Location == null)
                    {
                      ifcAnimInfo.Location = locationStr;
                      numValidAggregates++;
                    }
                  }
                }
              }

              // A group with no product parts is discarded instead of stored empty.
              if (ifcAggrInfo != null && ifcAggrInfo._relatedObjectsList.Count > 0)
              {
                try
                {
                  // If a parent label already has a group, the Add throws and the catch appends
                  // the new parts to the existing entry. Example: two relations under the same
                  // stair carrying 2 and 3 parts leave one entry with 5 parts, and
                  // numExtraAggregatesAdded becomes 3.
                  _aggregatesInfoDict.Add(ifcAggrInfo.EntityLabel, ifcAggrInfo);
                }
                catch (ArgumentException)
                {
                  // Element already added in dictionary
                  foreach (IIfcProduct relatedObject in ifcAggrInfo._relatedObjectsList )
                  {
                    numExtraAggregatesAdded += 1;
                    _aggregatesInfoDict[ifcAggrInfo.EntityLabel]._relatedObjectsList.Add(relatedObject);
                  }                  
                }
              }
            }
          }
        }
      }

      if (numExtraAggregatesAdded > 0)
      {
        _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile: numExtraAggregatesAdded  = " + numExtraAggregatesAdded.ToString());
      }

      _sceneHandlerDotNET.printConsoleStr("XbimInterface::CacheAllPropertiesFromFile - 05");

      // Without property extraction the method stops here. The property-related dictionaries are
      // neither cleared nor rebuilt, so they keep whatever an earlier call stored.
      if (!extractPropertySets)
      {
        return;
      }

      // Extract all properties data and store the values in the _propInfoDict. Then assign them to ifcPropSetInfo object

      _propInfoDict = new Dictionary<int, IfcPropertyInfo>();
      int totalProp = 0;
      int numProp = 0;
      // Only single-value properties with a non-null value get a record. Enumerated, bounded,
      // list, table and reference properties are absent from _propInfoDict, so the property-set
      // pass below drops them.
      foreach (IIfcProperty ifcProp in theModel.Instances.OfType<IIfcProperty>())
      {
        var idxx = ifcProp.EntityLabel;
        totalProp++;

        if (ifcProp != null)
        {
          if (ifcProp is IIfcPropertySingleValue)
          {
            IIfcPropertySingleValue ifcSingProp = ifcProp as IIfcPropertySingleValue;

            if (ifcSingProp != null)
            {
              IIfcValue ifcValue = ifcSingProp.NominalValue;
              if ( ifcValue != null && ifcValue.Value != null )
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();

                int entityLabel = ifcProp.EntityLabel;

                // The boxed CLR type of the value picks the slot and the TypeOfValue code used
                // throughout: 0 for bool, 1 for int, 2 for float, 3 for string. For example, a
                // label value "Concrete" is stored as ValueString with code 3, and a real value
                // 2.5 arrives as a double and is stored as ValueFloat 2.5 with code 2.
                if (ifcValue.Value is int)
                {
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueInt = (int)ifcValue.Value;
                  ifcPropInfo.TypeOfValue = 1;
                }
                else if (ifcValue.Value is long)
                {
                  long ifcLongValue = (long)ifcValue.Value;
                  int numericValue = 0;
                  // Convert.ToInt32 throws OverflowException when the long is outside the Int32
                  // range. The empty catch then leaves numericValue at 0, so 42 is stored as 42,
                  // but 5000000000 is stored as 0 with code 1.
                  try  { numericValue = Convert.ToInt32(ifcLongValue); }
                  catch (Exception) { }
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueInt = numericValue;
                  ifcPropInfo.TypeOfValue = 1;                  
                }
                else if (ifcValue.Value is float)
                {
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueFloat = (float)ifcValue.Value;
                  ifcPropInfo.TypeOfValue = 2;
                }
                else if (ifcValue.Value is bool)
                {
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueBool = (bool)ifcValue.Value;
                  ifcPropInfo.TypeOfValue = 0;
                }
                else if (ifcValue.Value is string)
                {
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueString = (string)ifcValue.Value;
                  ifcPropInfo.TypeOfValue = 3;
                }
                else if (ifcValue.Value is double)
                {
                  // Doubles are narrowed to float, so values keep only about seven significant
                  // digits. For example, 123456.789 comes back as roughly 123456.8.
                  float convertedFloat = Convert.ToSingle((double)ifcValue.Value);
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueFloat = convertedFloat;
                  ifcPropInfo.TypeOfValue = 2;
                }
                else
                {
                  // Any other value type is kept as readable text naming the CLR type, with string
                  // code 3, so the property still appears instead of vanishing.
                  string tempStr = "Unknown Value Type: ";
                  tempStr += ifcValue.Value.GetType().ToString();
                  ifcPropInfo.Name = ifcProp.Name;
                  ifcPropInfo.EntityLabel = entityLabel;
                  ifcPropInfo.ValueString = tempStr;
                  ifcPropInfo.TypeOfValue = 3;
                }

                _propInfoDict.Add(entityLabel, ifcPropInfo);
                ++numProp;
              }
            }
          }
        }
      }

      // Every property set gets a record, even one whose properties were all skipped above. Its
      // list holds the same IfcPropertyInfo objects that _propInfoDict holds, not copies.
      _propSetInfoDict = new Dictionary<int, IfcPropertySetInfo>();
      int numPropsets = 0;
      int numPropsAdded = 0;
      foreach (IIfcPropertySet ifcPropSet in theModel.Instances.OfType<IIfcPropertySet>())
      {
        int entityLabel = ifcPropSet.EntityLabel;
        numPropsets++;

        IfcPropertySetInfo ifcPropSetInfo = new IfcPropertySetInfo();
        ifcPropSetInfo.Name = ifcPropSet.Name;
        ifcPropSetInfo.EntityLabel = entityLabel;
        IEnumerable<IIfcProperty> ifcPropList = ifcPropSet.HasProperties;
        if (ifcPropList != null)
        {
          foreach (IIfcProperty ifcProperty in ifcPropList)
          {
            IfcPropertyInfo ifcPropInfo;
            if (_propInfoDict.TryGetValue(ifcProperty.EntityLabel, out ifcPropInfo))
            {
              ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              ++numPropsAdded;
            }
          }
        }

        _propSetInfoDict.Add(entityLabel, ifcPropSetInfo);
      }

      // Each system becomes a synthetic property set named "System Info" with exactly two string
      // entries, one for its name and one for its description.
      _systemInfoDict = new Dictionary<int, IfcPropertySetInfo>();
      int numSystem = 0;
      foreach (IIfcSystem ifcSystem in theModel.Instances.OfType<IIfcSystem>())
      {
        var entityLabel = ifcSystem.EntityLabel;
        numSystem++;
        
        int systemEntityLabel = ifcSystem.EntityLabel;
        IfcPropertySetInfo ifcSysInfo = new IfcPropertySetInfo();
        ifcSysInfo.EntityLabel = systemEntityLabel;
        ifcSysInfo.Name = "System Info";

        IfcPropertyInfo systemNameInfo = new IfcPropertyInfo();
        IfcPropertyInfo systemDescrInfo = new IfcPropertyInfo();

        systemNameInfo.Name = "System Name";
        // A null name or description leaves the string value unset, but the entry is still added
        // with code 3, so both rows always exist.
        if (ifcSystem.Name != null)
        {
          systemNameInfo.ValueString = ifcSystem.Name;
        }
        systemNameInfo.TypeOfValue = 3;
        systemDescrInfo.Name = "System Description";
        if (ifcSystem.Description != null)
        {
          systemDescrInfo.ValueString = ifcSystem.Description;
        }
        systemDescrInfo.TypeOfValue = 3;

        ifcSysInfo._propertyInfoList.Add(systemNameInfo);
        ifcSysInfo._propertyInfoList.Add(systemDescrInfo);

        _systemInfoDict.Add(systemEntityLabel, ifcSysInfo);
      }

      // Group assignments attach a system's info to each product assigned to it. Groups that are
      // not systems are not in _systemInfoDict and are skipped. One IfcPropertySetInfo object is
      // shared by all member products.
      foreach (IIfcRelAssignsToGroup ifcRelAssignsToGroup in theModel.Instances.OfType<IIfcRelAssignsToGroup>())
      {
        IEnumerable<IIfcProduct> relatedObjectsList = ifcRelAssignsToGroup.RelatedObjects.OfType<IIfcProduct>();
        if (relatedObjectsList != null && ifcRelAssignsToGroup.RelatingGroup != null)
        {
          int systemEntityLabel = ifcRelAssignsToGroup.RelatingGroup.EntityLabel;
          IfcPropertySetInfo ifcSysInfo;
          if (_systemInfoDict.TryGetValue(systemEntityLabel, out ifcSysInfo))
          {
            foreach (IIfcProduct ifcProduct in relatedObjectsList)
            {
              IfcGeneralInfo ifcGenInfo;
              if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out ifcGenInfo))
              {
                ifcGenInfo._propertySetInfoList.Add(ifcSysInfo);
              }
            }
          }
        }
      }

      _quantitiesPropSetInfoDict = new Dictionary<int, IfcPropertySetInfo>();
      int numQuantPropSets = 0;
      int numQuantPropSetsAdded = 0;
      int numQuantPropsAdded = 0;
      // Each element quantity becomes one property set under a fixed name, keyed by the quantity's
      // entity label. Only simple physical quantities are read; complex quantities are not
      // enumerated.
      foreach (IIfcElementQuantity ifcElemQuant in theModel.Instances.OfType<IIfcElementQuantity>())
      {
        int entityLabel = ifcElemQuant.EntityLabel;

        numQuantPropSets++;
        
        // Create one pset for the quantities, with name "Quantities (IfcElementQuantity)".
        string quantPropSetName = "Quantities (IfcElementQuantity)";
        IfcPropertySetInfo ifcPropSetInfo = null;
        foreach (IIfcPhysicalSimpleQuantity quantSimple in ifcElemQuant.Quantities.OfType<IIfcPhysicalSimpleQuantity>())
        {
          // The set is created lazily on the first simple quantity. An element quantity with none
          // is never stored, so relations pointing at it attach nothing.
          if (ifcPropSetInfo == null)
          {
            ifcPropSetInfo = new IfcPropertySetInfo();
            ifcPropSetInfo.Name = quantPropSetName;
          }

          // These four branches test the concrete quantity classes imported from the Ifc2x3
          // namespace. The value dispatch and TypeOfValue codes match the single-value property
          // pass, including the long overflow to 0 and the double to float narrowing. Quantity
          // entries carry no EntityLabel.
          if (quantSimple is IfcQuantityArea)
          {            
            IfcQuantityArea quantArea = quantSimple as IfcQuantityArea;            
            if (quantArea != null)
            {
              if ( quantArea.AreaValue.Value is int )
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = (int)quantArea.AreaValue.Value;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if ( quantArea.AreaValue.Value is long )
              {
                long ifcLongValue = (long)quantArea.AreaValue.Value;
                int numericValue = 0;
                try { numericValue = Convert.ToInt32(ifcLongValue); }
                catch (Exception) { }
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = numericValue;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if ( quantArea.AreaValue.Value is float )
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = (float)quantArea.AreaValue.Value;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantArea.AreaValue.Value is double)
              {
                float convertedFloat = Convert.ToSingle((double)quantArea.AreaValue.Value);
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = convertedFloat;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else
              {
                string tempStr = "Unknown Value Type: ";
                tempStr += quantArea.AreaValue.Value.GetType().ToString();
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueString = tempStr;
                ifcPropInfo.TypeOfValue = 3;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
            }
          }
          else if (quantSimple is IfcQuantityLength)
          {
            IfcQuantityLength quantLength = quantSimple as IfcQuantityLength;
            if (quantLength != null)
            {
              if (quantLength.LengthValue.Value is int)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = (int)quantLength.LengthValue.Value;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantLength.LengthValue.Value is long)
              {
                long ifcLongValue = (long)quantLength.LengthValue.Value;
                int numericValue = 0;
                try  { numericValue = Convert.ToInt32(ifcLongValue); }
                catch (Exception) { }
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = numericValue;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantLength.LengthValue.Value is float)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = (float)quantLength.LengthValue.Value;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantLength.LengthValue.Value is double)
              {
                float convertedFloat = Convert.ToSingle((double)quantLength.LengthValue.Value);
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = convertedFloat;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else
              {
                string tempStr = "Unknown Value Type: ";
                tempStr += quantLength.LengthValue.Value.GetType().ToString();
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueString = tempStr;
                ifcPropInfo.TypeOfValue = 3;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
            }
          }
          else if (quantSimple is IfcQuantityVolume)
          {
            IfcQuantityVolume quantVolume = quantSimple as IfcQuantityVolume;
            if (quantVolume != null)
            {
              if (quantVolume.VolumeValue.Value is int)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = (int)quantVolume.VolumeValue.Value;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantVolume.VolumeValue.Value is long)
              {
                long ifcLongValue = (long)quantVolume.VolumeValue.Value;
                int numericValue = 0;
                try { numericValue = Convert.ToInt32(ifcLongValue); }
                catch (Exception) { }
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = numericValue;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantVolume.VolumeValue.Value is float)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = (float)quantVolume.VolumeValue.Value;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantVolume.VolumeValue.Value is double)
              {
                float convertedFloat = Convert.ToSingle((double)quantVolume.VolumeValue.Value);
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = convertedFloat;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else
              {
                string tempStr = "Unknown Value Type: ";
                tempStr += quantVolume.VolumeValue.Value.GetType().ToString();
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueString = tempStr;
                ifcPropInfo.TypeOfValue = 3;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
            }
          }
          else if (quantSimple is IfcQuantityWeight)
          {
            IfcQuantityWeight quantWeight = quantSimple as IfcQuantityWeight;
            if (quantWeight != null)
            {
              if (quantWeight.WeightValue.Value is int)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = (int)quantWeight.WeightValue.Value;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantWeight.WeightValue.Value is long)
              {
                long ifcLongValue = (long)quantWeight.WeightValue.Value;
                int numericValue = 0;
                try { numericValue = Convert.ToInt32(ifcLongValue); }
                catch (Exception) { }
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueInt = numericValue;
                ifcPropInfo.TypeOfValue = 1;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantWeight.WeightValue.Value is float)
              {
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = (float)quantWeight.WeightValue.Value;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else if (quantWeight.WeightValue.Value is double)
              {
                float convertedFloat = Convert.ToSingle((double)quantWeight.WeightValue.Value);
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueFloat = convertedFloat;
                ifcPropInfo.TypeOfValue = 2;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
              else
              {
                string tempStr = "Unknown Value Type: ";
                tempStr += quantWeight.WeightValue.Value.GetType().ToString();
                IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
                ifcPropInfo.Name = quantSimple.Name;
                ifcPropInfo.ValueString = tempStr;
                ifcPropInfo.TypeOfValue = 3;
                ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
              }
            }
          }
          else if (quantSimple is IIfcQuantityLength)
          {
            IIfcQuantityLength quantLength = quantSimple as IIfcQuantityLength;
            if (quantLength != null)
            {
              ExtractQuantityValueAndAddToPropsetInfo(ifcPropSetInfo, quantSimple.Name,
                                                      quantLength.LengthValue.Value);
            }
          }
          else if (quantSimple is IIfcQuantityArea )
          {
            IIfcQuantityArea quantArea = quantSimple as IIfcQuantityArea;
            if (quantArea != null)
            {
              ExtractQuantityValueAndAddToPropsetInfo(ifcPropSetInfo, quantSimple.Name,
                                                      quantArea.AreaValue.Value);
            }
          }
          else if (quantSimple is IIfcQuantityVolume )
          {
            IIfcQuantityVolume quantVol = quantSimple as IIfcQuantityVolume;
            if (quantVol != null)
            {
              ExtractQuantityValueAndAddToPropsetInfo(ifcPropSetInfo, quantSimple.Name,
                                                      quantVol.VolumeValue.Value);
            }
          }
          else if (quantSimple is IIfcQuantityWeight )
          {
            IIfcQuantityWeight quantWeight = quantSimple as IIfcQuantityWeight;
            if (quantWeight != null)
            {
              ExtractQuantityValueAndAddToPropsetInfo(ifcPropSetInfo, quantSimple.Name,
                                                      quantWeight.WeightValue.Value);
            }
          }
          else
          {
            // Any other simple quantity kind, such as a count, is recorded as a string entry
            // naming its runtime type instead of a number.
            string tempStr = "Unknown Property Type (07): ";
            tempStr += quantSimple.GetType().ToString();
            IfcPropertyInfo ifcPropInfo = new IfcPropertyInfo();
            ifcPropInfo.Name = quantSimple.Name;
            ifcPropInfo.ValueString = tempStr;
            ifcPropInfo.TypeOfValue = 3;
            ifcPropSetInfo._propertyInfoList.Add(ifcPropInfo);
          }
        }

        if ( ifcPropSetInfo != null)
        {
          // numQuantPropsAdded grows by the final number of entries in the set, including the
          // unknown-type text entries.
          numQuantPropsAdded += ifcPropSetInfo._propertyInfoList.Count;
          _quantitiesPropSetInfoDict.Add(entityLabel, ifcPropSetInfo);
          numQuantPropSetsAdded++;
        }
      }

      // Extract the Property info related/assigned to Type objects.

      _typeObjectInfoDict = new Dictionary<int, IfcTypeObjectInfo>();
      int numTypeObjs = 0;
      int numTypePropsAdded = 0;
      // Every type object gets a record, even with no property sets. Its list reuses the
      // IfcPropertySetInfo objects built above, so this pass must run after _propSetInfoDict is
      // filled. Element quantities attached to a type are not picked up here because only
      // IIfcPropertySet is taken.
      foreach (IIfcTypeObject ifcTypeObj in theModel.Instances.OfType<IIfcTypeObject>())
      {
        numTypeObjs++;

        IfcTypeObjectInfo ifcTypeObjInfo = new IfcTypeObjectInfo();
        int entityLabel = ifcTypeObj.EntityLabel;
        ifcTypeObjInfo.EntityLabel = entityLabel;
        IItemSet<IIfcPropertySetDefinition> ifcPropSetDefList = ifcTypeObj.HasPropertySets;
        if (ifcPropSetDefList != null)
        {
          IEnumerable<IIfcPropertySet> ifcPropSetList = ifcPropSetDefList.OfType<IIfcPropertySet>();
          if (ifcPropSetList != null)
          {
            foreach (IIfcPropertySet ifcPropSet in ifcPropSetList)
            {
              IfcPropertySetInfo ifcPropSetInfo;
              if (_propSetInfoDict.TryGetValue(ifcPropSet.EntityLabel, out ifcPropSetInfo))
              {
                ifcTypeObjInfo._propertySetInfoList.Add(ifcPropSetInfo);
                ++numTypePropsAdded;
              }
            }
          }
        }

        _typeObjectInfoDict.Add(entityLabel, ifcTypeObjInfo);
      }


      // Extract all material data ...

      _materialInfoDict = new Dictionary<int, IfcMaterialInfo>();
      int numMaterials = 0;
      foreach (IIfcMaterial ifcMaterial in theModel.Instances.OfType<IIfcMaterial>())
      {
        numMaterials++;
        IfcMaterialInfo ifcMaterialInfo = new IfcMaterialInfo();
        int entityLabel = ifcMaterial.EntityLabel;
        // A material with a null or empty name is stored as "UNDEFINED", so readers never see an
        // empty material name. Nothing here links materials to products.
        if (String.IsNullOrEmpty(ifcMaterial.Name))
        {
          ifcMaterialInfo.Name = "UNDEFINED";
        }
        else
        {
          ifcMaterialInfo.Name = ifcMaterial.Name;
        }
        _materialInfoDict.Add(entityLabel, ifcMaterialInfo);
      }

      int numRelDefinesByTypeAssignd = 0;
      int numTotalRelDefinesByTypeEntities = 0;
      // Type assignment stores only the type object's label on the product record. The type's
      // property sets are reached through _typeObjectInfoDict by that label. A product named in
      // several type relations keeps the last one.
      foreach (IIfcRelDefinesByType ifcRelDefByType in theModel.Instances.OfType<IIfcRelDefinesByType>())
      {
        numTotalRelDefinesByTypeEntities++;
        IIfcTypeObject ifcTypeObject = ifcRelDefByType.RelatingType;        
        if (ifcTypeObject != null)
        {
          int typeObjectEntityLabel = ifcTypeObject.EntityLabel;

          IEnumerable<IIfcProduct> relatedObjectsList = ifcRelDefByType.RelatedObjects.OfType<IIfcProduct>();
          if (relatedObjectsList != null)
          {
            foreach (IIfcProduct ifcProduct in relatedObjectsList)
            {
              IfcGeneralInfo ifcAnimInfo;
              if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out ifcAnimInfo))
              {
                ifcAnimInfo.TypeObjectEntityLabel = typeObjectEntityLabel;
                numRelDefinesByTypeAssignd++;
              }
            }
          }
        }
      }

      int numTotalRelDefinesByProps = 0;
      int numPropSetsAssigned = 0;
      int numQuantPropSetsAssigned = 0;
      foreach (IIfcRelDefinesByProperties ifcRelDefByProps in theModel.Instances.OfType<IIfcRelDefinesByProperties>())
      {
        numTotalRelDefinesByProps++;
        IEnumerable<IIfcProduct> relatedObjectsList = ifcRelDefByProps.RelatedObjects.OfType<IIfcProduct>();
        if (relatedObjectsList != null)
        {
          // Only the first plain property set in the relation's definition is used; any further
          // ones are ignored. The matched IfcPropertySetInfo is shared by reference among all
          // related products.
          IIfcPropertySet ifcPropertySet = ifcRelDefByProps.RelatingPropertyDefinition.PropertySetDefinitions.OfType <IIfcPropertySet>().FirstOrDefault();
          if ( ifcPropertySet != null )
          {
            int propSetEntityLabel = ifcPropertySet.EntityLabel;
            IfcPropertySetInfo propSetInfo;
            if (_propSetInfoDict.TryGetValue(propSetEntityLabel, out propSetInfo))
            {
              foreach (IIfcProduct ifcProduct in relatedObjectsList)
              {
                IfcGeneralInfo ifcAnimInfo;
                if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out ifcAnimInfo))
                {
                  ifcAnimInfo._propertySetInfoList.Add(propSetInfo);
                  ++numPropSetsAssigned;
                }
              }
            }
          }

          // In the same way, only the first element quantity is used, and it is looked up in the
          // quantities table rather than in _propSetInfoDict. A product can therefore receive both
          // a property set and a quantity set from one relation.
          IIfcElementQuantity ifcElemQuant = ifcRelDefByProps.RelatingPropertyDefinition.PropertySetDefinitions.OfType<IIfcElementQuantity>().FirstOrDefault();
          if (ifcElemQuant != null)
          {
            int propSetEntityLabel = ifcElemQuant.EntityLabel;
            IfcPropertySetInfo quantPropSetInfo;
            if (_quantitiesPropSetInfoDict.TryGetValue(propSetEntityLabel, out quantPropSetInfo))
            {
              foreach (IIfcProduct ifcProduct in relatedObjectsList)
              {
                IfcGeneralInfo ifcAnimInfo;
                if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out ifcAnimInfo))
                {
                  ifcAnimInfo._propertySetInfoList.Add(quantPropSetInfo);
                  ++numQuantPropSetsAssigned;
                }
              }
            }
          }
        }
      }

      // The closing counts show how many records each pass produced. They make it easy to see when
      // a model's properties were dropped by one of the filters above.
      _sceneHandlerDotNET.printConsoleStr("numPropsAdded = " + numPropsAdded.ToString());
      _sceneHandlerDotNET.printConsoleStr("numPropsExtracted = " + numProp.ToString());

      _sceneHandlerDotNET.printConsoleStr("numTypePropsAdded = " + numTypePropsAdded.ToString());

      _sceneHandlerDotNET.printConsoleStr("numRelDefinesByTypeAssigned = " + numRelDefinesByTypeAssignd.ToString());
      _sceneHandlerDotNET.printConsoleStr("numPropSetsAssigned = " + numPropSetsAssigned.ToString());
      _sceneHandlerDotNET.printConsoleStr("numQuantPropSetsAssigned = " + numQuantPropSetsAssigned.ToString());
    }
  }
}
