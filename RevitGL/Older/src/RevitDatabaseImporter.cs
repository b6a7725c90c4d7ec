/*
 * Imports the active 3D view of the open Revit document into a SceneHandlerDotNET scene.
 * ImportDirectly shows the progress bar, runs importRevitDatabase and then hides the bar again.
 * importRevitDatabase opens a model import on the scene handler and sends it the perspective
 * camera views, sorted by name. It then collects structural and appearance assets by name and
 * materials by element id. Next it either hands the view to a CustomExporter driven by an
 * ExportContext, or walks the view's elements itself, and it closes the import at the end; once
 * the import has begun, an exception also closes it. The remaining private helpers use reflection
 * to read material and asset properties: each looks up an indexer by parameter name and then a
 * "Value" property of the expected type, and several show the values they find in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Autodesk.Revit.DB;
using Autodesk.Revit.Utility;
using daltaRio;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Set only by ImportDirectly, and dereferenced by importRevitDatabase whenever
        /// _useProgressBar is true. ImportDirectly must therefore run first with a non-null bar, or
        /// those calls throw.
        /// </summary>
        private ProgressBar         _progressBar;
        /// <summary>
        /// Gates every progress bar call in this class. It starts true, so a progress bar is needed
        /// by default.
        /// </summary>
        private bool                _useProgressBar         = true;

        /// <summary>
        /// Receives the journal path, the camera positions and the begin and end import calls. It
        /// is also passed into ExportContext.
        /// </summary>
        public  SceneHandlerDotNET  _sceneHandlerDotNET;
        /// <summary>
        /// Assigned during each import, before the export starts. getCorrectAssetFilename_2011 uses
        /// it as the root folder for asset names that do not resolve on their own, and
        /// ExportContext receives it as well.
        /// </summary>
        public  string              _assetLibraryPath;

        /// <summary>
        /// Maps a material's ElementId integer value to the Material. It is created lazily and
        /// cleared at the start of every import, so it never holds materials from an earlier
        /// document. When two materials share an id, the first one seen is kept.
        /// </summary>
        private  Dictionary<int, Material>          _materialByIdMap;
        /// <summary>
        /// Created lazily and cleared only on the fallback path that is used when the active view
        /// is not a View3D.
        /// </summary>
        private  Dictionary<int, MaterialProperties> _materialPropertiesByIdMap;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sh"></param>
        public RevitDatabaseImporter(SceneHandlerDotNET sh)
        {
            // Only stores the handler. No Revit state is read until ImportDirectly is called.
            _sceneHandlerDotNET = sh;
        }

        /// <summary>
        /// This method imports the geometry and build the drawables for it
        /// </summary>
        /// <param name="progressBar"></param>
        public void ImportDirectly(ProgressBar progressBar)
        {
            // The bar must be assigned before importRevitDatabase runs, because that method sets
            // Maximum and calls PerformStep on this field.
            _progressBar = progressBar;

            // make the progress bar visible
            if (_useProgressBar)
            {
                _progressBar.Visible = true;
                _progressBar.Show();
            }
        
            // Every error inside the import is caught there and shown as a message box, so this
            // call returns normally and the bar is always hidden afterwards.
            importRevitDatabase();

            // make the progress bar invisible
            if (_useProgressBar)
            {
                // Runs even when the import returned early because the active view was not 3D.
                _progressBar.Visible = false;        
                _progressBar.Hide();
            }
        }

        /// <summary>
        /// Import the entire geometry in the revit model
        /// </summary>
        private void importRevitDatabase()
        {
            
            // The active view decides everything that follows. Cameras are gathered from the whole
            // document, but elements come only from this view.
            var viewX = RevitGLApp.revitUIApplication.ActiveUIDocument.Document.ActiveView;
            // Compares the enum's name as text, so only views whose ViewType prints as "ThreeD"
            // get past this point. The early return happens before beginModelImport, so no import
            // is left open.
            if (viewX.ViewType.ToString() != "ThreeD")
            {
                MessageBox.Show("Must be standing in 3D view!!");
                return;
            }
            // Records whether beginModelImport has run. The catch block uses it to call endImport
            // only for an import that was actually opened, and each success path resets it to
            // false after closing the import.
            bool importBegun = false;
            try
            {
                Document doc = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;

                string message = string.Empty;

                // Show the library paths
                IDictionary<string, string> libraryPaths = RevitGLApp.revitUIApplication.Application.GetLibraryPaths();

                string journalPath = RevitGLApp.revitUIApplication.Application.RecordingJournalFilename;
                // The journal path is handed over before the import begins, so the handler already
                // knows it when beginModelImport is called.
                _sceneHandlerDotNET.setRevitJournalsPath(journalPath);

                // Opens the import. Every later path must close it: endModelImport on the exporter
                // path, endImport on the fallback path, and endImport in the catch.
                _sceneHandlerDotNET.beginModelImport("RVT", false);
                importBegun = true;


                message += "Journal file: ";
                message += journalPath;
                message += "\n";
                string execPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

                message += "ExecPath: ";
                message += execPath;
                message += "\n";

                int nEntries = libraryPaths.Count;
                message += "Number of entries: ";
                message += nEntries;
                message += "\n";

                foreach (KeyValuePair<string, string> libPath in libraryPaths)
                {
                    message += libPath.Key;
                    message += ": ";
                    message += libPath.Value;
                    message += "\n";
                    message += "\n";
                }

                // A fixed texture folder. It serves as the fallback root for asset file names and
                // is passed to ExportContext.
                _assetLibraryPath = "C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures";

                message += "ADSKAssetLibrary: \n";
                message += _assetLibraryPath;

                // Import the camera viewpoints that are in the Revit camera view
                var filter = new ElementCategoryFilter(BuiltInCategory.OST_Views);

                // Apply the filter to the elements in the active document
                IList<Element> vps
                    = new FilteredElementCollector(doc).WherePasses(filter).ToElements();

                // Holds the views that pass every check below, so they can be sorted by name
                // before being sent to the scene handler.
                List<CameraPosition> camPos = new List<CameraPosition>();

                foreach (Element e in vps)
                {
                    // The category filter also returns plan, section and other views. Only View3D
                    // instances are kept.
                    var theView3D = e as View3D;
                    if (null == theView3D)
                    {
                        // ignore non-3D views
                        continue;
                    }

                    if (theView3D.IsTemplate)
                    {
                        continue;
                    }

                    // A view with no origin, no orientation, or a missing eye or forward vector is
                    // skipped. This means every CameraPosition built below has non-null vectors.
                    if( theView3D.Origin == null )
                    {
                        continue;
                    }
                    ViewOrientation3D viewOrient3D = theView3D.GetOrientation();

                    if( viewOrient3D == null )
                    {
                        continue;
                    }

                    // Only perspective 3D views become cameras, so orthographic 3D views are
                    // dropped even when they have a full orientation.
                    if( theView3D.IsPerspective == false )
                    {
                        continue;   
                    }
                    XYZ eye = viewOrient3D.EyePosition;

                    if( eye == null )
                    {
                        continue;
                    }
                    
                    XYZ dir = viewOrient3D.ForwardDirection;

                    if( dir == null )
                    {
                        continue;
                    }

                    // The view's name goes with the camera only for sorting. The scene handler
                    // receives positions and directions, not names.
                    CameraPosition cp = new CameraPosition(theView3D.Name, eye, dir);
                    camPos.Add(cp);
                }

                // Sorts with string.CompareTo, which is culture-sensitive, so cameras reach the
                // scene handler in name order. List.Sort is not stable, so the relative order of
                // views with identical names is not fixed.
                camPos.Sort( (a, b) => a._name.CompareTo(b._name));

                foreach (CameraPosition cp in camPos)
                {
                    XYZ eye = cp._eye;
                    XYZ dir = cp._dir;
                    // The eye position is multiplied by 0.3048 to convert Revit's internal feet
                    // into meters. For example, an eye at (10, 0, 5) feet is sent as (3.048, 0,
                    // 1.524). The forward direction is a unit vector, so it is sent unscaled.
                    _sceneHandlerDotNET.addCameraPosition_DotNET(0.3048f * (float)eye.X, 0.3048f * (float)eye.Y, 0.3048f * (float)eye.Z, (float)dir.X, (float)dir.Y, (float)dir.Z);
                }

                // The list is only needed for the sorted hand-off above, so it is emptied once all
                // cameras are added.
                camPos.Clear();


                // This iterator is used only to count the non-type elements in the active view.
                // That count, together with the asset counts, sets the progress bar's range.
                FilteredElementIterator iter1 = new FilteredElementCollector(doc
                                        , doc.ActiveView.Id)
                                        .WhereElementIsNotElementType()
                                        .GetElementIterator();
                // should be default...
                iter1.Reset();

                // This count seeds the progress bar maximum. The asset set sizes added next cover
                // the two asset loops that step the bar.
                int numel = 0;
                while (iter1.MoveNext())
                {
                    numel++;
                }
                Dictionary<string, Asset> PhysicalMaterialsByName = new Dictionary<string, Asset>();

                // Import the Physical Materials
                AssetSet ASetPhysMats = RevitGLApp.revitUIApplication.Application.get_Assets(AssetType.Structural);

                // For example, 500 view elements, 40 structural assets and 60 appearance assets
                // give a maximum of 600. The two asset loops below step through 100 of those.
                numel += ASetPhysMats.Size;

                AssetSet ASetRenderMats = RevitGLApp.revitUIApplication.Application.get_Assets(AssetType.Appearance);

                numel += ASetRenderMats.Size;

                if (_useProgressBar)
                {
                    // PerformStep advances by the bar's Step value, so the bar stays in proportion
                    // only if Step matches one unit per element or asset.
                    _progressBar.Maximum = numel;
                }

                // The loop runs a fixed Size times and advances the iterator once per pass, so the
                // bar is stepped once per asset even when Current is not an Asset.
                AssetSetIterator iter = ASetPhysMats.ForwardIterator();

                for (int i = 0; i < ASetPhysMats.Size; i++)
                {
                    iter.MoveNext();
                    Asset asset = iter.Current as Asset;
                    if (null != asset)
                    {
                        // When two assets share a name, the first one the iterator returns is kept
                        // and later ones are ignored. ExportContext therefore sees at most one
                        // asset per name.
                        if (!PhysicalMaterialsByName.ContainsKey(asset.Name))
                        {
                            PhysicalMaterialsByName.Add(asset.Name, asset);
                        }
                    }

                    // update the progress bar
                    if (_useProgressBar)
                    {
                        _progressBar.PerformStep();
                    }
                }


                // Built the same way as the structural dictionary, one entry per distinct
                // appearance asset name, and passed to ExportContext together with it.
                Dictionary<string, Asset> RenderMaterialsByName = new Dictionary<string, Asset>();

                //and the Render Appearance Materials
                iter = ASetRenderMats.ForwardIterator();

                for (int i = 0; i < ASetRenderMats.Size; i++)
                {
                    iter.MoveNext();
                    Asset asset = iter.Current as Asset;
                    if (null != asset)
                    {
                        if (!RenderMaterialsByName.ContainsKey(asset.Name))
                        {
                            RenderMaterialsByName.Add(asset.Name, asset);
                        }
                    }

                    // update the progress bar
                    if (_useProgressBar)
                    {
                        _progressBar.PerformStep();
                    }
                }



                if (_materialByIdMap == null)
                {
                    _materialByIdMap = new Dictionary<int, Material>();
                }

                // Cleared even when just created, so each import starts from an empty map.
                _materialByIdMap.Clear();

                var filter2 = new ElementCategoryFilter(BuiltInCategory.OST_Materials);
                IList<Element> materials
                            = new FilteredElementCollector(doc).WherePasses(filter2).ToElements();

                foreach (Element mat in materials)
                {
                    Material thisMat = mat as Material;
                    if (null != thisMat)
                    {
                        // The ElementId's integer value is the key. A duplicate key keeps the
                        // first material.
                        int key = thisMat.Id.IntegerValue;
                        if (!_materialByIdMap.ContainsKey(key))
                        {
                            _materialByIdMap.Add(key, thisMat);
                        }
                    }
                }


                // The exporter path needs a View3D. The fallback loop further down runs only when
                // this cast fails.
                View3D v3d = doc.ActiveView as View3D;
                if (null != v3d)
                {
                    // ExportContext gets the scene handler, both asset dictionaries, the progress
                    // bar, the texture root and the add-in's assembly path. It does the
                    // per-element work while CustomExporter walks the view.
                    ExportContext context = new ExportContext(
                            _sceneHandlerDotNET, 
                            doc,
                            RenderMaterialsByName, 
                            PhysicalMaterialsByName, 
                            _progressBar, 
                            _assetLibraryPath,
                            execPath,
                            v3d);

                    CustomExporter ce = new CustomExporter(doc, context);
                    // Geometric objects are not included, so the context receives faceted output
                    // rather than raw geometry objects.
                    ce.IncludeGeometricObjects = false;
                    // With ShouldStopOnError set, an error during export throws, which lands in
                    // the catch at the end of this method. The catch then closes the import begun
                    // earlier with endImport.
                    ce.ShouldStopOnError = true; // throws an exception
                    ce.Export(v3d);

                    // An untitled document yields an empty string rather than null, so
                    // endModelImport always receives a title.
                    string set_title = "";
                    if (doc.Title != null)
                    {
                        set_title = doc.Title;
                    }
                    // Closes the import begun earlier. importBegun is then cleared so the catch
                    // block cannot close it a second time, and the return skips the fallback path.
                    _sceneHandlerDotNET.endModelImport(set_title, "RVT", "unknown", "unknown", true );
                    importBegun = false;
                    return;
                }

                // we didnt get the viewer model, so we must try our own export

                if (_materialPropertiesByIdMap == null)
                {
                    // Reached only when the active view is not a View3D, which is the case in
                    // which this method does its own element walk.
                    _materialPropertiesByIdMap = new Dictionary<int, MaterialProperties>();
                }

                _materialPropertiesByIdMap.Clear();

                // Used as a set of category names. The value is always 1, and each name is added
                // once no matter how many elements share it.
                Dictionary<string, int> unhandledCategories = new Dictionary<string, int>();


                FilteredElementIterator iter2 = new FilteredElementCollector(
                                        doc
                                        , doc.ActiveView.Id)
                                        .WhereElementIsNotElementType()
                                        .GetElementIterator();

                // should be default...
                iter2.Reset();

                // Counts again, because on this path the progress maximum covers only the view's
                // elements. The asset steps already taken are not part of this range.
                int numel2 = 0;
                while (iter2.MoveNext())
                {
                    numel2++;
                }

                if (_useProgressBar)
                {
                    _progressBar.Maximum = numel2;
                }


                // The counting loop above ran the iterator to its end, so Reset is required before
                // the same elements can be visited again.
                iter2.Reset();
                while (iter2.MoveNext())
                {
                    // get the current element from the iterator
                    Element current = iter2.Current; 

                    // Element types are skipped, as are elements with no category. The progress
                    // bar is still stepped for them, so it reaches Maximum.
                    if (!isRevitElementType(current))
                    {
                        if (current.Category != null)
                        {
                            string catName = current.Category.Name.ToString();
                            if (!unhandledCategories.ContainsKey(catName))
                            {
                                unhandledCategories.Add(catName, 1);
                            }

                            // import the element geometry
                            if (!current.IsHidden(viewX) && !importElement(current))
                            {
                                // The first element whose import fails stops the walk. The
                                // remaining elements are not imported, but endImport below still
                                // closes the import.
                                break;
                            }
                        }
                    }

                    // update the progress bar
                    if (_useProgressBar)
                    {
                        _progressBar.PerformStep();
                    }
                }

                // Joins the collected category names with a newline after each.
                string unhandled_categories = string.Empty;

                foreach (string catName in unhandledCategories.Keys)
                {
                    unhandled_categories += catName;
                    unhandled_categories += "\n";
                }

                // On this path the import is closed with endImport, not endModelImport.
                // importBegun is then cleared so the catch cannot close it again.
                _sceneHandlerDotNET.endImport();
                importBegun = false;
            }
            catch (Exception xcptn)
            {
                // Any exception from the import, including one thrown by the exporter because
                // ShouldStopOnError is set, ends here. The import is closed only if
                // beginModelImport had already run.
                MessageBox.Show("importRevitDatabase - Main loop failure because - " + xcptn.Message);
                if (importBegun)
                {
                    _sceneHandlerDotNET.endImport();
                }
            }
        }

        /// <summary>
        /// Uses reflection to look for a property named "RenderAppearance" on the material's
        /// runtime type. If its value is an Asset, the method scans that asset's properties for
        /// string properties named "category" and "UIName". Each ref output is overwritten only
        /// when its property is found, and a later match overwrites an earlier one. The method
        /// returns true if at least one of the two was found.
        /// </summary>
        private bool extractMaterialCategoryAndUIName_2011(Material theMaterial, ref string matCategoryNameRet, ref string matUINameRet)
        {
            bool hasMaterialCategory = false;
            bool hasUIMaterialName = false;

            // Get render appearance and physical asset (they have the same name as the parent material)
            var infosArray = theMaterial.GetType().GetProperties();

            // A type with no public properties cannot hold a render appearance, so the method
            // reports that nothing was found and leaves both outputs unchanged.
            if( infosArray.Length == 0 ) 
            {
                return false;
            }

            foreach (var propInfo in infosArray)
            {
                // RenderAppearance contains the color and texture properties for the material.
                if (propInfo.Name == "RenderAppearance")
                {
                    // A value that is not an Asset, including null, is passed over, and the method
                    // then returns false unless another property matched.
                    var propValue = propInfo.GetValue(theMaterial, null);

                    if (propValue is Asset)
                    {
                        Asset current_asset = (Asset)propValue as Asset;

                        // The asset is read by index from 0 to Size-1. Null entries and properties
                        // that are not strings are skipped.
                        for (int i = 0; i < current_asset.Size; i++)
                        {
                            AssetProperty assetProperty = current_asset[i];
                            if (assetProperty != null)
                            {
                                if( assetProperty.Name == "category")
                                {
                                    if( assetProperty is AssetPropertyString )
                                    {
                                        AssetPropertyString assetPropertyString = (assetProperty as AssetPropertyString);

                                        matCategoryNameRet = assetPropertyString.Value;
                                        hasMaterialCategory = true;
                                    }
                                }
                                if( assetProperty.Name == "UIName")
                                {
                                    if( assetProperty is AssetPropertyString)
                                    {
                                        AssetPropertyString assetPropertyString = (assetProperty as AssetPropertyString);

                                        matUINameRet = assetPropertyString.Value;

                                        hasUIMaterialName = true;
                                    }
                                }
                            }
                        }
                    }
                }
            } // foreach (var propInfo in infosArray)

        
            // The non-short-circuit OR gives the same result as || here, because both operands are
            // plain bools.
            if( hasMaterialCategory | hasUIMaterialName )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the "category" string from the material's render appearance asset, found by
        /// reflection in the same way as extractMaterialCategoryAndUIName_2011. Along the way it
        /// builds text listings of the asset's properties and shows them in message boxes, which
        /// pauses the caller once per listing. If no category is found the result is
        /// "UNKNOWN_MATERIAL_CATEGORY". If the type has no properties at all, the result is an
        /// empty string.
        /// </summary>
        private string extractMaterialCategory(Material theMaterial )
        {
            bool hasMaterialCategory = false;

            string matCategoryName = string.Empty;

            // Get render appearance and physical asset (they have the same name as the parent material)
            var infosArray = theMaterial.GetType().GetProperties();

            // This early return gives an empty string, not the unknown-category marker that is
            // used further down.
            if( infosArray.Length == 0 ) return matCategoryName;

            foreach (var propInfo in infosArray)
            {
                // RenderAppearance contains the color and texture properties for the material.
                if (propInfo.Name == "RenderAppearance")
                {
                    var propValue = propInfo.GetValue(theMaterial, null);
                    if (propValue is Asset)
                    {
                        Asset current_asset = (Asset)propValue as Asset;

                        // Collects one line per asset property: its name, its runtime type and,
                        // for string properties, its value. The whole listing is shown in a single
                        // message box after the loop.
                        string propList = string.Empty;

                        for (int i = 0; i < current_asset.Size; i++)
                        {
                            AssetProperty assetProperty = current_asset[i];
                            if (assetProperty != null)
                            {
                                propList += assetProperty.Name;
                                propList += " TypeName: ";
                                propList += assetProperty.GetType().ToString();
                                
                                if (assetProperty is AssetPropertyString )
                                {
                                    propList += " VALUE:";
                                    AssetPropertyString assetPropertyString = (assetProperty as AssetPropertyString);

                                    propList += assetPropertyString.Value;
                                }
                                // For a reference property, the method lists the reference
                                // object's fields, constructors and properties through reflection.
                                // It shows these in two message boxes before going on to the next
                                // property.
                                if( assetProperty is AssetPropertyReference)
                                {
                                    propList += " VALUE:";

                                    propList += "is AssetPropertyReference";

                                    // theoretically we could probably navigate the chain of assetproperties in the AssetPropertyReference
                                    AssetPropertyReference assetPropertyReference = assetProperty as AssetPropertyReference;

                                    string fieldsInAssetRef = "Fields in AssetPropertyReference: \n";
                                    var apfieldsInfo = assetPropertyReference.GetType().GetMembers(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                                    var apMethodInfo = assetPropertyReference.GetType().GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

                                    var apSubPropInfo = assetPropertyReference.GetType().GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

                                    var apCustomAttributes = assetPropertyReference.GetType().GetCustomAttributes(true);

                                    var apFields = assetPropertyReference.GetType().GetConstructors();

                                    foreach (var apPropertyInfo in apSubPropInfo )
                                    {
                                        fieldsInAssetRef += apPropertyInfo.Name;
                                        fieldsInAssetRef += " : ";
                                        fieldsInAssetRef += apPropertyInfo.ToString();
                                        fieldsInAssetRef += " : ";
                                        // Reads each field of any visibility, static fields
                                        // included, and records the runtime type of the value or
                                        // "null". A value that is a reflection Pointer also gets
                                        // its type name added.
                                        object apFieldValue = apPropertyInfo.GetValue(assetPropertyReference);
                                        fieldsInAssetRef += (apFieldValue != null) ? apFieldValue.GetType().ToString() : "null";
                                        fieldsInAssetRef += " \n";
                                        System.Reflection.Pointer apPointer = apFieldValue as System.Reflection.Pointer;
                                        if (apPointer != null)
                                        {
                                            fieldsInAssetRef += apPointer.GetType().Name;
                                        }
                                        fieldsInAssetRef += " \n";
                                    }

                                    fieldsInAssetRef += "Constructors in AssetPropertyReference: \n";

                                    foreach( var apConstructor in apFields )
                                    {
                                        fieldsInAssetRef += apConstructor.Name;
                                        fieldsInAssetRef += " \n";
                                    }

                                    MessageBox.Show(fieldsInAssetRef);

                                    // Lists each public property of the reference, with its number
                                    // of index parameters and its type. For properties named
                                    // "Name" and "Value" it also shows the contents.
                                    PropertyInfo[] assetRefPropInfos = assetPropertyReference.GetType().GetProperties();

                                    if (assetRefPropInfos.Length != 0)
                                    {
                                        string pstring = assetPropertyReference.ToString();
                                        pstring += " \n";
                                        pstring += "Number of propInfos: ";
                                        pstring += assetRefPropInfos.Length.ToString();
                                        pstring += " \n";

                                        foreach (var assetRefPropInfo in assetRefPropInfos)
                                        {
                                            var indexedParams = assetRefPropInfo.GetIndexParameters();

                                            pstring += "Number of indexed params: ";
                                            pstring += indexedParams.Length.ToString();
                                            pstring += " \n";

                                            pstring += "assetRefPropInfo.PropertyType = ";
                                            pstring += assetRefPropInfo.PropertyType.ToString();
                                            pstring += " \n";
                                            pstring += "assetRefPropInfo.Name = ";
                                            pstring += assetRefPropInfo.Name;

                                            if (assetRefPropInfo.Name == "Name")
                                            {
                                                object propValue = assetRefPropInfo.GetValue(assetPropertyReference, null);

                                                if (propValue != null)
                                                {
                                                    if (assetRefPropInfo.PropertyType == typeof(string))
                                                    {
                                                        string propValueAsString = (propValue as string);
                                                        pstring += ": ";
                                                        pstring += propValueAsString;
                                                    }
                                                }
                                            }

                                            pstring += " \n";
                                            if (assetRefPropInfo.Name == "Value")
                                            {

                                                object propValue = assetRefPropInfo.GetValue(assetPropertyReference, null);

                                                if (propValue != null)
                                                {
                                                    pstring += propValue.GetType().ToString();
                                                    AssetPropertyReference apr = propValue as AssetPropertyReference;
                                                    AssetPropertyString aps = propValue as AssetPropertyString;

                                                    if (apr != null)
                                                    {
                                                        pstring += " it is APR!";
                                                    }
                                                    if (aps != null)
                                                    {
                                                        pstring += " it is APS!";
                                                    }
                                                }
                                                else
                                                {
                                                    pstring += " object is null!";
                                                }
                                            }
                                            pstring += " \n";
                                        }

                                        MessageBox.Show(pstring);
                                    }
                                }

                                propList += " \n";
                                // The category is appended rather than assigned, so two "category"
                                // properties in one asset produce both values joined together.
                                if( assetProperty.Name == "category" )
                                {
                                    if( assetProperty is AssetPropertyString )
                                    {
                                        AssetPropertyString assetPropertyString = (assetProperty as AssetPropertyString);

                                        matCategoryName += assetPropertyString.Value;
                                        hasMaterialCategory = true;
                                    }
                                }
                            }
                        }

                        // Shown once for each RenderAppearance asset, after all of its properties
                        // have been listed.
                        MessageBox.Show(propList);
                    }
                }
            } // foreach (var propInfo in infosArray)

        
            // The marker is appended to the empty string, so a material without a category returns
            // exactly "UNKNOWN_MATERIAL_CATEGORY".
            if( !hasMaterialCategory )
            {
                matCategoryName += "UNKNOWN_MATERIAL_CATEGORY";
            }

            return matCategoryName;
        }

        /// <summary>
        /// thePropertyInfo must be an indexer that takes one string. It is called with the
        /// parameter name, and the method then returns the "Value" property of the result if that
        /// property is declared as DoubleArray. When the lookup returns null, or no matching Value
        /// exists, an empty DoubleArray is returned. If the indexer does not take exactly one
        /// argument, reflection throws and the exception reaches the caller.
        /// </summary>
        private DoubleArray getDoubleArrayParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch)
        {
            // Starts as an empty array, so callers always get a non-null result when no matching
            // value is found.
            DoubleArray val = new DoubleArray();

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                // Only a property declared exactly as DoubleArray counts. A Value
                                // of any other declared type leaves the default in place.
                                if (assetRefPropInfo.PropertyType == typeof(DoubleArray))
                                {
                                    val = sub_propValue as DoubleArray;
                                }
                            }
                        }
                    }
                }
            }
            return val;
        }
        /// <summary>
        /// Follows the same indexer and "Value" lookup as getDoubleArrayParameterByName, and
        /// returns 0.0 when nothing matches. The target is typed as Object so that
        /// getDoubleSubParameterByName can pass in an intermediate property value instead of an
        /// Asset.
        /// </summary>
        private double getDoubleParameterByName(PropertyInfo thePropertyInfo, Object theRenderAppearanceAsset, string theParameterToFetch)
        {
            double val = 0.0;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                if (assetRefPropInfo.PropertyType == typeof(double))
                                {
                                    // The unboxing cast is valid because the declared type was
                                    // checked to be double just above.
                                    val = (double)sub_propValue;
                                }
                            }
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Follows the same lookup pattern, and returns 0.0f unless the "Value" property is
        /// declared as float. A Value declared as double does not match, so it yields 0.0f rather
        /// than a converted number.
        /// </summary>
        private float getFloatParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch)
        {
            float val = 0.0f;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                if (assetRefPropInfo.PropertyType == typeof(float))
                                {
                                    val = (float)sub_propValue;
                                }
                            }
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Follows the same lookup pattern for int. It returns -1 when nothing matches, so callers
        /// can tell a missing value apart from a real 0.
        /// </summary>
        private int getIntParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch)
        {
            int val = -1;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                if (assetRefPropInfo.PropertyType == typeof(int))
                                {
                                    val = (int)sub_propValue;
                                }
                            }
                        }
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Follows the same lookup pattern for strings. It returns the text "EMPTY_PARAMETER_VALUE"
        /// when nothing matches, and shows each value it finds in a message box.
        /// </summary>
        private string getStringParameterByName(PropertyInfo thePropertyInfo, Object theRenderAppearanceAsset, string theParameterToFetch)
        {
            string retVal = "EMPTY_PARAMETER_VALUE";

            bool hasVal = false;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                if (assetRefPropInfo.PropertyType == typeof(string))
                                {
                                    retVal = sub_propValue as string;
                                    hasVal = true;
                                }
                            }
                        }
                    }
                }
            }

            // The message box appears only when a string Value was actually found. A missing
            // parameter returns the placeholder silently.
            if (hasVal)
            {
                MessageBox.Show("Found value for parameter: \n" + theParameterToFetch + " \n" + "Value is: \n" + retVal);
            }

            return retVal;
        }
        /// <summary>
        /// Follows the same lookup pattern for bool. It returns false both when nothing is found
        /// and when the value is false; only a found value triggers the message box.
        /// </summary>
        private bool getBoolParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch)
        {
            bool retVal = false;

            bool hasVal = false;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });

            if (propValue != null)
            {
                
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        if (assetRefPropInfo.Name == "Value")
                        {
                            object sub_propValue = assetRefPropInfo.GetValue(propValue, null);

                            if (sub_propValue != null)
                            {
                                if (assetRefPropInfo.PropertyType == typeof(bool))
                                {
                                    retVal = (bool)sub_propValue;
                                    hasVal = true;
                                }
                            }
                        }
                    }
                }
            }

            if (hasVal)
            {
                MessageBox.Show("Found value for parameter: \n" + theParameterToFetch + " \n" + "Value is: \n" + retVal.ToString() );
            }

            return retVal;
        }

        /// <summary>
        /// Resolves an asset file name to a path on disk. For a name that contains "|", the text
        /// after the first pipe is joined onto _assetLibraryPath; for example, "lib|Mats/wood.png"
        /// becomes the library path plus "\Mats/wood.png". A name without a pipe is returned as
        /// given if that file exists, and is otherwise joined onto the library path.
        /// </summary>
        private string getCorrectAssetFilename_2011( string assetFilename )
        {
            // 2011: temporary test to check if the asset exists as a link, and the file name if we use the "United System of Units " path which doesnt really exist
            string retFilename = string.Empty;
            {
                // Checked before File.Exists, so a piped name is always rebuilt under the library
                // folder, even if the full string happens to exist as a file.
                if (assetFilename.Contains("|"))
                {
                    string[] strArray = assetFilename.Split('|');
                    int nrArrays = strArray.Length;

                    // Only the second segment is used. Any segments after it are dropped, and a
                    // name that ends in "|" gives just the library path followed by a backslash.
                    string assetPath = strArray[1];

                    retFilename = _assetLibraryPath;
                    retFilename += "\\";

                    retFilename += assetPath;
                }
                else if (!File.Exists(assetFilename))
                {
                    // A relative name, or a missing absolute path, is placed under the library
                    // folder. The combined path is not checked for existence.
                    retFilename = _assetLibraryPath;
                    retFilename += "\\";
                    retFilename += assetFilename;
                }
                else
                {
                    // The name exists as a file, so it is returned unchanged.
                    retFilename = assetFilename;
                }

            }

            return retFilename;
        }

        // sub parameters

        private double getDoubleSubParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch, string theSubParameterToFetch)
        {
            // This value is returned when the first lookup gives null or when no property of its
            // result takes a string index.
            double val = 0.0;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        var subIndexedParams = assetRefPropInfo.GetIndexParameters();

                        if (subIndexedParams.Length > 0)
                        {
                            foreach (var subIndexedParam in subIndexedParams)
                            {
                                // Every property of the intermediate value that has a string index
                                // parameter is used for the second lookup. If there are several,
                                // the last one wins.
                                if (subIndexedParam.ParameterType == typeof(string))
                                {
                                    // Passes the intermediate value as the target, which is why
                                    // getDoubleParameterByName accepts an Object.
                                    val = getDoubleParameterByName(assetRefPropInfo, propValue, theSubParameterToFetch);
                                }
                            }
                        }
                    }
                }
            }

            return val;
        }

        private string getStringSubParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch, string theSubParameterToFetch)
        {
            // This value is returned when the first lookup gives null or when no indexed property
            // with a string parameter is found.
            string val = "UNKNOWN";

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                foreach (var assetRefPropInfo in assetRefPropInfos)
                {
                    if (null != assetRefPropInfo)
                    {
                        var subIndexedParams = assetRefPropInfo.GetIndexParameters();

                        if (subIndexedParams.Length > 0)
                        {
                            string msgStr1 = "GET PARAM BY NAME DIRECTLY: \n";
                            int paramNr1 = 0;

                            foreach (var subIndexedParam in subIndexedParams)
                            {
                                msgStr1 += "Param ";
                                msgStr1 += paramNr1.ToString();
                                msgStr1 += " ";
                                if (subIndexedParam.ParameterType == typeof(string))
                                {
                                    // Delegates to getStringParameterByName, which shows its own
                                    // message box when it finds a value. A found value can
                                    // therefore produce that box in addition to the summary box
                                    // below.
                                    val = getStringParameterByName(assetRefPropInfo, propValue, theSubParameterToFetch);
                                }
                                msgStr1 += "\n";
                                paramNr1++;
                            }
                            // Shown once for each indexed property on the intermediate value. The
                            // listing contains only the parameter numbers.
                            MessageBox.Show(msgStr1);
                        }
                    }
                }
            }

            return val;
        }

        // dynamic calls...

        private bool getAnyParameterByName(PropertyInfo thePropertyInfo, Asset theRenderAppearanceAsset, string theParameterToFetch)
        {
            // Looks up the named parameter with the string indexer and then describes, in a single
            // message box, every public property of the result. It returns true exactly when the
            // indexer gave a non-null result, and throws like the other helpers if thePropertyInfo
            // is not a one-argument indexer.
            string retVal = "EMPTY_PARAMETER_VALUE";
            string numProps = "0";

            bool hasVal = false;

            // Asset
            //  [IndexedParameter] AssetProperty rayContribution = null;
            object propValue = thePropertyInfo.GetValue(theRenderAppearanceAsset, new string[] { theParameterToFetch });
                            

            if (propValue != null)
            {
                // The result only says that the parameter exists. Nothing found on the properties
                // below changes it.
                hasVal = true;
                PropertyInfo[] assetRefPropInfos = propValue.GetType().GetProperties();

                numProps = assetRefPropInfos.Length.ToString();
                retVal = " ";
                for (int i = 0; i < assetRefPropInfos.Length; i++)
                {
                    PropertyInfo assetRefPropInfo = assetRefPropInfos[i];
                    if (null != assetRefPropInfo)
                    {
                        // An indexed property is probed with integer indexes 0, 1, 2 and so on,
                        // and the Name and Value strings of each element are added to the text.
                        if( assetRefPropInfo.GetIndexParameters().Length != 0 )
                        {
                            retVal += "WE HAVE INDEXED PARAMS!! \n";
                            bool indexValid = true;
                            int j = 0;
                            // The loop has no upper bound. It stops only when GetValue or a later
                            // step throws, for example an index out of range or a null element,
                            // and the catch then breaks out.
                            while (indexValid)
                            {
                                try
                                {
                                    object[] indexedParams = { j };
                                    object propValAtIndex = assetRefPropInfo.GetValue(propValue, indexedParams);

                                    PropertyInfo[] assetRefPropValInfos = propValAtIndex.GetType().GetProperties();

                                    foreach (var assetRefPropValInfo in assetRefPropValInfos)
                                    {
                                        if (null != assetRefPropValInfo)
                                        {
                                            if (assetRefPropValInfo.Name == "Name")
                                            {
                                                object propValVal = assetRefPropValInfo.GetValue(propValAtIndex, null);
                                                if (propValVal != null)
                                                {
                                                    if (assetRefPropValInfo.PropertyType == typeof(string))
                                                    {
                                                        string propValValStr = propValVal as string;
                                                        retVal += propValValStr;
                                                        retVal += ": ";
                                                    }
                                                }
                                            }
                                            if (assetRefPropValInfo.Name == "Value")
                                            {
                                                object propValVal = assetRefPropValInfo.GetValue(propValAtIndex, null);
                                                if (propValVal != null)
                                                {
                                                    if (assetRefPropValInfo.PropertyType == typeof(string))
                                                    {
                                                        string propValValStr = propValVal as string;
                                                        retVal += propValValStr;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    retVal += " \n";
                                }
                                catch
                                {
                                    // Ending on an exception is the only exit from this loop, so
                                    // indexes are enumerated until the first failure.
                                    break;
                                }
                                j += 1;
                            }
                        }
                        // Every property, indexed or not, then gets its name and declared type
                        // added.
                        retVal += assetRefPropInfo.Name;
                        retVal += ": ";
                        retVal += assetRefPropInfo.PropertyType.ToString();

                        if (assetRefPropInfo.PropertyType == typeof(string))
                        {
                            retVal += "WE HAVE STRING \n";

                            // Passing no index arguments works only for a property that is not
                            // indexed. An indexed string property would throw here, outside any
                            // try.
                            string propValVal = assetRefPropInfo.GetValue(propValue, null) as string;
                            retVal += ": ";
                            retVal += propValVal;
                        }

                        // The AssetProperty branch is wrapped so that an exception while reading
                        // it adds "Exception!!" to the text instead of ending the method.
                        try
                        {
                            if (assetRefPropInfo.PropertyType == typeof(Autodesk.Revit.Utility.AssetProperty))
                            {
                                retVal += "WE HAVE ASSETPROPERTY \n";

                                object propValVal = assetRefPropInfo.GetValue(propValue, null);
                                if (propValVal != null)
                                {
                                    Autodesk.Revit.Utility.AssetProperty propValValAssetProperty = propValVal as Autodesk.Revit.Utility.AssetProperty;

                                    retVal += ": ";
                                    // Adds the property's Type value, its Name and its runtime
                                    // type name to the description.
                                    retVal += propValValAssetProperty.Type;
                                    retVal += ": ";
                                    retVal += propValValAssetProperty.Name;
                                    retVal += ": ";
                                    retVal += propValValAssetProperty.GetType().ToString();
                                }
                                else
                                {
                                    retVal += "ASSETPROPERTY OBJECT is null \n";
                                }
                            }
                        }
                        catch (Exception)
                        {
                            retVal += "Exception!! \n";
                        }
                        retVal += " \n";
                    }
                }
            }

            if (hasVal)
            {
                MessageBox.Show("Num properties: " + numProps + " \n" + retVal);
            }

            // The description is shown only when the parameter existed. The caller receives just
            // the found or not-found flag.
            return hasVal;
        }
    }
}
