/*
 * Turns parts of an IFC model into calls on `_sceneHandlerDotNET`, the scene handler that receives
 * all output. It flattens chains of IFC2x3 local placements into an ordered list and registers one
 * material per surface style, plus one extra transparent cube-map material. It prints the spatial
 * and decomposition tree to the console in three layouts, and builds nested aggregation groups
 * with their properties. Handler calls come in pairs (`begin`/`end` material, property holder,
 * `pushGroup`/`popGroup`) that must stay balanced and in order. `importAggregationParent` reads
 * the shared `_aggregatesInfoDict` and `_generalInfoDict`, so its result depends on what those
 * hold when it runs.
 */
using daltaRio;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc4.Kernel;
using Xbim.Common;
using Xbim.Ifc2x3.GeometricConstraintResource;

namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        /// <summary>
        /// Appends one `PlacementTransformation` per placement in the chain, outermost reference
        /// first. It recurses into `PlacementRelTo` before appending its own entry. For a storey
        /// placed relative to a building that is placed relative to a site, the list grows as
        /// [site, building, storey]. The caller can then apply the entries in list order.
        /// </summary>
        void traversePlacementTransforms(IList<PlacementTransformation> placementTransStack, Xbim.Ifc2x3.GeometricConstraintResource.IfcLocalPlacement theLocalPlacement)
        {
            // The `as` cast gives null both when there is no reference and when the reference is
            // not an IFC2x3 local placement, so either case ends the chain here.
            var refLoc = theLocalPlacement.PlacementRelTo as Xbim.Ifc2x3.GeometricConstraintResource.IfcLocalPlacement;
            if (refLoc != null)
            {// need to consider ref location
                // The parent's entries must be added before this placement's entry, which is why
                // the recursion comes before the `Add` at the end.
                traversePlacementTransforms(placementTransStack, refLoc);
            }

            // An entry is appended even when `RelativePlacement` is null or of another kind. Such
            // entries keep whatever defaults `PlacementTransformation` gives its fields, and each
            // level still contributes exactly one entry.
            PlacementTransformation placementTransformation = new PlacementTransformation();
            var placement = theLocalPlacement.RelativePlacement;

            if (placement != null)
            {
                // At most one of these two casts succeeds. If neither does, the entry stays at its
                // defaults.
                var placement3d = placement as Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D;
                var placement2d = placement as Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement2D;
                if (placement3d != null)
                {
                    var ifcAxis = placement3d.Axis;
                    if (ifcAxis != null)
                    {
                        // Axis, ref direction and location are each optional in the model. A
                        // missing one leaves that field at its default rather than failing.
                        placementTransformation._axis = ifcAxis.XbimVector3D();
                    }
                    var ifcRefDir = placement3d.RefDirection;
                    if (ifcRefDir != null)
                    {
                        placementTransformation._refDir = ifcRefDir.XbimVector3D();
                    }
                    var ifcLocation = placement3d.Location;
                    if (ifcLocation != null)
                    {
                        placementTransformation._location = ifcLocation.XbimPoint3D();
                    }
                }
                else if (placement2d != null)
                {
                    // A 2D placement has no `Axis`, so only ref direction and location are copied.
                    // They use the same conversion extensions as the 3D branch.
                    var ifcRefDir = placement2d.RefDirection;
                    if (ifcRefDir != null)
                    {
                        placementTransformation._refDir = ifcRefDir.XbimVector3D();
                    }
                    var ifcLocation = placement2d.Location;
                    if (ifcLocation != null)
                    {
                        placementTransformation._location = ifcLocation.XbimPoint3D();
                    }
                }
            }
            // Added after the recursion returns, so this placement always sits after all of its
            // references in the list.
            placementTransStack.Add(placementTransformation);
        }

        /// <summary>
        /// Two passes over the material ids. First, each surface style id in the geometry store
        /// becomes a material keyed by that id. Then the lowest id from 1 to 499 that is still free
        /// becomes the cube-map material for spaces. The second pass must follow the first, or the
        /// chosen id could collide with a style id.
        /// </summary>
        void extractMaterials(IfcStore model, Xbim3DModelContext theContext)
        {
            // Both `using` blocks dispose the reader and the store when the style pass ends.
            using (Xbim.Common.Geometry.IGeometryStore store = model.GeometryStore)
            {
                using (Xbim.Common.Geometry.IGeometryStoreReader reader = store.BeginRead())
                {
                    foreach (int styleId in reader.StyleIds)
                    {
                        // The texture is built from the model entity whose label is the style id,
                        // cast to a surface style.
                        Xbim.Ifc.XbimTexture xbimTexture = Xbim.Ifc.XbimTexture.Create(model.Instances[styleId] as Xbim.Ifc4.Interfaces.IIfcSurfaceStyle);
                        // Tagging the texture with the style id makes the material id equal the
                        // style's entity label. The check below then skips negative ids without
                        // creating any material.
                        xbimTexture.DefinedObjectId = styleId;

                        bool pickedUpStyleWithSingleColor = false;
                        if (xbimTexture.DefinedObjectId >= 0)
                        {
                            //
                            // If the style has only one color, then create a color-material (instead of simple material) for a better sharing/caching on the other-end
                            //      (this is expected from the structure of the output of XbimTexture, but it is not a guarantee)
                            //
                            if (xbimTexture.ColourMap.Count == 1)
                            {
                                // A null single colour leaves `pickedUpStyleWithSingleColor`
                                // false, so the style gets the fallback material below.
                                var singleXbimColor = xbimTexture.ColourMap[0];
                                if (singleXbimColor != null)
                                {
                                    pickedUpStyleWithSingleColor = true;
                                    // Registered under the style id, the same id the fallback
                                    // branch would use, so each style id produces exactly one
                                    // material.
                                    _sceneHandlerDotNET.beginColorMaterial(xbimTexture.DefinedObjectId);
                                    _sceneHandlerDotNET.setDiffuseColor(singleXbimColor.Red,
                                                                        singleXbimColor.Green,
                                                                        singleXbimColor.Blue,
                                                                        singleXbimColor.Alpha);
                                    // Marked transparent if either the whole texture or its single
                                    // colour reports transparency. Otherwise `setTransparent` is
                                    // not called and the handler's default stays.
                                    if (xbimTexture.IsTransparent || singleXbimColor.IsTransparent)
                                    {
                                        _sceneHandlerDotNET.setTransparent(true);
                                    }
                                    _sceneHandlerDotNET.endMaterial();
                                }
                            }

                            // Styles with zero colours, several colours, or a null single colour
                            // all end here. They get an opaque red material (RGBA 1, 0, 0, 1)
                            // under the style id.
                            if (!pickedUpStyleWithSingleColor)
                            {
                                _sceneHandlerDotNET.beginMaterial(xbimTexture.DefinedObjectId);
                                _sceneHandlerDotNET.setDiffuseColor(1.0f, 0f, 0f, 1.0f);
                                _sceneHandlerDotNET.endMaterial();
                            }
                        }
                    }
                }
            }

            //
            // second pass
            // 
            for (int idx = 1; idx < 500; idx++)
            {
                // Takes the first unused id and stops. For example, if styles used ids 1, 2 and 3,
                // id 4 is chosen. If all ids 1 to 499 are taken, no space material is made and
                // `_ifcSpaceMaterialId` keeps its earlier value.
                if (!_sceneHandlerDotNET.hasMaterialById(idx))
                {
                    _ifcSpaceMaterialId = idx;
                    _sceneHandlerDotNET.beginCubeMapMaterial(_ifcSpaceMaterialId);
                    _sceneHandlerDotNET.setTransparent(true);
                    // Grey-blue with alpha 0.2, together with the transparent flag set just above.
                    _sceneHandlerDotNET.setCubeMapDiffuseColor(0.3f, 0.3f, 0.35f, 0.2f);
                    _sceneHandlerDotNET.endMaterial();
                    break;
                }
            }
        }

        /// <summary>
        /// Builds two spaces per level by repeated concatenation. Level 3 gives six spaces, and
        /// zero or a negative level gives the empty string.
        /// </summary>
        string GetIndent(int level)
        {
            string ind = "";
            for (int nn = 0; nn < level; nn++)
            {
                ind += "  ";
            }
            return ind;
        }

        /// <summary>
        /// Prints the node, then the elements a spatial structure directly contains, each followed
        /// by its direct parts one indent deeper. It then recurses into the node's own
        /// decomposition, such as project to site to building to storey. Contained elements are not
        /// recursed any further than that one level of parts.
        /// </summary>
        void PrintHierarchy(Xbim.Ifc4.Interfaces.IIfcObjectDefinition o, int level)
        {
            _sceneHandlerDotNET.printConsoleStr(string.Format("{0}{1} [{2}]", GetIndent(level), o.Name, o.GetType().Name));

            if (o is IIfcSpatialStructureElement spatial)
            {
                // Flattens all containment relationships of this spatial element into one sequence
                // of elements.
                var children = spatial.ContainsElements.SelectMany(rel => rel.RelatedElements);
                foreach (var child in children)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level), child.Name, child.GetType().Name));

                    // Only the direct parts of each contained element are printed. Their own parts
                    // are not visited.
                    var children2 = child.IsDecomposedBy.SelectMany(r => r.RelatedObjects);
                    foreach (var child2 in children2)
                    {
                        _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}] (sub)", GetIndent(level+1), child2.Name, child2.GetType().Name));
                    }
                }
            }

            // The recursion follows only `IsDecomposedBy`. Contained elements reach the output
            // only through the block above.
            var builtElements = o.IsDecomposedBy.SelectMany(r => r.RelatedObjects);
            foreach (var next in builtElements)
            {
                PrintHierarchy(next, level + 1);
            }
        }

        /// <summary>
        /// Groups products into folders keyed by runtime type name, prints each folder and its
        /// members, then recurses into each member's product parts three levels deeper. With `prnt`
        /// false the whole tree is still walked and grouped, but nothing is printed. Folders print
        /// in the dictionary's enumeration order, not sorted.
        /// </summary>
        void PrintCollectionOfProducts(IEnumerable<IIfcProduct> containedElements, int level, bool prnt)
        {
            // Keyed by the full type name, while each folder is labelled with that name minus its
            // first three characters. For example, a key of "IfcWall" gets the label "Wall".
            Dictionary<String, IfcProductsByTypeName> collection2Print = new Dictionary<string, IfcProductsByTypeName>();
            foreach (var child in containedElements)
            {
                if (child is IIfcSpace)
                {
                    if(collection2Print.ContainsKey(child.GetType().Name))
                    {
                        collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                    }
                    else
                    {
                        collection2Print[child.GetType().Name] = new IfcProductsByTypeName(child.GetType().Name.Substring(3));
                        collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                    }
                    // Spaces are only grouped. The `continue` keeps them out of the door and
                    // window handling below.
                    continue;
                }
                // Nested spatial elements are printed inline at the current level, and are neither
                // grouped nor descended into here.
                if (child is IIfcSpatialStructureElement)
                {
                    if (prnt)
                    {
                        _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level), child.Name, child.GetType().Name));
                    }
                    continue;
                }
                {
                    if (collection2Print.ContainsKey(child.GetType().Name))
                    {
                        collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                    }
                    else
                    {
                        collection2Print[child.GetType().Name] = new IfcProductsByTypeName(child.GetType().Name.Substring(3));
                        collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                    }

                    // For doors and windows, the opening elements they fill are added to folders
                    // of their own type. Nothing removes duplicates, so an opening reached through
                    // two fillings, or also contained directly, is listed more than once.
                    if (child is IIfcDoor || child is IIfcWindow)
                    {
                        var element = child as IIfcElement;
                        if (element != null)
                        {
                            var openings = element.FillsVoids.Select(r => r.RelatingOpeningElement);
                            foreach (var openingEl in openings)
                            {
                                if (openingEl != null)
                                {
                                    if (collection2Print.ContainsKey(openingEl.GetType().Name))
                                    {
                                        collection2Print[openingEl.GetType().Name]._ifcProductList.Add(openingEl);
                                    }
                                    else
                                    {
                                        collection2Print[openingEl.GetType().Name] = new IfcProductsByTypeName(openingEl.GetType().Name.Substring(3));
                                        collection2Print[openingEl.GetType().Name]._ifcProductList.Add(openingEl);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Layout per folder: the header at `level + 1`, its products at `level + 2`, and their
            // parts through the recursive call at `level + 3`.
            foreach (var subFolder in collection2Print.Values)
            {
                if (prnt)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 1), subFolder._typeName, "Folder"));
                }
                foreach (var subChildElement in subFolder._ifcProductList)
                {
                    if (prnt)
                    {
                        _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 2), subChildElement.Name, subChildElement.GetType().Name));
                    }
                    // Decomposition can yield object definitions that are not products. These are
                    // filtered out because the recursive call takes only `IIfcProduct`.
                    var children2 = subChildElement.IsDecomposedBy.SelectMany(r => r.RelatedObjects).Where(subItm => subItm is IIfcProduct).Select(subItm => subItm as IIfcProduct);
                    PrintCollectionOfProducts(children2, level + 3, prnt);
                }
            }
        }

        /// <summary>
        /// Prints a node, then its contained elements grouped into folders at the same level. It
        /// then recurses into decomposed children. Child spaces are held back and printed together
        /// under a single "Space" folder at `level + 1`, after all other children, each at `level +
        /// 2`.
        /// </summary>
        void PrintHierarchy_V3(Xbim.Ifc4.Interfaces.IIfcObjectDefinition o, int level, bool prnt)
        {
            // Spaces get the arrow prefix used for folder members because they are printed inside
            // the "Space" folder. Other nodes print as plain tree lines.
            if (o is IIfcSpace)
            {
                if (prnt)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level), o.Name, o.GetType().Name));
                }
            }
            else
            {
                if (prnt)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}{1} [{2}]", GetIndent(level), o.Name, o.GetType().Name));
                }
            }

            if (o is IIfcSpatialStructureElement spatial)
            {
                var children = spatial.ContainsElements.SelectMany(rel => rel.RelatedElements);
                PrintCollectionOfProducts(children, level, prnt);
            }

            // Collects the spaces first, so the folder header can be printed once, and only after
            // the non-space children.
            List<IIfcObjectDefinition> spacesOfList = new List<IIfcObjectDefinition>();
            var builtElements = o.IsDecomposedBy.SelectMany(r => r.RelatedObjects);
            foreach (var next in builtElements)
            {
                if (next is IIfcSpace)
                {
                    spacesOfList.Add(next);
                }
                else
                {
                    PrintHierarchy_V3(next, level + 1, prnt);
                }
            }
            // No folder line is printed when the node has no decomposed spaces.
            if (spacesOfList.Count > 0)
            {
                if (prnt)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 1), "Space", "Folder"));
                }
                foreach (Xbim.Ifc4.Interfaces.IIfcObjectDefinition oNext in spacesOfList)
                {
                    PrintHierarchy_V3(oNext, level + 2, prnt);
                }
            }
        }

        /// <summary>
        /// An earlier layout. Folders use the full type name and are labelled "Container", and
        /// there is no door or window opening handling. Each contained element's parts are grouped
        /// and printed exactly one level deep, with no further recursion. Decomposition of the node
        /// itself is recursed without setting spaces apart.
        /// </summary>
        void PrintHierarchy_V2(Xbim.Ifc4.Interfaces.IIfcObjectDefinition o, int level)
        {
            _sceneHandlerDotNET.printConsoleStr(string.Format("{0}{1} [{2}]", GetIndent(level), o.Name, o.GetType().Name));

            if (o is IIfcSpatialStructureElement spatial)
            {
                Dictionary<String, IfcProductsByTypeName> collection2Print = new Dictionary<string, IfcProductsByTypeName>();
                var children = spatial.ContainsElements.SelectMany(rel => rel.RelatedElements);
                foreach (var child in children)
                {
                    if (child is IIfcSpace)
                    {
                        if (collection2Print.ContainsKey(child.GetType().Name))
                        {
                            collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                        }
                        else
                        {
                            // Unlike `PrintCollectionOfProducts`, the folder label keeps the whole
                            // type name.
                            collection2Print[child.GetType().Name] = new IfcProductsByTypeName(child.GetType().Name);
                            collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                        }
                        continue;
                    }
                    if (child is IIfcSpatialStructureElement)
                    {
                        _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level), child.Name, child.GetType().Name));
                        continue;
                    }
                    {
                        if (collection2Print.ContainsKey(child.GetType().Name))
                        {
                            collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                        }
                        else
                        {
                            collection2Print[child.GetType().Name] = new IfcProductsByTypeName(child.GetType().Name);
                            collection2Print[child.GetType().Name]._ifcProductList.Add(child);
                        }
                    }
                }
                foreach (var subFolder in collection2Print.Values)
                {
                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level+1), subFolder._typeName, "Container"));
                    foreach (var subChildElement in subFolder._ifcProductList)
                    {
                        _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 2), subChildElement.Name, subChildElement.GetType().Name));
                        Dictionary<String, IfcProductsByTypeName> subcollection2Print = new Dictionary<string, IfcProductsByTypeName>();
                        // A fresh dictionary per contained element, so part folders are grouped
                        // separately for each element.
                        foreach (var child2 in subChildElement.IsDecomposedBy.SelectMany(r => r.RelatedObjects))
                        {
                            // Non-product parts are skipped silently.
                            var sub2Child = child2 as IIfcProduct;
                            if (sub2Child != null)
                            {
                                if (sub2Child is IIfcSpace)
                                {
                                    if (subcollection2Print.ContainsKey(sub2Child.GetType().Name))
                                    {
                                        subcollection2Print[sub2Child.GetType().Name]._ifcProductList.Add(sub2Child);
                                    }
                                    else
                                    {
                                        subcollection2Print[sub2Child.GetType().Name] = new IfcProductsByTypeName(sub2Child.GetType().Name);
                                        subcollection2Print[sub2Child.GetType().Name]._ifcProductList.Add(sub2Child);
                                    }
                                    continue;
                                }
                                if (sub2Child is IIfcSpatialStructureElement)
                                {
                                    // Spatial parts are printed directly at `level + 3`, next to
                                    // the part folders, and are not grouped.
                                    _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 3), sub2Child.Name, sub2Child.GetType().Name));
                                    continue;
                                }
                                {
                                    if (subcollection2Print.ContainsKey(sub2Child.GetType().Name))
                                    {
                                        subcollection2Print[sub2Child.GetType().Name]._ifcProductList.Add(sub2Child);
                                    }
                                    else
                                    {
                                        subcollection2Print[sub2Child.GetType().Name] = new IfcProductsByTypeName(sub2Child.GetType().Name);
                                        subcollection2Print[sub2Child.GetType().Name]._ifcProductList.Add(sub2Child);
                                    }
                                }
                            }
                        }
                        foreach (var subFolder2 in subcollection2Print.Values)
                        {
                            _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 3), subFolder2._typeName, "Container"));
                            foreach (var subChildElement2 in subFolder2._ifcProductList)
                            {
                                _sceneHandlerDotNET.printConsoleStr(string.Format("{0}    ->{1} [{2}]", GetIndent(level + 4), subChildElement2.Name, subChildElement2.GetType().Name));
                            }
                        }
                    }
                }
            }
            // Recursion runs only along the node's own decomposition. Contained elements are
            // expanded in place above.
            var builtElements = o.IsDecomposedBy.SelectMany(r => r.RelatedObjects);
            foreach (var next in builtElements)
            {
                PrintHierarchy_V2(next, level + 1);
            }
        }

        /// <summary>
        /// Opens a group for an aggregating element and writes its properties. Each related object
        /// then becomes either a nested aggregation group, through recursion, or a product, through
        /// `importIfcProduct`, one sub-level deeper. The group is closed at the end. Everything
        /// imported in between lands inside this group, because `pushGroup` and `popGroup` bracket
        /// the whole call.
        /// </summary>
        void importAggregationParent(IIfcProduct theElement, IfcAggregatesInfo theAggInfo, Xbim3DModelContext theContext, string theFileName, bool  importIfcSpace, bool extractPropertySets, bool generateTwoSided, bool useRandomMaterials, int hierarchySubLevel)
        {
            _sceneHandlerDotNET.pushGroup(theElement.GetType().Name);
            _sceneHandlerDotNET.setCurrentGroupAsAggregationGroup(true);

            bool typeObjIsKnown = false;
            int typeObjId = 0;
            if (extractPropertySets)
            {
                //
                // get TypeObject (use dictionary or get directly)
                //
                if (_usePropSetCaching)
                {
                    // In the cached path, a missing entry or a null value leaves `typeObjId` at 0,
                    // meaning no type object.
                    IfcGeneralInfo ifcGeneralInfo;
                    if (_generalInfoDict.TryGetValue(theElement.EntityLabel, out ifcGeneralInfo))
                    {
                        if (ifcGeneralInfo != null)
                        {
                            typeObjId = ifcGeneralInfo.TypeObjectEntityLabel;
                        }
                    }
                }
                else
                {
                    typeObjId = getIfcTypeObjectId(theElement);
                }

                // Only a positive id counts as a known type, so 0 from either lookup path means
                // there is no type object.
                if (typeObjId > 0)
                {
                    typeObjIsKnown = true;
                    // A property holder is built once per file name and type id pair. Later
                    // elements of the same type reuse it instead of reading the type's property
                    // sets again.
                    if (!_sceneHandlerDotNET.hasPropertyHolder(theFileName, typeObjId))
                    {
                        _sceneHandlerDotNET.beginPropertyHolder(typeObjId.ToString());
                        addPropertySetsFromType(theElement, false, true);
                        _sceneHandlerDotNET.endPropertyHolder(theFileName, typeObjId);
                    }
                }
            }

            // These are written while this element's group is the current one, after the
            // `pushGroup` above.
            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsAggregationGroup", true, true, false);
            _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Name", theElement.Name.ToString(), true, false);
            _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Category", theElement.GetType().Name, true, false);
            // Top-level calls pass 0 and get no "Sub-level" property. Each recursion adds 1, so
            // nested aggregates record 1, 2, and so on.
            if (hierarchySubLevel > 0)
            {
                _sceneHandlerDotNET.setIntProperty("BIMXplorer INTERNAL", "Sub-level", hierarchySubLevel, true, false);
            }
            addGeneralInfoFromElement(theElement, true, false);

            // The type id is stored as a string so the element keeps a link to its shared property
            // holder.
            if (typeObjIsKnown)
            {
                _sceneHandlerDotNET.setStringProperty("IfcElement Information", "TypeObjectId", typeObjId.ToString(), true, false);
            }


            if (extractPropertySets)
            {
                // The element's own property sets are added before the type's properties are
                // transferred from the holder.
                addPropertySetsFromElement(theElement, true);

                if (typeObjIsKnown)
                {
                    _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, typeObjId, true);
                }
            }

            foreach(var relObj in theAggInfo._relatedObjectsList)
            {
                //
                // Checks if the related object is itself an aggregate; if so, checks whether it has actual shapes
                //

                bool isAggregateParent = false;
                bool childIsAnAggregate = false;
                IfcAggregatesInfo childRelAggregateInfo;
                // A related object counts as an aggregate only if it has an entry in
                // `_aggregatesInfoDict`.
                if (_aggregatesInfoDict.TryGetValue(relObj.EntityLabel, out childRelAggregateInfo))
                {
                    childIsAnAggregate = true;
                    isAggregateParent = true;
                }
                if (childIsAnAggregate)
                {
                    // Counts every shape instance, though only whether the count is above zero
                    // matters. An aggregate with two shape instances goes to `importIfcProduct`
                    // instead of being expanded here.
                    int shapeCnt = 0;
                    var shapes = theContext.ShapeInstancesOf(relObj);
                    if (shapes != null)
                    {
                        foreach (XbimShapeInstance shapeInst in shapes)
                        {
                            shapeCnt++;
                        }
                    }
                    if (shapeCnt > 0)
                    {
                        isAggregateParent = false;      // < Could be intermedia but has geometry in it
                    }
                }


                if (isAggregateParent)
                {
                    // `childRelAggregateInfo` is set here, because `isAggregateParent` can only be
                    // true after `TryGetValue` succeeded.
                    importAggregationParent(relObj, childRelAggregateInfo, theContext, theFileName, importIfcSpace, extractPropertySets, generateTwoSided, useRandomMaterials, hierarchySubLevel+1);
                }
                else
                {
                    importIfcProduct(relObj, theContext, theFileName, importIfcSpace, extractPropertySets, generateTwoSided, useRandomMaterials, hierarchySubLevel+1);
                }

            }

            // Matches the `pushGroup` at the top of the method. Without it, later siblings would
            // nest inside this group.
            _sceneHandlerDotNET.popGroup();
        }
    }
}
