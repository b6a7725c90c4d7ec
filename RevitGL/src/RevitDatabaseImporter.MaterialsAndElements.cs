/*
 * Turns Revit materials and elements into calls on the scene handler, and also holds two
 * diagnostic routines that show a material's rendering-asset properties in message boxes. Each
 * material becomes a flat diffuse color with alpha, bracketed by beginMaterial and endMaterial.
 * When only its integer id is known, the material is looked up in the shared _materialByIdMap.
 * importElement is the dispatcher: it skips links, point clouds and some hosted curtain parts,
 * expands the curtain grids of walls, roofs and curtain systems into their panels and mullions,
 * and sends the rest to importRevitElement_General or importWallElement_2009. A linked Revit model
 * is imported recursively once per link type as a named prototype, then placed per instance with a
 * transform. importRevitElement_Unique and importRevitElement_Instance wrap an element's geometry
 * in a scene object; the latter shares one mesh per family symbol and takes its placement from the
 * first GeometryInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace RevitGL
{
    /// <summary>
    /// This class extracts geometry out of a RevitDoc and sends it to the scenehandler class.
    /// Point-for-point all materials, colors, transparencies, triangle coordinates, normals, textures, textures coordinates
    /// etc are as they are in Revit. No changes are made here.
    /// </summary>
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Shows each top-level property of the material's rendering asset in message boxes, with
        /// one line per typed property plus counts of connected properties. Before the loop, the
        /// first connected property of generic_diffuse is handed to listAssetProperty_2014, and so
        /// is the first connected property of any property of an unlisted type. Output is flushed
        /// every 16 properties: count reaches 16 after the sixteenth, so 40 properties give boxes
        /// of 16, 16 and 8.
        /// </summary>
        private void listMaterialAssets_2014(Autodesk.Revit.DB.Material theMaterial)
        {
            // An appearance asset id that resolves to nothing, or to an element of another class,
            // becomes null through the as-cast and ends the method with no output.
            Autodesk.Revit.DB.AppearanceAssetElement theRenderingElem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId) as Autodesk.Revit.DB.AppearanceAssetElement;
            if (null == theRenderingElem)
                return;
            Autodesk.Revit.DB.Visual.Asset rendAss = theRenderingElem.GetRenderingAsset();
            if (null == rendAss)
                return;

            System.String message = "REVIT ASSET MATERIAL INFO: \n";
            // The asset's own connections are counted two ways, by list size and by
            // NumberOfConnectedProperties, and each count is written only when it is non-zero.
            IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps = rendAss.GetAllConnectedProperties();
            if (connProps.Count > 0)
                message += "rendAss Conn props List Size = " + connProps.Count.ToString() + " \n";
            if (rendAss.NumberOfConnectedProperties > 0)
                message += "rendAss Num conn props = " + rendAss.NumberOfConnectedProperties.ToString() + " \n";

            int count = 0;
            // Only the connection at index 0 of the diffuse entry is listed; any further
            // connections are not visited.
            Autodesk.Revit.DB.Visual.AssetProperty prop_diff = getAssetPropertyByName(rendAss, "generic_diffuse");
            if ((null != prop_diff) && (prop_diff.NumberOfConnectedProperties > 0))
            {
                listAssetProperty_2014(prop_diff.GetConnectedProperty(0));
            }

            // Walks the asset's properties by index from 0 to Size - 1. The type chain picks the
            // first matching branch, and most branches write Name = Value followed by the same two
            // connected-property counts.
            for (int i = 0; i < rendAss.Size; i++)
            {
                Autodesk.Revit.DB.Visual.AssetProperty assProp = rendAss[i];
                if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyString)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyString elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyString;
                    message += elem.Name + "= " + elem.Value.ToString() + "\r\n";;
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyInteger)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyInteger elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyInteger;
                    message += elem.Name + "= " + elem.Value.ToString() + "\r\n";
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyEnum)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyEnum elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyEnum;
                    message += elem.Name + "= " + elem.Value.ToString() + "\r\n";
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyDouble)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyDouble elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyDouble;
                    message += elem.Name + "= " + elem.Value.ToString() + "\r\n";
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyBoolean)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyBoolean elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyBoolean;
                    message += elem.Name + "= " + elem.Value.ToString() + "\r\n";
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyReference)
                {
                    // A reference has no single value, so this branch writes the count of names
                    // from getConnectedPropertiesNames and then the property name instead of Name
                    // = Value.
                    Autodesk.Revit.DB.Visual.AssetPropertyReference elem = assProp as Autodesk.Revit.DB.Visual.AssetPropertyReference;
                    message += "Is AssetPropertyReference \n";
                    IList<System.String> connNames = getConnectedPropertiesNames(elem);
                    message += "Num conn props = " + connNames.Count.ToString() + " \n";
                    message += elem.Name + " \n";
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = elem.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (elem.NumberOfConnectedProperties > 0)
                        message += "Num conn props = " + elem.NumberOfConnectedProperties.ToString() + " \n";
                }
                else if (assProp is Autodesk.Revit.DB.Visual.AssetPropertyDoubleArray4d)
                {
                    // Four-component double properties only get a fixed marker line; neither their
                    // values nor their connections are written.
                    message += "MARLOW HERE IT IS: \n";
                }
                else
                {
                    // catch OTHER CASES HERE
                    message += assProp.Name + assProp.ToString() + "OTHER TYPE \r\n";

                    // Properties of unlisted types get their connection counts, and when one
                    // exists only its first connected property is passed on to
                    // listAssetProperty_2014.
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps2 = assProp.GetAllConnectedProperties();
                    if (connProps2.Count > 0)
                        message += "Conn props List Size = " + connProps2.Count.ToString() + " \n";
                    if (assProp.NumberOfConnectedProperties > 0)
                    {
                        message += "Num conn props = " + assProp.NumberOfConnectedProperties.ToString() + " \n";
                        listAssetProperty_2014(assProp.GetConnectedProperty(0));
                    }
                }
                // count tracks the properties in the current box, not the total; after the
                // sixteenth it shows the box and restarts with a new header.
                count++;
                if (count > 15)
                {
                    System.Windows.Forms.MessageBox.Show(message);
                    message = "MAT LIST: \n";
                    count = 0;
                }
            }
            // Shows the remainder, so at least one box appears whenever a rendering asset exists,
            // even if it has no properties.
            System.Windows.Forms.MessageBox.Show(message);
        }

        /// <summary>
        /// Returns the first connected property of theAssetProp whose Name equals theName by
        /// case-sensitive string equality. A null input, null entries and no match all yield null,
        /// and when two connections share a name the lower index wins.
        /// </summary>
        private Autodesk.Revit.DB.Visual.AssetProperty getConnectedPropertyByName(Autodesk.Revit.DB.Visual.AssetProperty theAssetProp, string theName)
        {
            if (theAssetProp == null)
                return null;
            Autodesk.Revit.DB.Visual.AssetProperty desiredProperty = null;
            IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps = theAssetProp.GetAllConnectedProperties();
            for (int j = 0; j < connProps.Count; j++)
            {
                Autodesk.Revit.DB.Visual.AssetProperty prop = connProps[j];
                if (prop != null)
                {
                    if (prop.Name == theName)
                    {
                        desiredProperty = prop;
                        break;
                    }
                }
            }
            return desiredProperty;
        }

        /// <summary>
        /// Diagnostic for a material's diffuse texture that continues only when BaseSchema is a
        /// string property whose value is exactly GenericSchema. For such materials it looks for a
        /// UnifiedBitmapSchema connection on the generic_diffuse four-component value. If that
        /// connection is an Asset, it shows the asset's name, size, connection count and
        /// unifiedbitmap_Bitmap path; a missing connection shows a box saying so.
        /// </summary>
        private void listGenericSchemaEC_2014(Autodesk.Revit.DB.Material theMaterial)
        {
            Autodesk.Revit.DB.AppearanceAssetElement theRenderingElem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId) as Autodesk.Revit.DB.AppearanceAssetElement;
            if (null == theRenderingElem)
                return;
            Autodesk.Revit.DB.Visual.Asset rendAss = theRenderingElem.GetRenderingAsset();
            if (null == rendAss)
                return;
            // This box appears for every material that has a rendering asset, before the schema
            // test filters anything out.
            System.Windows.Forms.MessageBox.Show(rendAss.LibraryName);




            Autodesk.Revit.DB.Visual.AssetProperty baseSchemaAP = getAssetPropertyByName(rendAss, "BaseSchema");
            if (null == baseSchemaAP)
                return;
            Autodesk.Revit.DB.Visual.AssetPropertyString prop_schemaStr;
            // A BaseSchema that is not a string property, or whose string is anything other than
            // GenericSchema, ends the method after the library-name box.
            Autodesk.Revit.DB.Visual.AssetPropertyString prop_schemaString = baseSchemaAP as Autodesk.Revit.DB.Visual.AssetPropertyString;
            if (null != prop_schemaString)
            {
                if (prop_schemaString.Value == "GenericSchema")
                    prop_schemaStr = prop_schemaString;
                else
                    return;
            }
            else
                return;





            Autodesk.Revit.DB.Visual.AssetProperty prop_diff = getAssetPropertyByName(rendAss, "generic_diffuse");
            if (null != prop_diff)
            {
                // Only a four-component double property is searched for a bitmap; a diffuse
                // property of any other type skips the bitmap report entirely.
                Autodesk.Revit.DB.Visual.AssetPropertyDoubleArray4d prop_dpa4d = prop_diff as Autodesk.Revit.DB.Visual.AssetPropertyDoubleArray4d;
                if (null != prop_dpa4d)
                {
                    Autodesk.Revit.DB.Visual.AssetProperty prop_unified_bitmap = getConnectedPropertyByName(prop_dpa4d, "UnifiedBitmapSchema");
                    if (null != prop_unified_bitmap)
                    {
                        // A connection that exists but is not an Asset produces no box at all, not
                        // even the null message, which appears only when no connection of that
                        // name is found.
                        Autodesk.Revit.DB.Visual.Asset net_unified_asset = prop_unified_bitmap as Autodesk.Revit.DB.Visual.Asset;
                        if (null != net_unified_asset)
                        {
                            System.String message2 = "UnifiedBitmapPropAsAsset \n";
                            message2 += "Name is = " + net_unified_asset.Name.ToString() + " \n";
                            message2 += "Size is = " + net_unified_asset.Size.ToString() + " \n";
                            IList<Autodesk.Revit.DB.Visual.AssetProperty> connProps = net_unified_asset.GetAllConnectedProperties();
                            message2 += "Num conn props = " + connProps.Count.ToString() + " \n";
                            // The bitmap path is read from the connected asset, not from the
                            // material's rendering asset, and the TP= line is added only when it
                            // is a string property.
                            Autodesk.Revit.DB.Visual.AssetProperty file_PATH_uni = getAssetPropertyByName(net_unified_asset, "unifiedbitmap_Bitmap");
                            if (null != file_PATH_uni)
                            {
                                Autodesk.Revit.DB.Visual.AssetPropertyString fp_uni2 = file_PATH_uni as Autodesk.Revit.DB.Visual.AssetPropertyString;
                                if (null != fp_uni2)
                                {
                                    System.String filePath2 = fp_uni2.Value;
                                    message2 += "TP=" + filePath2 + " \n";
                                }
                            }
                            System.Windows.Forms.MessageBox.Show(message2);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("UnifiedBitmapProp is null!");
                    }
                    IList<double> asDoublesList = prop_dpa4d.GetValueAsDoubles();
                    if (asDoublesList.Count == 4)
                    {
                        int i = theMaterial.Id.IntegerValue;
                    }
                }
            }
        }

        /// <summary>
        /// Optimized for SPEED not for photorealism and usually some fallback for complicated
        /// materials.
        /// </summary>
        private void handleSimpleMaterial_2012(Autodesk.Revit.DB.Material theMaterial)
        {
            // Emits one material under its Revit integer id in the order beginMaterial, optional
            // setTransparent, setDiffuseColor, endMaterial, so the color is set while the material
            // is open. Byte channels 0..255 are divided by 255, so a red of 128 becomes about
            // 0.502.
            int materialId = theMaterial.Id.IntegerValue;
            _sceneHandlerDotNET.beginMaterial(materialId);
            float normalDivisor = 255.0f;

            float colorRed = ((float)theMaterial.Color.Red) / normalDivisor;
            float colorGreen = ((float)theMaterial.Color.Green) / normalDivisor;
            float colorBlue = ((float)theMaterial.Color.Blue) / normalDivisor;
            float colorAlpha = 1.0f;
            // Revit transparency is a percentage from 0, opaque, to 100, clear, and is inverted
            // into alpha: 30 gives 70 / 100 = 0.7, and any value above 100 clamps alpha to 0. At 0
            // the material keeps alpha 1 and setTransparent is not called.
            int materialTransparency = theMaterial.Transparency;
            if (materialTransparency > 0)
            {
                float normalDivisor2 = 100.0f;
                _sceneHandlerDotNET.setTransparent(true);
                int amt2 = 100 - materialTransparency;
                if (amt2 < 0)
                    amt2 = 0;
                colorAlpha = ((float)amt2) / normalDivisor2;
            }
            _sceneHandlerDotNET.setDiffuseColor(colorRed, colorGreen, colorBlue, colorAlpha);
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Imports a material known only by id from _materialByIdMap, which the link branch of
        /// importElement fills with the materials of linked documents. An id that is not in the map
        /// produces a message box and no material.
        /// </summary>
        private void importMaterialById(int theMaterialId)
        {
            if (_materialByIdMap.ContainsKey(theMaterialId))
            {
                Autodesk.Revit.DB.Material theMaterial = null;
                if (_materialByIdMap.TryGetValue(theMaterialId, out theMaterial))
                {
                    handleSimpleMaterial_2012(theMaterial);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Could not locate material by id!");
            }
        }

        /// <summary>
        /// Same output as importMaterialById, but for a material already in hand, so no map lookup
        /// is involved.
        /// </summary>
        private void importMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            handleSimpleMaterial_2012(theMaterial);
        }

        // Returns True if okay so far.
        private bool importElement(Autodesk.Revit.DB.Element elem)
        {
            // Dispatches one element by its runtime type in a fixed order: ImportInstance,
            // PointCloudInstance and FamilyInstance are tested before the broader Instance test
            // that handles linked models, and anything unmatched falls to
            // importRevitElement_General. Every return in this method yields true, so the okSoFar
            // loop in the link branch only stops when its iterator ends or an exception escapes.
            String catname = elem.Category.Name.ToString();

            // Testing to see if we are dealing with linked elements.
            if (elem is ImportInstance)
            { // It is a Link!
                // We deal with them elsewhere
                return true;
            }
            else if (elem is PointCloudInstance)
            {
                // Do not draw as it is just Ugly.
                return true;
            }
            else if (elem is ProjectLocation)
            {
                // Links, point clouds and project locations all return true with nothing emitted.
                return true;
            }
            else if (elem is FamilyInstance)
            {
                FamilyInstance fi = elem as FamilyInstance;

                // Curtain panels and mullions that have a host other than a mass are skipped,
                // because the Wall, CurtainSystem, FootPrintRoof and ExtrusionRoof branches below
                // emit panels and mullions while walking their own curtain grids. Parts with no
                // host, or with a mass host, go on to the next check.
                if ((fi.Category.Id == new ElementId(BuiltInCategory.OST_CurtainWallMullions)) ||
                    (fi.Category.Id == new ElementId(BuiltInCategory.OST_CurtainWallPanels)))
                {
                    Element hostitem = fi.Host;

                    if ((null != hostitem)
                        && (hostitem.Category.Id != new ElementId(BuiltInCategory.OST_Mass)))
                    {
                        return true;
                    }
                }
                // This skips any family instance whose host wall has a curtain grid, whatever its
                // category; the Wall branch imports only the grid's panels and mullions that are
                // FamilyInstances.
                Element theElemHost = fi.Host;
                if ((null != theElemHost) && (theElemHost is Wall) && (null != (theElemHost as Wall).CurtainGrid))
                {
                    return true;
                }
                importRevitElement_General(elem);
            }//end of Instances
            else if (elem is Autodesk.Revit.DB.Instance)
            {
                // Linked Revit model.
                Autodesk.Revit.DB.Instance theInstance = elem as Autodesk.Revit.DB.Instance;
                // The type id is resolved in the active UI document rather than in elem.Document,
                // and only a RevitLinkType continues to the link import.
                Autodesk.Revit.DB.Document doc = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;
                ElementId typeId = elem.GetTypeId();
                ElementType theType = doc.GetElement(typeId) as ElementType;
                if (null != theType)
                {
                    RevitLinkType theLinkType = theType as RevitLinkType;
                    if (null != theLinkType)
                    {
                        int linkTypeId = theLinkType.Id.IntegerValue;
                        // Each link type is converted only once, into the prototype keyed by
                        // "Main" and its integer id; later instances of the same link go straight
                        // to placement.
                        if (!_sceneHandlerDotNET.hasPrototypeById("Main", linkTypeId))
                        {
                            // The recursive imports of the linked document's elements all run
                            // between beginLinkObject and endLinkObjectAsPrototype.
                            _sceneHandlerDotNET.beginLinkObject(0);
                            // The linked document is the open document whose Title equals the link
                            // type's Name exactly; the first match is imported and the break ends
                            // the search. If no document matches, the prototype is still closed
                            // with nothing emitted inside it.
                            foreach (Autodesk.Revit.DB.Document linkDoc in RevitGLApp.revitUIApplication.Application.Documents)
                            {
                                if (linkDoc.Title.Equals(theLinkType.Name))
                                {
                                    // Linked materials go into _materialByIdMap before any linked
                                    // element is imported, so their ids can be resolved by
                                    // importMaterialById. An id that is already in the map keeps
                                    // its earlier material.
                                    ElementCategoryFilter matFilter = new ElementCategoryFilter(BuiltInCategory.OST_Materials);
                                    foreach (Element matElem in new FilteredElementCollector(linkDoc).WherePasses(matFilter).ToElements())
                                    {
                                        Autodesk.Revit.DB.Material linkMaterial = matElem as Autodesk.Revit.DB.Material;
                                        if (null != linkMaterial)
                                        {
                                            int linkMaterialId = linkMaterial.Id.IntegerValue;
                                            if (!_materialByIdMap.ContainsKey(linkMaterialId))
                                                _materialByIdMap.Add(linkMaterialId, linkMaterial);
                                        }
                                    }
                                    // Only non-type elements are visited. Element types and
                                    // elements without a category are skipped, and each remaining
                                    // element goes through importElement, which recurses again for
                                    // nested linked instances.
                                    FilteredElementIterator linkIter = new FilteredElementCollector(linkDoc).WhereElementIsNotElementType().GetElementIterator();
                                    linkIter.Reset();
                                    bool okSoFar = true;
                                    while (okSoFar && linkIter.MoveNext())
                                    {
                                        Element linkElem = linkIter.Current;
                                        if (!isRevitElementType(linkElem) && (null != linkElem.Category))
                                            okSoFar = importElement(linkElem);
                                    }
                                    break;
                                }
                            }
                            String proto_descr = "";
                            _sceneHandlerDotNET.endLinkObjectAsPrototype("Main", linkTypeId, proto_descr);
                        }
                        // The instance transform is sent as a 4x4 matrix: the three basis vectors
                        // fill the first three rows with 0 in the last column, and the origin
                        // fills the fourth row with 1. Only the origin is scaled by 0.3048, from
                        // Revit's internal feet to meters, so X = 10 ft becomes 3.048; the basis
                        // vectors stay unscaled.
                        Autodesk.Revit.DB.Transform theXForm = theInstance.GetTransform();
                        Autodesk.Revit.DB.XYZ b0 = theXForm.get_Basis(0);
                        Autodesk.Revit.DB.XYZ b1 = theXForm.get_Basis(1);
                        Autodesk.Revit.DB.XYZ b2 = theXForm.get_Basis(2);
                        Autodesk.Revit.DB.XYZ o = theXForm.Origin;

                        String link_name = "";
                        // The placement refers to the prototype by the same "Main" and linkTypeId
                        // used when it was built, with the matrix set between beginLinkInstance
                        // and endLinkInstance.
                        _sceneHandlerDotNET.beginLinkInstance(0, "Main", linkTypeId, link_name, link_name);
                        _sceneHandlerDotNET.setLinkInstanceMatrix(
                            (float)b0.X, (float)b0.Y, (float)b0.Z, 0.0f,
                            (float)b1.X, (float)b1.Y, (float)b1.Z, 0.0f,
                            (float)b2.X, (float)b2.Y, (float)b2.Z, 0.0f,
                            0.3048f * (float)o.X, 0.3048f * (float)o.Y, 0.3048f * (float)o.Z, 1.0f);
                        _sceneHandlerDotNET.endLinkInstance();
                    }
                }
            }
            else if (elem is Floor)
            {
                importRevitElement_General(elem);
            }
            else if (elem is SpatialElement)
            {
                // ignore?
            }
            else if (elem is CurtainSystem)
            {
                // A curtain system is emitted only through its grids. Panels and mullions from
                // every grid are gathered into one ElementSet, and then only its FamilyInstance
                // members are imported. A null or empty grid set emits nothing for the system.
                CurtainGridSet theCGSet = (elem as CurtainSystem).CurtainGrids;
                if ((null == theCGSet) || (0 == theCGSet.Size))
                {
                    return true;
                }
                Autodesk.Revit.DB.Document doc = elem.Document;

                // Ids that no longer resolve to an element are dropped by the null checks before
                // insertion.
                Autodesk.Revit.DB.ElementSet new_col = new ElementSet();

                foreach (CurtainGrid theCG in theCGSet)
                {
                    foreach (ElementId id in theCG.GetPanelIds())
                    {
                        Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                        if (null != theElem)
                            new_col.Insert(theElem);
                    }
                    foreach (ElementId id in theCG.GetMullionIds())
                    {
                        Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                        if (null != theElem)
                            new_col.Insert(theElem);
                    }
                }
                foreach (Element new_elem in new_col)
                {
                    if (new_elem is FamilyInstance)
                    {
                        importRevitElement_General(new_elem);
                    }
                }
            }
            else if (elem is Wall)
            {
                // A wall with a curtain grid is drawn only as the grid's FamilyInstance panels and
                // mullions, and the wall's own geometry is not imported. Walls without a grid go
                // to importWallElement_2009.
                if ((elem as Wall).CurtainGrid != null)
                {
                    Autodesk.Revit.DB.Document doc = elem.Document;

                    CurtainGrid theCG = (elem as Wall).CurtainGrid;

                    Autodesk.Revit.DB.ElementSet new_col = new ElementSet();

                    foreach (ElementId id in theCG.GetPanelIds())
                    {
                        Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                        if (null != theElem)
                            new_col.Insert(theElem);
                    }
                    foreach (ElementId id in theCG.GetMullionIds())
                    {
                        Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                        if (null != theElem)
                            new_col.Insert(theElem);
                    }
                    foreach (Element new_elem in new_col)
                    {
                        if (new_elem is FamilyInstance)
                        {
                            importRevitElement_General(new_elem);
                        }
                    }
                }
                else
                {
                    importWallElement_2009(elem);
                }

            }
            else if (elem is FootPrintRoof)
            {

                FootPrintRoof rf = elem as FootPrintRoof;
                bool aux = false;

                // A footprint roof with at least one curtain grid is drawn only as its grids'
                // FamilyInstance panels and mullions, as curtain systems are; a null or empty grid
                // set sends the roof itself to the general importer.
                CurtainGridSet theCGSet = rf.CurtainGrids;

                if ((null != theCGSet) && (theCGSet.Size > 0))
                {
                    aux = true;
                }

                if (aux)
                {
                    Autodesk.Revit.DB.Document doc = elem.Document;

                    Autodesk.Revit.DB.ElementSet new_col = new ElementSet();
                    foreach (CurtainGrid theCG in theCGSet)
                    {
                        foreach (ElementId id in theCG.GetPanelIds())
                        {
                            Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                            if (null != theElem)
                                new_col.Insert(theElem);
                        }
                        foreach (ElementId id in theCG.GetMullionIds())
                        {
                            Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                            if (null != theElem)
                                new_col.Insert(theElem);
                        }
                    }
                    foreach (Element new_elem in new_col)
                    {
                        if (new_elem is FamilyInstance)
                        {
                            importRevitElement_General(new_elem);
                        }
                    }
                }
                else
                {
                    importRevitElement_General(elem);
                }
            }
            else if (elem is ExtrusionRoof)
            {
                ExtrusionRoof rf = elem as ExtrusionRoof;
                bool aux = false;

                // Same rule as for footprint roofs: the grid parts when CurtainGrids has entries,
                // otherwise the roof's own geometry through importRevitElement_General.
                CurtainGridSet theCGSet = rf.CurtainGrids;

                if ((null != theCGSet) && (theCGSet.Size > 0))
                {
                    aux = true;
                }

                if (aux)
                {
                    Autodesk.Revit.DB.Document doc = elem.Document;

                    Autodesk.Revit.DB.ElementSet new_col = new ElementSet();
                    foreach (CurtainGrid theCG in theCGSet)
                    {
                        foreach (ElementId id in theCG.GetPanelIds())
                        {
                            Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                            if (null != theElem)
                                new_col.Insert(theElem);
                        }
                        foreach (ElementId id in theCG.GetMullionIds())
                        {
                            Autodesk.Revit.DB.Element theElem = doc.GetElement(id);
                            if (null != theElem)
                                new_col.Insert(theElem);
                        }
                    }
                    foreach (Element new_elem in new_col)
                    {
                        if (new_elem is FamilyInstance)
                        {
                            importRevitElement_General(new_elem);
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
                // Catch rest of cases here. ( default. )
                importRevitElement_General(elem);
            }
           // Reached by every branch that does not return earlier, including the SpatialElement
           // branch, which emits nothing.
           return true;
        }

        /// <summary>
        /// Emits an element as one standalone scene object holding a single triangle mesh, built by
        /// extractGeometry_General from its Medium-detail geometry. When get_Geometry returns null,
        /// the method returns true before beginSceneObject, so the begin and end calls stay paired.
        /// </summary>
        private bool importRevitElement_Unique(Autodesk.Revit.DB.Element elem)
        {
            Autodesk.Revit.DB.Options op = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            op.DetailLevel = ViewDetailLevel.Medium;
            GeometryElement ge = elem.get_Geometry(op);

            if (null == ge)
                return true;
            String inst_name = "";

            String descr = "";
            _sceneHandlerDotNET.beginSceneObject(0, inst_name, descr);
            _sceneHandlerDotNET.beginTriangleMesh();
            extractGeometry_General(ge, false, null, 0);
            _sceneHandlerDotNET.endTriangleMesh();
            _sceneHandlerDotNET.endSceneObject();
            return true;
        }

        /// <summary>
        /// Emits an element as a scene object. Elements that are not FamilyInstances get a mesh
        /// built in place, as in importRevitElement_Unique. A FamilyInstance shares one mesh per
        /// FamilySymbol id: the first instance of a symbol builds and registers the mesh, later
        /// instances only attach it, and each instance gets its own matrix.
        /// </summary>
        private bool importRevitElement_Instance(Autodesk.Revit.DB.Element elem)
        {
            FamilyInstance inst = elem as FamilyInstance;
            if (null == inst)
            {
                // Generic Model like wall stairs etc.
                Autodesk.Revit.DB.Options op = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                op.DetailLevel = ViewDetailLevel.Medium;
                GeometryElement ge = elem.get_Geometry(op);

                if (null == ge)
                    return true;

                String inst_name = "";

                String descr = "";
                _sceneHandlerDotNET.beginSceneObject(0, inst_name, descr);
                _sceneHandlerDotNET.beginTriangleMesh();
                extractGeometry_General(ge, false, null, 0);
                _sceneHandlerDotNET.endTriangleMesh();
                _sceneHandlerDotNET.endSceneObject();
            }
            else
            {
                // Instanced Element:
                Autodesk.Revit.DB.FamilySymbol symb = inst.Symbol;

                // A missing symbol is the only path that returns false, and it is reported before
                // any scene object is opened.
                if (null == symb)
                {
                    MessageBox.Show("importRevitElement_2009 - Could NOT find FamilySymbol for FamilyInstance");
                    return false;
                }

                int proto_id = symb.Id.IntegerValue;

                Autodesk.Revit.DB.Options op = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                op.DetailLevel = ViewDetailLevel.Medium;
                // The geometry is fetched even when the mesh already exists, because the placement
                // matrix below is read from it.
                GeometryElement ge = elem.get_Geometry(op);

                if (null == ge)
                    return true;

                String inst_name = "";

                String descr = "";

                _sceneHandlerDotNET.beginSceneObject(0, inst_name, descr);
                // Keyed by the symbol's integer id, so every instance of one symbol reuses the
                // geometry of whichever instance was imported first. A new mesh is built while
                // this scene object is open and is then attached to it.
                if (_sceneHandlerDotNET.hasMeshById(proto_id))
                {
                    _sceneHandlerDotNET.attachTriangleMeshById(proto_id);
                }
                else
                {
                    _sceneHandlerDotNET.beginTriangleMeshById(proto_id);
                    extractInstanceGeometry_General(ge, false, null, true, 0);
                    _sceneHandlerDotNET.endTriangleMeshById();
                    _sceneHandlerDotNET.attachTriangleMeshById(proto_id);
                }



                //To get the appropriate matrix, we need to extract the Transform element from the GeometryInstance
                //a GeometryElement
                int count = 0;
                // Top-level geometry objects are counted to choose the source of the matrix. With
                // exactly one object, it is used only if it is a GeometryInstance. With several,
                // the first GeometryInstance in enumeration order supplies the matrix and later
                // ones are ignored. With none, or with no GeometryInstance, setMatrix is not
                // called.
                System.Collections.IEnumerator geit = ge.GetEnumerator();
                while (geit.MoveNext())
                {
                    count++;
                }
                if (count == 1)
                {
                    geit = ge.GetEnumerator();
                    geit.MoveNext();
                    Autodesk.Revit.DB.GeometryObject instObj2 = (Autodesk.Revit.DB.GeometryObject)geit.Current;
                    if (instObj2 is Autodesk.Revit.DB.GeometryInstance)
                    {
                        Autodesk.Revit.DB.Transform theXForm = ((Autodesk.Revit.DB.GeometryInstance)instObj2).Transform;

                        Autodesk.Revit.DB.XYZ b0 = theXForm.get_Basis(0);
                        Autodesk.Revit.DB.XYZ b1 = theXForm.get_Basis(1);
                        Autodesk.Revit.DB.XYZ b2 = theXForm.get_Basis(2);
                        Autodesk.Revit.DB.XYZ o = theXForm.Origin;

                        // Same layout as the link-instance matrix: basis vectors as rows, and the
                        // origin in feet scaled by 0.3048 into the fourth row.
                        _sceneHandlerDotNET.setMatrix(
                            (float)b0.X, (float)b0.Y, (float)b0.Z, 0.0f,
                            (float)b1.X, (float)b1.Y, (float)b1.Z, 0.0f,
                            (float)b2.X, (float)b2.Y, (float)b2.Z, 0.0f,
                            0.3048f * (float)o.X, 0.3048f * (float)o.Y, 0.3048f * (float)o.Z, 1.0f);

                    }
                }
                else if (count > 0)
                {
                    bool no_hit_yet = true;
                    System.Collections.IEnumerator geit2 = ge.GetEnumerator();
                    while (geit2.MoveNext())
                    {
                        if (no_hit_yet)
                        {

                            Autodesk.Revit.DB.GeometryObject instObj3 = (Autodesk.Revit.DB.GeometryObject)geit2.Current;
                            if (instObj3 is Autodesk.Revit.DB.GeometryInstance)
                            {
                                Autodesk.Revit.DB.Transform theXForm = ((Autodesk.Revit.DB.GeometryInstance)instObj3).Transform;

                                Autodesk.Revit.DB.XYZ b0 = theXForm.get_Basis(0);
                                Autodesk.Revit.DB.XYZ b1 = theXForm.get_Basis(1);
                                Autodesk.Revit.DB.XYZ b2 = theXForm.get_Basis(2);
                                Autodesk.Revit.DB.XYZ o = theXForm.Origin;

                                _sceneHandlerDotNET.setMatrix(
                                    (float)b0.X, (float)b0.Y, (float)b0.Z, 0.0f,
                                    (float)b1.X, (float)b1.Y, (float)b1.Z, 0.0f,
                                    (float)b2.X, (float)b2.Y, (float)b2.Z, 0.0f,
                                    0.3048f * (float)o.X, 0.3048f * (float)o.Y, 0.3048f * (float)o.Z, 1.0f);

                                no_hit_yet = false;

                            }
                        }
                    }
                }
                // Closes the scene object opened above on every path that passed the geometry
                // check; the early returns all happen before beginSceneObject.
                _sceneHandlerDotNET.endSceneObject();
            }
            return true;
        }
    }
}
