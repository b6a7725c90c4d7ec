/*
 * Turns IFC products from an Xbim model into scene-handler prototypes, instances and properties,
 * and supplies the helpers the import uses. importIfcProduct filters a product by its IFC kind and
 * reads its shape instances from the Xbim3DModelContext. It then emits either one prototype per
 * shape inside a group, or one combined prototype with a single instance, and attaches names,
 * flags and property sets. Property sets come from the _generalInfoDict and _typeObjectInfoDict
 * caches when _usePropSetCaching is set, otherwise from model relationships. Type-object
 * properties are written once per file into a property holder and copied to each product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Common;
using Xbim.ModelGeometry.Scene;
using Xbim.Common.Geometry;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc4.Interfaces;
using System.IO.Compression;
using Xbim.IO.Esent;

namespace ViewerXbimInterface
{

    public partial class XbimInterface
    {

        /// <summary>
        /// Imports one product, or returns without writing anything when its kind is not accepted
        /// or it has no counted shape instance. Scene-handler calls must stay paired and in order:
        /// pushGroup/popGroup, then beginSceneObject, beginTriangleMesh, endTriangleMesh and
        /// endSceneObjectAsPrototype, then beginInstance, setInstanceMatrix, properties and
        /// endInstance. Properties set between beginInstance and endInstance describe that
        /// instance. Calls passing placeOnGroup true describe the open group instead.
        /// </summary>
        private void importIfcProduct( IIfcProduct element, Xbim3DModelContext context, string theFileName, bool importIfcSpace, bool extractPropertySets = true, bool generateTwoSided = false, bool useRandomMaterials = false, int hierarchySubLevel = 0 )
        {

            bool isIfcProxy = false;
            if (element is IIfcProxy) isIfcProxy = true;  // not always a building element - but mostly !

            //disable these standard checks for testing
            bool ignoreOpenings = true;
            bool isIfcOpening = false;
            bool ignoreCheckDistribProxyOffset = true; 

            // Openings are dropped unless _processOpeningElements is set. When they are kept,
            // their mesh is closed with endTriangleMesh(false) further down.
            if (_processOpeningElements) ignoreOpenings = false;
            if (element is IIfcOpeningElement)
            {
                isIfcOpening = true;
                if (ignoreOpenings) return; //do not import "ghost geometry" - this is disabled in Xbim v4              
            }

            //additional properties, prepared later one prototype instance, but set on each instance
            bool isPipe = false;
            bool isRebar = false;
            bool isShadow = false;
            bool isPipeInsulation = false;
            // A covering without a PredefinedType keeps this value, and it is written as-is into
            // the IfcCoveringType property.
            string ifcCoveringType = "UNDEFINED_STRING";

            // Both flags are fixed to true, so the accept test below reduces to this: keep any
            // IIfcElement, IIfcBuilding or IIfcProxy, keep an IIfcSpace only when importIfcSpace
            // is set, and return on anything else. Sites are accepted by their own branch first.
            bool isIfcBuildingElement = true;
            bool isIfcDistribProxy = true;
            bool importIfcSite = false;
            bool isIfcSpace = false;

            //only import IfcBuildingElements and IfcDistributionElements
            if (element is IIfcSite)
            {
                // The site flag is passed to geometry extraction for every mesh of this product.
                importIfcSite = true;
            }
            else if (element is IIfcFlowSegment)
            {
                // Flow segments later get the IsPipe flag on their group or instance.
                isPipe = true;
            }
            else if (element is IIfcReinforcingBar || element is IIfcReinforcingMesh)
            {
                isRebar = true;  //special flag to accomodate some ifcexports, where rebars are not supported as Xbim-primitives and have to be faceted
            }
            else if (element is IIfcCovering)
            {
                // Any covering sets isShadow, which makes its IfcCoveringType be written. An
                // INSULATION covering additionally gets the IsPipeInsulation flag.
                IIfcCovering theCovering = element as IIfcCovering;
                if (theCovering != null)
                {
                    //Is it a pipe insulation of a certain Ifc-authoring system ?
                    isShadow = true;
                    if (theCovering.PredefinedType != null)
                    {
                        // Concatenating with an empty string turns the enum value into its name,
                        // for example INSULATION.
                        ifcCoveringType = "" + theCovering.PredefinedType;
                        if (theCovering.PredefinedType == IfcCoveringTypeEnum.INSULATION)
                            isPipeInsulation = true;
                    }
                }
            }
            else if (!(element is IIfcElement) && !(element is IIfcBuilding && isIfcBuildingElement) && !(element is IIfcProxy && isIfcDistribProxy))
            {
                // A space only passes when importIfcSpace is true. isIfcSpace is then handed to
                // mesh extraction, except in the random-material path.
                if (element is IIfcSpace && importIfcSpace)
                {
                    isIfcSpace = true;
                }
                else
                {
                    return;
                }
            }

            // This sequence is enumerated again by the grouping or combining loop below. Those
            // loops rely on it yielding the same instances in the same order as this scan.
            IEnumerable<XbimShapeInstance> productInstances = context.ShapeInstancesOf(element);
            bool needsGrouping = false; //check this, if it has more than one instance
            bool hasInstancing = false; //if there is at least one instance in the IfcProduct with types =2
            bool productInstancesInSameLocation = true;
            int nrOnlyMeshInstances = 0;
            // -1 means no counted instance has been seen yet. The first counted instance supplies
            // the label, style and transform used by the single-object branch.
            int firstMeshGeomLab = -1;
            int firstMeshStyleLab = -1;
            XbimMatrix3D firstTransformation = new XbimMatrix3D(); //default constructor makes identity
            bool hasNonSolidGeometry = false;
            bool useProxyPrototypeIds = true;
            // Concatenation of geometry labels used as the key for a combined proxy prototype.
            // Products with an identical string share one prototype.
            string idOfProxyPrototype = "";

            if (!_useProxyPrototypeIds)
                useProxyPrototypeIds = false;

            //Some tests if this element can be handled as special case - geometryLayers with indexed notation
            foreach (XbimShapeInstance instance in productInstances)
            {
                // The separator is added before every instance after the first counted one,
                // including skipped ones. Example: labels 101 (counted), 150
                // (OpeningsAndAdditionsOnly, skipped) and 205 (counted) give 101__205. Two counted
                // instances 101 and 205 give 101_205.
                if (nrOnlyMeshInstances > 0 && _useProxyPrototypeIds) idOfProxyPrototype += "_";
                // Only instances whose representation is not OpeningsAndAdditionsOnly count as
                // meshes. Opening-and-addition-only shapes are never drawn.
                if (hasNonSolidGeometry || instance.RepresentationType != XbimGeometryRepresentationType.OpeningsAndAdditionsOnly)
                {
                    if (_useProxyPrototypeIds) idOfProxyPrototype += instance.ShapeGeometryLabel;
                    if (firstMeshGeomLab < 0)
                    {
                        firstMeshGeomLab = instance.ShapeGeometryLabel;
                        firstMeshStyleLab = instance.StyleLabel;                                           
                        firstTransformation = instance.Transformation;
                    }
                    else if(useProxyPrototypeIds &&(!XbimMatrix3D.Equal(firstTransformation, instance.Transformation)))
                    {
                        // A second instance with a different transform cannot be merged into one
                        // mesh placed by a single matrix, so the product falls back to grouping.
                        useProxyPrototypeIds = false;
                    }
                    nrOnlyMeshInstances++;
                }
            }
            // With no counted instance the product is skipped before any property holder, group or
            // prototype is opened.
            if (nrOnlyMeshInstances < 1) return;

            // Example: three counted instances with equal transforms, with _useProxyPrototypeIds
            // set, keep useProxyPrototypeIds true, so grouping is cleared and all three meshes go
            // into one prototype. If one transform differs, or the flag is off, the product is
            // grouped. A single counted instance is never grouped.
            if (nrOnlyMeshInstances > 1) needsGrouping = true;
            if (useProxyPrototypeIds && _useProxyPrototypeIds) needsGrouping = false;  // *** use PROXY PROTOTYPES ***

            bool hasTypeObjectProps = false;
            int ifcTypeObjectId = 0;

            if (extractPropertySets)
            {
                // get TypeObject-Info for IfcTypeObjects, if one exists
                if (_usePropSetCaching)
                {
                    IfcGeneralInfo theIfcInfo;
                    // The cache is keyed by the element's entity label. A miss leaves
                    // ifcTypeObjectId at 0, so no type-object properties are attached to this
                    // product.
                    if (_generalInfoDict.TryGetValue(((IPersistEntity)element).EntityLabel, out theIfcInfo))
                    {
                        if (theIfcInfo != null) ifcTypeObjectId = theIfcInfo.TypeObjectEntityLabel;
                    }
                }
                else
                {
                    // The uncached path reads the first type relationship straight from the model.
                    ifcTypeObjectId = getIfcTypeObjectId(element);
                }
                // Zero marks an untyped product, as returned by both lookups.
                if (ifcTypeObjectId > 0)
                {
                    hasTypeObjectProps = true;
                    //Is the holder for the IfcTypeObjectId already there ? We use the equivalent of a task flag here.
                    String theTypeObjectIdString = ifcTypeObjectId.ToString();
                    // hasPropertyHolder acts as a once-only flag per file and type object. The
                    // first product of a type fills the holder. Later products of that type only
                    // copy from it through transferPropsFromPropertyHolder.
                    if (!_sceneHandlerDotNET.hasPropertyHolder(theFileName, ifcTypeObjectId))
                    {
                        _sceneHandlerDotNET.beginPropertyHolder(theTypeObjectIdString);
                        addPropertySetsFromType(element, false, true); //the first time it is entered directly on the holder
                        _sceneHandlerDotNET.endPropertyHolder(theFileName, ifcTypeObjectId);
                    }
                }
            }
            

            // Group branch: each counted shape instance becomes its own prototype reference with
            // its own matrix, and the product's properties go on the group.
            if (needsGrouping) //multiple non-solid instances inside grouping
            {
                _sceneHandlerDotNET.pushGroup(element.GetType().Name);
                _sceneHandlerDotNET.setCurrentGroupAsSceneObjectGroup(true);

                foreach (XbimShapeInstance instance in productInstances)
                {
                    if (instance.RepresentationType != XbimGeometryRepresentationType.OpeningsAndAdditionsOnly || hasNonSolidGeometry)
                    {
                        //each instance has ShapeGeometryLabel and there is a ShapeInstanceId (to reference a feature instance, are they ? )
                        int instGeomId = instance.ShapeGeometryLabel;
                        // With proxy ids, the single geometry label is mapped to a prototype id,
                        // so instances sharing a geometry label share one prototype within the
                        // file.
                        if (_useProxyPrototypeIds) instGeomId = getOrCreateProxyPrototypeId(instance.ShapeGeometryLabel.ToString());

                        //Currently Xbim3DModelContext.InstanceCache[StyleLabel, ProductLabel, ShapeGeometryLabel, RepresentationType]
                        //is the key for the transformation matrix
                        XbimMatrix3D theTransform = new XbimMatrix3D();
                        theTransform = instance.Transformation;
                        bool performDefaultCoordinateAdjustment = false; 
                        if (_performAdditionalOffset)  //usually enabled - switch it off here if the location coordinate of the IfcProduct is already at (0,0,0)
                        {
                            // Example: with _additionalOffsetThreshold 1000, an instance at
                            // OffsetX 600 exceeds 500 and is shifted by -_additionalOffsetVec. One
                            // at 300 or less on every axis is left as is, and extraction is told
                            // to do its default coordinate adjustment instead. Each instance is
                            // tested on its own transform.
                            if (Math.Abs(theTransform.OffsetX) > (_additionalOffsetThreshold / 2d) || Math.Abs(theTransform.OffsetY) > (_additionalOffsetThreshold / 2d) || Math.Abs(theTransform.OffsetZ) > (_additionalOffsetThreshold / 2d))
                            {
                                XbimMatrix3D additionalTranslation = XbimMatrix3D.CreateTranslation(-_additionalOffsetVec.X, -_additionalOffsetVec.Y, -_additionalOffsetVec.Z);
                                // Multiplying on the right applies the translation after the
                                // instance placement, so the placed position moves, not the local
                                // geometry.
                                theTransform *= additionalTranslation;
                            }
                            else
                            {
                                performDefaultCoordinateAdjustment = true;
                            }
                        }

                        //Create SceneObject-Parent and store Prototype at the SceneHandler - if not yet existing
                        bool createPrototype = false;

                        // have to check, if this prototype already exists in the sceneHandler
                        if (!_sceneHandlerDotNET.hasPrototypeById(theFileName, instGeomId))
                        {
                            createPrototype = true;
                        }

                        // Prototypes are keyed by file name and id, so geometry is extracted at
                        // most once per id per file. Later instances only reference it.
                        if (createPrototype)
                        {
                            _sceneHandlerDotNET.beginSceneObject(0, element.Name.ToString(), element.GetType().Name); //0, without instancing
                            _sceneHandlerDotNET.beginTriangleMesh();

                            var geom = context.ShapeGeometry(instance.ShapeGeometryLabel);
                            // In the single-object branch, the third argument carries
                            // useRandomMaterials. Here it is false, so grouped products keep their
                            // style materials.
                            extractFromShapeGeomIndexed(geom, instance.StyleLabel, false, generateTwoSided, importIfcSite, isIfcSpace, performDefaultCoordinateAdjustment);
                            // Openings close their mesh with false, which per the note keeps only
                            // one MultiTriangleMesh.
                            if (isIfcOpening && ignoreCheckDistribProxyOffset)
                            {
                                _sceneHandlerDotNET.endTriangleMesh(false); // false: keep only one instance of MultiTriangleMesh - ignore further ones
                                                                            //Problematic: Openings cannot be converted to alphashape because OpenCascade shape can also only contain one representative !
                            }
                            else
                            {
                                _sceneHandlerDotNET.endTriangleMesh();
                            }
                            // ends and adds sceneObject-Parent as prototype
                            _sceneHandlerDotNET.endSceneObjectAsPrototype(theFileName, instGeomId);
                        }

                        //in the end, no matter if it was just created or not:
                        //Open InstanceItem, open with reference to prototype and theFileName
                        _sceneHandlerDotNET.beginInstance(0, theFileName, instGeomId, element.Name.ToString(), element.GetType().Name);
                        // Rotation and scale entries pass unchanged, while offsets are divided by
                        // _oneMetre; every entry is narrowed to float. Example: with _oneMetre
                        // 1000, OffsetX 2500 becomes 2.5.
                        _sceneHandlerDotNET.setInstanceMatrix((float)theTransform.M11, (float)theTransform.M12, (float)theTransform.M13, (float)theTransform.M14,
                            (float)theTransform.M21, (float)theTransform.M22, (float)theTransform.M23, (float)theTransform.M24,
                            (float)theTransform.M31, (float)theTransform.M32, (float)theTransform.M33, (float)theTransform.M34,
                            (float)(theTransform.OffsetX) / _oneMetre, (float)(theTransform.OffsetY) / _oneMetre, (float)(theTransform.OffsetZ) / _oneMetre, (float)theTransform.M44);
                        _sceneHandlerDotNET.endInstance();
                    }
                }

                // Create sceneObject-Parent as group
                _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsSceneObjectGroup", true, true, false);
                // These calls pass placeOnGroup true, so name, category and the reset sequence
                // describe the open group rather than the last instance.
                _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Name", element.Name.ToString(), true, false);
                _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Category", element.GetType().Name, true, false);
                _sceneHandlerDotNET.setIntProperty("BIMXplorer INTERNAL", "Sequence", 0, true, false); //overwrite it

                if (hierarchySubLevel > 0)
                {
                    _sceneHandlerDotNET.setIntProperty("BIMXplorer INTERNAL", "Sub-level", hierarchySubLevel, true, false);
                }
                if (isPipe)
                {
                    _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true, true, false);
                }
                if (isRebar)
                {
                    _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsRebar", true, true, false);
                }
                if (isPipeInsulation)
                {
                    _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true, true, false);
                }
                // Passing true makes the general info go onto the group as well.
                addGeneralInfoFromElement(element, true, isIfcOpening);
                if (isShadow)
                {
                    _sceneHandlerDotNET.setStringProperty("IfcElement Information", "IfcCoveringType", ifcCoveringType, true, false);
                }
                if (hasTypeObjectProps)
                {
                    _sceneHandlerDotNET.setStringProperty("IfcElement Information", "TypeObjectId", "" + ifcTypeObjectId, true, false);
                }
                if (extractPropertySets)
                {
                    // Element property sets are written first, then the type-object holder's
                    // properties are copied. Quantities are added only when caching is off.
                    addPropertySetsFromElement(element, true);
                    if (hasTypeObjectProps) _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, ifcTypeObjectId, true);
                    if (!_usePropSetCaching) addQuantitiesFromElement(element, true);
                }
                // Balances the pushGroup above. Every property call for this product must come
                // before it.
                _sceneHandlerDotNET.popGroup(); //ends the IfcProduct grouping on top
            }
            else
            // single instancing without grouping
            {

                //transform 3D-object
                //offset by one building

                bool performDefaultCoordinateAdjustment = false;
                
                if (_performAdditionalOffset)  //Do not perform for creating a block of houses 
                {
                    // Same threshold test as the group branch, but only the first counted
                    // instance's transform is used, because it places the whole combined object.
                    if (Math.Abs(firstTransformation.OffsetX) > (_additionalOffsetThreshold / 2d) || Math.Abs(firstTransformation.OffsetY) > (_additionalOffsetThreshold / 2d) || Math.Abs(firstTransformation.OffsetZ) > (_additionalOffsetThreshold / 2d))
                    {
                        XbimMatrix3D additionalTranslation = XbimMatrix3D.CreateTranslation(-_additionalOffsetVec.X, -_additionalOffsetVec.Y, -_additionalOffsetVec.Z);
                        firstTransformation *= additionalTranslation;
                    }
                    else
                    {
                        performDefaultCoordinateAdjustment = true;
                    }
                }

                // use the combined hash-String instead of (not used here) features only
                if (_useProxyPrototypeIds) firstMeshGeomLab = getOrCreateProxyPrototypeId(idOfProxyPrototype);                                              
                              
                //Create SceneObject-Parent and store Prototype at the SceneHandler - if not yet existing
                bool placeObjectInstanceDirect = false;  
                bool createPrototype = false; // even if it will not be used but only placeObjectInstanceDirect                                                          

                // firstMeshGeomLab now holds the prototype id. With proxy ids it is the mapped id
                // of the combined label string; otherwise it is the raw geometry label of the
                // first counted instance.
                if (!_sceneHandlerDotNET.hasPrototypeById(theFileName, firstMeshGeomLab)) //firstMeshGeomLab stores the prototype ID as only representative
                {
                    createPrototype = true;
                }

                if (createPrototype || placeObjectInstanceDirect)
                {
                    _sceneHandlerDotNET.beginSceneObject(0, element.Name.ToString(), element.GetType().Name); //0, without instancing
                    _sceneHandlerDotNET.beginTriangleMesh();
                    //Each SceneObject can have up to one MultiTriangleMesh. 
                    //Combines the IfcProduct with all its shape layers and returns mgSceneObject.
                    int nrOnlyMeshInstances2 = 0;
                    // All counted instances are appended into one triangle mesh, each with its own
                    // style label. Their individual transforms are not applied, which is why
                    // differing transforms forced grouping earlier.
                    foreach (XbimShapeInstance instance in productInstances)
                    {
                        if (hasNonSolidGeometry || instance.RepresentationType != XbimGeometryRepresentationType.OpeningsAndAdditionsOnly)
                        {
                            nrOnlyMeshInstances2++;
                            // this retrieves the shape of a product
                            var geom = context.ShapeGeometry(instance.ShapeGeometryLabel);
                            if (useRandomMaterials)
                            {
                                // With random materials, the space flag is passed as false.
                                extractFromShapeGeomIndexed(geom, instance.StyleLabel, true, generateTwoSided, importIfcSite, false, performDefaultCoordinateAdjustment);
                            }
                            else
                            {
                                extractFromShapeGeomIndexed(geom, instance.StyleLabel, false, generateTwoSided, importIfcSite, isIfcSpace, performDefaultCoordinateAdjustment);
                            }
                        }
                    }
                    if (isIfcOpening && ignoreCheckDistribProxyOffset)
                    {
                        _sceneHandlerDotNET.endTriangleMesh(false); // false: keep only one instance of MultiTriangleMesh - ignore further ones
                        //Problematic: Openings cannot be converted to alphashape because OpenCascade shape can also only contain one representative !
                    }
                    else
                    {
                        _sceneHandlerDotNET.endTriangleMesh();
                    }

                }
                    if (placeObjectInstanceDirect)
                    {
                        //shortcut - have to add transformation again then.... - performance undecided
                        //however it will collide with the SceneObject setting of some draw features, who are subsequently called 
                        _sceneHandlerDotNET.setMatrix((float)firstTransformation.M11, (float)firstTransformation.M12, (float)firstTransformation.M13, (float)firstTransformation.M14,
                            (float)firstTransformation.M21, (float)firstTransformation.M22, (float)firstTransformation.M23, (float)firstTransformation.M24,
                            (float)firstTransformation.M31, (float)firstTransformation.M32, (float)firstTransformation.M33, (float)firstTransformation.M34,
                            (float)(firstTransformation.OffsetX) / _oneMetre, (float)(firstTransformation.OffsetY) / _oneMetre, (float)(firstTransformation.OffsetZ) / _oneMetre, (float)firstTransformation.M44);

                        _sceneHandlerDotNET.endSceneObject(); //ends and adds sceneObject-Parent as just created. 
                    }
                    else if (createPrototype)
                    {
                         _sceneHandlerDotNET.endSceneObjectAsPrototype(theFileName, firstMeshGeomLab); //ends and adds sceneObject-Parent as prototype
                                                                                             //allow materials only for local independent, not for prototyped objects (could be used several times with different transformation)
                        if (nrOnlyMeshInstances == 1 && firstMeshStyleLab > -1)
                        {
                            // Only a prototype built from exactly one counted instance with a
                            // known style records that style as its material.
                            _materialIdByProtoId.Add(firstMeshGeomLab, firstMeshStyleLab);
                        }
                    }

                //CreateAsInstanceItem:

                if (!placeObjectInstanceDirect)
                {
                    //Open InstanceItem, open with reference to prototype and theFileName
                    _sceneHandlerDotNET.beginInstance(0, theFileName, firstMeshGeomLab, element.Name.ToString(), element.GetType().Name);
                    // Same matrix conversion as the group branch: offsets are divided by _oneMetre
                    // and everything is cast to float.
                    _sceneHandlerDotNET.setInstanceMatrix((float)firstTransformation.M11, (float)firstTransformation.M12, (float)firstTransformation.M13, (float)firstTransformation.M14,
                        (float)firstTransformation.M21, (float)firstTransformation.M22, (float)firstTransformation.M23, (float)firstTransformation.M24,
                        (float)firstTransformation.M31, (float)firstTransformation.M32, (float)firstTransformation.M33, (float)firstTransformation.M34,
                        (float)(firstTransformation.OffsetX) / _oneMetre, (float)(firstTransformation.OffsetY) / _oneMetre, (float)(firstTransformation.OffsetZ) / _oneMetre, (float)firstTransformation.M44);
                    // Passing false puts general info on the open instance instead of a group. The
                    // flag properties below follow the same placement.
                    addGeneralInfoFromElement(element, false, isIfcOpening);
                    if (isShadow)
                    {
                        _sceneHandlerDotNET.setStringProperty("IfcElement Information", "IfcCoveringType", ifcCoveringType, false, false);
                    }
                    if (hasTypeObjectProps)
                    {
                        _sceneHandlerDotNET.setStringProperty("IfcElement Information", "TypeObjectId", "" + ifcTypeObjectId, false, false);
                    }
                    //Other assigned properties stored at the InstanceItem
                    if (isPipe)
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true, false, false);
                    }
                    if (isRebar)
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsRebar", true, false, false);
                    }
                    if (isPipeInsulation)
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true, false, false);
                    }

                    if (hierarchySubLevel > 0)
                    {
                        _sceneHandlerDotNET.setIntProperty("BIMXplorer INTERNAL", "Sub-level", hierarchySubLevel, false, false);
                    }

                    if (extractPropertySets)
                    {
                        addPropertySetsFromElement(element, false);
                        // The holder exists at this point, because it was created above whenever
                        // hasTypeObjectProps and extractPropertySets are both true.
                        if (hasTypeObjectProps) _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, ifcTypeObjectId, false);
                        if (!_usePropSetCaching) addQuantitiesFromElement(element, false);
                    }
                    // Closes the instance opened above. All of this product's properties must be
                    // set before this call.
                    _sceneHandlerDotNET.endInstance();
                }
            }
        }


        //Not all the materials contained in the SurfaceStyles could be used in Ifc
        //Unfortunately, there is no relationship to the objects
        //But: Textures are bound to surfaceStyles - Bitmaps, png, process extracted from stream or from link in filesystem
        private void extractMaterials_NEW(Xbim.Ifc.IfcStore model, Xbim3DModelContext theContext)
        {
            // Every surface style in the model gets a material keyed by its entity label, whether
            // or not a product uses it.
            IEnumerable<Xbim.Ifc4.Interfaces.IIfcSurfaceStyle> surfStyles = model.Instances.OfType<Xbim.Ifc4.Interfaces.IIfcSurfaceStyle>();

            //Three types of surface textures
            //IfcSurfaceStyleShading - for colour only
            //IfcSurfaceStyleLighting - for colour only
            //IfcSurfaceStyleWithTextures - provides IfcSurfaceTexture

            foreach (Xbim.Ifc4.Interfaces.IIfcSurfaceStyle surfStyle in surfStyles)
            {
                Xbim.Ifc.XbimTexture xbimTex = Xbim.Ifc.XbimTexture.Create(surfStyle);
                // The style's entity label becomes the material id passed to beginColorMaterial or
                // beginMaterial.
                xbimTex.DefinedObjectId = surfStyle.EntityLabel;

                //There is no SceneObject to combine a set of materials,
                //so they must directly be created with each SceneObject

                bool doSomething = false;

                if (xbimTex.DefinedObjectId >= 0)
                {
                    // Exactly one colour gives a constant colour material with that RGBA.
                    // Transparency is set when either the texture or the colour reports it.
                    if (xbimTex.ColourMap.Count == 1) //independent of material, but one colour
                    {
                        Xbim.Ifc.XbimColour theCol = xbimTex.ColourMap[0];
                        if (theCol != null)
                        {
                            doSomething = true;
                            _sceneHandlerDotNET.beginColorMaterial(xbimTex.DefinedObjectId);
                            _sceneHandlerDotNET.setDiffuseColor(theCol.Red, theCol.Green, theCol.Blue, theCol.Alpha); //constant color material

                            if (xbimTex.IsTransparent || theCol.IsTransparent)
                            {
                                _sceneHandlerDotNET.setTransparent(true);
                            }
                            _sceneHandlerDotNET.endMaterial();
                        }

                    }

                    // Styles with zero or several colours, or a null single colour, still get a
                    // material under the same id with a fixed fallback colour, so the id resolves
                    // to a material.
                    if (!doSomething)
                    {
                        _sceneHandlerDotNET.beginMaterial(xbimTex.DefinedObjectId);
                        _sceneHandlerDotNET.setDiffuseColor(1f, 0f, 1f, 1f); //Pink - provide standard material and dont return as null
                        _sceneHandlerDotNET.endMaterial();
                    }
                }
            }
        }


        /// <summary>
        /// Sets the shared progress bar value from any thread. Off the UI thread, it re-invokes
        /// itself through Control.Invoke, which waits until the UI thread runs the nested call.
        /// There InvokeRequired is false and the value is assigned.
        /// </summary>
        static void SetProgressBarValue(int value)
        {
            // This is a workaround to an exception that was thrown indicating that the thread trying to set
            // the value of a progress bar was not the thread that the progress bar was created on.
            if (_theProgressBar.InvokeRequired)
            {
                SetProgressBarValueDelegate setValue = new SetProgressBarValueDelegate(SetProgressBarValue);
                _theProgressBar.Invoke(setValue, new object[] {value});
            }
            else
            {
                _theProgressBar.Value = value;
            }
        }

        /// <summary>
        /// Event handler for the IFCStore.SaveAs() progress bar
        /// </summary>
        /// <param name="percentProgress"></param>
        /// <param name="userState"></param>
        public static void ReportProgressFromXbimDelegate(int percentProgress, object userState)
        {
            if (_theProgressBar != null)
            {
                // A call from a non-UI thread is dropped here rather than marshalled, unlike
                // SetProgressBarValue.
                if (_theProgressBar.InvokeRequired) return;

                int cur   = _theProgressBar.Value;
                int input = percentProgress;

                // Only values from 1 to 99 are shown. Example with the bar at 20: an input of 30
                // is ignored as a rise under 15, 40 is shown, and any input below 20 is shown at
                // once.
                if (input >= 1 && input < 100)
                {
                    if (input >= cur && input - cur < 15) return;
                    else _theProgressBar.Value = input;
                }
                else return;

                // Refresh repaints the bar before the text is drawn over it. Text drawn through
                // CreateGraphics is not kept and disappears on the control's next repaint.
                _theProgressBar.Refresh();

                // userState is cast to String, so a non-string state throws InvalidCastException.
                // A null state yields just _progressAdditionalString.
                string showValue = (String)userState;
                showValue += _progressAdditionalString;

                using (Graphics gr = _theProgressBar.CreateGraphics())
                {
                    // The text is centred by subtracting half its measured size from half the
                    // control size. Example: a 60-pixel-wide label on a 200-pixel bar starts at x
                    // 70.
                    gr.DrawString(showValue,
                        SystemFonts.DefaultFont,
                        Brushes.White,
                        new PointF(_theProgressBar.Width / 2 - (gr.MeasureString(showValue, SystemFonts.DefaultFont).Width / 2.0F),
                        _theProgressBar.Height / 2 - (gr.MeasureString(showValue, SystemFonts.DefaultFont).Height / 2.0F)));
                }
            }
        }

        /// <summary>
        /// IFC2x3 version: IsTypedBy yields the type object directly. Returns its entity label, or
        /// 0 when the product is untyped.
        /// </summary>
        public int getIfcTypeObjectId_2x3(Xbim.Ifc2x3.Kernel.IfcProduct theElement)
        {
            int typeObjectId = 0;
            // is there a type object relationship?
            Xbim.Ifc2x3.Kernel.IfcTypeObject theTypeObject = theElement.IsTypedBy;
            if (theTypeObject == null) return 0;

            typeObjectId = theTypeObject.EntityLabel;
            return typeObjectId;
        }

        /// <summary>
        /// Only the first IIfcRelDefinesByType is read. Returns 0 when there is none or it has no
        /// RelatingType; importIfcProduct tests for a value above zero.
        /// </summary>
        public int getIfcTypeObjectId(Xbim.Ifc4.Interfaces.IIfcProduct theElement)
        {
            int typeObjectId = 0;
            // is there a type object relationship?
            IEnumerable<Xbim.Ifc4.Interfaces.IIfcRelDefinesByType> tobList = theElement.IsTypedBy;
            Xbim.Ifc4.Interfaces.IIfcRelDefinesByType singleTOB = tobList.FirstOrDefault();
            if (singleTOB == null) return 0;
            Xbim.Ifc4.Interfaces.IIfcTypeObject theTypeObject = singleTOB.RelatingType;
            if (theTypeObject == null) return 0;

            typeObjectId = theTypeObject.EntityLabel;
            return typeObjectId;
        }

        /// <summary>
        /// Writes the element's type-object properties to the group or property holder, as the
        /// flags select. In cached mode, a cache miss, a zero type label or a missing type entry
        /// writes nothing, with no fallback to the model.
        /// </summary>
        public void addPropertySetsFromType_2x3(IfcProduct theElement, bool placeOnGroup = false, bool placeOnPropertyHolder = false)
        {
            if (_usePropSetCaching)
            {
                IfcGeneralInfo theIfcInfo;
                if (_generalInfoDict.TryGetValue(theElement.EntityLabel, out theIfcInfo))
                {
                    if (theIfcInfo == null) return;
                    if (theIfcInfo.TypeObjectEntityLabel == 0) return;

                    IfcTypeObjectInfo theTypeObjectInfo;
                    if (_typeObjectInfoDict.TryGetValue(theIfcInfo.TypeObjectEntityLabel, out theTypeObjectInfo))
                    {
                        if (theTypeObjectInfo._propertySetInfoList == null) return;
                        foreach (IfcPropertySetInfo thePropSetInfo in theTypeObjectInfo._propertySetInfoList)
                        {
                            if (thePropSetInfo.Name == null || thePropSetInfo._propertyInfoList == null) continue;
                            foreach (IfcPropertyInfo thePropInfo in thePropSetInfo._propertyInfoList)
                            {
                                if (thePropInfo.Name == null) continue;
                                // TypeOfValue selects the setter: 0 is bool, 1 int, 2 float and 3
                                // string; other values are skipped. Here strings are skipped only
                                // when null, so empty strings are written.
                                if (thePropInfo.TypeOfValue == 0)
                                    _sceneHandlerDotNET.setBoolProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueBool, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 1)
                                    _sceneHandlerDotNET.setIntProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueInt, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 2)
                                    _sceneHandlerDotNET.setFloatProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueFloat, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 3 && thePropInfo.ValueString != null)
                                    _sceneHandlerDotNET.setStringProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueString, placeOnGroup, placeOnPropertyHolder);
                            }
                        }
                    }
                }
                return;
            }

            // The uncached path reads the type object's property sets straight from the model.
            Xbim.Ifc2x3.Kernel.IfcTypeObject theTypeObject = theElement.IsTypedBy;
            if (theTypeObject == null) return;

            IEnumerable<Xbim.Ifc2x3.Kernel.IfcPropertySet> thePropSets = theTypeObject.PropertySets;

            if (thePropSets == null) return;
            addPropertySets_2x3(thePropSets, placeOnGroup, placeOnPropertyHolder);
        }

        /// <summary>
        /// Ifc4-interface counterpart of addPropertySetsFromType_2x3 with the same cache rules.
        /// Unlike that method, empty strings are skipped as well as null ones.
        /// </summary>
        public void addPropertySetsFromType(IIfcProduct theElement, bool placeOnGroup = false, bool placeOnPropertyHolder = false)
        {
            if (_usePropSetCaching)
            {
                IfcGeneralInfo theIfcInfo;
                if (_generalInfoDict.TryGetValue(theElement.EntityLabel, out theIfcInfo))
                {
                    if (theIfcInfo == null) return;
                    if (theIfcInfo.TypeObjectEntityLabel == 0) return;

                    IfcTypeObjectInfo theTypeObjectInfo;
                    if (_typeObjectInfoDict.TryGetValue(theIfcInfo.TypeObjectEntityLabel, out theTypeObjectInfo))
                    {
                        if (theTypeObjectInfo._propertySetInfoList == null) return;
                        foreach (IfcPropertySetInfo thePropSetInfo in theTypeObjectInfo._propertySetInfoList)
                        {
                            if (thePropSetInfo.Name == null || thePropSetInfo._propertyInfoList == null) continue;
                            foreach (IfcPropertyInfo thePropInfo in thePropSetInfo._propertyInfoList)
                            {
                                if (thePropInfo.Name == null) continue;
                                if (thePropInfo.TypeOfValue == 0)
                                    _sceneHandlerDotNET.setBoolProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueBool, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 1)
                                    _sceneHandlerDotNET.setIntProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueInt, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 2)
                                    _sceneHandlerDotNET.setFloatProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueFloat, placeOnGroup, placeOnPropertyHolder);
                                else if (thePropInfo.TypeOfValue == 3 && !string.IsNullOrEmpty(thePropInfo.ValueString))
                                    _sceneHandlerDotNET.setStringProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueString, placeOnGroup, placeOnPropertyHolder);
                            }
                        }
                    }
                }
                return;
            }

            // Only the first type relationship is used, matching getIfcTypeObjectId, so the holder
            // id and its properties refer to the same type object.
            Xbim.Ifc4.Interfaces.IIfcRelDefinesByType theRel = theElement.IsTypedBy.FirstOrDefault();
            if (theRel == null) return;

            Xbim.Ifc4.Interfaces.IIfcTypeObject theTypeObject = theRel.RelatingType;
            if (theTypeObject == null) return;

            Xbim.Common.IItemSet<Xbim.Ifc4.Interfaces.IIfcPropertySetDefinition> thePropSetList = theTypeObject.HasPropertySets;
            if (thePropSetList == null) return;
            // OfType keeps only IIfcPropertySet entries. Other property set definitions, such as
            // quantity sets, are not passed on.
            IEnumerable<Xbim.Ifc4.Interfaces.IIfcPropertySet> thePropSets = thePropSetList.OfType<Xbim.Ifc4.Interfaces.IIfcPropertySet>();
            if (thePropSets == null) return;

            addPropertySets(thePropSets, placeOnGroup, placeOnPropertyHolder);

        }

        /// <summary>
        /// Writes the element's own property sets, onto the group when placeOnGroup is true. The
        /// property-holder argument is always false, so these never go to a holder.
        /// </summary>
        public void addPropertySetsFromElement_2x3(Xbim.Ifc2x3.Kernel.IfcProduct theElement, bool placeOnGroup = false)
        {
            // A property cache prevents reevaluation, if an IfcProduct appears more than once, which can be the case
            if (_usePropSetCaching)
            {
                IfcGeneralInfo theIfcInfo;
                if (_generalInfoDict.TryGetValue(theElement.EntityLabel, out theIfcInfo))
                {
                    if (theIfcInfo == null) return;
                    if (theIfcInfo._propertySetInfoList == null) return;

                    foreach (IfcPropertySetInfo thePropSetInfo in theIfcInfo._propertySetInfoList)
                    {
                        if (thePropSetInfo.Name == null || thePropSetInfo._propertyInfoList == null) continue;
                        foreach (IfcPropertyInfo thePropInfo in thePropSetInfo._propertyInfoList)
                        {
                            if (thePropInfo.Name == null) continue;
                            // Same TypeOfValue mapping as the type-object methods; here too, empty
                            // strings are written and only null strings are skipped.
                            if (thePropInfo.TypeOfValue == 0)
                                _sceneHandlerDotNET.setBoolProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueBool, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 1)
                                _sceneHandlerDotNET.setIntProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueInt, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 2)
                                _sceneHandlerDotNET.setFloatProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueFloat, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 3 && thePropInfo.ValueString != null)
                                _sceneHandlerDotNET.setStringProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueString, placeOnGroup, false);
                        }
                    }
                }
                return;
            }

            // The uncached path reads the element's property sets from the model.
            IEnumerable<Xbim.Ifc2x3.Kernel.IfcPropertySet> thePropSets = theElement.PropertySets;
            if (thePropSets == null) return;
            addPropertySets_2x3(thePropSets, placeOnGroup, false);
        }

        /// <summary>
        /// Ifc4-interface version: the cached mode reads _generalInfoDict as the 2x3 method does
        /// but also skips empty strings. The uncached mode gathers property sets through
        /// IsDefinedBy.
        /// </summary>
        public void addPropertySetsFromElement(IIfcProduct theElement, bool placeOnGroup = false)
        {
            // A property cache prevents reevaluation, if an IfcProduct appears more than once, which can be the case
            if (_usePropSetCaching)
            {
                IfcGeneralInfo theIfcInfo;
                if (_generalInfoDict.TryGetValue(theElement.EntityLabel, out theIfcInfo))
                {
                    if (theIfcInfo == null) return;
                    if (theIfcInfo._propertySetInfoList == null) return;

                    foreach (IfcPropertySetInfo thePropSetInfo in theIfcInfo._propertySetInfoList)
                    {
                        if (thePropSetInfo.Name == null || thePropSetInfo._propertyInfoList == null) continue;
                        foreach (IfcPropertyInfo thePropInfo in thePropSetInfo._propertyInfoList)
                        {
                            if (thePropInfo.Name == null) continue;
                            if (thePropInfo.TypeOfValue == 0)
                                _sceneHandlerDotNET.setBoolProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueBool, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 1)
                                _sceneHandlerDotNET.setIntProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueInt, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 2)
                                _sceneHandlerDotNET.setFloatProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueFloat, placeOnGroup, false);
                            else if (thePropInfo.TypeOfValue == 3 && !string.IsNullOrEmpty(thePropInfo.ValueString))
                                _sceneHandlerDotNET.setStringProperty(thePropSetInfo.Name, thePropInfo.Name, thePropInfo.ValueString, placeOnGroup, false);
                        }
                    }
                }
                return;
            }

            // IEnumerables are lazy-evaluated - no performance problem until converted into a list - or after running ForEach etc.
            IEnumerable<Xbim.Ifc4.Interfaces.IIfcPropertySet> thePropSets = ((theElement.IsDefinedBy.OfType<Xbim.Ifc4.Interfaces.IIfcRelDefinesByProperties>()).Select(pr => pr.RelatingPropertyDefinition)).OfType<Xbim.Ifc4.Interfaces.IIfcPropertySet>();
            if (thePropSets == null) return;
            // Only IIfcRelDefinesByProperties relations whose definition is an IIfcPropertySet
            // contribute. The chain is evaluated as addPropertySets enumerates it.
            addPropertySets(thePropSets, placeOnGroup, false);
        }



    }



}
