/*
 * Converts Revit materials and model elements into calls on `_sceneHandlerDotNET`, and includes
 * two debug routines that show a material's rendering asset properties in message boxes.
 * `importElement` chooses the handling for each element by type. It skips some types, splits
 * curtain walls, curtain systems and curtain roofs into their panel and mullion family instances,
 * and sends everything else to the general, wall or instance importers. Revit link instances
 * become shared prototypes. The linked document's materials are merged into `_materialByIdMap`,
 * and its elements are imported by calling `importElement` recursively between `beginLinkObject`
 * and `endLinkObjectAsPrototype`. The scene handler needs every begin call to be matched by its
 * end call in nested order, so each path below opens and closes its material, scene object, mesh
 * or link in pairs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Utility;
using daltaRio;
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        //
        // Revit Debug Utilities
        // 
        
        private void listMaterialAssets_2014(Material theMaterial)
		{
            // Looks up the material's appearance asset element and its rendering asset, and
            // returns without showing anything if either is missing. It then builds a text report
            // and shows it in one or more message boxes.
            AppearanceAssetElement material_asset_elem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId) as AppearanceAssetElement;
            if (null == material_asset_elem)
            {
                return;
            }

            Autodesk.Revit.Utility.Asset renderingAsset = material_asset_elem.GetRenderingAsset();
            if (null == renderingAsset)
            {
                return;
            }

			string mesg = "REVIT ASSET MATERIAL INFO: \n";

			// Counts for the rendering asset itself. The connected-property list size and
			// `NumberOfConnectedProperties` are each added only when they are nonzero.
			IList<AssetProperty> rendAssConnPropList = renderingAsset.GetAllConnectedProperties();
			if (rendAssConnPropList.Count > 0)
			{
				mesg += "rendAss Conn props List Size = " + rendAssConnPropList.Count.ToString() + " \n";
			}
			if (renderingAsset.NumberOfConnectedProperties  > 0)
			{
				mesg += "rendAss Num conn props = " + renderingAsset.NumberOfConnectedProperties.ToString() + " \n";
			}

			int mesgCnt = 0;
			// `generic_diffuse` is handled before the main loop. Only its first connected property
			// is passed to `listAssetProperty_2014`, and only when at least one exists, so index 0
			// is always valid.
			AssetProperty genDiffAssProp = renderingAsset["generic_diffuse"];
			if (null != genDiffAssProp)
			{
				if (genDiffAssProp.NumberOfConnectedProperties > 0)
				{
                    listAssetProperty_2014(genDiffAssProp.GetConnectedProperty(0));
				}
			}

			// The type tests run in order and the first match wins. Every value-typed property
			// adds a "name= value" line, followed by its connected-property counts when they are
			// nonzero.
			for (int jj=0; jj<renderingAsset.Size; ++jj)
			{
				AssetProperty pp = renderingAsset[jj];

				if (pp is AssetPropertyString)
				{
					AssetPropertyString tp = pp as AssetPropertyString;
					mesg += tp.Name + "= " + tp.Value.ToString() + "\r\n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				} 
				else if (pp is AssetPropertyInteger)
				{
					AssetPropertyInteger tp = pp as AssetPropertyInteger;
					mesg += tp.Name + "= " + tp.Value.ToString() + "\r\n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				} 
				else if (pp is AssetPropertyEnum)
				{
					AssetPropertyEnum tp = pp as AssetPropertyEnum;
					mesg += tp.Name + "= " + tp.Value.ToString() + "\r\n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				} 
				else if (pp is AssetPropertyDouble)
				{
					AssetPropertyDouble tp = pp as AssetPropertyDouble;
					mesg += tp.Name + "= " + tp.Value.ToString() + "\r\n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				} 
				else if (pp is AssetPropertyBoolean)
				{
					AssetPropertyBoolean tp = pp as AssetPropertyBoolean;
					mesg += tp.Name + "= " + tp.Value.ToString() + "\r\n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				}
				else if (pp is AssetPropertyReference )
				{
					// For a reference property the count of connected property names is always
					// printed, even when it is zero. The other counts in this method are printed
					// only when nonzero.
					AssetPropertyReference tp = pp as AssetPropertyReference ;
					mesg += "Is AssetPropertyReference \n";

					IList<string> assPropToDoubleArray4dConnPropNames = tp.GetConnectedPropertiesNames();
					mesg += "Num conn props = " + assPropToDoubleArray4dConnPropNames.Count.ToString() + " \n";

					mesg += tp.Name + " \n";

					IList<AssetProperty> assPropConnPropList = tp.GetAllConnectedProperties();
					if (assPropConnPropList.Count > 0)
					{
						mesg += "Conn props List Size = " + assPropConnPropList.Count.ToString() + " \n";
					}
					if (tp.NumberOfConnectedProperties  > 0)
					{
						mesg += "Num conn props = " + tp.NumberOfConnectedProperties.ToString() + " \n";
					}
				} 
				else if (pp is AssetPropertyDoubleArray4d)
				{
                    // A `DoubleArray4d` property adds only this marker line: its name, values and
                    // connected properties are not reported.
                    mesg += "KESTREL HERE IT IS: \n";
				} 
				else
				{
                    // Fallback for any other property type. It prints the name, then `ToString`
                    // and a marker, and passes the first connected property, when there is one, to
                    // `listAssetProperty_2014`.
                    mesg += pp.Name + pp.ToString() + "OTHER TYPE \r\n";

                    IList<AssetProperty> connPropMyTypeList = pp.GetAllConnectedProperties();
                    if (connPropMyTypeList.Count > 0)
                    {
                        mesg += "Conn props List Size = " + connPropMyTypeList.Count.ToString() + " \n";
                    }
                    if (pp.NumberOfConnectedProperties  > 0)
                    {
                        mesg += "Num conn props = " + pp.NumberOfConnectedProperties.ToString() + " \n";
                        listAssetProperty_2014(pp.GetConnectedProperty(0));
                    }
				}
			// `mesgCnt` counts properties, not lines. After the 16th property the count reaches
			// 16, which passes the `> 15` test, so the text is shown and restarted with a new
			// header. For example, 40 properties give boxes after properties 16 and 32, then a
			// final box with the last 8.
			mesgCnt++;
                // cut it off
			if (mesgCnt > 15)
			{
                System.Windows.Forms.MessageBox.Show(mesg);
				mesg = "MAT LIST: \n";
				mesgCnt = 0;
			}
		}

        // Shows whatever text remains. If `Size` is a multiple of 16, say exactly 16, this box
        // holds only the "MAT LIST" header, because the text was just reset inside the loop.
        System.Windows.Forms.MessageBox.Show(mesg);
    }

        private void listGenericSchemaEC_2014(Material theMaterial)
		{
            // Uses the same asset lookup and early returns as `listMaterialAssets_2014`. It shows
            // the library name right away and goes on only when "BaseSchema" is a string property
            // whose value is exactly "GenericSchema". A missing property, a non-string property or
            // any other value ends the method with no further output.
            AppearanceAssetElement material_asset_elem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId) as AppearanceAssetElement;
            if (null == material_asset_elem)
            {
                return;
            }

            Autodesk.Revit.Utility.Asset renderingAsset = material_asset_elem.GetRenderingAsset();
            if (null == renderingAsset)
            {
                return;
            }

			System.Windows.Forms.MessageBox.Show(renderingAsset.LibraryName);
			string mesg = "";

			AssetProperty assProp1 = renderingAsset["BaseSchema"];
			if (null == assProp1)
			{
				return;
			}
			AssetPropertyString tp = assProp1 as AssetPropertyString;
			if (tp != null)
			{
				if (tp.Value != "GenericSchema")
				{
					return;
				}
			}
			else
			{
				return;
			}

			// `generic_diffuse` must be a `DoubleArray4d` for the bitmap lookup to happen. Its
			// connected property is then fetched by the name "UnifiedBitmapSchema".
			AssetProperty genDiffAssProp = renderingAsset["generic_diffuse"];
			if (null != genDiffAssProp)
			{
				AssetPropertyDoubleArray4d genDiffAss = genDiffAssProp as AssetPropertyDoubleArray4d;

				if (null != genDiffAss)
				{
					AssetProperty unifBmpSchemaProp = genDiffAss.GetConnectedProperty("UnifiedBitmapSchema");
					if (null == unifBmpSchemaProp)
					{
						// After this warning, the `as` cast below turns the null into null, so the
						// following block is skipped and nothing else is shown.
						System.Windows.Forms.MessageBox.Show("UnifiedBitmapProp is null!");
					}
                    Asset MatWhoseNameIDunno = unifBmpSchemaProp as Asset;
                    if (null != MatWhoseNameIDunno)
					{
						mesg += "UnifiedBitmapPropAsAsset \n";
						mesg += "Name is = " + MatWhoseNameIDunno.Name.ToString() + " \n";
						mesg += "Size is = " + MatWhoseNameIDunno.Size.ToString() + " \n";
						IList<AssetProperty> connPropsMatWhoseNameIDunno = MatWhoseNameIDunno.GetAllConnectedProperties();
						mesg += "Num conn props = " + connPropsMatWhoseNameIDunno.Count.ToString() + " \n";

                        // The bitmap entry is added to the report only when the property exists
                        // and is a string property.
                        AssetProperty unified_bmp_file = MatWhoseNameIDunno["unifiedbitmap_Bitmap"];
                        if (unified_bmp_file != null)
                        {
                            AssetPropertyString unified_bmp_file_str = unified_bmp_file as AssetPropertyString;
                            if (unified_bmp_file_str != null)
                            {
                                string tp_from_unified_bitmap_file = unified_bmp_file_str.Value;

                                mesg += "TP=" + tp_from_unified_bitmap_file + " \n";
                            }
                        }

						// The report box is shown only when the connected bitmap asset was found.
						// Every other path shows at most the library name and the null warning.
						System.Windows.Forms.MessageBox.Show(mesg);
					}
				}
			}
		}

        private void handleSimpleMaterial_2012(Material theMaterial)
        {
            // Emits one scene material keyed by the Revit material's integer element id. Every set
            // call must sit between `beginMaterial` and `endMaterial`.
            int matElemId = theMaterial.Id.IntegerValue;

            _sceneHandlerDotNET.beginMaterial(matElemId);

            // Maps Revit's 0–255 color bytes to 0–1 floats. For example, a red byte of 128 gives
            // 128 / 255 ≈ 0.502.
            float maxByteVal = 255f;
            float myRedColor = theMaterial.Color.Red / maxByteVal;
            float myGreenColor = theMaterial.Color.Green / maxByteVal;
            float myBlueColor = theMaterial.Color.Blue / maxByteVal;
            float myTransparency = 1.0f;

            // Revit transparency is taken as a percentage, and the alpha is (100 − transparency) /
            // 100, clamped at 0. For example, 30 gives 70 / 100 = 0.7. At 0, `setTransparent` is
            // not called and alpha stays 1.0. A value over 100 clamps to alpha 0.
            int RmaterialTransparency = theMaterial.Transparency;
            if (RmaterialTransparency > 0)
            {
                float transparencyBase = 100f;
                _sceneHandlerDotNET.setTransparent(true);
                int use_RmatTransp = 100 - RmaterialTransparency;
                if (use_RmatTransp < 0)
                {
                    use_RmatTransp = 0;
                }
                myTransparency = use_RmatTransp / transparencyBase;
            }

            // The alpha computed above is passed as the fourth component of the diffuse color.
            _sceneHandlerDotNET.setDiffuseColor(myRedColor, myGreenColor, myBlueColor, myTransparency);

            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Builds a scene material from the map entry for this id. An id that is not in
        /// `_materialByIdMap` shows a message box and emits no material.
        /// </summary>
        private void importMaterialById(int theMaterialId)
        {
            // Id should already be registered

            if (_materialByIdMap.ContainsKey(theMaterialId))
            {
                Material revitMaterial = null;

                if (_materialByIdMap.TryGetValue(theMaterialId, out revitMaterial))
                {
                    handleSimpleMaterial_2012(revitMaterial);
                }
            }
            else
            {
                MessageBox.Show("Could not locate material by id!");
            }
        }

        /// <summary>
        /// Does the same conversion as `importMaterialById`, but for a material object passed in
        /// directly. Nothing is looked up in or added to `_materialByIdMap`.
        /// </summary>
        private void importMaterial(Material theMaterial)
        {
            handleSimpleMaterial_2012(theMaterial);
        }

        /// <summary>
        /// Sends one element to the right importer based on its runtime type and returns true on
        /// every path. Because the first matching branch wins, the order of the type tests decides
        /// which handling an element gets.
        /// </summary>
        private bool importElement(Autodesk.Revit.DB.Element elem)
        {
            // `Category` is read before any type test, so the element must have a category. The
            // link loop below filters out elements with a null `Category` before calling this
            // method.
            string categoryName = elem.Category.Name.ToString();
            // `ImportInstance`, `PointCloudInstance` and `ProjectLocation` elements return here
            // before any later type test can match them, and nothing is emitted for them.
            if (elem is ImportInstance) // for .skp imports as well as DWG (we just don't want DWG)
            {
                return true;
            }
            if (elem is PointCloudInstance)
            {
                return true;
            }
            else if (elem is ProjectLocation)
            {
                // we want to have tessellated in the ProjectLocation class (i.e. the MG engine)
                // so ignore this class

                return true;
            }
            else if (elem is Autodesk.Revit.DB.FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance famInst = elem as Autodesk.Revit.DB.FamilyInstance;

                // Skip Gutters/Soffits that are attached to roofs
                if (famInst.Category.Id == new ElementId(BuiltInCategory.OST_Gutter)
                        ||
                        famInst.Category.Id == new ElementId(BuiltInCategory.OST_Fascia))
                {
                    // A gutter or fascia is skipped only when it has a host whose category differs
                    // from the `ElementId` built just above. One with no host falls through and is
                    // imported normally.
                    Autodesk.Revit.DB.Element hostElem = famInst.Host;
                    if (hostElem != null
                            && hostElem.Category.Id != new ElementId((BuiltInCategory)(-2003400)))
                    {
                        return true;
                    }
                }

                // skip curtain wall mullions as we collect them from the owner below
                {
                    // Family instances hosted by a wall that has a curtain grid are skipped here.
                    // The Wall branch below imports a curtain grid's panel and mullion family
                    // instances directly.
                    Autodesk.Revit.DB.Element hostElem = famInst.Host;
                    if (hostElem != null && hostElem is Autodesk.Revit.DB.Wall
                            && (hostElem as Autodesk.Revit.DB.Wall).CurtainGrid != null)
                    {
                        return true;
                    }
                }
                
                importRevitElement_General(elem);
            }
            else if (elem is Autodesk.Revit.DB.Instance)
            {
                // For any other `Instance`, only a type that casts to `RevitLinkType` produces
                // output. Any other instance type emits nothing.
                Autodesk.Revit.DB.Instance rvtInstElem = elem as Autodesk.Revit.DB.Instance;

                // The type is looked up in the active UI document rather than in `elem.Document`.
                Document theDoc = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;

                Autodesk.Revit.DB.ElementId revit_link_id = elem.GetTypeId();
                Autodesk.Revit.DB.ElementType revit_link_type = theDoc.GetElement(revit_link_id) as Autodesk.Revit.DB.ElementType;

                //
                // Load the Revit link geometry as a prototype by loading the link ahead of time and exporting the internals
                // as prototype objects (freezing them from animation).
                // This only handles geometry (instancing).
                // Categories are restored as well, however material assignments will not be.
                //
                if (revit_link_type != null)
                {
                    Autodesk.Revit.DB.RevitLinkType rvtLinkType = revit_link_type as Autodesk.Revit.DB.RevitLinkType;
                    if (rvtLinkType != null)
                    {
                        // The link type's id names the prototype under the "Main" group. The
                        // linked content is built only the first time this id is seen, and later
                        // instances of the same link reuse it.
                        int linkTypeId = rvtLinkType.Id.IntegerValue;

                        if (!_sceneHandlerDotNET.hasPrototypeById("Main", linkTypeId))
                        {
                            // Everything that the recursive `importElement` calls emit between
                            // here and `endLinkObjectAsPrototype` goes into the prototype. The end
                            // call runs even when no open document matched, which leaves the
                            // prototype with nothing imported.
                            _sceneHandlerDotNET.beginLinkObject(0);
                            foreach (Autodesk.Revit.DB.Document doc in RevitGLApp.revitUIApplication.Application.Documents)
                            {
                                // The linked document is found among the open documents by
                                // comparing its `Title` with the link type's `Name`. Only the
                                // first match is used, because of the `break` that follows the
                                // import.
                                if (doc.Title.Equals(rvtLinkType.Name))
                                {
                                    // `materialsMap` refers to the same dictionary as
                                    // `_materialByIdMap`, so materials added here can later be
                                    // found by `importMaterialById`. An id that is already present
                                    // keeps its existing material.
                                    Dictionary<int, Autodesk.Revit.DB.Material> materialsMap = _materialByIdMap;

                                    {   //// export materials from target documents first.
                                        ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Materials);
                                        IList<Autodesk.Revit.DB.Element> matList = new FilteredElementCollector(doc).WherePasses(filter).ToElements();

                                        foreach (Autodesk.Revit.DB.Element rvtElem in matList)
                                        {
                                            Autodesk.Revit.DB.Material newRvtMat = rvtElem as Autodesk.Revit.DB.Material;
                                            if (newRvtMat != null)
                                            {
                                                int elemID = newRvtMat.Id.IntegerValue;
                                                if (!materialsMap.ContainsKey(elemID))
                                                {
                                                    materialsMap.Add(elemID, newRvtMat);
                                                }
                                            }
                                        }
                                    }

                                    // Walks all non-type elements of the linked document, skipping
                                    // those that `isRevitElementType` rejects and those with no
                                    // category. Each remaining element goes back through
                                    // `importElement`, so a nested link is handled the same way.
                                    FilteredElementIterator iter = new FilteredElementCollector(doc).WhereElementIsNotElementType().GetElementIterator();
                                    iter.Reset();
                                    while (iter.MoveNext())
                                    {
                                        Autodesk.Revit.DB.Element el = iter.Current;
                                        if (!isRevitElementType(el))
                                        {
                                            if (el.Category != null)
                                            {
                                                if (!importElement(el))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            }

                            string linkname = "";

                            _sceneHandlerDotNET.endLinkObjectAsPrototype("Main", linkTypeId, linkname);
                        }

                        // The transform's three basis vectors become the first three rows of the
                        // matrix and the scaled origin becomes the fourth row. The basis is not
                        // scaled. For example, an origin of (10, 0, 3) feet gives (3.048, 0,
                        // 0.9144).
                        Autodesk.Revit.DB.Transform myRevitTransform = rvtInstElem.GetTransform();
                        Autodesk.Revit.DB.XYZ l_vec = myRevitTransform.get_Basis(0);
                        Autodesk.Revit.DB.XYZ u_vec = myRevitTransform.get_Basis(1);
                        Autodesk.Revit.DB.XYZ n_vec = myRevitTransform.get_Basis(2);
                        Autodesk.Revit.DB.XYZ origin_vec = myRevitTransform.Origin;

                        string linkNodeName = "";
                        // The instance refers to the prototype by "Main" and `linkTypeId`, and is
                        // bracketed by `endLinkInstance`. One instance is emitted each time a link
                        // instance is seen, whether or not the prototype already existed.
                        _sceneHandlerDotNET.beginLinkInstance(0, "Main", linkTypeId, linkNodeName, linkNodeName);
                        // as this is a link, we need to translate from revit units (feet) to meters by multiplying by 0.3048
                        _sceneHandlerDotNET.setLinkInstanceMatrix(
                            (float)l_vec.X, (float)l_vec.Y, (float)l_vec.Z, 0f,
                            (float)u_vec.X, (float)u_vec.Y, (float)u_vec.Z, 0f,
                            (float)n_vec.X, (float)n_vec.Y, (float)n_vec.Z, 0f,
                            0.3048f * (float)origin_vec.X, 0.3048f * (float)origin_vec.Y, 0.3048f * (float)origin_vec.Z, 1f);
                        _sceneHandlerDotNET.endLinkInstance();
                    }
                }
            }
            else if (elem is Autodesk.Revit.DB.Floor)
            {
                // Floors go straight to the general importer, with no curtain-grid check.
                importRevitElement_General(elem);
            }
            else if (elem is Autodesk.Revit.DB.SpatialElement)
            {
                // spatial elements are not imported
            }
            else if (elem is Autodesk.Revit.DB.CurtainSystem)
            {
                // Only the curtain system's grid parts are imported: the panels and mullions of
                // all its grids are gathered into one `ElementSet`. The curtain system element
                // itself is never sent to the general importer.
                Autodesk.Revit.DB.CurtainSystem elemThatShouldBeCurtainwall = elem as Autodesk.Revit.DB.CurtainSystem;

                Autodesk.Revit.DB.CurtainGridSet theSet = elemThatShouldBeCurtainwall.CurtainGrids;
                // A null or empty grid set emits nothing for this system.
                if (theSet == null || theSet.Size == 0)
                {
                    // perhaps this is an unattached system
                    return true;
                }

                Document theDoc = elem.Document;

                // Ids that `GetElement` cannot resolve are skipped. Only members that are
                // `FamilyInstance` objects are imported; other member types are gathered but
                // dropped.
                ElementSet owned_elts = new ElementSet();
                foreach (Autodesk.Revit.DB.CurtainGrid cg in theSet)
                {
                    foreach (ElementId panelId in cg.GetPanelIds())
                    {
                        Autodesk.Revit.DB.Element panel = theDoc.GetElement(panelId);
                        if (panel != null)
                        {
                            owned_elts.Insert(panel);
                        }
                    }
                    foreach (ElementId panelId in cg.GetMullionIds())
                    {
                        Autodesk.Revit.DB.Element mullion = theDoc.GetElement(panelId);
                        if (mullion != null)
                        {
                            owned_elts.Insert(mullion);
                        }
                    }
                }

                //
                // Render all curtain system parts
                //
                foreach (Autodesk.Revit.DB.Element owned_elt in owned_elts)
                {
                    if (owned_elt is Autodesk.Revit.DB.FamilyInstance)
                    {
                        importRevitElement_General(owned_elt);
                    }
                }
            }
            else if (elem is Autodesk.Revit.DB.Wall)
            {
                Autodesk.Revit.DB.Wall elemThatShouldBeWall = elem as Autodesk.Revit.DB.Wall;

                // A wall with a curtain grid is imported as its panels and mullions only. A plain
                // wall goes to `importWallElement_2009`.
                if (elemThatShouldBeWall.CurtainGrid != null)
                {
                    Document theDoc = elem.Document;

                    Autodesk.Revit.DB.CurtainGrid cg = elemThatShouldBeWall.CurtainGrid;

                    ElementSet owned_elts = new ElementSet();
                    foreach (ElementId panelId in cg.GetPanelIds())
                    {
                        Autodesk.Revit.DB.Element panel = theDoc.GetElement(panelId);
                        if (panel != null)
                        {
                            owned_elts.Insert(panel);
                        }
                    }
                    foreach (ElementId panelId in cg.GetMullionIds())
                    {
                        Autodesk.Revit.DB.Element mullion = theDoc.GetElement(panelId);
                        if (mullion != null)
                        {
                            owned_elts.Insert(mullion);
                        }
                    }

                    //
                    // Render all curtain wall parts
                    //
                    foreach (Autodesk.Revit.DB.Element owned_elt in owned_elts)
                    {
                        if (owned_elt is Autodesk.Revit.DB.FamilyInstance)
                        {
                            importRevitElement_General(owned_elt);
                        }
                    }

                }
                else
                {
                    importWallElement_2009(elem);
                }
            }
            else if (elem is Autodesk.Revit.DB.FootPrintRoof)
            {
                Autodesk.Revit.DB.FootPrintRoof elemThatShouldBeRoof = elem as Autodesk.Revit.DB.FootPrintRoof;

                // A footprint roof with curtain grids is imported only as its grid panels and
                // mullions, not as the roof body. Without grids, the whole roof goes to the
                // general importer.
                bool hasCurtain = false;

                Autodesk.Revit.DB.CurtainGridSet curtainGridSet = elemThatShouldBeRoof.CurtainGrids;
                if (curtainGridSet != null && curtainGridSet.Size > 0)
                {
                    hasCurtain = true;
                }

                if (hasCurtain)
                {
                    Document theDoc = elem.Document;

                    ElementSet owned_elts = new ElementSet();
                    foreach (Autodesk.Revit.DB.CurtainGrid cg in curtainGridSet)
                    {
                        foreach (ElementId panelId in cg.GetPanelIds())
                        {
                            Autodesk.Revit.DB.Element panel = theDoc.GetElement(panelId);
                            if (panel != null)
                            {
                                owned_elts.Insert(panel);
                            }
                        }
                        foreach (ElementId panelId in cg.GetMullionIds())
                        {
                            Autodesk.Revit.DB.Element mullion = theDoc.GetElement(panelId);
                            if (mullion != null)
                            {
                                owned_elts.Insert(mullion);
                            }
                        }
                    }

                    //
                    // Render all curtain wall parts
                    //
                    foreach (Autodesk.Revit.DB.Element owned_elt in owned_elts)
                    {
                        if (owned_elt is Autodesk.Revit.DB.FamilyInstance)
                        {
                            importRevitElement_General(owned_elt);
                        }
                    }

                }
                else
                {
                    importRevitElement_General(elem);
                }
            }
            else if (elem is Autodesk.Revit.DB.ExtrusionRoof)
            {
                Autodesk.Revit.DB.ExtrusionRoof elemThatShouldBeRoof = elem as Autodesk.Revit.DB.ExtrusionRoof;

                // Same split as the footprint roof: with curtain grids only the grid parts are
                // imported, otherwise the whole roof is.
                bool hasCurtain = false;

                Autodesk.Revit.DB.CurtainGridSet curtainGridSet = elemThatShouldBeRoof.CurtainGrids;
                if (curtainGridSet != null && curtainGridSet.Size > 0)
                {
                    hasCurtain = true;
                }

                if (hasCurtain)
                {
                    Document theDoc = elem.Document;

                    ElementSet owned_elts = new ElementSet();
                    foreach (Autodesk.Revit.DB.CurtainGrid cg in curtainGridSet)
                    {
                        foreach (ElementId panelId in cg.GetPanelIds())
                        {
                            Autodesk.Revit.DB.Element panel = theDoc.GetElement(panelId);
                            if (panel != null)
                            {
                                owned_elts.Insert(panel);
                            }
                        }
                        foreach (ElementId panelId in cg.GetMullionIds())
                        {
                            Autodesk.Revit.DB.Element mullion = theDoc.GetElement(panelId);
                            if (mullion != null)
                            {
                                owned_elts.Insert(mullion);
                            }
                        }
                    }

                    //
                    // Render all curtain wall parts
                    //
                    foreach (Autodesk.Revit.DB.Element owned_elt in owned_elts)
                    {
                        if (owned_elt is Autodesk.Revit.DB.FamilyInstance)
                        {
                            importRevitElement_General(owned_elt);
                        }
                    }

                }
                else
                {
                    importRevitElement_General(elem);
                }
            }
            else
            {
                // Every type not matched above goes to the general importer.
                importRevitElement_General(elem);
            }

            return true;
        }

        /// <summary>
        /// Gets medium-detail geometry and wraps it in its own scene object containing one triangle
        /// mesh. No mesh is shared between elements. `extractGeometry_General` must run between
        /// `beginTriangleMesh` and `endTriangleMesh`, which are themselves nested inside the scene
        /// object. Null geometry emits nothing and still returns true.
        /// </summary>
        private bool importRevitElement_Unique(Autodesk.Revit.DB.Element elem)
        {
            Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            myOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;

            Autodesk.Revit.DB.GeometryElement geomElem = elem.get_Geometry(myOptions);

            if (null == geomElem)
            {
                // done - perhaps parameters indicate that geometry should not be generated
                return true;
            }

            //
            // Make a geode so that it can be individually materialized
            //

            string nodeName = "";
            _sceneHandlerDotNET.beginSceneObject(0, nodeName, nodeName);
            _sceneHandlerDotNET.beginTriangleMesh();

            extractGeometry_General(geomElem, false/*doDiffColor*/, null/*defMat*/, 0);
            _sceneHandlerDotNET.endTriangleMesh();

            _sceneHandlerDotNET.endSceneObject();

            return true;
        }

        /// <summary>
        /// An element that is not a `FamilyInstance` is imported exactly like
        /// `importRevitElement_Unique`. A family instance instead gets a scene object that attaches
        /// a mesh shared by its `FamilySymbol` and sets its own matrix.
        /// </summary>
        private bool importRevitElement_Instance(Autodesk.Revit.DB.Element elem)
        {
            Autodesk.Revit.DB.FamilyInstance famInst = elem as Autodesk.Revit.DB.FamilyInstance;

            if (null == famInst)
            {
                Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                myOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;

                Autodesk.Revit.DB.GeometryElement geomElem = elem.get_Geometry(myOptions);

                if (null == geomElem)
                {
                    // done - perhaps parameters indicate that geometry should not be generated
                    return true;
                }

                //
                // Make a geode so that it can be individually materialized
                //

                string nodeName = "";
                _sceneHandlerDotNET.beginSceneObject(0, nodeName, nodeName);
                _sceneHandlerDotNET.beginTriangleMesh();

                extractGeometry_General(geomElem, false/*doDiffColor*/, null/*defMat*/, 0);

                _sceneHandlerDotNET.endTriangleMesh();
                _sceneHandlerDotNET.endSceneObject();
            }
            else
            {
                //
                //  use prototype system
                //

                Autodesk.Revit.DB.FamilySymbol fs = famInst.Symbol;
                if (null == fs)
                {
                    // This is the only path in the method that returns false.
                    MessageBox.Show("importRevitElement_2009 - Could NOT find FamilySymbol for FamilyInstance");
                    return false;
                }

                // The prototype key is the symbol's element id, so every instance of one symbol
                // shares one mesh. For example, 20 instances of one door type build the mesh once
                // and attach it 20 times.
                int protoId = fs.Id.IntegerValue;

                Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                myOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;

                Autodesk.Revit.DB.GeometryElement geomElem = famInst.get_Geometry(myOptions);

                if (null == geomElem)
                {
                    // done - perhaps parameters indicate that geometry should not be generated
                    return true;
                }

                //
                // Make a geode so that it can be individually materialized
                //

                string nodeName = "";
                _sceneHandlerDotNET.beginSceneObject(0, nodeName, nodeName);

                // `extractInstanceGeometry_General` is called with `doClosed` set to true, and
                // only while a mesh is first being built. After building, the mesh is attached by
                // id in the same way as a reused prototype.
                if (_sceneHandlerDotNET.hasMeshById(protoId))
                {
                    //
                    // attach to the pre-existing prototype
                    // root has already done the translations.
                    //
                    _sceneHandlerDotNET.attachTriangleMeshById(protoId);
                }
                else
                {
                    //
                    // first instance - create a new prototype mesh
                    //
                    _sceneHandlerDotNET.beginTriangleMeshById(protoId);
                    extractInstanceGeometry_General(geomElem, false/*dodiffColor*/, null/*defMat*/, true/*doClosed*/, 0);
                    _sceneHandlerDotNET.endTriangleMeshById();

                    _sceneHandlerDotNET.attachTriangleMeshById(protoId);
                }

                // Counts the top-level geometry objects by walking the whole enumeration once. The
                // count then chooses which branch sets the matrix.
                IEnumerator<GeometryObject> gCounter = geomElem.GetEnumerator();
                int numGeo = 0;
                while (gCounter.MoveNext())
                {
                    numGeo++;
                }
                // With exactly one object, its transform is used only if it is a
                // `GeometryInstance`. Otherwise no matrix is set for this node.
                if (1 == numGeo)
                {
                    // sometimes there is an additional non-instance geometry mixed in with the instance - do not
                    // consider this - since we do not handle distinguishing the two types correctly
                    // see "Wood Rafter - 3x8-2x4-unclosed.rfa" which has both instance geometry and
                    // a separate non-instance piece of geometry (the 3x8 closed piece of geometry);

                    IEnumerator<GeometryObject> gitr = geomElem.GetEnumerator();
                    gitr.MoveNext();
                    Autodesk.Revit.DB.GeometryObject gb = gitr.Current;
                    if (gb is Autodesk.Revit.DB.GeometryInstance)
                    {
                        Autodesk.Revit.DB.Transform transform_ = (gb as Autodesk.Revit.DB.GeometryInstance).Transform;

                        Autodesk.Revit.DB.XYZ l_vec = transform_.get_Basis(0);
                        Autodesk.Revit.DB.XYZ u_vec = transform_.get_Basis(1);
                        Autodesk.Revit.DB.XYZ n_vec = transform_.get_Basis(2);
                        Autodesk.Revit.DB.XYZ origin_vec = transform_.Origin;

                        // Uses the same layout as the link matrix: basis vectors as rows without
                        // scaling, and the origin converted from feet by 0.3048.
                        _sceneHandlerDotNET.setMatrix(
                            (float)l_vec.X, (float)l_vec.Y, (float)l_vec.Z, 0f,
                            (float)u_vec.X, (float)u_vec.Y, (float)u_vec.Z, 0f,
                            (float)n_vec.X, (float)n_vec.Y, (float)n_vec.Z, 0f,
                            0.3048f * (float)origin_vec.X, 0.3048f * (float)origin_vec.Y, 0.3048f * (float)origin_vec.Z, 1f);
                    }
                }
                else if (numGeo > 0)
                {
                    // sometimes there is an additional non-instance geometry mixed in with the instance - do not
                    // consider this - since we do not handle distinguishing the two types correctly
                    // see "Wood Rafter - 3x8-2x4-unclosed.rfa" which has both instance geometry and
                    // a separate non-instance piece of geometry (the 3x8 closed piece of geometry);

                    bool doneFirstGeomObject = false;
                    // With several objects, the first `GeometryInstance` anywhere in the sequence
                    // supplies the matrix. Non-instance objects before it are passed over, later
                    // instances are ignored, and the loop still runs to the end. If there are no
                    // objects at all, no matrix is set.
                    IEnumerator<GeometryObject> gitr = geomElem.GetEnumerator();
                    while (gitr.MoveNext())
                    {
                        if (!doneFirstGeomObject)
                        {
                            Autodesk.Revit.DB.GeometryObject gb = gitr.Current;
                            if (gb is Autodesk.Revit.DB.GeometryInstance)
                            {
                                Autodesk.Revit.DB.Transform transform_ = (gb as Autodesk.Revit.DB.GeometryInstance).Transform;

                                Autodesk.Revit.DB.XYZ l_vec = transform_.get_Basis(0);
                                Autodesk.Revit.DB.XYZ u_vec = transform_.get_Basis(1);
                                Autodesk.Revit.DB.XYZ n_vec = transform_.get_Basis(2);
                                Autodesk.Revit.DB.XYZ origin_vec = transform_.Origin;

                                _sceneHandlerDotNET.setMatrix(
                                    (float)l_vec.X, (float)l_vec.Y, (float)l_vec.Z, 0f,
                                    (float)u_vec.X, (float)u_vec.Y, (float)u_vec.Z, 0f,
                                    (float)n_vec.X, (float)n_vec.Y, (float)n_vec.Z, 0f,
                                    0.3048f * (float)origin_vec.X, 0.3048f * (float)origin_vec.Y, 0.3048f * (float)origin_vec.Z, 1f);

                                doneFirstGeomObject = true;
                            }
                        }
                    }
                }

                // Closes the scene object opened at `beginSceneObject`, which every
                // family-instance path reaches once its geometry is non-null.
                _sceneHandlerDotNET.endSceneObject();
            }

            return true;
        }
    }
}
