/*
 * Converts a Revit material's render appearance into material calls on the scene handler, and
 * shows the contents of appearance assets in modal message boxes. Each handle* method opens a
 * material with beginMaterial, using the element id. It then finds the material's public
 * RenderAppearance property through reflection and, when that property holds an Asset, reads named
 * values through the Asset type's string-indexed properties using the get*ParameterByName helpers.
 * A usable texture file name becomes a diffuse texture; otherwise the first three color entries
 * become the diffuse color. The print* methods only build and show text, and every handler shows
 * its summary box before calling endMaterial.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using daltaRio;
using Autodesk.Revit.DB;
using Autodesk.Revit.Utility;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

using ThirdPartyTools;


namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {

        /// <summary>
        /// Reads the diffuse color from generic_diffuse and the texture path and real-world scale
        /// from a sub-asset, then sends either a texture with its scale or a color to the scene
        /// handler. It also stores the scale in a MaterialProperties filed under the material id.
        /// materialUIName reaches only the bump map lookup, where it becomes
        /// "&lt;name&gt;_generic_bump_map".
        /// </summary>
        private void handleGenericMaterial_2012(Autodesk.Revit.DB.Material theMaterial, string materialUIName)
        {
            // The element id, as an int, keys both the scene material and the entry added to
            // _materialPropertiesByIdMap, which keeps the two matched by id.
            int matId = theMaterial.Id.IntegerValue;
            // The setDiffuse* calls below pass no id, so this call is their only link to the
            // material. endMaterial at the bottom pairs with it whether or not any appearance data
            // is found, unless an exception escapes first.
            _sceneHandlerDotNET.beginMaterial(matId);


            // The summary text holds only the id and name here; it is shown in a modal box just
            // before endMaterial.
            String myString = "handleGenericMaterial_2012: \n";
            myString += "Material Id: ";
            myString += theMaterial.Id.IntegerValue;
            myString += "\n";

            myString += "Material Name: ";
            myString += theMaterial.Name;
            myString += "\n";


            // The property is found by name at run time rather than bound at compile time. If the
            // runtime type has no public property named RenderAppearance, no values are set and
            // the method only begins and ends the material.
            Type theType = theMaterial.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {
                    // The loop visits every public property of the material but does work only for
                    // this one name.
                    if (property.Name == "RenderAppearance")
                    {
                        // A null index list reads the property as an ordinary, non-indexed
                        // property. When the material has no appearance, or the value is not an
                        // Asset, the is-test below skips all extraction.
                        object propertyValue = property.GetValue(theMaterial, null);

                        if (propertyValue is Asset)
                        {

                            // The as-cast cannot yield null here because the is-test above has
                            // already passed.
                            Asset propertyValueAsAsset = propertyValue as Asset;

                            // Reflection is used again, this time on the Asset's runtime type, so
                            // that its indexers can be reached as PropertyInfo objects and passed
                            // to the lookup helpers.
                            Type assetType = propertyValueAsAsset.GetType();

                            // The public properties of the Asset type include its indexers. Only
                            // properties with index parameters pass the check below. Each
                            // string-typed index parameter triggers one full extraction pass, in
                            // which propFromAsset is the indexer the helpers call with a name.
                            PropertyInfo[] propertiesForAsset = assetType.GetProperties();

                            //By Property:
                            foreach (PropertyInfo propFromAsset in propertiesForAsset)
                            {
                                if (null != propFromAsset)
                                {


                                    // Ordinary properties return an empty array here and are
                                    // skipped, so only indexers reach the inner loop.
                                    ParameterInfo[] parameters = propFromAsset.GetIndexParameters();

                                    if (0 != parameters.Length)
                                    {
                                        foreach (ParameterInfo paramFromProp in parameters)
                                        {
                                            // Indexers that take an int are passed over. Only a
                                            // string-indexed property lets the helpers look values
                                            // up by schema names such as generic_diffuse.
                                            if (paramFromProp.ParameterType == typeof(System.String))
                                            {

                                                // Each pass creates a new MaterialProperties. Here
                                                // it receives only the texture world scale, and it
                                                // is then stored in the map under matId.
                                                MaterialProperties materialProperties = new MaterialProperties(matId);


                                                // The color is fetched before the texture decision
                                                // so that both fallback branches below can use it.
                                                // Its first three entries are passed in order to
                                                // setDiffuseColor.
                                                DoubleArray ceramicColorAsDoubleArray = getDoubleArrayParameterByName(propFromAsset, propertyValueAsAsset, "generic_diffuse");

                                                string materialUINameToPass = materialUIName;
                                                materialUINameToPass += "_concrete_color";

                                                // The sub-asset name used by the lookups below is
                                                // this fixed string; the value built on the previous
                                                // two lines does not reach them.
                                                materialUINameToPass = "UnifiedBitmap";


                                                // The bitmap path is read from the named sub-asset.
                                                // Both scale lookups below use the same sub-asset
                                                // name, so all three values come from the same
                                                // place.
                                                string unifiedBitmapFile = getStringSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_Bitmap");
                                                // MessageBox.Show is modal, so the import pauses
                                                // here until the box is closed. The box shows the
                                                // raw path before getCorrectAssetFilename_2011
                                                // rewrites it.
                                                MessageBox.Show("UnifiedBitmap: \n" + unifiedBitmapFile);

                                                // The branches below test this corrected name. The
                                                // literal UNKNOWN or an empty string means no
                                                // texture; any other value is used as the texture
                                                // file.
                                                string finalUnifiedFileName = getCorrectAssetFilename_2011(unifiedBitmapFile);


                                                // Worked example: a RealWorldScaleX of 2.0 becomes
                                                // 2.0 × 0.3048 = 0.6096. The double is cast to float
                                                // before the multiply, so the result is single
                                                // precision.
                                                double mapScaleX = getDoubleSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_RealWorldScaleX");
                                                float realWorldScaleX = (float)mapScaleX * 0.3048f; //feet to meters

                                                // The Y scale is converted the same way. For
                                                // example, 1.5 becomes 0.4572, so non-square tiling
                                                // keeps its aspect ratio after conversion.
                                                double mapScaleY = getDoubleSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_RealWorldScaleY");
                                                float realWorldScaleY = (float)mapScaleY * 0.3048f; //feet to meters

                                                // This test excludes only UNKNOWN. An empty
                                                // corrected name still passes, so such a material
                                                // gets a stored scale even though it receives no
                                                // texture call below.
                                                if (finalUnifiedFileName != "UNKNOWN")
                                                {
                                                    materialProperties.setDiffuseTextureWorldScale(realWorldScaleX, realWorldScaleY);
                                                }

                                                // The bump map is read from a sub-asset named after
                                                // the UI name; for example, a UI name of Wall gives
                                                // Wall_generic_bump_map. The resulting file name is
                                                // only shown in the box below and never reaches the
                                                // scene handler.
                                                string materialUINameToPass_bump_map = materialUIName;
                                                materialUINameToPass_bump_map += "_generic_bump_map";
                                                string concreteBumpMapFile = getStringSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass_bump_map, "unifiedbitmap_Bitmap");
                                                // The raw bump path goes through the same filename
                                                // correction as the diffuse path, so UNKNOWN in the
                                                // box below has the same meaning for both.
                                                string finalBumpMapFileName = getCorrectAssetFilename_2011(concreteBumpMapFile);

                                                // This second modal box lists the sub-asset name,
                                                // the corrected texture name, both scales in their
                                                // unconverted units, and the bump sub-asset name
                                                // with its corrected file.
                                                MessageBox.Show("Getting sub params: \n" +
                                                                materialUINameToPass + " = \n" + finalUnifiedFileName + " \n" + "ScaleX = " + mapScaleX.ToString() + " \n" + "ScaleY = " + mapScaleY.ToString() + " \n" +
                                                               materialUINameToPass_bump_map + " = \n" + finalBumpMapFileName);

                                                // The entry is stored before the scene handler
                                                // calls, keyed by the same id that was passed to
                                                // beginMaterial.
                                                _materialPropertiesByIdMap.Add(matId, materialProperties);

                                                //Apply diffuse material properties:
                                                if (finalUnifiedFileName == "UNKNOWN")
                                                {
                                                    // Size > 0 is the only check made before entries 0
                                                    // to 2 are read. For a four-entry array such as 0.8,
                                                    // 0.6, 0.4, 1.0, the color sent is 0.8, 0.6, 0.4 and
                                                    // the fourth entry is not used.
                                                    if (ceramicColorAsDoubleArray.Size > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else if (finalUnifiedFileName.Length == 0)
                                                {
                                                    // An empty corrected name gets the same color
                                                    // fallback as UNKNOWN, so only a non-empty name
                                                    // other than UNKNOWN reaches the texture branch.
                                                    if (ceramicColorAsDoubleArray.Size > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else
                                                {
                                                    // The texture and its converted world scale are sent
                                                    // together. The color array is not used on this
                                                    // path, so a textured material gets no diffuse color
                                                    // call.
                                                    _sceneHandlerDotNET.setDiffuseTexture(finalUnifiedFileName);
                                                    _sceneHandlerDotNET.setDiffuseTextureWorldScale(realWorldScaleX, realWorldScaleY);
                                                }


                                            }
                                        }
                                    }
                                }
                            }


                        }

                    }
                }

            }


            //Just so I can see it all in a message box:
            MessageBox.Show(myString);


            // Pairs with the beginMaterial call at the top. Because the summary box above is
            // modal, this call does not run until the user closes that box.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Builds one line for each public property of the reference: its name, its getter's return
        /// type and a note based on that type. String values are shown in full, AssetProperty
        /// values only as null or non-null, and indexed properties get an extra note. The result
        /// appears in its own modal box.
        /// </summary>
        private void printAssetPropertyReferenceStuff(AssetPropertyReference APR)
        {


            string toWrite = "printAssetPropertyReferenceStuff: \n";

            // The runtime type is used rather than the declared AssetPropertyReference type, so
            // properties of any derived type are listed too.
            Type theType = APR.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {

                    toWrite += property.Name.ToString();
                    toWrite += " | ";

                    // GetGetMethod returns only a public getter, and its ReturnType decides which
                    // of the branches below reads the value.
                    MethodInfo getMethod = property.GetGetMethod();

                    toWrite += getMethod.ReturnType.ToString(); 

                    // For getters that return arrays, the line gets only a marker; the values of
                    // the elements do not appear in the text.
                    if (getMethod.ReturnType.IsArray)
                    {
                        toWrite += "getMethod.ReturnType.IsArray";
                        foreach (object AP in (Array)getMethod.Invoke(APR, null))
                        {

                            Type apType = AP.GetType();

                            PropertyInfo[] propertiesForAP = apType.GetProperties();

                        }
                    }
                    else if (getMethod.ReturnType == typeof(AssetProperty))
                    {
                        // For an AssetProperty return, the line records only whether the getter
                        // returned null, not what the value contains.
                        toWrite += "ReturnType == typeof(AssetProperty)";
                        toWrite += " | ";
                        object AP_obj = getMethod.Invoke(APR, null);
                        if (AP_obj != null)
                        {
                            toWrite += " AP_obj != null";
                        }
                        else
                        {
                            toWrite += " AP_obj is null";
                        }
                    }
                    else if (getMethod.ReturnType == typeof(System.String))
                    {
                        toWrite += "ReturnType == typeof(string)";
                        toWrite += " | ";
                        // For a string return, the value itself is appended. A null value gets the
                        // same " AP_obj is null" text used in the AssetProperty branch.
                        object propertyValue = getMethod.Invoke(APR, null);
                        if (propertyValue != null)
                        {

                            // Casting with as cannot fail for a non-null value here, because the
                            // branch is entered only when the getter is declared to return string.
                            string valString = propertyValue as string;
                            if (valString != null)
                            {
                                toWrite += valString;
                            }
                        }
                        else
                        {
                            toWrite += " AP_obj is null";
                        }
                    }


                    // This check runs after the value branches and does not depend on them, so one
                    // line can carry both a type note and the indexed note.
                    ParameterInfo[] parameters = property.GetIndexParameters();

                    if (0 != parameters.Length)
                    {
                        toWrite += "We have indexed";
                    }

                    // Every property ends its line here, so the box shows one property per line in
                    // the order GetProperties returns them.
                    toWrite += " \n";
                }
            }


            MessageBox.Show(toWrite);




        }


        //USE THIS:
        private void printPropsFromAsset(Asset propertyValueAsAsset)
        {


            // Walks the asset by position from 0 to Size − 1, so an asset with Size 0 shows only
            // this header. Each non-null entry adds its name. String entries also add ": value",
            // and reference entries add ": is APR" and open a separate box through
            // printAssetPropertyReferenceStuff.
            string assetPropsStr = "assetPropsStr: \n";

            for (int idx = 0; idx < propertyValueAsAsset.Size; idx++)
            {


                // The int indexer returns the entry at this position. A null entry is skipped and
                // adds no line at all, not even its trailing newline.
                AssetProperty assetProp = propertyValueAsAsset[idx];

                if (null != assetProp){
                    assetPropsStr += assetProp.Name.ToString();

                    // Entries that are neither strings nor references add only their name, with no
                    // separator or value.
                    if (assetProp is AssetPropertyString)
                    {
                        assetPropsStr += ": ";
                        AssetPropertyString propAsString_1 = assetProp as AssetPropertyString;
                        // Calling ToString on a string value returns the same text.
                        assetPropsStr += propAsString_1.Value.ToString();
                    }
                    else if (assetProp is AssetPropertyReference)
                    {
                        assetPropsStr += ": ";
                        assetPropsStr += " is APR";
                        // A reference's details appear in their own box, opened during this loop,
                        // so those boxes come before the summary box for the whole asset.
                        AssetPropertyReference assRefProp = assetProp as AssetPropertyReference;

                        if (null != assRefProp)
                        {
                            printAssetPropertyReferenceStuff(assRefProp);

                        }

                    }


                    // The newline is added inside the null check, so skipped entries leave no
                    // blank lines.
                    assetPropsStr += " \n";
                }
            }

            // A single box holds the whole listing; any reference boxes have already been shown
            // and closed by this point.
            MessageBox.Show(assetPropsStr);


        }

        //USE THIS
        private void printAssetPropFromString(Asset propertyValueAsAsset, string propString)
        {


            // Looks up one entry by the name as given, spaces included, so " Concrete " and
            // "Concrete" are separate keys. If the entry is itself an Asset, its children are
            // first listed by printPropsFromAsset in earlier boxes. This box then shows the
            // entry's name, its type and, for a string entry, its value.
            string assetPropsStr = "assetPropsStr: \n";

            // The string indexer is used here. Whatever it returns for an unmatched name decides
            // the branch; a null result leads to the "COULD NOT FIND" text.
            AssetProperty assetProp = propertyValueAsAsset[propString];
 
            if (null != assetProp){
                // A nested Asset is expanded one level through printPropsFromAsset, and its own
                // name and type are still added below.
                if (assetProp is Asset)
                {
                    Asset asAsset = assetProp as Asset;

                    printPropsFromAsset(asAsset);

                }

                assetPropsStr += "Name: ";
                assetPropsStr += assetProp.Name.ToString();
                assetPropsStr += " \n";

                assetPropsStr += "Type: ";
                // The entry's Type is shown through ToString, so the box shows the type value's
                // text form rather than a .NET type name.
                assetPropsStr += assetProp.Type.ToString();
                assetPropsStr += " \n";

                // Only string entries show a value; other kinds of entry stop after the name and
                // type lines.
                if (assetProp is AssetPropertyString)
                {
                    AssetPropertyString propAsString_1 = assetProp as AssetPropertyString;
                    assetPropsStr += propAsString_1.Value.ToString();
                }
            }
            else
            {
                // The missing name is echoed so that the box shows which lookup failed, even when
                // several boxes come in a row.
                assetPropsStr += "COULD NOT FIND ";
                assetPropsStr += propString;
            }


            MessageBox.Show(assetPropsStr);

        }


        /// <summary>
        /// First lists 19 named entries of the appearance asset using printAssetPropFromString. It
        /// then runs the same extraction as handleGenericMaterial_2012, except that the color comes
        /// from concrete_color, the texture sub-asset is named unifiedbitmap_Bitmap, and the bump
        /// sub-asset is "&lt;UI name&gt;_concrete_bump_map".
        /// </summary>
        private void handleConcreteMaterial_2011(Autodesk.Revit.DB.Material theMaterial, string materialUIName)
        {
            int matId = theMaterial.Id.IntegerValue;
            // As in the other handlers, opening the material first lets the later setDiffuse*
            // calls and the final endMaterial, which carry no id, refer to this material.
            _sceneHandlerDotNET.beginMaterial(matId);


            String myString = "handleConcreteMaterial_2011: \n";
            myString += "Material Id: ";
            myString += theMaterial.Id.IntegerValue;
            myString += "\n";

            myString += "Material Name: ";
            myString += theMaterial.Name;
            myString += "\n";


            Type theType = theMaterial.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {
                    // The appearance is found the same way as in the other handlers: by name,
                    // through reflection, on the material's runtime type.
                    if (property.Name == "RenderAppearance")
                    {
                        object propertyValue = property.GetValue(theMaterial, null);

                        if (propertyValue is Asset)
                        {

                            Asset propertyValueAsAsset = propertyValue as Asset;

                            // Each of these 19 calls shows at least one modal box, and more when
                            // the entry is itself an Asset. They all run, in this order, before
                            // any value reaches the scene handler, and they do not affect what is
                            // extracted afterwards.
                            printAssetPropFromString(propertyValueAsAsset, "unifiedbitmap_Bitmap");
                            printAssetPropFromString(propertyValueAsAsset, "UnifiedBitmapSchema");
                            printAssetPropFromString(propertyValueAsAsset, "UIName");
                            printAssetPropFromString(propertyValueAsAsset, "thumbnail");
                            printAssetPropFromString(propertyValueAsAsset, "root");
                            printAssetPropFromString(propertyValueAsAsset, "schema.autodesk.data.1.resource");
                            printAssetPropFromString(propertyValueAsAsset, "FBX");
                            printAssetPropFromString(propertyValueAsAsset, "UIDefinition");
                            printAssetPropFromString(propertyValueAsAsset, "AdvancedUIDefinition");
                            printAssetPropFromString(propertyValueAsAsset, "Appearance");
                            printAssetPropFromString(propertyValueAsAsset, "adsk_Mtl_Concrete_V2");
                            printAssetPropFromString(propertyValueAsAsset, "concrete_finish");
                            printAssetPropFromString(propertyValueAsAsset, "asset_texture_paths");
                            printAssetPropFromString(propertyValueAsAsset, "generic_diffuse");
                            printAssetPropFromString(propertyValueAsAsset, "concrete_color");
                            printAssetPropFromString(propertyValueAsAsset, "concrete_diffuse_image_fade");
                            printAssetPropFromString(propertyValueAsAsset, "diffuse_color");
                            printAssetPropFromString(propertyValueAsAsset, "adsk_Shd_Concrete_V2");
                            printAssetPropFromString(propertyValueAsAsset, " Concrete ");





                            // After the dump, the indexer search on the Asset type proceeds
                            // exactly as in handleGenericMaterial_2012.
                            Type assetType = propertyValueAsAsset.GetType();

                            PropertyInfo[] propertiesForAsset = assetType.GetProperties();

                            //By Property:
                            foreach (PropertyInfo propFromAsset in propertiesForAsset)
                            {
                                if (null != propFromAsset)
                                {

                                    ParameterInfo[] parameters = propFromAsset.GetIndexParameters();

                                    if (0 != parameters.Length)
                                    {
                                        foreach (ParameterInfo paramFromProp in parameters)
                                        {
                                            // Extraction runs once for each string-typed index
                                            // parameter, with propFromAsset as the indexer that
                                            // the helpers call.
                                            if (paramFromProp.ParameterType == typeof(System.String))
                                            {

                                                // Created once per pass and filled only with the
                                                // world scale when a texture name other than UNKNOWN
                                                // is found.
                                                MaterialProperties materialProperties = new MaterialProperties(matId);


                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "UnifiedBitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_bump_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-005_concrete_bump_map");

                                                // Read at the top level of the asset, not from a
                                                // sub-asset, and used only when no texture name is
                                                // found.
                                                DoubleArray ceramicColorAsDoubleArray = getDoubleArrayParameterByName(propFromAsset, propertyValueAsAsset, "concrete_color");

                                                string materialUINameToPass = materialUIName;
                                                materialUINameToPass += "_concrete_color";

                                                // The fixed string assigned here is what the three
                                                // sub-parameter lookups below receive as the
                                                // sub-asset name.
                                                materialUINameToPass = "unifiedbitmap_Bitmap";


                                                // The file name and both scales are read from the
                                                // same sub-asset; the file name's key matches that
                                                // sub-asset's name.
                                                string unifiedBitmapFile = getStringSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_Bitmap");
                                                // Modal; shows the raw path before correction, so it
                                                // can be compared with the corrected name in the
                                                // next box.
                                                MessageBox.Show("_concrete_color: \n" + unifiedBitmapFile);

                                                // UNKNOWN and empty string are the two no-texture
                                                // results that the branches below test for.
                                                string finalUnifiedFileName = getCorrectAssetFilename_2011(unifiedBitmapFile);


                                                // Uses the same feet-to-meters factor as the generic
                                                // handler; for example, 10 becomes 3.048.
                                                double mapScaleX = getDoubleSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_RealWorldScaleX");
                                                float realWorldScaleX = (float)mapScaleX * 0.3048f; //feet to meters

                                                double mapScaleY = getDoubleSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass, "unifiedbitmap_RealWorldScaleY");
                                                float realWorldScaleY = (float)mapScaleY * 0.3048f; //feet to meters

                                                // An empty corrected name passes this test, so the
                                                // stored scale can be set even when no texture is
                                                // sent.
                                                if (finalUnifiedFileName != "UNKNOWN")
                                                {
                                                    materialProperties.setDiffuseTextureWorldScale(realWorldScaleX, realWorldScaleY);
                                                }

                                                string materialUINameToPass_bump_map = materialUIName;
                                                // For example, a UI name of Slab gives the sub-asset
                                                // name Slab_concrete_bump_map. The bump file is
                                                // shown in the box below and goes no further.
                                                materialUINameToPass_bump_map += "_concrete_bump_map";
                                                string concreteBumpMapFile = getStringSubParameterByName(propFromAsset, propertyValueAsAsset, materialUINameToPass_bump_map, "unifiedbitmap_Bitmap");
                                                string finalBumpMapFileName = getCorrectAssetFilename_2011(concreteBumpMapFile);

                                                // Modal box with the sub-asset name, the corrected
                                                // file, both unconverted scales and the bump lookup
                                                // result.
                                                MessageBox.Show("Getting sub params: \n" +
                                                                materialUINameToPass + " = \n" + finalUnifiedFileName + " \n" + "ScaleX = " + mapScaleX.ToString() + " \n" + "ScaleY = " + mapScaleY.ToString() + " \n" +
                                                               materialUINameToPass_bump_map + " = \n" + finalBumpMapFileName);

                                                // Stored before the scene handler calls, under the
                                                // same id that was passed to beginMaterial.
                                                _materialPropertiesByIdMap.Add(matId, materialProperties);

                                                //Apply diffuse material properties:
                                                if (finalUnifiedFileName == "UNKNOWN")
                                                {
                                                    // Only a positive size is checked before indices 0,
                                                    // 1 and 2 are read; any entries beyond the third are
                                                    // ignored.
                                                    if (ceramicColorAsDoubleArray.Size > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else if (finalUnifiedFileName.Length == 0)
                                                {
                                                    // An empty name falls back to the color, exactly as
                                                    // UNKNOWN does.
                                                    if (ceramicColorAsDoubleArray.Size > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else
                                                {
                                                    // The texture file and its converted scale go to the
                                                    // scene handler together; the concrete color is not
                                                    // sent on this path.
                                                    _sceneHandlerDotNET.setDiffuseTexture(finalUnifiedFileName);
                                                    _sceneHandlerDotNET.setDiffuseTextureWorldScale(realWorldScaleX, realWorldScaleY);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //Just so I can see it all in a message box:
            MessageBox.Show(myString);


            // Runs after the summary box is closed, and whether or not an appearance Asset was
            // found.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Shows the material name, then lists the appearance Asset's entries by integer index for
        /// each of its indexers. For string-indexed properties it then reads colormap and bumpmap
        /// names and scales, together with concrete_color, from the top level of the asset. A
        /// colormap name equal to EMPTY_PARAMETER_VALUE, or an empty one, falls back to the color;
        /// any other name becomes the diffuse texture. The bump map is only written into the
        /// summary text.
        /// </summary>
        private void handleConcreteMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int matId = theMaterial.Id.IntegerValue;
            // Opens the material before any dialog or lookup, so endMaterial at the bottom closes
            // the same id even when no appearance is found.
            _sceneHandlerDotNET.beginMaterial(matId);


            String myString = "handleConcreteMaterial: \n";
            myString += "Material Id: ";
            myString += theMaterial.Id.IntegerValue;
            myString += "\n";

            myString += "Material Name: ";
            myString += theMaterial.Name;
            myString += "\n";


            // This modal box appears before any reflection, so the name is seen even if a later
            // lookup throws.
            MessageBox.Show("Material Name is: \n" + theMaterial.Name);

            Type theType = theMaterial.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {
                    if (property.Name == "RenderAppearance")
                    {
                        // A null or non-Asset appearance skips both the index scan and the
                        // extraction below.
                        object propertyValue = property.GetValue(theMaterial, null);

                        if (propertyValue is Asset)
                        {

                            Asset propertyValueAsAsset = propertyValue as Asset;

                            Type assetType = propertyValueAsAsset.GetType();

                            PropertyInfo[] propertiesForAsset = assetType.GetProperties();

                            //By Property:
                            foreach (PropertyInfo propFromAsset in propertiesForAsset)
                            {
                                if (null != propFromAsset)
                                {

                                    ParameterInfo[] parameters = propFromAsset.GetIndexParameters();

                                    // The index scan below runs for every indexed property,
                                    // whatever its parameter type, because no type check comes
                                    // before it.
                                    if (0 != parameters.Length)
                                    {

                                        string paramByIdxResult = "JDOE - paramByIdxResult: \n";
                                        // whileCheck is never set to false, so the loop ends only
                                        // through the catch: the first exception from GetValue,
                                        // GetType or a property read stops it. Worked example: an
                                        // indexer over three entries reads indices 0, 1 and 2,
                                        // fails at 3, and leaves three lines after the header.
                                        bool whileCheck = true;
                                        int propIdx = 0;
                                        while (whileCheck)
                                        {
                                            try
                                            {
                                                // propIdx is boxed as an int in the one-element
                                                // argument array. A string-typed indexer rejects it
                                                // at once, so for that indexer the listing contains
                                                // only the header.
                                                Object[] propIdxObject = new Object[1];
                                                propIdxObject[0] = propIdx;

                                                // A null entry makes the GetType call below throw,
                                                // which also ends the scan; entries after a null are
                                                // never listed.
                                                object assetPropByIdx = propFromAsset.GetValue(propertyValueAsAsset, propIdxObject);

                                                Type apType = assetPropByIdx.GetType();

                                                PropertyInfo[] propertiesForAP = apType.GetProperties();


                                                // Only the Name and Value properties of each entry
                                                // are read, and each only when its declared type is
                                                // string. An entry whose Value is not a string gives
                                                // a line of just "name: ".
                                                foreach (PropertyInfo propFromAP in propertiesForAP)
                                                {
                                                    if (null != propFromAP)
                                                    {

                                                        if (propFromAP.Name == "Name")
                                                        {

                                                            object propertyValueAP = propFromAP.GetValue(assetPropByIdx, null);
                                                            if (propertyValueAP != null)
                                                            {
                                                                if (propFromAP.PropertyType == typeof(System.String))
                                                                {
                                                                    string valString = propertyValueAP as string;
                                                                    paramByIdxResult += valString;
                                                                    paramByIdxResult += ": ";
                                                                }
                                                            }
                                                        }

                                                        if (propFromAP.Name == "Value")
                                                        {

                                                            object propertyValueAP = propFromAP.GetValue(assetPropByIdx, null);
                                                            if (propertyValueAP != null)
                                                            {
                                                                if (propFromAP.PropertyType == typeof(System.String))
                                                                {
                                                                    string valString = propertyValueAP as string;
                                                                    paramByIdxResult += valString;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // Every successfully read entry ends its line,
                                                // including entries that contributed no text.
                                                paramByIdxResult += " \n";

                                            }
                                            catch
                                            {
                                                // Catching every exception without a filter means a
                                                // failure of any kind, not just running past the
                                                // end, ends the listing for this indexer.
                                                break;
                                            }
                                            // Reached only when the try block completes, so the
                                            // index advances by one for each entry that was read.
                                            propIdx++;

                                        }

                                        // One modal box per indexed property, shown before the
                                        // name lookups for that same property run.
                                        MessageBox.Show(paramByIdxResult);




                                        foreach (ParameterInfo paramFromProp in parameters)
                                        {
                                            // The steps that follow run only for string-indexed
                                            // properties, since every lookup below passes a name.
                                            if (paramFromProp.ParameterType == typeof(System.String))
                                            {

                                                getStringParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                getStringParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bumpmap");
                                                getStringParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbumpmap_Bitmap");
                                                getStringParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbump_map_Bitmap");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "diffuse_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "bump_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "application");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "broomcurved_tex");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "broomstraight_tex");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "broom_curved");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_color_by_object");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_bm_map");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "adsk_Map_UnifiedBitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "adsk_Map_UnifiedBitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "colormap_UnifiedBitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_UnifiedBitmap");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_finish");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_bump_amount");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_brightmode");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "concrete_sealant");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "uv_channel");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "mode");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "adsk_Mtl_Concrete_V2");


                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-004_concrete_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-005_concrete_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ADSKAssetReferenceID");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ADSKAssetReferences");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_bm_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_color");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_bump_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ProxyObject_Concrete");




                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "adsk_Map_UnifiedBitmap.mi");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ADSKTextureDefinition");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_RGBAmount");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-004_concrete_bump_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-005_concrete_bump_map");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "Concrete-004");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bumpmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "scene_assetserializer");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "refs");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "FBX");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "fbx");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ID");

                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "1");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "2");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "3");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "4");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "5");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "6");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "7");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap_1");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap_01");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap1");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap01");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap_0");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "unifiedbitmap_Bitmap0");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "0unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "0_unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "01unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "01_unifiedbitmap_Bitmap");
                                                getAnyParameterByName(propFromAsset, propertyValueAsAsset, "ImplementationMentalRay");




                                                // The names and scales are read directly from the
                                                // top level of the asset, with no sub-asset name.
                                                // The scales are doubles that are only written into
                                                // the summary text, without any unit conversion.
                                                string colormapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "colormap_Bitmap");
                                                double colormapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "colormap_RealWorldScale");

                                                string bumpmapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_Bitmap");
                                                double bumpmapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_RealWorldScale");

                                                // Read at the top level under concrete_color and
                                                // used only by the two no-texture branches.
                                                DoubleArray ceramicColorAsDoubleArray = getDoubleArrayParameterByName(propFromAsset, propertyValueAsAsset, "concrete_color");

                                                // EMPTY_PARAMETER_VALUE is treated as meaning no
                                                // colormap, just like an empty string; both routes
                                                // lead to the color fallback.
                                                if (colormapFileName == "EMPTY_PARAMETER_VALUE")
                                                {


                                                    // The label is the same in all three of these
                                                    // handlers, whatever key the color was read from.
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    // The values are joined with ", ", and a newline
                                                    // follows only the last one. Worked example: 0.5,
                                                    // 0.25, 0.1 gives "ceramic_color: 0.5, 0.25, 0.1"
                                                    // plus a newline, while a size of 0 leaves the label
                                                    // with no newline.
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    // The color is sent only for a non-empty array, and
                                                    // only its first three values are used.
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                             (float)ceramicColorAsDoubleArray[1],
                                                                                             (float)ceramicColorAsDoubleArray[2]);
                                                    }


                                                }
                                                else if (colormapFileName.Length == 0)
                                                {

                                                    // Same listing and color send as the branch above,
                                                    // for an empty colormap name.
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else
                                                {
                                                    // Records the texture name and its unconverted scale
                                                    // in the summary text.
                                                    myString += "colormap_Bitmap: ";
                                                    myString += colormapFileName;
                                                    myString += "\n";
                                                    myString += "colormap_RealWorldScale: ";
                                                    myString += colormapMapScale.ToString();
                                                    myString += "\n";

                                                    // Only the file is sent. No world scale is passed,
                                                    // so the scene handler receives whatever scale it
                                                    // uses by default.
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapFileName);
                                                }



                                                // The two no-value cases add nothing to the text;
                                                // only a real bump file name is recorded, and it is
                                                // never sent to the scene handler.
                                                if (bumpmapFileName == "EMPTY_PARAMETER_VALUE")
                                                {
                                                }
                                                else if (bumpmapFileName.Length == 0)
                                                {

                                                }
                                                else
                                                {
                                                    myString += "bumpmap_Bitmap: ";
                                                    myString += bumpmapFileName;
                                                    myString += "\n";
                                                    myString += "bumpmap_RealWorldScale: ";
                                                    myString += bumpmapMapScale.ToString();
                                                    myString += "\n";
                                                }
                                                // A blank line separates passes when more than one
                                                // string-indexed property produces output.
                                                myString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //Just so I can see it all in a message box:
            MessageBox.Show(myString);


            // Runs only after the summary box is closed, so scene setup for this material waits on
            // the user.
            _sceneHandlerDotNET.endMaterial();
        }


        /// <summary>
        /// Follows the same steps as handleConcreteMaterial, without the name box, the index scan
        /// or the name probes, and reads the color from generic_diffuse. A colormap name other than
        /// EMPTY_PARAMETER_VALUE or empty becomes the diffuse texture; otherwise the first three
        /// color values are used. The bump map only appears in the summary text.
        /// </summary>
        private void handleGenericMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int matId = theMaterial.Id.IntegerValue;
            // Opened before any reflection, so the closing call at the bottom always has a begun
            // material to close.
            _sceneHandlerDotNET.beginMaterial(matId);


            String myString = "handleGenericMaterial: \n";
            myString += "Material Id: ";
            myString += theMaterial.Id.IntegerValue;
            myString += "\n";

            myString += "Material Name: ";
            myString += theMaterial.Name;
            myString += "\n";


            Type theType = theMaterial.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {
                    // Only the appearance property is read; the other properties of the material
                    // are passed over.
                    if (property.Name == "RenderAppearance")
                    {
                        object propertyValue = property.GetValue(theMaterial, null);

                        if (propertyValue is Asset)
                        {

                            Asset propertyValueAsAsset = propertyValue as Asset;

                            Type assetType = propertyValueAsAsset.GetType();

                            PropertyInfo[] propertiesForAsset = assetType.GetProperties();

                            //By Property:
                            foreach (PropertyInfo propFromAsset in propertiesForAsset)
                            {
                                if (null != propFromAsset)
                                {

                                    ParameterInfo[] parameters = propFromAsset.GetIndexParameters();

                                    if (0 != parameters.Length)
                                    {
                                        foreach (ParameterInfo paramFromProp in parameters)
                                        {
                                            // The extraction below runs once for each string-typed
                                            // index parameter found on the Asset type.
                                            if (paramFromProp.ParameterType == typeof(System.String))
                                            {

                                                // Both file names and both scales are read from the
                                                // top level of the asset; the scales are used only
                                                // in the text.
                                                string colormapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "colormap_Bitmap");
                                                double colormapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "colormap_RealWorldScale");

                                                string bumpmapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_Bitmap");
                                                double bumpmapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_RealWorldScale");

                                                // The color key here is generic_diffuse; the rest of
                                                // the steps match the concrete and paint handlers.
                                                DoubleArray ceramicColorAsDoubleArray = getDoubleArrayParameterByName(propFromAsset, propertyValueAsAsset, "generic_diffuse");

                                                // The marker and the empty string both lead to the
                                                // same color fallback; any other value is treated as
                                                // a file name.
                                                if (colormapFileName == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    // Worked example: entries 1, 1, 1 give "1, 1, 1"
                                                    // followed by a newline; with no entries, nothing
                                                    // follows the label.
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    // A non-empty array is the only condition before
                                                    // indices 0 to 2 are read.
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                             (float)ceramicColorAsDoubleArray[1],
                                                                                             (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else if (colormapFileName.Length == 0)
                                                {
                                                    // An empty colormap name repeats the color handling
                                                    // of the marker branch.
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else
                                                {
                                                    myString += "colormap_Bitmap: ";
                                                    myString += colormapFileName;
                                                    myString += "\n";
                                                    myString += "colormap_RealWorldScale: ";
                                                    myString += colormapMapScale.ToString();
                                                    myString += "\n";

                                                    // Sets only the texture file; the colormap scale
                                                    // goes to the summary text and not to the scene
                                                    // handler.
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapFileName);
                                                }


                                                // A bump file is recorded in the text only when it
                                                // is neither the marker nor empty.
                                                if (bumpmapFileName == "EMPTY_PARAMETER_VALUE")
                                                {
                                                }
                                                else if (bumpmapFileName.Length == 0)
                                                {

                                                }
                                                else
                                                {
                                                    myString += "bumpmap_Bitmap: ";
                                                    myString += bumpmapFileName;
                                                    myString += "\n";
                                                    myString += "bumpmap_RealWorldScale: ";
                                                    myString += bumpmapMapScale.ToString();
                                                    myString += "\n";

                                                }
                                                // Adds a separating blank line after each pass.
                                                myString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //Just so I can see it all in a message box:
            MessageBox.Show(myString);


            // Reached after the summary box is closed, on every path that returns normally.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Follows the same steps as handleGenericMaterial, with the color read from
        /// wallpaint_color. A real colormap name becomes the diffuse texture; otherwise the first
        /// three color entries are used, and the bump map appears only in the summary text.
        /// </summary>
        private void handlePaintMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int matId = theMaterial.Id.IntegerValue;
            // The material id passed here is the only link to the setDiffuse* calls made further
            // down.
            _sceneHandlerDotNET.beginMaterial(matId);


            String myString = "handlePaintMaterial: \n";
            myString += "Material Id: ";
            myString += theMaterial.Id.IntegerValue;
            myString += "\n";

            myString += "Material Name: ";
            myString += theMaterial.Name;
            myString += "\n";


            Type theType = theMaterial.GetType();

            PropertyInfo[] properties = theType.GetProperties();

            if (0 != properties.Length)
            {

                foreach (PropertyInfo property in properties)
                {
                    // The paint color, like the other values, is reached only through the
                    // material's RenderAppearance Asset.
                    if (property.Name == "RenderAppearance")
                    {
                        object propertyValue = property.GetValue(theMaterial, null);

                        if (propertyValue is Asset)
                        {

                            Asset propertyValueAsAsset = propertyValue as Asset;

                            Type assetType = propertyValueAsAsset.GetType();

                            PropertyInfo[] propertiesForAsset = assetType.GetProperties();

                            //By Property:
                            foreach (PropertyInfo propFromAsset in propertiesForAsset)
                            {
                                if (null != propFromAsset)
                                {

                                    ParameterInfo[] parameters = propFromAsset.GetIndexParameters();

                                    if (0 != parameters.Length)
                                    {
                                        foreach (ParameterInfo paramFromProp in parameters)
                                        {
                                            // Lookups by name require a string-typed indexer, so
                                            // int-indexed properties are skipped.
                                            if (paramFromProp.ParameterType == typeof(System.String))
                                            {

                                                string colormapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "colormap_Bitmap");
                                                double colormapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "colormap_RealWorldScale");

                                                string bumpmapFileName = getStringParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_Bitmap");
                                                double bumpmapMapScale = getDoubleParameterByName(propFromAsset, propertyValueAsAsset, "bumpmap_RealWorldScale");

                                                // Read from wallpaint_color; the variable and the
                                                // text label keep the ceramic name used in the other
                                                // handlers.
                                                DoubleArray ceramicColorAsDoubleArray = getDoubleArrayParameterByName(propFromAsset, propertyValueAsAsset, "wallpaint_color");

                                                // Either the marker or an empty colormap name
                                                // selects the paint color instead of a texture.
                                                if (colormapFileName == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    // For example, 0.9, 0.85, 0.8 is written as "0.9,
                                                    // 0.85, 0.8" followed by a newline; an empty array
                                                    // leaves the label without one.
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    // Only a non-empty array is sent, using entries 0, 1
                                                    // and 2 in that order.
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                             (float)ceramicColorAsDoubleArray[1],
                                                                                             (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else if (colormapFileName.Length == 0)
                                                {
                                                    // An empty name takes the same color path as the
                                                    // marker.
                                                    myString += "ceramic_color: ";

                                                    int colorArraySize = ceramicColorAsDoubleArray.Size;
                                                    for (int idx = 0; idx < colorArraySize; idx++)
                                                    {
                                                        myString += ceramicColorAsDoubleArray[idx].ToString();
                                                        if (idx < colorArraySize - 1)
                                                        {
                                                            myString += ", ";
                                                        }
                                                        else
                                                        {
                                                            myString += "\n";
                                                        }
                                                    }
                                                    if (colorArraySize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)ceramicColorAsDoubleArray[0],
                                                                                            (float)ceramicColorAsDoubleArray[1],
                                                                                            (float)ceramicColorAsDoubleArray[2]);
                                                    }
                                                }
                                                else
                                                {
                                                    myString += "colormap_Bitmap: ";
                                                    myString += colormapFileName;
                                                    myString += "\n";
                                                    myString += "colormap_RealWorldScale: ";
                                                    myString += colormapMapScale.ToString();
                                                    myString += "\n";

                                                    // Only the file is sent; the scale read above
                                                    // appears only in the summary text.
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapFileName);
                                                }


                                                // A bump file is recorded in the text only when a
                                                // real name is present; it is never passed on.
                                                if (bumpmapFileName == "EMPTY_PARAMETER_VALUE")
                                                {
                                                }
                                                else if (bumpmapFileName.Length == 0)
                                                {

                                                }
                                                else
                                                {
                                                    myString += "bumpmap_Bitmap: ";
                                                    myString += bumpmapFileName;
                                                    myString += "\n";
                                                    myString += "bumpmap_RealWorldScale: ";
                                                    myString += bumpmapMapScale.ToString();
                                                    myString += "\n";

                                                }
                                                // Separates this pass's text from any later pass.
                                                myString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //Just so I can see it all in a message box:
            MessageBox.Show(myString);


            // Runs after the summary box is closed and pairs with the beginMaterial call made with
            // matId at the top.
            _sceneHandlerDotNET.endMaterial();
        }

    }
}
