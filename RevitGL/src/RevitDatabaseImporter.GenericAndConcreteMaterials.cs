/*
 * Reads the render appearance of Revit materials and turns it into material calls on
 * _sceneHandlerDotNET, showing what it reads in modal message boxes along the way. Each handle
 * method opens the material's integer id with beginMaterial and closes it with endMaterial. In
 * between, it finds the RenderAppearance property of the Material by reflection and looks for the
 * indexed properties of the resulting Asset. For each indexer parameter of type String, it fetches
 * named values through the get...ByName helpers. The chosen diffuse name decides the outcome: a
 * texture name leads to setDiffuseTexture, while a sentinel or empty name leads to setDiffuseColor
 * from the first three entries of a colour array. The print helpers only build text from an Asset
 * or an AssetPropertyReference and show it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Visual;
using daltaRio;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ViewerGUIDotNet;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Handles one generic material. The colour comes from the "generic_diffuse" entry, and the
        /// diffuse texture comes from the bitmap reached through "UnifiedBitmap". Everything
        /// between beginMaterial and endMaterial applies to this material id in the scene handler.
        /// </summary>
        private void handleGenericMaterial_2012(Autodesk.Revit.DB.Material theMaterial, String materialUIName)
        {
            // The integer form of the element id keys both the scene handler's current material
            // and the entry later added to _materialPropertiesByIdMap, so the two always refer to
            // the same material.
            int materialId = theMaterial.Id.IntegerValue;

            // Opens the material in the scene handler. Every setDiffuseColor, setDiffuseTexture
            // and setDiffuseTextureWorldScale call below happens before the endMaterial at the
            // end. That closing call runs whether or not a RenderAppearance asset is found.
            _sceneHandlerDotNET.beginMaterial(materialId);
            {
                // The summary starts with the id and name and is shown once at the end. In this
                // method nothing else is appended to it, so the values read are reported by the
                // separate dialogs inside the loop.
                String msg = "handleGenericMaterial_2012: \n";
                msg += "Material Id: ";
                msg += theMaterial.Id.IntegerValue.ToString();
                msg += "\n";
                msg += "Material Name: ";
                msg += theMaterial.Name;
                msg += "\n";

                // Reflection over the runtime type of the Material looks for a public property
                // named exactly RenderAppearance, compared case-sensitively. If there is none, or
                // the type has no public properties at all, nothing is set and only the summary
                // dialog appears.
                Type baseType = theMaterial.GetType();
                PropertyInfo[] properties = baseType.GetProperties();

                if (properties.Length > 0)
                {
                    foreach (PropertyInfo testProp in properties)
                    {
                        if (testProp.Name == "RenderAppearance")
                        {
                            // GetValue with null index arguments reads the property as a plain
                            // getter. The is test below is false for a null value, so a material
                            // without an appearance asset also falls through to the summary.
                            object propertyValue = testProp.GetValue(theMaterial, null);

                            if (propertyValue is Autodesk.Revit.DB.Visual.Asset) //<--- looks like an Asset - we need those!
                            {
                                Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset = propertyValue as Autodesk.Revit.DB.Visual.Asset;
                                // The asset's own public properties are now searched for indexers,
                                // and the matching PropertyInfo pi is handed to every helper so
                                // the helper can read the asset through that indexer.
                                Type propertyValueAsAssetType = propertyValueAsAsset.GetType();
                                PropertyInfo[] propertiesOfTheProperty = propertyValueAsAssetType.GetProperties();
                                foreach (PropertyInfo pi in propertiesOfTheProperty)
                                {
                                    if (null != pi)
                                    {
                                        ParameterInfo[] parameters = pi.GetIndexParameters();

                                        // GetIndexParameters is empty for ordinary properties, so
                                        // only indexers continue. A C# indexer appears to
                                        // reflection as an indexed property.
                                        if (parameters.Length > 0)
                                        {
                                            foreach (ParameterInfo parameter in parameters) //<-- We want to find it by Name. we know Name is a string
                                            {
                                                {
                                                    // Only an indexer taking a String argument drives
                                                    // the lookups, since the helpers find entries by
                                                    // name; an indexer taking an int is passed over
                                                    // here. A fresh MaterialProperties is built for each
                                                    // String parameter found.
                                                    if (parameter.ParameterType == typeof(String))
                                                    {
                                                        MaterialProperties materialProperties = new MaterialProperties(materialId);

                                                        // The colour array read from the entry named
                                                        // generic_diffuse is used only if no diffuse texture
                                                        // is chosen below. Its first three entries become
                                                        // red, green and blue.
                                                        DoubleArray doubleArray = getDoubleArrayParameterByName(pi, propertyValueAsAsset, "generic_diffuse");
                                                        String mapType = materialUIName + "_concrete_color";

                                                        // From here on mapType holds "UnifiedBitmap". The
                                                        // diffuse file lookup and both scale lookups read
                                                        // their sub-entries under that outer name. The inner
                                                        // name for the file is "unifiedbitmap_Bitmap".
                                                        mapType = "UnifiedBitmap";
                                                        String mapType2 = "unifiedbitmap_Bitmap";
                                                        string diffuseMapSource = getStringSubParameterByName(pi, propertyValueAsAsset, mapType, mapType2);
                                                        // Shows the raw diffuse source before
                                                        // getCorrectAssetFilename_2011 processes it. The
                                                        // dialog is modal, so the method waits here until it
                                                        // is closed.
                                                        MessageBox.Show("UnifiedBitmap: \n" + diffuseMapSource);

                                                        // Only this processed string decides the branch
                                                        // further down. "UNKNOWN" or an empty string selects
                                                        // the colour, and any other value is used as the
                                                        // texture file name.
                                                        String diffuseMapSource_processed = getCorrectAssetFilename_2011(diffuseMapSource);

                                                        double diffuseMapScaleX = getDoubleSubParameterByName(pi, propertyValueAsAsset, mapType, "unifiedbitmap_RealWorldScaleX");
                                                        // Worked example: a stored RealWorldScaleX of 2.0
                                                        // becomes 2.0 × 0.3048 = 0.6096 here, while the
                                                        // dialog below still shows the raw 2.
                                                        float diffuseMapScaleX_processed = (float)diffuseMapScaleX * 0.3048f; //<-- feet to meters

                                                        double diffuseMapScaleY = getDoubleSubParameterByName(pi, propertyValueAsAsset, mapType, "unifiedbitmap_RealWorldScaleY");
                                                        float diffuseMapScaleY_processed = (float)diffuseMapScaleY * 0.3048f; //<-- feet to meters

                                                        // The converted scale is stored on the
                                                        // MaterialProperties whenever the processed name is
                                                        // not "UNKNOWN". That includes the empty-name case,
                                                        // which later falls back to a colour.
                                                        if (diffuseMapSource_processed != "UNKNOWN")
                                                        {
                                                            materialProperties.setDiffuseTextureWorldScale(diffuseMapScaleX_processed, diffuseMapScaleY_processed);
                                                        }


                                                        // The bump map is read under an outer name built
                                                        // from the caller's UI name; a UI name of "Brick"
                                                        // gives "Brick_generic_bump_map". Its processed name
                                                        // only appears in the dialog below and is never
                                                        // passed to the scene handler.
                                                        String mapType3 = materialUIName + "_generic_bump_map";
                                                        String mapType4 = "unifiedbitmap_Bitmap";
                                                        string bumpMapSource = getStringSubParameterByName(pi, propertyValueAsAsset, mapType3, mapType4);

                                                        String bumpMapSource_processed = getCorrectAssetFilename_2011(bumpMapSource);

                                                        // This modal dialog lists the outer diffuse name,
                                                        // the processed diffuse name, both raw scales and
                                                        // the processed bump name, one pass per String index
                                                        // parameter.
                                                        MessageBox.Show("Getting sub params: \n" + mapType + " = \n" + diffuseMapSource_processed + " \n" + "ScaleX = "
                                                            + diffuseMapScaleX.ToString() + " \n" + "ScaleY = " + diffuseMapScaleY.ToString() + " \n" +
                                                            mapType3 + " = \n" + bumpMapSource_processed);

                                                        // The MaterialProperties is stored under the
                                                        // material id before the scene handler calls. It is
                                                        // therefore registered whether the material ends up
                                                        // textured or coloured.
                                                        _materialPropertiesByIdMap.Add(materialId, materialProperties);

                                                        // The "UNKNOWN" branch and the empty-string branch
                                                        // do the same thing. If the colour array has
                                                        // entries, its elements 0, 1 and 2 are cast from
                                                        // double to float and set as the diffuse colour; for
                                                        // example [0.8, 0.6, 0.4] gives
                                                        // setDiffuseColor(0.8f, 0.6f, 0.4f). An empty array
                                                        // sets no colour.
                                                        if (diffuseMapSource_processed == "UNKNOWN")
                                                        {
                                                            if (doubleArray.Size > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else if (diffuseMapSource_processed.Length == 0)
                                                        {
                                                            // Reached only for strings other than "UNKNOWN",
                                                            // because that test comes first; an empty processed
                                                            // name takes the same colour path.
                                                            if (doubleArray.Size > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else
                                                        {
                                                            // A texture name goes to the scene handler with the
                                                            // same converted scale already stored on the
                                                            // MaterialProperties, so both hold the value after
                                                            // the 0.3048 factor.
                                                            _sceneHandlerDotNET.setDiffuseTexture(diffuseMapSource_processed);
                                                            _sceneHandlerDotNET.setDiffuseTextureWorldScale(diffuseMapScaleX_processed, diffuseMapScaleY_processed);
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
                }

                // Shown once per call after every indexer has been handled, and also when no asset
                // was found.
                MessageBox.Show(msg);
            }
            // Pairs with the beginMaterial call at the start of the method.
            _sceneHandlerDotNET.endMaterial();
        }


        /// <summary>
        /// Lists every public property of an asset property reference as "name | return type", one
        /// per line, and shows the list in a single dialog. Getters returning an array are called
        /// but add only a marker. Getters returning AssetProperty report only whether the result is
        /// null, and string getters add their value. Indexed properties are flagged at the end of
        /// their line.
        /// </summary>
        private void printAssetPropertyReferenceStuff(Autodesk.Revit.DB.Visual.AssetPropertyReference APR)
        {
            String msg = "printAssetPropertyReferenceStuff: \n";
            Type APR_Type = APR.GetType();
            PropertyInfo[] properties = APR_Type.GetProperties();

            if (properties.Length > 0)
            {
                foreach (PropertyInfo testProp in properties)
                {
                    msg += testProp.Name.ToString();
                    msg += " | ";
                    // GetGetMethod returns only a public getter. Its return type picks which of
                    // the three branches adds detail, and a property of any other type gets just
                    // its name and type.
                    MethodInfo getMethod = testProp.GetGetMethod();
                    msg += getMethod.ReturnType.ToString();
                    if (getMethod.ReturnType.IsArray == true)
                    {
                        msg += "getMethod.ReturnType.IsArray";
                        // The array that comes back is not added to the text; only the marker
                        // string is.
                        getMethod.Invoke(APR, null);
                    }
                    else if (getMethod.ReturnType == typeof(Autodesk.Revit.DB.Visual.AssetProperty))
                    {
                        msg += "ReturnType == typeof(AssetProperty)";
                        msg += " | ";
                        // The returned AssetProperty is not described further. The text only
                        // records whether the getter gave null.
                        object AP_ptr_obj = getMethod.Invoke(APR, null);
                        if (null != AP_ptr_obj)
                        {
                            msg += " AP_obj != null";
                        }
                        else
                        {
                            msg += " AP_obj is null";
                        }
                    }
                    else if (getMethod.ReturnType == typeof(string))
                    {
                        msg += "ReturnType == typeof(string)";
                        msg += " | ";
                        object AP_ptr_obj = getMethod.Invoke(APR, null);
                        if (null != AP_ptr_obj)
                        {
                            // Because the declared return type is string, a non-null result is
                            // always a string here. The as cast is therefore a plain conversion,
                            // and the value is appended directly after the separator.
                            string local_string = AP_ptr_obj as string;
                            if (null != local_string)
                            {
                                msg += local_string;
                            }
                        }
                        else
                        {
                            msg += " AP_obj is null";
                        }
                    }

                    // Indexed properties are marked so the reader can tell which getters take
                    // index arguments.
                    ParameterInfo[] parameters = testProp.GetIndexParameters();

                    if (parameters.Length > 0)
                    {
                        msg += "We have indexed";
                    }
                    // Each property ends its own line, so the dialog reads as one property per
                    // line.
                    msg += " \n";
                }
            }

            MessageBox.Show(msg);
        }


        /// <summary>
        /// Walks the asset by integer position from 0 to Size - 1 and lists each non-null property
        /// name. String properties add their value, and reference properties add a marker and open
        /// their own dialog through printAssetPropertyReferenceStuff. Those nested dialogs, one per
        /// reference, appear before this method's summary dialog. An asset with Size 0 gives a
        /// dialog holding only the header.
        /// </summary>
        private void printPropsFromAsset(Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset)
        {   //Go through and print some props from asset
            String msg = "assetPropsStr: \n";
            for (int q = 0; q < propertyValueAsAsset.Size; q++)
            {
                // The int indexer returns the property at that position. A null entry is skipped
                // and adds no line.
                AssetProperty assetProp = propertyValueAsAsset[q];
                if (null != assetProp)
                {
                    msg += assetProp.Name.ToString();

                    if (assetProp is Autodesk.Revit.DB.Visual.AssetPropertyString)
                    {
                        msg += ": ";
                        Autodesk.Revit.DB.Visual.AssetPropertyString APS = assetProp as Autodesk.Revit.DB.Visual.AssetPropertyString;
                        // String properties show their value after a colon; a property UIName
                        // holding "Concrete" gives the line "UIName: Concrete".
                        msg += APS.Value.ToString();
                    }
                    else if (assetProp is Autodesk.Revit.DB.Visual.AssetPropertyReference)
                    {
                        msg += ": ";
                        msg += " is APR";

                        Autodesk.Revit.DB.Visual.AssetPropertyReference APR_ptr = assetProp as Autodesk.Revit.DB.Visual.AssetPropertyReference;
                        if (null != APR_ptr)
                        {
                            // Called while the text is still being built, so the reference's
                            // dialog opens before the one at the end of this method.
                            printAssetPropertyReferenceStuff(APR_ptr);
                        }

                    }
                    msg += " \n";
                }
            }

            MessageBox.Show(msg);
        }

        /// <summary>
        /// Returns the first property whose Name equals theName with an ordinal, case-sensitive
        /// comparison, or null when theAsset is null or nothing matches. The search is linear over
        /// positions 0 to Size - 1, so when two properties share a name the one at the lower
        /// position is returned.
        /// </summary>
        private AssetProperty getAssetPropertyByName(Autodesk.Revit.DB.Visual.Asset theAsset, String theName)
        {
            if (theAsset == null)
            {
                return null;
            }

            Autodesk.Revit.DB.Visual.AssetProperty assetPropByName = null;

            for (int q = 0; q < theAsset.Size; q++)
            {
                // Get(q) reads by position, the same access printPropsFromAsset makes through the
                // indexer.
                AssetProperty assetProp = theAsset.Get(q);
                if (assetProp.Name == theName)
                {
                    assetPropByName = assetProp;
                    // Stopping at the first match is what makes the lower position win for
                    // duplicate names.
                    break;
                }
            }
            return assetPropByName;
        }

        /// <summary>
        /// Shows what one named property of the asset holds. If the property is itself an Asset,
        /// its properties are listed first in separate dialogs. The method's own dialog then gives
        /// name, type and, for a string property, its value. A name that is not found gives a
        /// single dialog reading COULD NOT FIND followed by the name.
        /// </summary>
        private void printAssetPropFromString(Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset, String propString)
        {
            String msg = "assetPropsStr: \n";

            // A null asset and a missing name both come back as null from getAssetPropertyByName
            // and take the COULD NOT FIND branch.
            AssetProperty assetProp = getAssetPropertyByName(propertyValueAsAsset, propString);
            if (null != assetProp)
            {
                // An Asset found by name is expanded one level through printPropsFromAsset, whose
                // dialogs, and those of any references inside it, appear before this one.
                if (assetProp is Autodesk.Revit.DB.Visual.Asset)
                {
                    Autodesk.Revit.DB.Visual.Asset APS = assetProp as Autodesk.Revit.DB.Visual.Asset;
                    printPropsFromAsset(APS);
                }

                msg += "Name: ";

                msg += assetProp.Name.ToString();
                msg += " \n";

                msg += "Type: ";
                // The property's Type is written through ToString on its own line after the name.
                msg += assetProp.Type.ToString();
                msg += " \n";



                if (assetProp is Autodesk.Revit.DB.Visual.AssetPropertyString)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyString APS = assetProp as Autodesk.Revit.DB.Visual.AssetPropertyString;
                    // A string value is appended without a label after the Type line, so it is the
                    // last line of the dialog.
                    msg += APS.Value.ToString();
                }

            }
            else
            {
                // Echoing the name back tells which lookup failed when many are made in a row, as
                // handleConcreteMaterial_2011 does.
                msg += "COULD NOT FIND ";
                msg += propString;
            }

            MessageBox.Show(msg);
        }


        /// <summary>
        /// Runs the same path as handleGenericMaterial_2012 but first shows what the
        /// RenderAppearance asset holds under a fixed list of nineteen names. It takes the fallback
        /// colour from concrete_color and the bump map from the UI name plus "_concrete_bump_map".
        /// The UI name also feeds the initial mapType value.
        /// </summary>
        private void handleConcreteMaterial_2011(Autodesk.Revit.DB.Material theMaterial, String materialUIName)
        {
            int materialId = theMaterial.Id.IntegerValue;

            // Every scene handler call up to the endMaterial at the end applies to this material
            // id. The pair is kept even when no asset is found.
            _sceneHandlerDotNET.beginMaterial(materialId);
            {
                String msg = "handleConcreteMaterial_2011: \n";
                msg += "Material Id: ";
                msg += theMaterial.Id.IntegerValue.ToString();
                msg += "\n";
                msg += "Material Name: ";
                msg += theMaterial.Name;
                msg += "\n";

                // As in the generic handler, reflection finds RenderAppearance by exact name;
                // without it only the summary dialog is shown.
                Type baseType = theMaterial.GetType();
                PropertyInfo[] properties = baseType.GetProperties();

                if (properties.Length > 0)
                {
                    foreach (PropertyInfo testProp in properties)
                    {
                        if (testProp.Name == "RenderAppearance")
                        {
                            object propertyValue = testProp.GetValue(theMaterial, null);

                            if (propertyValue is Autodesk.Revit.DB.Visual.Asset) //<--- looks like an Asset - we need those!
                            {
                                Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset = propertyValue as Autodesk.Revit.DB.Visual.Asset;

                                // Each of these nineteen lookups opens at least one modal dialog,
                                // in the order listed, and more when the entry is itself an Asset.
                                // Names are matched exactly, so " Concrete " with its spaces
                                // matches only a property named with those spaces.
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

                                // After the named dumps, the asset's indexers are searched. Only
                                // those taking a String argument drive the lookups, one pass per
                                // such parameter.
                                Type propertyValueAsAssetType = propertyValueAsAsset.GetType();
                                PropertyInfo[] propertiesOfTheProperty = propertyValueAsAssetType.GetProperties();
                                foreach (PropertyInfo pi in propertiesOfTheProperty)
                                {
                                    if (null != pi)
                                    {
                                        ParameterInfo[] parameters = pi.GetIndexParameters();

                                        if (parameters.Length > 0)
                                        {
                                            foreach (ParameterInfo parameter in parameters) //<-- We want to find it by Name. we know Name is a string
                                            {
                                                {
                                                    if (parameter.ParameterType == typeof(String))
                                                    {
                                                        // A new MaterialProperties for this material id. It
                                                        // receives the converted world scale below and is
                                                        // stored in _materialPropertiesByIdMap.
                                                        MaterialProperties materialProperties = new MaterialProperties(materialId);

                                                        string concrete_bump_amount_Str = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_color");
                                                        string unifiedbitmap_Bitmap_Str = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                        string UnifiedBitmap_Str = getAnyParameterByName(pi, propertyValueAsAsset, "UnifiedBitmap");
                                                        string concrete_bump_map = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_bump_map");
                                                        string concrete_bump_map2 = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-005_concrete_bump_map");

                                                        // The colour fallback reads concrete_color, where
                                                        // the generic handlers read generic_diffuse.
                                                        DoubleArray doubleArray = getDoubleArrayParameterByName(pi, propertyValueAsAsset, "concrete_color");
                                                        String mapType = materialUIName + "_concrete_color";

                                                        // From here on mapType holds "unifiedbitmap_Bitmap".
                                                        // The diffuse lookup passes that name as both outer
                                                        // and inner name, and the two scale lookups read
                                                        // RealWorldScaleX and RealWorldScaleY under it.
                                                        mapType = "unifiedbitmap_Bitmap";

                                                        string diffuseMapSource = getStringSubParameterByName(pi, propertyValueAsAsset, mapType, "unifiedbitmap_Bitmap");
                                                        // Shows the raw diffuse source in a modal dialog
                                                        // before getCorrectAssetFilename_2011 processes it.
                                                        MessageBox.Show("_concrete_color: \n" + diffuseMapSource);

                                                        String diffuseMapSource_processed = getCorrectAssetFilename_2011(diffuseMapSource);

                                                        double diffuseMapScaleX = getDoubleSubParameterByName(pi, propertyValueAsAsset, mapType, "unifiedbitmap_RealWorldScaleX");
                                                        // A stored scale of 10.0 becomes 10.0 × 0.3048 =
                                                        // 3.048 here, while the dialog below still shows 10.
                                                        float diffuseMapScaleX_processed = (float)diffuseMapScaleX * 0.3048f; //<-- feet to meters

                                                        double diffuseMapScaleY = getDoubleSubParameterByName(pi, propertyValueAsAsset, mapType, "unifiedbitmap_RealWorldScaleY");
                                                        float diffuseMapScaleY_processed = (float)diffuseMapScaleY * 0.3048f; //<-- feet to meters

                                                        // Any processed name other than "UNKNOWN", including
                                                        // an empty string, stores the converted scale on the
                                                        // MaterialProperties.
                                                        if (diffuseMapSource_processed != "UNKNOWN")
                                                        {
                                                            materialProperties.setDiffuseTextureWorldScale(diffuseMapScaleX_processed, diffuseMapScaleY_processed);
                                                        }


                                                        // With a UI name of "Floor" the outer name is
                                                        // "Floor_concrete_bump_map". The processed bump name
                                                        // is only shown in the dialog and never reaches the
                                                        // scene handler.
                                                        String mapType3 = materialUIName + "_concrete_bump_map";
                                                        String mapType4 = "unifiedbitmap_Bitmap";
                                                        string bumpMapSource = getStringSubParameterByName(pi, propertyValueAsAsset, mapType3, mapType4);

                                                        String bumpMapSource_processed = getCorrectAssetFilename_2011(bumpMapSource);

                                                        MessageBox.Show("Getting sub params: \n" + mapType + " = \n" + diffuseMapSource_processed + " \n" + "ScaleX = "
                                                            + diffuseMapScaleX.ToString() + " \n" + "ScaleY = " + diffuseMapScaleY.ToString() + " \n" +
                                                            mapType3 + " = \n" + bumpMapSource_processed);

                                                        // Registered under the material id before the
                                                        // diffuse decision, so the entry exists for both the
                                                        // texture and the colour outcome.
                                                        _materialPropertiesByIdMap.Add(materialId, materialProperties);

                                                        // Colour fallback: when the concrete_color array has
                                                        // entries, elements 0, 1 and 2 are cast to float and
                                                        // passed as red, green and blue; [0.5, 0.5, 0.45]
                                                        // gives setDiffuseColor(0.5f, 0.5f, 0.45f). An empty
                                                        // array leaves the colour unset.
                                                        if (diffuseMapSource_processed == "UNKNOWN")
                                                        {
                                                            if (doubleArray.Size > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else if (diffuseMapSource_processed.Length == 0)
                                                        {
                                                            // An empty processed name takes the same colour
                                                            // path. The "UNKNOWN" test runs first, so only other
                                                            // strings reach this check.
                                                            if (doubleArray.Size > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else
                                                        {
                                                            // Otherwise the processed name is the diffuse
                                                            // texture, and the same converted scales stored on
                                                            // the MaterialProperties go with it.
                                                            _sceneHandlerDotNET.setDiffuseTexture(diffuseMapSource_processed);
                                                            _sceneHandlerDotNET.setDiffuseTextureWorldScale(diffuseMapScaleX_processed, diffuseMapScaleY_processed);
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
                }


                // Here the summary holds only the id and name; the values read were shown in the
                // dialogs above.
                MessageBox.Show(msg);
            }
            // Pairs with the beginMaterial call at the start of the method.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Concrete handler without a UI-name argument. It shows the material name, then lists the
        /// asset's entries through an integer index until a read throws. It then reads
        /// colormap_Bitmap, colormap_RealWorldScale, bumpmap_Bitmap, bumpmap_RealWorldScale and
        /// concrete_color by name, and colormap_Bitmap picks texture or colour. It records no
        /// MaterialProperties and sends no world scale; the bump map only reaches the summary text.
        /// </summary>
        private void handleConcreteMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int materialId = theMaterial.Id.IntegerValue;

            _sceneHandlerDotNET.beginMaterial(materialId);
            {
                String msg = "handleConcreteMaterial: \n";
                msg += "Material Id: ";
                msg += theMaterial.Id.IntegerValue.ToString();
                msg += "\n";
                msg += "Material Name: ";
                msg += theMaterial.Name;
                msg += "\n";

                // This dialog appears before any asset is read, ahead of the index dump and the
                // summary.
                MessageBox.Show("Material Name is: \n" + theMaterial.Name);

                Type baseType = theMaterial.GetType();
                PropertyInfo[] properties = baseType.GetProperties();

                if (properties.Length > 0)
                {
                    foreach (PropertyInfo testProp in properties)
                    {
                        if (testProp.Name == "RenderAppearance")
                        {
                            object propertyValue = testProp.GetValue(theMaterial, null);

                            if (propertyValue is Autodesk.Revit.DB.Visual.Asset) //<--- looks like an Asset - we need those!
                            {
                                Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset = propertyValue as Autodesk.Revit.DB.Visual.Asset;

                                Type propertyValueAsAssetType = propertyValueAsAsset.GetType();
                                PropertyInfo[] propertiesOfTheProperty = propertyValueAsAssetType.GetProperties();
                                foreach (PropertyInfo pi in propertiesOfTheProperty)
                                {
                                    if (null != pi)
                                    {
                                        ParameterInfo[] parameters = pi.GetIndexParameters();

                                        if (parameters.Length > 0)
                                        {
                                            // Text for the index dump below. Each entry read adds
                                            // one line built from its Name and Value when those
                                            // are strings.
                                            string paramByIdxResult = "GARTEVIK - paramByIdxResult: \n";
                                            // The loop has no bound of its own. It tries looper =
                                            // 0, 1, 2 and so on, and ends only through the catch.
                                            bool doItLoop = true;
                                            int looper = 0;
                                            while (doItLoop == true)
                                            {
                                                try
                                                {
                                                    // The index goes in as a one-element argument array,
                                                    // which GetValue passes to the indexer. An index
                                                    // past the end, or an indexer that cannot take an
                                                    // int, throws and so ends the dump.
                                                    object[] paramByIdxArray = new object[] { looper };
                                                    object paramByIdxResult_object = pi.GetValue(propertyValueAsAsset, paramByIdxArray);

                                                    // A null entry makes GetType throw, which the catch
                                                    // also treats as the end of the dump.
                                                    Type paramByIdxResult_objectType = paramByIdxResult_object.GetType();
                                                    PropertyInfo[] paramByIdx_object_properties = paramByIdxResult_objectType.GetProperties();
                                                    foreach (PropertyInfo paramByIdxResult_property in paramByIdx_object_properties)
                                                    {
                                                        if (null != paramByIdxResult_property)
                                                        {
                                                            // Name and Value are read by reflection from
                                                            // whatever type the entry has. Each is added only
                                                            // when the property is declared as String and the
                                                            // value is not null. An entry named uv_channel whose
                                                            // Value is not a string adds just "uv_channel: ".
                                                            if (paramByIdxResult_property.Name == "Name")
                                                            {
                                                                object propertyValue_inner = paramByIdxResult_property.GetValue(paramByIdxResult_object, null);
                                                                if ((null != propertyValue_inner) && (paramByIdxResult_property.PropertyType == typeof(String)))
                                                                {
                                                                    string string_from_inner = propertyValue_inner as string;
                                                                    paramByIdxResult += string_from_inner;
                                                                    paramByIdxResult += ": ";
                                                                }
                                                            }
                                                            // Value is checked on its own, so a string Value
                                                            // follows "Name: " on the same line, and an entry
                                                            // without a string Name still shows its value.
                                                            if ((paramByIdxResult_property.Name == "Value"))
                                                            {
                                                                object propertyValue_inner = paramByIdxResult_property.GetValue(paramByIdxResult_object, null);
                                                                if ((null != propertyValue_inner) && (paramByIdxResult_property.PropertyType == typeof(String)))
                                                                {
                                                                    string string_from_inner = propertyValue_inner as string;
                                                                    paramByIdxResult += string_from_inner;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Every entry that was read without an exception
                                                    // ends its line here, even when nothing else was
                                                    // added for it.
                                                    paramByIdxResult += " \n";

                                                }
                                                catch
                                                {
                                                    //if we ask for a bad index it throws
                                                    doItLoop = false;
                                                    // break leaves the loop at once, so looper++ is
                                                    // skipped after a failed read and the exception ends
                                                    // the dump.
                                                    break;
                                                }
                                                // Moves to the next position only after a read that
                                                // did not throw.
                                                looper++;
                                            }

                                            // The dump is shown once per indexed property of the
                                            // asset, before the named lookups for that property.
                                            MessageBox.Show(paramByIdxResult);

                                            foreach (ParameterInfo parameter in parameters) //<-- We want to find it by Name. we know Name is a string
                                            {

                                                {
                                                    // Named lookups run only for index parameters of
                                                    // type String, once per such parameter; an indexer
                                                    // taking an int gets the dump above and nothing
                                                    // more.
                                                    if (parameter.ParameterType == typeof(String))
                                                    {
                                                        string mapFilename1 = getStringParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                        string mapFilename2 = getStringParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bumpmap");
                                                        string mapFilename3 = getStringParameterByName(pi, propertyValueAsAsset, "unifiedbumpmap_Bitmap");
                                                        string mapFilename4 = getStringParameterByName(pi, propertyValueAsAsset, "unifiedbump_map_Bitmap");

                                                        string diffuse_color = getAnyParameterByName(pi, propertyValueAsAsset, "diffuse_color");
                                                        string bump_map = getAnyParameterByName(pi, propertyValueAsAsset, "bump_map");
                                                        string application = getAnyParameterByName(pi, propertyValueAsAsset, "application");
                                                        string broomcurved_tex = getAnyParameterByName(pi, propertyValueAsAsset, "broomcurved_tex");
                                                        string broomstraight_tex = getAnyParameterByName(pi, propertyValueAsAsset, "broomstraight_tex");
                                                        string broom_curved = getAnyParameterByName(pi, propertyValueAsAsset, "broom_curved");
                                                        string concrete_color = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_color");
                                                        string concrete_color_by_object = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_color_by_object");
                                                        string concrete_bm_map = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_bm_map");
                                                        string adsk_Map_UnifiedBitmap = getAnyParameterByName(pi, propertyValueAsAsset, "adsk_Map_UnifiedBitmap");
                                                        string adsk_Map_UnifiedBitmap3 = getAnyParameterByName(pi, propertyValueAsAsset, "adsk_Map_UnifiedBitmap");
                                                        string colormap_UnifiedBitmap = getAnyParameterByName(pi, propertyValueAsAsset, "colormap_UnifiedBitmap");
                                                        string bumpmap_UnifiedBitmap = getAnyParameterByName(pi, propertyValueAsAsset, "bumpmap_UnifiedBitmap");
                                                        string concrete_finish = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_finish");
                                                        string concrete_bump_amount = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_bump_amount");
                                                        string concrete_brightmode = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_brightmode");
                                                        string concrete_sealant = getAnyParameterByName(pi, propertyValueAsAsset, "concrete_sealant");
                                                        string uv_channel = getAnyParameterByName(pi, propertyValueAsAsset, "uv_channel");
                                                        string mode = getAnyParameterByName(pi, propertyValueAsAsset, "mode");
                                                        string adsk_Mtl_Concrete_V2 = getAnyParameterByName(pi, propertyValueAsAsset, "adsk_Mtl_Concrete_V2");
                                                        string Concrete_004_concrete_color = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-004_concrete_color");
                                                        string Concrete_005_concrete_color = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-005_concrete_color");
                                                        string ADSKAssetReferenceID = getAnyParameterByName(pi, propertyValueAsAsset, "ADSKAssetReferenceID");
                                                        string ADSKAssetReferences = getAnyParameterByName(pi, propertyValueAsAsset, "ADSKAssetReferences");
                                                        string ProxyObject_Concrete004_concrete_bm_map = getAnyParameterByName(pi, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_bm_map");
                                                        string ProxyObject_Concrete004_concrete_color = getAnyParameterByName(pi, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_color");
                                                        string ProxyObject_Concrete004_concrete_bump_map = getAnyParameterByName(pi, propertyValueAsAsset, "ProxyObject_Concrete-004_concrete_bump_map");
                                                        string ProxyObject_Concrete = getAnyParameterByName(pi, propertyValueAsAsset, "ProxyObject_Concrete");
                                                        string adsk_Map_UnifiedBitmap_mi = getAnyParameterByName(pi, propertyValueAsAsset, "adsk_Map_UnifiedBitmap.mi");
                                                        string ADSKTextureDefinition = getAnyParameterByName(pi, propertyValueAsAsset, "ADSKTextureDefinition");
                                                        string unifiedbitmap_RGBAmount = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_RGBAmount");
                                                        string Concrete_004_concrete_bump_map = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-004_concrete_bump_map");
                                                        string Concrete_005_concrete_bump_map = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-005_concrete_bump_map");
                                                        string Concrete_004 = getAnyParameterByName(pi, propertyValueAsAsset, "Concrete-004");
                                                        string unifiedbitmap_Bitmap = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap");
                                                        string unifiedbitmap_Bumpmap = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bumpmap");
                                                        string scene_assetserializer = getAnyParameterByName(pi, propertyValueAsAsset, "scene_assetserializer");
                                                        string refs = getAnyParameterByName(pi, propertyValueAsAsset, "refs");
                                                        string FBX = getAnyParameterByName(pi, propertyValueAsAsset, "FBX");
                                                        string fbx = getAnyParameterByName(pi, propertyValueAsAsset, "fbx");
                                                        string ID = getAnyParameterByName(pi, propertyValueAsAsset, "ID");
                                                        string number1 = getAnyParameterByName(pi, propertyValueAsAsset, "1");
                                                        string number2 = getAnyParameterByName(pi, propertyValueAsAsset, "2");
                                                        string number3 = getAnyParameterByName(pi, propertyValueAsAsset, "3");
                                                        string number4 = getAnyParameterByName(pi, propertyValueAsAsset, "4");
                                                        string number5 = getAnyParameterByName(pi, propertyValueAsAsset, "5");
                                                        string number6 = getAnyParameterByName(pi, propertyValueAsAsset, "6");
                                                        string number7 = getAnyParameterByName(pi, propertyValueAsAsset, "7");
                                                        string unifiedbitmap_Bitmap_1 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap_1");
                                                        string unifiedbitmap_Bitmap_01 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap_01");
                                                        string unifiedbitmap_Bitmap1 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap1");
                                                        string unifiedbitmap_Bitmap01 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap01");
                                                        string unifiedbitmap_Bitmap_0 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap_0");
                                                        string unifiedbitmap_Bitmap0 = getAnyParameterByName(pi, propertyValueAsAsset, "unifiedbitmap_Bitmap0");
                                                        string unifiedbitmap_Bitmap_0_ = getAnyParameterByName(pi, propertyValueAsAsset, "0unifiedbitmap_Bitmap");
                                                        string unifiedbitmap_Bitmap_0__ = getAnyParameterByName(pi, propertyValueAsAsset, "0_unifiedbitmap_Bitmap");
                                                        string unifiedbitmap_Bitmap_01_ = getAnyParameterByName(pi, propertyValueAsAsset, "01unifiedbitmap_Bitmap");
                                                        string unifiedbitmap_Bitmap_01__ = getAnyParameterByName(pi, propertyValueAsAsset, "01_unifiedbitmap_Bitmap");
                                                        string ImplementationMentalRay = getAnyParameterByName(pi, propertyValueAsAsset, "ImplementationMentalRay");

                                                        // colormap_Bitmap is the value that decides between
                                                        // texture and colour in this method. Its scale is
                                                        // read alongside it and only ends up in the summary
                                                        // text.
                                                        string colormap_Bitmap = getStringParameterByName(pi, propertyValueAsAsset, "colormap_Bitmap");

                                                        double colormap_RealWorldScale = getDoubleParameterByName(pi, propertyValueAsAsset, "colormap_RealWorldScale");

                                                        string bumpmap_Bitmap = getStringParameterByName(pi, propertyValueAsAsset, "bumpmap_Bitmap");

                                                        double bumpmap_RealWorldScale = getDoubleParameterByName(pi, propertyValueAsAsset, "bumpmap_RealWorldScale");


                                                        // The colour used by both fallback branches comes
                                                        // from the concrete_color entry.
                                                        DoubleArray doubleArray = getDoubleArrayParameterByName(pi, propertyValueAsAsset, "concrete_color");


                                                        // The value "EMPTY_PARAMETER_VALUE" means no colour
                                                        // map: the colour array is listed in the summary,
                                                        // and its first three elements, cast to float,
                                                        // become the diffuse colour. The sentinel is tested
                                                        // before Length, so only other strings reach the
                                                        // empty check.
                                                        if (colormap_Bitmap == "EMPTY_PARAMETER_VALUE")
                                                        {
                                                            msg += "ceramic_color: ";
                                                            int length = doubleArray.Size;
                                                            // Elements are joined with ", " and a newline
                                                            // follows the last one; [0.5, 0.5, 0.5] gives "0.5,
                                                            // 0.5, 0.5\n". An empty array adds only the label,
                                                            // with no newline, and sets no colour.
                                                            for (int q = 0; q < length; q++)
                                                            {
                                                                msg += doubleArray[q].ToString();
                                                                if (q < (length - 1))
                                                                {
                                                                    msg += ", ";
                                                                }
                                                                else
                                                                {
                                                                    msg += "\n";
                                                                }
                                                            }
                                                            if (length > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else if (colormap_Bitmap.Length == 0)
                                                        {
                                                            // An empty colormap_Bitmap takes the same colour
                                                            // path as the sentinel, including the same listing.
                                                            msg += "ceramic_color: ";
                                                            int length = doubleArray.Size;
                                                            for (int q = 0; q < length; q++)
                                                            {
                                                                msg += doubleArray[q].ToString();
                                                                if (q < (length - 1))
                                                                {
                                                                    msg += ", ";
                                                                }
                                                                else
                                                                {
                                                                    msg += "\n";
                                                                }
                                                            }
                                                            if (length > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else
                                                        {
                                                            // Any other value is used as the texture file name
                                                            // exactly as read. The getCorrectAssetFilename_2011
                                                            // step used by the _2011 and _2012 handlers is not
                                                            // applied here, and no world scale is sent.
                                                            msg += "colormap_Bitmap: ";
                                                            msg += colormap_Bitmap;
                                                            msg += "\n";

                                                            msg += "colormap_RealWorldScale: ";
                                                            msg += colormap_RealWorldScale.ToString();
                                                            msg += "\n";

                                                            // Only the texture name goes to the scene handler;
                                                            // colormap_RealWorldScale reaches the summary text
                                                            // and nowhere else.
                                                            _sceneHandlerDotNET.setDiffuseTexture(colormap_Bitmap);
                                                        }

                                                        // Bump details are added only when bumpmap_Bitmap is
                                                        // neither the sentinel nor empty. Nothing about the
                                                        // bump map is sent to the scene handler in either
                                                        // case.
                                                        if (!((bumpmap_Bitmap == "EMPTY_PARAMETER_VALUE") || (bumpmap_Bitmap.Length == 0)))
                                                        {
                                                            msg += "bumpmap_Bitmap: ";
                                                            msg += bumpmap_Bitmap;
                                                            msg += "\n";

                                                            msg += "bumpmap_RealWorldScale: ";
                                                            msg += bumpmap_RealWorldScale.ToString();
                                                            msg += "\n";
                                                        }

                                                        // A blank line separates the results of one String
                                                        // index parameter from the next in the summary.
                                                        msg += "\n";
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

                // The summary gathers the colour or texture choice and any bump details from every
                // String index parameter handled, after the index dumps were shown.
                MessageBox.Show(msg);
            }
            // Pairs with the beginMaterial call at the start of the method.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Generic handler without a UI-name argument. It reads colormap_Bitmap, its scale,
        /// bumpmap_Bitmap, its scale and the generic_diffuse colour by name from the
        /// RenderAppearance asset. It picks texture or colour the same way as
        /// handleConcreteMaterial, but with no index dump and no MaterialProperties entry.
        /// </summary>
        private void handleGenericMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int materialId = theMaterial.Id.IntegerValue;

            // Every scene handler call up to the endMaterial at the end applies to this material
            // id, and the pair runs even when no asset is found.
            _sceneHandlerDotNET.beginMaterial(materialId);
            {
                String msg = "handleGenericMaterial: \n";
                msg += "Material Id: ";
                msg += theMaterial.Id.IntegerValue.ToString();
                msg += "\n";
                msg += "Material Name: ";
                msg += theMaterial.Name;
                msg += "\n";

                // Reflection finds RenderAppearance by exact name on the Material's runtime type;
                // without it only the summary is shown.
                Type baseType = theMaterial.GetType();
                PropertyInfo[] properties = baseType.GetProperties();

                if (properties.Length > 0)
                {
                    foreach (PropertyInfo testProp in properties)
                    {
                        if (testProp.Name == "RenderAppearance")
                        {
                            object propertyValue = testProp.GetValue(theMaterial, null);

                            if (propertyValue is Autodesk.Revit.DB.Visual.Asset) //<--- looks like an Asset - we need those!
                            {
                                Autodesk.Revit.DB.Visual.Asset propertyValueAsAsset = propertyValue as Autodesk.Revit.DB.Visual.Asset;

                                Type propertyValueAsAssetType = propertyValueAsAsset.GetType();
                                PropertyInfo[] propertiesOfTheProperty = propertyValueAsAssetType.GetProperties();
                                foreach (PropertyInfo pi in propertiesOfTheProperty)
                                {
                                    if (null != pi)
                                    {
                                        ParameterInfo[] parameters = pi.GetIndexParameters();

                                        if (parameters.Length > 0)
                                        {
                                            foreach (ParameterInfo parameter in parameters) //<-- We want to find it by Name. we know Name is a string
                                            {
                                                {
                                                    // Only indexers taking a String argument are used,
                                                    // since every lookup below is by name; each such
                                                    // parameter runs the block once.
                                                    if (parameter.ParameterType == typeof(String))
                                                    {
                                                        // The raw colormap_Bitmap string decides texture or
                                                        // colour below, with no file name processing
                                                        // applied.
                                                        string colormap_Bitmap = getStringParameterByName(pi, propertyValueAsAsset, "colormap_Bitmap");

                                                        double colormap_RealWorldScale = getDoubleParameterByName(pi, propertyValueAsAsset, "colormap_RealWorldScale");

                                                        string bumpmap_Bitmap = getStringParameterByName(pi, propertyValueAsAsset, "bumpmap_Bitmap");

                                                        double bumpmap_RealWorldScale = getDoubleParameterByName(pi, propertyValueAsAsset, "bumpmap_RealWorldScale");


                                                        // The fallback colour comes from generic_diffuse,
                                                        // the entry handleGenericMaterial_2012 also reads.
                                                        DoubleArray doubleArray = getDoubleArrayParameterByName(pi, propertyValueAsAsset, "generic_diffuse");


                                                        // "EMPTY_PARAMETER_VALUE" selects the colour path.
                                                        // The colour array is listed in the summary, and if
                                                        // it has entries its elements 0 to 2 become the
                                                        // diffuse colour.
                                                        if (colormap_Bitmap == "EMPTY_PARAMETER_VALUE")
                                                        {
                                                            msg += "ceramic_color: ";
                                                            int length = doubleArray.Size;
                                                            // With [0.2, 0.4, 0.6] the text reads "0.2, 0.4,
                                                            // 0.6\n" and setDiffuseColor gets (0.2f, 0.4f,
                                                            // 0.6f). An empty array leaves only the label and no
                                                            // colour.
                                                            for (int q = 0; q < length; q++)
                                                            {
                                                                msg += doubleArray[q].ToString();
                                                                if (q < (length - 1))
                                                                {
                                                                    msg += ", ";
                                                                }
                                                                else
                                                                {
                                                                    msg += "\n";
                                                                }
                                                            }
                                                            if (length > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else if (colormap_Bitmap.Length == 0)
                                                        {
                                                            // An empty name, which is checked only after the
                                                            // sentinel, takes the same listing and colour path.
                                                            msg += "ceramic_color: ";
                                                            int length = doubleArray.Size;
                                                            for (int q = 0; q < length; q++)
                                                            {
                                                                msg += doubleArray[q].ToString();
                                                                if (q < (length - 1))
                                                                {
                                                                    msg += ", ";
                                                                }
                                                                else
                                                                {
                                                                    msg += "\n";
                                                                }
                                                            }
                                                            if (length > 0)
                                                                _sceneHandlerDotNET.setDiffuseColor((float)doubleArray[0],
                                                                                            (float)doubleArray[1],
                                                                                            (float)doubleArray[2]);
                                                        }
                                                        else
                                                        {
                                                            // A non-empty, non-sentinel name is reported with
                                                            // its scale and then used as the diffuse texture.
                                                            msg += "colormap_Bitmap: ";
                                                            msg += colormap_Bitmap;
                                                            msg += "\n";

                                                            msg += "colormap_RealWorldScale: ";
                                                            msg += colormap_RealWorldScale.ToString();
                                                            msg += "\n";

                                                            // Only the name is sent; the scale appears in the
                                                            // summary text but is not passed to the scene
                                                            // handler.
                                                            _sceneHandlerDotNET.setDiffuseTexture(colormap_Bitmap);
                                                        }

                                                        // Bump details enter the summary only when
                                                        // bumpmap_Bitmap is neither the sentinel nor empty,
                                                        // and are never sent to the scene handler.
                                                        if (!((bumpmap_Bitmap == "EMPTY_PARAMETER_VALUE") || (bumpmap_Bitmap.Length == 0)))
                                                        {
                                                            msg += "bumpmap_Bitmap: ";
                                                            msg += bumpmap_Bitmap;
                                                            msg += "\n";

                                                            msg += "bumpmap_RealWorldScale: ";
                                                            msg += bumpmap_RealWorldScale.ToString();
                                                            msg += "\n";
                                                        }

                                                        // A blank line ends the block for this String index
                                                        // parameter in the summary.
                                                        msg += "\n";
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

                // Shown once, after all indexers, with the id, name and whatever the String index
                // parameters added.
                MessageBox.Show(msg);
            }
            // Pairs with the beginMaterial call at the start of the method.
            _sceneHandlerDotNET.endMaterial();
        }
    }
}
