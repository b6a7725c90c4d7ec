/*
 * Imports the active Revit document's 3D view into a scene handler. It first checks that the
 * active view is 3D, then opens a model import on the handler and sends every perspective camera,
 * sorted by name. It gathers appearance and schema assets by name and materials by id, then runs a
 * CustomExporter with an ExportContext over the active View3D and closes the import with
 * endModelImport. When the active view is not a View3D, it instead walks the view's visible,
 * categorized elements through importElement and closes with endImport; any exception after the
 * import opens also closes it through endImport. The private helpers read material appearance
 * assets by reflection, through string indexers and typed Value properties, and build texture
 * paths against the asset library path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Set by ImportDirectly before the import runs. importRevitDatabase reads and writes its
        /// Maximum and steps it, so it depends on this being assigned first.
        /// </summary>
        private ProgressBar _progressBar;

        /// <summary>
        /// Receives every import call made here: the journal path, beginModelImport, camera
        /// positions, and the closing endModelImport or endImport. It is assigned by the
        /// constructor and also handed to ExportContext.
        /// </summary>
        public daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Assigned during each import, before assets or materials are gathered.
        /// getCorrectAssetFilename_2011 prefixes texture names with it and ExportContext receives
        /// it; it stays null until the first import reaches that step.
        /// </summary>
        public String _assetLibraryPath;

        /// <summary>
        /// Material elements keyed by ElementId.IntegerValue. Created on the first import and
        /// cleared on later ones, so it holds only the materials of the latest imported document.
        /// </summary>
        private Dictionary<int, Material> _materialByIdMap;
        /// <summary>
        /// Created on first use, and cleared on later imports, in the branch taken when the active
        /// view is not a View3D.
        /// </summary>
        private Dictionary<int, MaterialProperties> _materialPropertiesByIdMap;

        /// <summary>
        /// Stores the handler only; the progress bar, asset library path and maps are set up later
        /// by ImportDirectly and the import itself.
        /// </summary>
        public RevitDatabaseImporter(daltaRio.SceneHandlerDotNET sh)
        {
            _sceneHandlerDotNET = sh;
        }

        /// <summary>
        /// Entry point: stores and shows the progress bar, runs the import, then hides the bar.
        /// importRevitDatabase catches exceptions raised inside its try block, so those do not skip
        /// the hiding.
        /// </summary>
        public void ImportDirectly(ProgressBar progressBar)
        {
            _progressBar = progressBar;
            _progressBar.Visible = true;
            _progressBar.Show();

            importRevitDatabase();

            _progressBar.Visible = false;
            _progressBar.Hide();
        }

        private void importRevitDatabase()
        {
            Autodesk.Revit.DB.View activeView = RevitGLApp.revitUIApplication.ActiveUIDocument.Document.ActiveView;
            // ViewType.ToString() yields the enum member name, so this text test accepts only
            // ViewType.ThreeD. Any other view returns before beginModelImport, leaving nothing
            // open on the handler.
            if (activeView.ViewType.ToString() != "ThreeD")
            {
                MessageBox.Show("Must be standing in 3D view!!");
                return;
            }

            // True only between beginModelImport and a closing call. The catch uses it to call
            // endImport only when an import is actually open.
            bool importBegun = false;
            try
            {
                Autodesk.Revit.DB.Document revitDocument = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;
                
                String resultInfo = String.Empty;

                // First, find the exe path
                //
                IDictionary<String, String> theLibraryPathsDictionary = RevitGLApp.revitUIApplication.Application.GetLibraryPaths();
                String theRevitJournalFilename = RevitGLApp.revitUIApplication.Application.RecordingJournalFilename;

                // send Revit journal file name to the C# core 
                _sceneHandlerDotNET.setRevitJournalsPath(theRevitJournalFilename);

                // Opens the import on the scene handler. From here on every exit must close it,
                // through endModelImport, endImport, or the catch block.
                _sceneHandlerDotNET.beginModelImport("RVT", false);
                importBegun = true;

                resultInfo += "Journal file: ";
                resultInfo += theRevitJournalFilename;
                resultInfo += "\n";

                // Location of this add-in assembly on disk, later passed to ExportContext.
                string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;

                resultInfo += "ExecPath: ";
                resultInfo += exePath;
                resultInfo += "\n";

                int theLibraryPathsDictionarySize = theLibraryPathsDictionary.Count;
                
                resultInfo += "Number of entries: ";
                resultInfo += theLibraryPathsDictionarySize.ToString();
                resultInfo += "\n";

                foreach (KeyValuePair<String, String> theElement in theLibraryPathsDictionary)
                {
                    resultInfo += theElement.Key;
                    resultInfo += ": ";
                    resultInfo += theElement.Value;
                    resultInfo += "\n";
                    resultInfo += "\n";
                }

                // Revit does not return the textures library correctly via the API, so we hardcode the path here        
                _assetLibraryPath = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures";

                resultInfo += "ADSKAssetLibrary: \n";
                resultInfo += _assetLibraryPath;

                // let's first extract the perspective cameras info 
                ElementCategoryFilter viewsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Views);
                // Collects all view elements of the document, not just the active one, so every
                // saved perspective 3D view can become a camera.
                IList<Element> allViewElements = new FilteredElementCollector(revitDocument).WherePasses(viewsFilter).ToElements();
                
                List<CameraPosition> cameraList = new List<CameraPosition>();
                foreach (Element e in allViewElements)
                {
                    View3D activeView3D = e as View3D;
                    if (null != activeView3D)
                    {
                        // View templates and views without an origin are skipped. Together with
                        // the perspective test below, only non-template perspective views that
                        // have both an eye position and a forward direction produce a
                        // CameraPosition.
                        if (!activeView3D.IsTemplate && (null != activeView3D.Origin))
                        {
                            ViewOrientation3D vOrientation = activeView3D.GetOrientation();
                            if ((null != vOrientation) && activeView3D.IsPerspective)
                            {
                                XYZ eye = vOrientation.EyePosition;
                                if (null != eye)
                                {
                                    XYZ dir = vOrientation.ForwardDirection;
                                    if (null != dir)
                                    {
                                        // The view name is read back as _name for sorting, and the
                                        // eye point and forward vector as _eye and _dir.
                                        var cp = new CameraPosition(activeView3D.Name, eye, dir);
                                        cameraList.Add(cp);
                                    }
                                }
                            }
                        }
                    }
                }

                // now sort the camera list by name and publish to the renderer
                cameraList.Sort((a, b) => a._name.CompareTo(b._name));
                foreach (CameraPosition cp in cameraList)
                {
                    XYZ eye = cp._eye;
                    XYZ dir = cp._dir;
                    // Revit lengths are in feet, so the eye is scaled by 0.3048 to metres: an eye
                    // at X = 10 ft is sent as 3.048. The forward direction is a vector and is sent
                    // unscaled. Cameras go to the handler one call each in sorted name order.
                    _sceneHandlerDotNET.addCameraPosition_DotNET(0.3048f * (float)eye.X, 0.3048f * (float)eye.Y, 0.3048f * (float)eye.Z,
                                                                    (float)dir.X, (float)dir.Y, (float)dir.Z);
                }
                cameraList.Clear();

                // set up the progress bar
                var collector = new FilteredElementCollector(revitDocument, revitDocument.ActiveView.Id).WhereElementIsNotElementType();
                // This iterator walks the non-type elements of the active view only to count them;
                // the count seeds the progress bar maximum.
                var iterator = collector.GetElementIterator();
                iterator.Reset();
                int totalProgress = 0;
                while (iterator.MoveNext())
                {
                    totalProgress++;
                }

                // now, buffer up all the assets for materials
                var revitMaterialsAssetsByNameMap = new Dictionary<String, Asset>();
                var materialAssets = RevitGLApp.revitUIApplication.Application.GetAssets(AssetType.Appearance);
                // Asset counts are added so the bar covers elements plus assets. For example, 120
                // elements, 40 appearance assets and 15 schema assets give a maximum of 175.
                totalProgress += materialAssets.Count;
                var schemaAssets = RevitGLApp.revitUIApplication.Application.GetAssets(AssetType.Schema);
                totalProgress += schemaAssets.Count;
                // Set once for the ExportContext path; the fallback branch below replaces it with
                // its own element count.
                _progressBar.Maximum = totalProgress;

                // Index loop over the appearance assets. Null entries are skipped, and for
                // duplicate names the first asset seen is kept.
                for( int i = 0; i < materialAssets.Count; i++)
                {
                    var asset = materialAssets[i];
                    if (null !=  asset)
                    {
                        if (!revitMaterialsAssetsByNameMap.ContainsKey(asset.Name) )
                        {
                            revitMaterialsAssetsByNameMap.Add(asset.Name, asset);
                        }
                    }
                }

                // Same rule for schema assets: null entries are skipped and the first asset per
                // name is kept.
                var revitSchemaAssetsByNameMap = new Dictionary<String, Asset>();
                for( int i = 0; i < schemaAssets.Count; i++)
                {
                    var asset = schemaAssets[i];
                    if (null != asset)
                    {
                        if (!revitSchemaAssetsByNameMap.ContainsKey(asset.Name) )
                        {
                            revitSchemaAssetsByNameMap.Add(asset.Name, asset);
                        }
                    }
                }
                if (null == _materialByIdMap) // first usage, create the dictionary
                {
                    _materialByIdMap = new Dictionary<int, Material>();
                }
                else // not first usage, wipe clean the dictionary
                {
                    _materialByIdMap.Clear();
                }

                ElementCategoryFilter materialsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Materials);
                // Every material element of the document, not only those used in the active view.
                IList<Element> allElements = new FilteredElementCollector(revitDocument).WherePasses(materialsFilter).ToElements();
                foreach (Element e in allElements)
                {
                    Material material = e as Material;
                    
                    if (null != material)
                    {
                        int theId = material.Id.IntegerValue;

                        // An id already present keeps its first Material; later duplicates in the
                        // list are ignored.
                        if (!_materialByIdMap.ContainsKey(theId))
                        {
                            _materialByIdMap.Add(theId, material);
                        }
                    }
                }

                /////////////////////////////////////////////////
                // let's see if we are exporting a 3DView close
                View3D active3DView;
                // A View3D takes the CustomExporter path below and returns from inside it; any
                // other view falls through to the element-by-element walk.
                active3DView = revitDocument.ActiveView as View3D;
                if (null != active3DView)
                {
                    // more "old-school" exporter (as of 2014 version of the API)
                    ExportContext exportContext = new ExportContext(_sceneHandlerDotNET, revitDocument, revitSchemaAssetsByNameMap,
                                                                    revitMaterialsAssetsByNameMap, _progressBar, _assetLibraryPath, exePath,
                                                                    active3DView);
                    // The exporter drives ExportContext over active3DView. The context was built
                    // with the two asset maps, the progress bar, the asset library path and the
                    // assembly path gathered above.
                    CustomExporter exporter = new CustomExporter(revitDocument, exportContext);
                    // Geometric objects are left out of what the exporter passes to the context.
                    exporter.IncludeGeometricObjects = false;
                    // With ShouldStopOnError set, the first exporter error ends the export. The
                    // exception then reaches the catch below, which closes the import with
                    // endImport.
                    exporter.ShouldStopOnError = true;
                    // Runs synchronously; once it returns, the model is closed with endModelImport
                    // below.
                    exporter.Export(active3DView);

                    String modelTitle = "";
                    // A null Title leaves the model name empty rather than passing null to
                    // endModelImport.
                    if (revitDocument.Title != null)
                    {
                        modelTitle = revitDocument.Title as string;
                    }
                    // Closes the import opened by beginModelImport. importBegun is cleared only
                    // after this call returns, so if endModelImport throws, the catch still calls
                    // endImport.
                    _sceneHandlerDotNET.endModelImport(modelTitle, "RVT", "unknown", "unknown", true);
                    importBegun = false;
                    return;
                }
                /////////////////////////////////
                // otherwise we simply export the current camera postition for a non-3D view - perhaps a plan view

                if (null == _materialPropertiesByIdMap) // first usage, create the dictionary
                {
                    _materialPropertiesByIdMap = new Dictionary<int, MaterialProperties>();
                }
                else // not first usage, wipe clean the dictionary
                {
                    _materialPropertiesByIdMap.Clear();
                }

                // Maps each distinct category name seen during the walk to the value 1.
                Dictionary<String, int> categoryInstanceCounters = new Dictionary<String, int>();

                // Recounts the active view's non-type elements so the bar maximum matches this
                // walk alone.
                var collector2 = new FilteredElementCollector(revitDocument, revitDocument.ActiveView.Id).WhereElementIsNotElementType();
                var iterator2 = collector2.GetElementIterator();
                iterator2.Reset();
                int totalProgress2 = 0;
                while (iterator2.MoveNext())
                {
                    totalProgress2++;
                }
                _progressBar.Maximum = totalProgress2;
                // Reset rewinds to the first element, so the second loop sees the same elements
                // that were just counted.
                iterator2.Reset();

                while (iterator2.MoveNext())
                {
                    Element revitElement = iterator2.Current;
                    // An element continues only when isRevitElementType returns false and the
                    // element has a category; elements without a category are skipped.
                    if (!isRevitElementType(revitElement))
                    {
                        if (null != revitElement.Category)
                        {
                            String category = revitElement.Category.Name.ToString();
                            // Only the first sighting adds a category, and its value stays at 1.
                            if (!categoryInstanceCounters.ContainsKey(category))
                            {
                                categoryInstanceCounters.Add(category, 1);
                            }

                            // Hidden elements of the active view still record their category but
                            // are not imported.
                            if (!revitElement.IsHidden(activeView))
                            {
                                // When importElement returns false, the walk stops at once; the
                                // import is still closed with endImport after the loop.
                                if (!importElement(revitElement))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Steps once per element visited, imported or not. The bar therefore reaches
                    // the count taken above unless the walk breaks early.
                    _progressBar.PerformStep();
                }
                String categories = string.Empty;
                foreach (string s in categoryInstanceCounters.Keys)
                {
                    categories += s;
                    categories += "\n";
                }

                // Closes the import for the element walk; importBegun is cleared only after this
                // call returns.
                _sceneHandlerDotNET.endImport();
                importBegun = false;
            }
            catch (Exception ex)
            {
                // Any exception inside the try lands here and its message is shown. endImport runs
                // only when beginModelImport had completed, so a failure in the journal step or
                // earlier closes nothing.
                MessageBox.Show("importRevitDatabase - Main loop failure because - " + ex.Message);
                if (importBegun)
                {
                    _sceneHandlerDotNET.endImport();
                }
            }
        }

        /// <summary>
        /// Extracts the 'category' and 'UIName' properties of a Revit Material of Revit 2011.
        /// IMPORTANT CHANGE FROM 2010 IS THAT THE 'category' PROPERTY HAS AN ASSETPROPERTY STRING VALUE AND NOT AN INT VALUE!!
        /// </summary>
        /// <param name="theMaterial">The Material element whose render appearance holds the properties</param>
        /// <param name="matCategoryNameRet">returns the actual category</param>
        /// <param name="matUINameRet">returns the UI name of the material</param>
        /// <returns>Returns true if found the property or false otherwise</returns>
        private bool extractMaterialCategoryAndUIName_2011(Material theMaterial, 
                                                           ref String matCategoryNameRet, 
                                                           ref String matUINameRet )
        {
            // Each flag records its own property, so the method can succeed with only one of the
            // two ref values set; the other keeps whatever the caller passed in.
            bool foundCat = false;
            bool foundUIName = false;
            // RenderAppearance is looked up by name among the public properties of the material's
            // runtime type. If it is absent, or its value is not an Asset, both flags stay false.
            PropertyInfo[] properties = theMaterial.GetType().GetProperties();
            if (properties.Length > 0)
            {
                foreach (PropertyInfo propInfo in properties)
                {
                    if (propInfo.Name == "RenderAppearance")
                    {
                        object renderAppearanceProperty = propInfo.GetValue(theMaterial, null);
                        if (renderAppearanceProperty is Asset)
                        {
                            Asset renderAppearanceAsset = renderAppearanceProperty as Asset;
                            // Walks every asset property by index without stopping early, so if a
                            // name occurs twice the later value wins.
                            for (int i = 0; i < renderAppearanceAsset.Size; i++)
                            {
                                AssetProperty assetProperty = renderAppearanceAsset[i];
                                if (null != assetProperty)
                                {
                                    // A 'category' stored as any type other than
                                    // AssetPropertyString is ignored, and the same holds for
                                    // UIName below.
                                    if (assetProperty.Name == "category" && assetProperty is AssetPropertyString)
                                    {
                                        AssetPropertyString assetPropertyString = assetProperty as AssetPropertyString;
                                        matCategoryNameRet = assetPropertyString.Value;
                                        foundCat = true;
                                    }

                                    if (assetProperty.Name == "UIName" && assetProperty is AssetPropertyString )
                                    {
                                        AssetPropertyString assetPropertyString = assetProperty as AssetPropertyString;
                                        matUINameRet = assetPropertyString.Value;
                                        foundUIName = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // True when at least one of category or UIName was found.
            if (foundCat || foundUIName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the 'category' string of the material's RenderAppearance asset, or the text
        /// UNKNOWN_MATERIAL_CATEGORY when none is found. Along the way it shows dialogs describing
        /// the asset: one or two for each AssetPropertyReference entry and one summary for the
        /// whole asset.
        /// </summary>
        private String extractMaterialCategory(Material theMaterial)
        {
            bool foundCat = false;
            // Values are appended rather than assigned, so two 'category' entries yield their
            // texts joined together.
            String retString = String.Empty;

            PropertyInfo[] properties = theMaterial.GetType().GetProperties();
            if (properties.Length > 0)
            {
                foreach (PropertyInfo propInfo in properties)
                {
                    if (propInfo.Name == "RenderAppearance")
                    {
                        object renderAppearanceProperty = propInfo.GetValue(theMaterial, null);
                        if (renderAppearanceProperty is Asset)
                        {
                            Asset renderAppearanceAsset = renderAppearanceProperty as Asset;

                            String resultInfo = String.Empty;
                            // resultInfo gathers the name, runtime type and, for string
                            // properties, the value of every asset property for the summary dialog
                            // shown after the loop.
                            for (int i = 0; i < renderAppearanceAsset.Size; i++)
                            {
                                AssetProperty assetProperty = renderAppearanceAsset[i];
                                if (null != assetProperty)
                                {
                                    resultInfo += assetProperty.Name;
                                    resultInfo += " TypeName: ";
                                    resultInfo += assetProperty.GetType().ToString();

                                    if (assetProperty is AssetPropertyString)
                                    {
                                        resultInfo += " VALUE:";
                                        AssetPropertyString assetPropertyString = assetProperty as AssetPropertyString;
                                        resultInfo += assetPropertyString.Value;
                                    }

                                    // SOME ASSET PROPERTY NODES ARE CONTAINERS WITH NAME AND VALUE AS SUBPROPERTIES!
                                    if (assetProperty is AssetPropertyReference)
                                    {
                                        resultInfo += " VALUE:";
                                        resultInfo += "is AssetPropertyReference";

                                        // Just for fun see all stuff held by this assetProperty node

                                        AssetPropertyReference assetRef = assetProperty as AssetPropertyReference;
                                        var val = "Fields in AssetPropertyReference: \n";

                                        // Including NonPublic and Static lists the private and
                                        // static fields of the reference's runtime type too, not
                                        // only its public instance members.
                                        BindingFlags flags = BindingFlags.Instance
                                      | BindingFlags.NonPublic
                                      | BindingFlags.Public
                                      | BindingFlags.Static;

                                        MemberInfo[] theMemberInfos = assetRef.GetType().GetMembers(flags);
                                        MethodInfo[] theMethodInfos = assetRef.GetType().GetMethods(flags);
                                        
                                        FieldInfo[] theFieldInfos = assetRef.GetType().GetFields(flags);
                                        Object[] theAttributes = assetRef.GetType().GetCustomAttributes(true);
                                        ConstructorInfo[] theConstructorInfos = assetRef.GetType().GetConstructors();
                                        
                                        // Each field line shows the field name, its declaration
                                        // and the runtime type of its value, or 'null'. GetValue
                                        // with the instance also reads static fields.
                                        foreach ( FieldInfo theFieldInfo in theFieldInfos )
                                        {
                                            val += theFieldInfo.Name;
                                            val += " : ";
                                            val += theFieldInfo.ToString();
                                            val += " : ";
                                            object theFieldValue = theFieldInfo.GetValue(assetRef);
                                            val += (null != theFieldValue) ? theFieldValue.GetType().ToString() : "null";
                                            val += " \n";
                                            // The value is cast with as; a field that does not
                                            // hold a Pointer gives null and is skipped.
                                            Pointer thePointer = theFieldValue as Pointer;
                                            if (null != thePointer)
                                            {
                                                val += thePointer.GetType().Name;
                                                val += " \n";
                                            }
                                        }

                                        // GetConstructors() without flags returns only public
                                        // instance constructors, so only those names are listed.
                                        val += "Constructors in AssetPropertyReference: \n";
                                        foreach (ConstructorInfo constructorInfo in theConstructorInfos)
                                        {
                                            val += constructorInfo.Name;
                                            val += " \n";
                                        }

                                        MessageBox.Show( val );

                                        // Only public properties are listed, and the second dialog
                                        // below is shown only when the reference type has at least
                                        // one.
                                        PropertyInfo[] propInfos = assetRef.GetType().GetProperties();
                                        if (propInfos.Length > 0)
                                        {
                                            // get the value of the "Value" property
                                            String resultInfo2 = assetRef.ToString();
                                            resultInfo2 += " \n";
                                            resultInfo2 += "Number of propInfos: ";
                                            resultInfo2 += propInfos.Length;
                                            resultInfo2 += " \n";

                                            foreach (PropertyInfo assetRefPropInfo in propInfos)
                                            {
                                                ParameterInfo[] theParamInfos = assetRefPropInfo.GetIndexParameters();
                                                resultInfo2 += "Number of indexed params: ";
                                                resultInfo2 += theParamInfos.Length.ToString();
                                                resultInfo2 += " \n";

                                                resultInfo2 += "assetRefPropInfo.PropertyType = ";
                                                resultInfo2 += assetRefPropInfo.PropertyType.ToString();
                                                resultInfo2 += " \n";

                                                resultInfo2 += "assetRefPropInfo.Name = ";
                                                resultInfo2 += assetRefPropInfo.Name;
                                                // Only a Name property declared as String has its
                                                // value appended.
                                                if (assetRefPropInfo.Name == "Name")
                                                {
                                                    object nameObject = assetRefPropInfo.GetValue(assetRef, null);
                                                    if (nameObject != null)
                                                    {
                                                        if (assetRefPropInfo.PropertyType == typeof(String))
                                                        {
                                                            String theName = nameObject as String;
                                                            resultInfo2 += ": ";
                                                            resultInfo2 += theName;
                                                        }
                                                    }
                                                }
                                                resultInfo2 += " \n";

                                                // For the Value property, the dialog records the
                                                // runtime type and notes whether the value is itself
                                                // an AssetPropertyReference ('APR'), an
                                                // AssetPropertyString ('APS'), or null.
                                                if (assetRefPropInfo.Name == "Value")
                                                {
                                                    object valuesObject = assetRefPropInfo.GetValue(assetRef, null);
                                                    if (valuesObject != null)
                                                    {
                                                        resultInfo2 += valuesObject.GetType().ToString();
                                                        AssetPropertyReference assetRefInValues = valuesObject as AssetPropertyReference;
                                                        AssetPropertyString assetStrInValues = valuesObject as AssetPropertyString;
                                                        if (null !=  assetRefInValues)
                                                        {
                                                            resultInfo2 += " it is APR!";
                                                        }

                                                        if (null != assetStrInValues)
                                                        {
                                                            resultInfo2 += " it is APS!";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        resultInfo2 += " object is null!";
                                                    }

                                                    
                                                }
                                                resultInfo2 += " \n";
                                            }

                                            MessageBox.Show(resultInfo2);
                                        }
                                    }
                                    resultInfo += " \n";

                                    // This category check runs for every property, whether or not
                                    // the dialog branches above ran.
                                    if (assetProperty.Name == "category" && assetProperty is AssetPropertyString)
                                    {
                                        AssetPropertyString assetPropertyString = assetProperty as AssetPropertyString;
                                        retString += assetPropertyString.Value;
                                        foundCat = true;
                                    }
                                }
                            }
                            // Summary dialog, shown once per RenderAppearance asset even when the
                            // asset has no properties.
                            MessageBox.Show(resultInfo);
                        }
                    }
                }
            }

            if (!foundCat)
            {
                retString += "UNKNOWN_MATERIAL_CATEGORY";
            }
            return retString;
        }

        /// <summary>
        /// thePropertyInfo must be an indexer that takes one string: it is invoked on the asset
        /// with theParameterToFetch as the index, and the public Value property of the returned
        /// object is read. A Value declared exactly as DoubleArray is returned; in every other
        /// case, including a null lookup result, a new empty DoubleArray comes back.
        /// </summary>
        private DoubleArray getDoubleArrayParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch)
        {
            DoubleArray retVal = new DoubleArray();

            // GetValue with a one-element string array calls the indexer; a PropertyInfo that is
            // not an indexer makes this call throw.
            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(DoubleArray))
                                {
                                    retVal = valValue as DoubleArray;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same lookup as getDoubleArrayParameterByName, typed double. Value must be declared
        /// exactly double, so a float or int Value gives 0.0. The target is an Object so
        /// getDoubleSubParameterByName can pass an intermediate lookup result.
        /// </summary>
        private double getDoubleParameterByName(PropertyInfo thePropertyInfo, Object theRenderAppearanceAsset, String theParameterToFetch)
        {
            double retVal = 0.0;

            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(double))
                                {
                                    retVal = (double)valValue;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Float variant: returns 0.0f when the lookup yields null, the Value is null, or the Value
        /// is not declared float.
        /// </summary>
        private float getFloatParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch)
        {
            float retVal = 0.0f;

            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(float))
                                {
                                    retVal = (float)valValue;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Int variant: returns -1 for a null lookup, a null Value, or a Value not declared int,
        /// while a stored 0 is returned as 0.
        /// </summary>
        private int getIntParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch)
        {
            int retVal = -1;

            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(int))
                                {
                                    retVal = (int)valValue;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// String variant with the default text EMPTY_PARAMETER_VALUE. On a hit it also shows a
        /// dialog naming the parameter and its value, which blocks until dismissed. It takes an
        /// Object so getStringSubParameterByName can pass an intermediate result.
        /// </summary>
        private String getStringParameterByName(PropertyInfo thePropertyInfo, Object theRenderAppearanceAsset, String theParameterToFetch)
        {
            String retVal = "EMPTY_PARAMETER_VALUE";
            bool gotIt = false;
            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(String))
                                {
                                    retVal = valValue as string;
                                    gotIt = true;
                                }
                            }
                        }
                    }
                }
            }
            if (gotIt)
            {
                String message;
                message = "Found value for parameter: \n" + theParameterToFetch + " \n";
                message += "Value is: \n" + retVal;
                MessageBox.Show(message);
            }
            return retVal;
        }

        /// <summary>
        /// Bool variant: false is returned both for a stored false and for any miss, and a hit
        /// shows a dialog with the value.
        /// </summary>
        private bool getBoolParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch)
        { 
            bool retVal = false;
            bool gotIt = false;
            
            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        if (propInfo.Name == "Value")
                        {
                            object valValue = propInfo.GetValue(result, null);
                            if (valValue != null)
                            {
                                if (propInfo.PropertyType == typeof(bool))
                                {
                                    retVal = (bool)valValue;
                                    gotIt = true;
                                }
                            }
                        }
                    }
                }
            }
            if (gotIt)
            {
                String message;
                message = "Found value for parameter: \n" + theParameterToFetch + " \n";
                message += "Value is: \n" + retVal.ToString();
                MessageBox.Show(message);
            }

            return retVal;
        }

        /// <summary>
        /// Builds a texture path from an asset file name using _assetLibraryPath, so it depends on
        /// an import having set that field; before that, appending to the null field gives a path
        /// that starts with the backslash. A null assetFilename throws at Contains.
        /// </summary>
        private String getCorrectAssetFilename_2011(String assetFilename )
        {
            String retVal = String.Empty;
            if( assetFilename.Contains("|") )
            {
                String[] parts = assetFilename.Split('|');
                int noOfParts = parts.Length;
                // When '|' is present, only the second piece is used: 'a|b.png' gives the library
                // path plus '\b.png'. Any pieces after the second are dropped, and a trailing '|'
                // leaves an empty name after the backslash.
                String theTextureName = parts[1];
                retVal = _assetLibraryPath;
                retVal += "\\";
                retVal += theTextureName;
            }
            else
            {
                // simply try to see if this refers to a simple texture - create the full path and try to read it
                // to see if it actually exists.

                // file exists so we're done here
                if (File.Exists(assetFilename))
                {
                    retVal = assetFilename;
                }
                else
                {
                    // A name that does not resolve as given, whether absolute or relative to the
                    // current directory, is placed in the library folder; this result is not
                    // checked for existence.
                    retVal = _assetLibraryPath;
                    retVal += "\\";
                    retVal += assetFilename;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Two-level lookup. The asset's indexer gives an intermediate object, then every indexer
        /// on that object with a String index parameter fetches theSubParameterToFetch through
        /// getDoubleParameterByName. If several calls run, the last one's value is kept; with none,
        /// 0.0 is returned.
        /// </summary>
        private double getDoubleSubParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch, String theSubParameterToFetch)
        {
            double retVal = 0.0;

            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        ParameterInfo[] theParams = propInfo.GetIndexParameters();
                        if (theParams.Length > 0)
                        {
                            foreach (ParameterInfo theParam in theParams)
                            {
                                if (theParam.ParameterType == typeof(String))
                                {
                                    retVal = getDoubleParameterByName( propInfo, result, theSubParameterToFetch);
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// String counterpart of getDoubleSubParameterByName. UNKNOWN survives only when the
        /// intermediate object is null or has no String-indexed property; once
        /// getStringParameterByName is called, its found value or its own EMPTY_PARAMETER_VALUE
        /// default replaces it.
        /// </summary>
        private String getStringSubParameterByName(PropertyInfo thePropertyInfo, 
                                                   Asset theRenderAppearanceAsset, 
                                                   String theParameterToFetch, 
                                                   String theSubParameterToFetch)
        {
            String retVal = "UNKNOWN";

            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                foreach (PropertyInfo propInfo in resultProperties)
                {
                    if (null != propInfo)
                    {
                        ParameterInfo[] theParams = propInfo.GetIndexParameters();
                        if (theParams.Length > 0)
                        {
                            String resultInfo = "GET PARAM BY NAME DIRECTLY: \n";
                            int i = 0;
                            foreach (ParameterInfo theParam in theParams)
                            {
                                resultInfo += "Param ";
                                resultInfo += i.ToString();
                                resultInfo += " ";

                                if (theParam.ParameterType == typeof(String))
                                {
                                    retVal = getStringParameterByName(propInfo, result, theSubParameterToFetch);
                                }
                                resultInfo += "\n";
                                i++;
                            }
                            // Each indexed property also shows a dialog numbering its index
                            // parameters, after any dialog raised by getStringParameterByName.
                            MessageBox.Show(resultInfo);
                        }
                    }
                 }
            }

            return retVal;
        }


        /// <summary>
        /// For Debug only.
        /// </summary>
        private string getAnyParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, String theParameterToFetch)
        {
            // Lists every public property of the looked-up object with its type and, for indexed
            // properties, each item's name and string value, all shown in one dialog. When the
            // lookup returns null, these defaults are returned unchanged and no dialog appears.
            String resultStr = "EMPTY_PARAMETER_VALUE";
            String numProps = "0";
            bool gotIt = false;
            object result = thePropertyInfo.GetValue(theRenderAppearanceAsset, new String[] { theParameterToFetch });
            if (result != null)
            {
                gotIt = true;
                PropertyInfo[] resultProperties = result.GetType().GetProperties();
                numProps = resultProperties.Length.ToString();
                resultStr = " ";
                for( int i = 0; i < resultProperties.Length; i++ )
                {
                    PropertyInfo propInfo = resultProperties[i];
                    if (null != propInfo)
                    {
                        ParameterInfo[] resultParams = propInfo.GetIndexParameters();
                        if (resultParams.Length > 0)
                        {
                            resultStr += "WE HAVE INDEXED PARAMS!! \n";
                            bool done = false;
                            int j = 0;
                            // Indexes 0, 1, 2 and so on are tried until an attempt throws: past
                            // the last item, on a non-integer index type, or when an item is null
                            // and GetType fails. The catch then ends the loop through break.
                            while (!done)
                            {
                                try
                                {
                                    object valObj = propInfo.GetValue(result, new Object[] { j });
                                    PropertyInfo[] pInfos = valObj.GetType().GetProperties();
                                    foreach (PropertyInfo pi in pInfos)
                                    {
                                        if (null != pi)
                                        {
                                            if (pi.Name == "Name")
                                            {
                                                object nameVal = pi.GetValue(valObj, null);
                                                if (nameVal != null)
                                                {
                                                    if (pi.PropertyType == typeof(String))
                                                    {
                                                        string nameStr = nameVal as string;
                                                        resultStr += nameStr;
                                                        resultStr += ": ";
                                                    }
                                                }
                                            }
                                            if (pi.Name == "Value")
                                            {
                                                object valAsset = pi.GetValue(valObj, null);
                                                if (valAsset != null)
                                                {
                                                    if (pi.PropertyType == typeof(String))
                                                    {
                                                        string propVal = valAsset as string;
                                                        resultStr += propVal;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    resultStr += " \n";
                                }
                                catch
                                {
                                    break;
                                }
                                j++;
                            }
                        }
                        resultStr += propInfo.Name;
                        resultStr += ": ";
                        resultStr += propInfo.PropertyType.ToString();
                        // A String-typed property is read directly, without an index.
                        if (propInfo.PropertyType == typeof(String))
                        {
                            resultStr += "WE HAVE STRING \n";
                            string propVal = propInfo.GetValue(result, null) as string;
                            resultStr += ": ";
                            resultStr += propVal;
                        }

                        try
                        {
                            // Only properties declared exactly as AssetProperty are dumped here.
                            if (propInfo.PropertyType == typeof(AssetProperty))
                            {
                                resultStr += "WE HAVE ASSETPROPERTY \n";
                                object assetPropVal = propInfo.GetValue(result, null);
                                if (assetPropVal != null)
                                {
                                    AssetProperty theAsset = assetPropVal as AssetProperty;
                                    resultStr += ": ";
                                    resultStr += theAsset.Type;
                                    resultStr += ": ";
                                    resultStr += theAsset.Name;
                                    resultStr += ": ";
                                    resultStr += theAsset.GetType().ToString();
                                }
                                else
                                {
                                    resultStr += "ASSETPROPERTY OBJECT is null \n";
                                }
                            }
                        }
                        catch (Exception)
                        {
                            resultStr += "Exception!! \n";
                            // do nothing with the exception, as it is most likely caused by Revit's transient nature:
                            // propInfo.PropertyType works, but propInfo.GetValue throws. 
                            // in which case this AssetProperty object is dead to us and we skip it. 
                        }
                        resultStr += " \n";
                    }
                }
            }

            // The dialog appears only when the lookup returned an object; the text returned is the
            // same either way.
            if (gotIt)
            {
                String message;
                message = "Num properties: " + numProps + " \n";
                message += resultStr;
                MessageBox.Show(message);
            }
            return resultStr;
        }
    }
}
