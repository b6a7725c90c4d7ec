/*
 * Turns Revit materials whose render appearance is a paint, plastic, wood or ceramic asset into
 * materials for a scene handler, and holds helpers that dump asset properties into message boxes.
 * Each handler follows the same path: open a material with beginMaterial using the Revit element
 * id, find the RenderAppearance property by reflection, and find the asset's string-keyed indexer.
 * It then reads the colour map, bump map and a per-kind colour through the get...ParameterByName
 * helpers and sets either a diffuse colour or a diffuse texture. Last it shows the collected text
 * in a modal dialog and calls endMaterial. The listing helpers walk asset properties by runtime
 * type, and listAssetProperty_2014 hands nested assets on to listAsset_2014.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;


namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {

        //***************************************************************************
        // handlePaintMaterial
        //***************************************************************************
        private void handlePaintMaterial(
            Autodesk.Revit.DB.Material theMaterial)
        {
            
            // Paint variant: the colour read from the asset is keyed wallpaint_color, and the
            // dialog still labels it ceramic_color. The id taken here is used twice, once to open
            // the scene material and once as text in the dialog, so both always show the same
            // integer.
            int revitMaterialID
                = theMaterial.Id.IntegerValue;
            // Every setDiffuseColor or setDiffuseTexture call below happens after this call and
            // before endMaterial at the end, the order all four handlers keep. No try/finally
            // surrounds the body, so an exception thrown in between leaves endMaterial uncalled.
            _sceneHandlerDotNET.beginMaterial(revitMaterialID);

            // The text gathers everything read for this material and is shown once, in the dialog
            // near the end. It starts with the handler name, so the dialog tells which of the four
            // handlers ran.
            String materialString = "handlePaintMaterial: \n";
            materialString += "Material Id: ";
            materialString += theMaterial.Id.IntegerValue.ToString();
            materialString += "\n";
            materialString += "Material Name: ";
            materialString += theMaterial.Name;
            materialString += "\n";
            // List all the material properties
            System.Reflection.PropertyInfo[] pinfo1 = theMaterial.GetType().GetProperties();
            // GetProperties returns the public properties of the material's runtime type. The loop
            // only acts on the one named RenderAppearance, so a type without that property gets no
            // diffuse colour or texture, yet still gets the dialog and endMaterial.
            if (pinfo1.Length > 0)
            {
                foreach (System.Reflection.PropertyInfo pi in pinfo1)
                {
                    if (pi.Name == "RenderAppearance")
                    {
                        // The value is read through reflection with no index arguments. A null
                        // result or any type other than Asset fails the is test below, and the
                        // material is then closed with no colour set.
                        Object objVal = pi.GetValue(theMaterial, null);
                        if (objVal is Autodesk.Revit.DB.Visual.Asset)
                        {
                            Autodesk.Revit.DB.Visual.Asset rendAss = objVal as Autodesk.Revit.DB.Visual.Asset;
                            // Here the asset itself is reflected. The target is its indexer, the
                            // only kind of property that has index parameters, and not its
                            // ordinary properties.
                            System.Reflection.PropertyInfo[] pinfo3 = rendAss.GetType().GetProperties();
                            foreach (System.Reflection.PropertyInfo pi3 in pinfo3)
                            {
                                if (null != pi3)
                                {
                                    // Properties with no index parameters give an empty array and
                                    // are skipped, so only indexers reach the inner loop.
                                    System.Reflection.ParameterInfo[] piParms
                                    = pi3.GetIndexParameters();
                                    if (piParms.Length > 0)
                                    {
                                        foreach (System.Reflection.ParameterInfo piParm in piParms)
                                        {
                                            // Only an index parameter typed string qualifies,
                                            // which picks the indexer that takes a text key over
                                            // one keyed by number. The whole block below runs once
                                            // for each such parameter it finds, so if more than
                                            // one qualified, the colour or texture calls and the
                                            // text would be repeated.
                                            if (piParm.ParameterType == typeof(string))
                                            {
                                                // The indexer's PropertyInfo is passed together with
                                                // the asset and a key name. All four reads happen
                                                // before any branch, so the bump map values are
                                                // fetched even when the colour map decides the
                                                // outcome.
                                                String colormapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "colormap_Bitmap");
                                                double colormapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "colormap_RealWorldScale");
                                                String bumpmapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "bumpmap_Bitmap");
                                                double bumpmapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "bumpmap_RealWorldScale");

                                                // This DoubleArray is the source for setDiffuseColor
                                                // when no colour map is used. Its Size decides both
                                                // how many numbers are printed and whether any
                                                // colour is set.
                                                Autodesk.Revit.DB.DoubleArray ceramicColor
                                                    = getDoubleArrayParameterByName
                                                        (pi3, rendAss, "wallpaint_color");

                                                // Two cases count as no colour map: the sentinel
                                                // text EMPTY_PARAMETER_VALUE, and an empty name.
                                                // Both take the same steps. Any other non-empty name
                                                // is treated as a file for the texture branch.
                                                if(colormapBitmap == "EMPTY_PARAMETER_VALUE")
                                                { 

                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = ceramicColor.Size;
                                                    // Prints each component, with a comma between values
                                                    // and a newline after the last. For example, Size 3
                                                    // with 0.5, 0.25 and 1 gives "ceramic_color: 0.5,
                                                    // 0.25, 1" followed by a newline. ToString follows
                                                    // the current culture, so the decimal separator can
                                                    // differ.
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += ceramicColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        // The colour passes through as three doubles
                                                        // narrowed to float, with no scaling or conversion
                                                        // here. Only the first three components are read, so
                                                        // a fourth value in the array appears in the text
                                                        // and nowhere else.
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(ceramicColor[0]),
                                                             (float)(ceramicColor[1]),
                                                             (float)(ceramicColor[2]));
                                                    }
                                                }
                                                else if (colormapBitmap.Length == 0)
                                                {
                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = ceramicColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += ceramicColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(ceramicColor[0]),
                                                             (float)(ceramicColor[1]),
                                                             (float)(ceramicColor[2]));
                                                    }
                                                }
                                                else
                                                {
                                                    // In this branch the named colour map wins. The
                                                    // colour array read above is neither printed nor
                                                    // applied, and the real-world scale only appears in
                                                    // the dialog text.
                                                    materialString += "colormap_Bitmap: ";
                                                    materialString += colormapBitmap;
                                                    materialString += "\n";
                                                    materialString += "colormap_RealWorldScale: ";
                                                    materialString += colormapRealWorldScale.ToString();
                                                    materialString += "\n";

                                                    // treat assumed external color map and create texture material
                                                    // set color texture, this is assumed to be a 4 bpp color bitmap file
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapBitmap);
                                                }

                                                // A bump map is reported only when it is neither the
                                                // sentinel nor empty. Its file name and scale go
                                                // into the text only; no scene handler call uses
                                                // them.
                                                if (bumpmapBitmap != "EMPTY_PARAMETER_VALUE" && bumpmapBitmap.Length > 0)
                                                {
                                                    materialString += "bumpmap_Bitmap: ";
                                                    materialString += bumpmapBitmap;
                                                    materialString += "\n";
                                                    materialString += "bumpmap_RealWorldScale: ";
                                                    materialString += bumpmapRealWorldScale.ToString();
                                                    materialString += "\n";
                                                }
                                                // Adds a blank line between blocks, which keeps
                                                // entries apart if the block runs more than once.
                                                materialString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }   // objVal is asset
                    }   // Render appearance
                }
            }   // material properties
            // MessageBox.Show is modal, so the import pauses here until the user closes the
            // dialog. endMaterial only runs after that, and the dialog appears even when nothing
            // was found.
            MessageBox.Show(materialString);
            // Closes the material opened at the start. It is reached whichever branch ran,
            // including when no asset or indexer was found.
            _sceneHandlerDotNET.endMaterial();
        }   // handlePaintMaterial


        //***************************************************************************
        // handlePlasticMaterial
        //***************************************************************************
        private void handlePlasticMaterial(
            Autodesk.Revit.DB.Material theMaterial)
        {

            // Plastic variant: the steps are the same as the paint handler, and the colour key is
            // plasticvinyl_color. The dialog header names this handler, while the colour line
            // still carries the ceramic_color label.
            int revitMaterialID
                = theMaterial.Id.IntegerValue;
            // Opens the scene material under the Revit id. Each diffuse call below lands between
            // this call and endMaterial.
            _sceneHandlerDotNET.beginMaterial(revitMaterialID);

            String materialString = "handlePlasticMaterial: \n";
            materialString += "Material Id: ";
            materialString += theMaterial.Id.IntegerValue.ToString();
            materialString += "\n";
            materialString += "Material Name: ";
            materialString += theMaterial.Name;
            materialString += "\n";
            // List all the material properties
            System.Reflection.PropertyInfo[] pinfo1 = theMaterial.GetType().GetProperties();
            // Looks up RenderAppearance by name through reflection. Without it, the material gets
            // only the dialog and endMaterial.
            if (pinfo1.Length > 0)
            {
                foreach (System.Reflection.PropertyInfo pi in pinfo1)
                {
                    if (pi.Name == "RenderAppearance")
                    {
                        Object objVal = pi.GetValue(theMaterial, null);
                        if (objVal is Autodesk.Revit.DB.Visual.Asset)
                        {
                            Autodesk.Revit.DB.Visual.Asset rendAss = objVal as Autodesk.Revit.DB.Visual.Asset;
                            System.Reflection.PropertyInfo[] pinfo3 = rendAss.GetType().GetProperties();
                            foreach (System.Reflection.PropertyInfo pi3 in pinfo3)
                            {
                                if (null != pi3)
                                {
                                    // Only indexed properties, meaning the asset's indexers, move
                                    // on to the string-key test.
                                    System.Reflection.ParameterInfo[] piParms
                                    = pi3.GetIndexParameters();
                                    if (piParms.Length > 0)
                                    {
                                        foreach (System.Reflection.ParameterInfo piParm in piParms)
                                        {
                                            if (piParm.ParameterType == typeof(string))
                                            {
                                                String colormapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "colormap_Bitmap");
                                                double colormapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "colormap_RealWorldScale");
                                                String bumpmapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "bumpmap_Bitmap");
                                                double bumpmapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "bumpmap_RealWorldScale");

                                                // The plastic colour array is the source for
                                                // setDiffuseColor in both no-map branches. A Size of
                                                // zero leaves the material without a diffuse colour.
                                                Autodesk.Revit.DB.DoubleArray plasticColor
                                                    = getDoubleArrayParameterByName
                                                        (pi3, rendAss, "plasticvinyl_color");

                                                // The sentinel text and an empty name lead to the
                                                // same colour path. Any other name is treated as a
                                                // texture file.
                                                if (colormapBitmap == "EMPTY_PARAMETER_VALUE")
                                                {

                                                    // For example, plasticColor of 0.1, 0.2 and 0.3
                                                    // appends "ceramic_color: 0.1, 0.2, 0.3" plus a
                                                    // newline, then sets the diffuse colour to 0.1f,
                                                    // 0.2f and 0.3f.
                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = plasticColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += plasticColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(plasticColor[0]),
                                                             (float)(plasticColor[1]),
                                                             (float)(plasticColor[2]));
                                                    }
                                                }
                                                else if (colormapBitmap.Length == 0)
                                                {
                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = plasticColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += plasticColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(plasticColor[0]),
                                                             (float)(plasticColor[1]),
                                                             (float)(plasticColor[2]));
                                                    }
                                                }
                                                else
                                                {
                                                    // A named colour map replaces the plain colour; only
                                                    // the map name and scale go into the text. For
                                                    // example, colormapBitmap "wood.png" with scale 1
                                                    // adds those two lines and passes "wood.png" to
                                                    // setDiffuseTexture.
                                                    materialString += "colormap_Bitmap: ";
                                                    materialString += colormapBitmap;
                                                    materialString += "\n";
                                                    materialString += "colormap_RealWorldScale: ";
                                                    materialString += colormapRealWorldScale.ToString();
                                                    materialString += "\n";

                                                    // treat assumed external color map and create texture material
                                                    // set color texture, this is assumed to be a 4 bpp color bitmap file
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapBitmap);
                                                }

                                                // The same two-part test as in the colour map
                                                // choice: a bump map counts only when it is neither
                                                // the sentinel nor empty, and then it appears only
                                                // in the text.
                                                if (
                                                    bumpmapBitmap != "EMPTY_PARAMETER_VALUE" && bumpmapBitmap.Length > 0
                                                    )
                                                {
                                                    materialString += "bumpmap_Bitmap: ";
                                                    materialString += bumpmapBitmap;
                                                    materialString += "\n";
                                                    materialString += "bumpmap_RealWorldScale: ";
                                                    materialString += bumpmapRealWorldScale.ToString();
                                                    materialString += "\n";
                                                }
                                                materialString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }   // objVal is asset
                    }   // Render appearance
                }
            }   // material properties
            // Shows the collected text before the material is closed. The modal dialog blocks the
            // import until it is dismissed.
            MessageBox.Show(materialString);
            _sceneHandlerDotNET.endMaterial();
        }   // handlePlasticMaterial

        //***************************************************************************
        // handleWoodMaterial
        //***************************************************************************
        private void handleWoodMaterial(
            Autodesk.Revit.DB.Material theMaterial)
        {

            // Wood variant: the steps are the same as paint and plastic, with the colour read
            // under the wood_color key. The dialog header is handleWoodMaterial, and the colour
            // line keeps the ceramic_color label.
            int revitMaterialID
                = theMaterial.Id.IntegerValue;
            _sceneHandlerDotNET.beginMaterial(revitMaterialID);

            String materialString = "handleWoodMaterial: \n";
            materialString += "Material Id: ";
            materialString += theMaterial.Id.IntegerValue.ToString();
            materialString += "\n";
            materialString += "Material Name: ";
            materialString += theMaterial.Name;
            materialString += "\n";
            // List all the material properties
            System.Reflection.PropertyInfo[] pinfo1 = theMaterial.GetType().GetProperties();
            if (pinfo1.Length > 0)
            {
                foreach (System.Reflection.PropertyInfo pi in pinfo1)
                {
                    // Compares the exact property name, so only a property spelled
                    // RenderAppearance on the material's runtime type is read.
                    if (pi.Name == "RenderAppearance")
                    {
                        Object objVal = pi.GetValue(theMaterial, null);
                        if (objVal is Autodesk.Revit.DB.Visual.Asset)
                        {
                            Autodesk.Revit.DB.Visual.Asset rendAss = objVal as Autodesk.Revit.DB.Visual.Asset;
                            System.Reflection.PropertyInfo[] pinfo3 = rendAss.GetType().GetProperties();
                            foreach (System.Reflection.PropertyInfo pi3 in pinfo3)
                            {
                                if (null != pi3)
                                {
                                    System.Reflection.ParameterInfo[] piParms
                                    = pi3.GetIndexParameters();
                                    if (piParms.Length > 0)
                                    {
                                        foreach (System.Reflection.ParameterInfo piParm in piParms)
                                        {
                                            // Each string-typed index parameter of each indexer
                                            // runs the full read, branch and text block once.
                                            if (piParm.ParameterType == typeof(string))
                                            {
                                                String colormapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "colormap_Bitmap");
                                                double colormapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "colormap_RealWorldScale");
                                                String bumpmapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "bumpmap_Bitmap");
                                                double bumpmapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "bumpmap_RealWorldScale");

                                                // With no colour map, the wood colour sets the
                                                // diffuse colour. With a colour map, this array is
                                                // read but not used.
                                                Autodesk.Revit.DB.DoubleArray woodColor
                                                    = getDoubleArrayParameterByName
                                                        (pi3, rendAss, "wood_color");

                                                // The no-map test comes first: the sentinel text,
                                                // then the empty string. Only a name that is neither
                                                // reaches setDiffuseTexture.
                                                if (colormapBitmap == "EMPTY_PARAMETER_VALUE")
                                                {

                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = woodColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += woodColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        // Sends components 0, 1 and 2 as floats. An array of
                                                        // Size 3 holding 0.6, 0.4 and 0.2 becomes
                                                        // setDiffuseColor(0.6f, 0.4f, 0.2f).
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(woodColor[0]),
                                                             (float)(woodColor[1]),
                                                             (float)(woodColor[2]));
                                                    }
                                                }
                                                else if (colormapBitmap.Length == 0)
                                                {
                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = woodColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += woodColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(woodColor[0]),
                                                             (float)(woodColor[1]),
                                                             (float)(woodColor[2]));
                                                    }
                                                }
                                                else
                                                {
                                                    // A texture name takes this branch, and the wood
                                                    // colour is skipped for both the text and the scene.
                                                    materialString += "colormap_Bitmap: ";
                                                    materialString += colormapBitmap;
                                                    materialString += "\n";
                                                    materialString += "colormap_RealWorldScale: ";
                                                    materialString += colormapRealWorldScale.ToString();
                                                    materialString += "\n";

                                                    // treat assumed external color map and create texture material
                                                    // set color texture, this is assumed to be a 4 bpp color bitmap file
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapBitmap);
                                                }

                                                // Bump map details go into the text only when a real
                                                // name is present; nothing about bumps reaches the
                                                // scene handler.
                                                if (
                                                    bumpmapBitmap != "EMPTY_PARAMETER_VALUE" && bumpmapBitmap.Length > 0
                                                    )
                                                {
                                                    materialString += "bumpmap_Bitmap: ";
                                                    materialString += bumpmapBitmap;
                                                    materialString += "\n";
                                                    materialString += "bumpmap_RealWorldScale: ";
                                                    materialString += bumpmapRealWorldScale.ToString();
                                                    materialString += "\n";
                                                }
                                                materialString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }   // objVal is asset
                    }   // Render appearance
                }
            }   // material properties
            // The modal dialog comes before endMaterial here too, so the material stays open while
            // the user reads it.
            MessageBox.Show(materialString);
            _sceneHandlerDotNET.endMaterial();
        }   // handleWoodMaterial

        //***************************************************************************
        // handleCeramicMaterial
        //***************************************************************************
        private void handleCeramicMaterial(
            Autodesk.Revit.DB.Material theMaterial)
        {
            // Ceramic variant: it shows a BEGIN dialog before opening the material, so every
            // ceramic material raises at least two modal dialogs. It also adds a category line to
            // the text, and its empty-name branch sets the colour before printing the components.
            MessageBox.Show("handleCeramicMaterial BEGIN");
            int revitMaterialID
                = theMaterial.Id.IntegerValue;
            _sceneHandlerDotNET.beginMaterial(revitMaterialID);

            String materialString = "handleCeramicMaterial: \n";

            // The string returned by extractMaterialCategory is only written into the dialog text.
            // It does not change which branch runs or what the scene handler receives.
            String matCat = extractMaterialCategory(theMaterial);

            // The category line comes before the id and name, so this handler's dialog starts with
            // a line the other three do not have.
            materialString += "Material category: ";
            materialString += matCat;
            materialString += "\n";
            materialString += "Material Id: ";
            materialString += theMaterial.Id.IntegerValue.ToString();
            materialString += "\n";
            materialString += "Material Name: ";
            materialString += theMaterial.Name;
            materialString += "\n";
            // List all the material properties
            System.Reflection.PropertyInfo[] pinfo1 = theMaterial.GetType().GetProperties();
            if (pinfo1.Length > 0)
            {
                foreach (System.Reflection.PropertyInfo pi in pinfo1)
                {
                    // RenderAppearance is found by name among the public properties of the
                    // material's runtime type, as in the other handlers.
                    if (pi.Name == "RenderAppearance")
                    {
                        Object objVal = pi.GetValue(theMaterial, null);
                        if (objVal is Autodesk.Revit.DB.Visual.Asset)
                        {
                            Autodesk.Revit.DB.Visual.Asset rendAss = objVal as Autodesk.Revit.DB.Visual.Asset;
                            System.Reflection.PropertyInfo[] pinfo3 = rendAss.GetType().GetProperties();
                            foreach (System.Reflection.PropertyInfo pi3 in pinfo3)
                            {
                                if (null != pi3)
                                {
                                    System.Reflection.ParameterInfo[] piParms
                                    = pi3.GetIndexParameters();
                                    if (piParms.Length > 0)
                                    {
                                        foreach (System.Reflection.ParameterInfo piParm in piParms)
                                        {
                                            // The block below runs once for each string-typed
                                            // index parameter found on the asset's indexers.
                                            if (piParm.ParameterType == typeof(string))
                                            {
                                                String colormapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "colormap_Bitmap");
                                                double colormapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "colormap_RealWorldScale");
                                                String bumpmapBitmap
                                                    = getStringParameterByName
                                                        (pi3, rendAss, "bumpmap_Bitmap");
                                                double bumpmapRealWorldScale
                                                    = getDoubleParameterByName
                                                        (pi3, rendAss, "bumpmap_RealWorldScale");

                                                // This colour is read, shown in the dialog and
                                                // passed to setDiffuseColor when there is no
                                                // colour-map file.
                                                Autodesk.Revit.DB.DoubleArray ceramicColor
                                                    = getDoubleArrayParameterByName
                                                        (pi3, rendAss, "ceramic_color");

                                                // The sentinel text and an empty name both mean no
                                                // colour-map file. Each case adds text and sets the
                                                // plain colour.
                                                if (colormapBitmap == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    
                                                    materialString += "ceramic_color: ";
                                                    Int32 ccSize = ceramicColor.Size;
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += ceramicColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }
                                                    
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(ceramicColor[0]),
                                                             (float)(ceramicColor[1]),
                                                             (float)(ceramicColor[2]));
                                                    }
                                                }
                                                else if (colormapBitmap.Length == 0)
                                                {
                                                    // This gives the same text and the same diffuse
                                                    // colour as the sentinel case.
                                                    materialString += "ceramic_color: ";
                                                    // Size is read before the colour is set, so an empty
                                                    // array skips both the diffuse call and the printed
                                                    // values, leaving only the label.
                                                    Int32 ccSize = ceramicColor.Size;
                                                    // setDiffuseColor expects sRGB color in revit.
                                                    if (ccSize > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor
                                                            ((float)(ceramicColor[0]),
                                                             (float)(ceramicColor[1]),
                                                             (float)(ceramicColor[2]));
                                                    }
                                                    // Prints the same components as the sentinel branch.
                                                    // Because the colour was already sent, the order of
                                                    // these two steps does not change what the scene
                                                    // receives.
                                                    for (Int32 kk = 0; kk < ((Int32)ccSize); ++kk)
                                                    {
                                                        materialString += ceramicColor[kk].ToString();
                                                        if (kk < ((Int32)ccSize) - 1)
                                                        {
                                                            materialString += ", ";
                                                        }
                                                        else
                                                        {
                                                            materialString += "\n";
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // A named colour map gives a diffuse texture, and
                                                    // ceramic_color does not reach the scene in this
                                                    // case.
                                                    materialString += "colormap_Bitmap: ";
                                                    materialString += colormapBitmap;
                                                    materialString += "\n";
                                                    materialString += "colormap_RealWorldScale: ";
                                                    materialString += colormapRealWorldScale.ToString();
                                                    materialString += "\n";

                                                    // treat assumed external color map and create texture material
                                                    // set color texture, this is assumed to be a 4 bpp color bitmap file
                                                    _sceneHandlerDotNET.setDiffuseTexture(colormapBitmap);
                                                }

                                                // Bump data shows up only in the dialog and only for
                                                // a name that is neither the sentinel nor empty.
                                                if (
                                                    bumpmapBitmap != "EMPTY_PARAMETER_VALUE" && bumpmapBitmap.Length > 0
                                                    )
                                                {
                                                    materialString += "bumpmap_Bitmap: ";
                                                    materialString += bumpmapBitmap;
                                                    materialString += "\n";
                                                    materialString += "bumpmap_RealWorldScale: ";
                                                    materialString += bumpmapRealWorldScale.ToString();
                                                    materialString += "\n";
                                                }
                                                materialString += "\n";
                                            }
                                        }
                                    }
                                }
                            }
                        }   // objVal is asset
                    }   // Render appearance
                }
            }   // material properties
            // This second dialog shows the gathered text. endMaterial runs only after it closes.
            MessageBox.Show(materialString); 
            _sceneHandlerDotNET.endMaterial();
        }   // handleCeramicMaterial

        //***************************************************************************
        // getConnectedPropertiesNames - 2014:
        //***************************************************************************
        private IList<String> getConnectedPropertiesNames
            (Autodesk.Revit.DB.Visual.AssetPropertyReference theAPR)
        {
            // Builds the names of the properties connected to a reference property. A null
            // reference returns null, not an empty list, so callers have to check for that case.
            if (null == theAPR)
            {
                return null;
            }

            // A new list is made on each call, so callers can change the result without affecting
            // anything else.
            IList<String> theConnectedPropertyNames = new List<String>();

            // Access all the connected properties available
            IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                = theAPR.GetAllConnectedProperties();

            //Iterate through the list of connected properties capturing their names
            for (int index = 0; index < connectedProperties.Count; index++)
            {
                // Reads connected properties by index in their original order, so the returned
                // names keep that order.
                Autodesk.Revit.DB.Visual.AssetProperty ap = connectedProperties[index];

                // Skips null entries and entries without a name. The result can therefore be
                // shorter than the list GetAllConnectedProperties returns; three connected
                // properties with one unnamed give two names.
                if (null != ap && null != ap.Name)
                {
                    theConnectedPropertyNames.Add(ap.Name);
                }
            }

            // An empty list means either no connected properties or none with a name; null only
            // comes from the guard for a null reference.
            return theConnectedPropertyNames;
        }   // getConnectedPropertiesNames

        //***************************************************************************
        // listAsset_2014
        //***************************************************************************
        private void listAsset_2014(Autodesk.Revit.DB.Visual.Asset rendAss)
        {
            // Lists every property of an asset in modal dialogs, one line per property with its
            // name and value plus any connected-property counts. A null asset returns without any
            // dialog.
            if (null == rendAss)
            {
                return;
            }
            // The header text tells the first dialog apart from later batches, which start with
            // ASSET SET ITR SUB.
            String dbgAll = "ASSET SET ITR: \n";

            // Access all the connected properties available
            IList<Autodesk.Revit.DB.Visual.AssetProperty> assetConnectedProperties
                = rendAss.GetAllConnectedProperties();

            // Each of the asset's own two counts is printed only when it is above zero, so an
            // asset with no connected properties adds no count lines.
            if (assetConnectedProperties.Count > 0)
            {
                dbgAll += "rendAss Conn props List Size = " 
                    + assetConnectedProperties.Count.ToString()
                    + " \n";
            }
            // Prints the count the asset reports about itself, next to the length of the list
            // above, so both numbers can be compared in the dialog.
            if (rendAss.NumberOfConnectedProperties > 0)
            {
                dbgAll += "rendAss Num conn props = "
                    + rendAss.NumberOfConnectedProperties.ToString()
                    + " \n";
            }

            // Size bounds the index loop, and properties are read by integer index from 0 to Size
            // minus 1.
            int assetSetSize = rendAss.Size;
            int dbgLines = 0;
            for (int ii = 0; ii < assetSetSize; ++ii)
            {
                Autodesk.Revit.DB.Visual.AssetProperty val = rendAss[ii];
                // The checks run in a fixed order (String, Integer, Enum, Double, Boolean,
                // Reference), and the first match wins. A type matching none falls to the final
                // branch, which prints only its name and ToString.
                if (val is Autodesk.Revit.DB.Visual.AssetPropertyString)
                {
                    // For each typed property the value is printed with ToString, and the line
                    // ends with a carriage return and newline, while the count lines end with a
                    // newline only.
                    Autodesk.Revit.DB.Visual.AssetPropertyString avalStr = val as Autodesk.Revit.DB.Visual.AssetPropertyString;
                    dbgAll += avalStr.Name +
                    "= " + avalStr.Value.ToString() + "\r\n";

                    // Access all the connected properties available
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                        = avalStr.GetAllConnectedProperties();

                    if (connectedProperties.Count > 0)
                    {
                        dbgAll += "Conn props List Size = "
                            + connectedProperties.Count.ToString()
                            + " \n";
                    }
                    if (avalStr.NumberOfConnectedProperties > 0)
                    {
                        dbgAll += "Num conn props = "
                            + avalStr.NumberOfConnectedProperties.ToString()
                            + " \n";
                    }
                }
                else
                    if (val is Autodesk.Revit.DB.Visual.AssetPropertyInteger)
                    {
                        Autodesk.Revit.DB.Visual.AssetPropertyInteger avalInt = val as Autodesk.Revit.DB.Visual.AssetPropertyInteger;
                        dbgAll += avalInt.Name +
                        "= " + avalInt.Value.ToString() + "\r\n";
                        // Access all the connected properties available
                        IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                            = avalInt.GetAllConnectedProperties();

                        if (connectedProperties.Count > 0)
                        {
                            dbgAll += "Conn props List Size = "
                                + connectedProperties.Count.ToString()
                                + " \n";
                        }
                        if (avalInt.NumberOfConnectedProperties > 0)
                        {
                            dbgAll += "Num conn props = "
                                + avalInt.NumberOfConnectedProperties.ToString()
                                + " \n";
                        }
                    }
                    else
                        if (val is Autodesk.Revit.DB.Visual.AssetPropertyEnum)
                        {
                            Autodesk.Revit.DB.Visual.AssetPropertyEnum avalEnm = val as Autodesk.Revit.DB.Visual.AssetPropertyEnum;
                            dbgAll += avalEnm.Name +
                            "= " + avalEnm.Value.ToString() + "\r\n";
                            // Access all the connected properties available
                            IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                = avalEnm.GetAllConnectedProperties();

                            if (connectedProperties.Count > 0)
                            {
                                dbgAll += "Conn props List Size = "
                                    + connectedProperties.Count.ToString()
                                    + " \n";
                            }
                            if (avalEnm.NumberOfConnectedProperties > 0)
                            {
                                dbgAll += "Num conn props = "
                                    + avalEnm.NumberOfConnectedProperties.ToString()
                                    + " \n";
                            }
                        }
                        else
                            if (val is Autodesk.Revit.DB.Visual.AssetPropertyDouble)
                            {
                                Autodesk.Revit.DB.Visual.AssetPropertyDouble avalDbl = val as Autodesk.Revit.DB.Visual.AssetPropertyDouble;
                                dbgAll += avalDbl.Name +
                                "= " + avalDbl.Value.ToString() + "\r\n";
                                // Access all the connected properties available
                                IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                    = avalDbl.GetAllConnectedProperties();

                                if (connectedProperties.Count > 0)
                                {
                                    dbgAll += "Conn props List Size = "
                                        + connectedProperties.Count.ToString()
                                        + " \n";
                                }
                                if (avalDbl.NumberOfConnectedProperties > 0)
                                {
                                    dbgAll += "Num conn props = "
                                        + avalDbl.NumberOfConnectedProperties.ToString()
                                        + " \n";
                                }
                            }
                            else
                                if (val is Autodesk.Revit.DB.Visual.AssetPropertyBoolean)
                                {
                                    Autodesk.Revit.DB.Visual.AssetPropertyBoolean avalBln = val as Autodesk.Revit.DB.Visual.AssetPropertyBoolean;
                                    dbgAll += avalBln.Name +
                                    "= " + avalBln.Value.ToString() + "\r\n";
                                    // Access all the connected properties available
                                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                        = avalBln.GetAllConnectedProperties();

                                    if (connectedProperties.Count > 0)
                                    {
                                        dbgAll += "Conn props List Size = "
                                            + connectedProperties.Count.ToString()
                                            + " \n";
                                    }
                                    if (avalBln.NumberOfConnectedProperties > 0)
                                    {
                                        dbgAll += "Num conn props = "
                                            + avalBln.NumberOfConnectedProperties.ToString()
                                            + " \n";
                                    }
                                }
                                else
                                    if (val is Autodesk.Revit.DB.Visual.AssetPropertyReference)
                                    {
                                        // A reference property has no Value line. Its name line
                                        // comes after a marker and a count of named connections.
                                        Autodesk.Revit.DB.Visual.AssetPropertyReference avalRef = val as Autodesk.Revit.DB.Visual.AssetPropertyReference;
                                        dbgAll += "Is AssetPropertyReference \n";
                                        // avalRef cannot be null here because the is test matched,
                                        // so the helper returns a list, not null, and Count is
                                        // safe to read.
                                        IList<String> connectedPropertiesNames
                                            = getConnectedPropertiesNames(avalRef);

                                        // This count covers only connected properties with names,
                                        // so it can be smaller than the list size printed below.
                                        dbgAll += "Num conn props = "
                                            + connectedPropertiesNames.Count.ToString()
                                            + " \n";
                                        dbgAll += avalRef.Name + " \n";
                                        // Access all the connected properties available
                                        IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                            = avalRef.GetAllConnectedProperties();

                                        if (connectedProperties.Count > 0)
                                        {
                                            dbgAll += "Conn props List Size = "
                                                + connectedProperties.Count.ToString()
                                                + " \n";
                                        }
                                        if (avalRef.NumberOfConnectedProperties > 0)
                                        {
                                            dbgAll += "Num conn props = "
                                                + avalRef.NumberOfConnectedProperties.ToString()
                                                + " \n";
                                        }
                                    }
                                    else
                                    {
                                        // Types outside the six tested ones, including any nested
                                        // asset, get only their name and ToString, with no
                                        // connection counts.
                                        dbgAll += val.Name +
                                        val.ToString() + "OTHER TYPE \r\n";
                                    }
                // Counts the properties added since the last flush. Lines inside one property do
                // not count, so a batch can be longer than 16 lines of text.
                ++dbgLines;
                // When the count reaches 16, the batch is shown and a new one starts. For Size 40,
                // dialogs appear after properties 16 and 32, and the final dialog holds the last
                // 8.
                if (dbgLines > 15)
                {
                    MessageBox.Show(dbgAll);
                    // Restarts the buffer with the batch header. The old text has already been
                    // shown and is not shown again.
                    dbgAll = "ASSET SET ITR SUB: \n";
                    dbgLines = 0;
                }

            }
            // Shows what is left. When Size is an exact multiple of 16, or zero, this dialog holds
            // only a header and any count lines.
            MessageBox.Show(dbgAll);
        }   // ListAsset_2014

        //***************************************************************************
        // listAssetProperty_2014
        //***************************************************************************
        private void listAssetProperty_2014(Autodesk.Revit.DB.Visual.AssetProperty property)
        {
            // Get the connected properties for each property exposed in the Asset
            String dbgType = "REVIT ASSETPROPERTY INFO: \n";
            // Shows one property in a single modal dialog, using the same type chain as
            // listAsset_2014, plus a check for a nested Asset. A null property passes every is
            // test and reaches the final branch, where reading its Name throws.
            if (property is Autodesk.Revit.DB.Visual.AssetPropertyString)
            {
                // Strings, integers, enums, doubles and booleans each add a Name= Value line, then
                // connection counts only where they are above zero.
                Autodesk.Revit.DB.Visual.AssetPropertyString aVal1 = property as Autodesk.Revit.DB.Visual.AssetPropertyString;
                dbgType += aVal1.Name +
                "= " + aVal1.Value.ToString() + "\r\n";
                // Access all the connected properties available
                IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                    = aVal1.GetAllConnectedProperties();

                if (connectedProperties.Count > 0)
                {
                    dbgType += "Conn props List Size = "
                        + connectedProperties.Count.ToString()
                        + " \n";
                }
                if (aVal1.NumberOfConnectedProperties > 0)
                {
                    dbgType += "Num conn props = "
                        + aVal1.NumberOfConnectedProperties.ToString()
                        + " \n";
                }

            }
            else
                if (property is Autodesk.Revit.DB.Visual.AssetPropertyInteger)
                {
                    Autodesk.Revit.DB.Visual.AssetPropertyInteger aVal2 = property as Autodesk.Revit.DB.Visual.AssetPropertyInteger;
                    dbgType += aVal2.Name +
                    "= " + aVal2.Value.ToString() + "\r\n";
                    // Access all the connected properties available
                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                        = aVal2.GetAllConnectedProperties();

                    if (connectedProperties.Count > 0)
                    {
                        dbgType += "Conn props List Size = "
                            + connectedProperties.Count.ToString()
                            + " \n";
                    }
                    if (aVal2.NumberOfConnectedProperties > 0)
                    {
                        dbgType += "Num conn props = "
                            + aVal2.NumberOfConnectedProperties.ToString()
                            + " \n";
                    }
                }
                else
                    if (property is Autodesk.Revit.DB.Visual.AssetPropertyEnum)
                    {
                        Autodesk.Revit.DB.Visual.AssetPropertyEnum aVal3 = property as Autodesk.Revit.DB.Visual.AssetPropertyEnum;
                        dbgType += aVal3.Name +
                        "= " + aVal3.Value.ToString() + "\r\n";
                        // Access all the connected properties available
                        IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                            = aVal3.GetAllConnectedProperties();

                        if (connectedProperties.Count > 0)
                        {
                            dbgType += "Conn props List Size = "
                                + connectedProperties.Count.ToString()
                                + " \n";
                        }
                        if (aVal3.NumberOfConnectedProperties > 0)
                        {
                            dbgType += "Num conn props = "
                                + aVal3.NumberOfConnectedProperties.ToString()
                                + " \n";
                        }
                    }
                    else
                        if (property is Autodesk.Revit.DB.Visual.AssetPropertyDouble)
                        {
                            Autodesk.Revit.DB.Visual.AssetPropertyDouble aVal4 = property as Autodesk.Revit.DB.Visual.AssetPropertyDouble;
                            dbgType += aVal4.Name +
                            "= " + aVal4.Value.ToString() + "\r\n";
                            // Access all the connected properties available
                            IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                = aVal4.GetAllConnectedProperties();

                            if (connectedProperties.Count > 0)
                            {
                                dbgType += "Conn props List Size = "
                                    + connectedProperties.Count.ToString()
                                    + " \n";
                            }
                            if (aVal4.NumberOfConnectedProperties > 0)
                            {
                                dbgType += "Num conn props = "
                                    + aVal4.NumberOfConnectedProperties.ToString()
                                    + " \n";
                            }
                        }
                        else
                            if (property is Autodesk.Revit.DB.Visual.AssetPropertyBoolean)
                            {
                                Autodesk.Revit.DB.Visual.AssetPropertyBoolean aVal5 = property as Autodesk.Revit.DB.Visual.AssetPropertyBoolean;
                                dbgType += aVal5.Name +
                                "= " + aVal5.Value.ToString() + "\r\n";
                                // Access all the connected properties available
                                IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                    = aVal5.GetAllConnectedProperties();

                                if (connectedProperties.Count > 0)
                                {
                                    dbgType += "Conn props List Size = "
                                        + connectedProperties.Count.ToString()
                                        + " \n";
                                }
                                if (aVal5.NumberOfConnectedProperties > 0)
                                {
                                    dbgType += "Num conn props = "
                                        + aVal5.NumberOfConnectedProperties.ToString()
                                        + " \n";
                                }
                            }
                            else
                                if (property is Autodesk.Revit.DB.Visual.AssetPropertyReference)
                                {
                                    // getConnectedPropertiesNames is given a non-null reference
                                    // here, so its list can be counted directly.
                                    Autodesk.Revit.DB.Visual.AssetPropertyReference aVal6 = property as Autodesk.Revit.DB.Visual.AssetPropertyReference;
                                    dbgType += "Is AssetPropertyReference \n";
                                    IList<String> connectedPropertiesNames
                                        = getConnectedPropertiesNames(aVal6);

                                    // The named-connection count is printed before the property
                                    // name, the same order listAsset_2014 uses.
                                    dbgType += "Num conn props = "
                                        + connectedPropertiesNames.Count.ToString()
                                        + " \n";
                                    dbgType += aVal6.Name + " \n";
                                    // Access all the connected properties available
                                    IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                        = aVal6.GetAllConnectedProperties();

                                    if (connectedProperties.Count > 0)
                                    {
                                        dbgType += "Conn props List Size = "
                                            + connectedProperties.Count.ToString()
                                            + " \n";
                                    }
                                    if (aVal6.NumberOfConnectedProperties > 0)
                                    {
                                        dbgType += "Num conn props = "
                                            + aVal6.NumberOfConnectedProperties.ToString()
                                            + " \n";
                                    }

                                }
                                else
                                    if(property is Autodesk.Revit.DB.Visual.Asset)
                                    {
                                        // A nested asset gets a marker and its Size in this
                                        // method's text. Its contents are listed separately by
                                        // listAsset_2014.
                                        Autodesk.Revit.DB.Visual.Asset aVal7 = property as Autodesk.Revit.DB.Visual.Asset;
                                        dbgType += "property is Asset!! \n";
                                        dbgType += "val.Size = " + aVal7.Size.ToString() + " \n";
                                        // listAsset_2014 shows its own dialogs right away, so for
                                        // a nested asset those come before the one this method
                                        // shows at the end.
                                        listAsset_2014(aVal7);
                                    }
                                    else
                                    {
                                        // Other types print their name, then ToString, then OTHER
                                        // TYPE. Unlike the same branch in listAsset_2014, this one
                                        // also adds the connection counts.
                                        dbgType += property.Name +
                                        property.ToString() + "OTHER TYPE \r\n";
                                        // Access all the connected properties available
                                        IList<Autodesk.Revit.DB.Visual.AssetProperty> connectedProperties
                                            = property.GetAllConnectedProperties();

                                        if (connectedProperties.Count > 0)
                                        {
                                            dbgType += "Conn props List Size = "
                                                + connectedProperties.Count.ToString()
                                                + " \n";
                                        }
                                        if (property.NumberOfConnectedProperties > 0)
                                        {
                                            dbgType += "Num conn props = "
                                                + property.NumberOfConnectedProperties.ToString()
                                                + " \n";
                                        }
                                    }
            // Always shows exactly one dialog for the property, after any dialogs from a nested
            // asset listing.
            MessageBox.Show(dbgType);
        }   // listAssetProperty_2014
    }   // RevitDatabaseImporter
}   // RevitGL
