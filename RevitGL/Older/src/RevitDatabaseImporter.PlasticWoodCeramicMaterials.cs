/*
 * Reads a Revit material's render appearance asset and sends either its diffuse colour or its
 * diffuse texture to the scene handler. While doing so it builds a text report of the values it
 * found and shows it in a modal dialog. The plastic, wood and ceramic handlers share one shape:
 * open a material on _sceneHandlerDotNET by its integer id, find the RenderAppearance asset
 * through reflection, and pull the colour map, bump map and a per-kind colour array through the
 * get…ParameterByName helpers. Each handler then closes the material, so every set call falls
 * between beginMaterial and endMaterial. The two listing methods walk asset properties by their
 * runtime type and only build and show dialogs; they make no scene handler calls.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Autodesk.Revit.Utility;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Handles a plastic/vinyl material and takes its plain colour from "plasticvinyl_color".
        /// Control runs begin material, inspect asset, report, end material. The report dialog is
        /// shown before endMaterial, so the material stays open on the scene handler until the user
        /// closes the dialog.
        /// </summary>
        private void handlePlasticMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            // The element id's integer value keys the material on the scene handler, and the same
            // number is printed in the report below.
            int matId = theMaterial.Id.IntegerValue;
            _sceneHandlerDotNET.beginMaterial(matId);

            // asset_info collects the human-readable report. Every branch below only appends to
            // it, and it is shown once at the end of the method.
            String asset_info = "handlePlasticMaterial: \n";
            asset_info += "Material Id: " + theMaterial.Id.IntegerValue.ToString() + "\n";
            asset_info += "Material Name: " + theMaterial.Name + "\n";

            // Reflection over the material's public properties finds RenderAppearance by exact,
            // case-sensitive name. If no property has that name, or its value is not an Asset, no
            // scene set call is made and the dialog lists only the id and name.
            PropertyInfo[] props = theMaterial.GetType().GetProperties();
            if (props.Length>0)
            {
                foreach (PropertyInfo prop in props)
                {
                    if (prop.Name == "RenderAppearance")
                    {
                        // GetValue with a null index array reads a non-indexed property, which is
                        // what RenderAppearance is expected to be here.
                        object value = prop.GetValue(theMaterial, null);
                        if (value is Asset)
                        {
                            Asset asset = value as Asset;

                            // The asset's own public properties are scanned, and only those that
                            // take index parameters, that is indexers, go further.
                            PropertyInfo[] properties = asset.GetType().GetProperties();
                            foreach (PropertyInfo prop2 in properties)
                            {
                                if (null != prop2)
                                {
                                    // GetIndexParameters returns an empty array for ordinary
                                    // properties, so the length check below filters them out.
                                    ParameterInfo[] parameters = prop2.GetIndexParameters();
                                    if (0 < parameters.Length)
                                    {
                                        foreach (ParameterInfo parameter in parameters)
                                        {
                                            // The whole extraction runs once for every
                                            // string-typed index parameter found. If more than one
                                            // such indexer exists, the scene calls and the report
                                            // block repeat for each. prop2 is the indexer the
                                            // helpers then read through.
                                            if (parameter.ParameterType == typeof(string))
                                            {
                                                // The helpers receive the indexer, the asset and a
                                                // parameter name. The lookup itself is done
                                                // elsewhere in this class, and the results are used
                                                // here without a null check.
                                                string colorMap_bitmap = getStringParameterByName(prop2, asset, "colormap_Bitmap");
                                                // The real-world scale is read on every pass but is
                                                // only printed in the texture branch.
                                                double colorMap_realWorldScale = getDoubleParameterByName(prop2, asset, "colormap_RealWorldScale");
                                                
                                                string bumpMap_bitmap = getStringParameterByName(prop2, asset, "bumpmap_Bitmap");
                                                double bumpMap_realWorldScale = getDoubleParameterByName(prop2, asset, "bumpmap_RealWorldScale");
                                                
                                                // Plastic materials take their plain colour from
                                                // "plasticvinyl_color". It is read on every pass,
                                                // even when a colour bitmap wins below and the array
                                                // goes unused.
                                                DoubleArray color = getDoubleArrayParameterByName(prop2, asset, "plasticvinyl_color"); 
                                                // Three cases pick the diffuse source. The literal
                                                // "EMPTY_PARAMETER_VALUE" and an empty string both
                                                // fall back to the colour array, and any other
                                                // string is treated as a bitmap path. For example,
                                                // "" takes the second branch and sends the colour,
                                                // while "tile.png" takes the last branch and sends
                                                // only the texture.
                                                if (colorMap_bitmap == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    asset_info += "ceramic_color: ";
                                                    // Values are listed comma separated, with a newline
                                                    // after the last one. For example, Size 3 holding
                                                    // 0.8, 0.2 and 0.1 appends "0.8, 0.2, 0.1" plus a
                                                    // newline. double.ToString uses the current culture,
                                                    // so the decimal separator follows the machine's
                                                    // settings.
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1) {
                                                            asset_info += ", ";
                                                        } else {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    // Only entries 0, 1 and 2 are passed, narrowed from
                                                    // double to float, as the three colour channels.
                                                    // With Size 0 no colour call is made at all.
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                } else if (colorMap_bitmap.Length == 0)
                                                {
                                                    // Same listing and the same colour call as the
                                                    // sentinel branch, reached when the bitmap string is
                                                    // empty.
                                                    asset_info += "ceramic_color: ";
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1) {
                                                            asset_info += ", ";
                                                        } else {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                } else {
                                                    // A bitmap string that is neither the sentinel nor
                                                    // empty goes here. The path and its real-world scale
                                                    // go into the report, and the colour array is
                                                    // neither listed nor sent.
                                                    asset_info += "colormap_Bitmap: ";
                                                    asset_info += colorMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "colormap_RealWorldScale: ";
                                                    asset_info += colorMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                    // Only the bitmap path reaches the scene handler.
                                                    // colorMap_realWorldScale appears in the report text
                                                    // but is not passed along.
                                                    _sceneHandlerDotNET.setDiffuseTexture(colorMap_bitmap);
                                                }

                                                // The bump map is reported only when its string is
                                                // neither the sentinel nor empty. Its path and scale
                                                // appear in the report text, and no scene call
                                                // receives them.
                                                if ((bumpMap_bitmap != "EMPTY_PARAMETER_VALUE") && (bumpMap_bitmap.Length > 0))
                                                {
                                                    asset_info += "bumpmap_Bitmap: ";
                                                    asset_info += bumpMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "bumpmap_RealWorldScale: ";
                                                    asset_info += bumpMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                }

                                                // A blank line ends this pass's block, so the blocks
                                                // stay apart when several string indexers are found.
                                                asset_info += "\n";
                                            }
                                        } //foreach (ParameterInfo parameter in parameters)
                                    }
                                }
                            }
                        }
                    }
                } 
            }
            // MessageBox.Show is modal, so the import waits here until the user dismisses the
            // report.
            System.Windows.Forms.MessageBox.Show(asset_info);
            // Closes the material opened with matId at the top. It runs only after the dialog has
            // been dismissed.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Wood variant of the plastic handler. The control flow, report layout and scene calls are
        /// identical, but the plain colour comes from "wood_color".
        /// </summary>
        private void handleWoodMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            int matId = theMaterial.Id.IntegerValue;
            _sceneHandlerDotNET.beginMaterial(matId);

            String asset_info = "handleWoodMaterial: \n";
            asset_info += "Material Id: " + theMaterial.Id.IntegerValue.ToString() + "\n";
            asset_info += "Material Name: " + theMaterial.Name + "\n";

            PropertyInfo[] props = theMaterial.GetType().GetProperties();
            if (props.Length > 0)
            {
                foreach (PropertyInfo prop in props)
                {
                    if (prop.Name == "RenderAppearance")
                    {
                        // Reads RenderAppearance without index arguments, exactly as in the
                        // plastic handler.
                        object value = prop.GetValue(theMaterial, null);
                        if (value is Asset)
                        {
                            Asset asset = value as Asset;

                            PropertyInfo[] properties = asset.GetType().GetProperties();
                            foreach (PropertyInfo prop2 in properties)
                            {
                                if (null != prop2)
                                {
                                    // As before, only indexers pass, and each string-typed index
                                    // parameter triggers one full extraction pass.
                                    ParameterInfo[] parameters = prop2.GetIndexParameters();
                                    if (0 < parameters.Length)
                                    {
                                        foreach (ParameterInfo parameter in parameters)
                                        {
                                            if (parameter.ParameterType == typeof(string))
                                            {
                                                string colorMap_bitmap = getStringParameterByName(prop2, asset, "colormap_Bitmap");
                                                double colorMap_realWorldScale = getDoubleParameterByName(prop2, asset, "colormap_RealWorldScale");

                                                string bumpMap_bitmap = getStringParameterByName(prop2, asset, "bumpmap_Bitmap");
                                                double bumpMap_realWorldScale = getDoubleParameterByName(prop2, asset, "bumpmap_RealWorldScale");

                                                // The colour source is the "wood_color" array. The
                                                // bitmap and bump reads above are the same names
                                                // used by the plastic and ceramic handlers.
                                                DoubleArray color = getDoubleArrayParameterByName(prop2, asset, "wood_color");
                                                // A sentinel or empty bitmap string selects the
                                                // colour array, and anything else selects the
                                                // texture. For example, an empty string with
                                                // wood_color holding 0.5, 0.3, 0.1 sends those three
                                                // values as floats.
                                                if (colorMap_bitmap == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    asset_info += "ceramic_color: ";
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1)
                                                        {
                                                            asset_info += ", ";
                                                        }
                                                        else
                                                        {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    // Requires at least one entry before reading indices
                                                    // 0 to 2, and with Size 0 no colour call is made.
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                }
                                                else if (colorMap_bitmap.Length == 0)
                                                {
                                                    // Empty-string case, identical in effect to the
                                                    // sentinel case above.
                                                    asset_info += "ceramic_color: ";
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1) {
                                                            asset_info += ", ";
                                                        } else {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                }
                                                else {
                                                    // Texture branch: when a bitmap string is present,
                                                    // the wood colour array is ignored.
                                                    asset_info += "colormap_Bitmap: ";
                                                    asset_info += colorMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "colormap_RealWorldScale: ";
                                                    asset_info += colorMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                    _sceneHandlerDotNET.setDiffuseTexture(colorMap_bitmap);
                                                }

                                                // Bump values are added to the report under the same
                                                // non-sentinel, non-empty rule as the colour
                                                // bitmap's texture branch.
                                                if ((bumpMap_bitmap != "EMPTY_PARAMETER_VALUE") && (bumpMap_bitmap.Length > 0))
                                                {
                                                    asset_info += "bumpmap_Bitmap: ";
                                                    asset_info += bumpMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "bumpmap_RealWorldScale: ";
                                                    asset_info += bumpMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                }

                                                asset_info += "\n";
                                            }
                                        } //foreach (ParameterInfo parameter in parameters)
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The report is shown modally, and only after it closes is the material ended on the
            // scene handler.
            System.Windows.Forms.MessageBox.Show(asset_info);
            _sceneHandlerDotNET.endMaterial();
        }
    
        /// <summary>
        /// Ceramic variant. It shows an extra start dialog and lists the material category. On the
        /// plain-colour paths it passes the colour to the scene as the diffuse colour, and the
        /// texture path sets the diffuse texture.
        /// </summary>
        private void handleCeramicMaterial(Autodesk.Revit.DB.Material theMaterial)
        {
            // This entry dialog is modal too, so each ceramic material shows at least two dialogs,
            // this one and the report at the end, before endMaterial runs.
            System.Windows.Forms.MessageBox.Show("handleCeramicMaterial BEGIN");
            
            int matId = theMaterial.Id.IntegerValue;
            // beginMaterial runs after the entry dialog has closed, so nothing is opened on the
            // scene handler while it is showing.
            _sceneHandlerDotNET.beginMaterial(matId);

            String asset_info = "handleCeramicMaterial: \n";
            // extractMaterialCategory is called before any asset inspection. Its result is only
            // appended as text and plays no part in choosing a branch.
            String cat = extractMaterialCategory(theMaterial);
            asset_info += "Material category: "; 
            asset_info += cat;
            asset_info += "\n";
            asset_info += "Material Id: " + theMaterial.Id.IntegerValue.ToString() + "\n";
            asset_info += "Material Name: " + theMaterial.Name + "\n";

            PropertyInfo[] props = theMaterial.GetType().GetProperties();
            if (props.Length > 0)
            {
                foreach (PropertyInfo prop in props)
                {
                    if (prop.Name == "RenderAppearance")
                    {
                        // Reading RenderAppearance through reflection follows the same rule as the
                        // other handlers: any other value type leaves the report with only
                        // category, id and name.
                        object value = prop.GetValue(theMaterial, null);
                        if (value is Asset)
                        {
                            Asset asset = value as Asset;

                            PropertyInfo[] properties = asset.GetType().GetProperties();
                            foreach (PropertyInfo prop2 in properties)
                            {
                                if (null != prop2)
                                {
                                    ParameterInfo[] parameters = prop2.GetIndexParameters();
                                    if (0 < parameters.Length)
                                    {
                                        foreach (ParameterInfo parameter in parameters)
                                        {
                                            // One extraction pass per string-typed index
                                            // parameter, exactly as in the plastic and wood
                                            // handlers.
                                            if (parameter.ParameterType == typeof(string))
                                            {
                                                string colorMap_bitmap = getStringParameterByName(prop2, asset, "colormap_Bitmap");
                                                double colorMap_realWorldScale = getDoubleParameterByName(prop2, asset, "colormap_RealWorldScale");
                                                
                                                string bumpMap_bitmap = getStringParameterByName(prop2, asset, "bumpmap_Bitmap");
                                                double bumpMap_realWorldScale = getDoubleParameterByName(prop2, asset, "bumpmap_RealWorldScale");

                                                // "ceramic_color" is read and listed. Both
                                                // plain-colour branches below pass it to
                                                // setDiffuseColor.
                                                DoubleArray color = getDoubleArrayParameterByName(prop2, asset, "ceramic_color"); 
                                                // The same three-way choice applies: sentinel or
                                                // empty string sends the colour, and any other
                                                // string sends the texture. For example,
                                                // "EMPTY_PARAMETER_VALUE" with a four-entry array
                                                // lists all four values but passes only the first
                                                // three.
                                                if (colorMap_bitmap == "EMPTY_PARAMETER_VALUE")
                                                {
                                                    asset_info += "ceramic_color: ";
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1)
                                                        {
                                                            asset_info += ", ";
                                                        }
                                                        else
                                                        {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                }
                                                else if (colorMap_bitmap.Length == 0)
                                                {
                                                    // Empty-string case, listing and sending the colour
                                                    // the same way as the sentinel case.
                                                    asset_info += "ceramic_color: ";
                                                    int ccount = color.Size;
                                                    for (int i = 0; i < ccount; i++)
                                                    {
                                                        asset_info += color[i].ToString();
                                                        if (i < ccount - 1) {
                                                            asset_info += ", ";
                                                        } else {
                                                            asset_info += "\n";
                                                        }
                                                    }
                                                    if (ccount > 0)
                                                    {
                                                        _sceneHandlerDotNET.setDiffuseColor((float)color[0], (float)color[1], (float)color[2]);
                                                    }
                                                }
                                                else {
                                                    asset_info += "colormap_Bitmap: ";
                                                    asset_info += colorMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "colormap_RealWorldScale: ";
                                                    asset_info += colorMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                    // This branch sets the bitmap as the diffuse
                                                    // texture for ceramic materials.
                                                    _sceneHandlerDotNET.setDiffuseTexture(colorMap_bitmap);
                                                }

                                                // The bump map is reported under the same rule as in
                                                // the other handlers and is not passed to the scene
                                                // handler.
                                                if ((bumpMap_bitmap != "EMPTY_PARAMETER_VALUE") && (bumpMap_bitmap.Length > 0))
                                                {
                                                    asset_info += "bumpmap_Bitmap: ";
                                                    asset_info += bumpMap_bitmap;
                                                    asset_info += "\n";
                                                    asset_info += "bumpmap_RealWorldScale: ";
                                                    asset_info += bumpMap_realWorldScale.ToString();
                                                    asset_info += "\n";
                                                }

                                                asset_info += "\n";
                                            }
                                        } //foreach (ParameterInfo parameter in parameters)
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The final report shows the category line first, then id, name and each pass's block.
            System.Windows.Forms.MessageBox.Show(asset_info);
            // Ends the material begun at the top, after both dialogs have been dismissed.
            _sceneHandlerDotNET.endMaterial();
        }

        /// <summary>
        /// Dumps every property of an asset by index, formatting each by its runtime type, and
        /// shows the text in batches of sixteen properties per dialog. It is reached from
        /// listAssetProperty_2014 when a property is itself an Asset. It does not descend into
        /// nested assets or references on its own.
        /// </summary>
        private void listAsset_2014(Autodesk.Revit.Utility.Asset rendAss)
        {
            // A null asset returns before any dialog is shown.
            if (null == rendAss)
                return;

            String asset_info = "ASSET SET ITR: \n";
            // The connected-property list size and the connected count are reported separately,
            // each only when it is above zero, so an asset with neither adds no line here.
            IList<AssetProperty> list = rendAss.GetAllConnectedProperties();
            if (list.Count > 0)
            {
                asset_info += "rendAss Conn props List Size = " + list.Count + " \n";
            }

            if (rendAss.NumberOfConnectedProperties > 0)
            {
                asset_info += "rendAss Num conn props = " + rendAss.NumberOfConnectedProperties + " \n";
            }

            // iter counts the properties appended since the last dialog was shown.
            int iter = 0;
            // Properties are read by position, from 0 to Size-1, through the asset's integer
            // indexer.
            for (int i = 0; i < rendAss.Size; i++)
            {
                Autodesk.Revit.Utility.AssetProperty val = rendAss[i];
                // The type checks run in order and the first match wins. String, Integer, Enum,
                // Double and Boolean each print "Name= Value" followed by their connection counts
                // when those are above zero.
                if (val is AssetPropertyString)
                {
                    AssetPropertyString val2 = val as AssetPropertyString;
                    asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                    IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                    if (list_array.Count > 0)
                    {
                        asset_info += "Conn props List Size = " + list_array.Count + " \n";
                    }

                    if (val2.NumberOfConnectedProperties > 0)
                    {
                        asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                    }
                }
                else if (val is AssetPropertyInteger)
                {
                    AssetPropertyInteger val2 = val as AssetPropertyInteger;
                    asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                    IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                    if (list_array.Count > 0)
                    {
                        asset_info += "Conn props List Size = " + list_array.Count + " \n";
                    }

                    if (val2.NumberOfConnectedProperties > 0)
                    {
                        asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                    }
                }
                else if (val is AssetPropertyEnum)
                {
                    AssetPropertyEnum val2 = val as AssetPropertyEnum;
                    asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                    IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                    if (list_array.Count > 0)
                    {
                        asset_info += "Conn props List Size = " + list_array.Count + " \n";
                    }

                    if (val2.NumberOfConnectedProperties > 0)
                    {
                        asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                    }
                }
                else if (val is AssetPropertyDouble)
                {
                    AssetPropertyDouble val2 = val as AssetPropertyDouble;
                    asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                    IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                    if (list_array.Count > 0)
                    {
                        asset_info += "Conn props List Size = " + list_array.Count + " \n";
                    }

                    if (val2.NumberOfConnectedProperties > 0)
                    {
                        asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                    }
                }
                else if (val is AssetPropertyBoolean)
                {
                    AssetPropertyBoolean val2 = val as AssetPropertyBoolean;
                    asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                    IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                    if (list_array.Count > 0)
                    {
                        asset_info += "Conn props List Size = " + list_array.Count + " \n";
                    }

                    if (val2.NumberOfConnectedProperties > 0)
                    {
                        asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                    }
                }
				else if(val is AssetPropertyReference) {
					// References print no value. The count of connected property names is always
					// printed, then the name, then the same two conditional counts, so "Num conn
					// props" can appear twice for one reference.
					AssetPropertyReference val2 = val as AssetPropertyReference;
					asset_info += "Is AssetPropertyReference \n";

					IList<string> list_array1 = val2.GetConnectedPropertiesNames();
					asset_info += "Num conn props = " + list_array1.Count + " \n";

					asset_info += val2.Name + " \n";

					IList<AssetProperty> list_array2 = val2.GetAllConnectedProperties();
					if (list_array2.Count > 0)
					{
						asset_info += "Conn props List Size = " + list_array2.Count + " \n";
					}

					if (val2.NumberOfConnectedProperties > 0)
					{
						asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
					}
				}
                else
                {
                    // Any other property type prints its name joined directly to its ToString text
                    // with the "OTHER TYPE" marker, and no connection counts.
                    asset_info += val.Name + val.ToString() + "OTHER TYPE \r\n";
                }


                // At the 16th property since the last dialog, iter becomes 16 and passes 15, so
                // the batch is shown and the text restarts with a SUB header. For example, Size 40
                // gives dialogs after properties 16 and 32, then the final one below with the last
                // 8.
                iter++;
                if (iter > 15)
                {
                    System.Windows.Forms.MessageBox.Show(asset_info);
                    asset_info = "ASSET SET ITR SUB: \n";
                    iter = 0;
                }
            }

            // This final dialog is always shown for a non-null asset. When Size is a positive
            // multiple of 16, for example 32, the batch was just reset, so this dialog carries
            // only the SUB header.
            System.Windows.Forms.MessageBox.Show(asset_info);

        }

        /// <summary>
        /// Describes one asset property in a single dialog, using the same per-type formatting as
        /// listAsset_2014.
        /// </summary>
        private void listAssetProperty_2014(Autodesk.Revit.Utility.AssetProperty property)
        {
            String asset_info = "REVIT ASSETPROPERTY INFO: \n";
            // The checks run in order and the first matching type decides the branch, with Asset
            // tested after the value and reference types.
            if (property is AssetPropertyString)
            {
                AssetPropertyString val2 = property as AssetPropertyString;
                asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is AssetPropertyInteger)
            {
                AssetPropertyInteger val2 = property as AssetPropertyInteger;
                asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is AssetPropertyEnum)
            {
                AssetPropertyEnum val2 = property as AssetPropertyEnum;
                asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is AssetPropertyDouble)
            {
                AssetPropertyDouble val2 = property as AssetPropertyDouble;
                asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is AssetPropertyBoolean)
            {
                AssetPropertyBoolean val2 = property as AssetPropertyBoolean;
                asset_info += val2.Name + "= " + val2.Value.ToString() + "\r\n";

                IList<AssetProperty> list_array = val2.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is AssetPropertyReference)
            {
                // The reference branch matches listAsset_2014's: the name count is always printed,
                // and the other two counts only when they are above zero.
                AssetPropertyReference val2 = property as AssetPropertyReference;
                asset_info += "Is AssetPropertyReference \n";

                IList<string> list_array1 = val2.GetConnectedPropertiesNames();
                asset_info += "Num conn props = " + list_array1.Count + " \n";

                asset_info += val2.Name + " \n";

                IList<AssetProperty> list_array2 = val2.GetAllConnectedProperties();
                if (list_array2.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array2.Count + " \n";
                }

                if (val2.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + val2.NumberOfConnectedProperties + " \n";
                }
            }
            else if (property is Autodesk.Revit.Utility.Asset)
            {
                // A property that is itself an Asset gets a marker line and its Size, and is then
                // listed in full by listAsset_2014.
                Autodesk.Revit.Utility.Asset val2 = property as Autodesk.Revit.Utility.Asset;
                asset_info += "property is Asset!! \n";

                asset_info += "val.Size = " + val2.Size + " \n";

                // listAsset_2014 shows its own batch dialogs immediately, so they appear before
                // this method's summary, which is shown only at the end.
                listAsset_2014(val2);
            }
            else
            {
                // Fallback for unlisted types. Unlike listAsset_2014, this branch still reports
                // the connection counts after the "OTHER TYPE" line.
                asset_info += property.Name + property.ToString() + "OTHER TYPE \r\n";

                IList<AssetProperty> list_array = property.GetAllConnectedProperties();
                if (list_array.Count > 0)
                {
                    asset_info += "Conn props List Size = " + list_array.Count + " \n";
                }

                if (property.NumberOfConnectedProperties > 0)
                {
                    asset_info += "Num conn props = " + property.NumberOfConnectedProperties + " \n";
                }
            }

            // One dialog per call, shown after any dialogs from a nested asset listing.
            System.Windows.Forms.MessageBox.Show(asset_info);

        }
    }
}
