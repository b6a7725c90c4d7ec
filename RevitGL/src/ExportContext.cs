/*
 * Turns the callbacks of a Revit custom export into calls on a scene handler. It writes materials
 * built from appearance assets, triangle meshes in metres filed under a material id, and
 * prototypes keyed by document title and symbol id, which instances and links then place by
 * matrix. It also writes decal quads and tree billboards. Stacks of elements, ids, documents,
 * symbol ids and nested transforms carry state between callbacks, together with flags such as
 * _isProcessingMesh and _isProcessingInstance. Begin and end callbacks must arrive properly
 * nested, and OnMaterial must come before the polymeshes it colours. Texture names that cannot be
 * resolved are collected and reported in Finish.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Visual;


using daltaRio;

namespace RevitGL
{
    partial class ExportContext : IExportContext
    {
        /// <summary>
        /// The host document passed to the constructor. getCurrentDocument returns it when no
        /// linked document is on the stack. OnLinkEnd looks link types up in it, and OnMaterial
        /// tries it when the current document does not hold the requested material.
        /// </summary>
        private Document m_doc;

        private bool _isProcessingElement;
        /// <summary>
        /// True from an outermost OnInstanceBegin until its OnInstanceEnd. While it is set, further
        /// OnInstanceBegin calls take the nested branch and only push a transform. OnPolymesh then
        /// leaves property extraction to OnInstanceEnd, unless the instance is being made unique.
        /// </summary>
        private bool _isProcessingInstance;
        /// <summary>
        /// Set by OnInstanceBegin when the owning element's geometry contains a Solid.
        /// OnInstanceEnd then closes the mesh as a standalone scene object with its own matrix and
        /// clears this flag, instead of registering a prototype and placing an instance.
        /// </summary>
        private bool _isMakingUniqueInstance = false;
        /// <summary>
        /// When true, OnMaterial keeps the first material picked inside a furniture element and
        /// returns early for later ones. OnElementEnd resets both furniture flags below, so the
        /// choice lasts for one element only.
        /// </summary>
        private bool _useSingleMatPerFurniture = false;        
        private bool _hasChoosenSingleMatForThisFurniture = false;
        private bool _isProcessingFurniture = false;
        /// <summary>
        /// True while a scene object with an open triangle mesh exists. OnPolymesh opens it. It is
        /// closed by the outermost OnInstanceBegin or OnInstanceEnd, or by OnElementEnd, whichever
        /// comes first, so at most one such mesh is open at a time.
        /// </summary>
        private bool _isProcessingMesh;

        private bool _isProcessingRPC;

        /// <summary>
        /// True while nested instance transforms are on _instanceMatrixStack. OnPolymesh then maps
        /// every point and normal through the accumulated transform before writing it, because
        /// nested symbol geometry arrives in its own local space.
        /// </summary>
        private bool _isInsideNestedInstance;
        /// <summary>
        /// This flag and the next are cleared at the start of OnElementEnd, so neither carries over
        /// from one element to the next.
        /// </summary>
        private bool _flipVerticalSiteMesh;
        private bool _createTwoSidedMesh;

        /// <summary>
        /// Set in OnLinkBegin for a new link whose transform mirrors geometry, and cleared in
        /// OnLinkEnd. While it is set, OnPolymesh negates every normal and swaps the second and
        /// third index of each triangle.
        /// </summary>
        private bool _linkTransformationHasReflection;

        /// <summary>
        /// The scene material id under which OnPolymesh files every vertex, texture coordinate,
        /// normal and index. OnMaterial sets it, and the schema handlers create their material
        /// under this same id. The value 0 stands for the default material.
        /// </summary>
        private int _currentMaterialId;
        /// <summary>
        /// Face tag written with each vertex. It counts the polymeshes of the open mesh, starting
        /// from 0, and it is reset to 0 wherever a mesh is closed.
        /// </summary>
        private int _currentFaceId;

        /// <summary>
        /// Appearance assets by name, supplied by the caller. handleComplexMaterial_2014 uses the
        /// matching entry in place of a rendering asset that has no BaseSchema property.
        /// </summary>
        private Dictionary<string, Asset> _assetByNameMap;

        /// <summary>
        /// RPC assets by name, supplied by the caller. OnRPC looks up the local asset's name here
        /// to find the global asset whose keyword gives the billboard texture name.
        /// </summary>
        private Dictionary<string, Asset> _RPC_assetByNameMap;
        /// <summary>
        /// Maps a billboard texture file name to the material id the scene handler created for it,
        /// so each distinct texture gets exactly one material.
        /// </summary>
        private Dictionary<string, int> _RPC_Texture_ID_Map;

        /// <summary>
        /// Receives every material, mesh, prototype, instance and property produced here. Its
        /// hasPrototypeById and hasMaterialById answers are what keep prototypes and materials from
        /// being written twice.
        /// </summary>
        public SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// OnElementEnd pops the id stack and the element stack together, so their tops stay on the
        /// same element only if every push onto one is matched by a push onto the other.
        /// </summary>
        private Stack<ElementId> _elementIdStack;
        private Stack<Element> _elementStack;
        /// <summary>
        /// Linked documents currently being walked. OnElementEnd pops a document for an element
        /// that is a RevitLinkInstance, just before it pops the element itself.
        /// </summary>
        private Stack<Autodesk.Revit.DB.Document> _documentStack;
        /// <summary>
        /// Symbol ids of the open instances, with the innermost on top. Outermost and nested begins
        /// each push one, and every path through OnInstanceEnd pops one, which keeps the stack
        /// balanced.
        /// </summary>
        private Stack<int> _instanceNodeSymbolIdStack;

        /// <summary>
        /// Transforms of nested instances, pushed in OnInstanceBegin and popped in OnInstanceEnd.
        /// Its size tells OnInstanceEnd whether an outer nested level is still open.
        /// </summary>
        private Transformations _instanceMatrixStack;

        /// <summary>
        /// Root folder of the material library. getCorrectTextureFilename_2014 searches it and its
        /// 2, 3 and 1 Mats subfolders, in that order.
        /// </summary>
        private string _assetLibraryTexturePath;

        /// <summary>
        /// Path of the plugin executable. Its folder, with a '/' appended, becomes _pluginExecDir
        /// for the tmp_textures fallback.
        /// </summary>
        private string _pluginExecPath;
        private string _pluginExecDir;

        private Random rand_gen;

        private Dictionary<int, Element> _linkByIdMap;
        /// <summary>
        /// Maps "document title/material id" to the scene id chosen by getSceneMaterialId, so
        /// asking again for the same Revit material returns the same scene id.
        /// </summary>
        private Dictionary<string, int> _sceneMaterialIdMap;
        private Dictionary<int, Element> _instanceByIdMap;

        private Dictionary<int, Element> _decalByIdMap;

        /// <summary>
        /// Progress state for advanceProgressBar. The total comes from the bar's Maximum, and the
        /// two step fields limit updates to one per tenth of that total.
        /// </summary>
        private ProgressBar _theProgressBar;
        private int _numSceneObjectsToWrite;
        private int _sceneObjectsWriteCounter;
        private int _sceneObjectsWriteCounterStepLength;
        private int _sceneObjectsWriteCounterStepProgress;

        /// <summary>
        /// Read and cleared in OnElementEnd, which then tries to build a decal quad from the
        /// current element's line geometry.
        /// </summary>
        private bool _isProcessingDecal;
        
        private View3D _the3DViewToExport;
        
        /// <summary>
        /// Set by OnMaterial when an overridden appearance has just produced a decal texture.
        /// OnFaceBegin consumes it and skips one face.
        /// </summary>
        private bool _skipFaceDueToDecal;

        /// <summary>
        /// Master switch for decals. When false, OnMaterial ignores appearance overrides and
        /// OnFaceBegin never skips a face.
        /// </summary>
        private bool _supportDecals = true;
        private bool _useNewModelImportInterface = true;

        /// <summary>
        /// Texture names that no search location resolved. Because it is a set, a texture that is
        /// missed many times is listed once in Finish.
        /// </summary>
        private HashSet<String> _missingTexturesList;

        /// <summary>
        /// The lines of the optional TexturePaths.ini, or null when that file does not exist.
        /// </summary>
        private String [] _additionalTexturePaths;


        /// <summary>
        /// When true, the parameters of an element and of its type are written as properties on
        /// scene objects and instances. The constructor sets it to true.
        /// </summary>
        private bool _extractPropertySets;

        // document is the current Revit document that is open
        public ExportContext(SceneHandlerDotNET theSceneHandler, Document document,
            Dictionary<string, Asset> theAssetByNameMap,
            Dictionary<string, Asset> theRPCAssetByNameMap,
            ProgressBar theProgressBar,
            string assetLibraryPath,
            string pluginExecPath, 
            View3D the3DViewToExport)
        {  
            
            // Every flag, id and collection is given its start state here, so a new context begins
            // with no open mesh, instance, link or decal and with empty stacks.
            _useNewModelImportInterface = true;           

            _extractPropertySets = true;
            
            _hasChoosenSingleMatForThisFurniture  = false;
            _isProcessingFurniture  = false;
            
            m_doc = document;

            _sceneHandlerDotNET = theSceneHandler;

            _the3DViewToExport = the3DViewToExport;

            _isProcessingElement = false;
            _isProcessingInstance = false;
            _isMakingUniqueInstance = false;
            _isProcessingMesh = false;
            _isProcessingRPC = false;
            _isInsideNestedInstance = false;
            _flipVerticalSiteMesh = false;
            _createTwoSidedMesh = false;

            _linkTransformationHasReflection = false;

            _skipFaceDueToDecal = false;

            // Material 0 is the default id used before the first OnMaterial call and whenever a
            // material cannot be identified.
            _currentMaterialId = 0;
            _currentFaceId = 0;
            _assetByNameMap = theAssetByNameMap;

            _RPC_assetByNameMap = theRPCAssetByNameMap;

            _assetLibraryTexturePath = assetLibraryPath;
            _pluginExecPath = pluginExecPath;
            // A '/' is appended, and tmp_textures/ is later joined directly onto this directory.
            _pluginExecDir = Path.GetDirectoryName(_pluginExecPath);
            _pluginExecDir += "/";

            rand_gen = new Random();

            _elementIdStack = new Stack<ElementId>();
            _elementStack = new Stack<Element>();
            _documentStack = new Stack<Autodesk.Revit.DB.Document>();
            _instanceNodeSymbolIdStack = new Stack<int>();
            _sceneMaterialIdMap = new Dictionary<string, int>();

            // The transform stack starts empty of nested levels. Only the nested branch of
            // OnInstanceBegin pushes onto it.
            _instanceMatrixStack = new Transformations();

            // Each map is created when it is null and cleared otherwise, so the export starts with
            // every one of them empty.
            if (_linkByIdMap == null)
            {
                _linkByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _linkByIdMap.Clear();
            }

            if (_instanceByIdMap == null)
            {
                _instanceByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _instanceByIdMap.Clear();
            }

            if (_decalByIdMap == null)
            {
                _decalByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _decalByIdMap.Clear();
            }

            if (_RPC_Texture_ID_Map == null)
            {
                _RPC_Texture_ID_Map = new Dictionary<string, int>();
            }
            else
            {
                _RPC_Texture_ID_Map.Clear();
            }
            if (_missingTexturesList == null)
            {
                _missingTexturesList = new HashSet<string>();
            }
            else
            {
                _missingTexturesList.Clear();
            }
            _additionalTexturePaths = null;
            // The extra texture folders come from an optional per-user ini file in the roaming
            // folder, one folder per line. Without the file the list stays null and that search
            // step is skipped.
            String theDllPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            String commonAppDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // ends in Roaming
            
            String bimx_config_path = commonAppDataPath;
            // The ini path is the roaming application-data folder, then a fixed application
            // folder, then the version string constant, then config\TexturePaths.ini, so each
            // version reads its own file.
            bimx_config_path += "\\BIMXplorer\\";
            bimx_config_path += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;
            bimx_config_path += "\\config\\TexturePaths.ini";
            if(File.Exists(bimx_config_path))
            {
                // Every line is kept exactly as read, including blank lines and '#' lines. Comment
                // lines are skipped later, at lookup time, in getCorrectTextureFilename_2014.
                _additionalTexturePaths = System.IO.File.ReadAllLines(bimx_config_path);
            }
            _theProgressBar = theProgressBar;
            // The bar's Maximum is read once, here, so the caller must set it to the number of
            // scene objects to write before it creates this context.
            _numSceneObjectsToWrite = _theProgressBar.Maximum;
            _sceneObjectsWriteCounter = 0;
            // Progress is shown in ten steps of one tenth of the bar's Maximum each.
            _sceneObjectsWriteCounterStepLength = _numSceneObjectsToWrite / 10;
            _sceneObjectsWriteCounterStepProgress = 0;
        }

        /// <summary>
        /// The bar is updated only every tenth of the total. For example, with Maximum 250 the step
        /// is 25, so the value is set at 25, 50 and so on, and it is held at Maximum once the count
        /// passes it.
        /// </summary>
        private void advanceProgressBar()
        {
            // Both counters advance together. The step counter restarts at 0 after each update of
            // the bar, while the total counter keeps counting.
            _sceneObjectsWriteCounter++;
            _sceneObjectsWriteCounterStepProgress++;
            // When Maximum is below 10, the step length is 0, and the condition then holds on
            // every call.
            if (_sceneObjectsWriteCounterStepProgress >= _sceneObjectsWriteCounterStepLength)
            {
                _sceneObjectsWriteCounterStepProgress = 0;
                // Past the total, the value is pinned at Maximum. Setting ProgressBar.Value above
                // Maximum would throw ArgumentOutOfRangeException, and a Maximum of 0 is never
                // written.
                if (_sceneObjectsWriteCounter > _numSceneObjectsToWrite)
                {
                    if (_numSceneObjectsToWrite > 0)
                    {
                        // For example, with Maximum 250 and 260 objects counted, the value stays
                        // at 250.
                        _theProgressBar.Value = _numSceneObjectsToWrite;
                    }
                }
                else
                {
                    if (_sceneObjectsWriteCounter > 0)
                    {
                        _theProgressBar.Value = _sceneObjectsWriteCounter;
                    }
                }
            }
        }

        /// <summary>
        /// Each push must be matched by a pop in OnElementEnd. getCurrentElementId returns
        /// InvalidElementId when the stack is empty.
        /// </summary>
        void pushElementId(ElementId elemId)
        {
            // Every stack helper checks for a null stack first. It then does nothing, or returns a
            // neutral value such as null or -1.
            if (null == _elementIdStack)
                return;

            _elementIdStack.Push(elemId);
        }

        void popElementId()
        {
            if (null == _elementIdStack)
                return;

            // Stack.Pop throws InvalidOperationException on an empty stack, so each pop must
            // follow a matching push made earlier in the same walk.
            _elementIdStack.Pop();
        }

        ElementId getCurrentElementId()
        {
            // Null comes back only when the stack field itself is null. An empty stack gives
            // InvalidElementId instead.
            if (null == _elementIdStack)
                return null;

            if (_elementIdStack.Count <= 0)
            {
                return ElementId.InvalidElementId;
            }

            return _elementIdStack.Peek();
        }

        void pushElement(Element elem)
        {
            if (null == _elementStack)
                return;

            _elementStack.Push(elem);
        }

        void popElement()
        {
            if (null == _elementStack)
                return;

            _elementStack.Pop();
        }

        /// <summary>
        /// An empty stack gives null here. OnRPC, OnPolymesh, OnLinkEnd and OnInstanceEnd test for
        /// that before they read the element's name or category.
        /// </summary>
        Element getCurrentElement()
        {
            if (null == _elementStack)
                return null;

            if (_elementStack.Count <= 0)
            {
                return null;
            }

            return _elementStack.Peek();
        }

        /// <summary>
        /// The document on top of this stack becomes the current document, which prototype keys,
        /// material lookups and type lookups then use.
        /// </summary>
        void pushDocument(Autodesk.Revit.DB.Document doc)
        {
            if (null == _documentStack)
                return;

            _documentStack.Push(doc);
        }

        void popDocument()
        {
            if (null == _documentStack)
                return;

            // OnElementEnd calls this only for a RevitLinkInstance element, as the counterpart of
            // the document pushed for that element.
            _documentStack.Pop();
        }

        /// <summary>
        /// An empty stack means geometry of the host document, so m_doc is returned.
        /// </summary>
        Autodesk.Revit.DB.Document getCurrentDocument()
        {
            if (null == _documentStack)
                return null;

            if (_documentStack.Count <= 0)
            {
                return m_doc;
            }

            return _documentStack.Peek();
        }

        void pushInstanceNodeSymbolId(int symbolId)
        {
            if (null == _instanceNodeSymbolIdStack)
                return;

            // OnRPC reads the top of this stack to key the billboard prototype, so the symbol of
            // the innermost open instance is the one that counts.
            _instanceNodeSymbolIdStack.Push(symbolId);
        }

        void popInstanceNodeSymbolId()
        {
            if (null == _instanceNodeSymbolIdStack)
                return;

            _instanceNodeSymbolIdStack.Pop();
        }

        /// <summary>
        /// -1 means no instance is open. OnRPC treats that as no symbol to attach a billboard to.
        /// </summary>
        int getCurrentInstanceNodeSymbolId()
        {
            if (null == _instanceNodeSymbolIdStack)
                return -1;

            if (_instanceNodeSymbolIdStack.Count <= 0)
            {
                return -1;
            }

            return _instanceNodeSymbolIdStack.Peek();
        }


        /// <summary>
        /// This returns the first property with an exact, case-sensitive name match, or null when
        /// there is none or the asset is null.
        /// </summary>
        AssetProperty getAssetPropertyByName(Asset theAsset, string theName)
        {
            if (null == theAsset)
                return null;

            AssetProperty theProp = null;

            // This is a linear scan by index over the asset's Size properties. When two properties
            // share a name, the earlier one wins.
            for (int i = 0; i < theAsset.Size; ++i)
            {
                AssetProperty prop = theAsset.Get(i);
                string propName = prop.Name;

                if (propName == theName)
                {
                    theProp = prop;
                    break;
                }

            }

            return theProp;
        }

        /// <summary>
        /// Connected properties are values attached to another property, such as a bitmap asset
        /// behind a colour. The first one whose name matches theName exactly wins. Null entries are
        /// skipped, and null comes back when nothing matches.
        /// </summary>
        AssetProperty getConnectedPropertyByName(AssetProperty theAssetProp, string theName)
        {
            if (null == theAssetProp)
                return null;

            AssetProperty theProp = null;

            IList<AssetProperty> connectedPropertyList = theAssetProp.GetAllConnectedProperties();

            for (int i = 0; i < connectedPropertyList.Count; ++i)
            {
                AssetProperty thePropTemp = connectedPropertyList[i];
                if (null == thePropTemp)
                    continue;

                if (thePropTemp.Name == theName)
                {
                    theProp = thePropTemp;
                    break;
                }
            }

            return theProp;
        }

        /// <summary>
        /// Collects the names of all connected properties in order, leaving out null properties and
        /// null names. It returns an empty list when there are none, and null only for a null
        /// reference.
        /// </summary>
        IList<string> getConnectedPropertiesNames(AssetPropertyReference theAPR)
        {
            if (null == theAPR)
                return null;

            IList<string> theNames = new List<string>();

            IList<AssetProperty> connectedPropertyList = theAPR.GetAllConnectedProperties();

            for (int i = 0; i < connectedPropertyList.Count; ++i)
            {
                AssetProperty thePropTemp = connectedPropertyList[i];
                if (null == thePropTemp)
                    continue;

                string tempName = thePropTemp.Name;

                if (null == tempName)
                    continue;

                theNames.Add(tempName);
            }

            return theNames;
        }

        /// <summary>
        /// File.Exists already returns false for null, empty or malformed paths. The catch turns
        /// any other exception into false as well, so the texture search can probe guessed paths
        /// without stopping the export.
        /// </summary>
        private bool isFilePresent(string theFileName)
        {
            try
            {
                if (File.Exists(theFileName))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This resolves an appearance asset's bitmap path to an existing file. The search order
        /// is: the path as given, then the asset library root, the library's 2, 3 and 1 Mats
        /// folders, the user-configured extra folders, and finally the plugin's tmp_textures
        /// folder. Unresolved names are recorded as missing and returned unchanged.
        /// </summary>
        private string getCorrectTextureFilename_2014(string assetFilename)
        {
            // retTextureFilename holds each candidate path as it is tried.
            // theCorrectTextureFilename is the name that the later searches and the missing list
            // use.
            string retTextureFilename = string.Empty;
            string theCorrectTextureFilename = assetFilename;

            // Paths containing '|' hold several alternatives. The second part is used when it is
            // not empty, otherwise the first.
            if (assetFilename.Contains("|"))
            {
                // For example, "a\wood.jpg|b\oak.jpg" gives "b\oak.jpg". "a\wood.jpg|" has an
                // empty second part and gives "a\wood.jpg". Any parts after the second are
                // ignored.
                string[] theParts = assetFilename.Split('|');
                int numParts = theParts.Length;
                string theLastPart = theParts[0];
                if ((numParts > 1) && theParts[1].Length > 0)
                {
                    theLastPart = theParts[1];
                }

                retTextureFilename = theLastPart;
                if (isFilePresent(retTextureFilename))
                {
                    return retTextureFilename;
                }

                // The chosen part is then tried relative to the library root, keeping any folders
                // it contains.
                retTextureFilename = _assetLibraryTexturePath;
                retTextureFilename += "\\";
                retTextureFilename += theLastPart;

                if (isFilePresent(retTextureFilename))
                {
                    return retTextureFilename;
                }

                // In the numbered Mats folders only the file name is tried, without its folders.
                // For example, "b\oak.jpg" becomes "oak.jpg".
                string texName = Path.GetFileName(theLastPart);
                retTextureFilename = _assetLibraryTexturePath;
                retTextureFilename += "\\2\\Mats\\";
                retTextureFilename += texName;

                if (isFilePresent(retTextureFilename))
                {
                    return retTextureFilename;
                }

                retTextureFilename = _assetLibraryTexturePath;
                retTextureFilename += "\\3\\Mats\\";
                retTextureFilename += texName;

                if (isFilePresent(retTextureFilename))
                {
                    return retTextureFilename;
                }

                retTextureFilename = _assetLibraryTexturePath;
                retTextureFilename += "\\1\\Mats\\";
                retTextureFilename += texName;

                if (isFilePresent(retTextureFilename))
                {
                    return retTextureFilename;
                }

                // From here on only the bare file name is searched, so the later fallbacks ignore
                // folders embedded in the asset path.
                theCorrectTextureFilename = texName;
            }

            // For a path without '|', this is the first check, made on the path exactly as stored.
            // A relative path is resolved against the process's current directory.
            if (isFilePresent(theCorrectTextureFilename))
            {
                return theCorrectTextureFilename;
            }

            if (!isFilePresent(theCorrectTextureFilename))
            {
                // The same four library locations are tried again with theCorrectTextureFilename.
                // For a name without '|' that is the whole stored path, so any folders it contains
                // are kept at this stage.
                string theAssetLibraryPath = string.Empty;
                theAssetLibraryPath = _assetLibraryTexturePath;
                theAssetLibraryPath += "\\";
                theAssetLibraryPath += theCorrectTextureFilename;

                if (isFilePresent(theAssetLibraryPath))
                {
                    retTextureFilename = theAssetLibraryPath;
                    return retTextureFilename;
                }

                theAssetLibraryPath = string.Empty;
                theAssetLibraryPath = _assetLibraryTexturePath;
                theAssetLibraryPath += "\\2\\Mats\\";
                theAssetLibraryPath += theCorrectTextureFilename;

                if (isFilePresent(theAssetLibraryPath))
                {
                    retTextureFilename = theAssetLibraryPath;
                    return retTextureFilename;
                }

                theAssetLibraryPath = _assetLibraryTexturePath;
                theAssetLibraryPath += "\\3\\Mats\\";
                theAssetLibraryPath += theCorrectTextureFilename;

                if (isFilePresent(theAssetLibraryPath))
                {
                    retTextureFilename = theAssetLibraryPath;
                    return retTextureFilename;
                }

                theAssetLibraryPath = _assetLibraryTexturePath;
                theAssetLibraryPath += "\\1\\Mats\\";
                theAssetLibraryPath += theCorrectTextureFilename;

                if (isFilePresent(theAssetLibraryPath))
                {
                    retTextureFilename = theAssetLibraryPath;
                    return retTextureFilename;
                }
            }

            // From here on, the unresolved name is the default result. The two remaining searches
            // return early only when they find the file.
            retTextureFilename = theCorrectTextureFilename;

            // Each line of TexturePaths.ini is a folder. Lines starting with '#' are skipped, and
            // the first folder holding the file wins.
            if (_additionalTexturePaths != null)
            {
                // user have configured alternative texture paths, 
                // prepared by cloud and desktop services for ex.
                string theOtherPathFolder = Path.GetFileName(theCorrectTextureFilename);
                foreach(string path in _additionalTexturePaths)
                {
                    // Lines are used exactly as read, without trimming. Each line that is not a
                    // comment is joined to the file name with a backslash.
                    if (path.StartsWith("#")) // commented line
                        continue;
                    string tryPath = path;
                    tryPath += "\\";
                    tryPath += theOtherPathFolder;
                    if (isFilePresent(tryPath))
                    {
                        return tryPath;
                    }
                }
            }

            if (!isFilePresent(retTextureFilename))
            {
                // try BIMXplorer temp directory
                string theOtherPathFolder = Path.GetFileName(retTextureFilename);
                // _pluginExecDir already ends in '/', so the candidate is the executable's folder,
                // then tmp_textures/, then the bare file name.
                string theOtherPath = _pluginExecDir;
                theOtherPath += "tmp_textures/"; // BIMXplorer temp textures path is configured to be same
                theOtherPath += theOtherPathFolder;
                if (isFilePresent(theOtherPath))
                {
                    return theOtherPath;
                }
            }

            // add to missing texture list
            _missingTexturesList.Add(theCorrectTextureFilename);

            // When every search fails, the caller gets the unresolved name back. Its own
            // isFilePresent check then fails, and it falls back to a flat colour or to the simple
            // material.
            return retTextureFilename;
        }

        /// <summary>
        /// The billboard texture name is the fourth ':'-separated field of the global asset's
        /// keyword, plus ".png". Without a matching keyword the name stays "NOTHING.png".
        /// </summary>
        private string getRPCTreeTextureFilename(Asset theAssetLocal, Asset theAssetGlobal)
        {
            // An empty string comes back when either asset is null. Otherwise the result is never
            // empty, because ".png" is appended in every other case.
            string rpcTreeTexturePath = string.Empty;

            if (null == theAssetLocal)
            {
                return rpcTreeTexturePath;
            }

            if (null == theAssetGlobal)
            {
                return rpcTreeTexturePath;
            }

            // This default stays when the global asset has no string "keyword" or the keyword has
            // no ':'. OnRPC then asks for a material named "NOTHING.png".
            string rpcTreeName = "NOTHING";

            AssetProperty theAssetPropertyKeyWord = getAssetPropertyByName(theAssetGlobal, "keyword");

            if (null != theAssetPropertyKeyWord)
            {
                AssetPropertyString theASP_keyword = theAssetPropertyKeyWord as AssetPropertyString;

                if (null != theASP_keyword)
                {
                    string theKeyWord = theASP_keyword.Value;

                    if (theKeyWord.Contains(":"))
                    {
                        rpcTreeName = theKeyWord.Split(':')[3]; // black:Fruit_Tree:Sabal_Minor:Sabal_Minor.png
                    }
                }
            }

            rpcTreeName += ".png";

            rpcTreeTexturePath = rpcTreeName;

            return rpcTreeTexturePath;
        }

        /// <summary>
        /// Diagnostic helper. It shows one message box listing the local asset's properties with
        /// their types and connected counts. If a global asset is given, it shows a second box with
        /// names, titles, bounding box, keyword field and plant height.
        /// </summary>
        private void listRPCAssetProperties(Asset theAssetLocal, Asset theAssetGlobal)
        {
            if (null == theAssetLocal)
                return;


            string showStuff = "List RPC Asset Local Props: \n";

            int numProps = theAssetLocal.NumberOfConnectedProperties;
            showStuff += "NumberOfConnectedProperties=" + numProps.ToString() + " \n";

            for (int i = 0; i < theAssetLocal.Size; ++i)
            {

                AssetProperty theAssetProp = theAssetLocal[i];

                int num = theAssetProp.NumberOfConnectedProperties;
               

                showStuff += theAssetProp.Name;
                showStuff += "(" + theAssetProp.Type.ToString() + ")";
                showStuff += "(" + num.ToString() + ")";
                showStuff += " \n";
            }

            MessageBox.Show(showStuff);
            
            if (null == theAssetGlobal)
                return;

            string showStuff_II = "List RPC Asset Props: \n";

            showStuff_II = showStuff_II + "theAssetLocal.Name=" + theAssetLocal.Name + " \n";
            showStuff_II = showStuff_II + "theAssetLocal.Title=" + theAssetLocal.Title + " \n";

            showStuff_II = showStuff_II + "theAssetGlobal.Name=" + theAssetGlobal.Name + " \n";
            showStuff_II = showStuff_II + "theAssetGlobal.Title=" + theAssetGlobal.Title + " \n";


            float minX, minY, minZ, maxX, maxY, maxZ;
            // -3.0 stays in the report for every bounding-box coordinate whose property is
            // missing.
            minX = minY = minZ = -3.0f;
            maxX = maxY = maxZ = -3.0f;

            AssetProperty theAssetProp_BBoxMin = getAssetPropertyByName(theAssetLocal, "BBoxMin");
            if (null != theAssetProp_BBoxMin)
            {
                AssetPropertyDoubleArray3d theASP_BBoxMin = theAssetProp_BBoxMin as AssetPropertyDoubleArray3d;
                IList<double> bboxMin = theASP_BBoxMin.GetValueAsDoubles();

                minX = (float)bboxMin[0];
                minY = (float)bboxMin[1];
                minZ = (float)bboxMin[2];
            }
            showStuff_II = showStuff_II + "BBoxMin:" + minX.ToString() + ", " + minY.ToString() + ", " + minZ.ToString() + " \n";

            AssetProperty theAssetProp_BBoxMax = getAssetPropertyByName(theAssetLocal, "BBoxMax");
            if (null != theAssetProp_BBoxMax)
            {
                AssetPropertyDoubleArray3d theASP_BBoxMax = theAssetProp_BBoxMax as AssetPropertyDoubleArray3d;
                IList<double> bboxMax = theASP_BBoxMax.GetValueAsDoubles();

                maxX = (float)bboxMax[0];
                maxY = (float)bboxMax[1];
                maxZ = (float)bboxMax[2];
            }
            showStuff_II = showStuff_II + "BBoxMax:" + maxX.ToString() + ", " + maxY.ToString() + ", " + maxZ.ToString() + " \n";

            string rpcTreeName = "NOTHING";
            AssetProperty theAssetPropertyKeyWord = getAssetPropertyByName(theAssetGlobal, "keyword");

            if (null != theAssetPropertyKeyWord)
            {
                AssetPropertyString theASP_keyword = theAssetPropertyKeyWord as AssetPropertyString;

                if (null != theASP_keyword)
                {
                    string theKeyWord = theASP_keyword.Value;
                    
                    if (theKeyWord.Contains(":"))
                    {
                        // This is the same keyword field that getRPCTreeTextureFilename uses for
                        // the billboard texture name.
                        rpcTreeName = theKeyWord.Split(':')[3];
                    }
                }
            }

            showStuff_II = showStuff_II + "name_from_keyword_3=" + rpcTreeName + " \n";
            AssetProperty theAssetPropertyHeight = getAssetPropertyByName(theAssetLocal, "RPCPlantHeight");
            float theRpcHeight = 5.0f;

            if (null != theAssetPropertyHeight)
            {
                AssetPropertyDouble theASP_rpcHeight = theAssetPropertyHeight as AssetPropertyDouble;
                float value = (float)theASP_rpcHeight.Value;
                // The height is converted from feet to metres, so a stored height of 20 is shown
                // as 6.096.
                theRpcHeight = 0.3048f * value;
                showStuff_II = showStuff_II + "RPCPlantHeight=" + theRpcHeight.ToString() + "[meters]";
            }
            else
            {
                showStuff_II += "Could NOT get RPCPlantHeight!!!! \n";
            }
            MessageBox.Show(showStuff_II);
        }

        /// <summary>
        /// Diagnostic helper. It shows, in one message box, the asset's name, title and library
        /// name, its connected count, the X real-world scale with its display unit, and the U
        /// scale. Properties of any other name or type are left out.
        /// </summary>
        private void listAssetProperties(Asset theAsset)
        {
            string showStuff = "List Asset Props: \n";

            showStuff = showStuff + "theAsset.Name=" + theAsset.Name + " \n";
            showStuff = showStuff + "theAsset.Title=" + theAsset.Title + " \n";
            showStuff = showStuff + "theAsset.LibraryName=" + theAsset.LibraryName + " \n";

            int num_conn_props = theAsset.NumberOfConnectedProperties;
            showStuff += "Num connected props = " + num_conn_props.ToString() + " \n";

            AssetPropertyDistance theAPD = getAssetPropertyByName(theAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
            if (null != theAPD)
            {
                showStuff += theAPD.Name;
                showStuff += " : ";
                showStuff += theAPD.Value.ToString();
                showStuff += " (";
                showStuff += theAPD.DisplayUnitType.ToString();
                showStuff += ")";
                showStuff += " \n";
            }

            AssetPropertyDouble theAPDouble = getAssetPropertyByName(theAsset, "texture_UScale") as AssetPropertyDouble;
            if (null != theAPDouble)
            {
                

                showStuff += theAPDouble.Name;
                showStuff += " : ";
                showStuff += theAPDouble.Value.ToString();
                showStuff += " \n";
            }

            MessageBox.Show(showStuff);
        }

        /// <summary>
        /// A decal material is created under the id read from "decalelementId". It returns true
        /// only when a diffuse texture was set, and false when the id is missing or already known.
        /// </summary>
        private bool extractDecalMaterial(Asset decalAsset)
        {
            bool bRet = false;

            if (null == decalAsset)
                return bRet;

            // theMatId defaults to 0, but it is used only after hasDecalElementId confirms that
            // the value came from an integer "decalelementId" property.
            int theMatId = 0;
            bool hasDecalElementId = false;
            AssetProperty theAssetPropDecalId = getAssetPropertyByName(decalAsset, "decalelementId");
            if (null != theAssetPropDecalId)
            {
                AssetPropertyInteger theASP_Id = theAssetPropDecalId as AssetPropertyInteger;
                if (null != theASP_Id)
                {
                    theMatId = theASP_Id.Value;
                    hasDecalElementId = true;
                }
            }

            AssetProperty theAssetPropMatId = getAssetPropertyByName(decalAsset, "materialId");
            if (null != theAssetPropMatId)
            {
                AssetPropertyInteger theASP_MatId = theAssetPropMatId as AssetPropertyInteger;
                if (null != theASP_MatId)
                {
                    int theMaterialIdValue = theASP_MatId.Value;
                }
            }

            if (!hasDecalElementId)
            {
                return bRet;
            }

            // Check if material exists
            if (_sceneHandlerDotNET.hasMaterialById(theMatId))
            {
                // When a material with this id already exists, false is returned. A later override
                // naming the same decal therefore does not set the face-skip flag in OnMaterial.
                return bRet;
            }

            // The bitmap is reached through the first connected property of "decal-1". That
            // property must itself be an asset holding a string "unifiedbitmap_Bitmap".
            AssetProperty theAssetPropDecal = getAssetPropertyByName(decalAsset, "decal-1");
            if (null != theAssetPropDecal)
            {
                AssetProperty theConnProp = theAssetPropDecal.GetConnectedProperty(0);
                if (null != theConnProp)
                {
                    Asset theConnAsset = theConnProp as Asset;
                    if (null != theConnAsset)
                    {
                        AssetProperty theAssetPropTexture = getAssetPropertyByName(theConnAsset ,"unifiedbitmap_Bitmap");
                        if (null != theAssetPropTexture)
                        {
                            AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                            if (null != theASP_Texture)
                            {
                                // The bitmap path goes to setDiffuseTexture as stored, without the
                                // search done by getCorrectTextureFilename_2014, and that call's
                                // result becomes the return value. createDecalGeometry later looks
                                // this material up by the decal element's id.
                                this._sceneHandlerDotNET.beginTextureMaterial(theMatId);
                                bRet = this._sceneHandlerDotNET.setDiffuseTexture(theASP_Texture.Value);
                                this._sceneHandlerDotNET.endMaterial();
                            }                                
                            
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Diagnostic helper. It appends one description per property of the asset through
        /// listAssetProperty_2015 and shows the whole text in a single message box.
        /// </summary>
        private void listAsset_2015(Asset rendAss)
        {
            if (null == rendAss)
                return;

            string showMatAssInfo = "listAsset_2015: \n";

            IList<AssetProperty> connPropList = rendAss.GetAllConnectedProperties();
            if (connPropList.Count > 0)
            {
                showMatAssInfo = showMatAssInfo + "rendAss Conn props List Size = " + connPropList.Count.ToString() + " \n";
            }

            int num_conn_props = rendAss.NumberOfConnectedProperties;            
            if (num_conn_props > 0)
            {
                showMatAssInfo = showMatAssInfo + "rendAss Num conn props = " + num_conn_props.ToString() + " \n";
            }

            for (int t = 0; t < rendAss.Size; ++t)
            {
                AssetProperty prop = rendAss[t];
                if (null != prop)
                {
                    listAssetProperty_2015(prop, ref showMatAssInfo);
                }                
            }

            MessageBox.Show(showMatAssInfo);
        }
        
        /// <summary>
        /// Appends a description of one property to the shared text. Typed values appear as "name=
        /// value", followed by connected counts when they are above zero. References appear by name
        /// only, nested assets by their size, and any other type with an "OTHER TYPE" marker.
        /// </summary>
        private void listAssetProperty_2015(AssetProperty property, ref string showMatAssInfo)
        {
            // Fairly commonplace asset property
            if (property is AssetPropertyString)
            {
                AssetPropertyString theAssetProperty = property as AssetPropertyString;
                if (null != theAssetProperty)
                {
                    showMatAssInfo = showMatAssInfo + theAssetProperty.Name + "= " + theAssetProperty.Value.ToString() + "\r\n";

                    IList<AssetProperty> connPropList = theAssetProperty.GetAllConnectedProperties();
                    if (connPropList.Count > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                    }

                    int num_conn_props = theAssetProperty.NumberOfConnectedProperties;
                    if (num_conn_props > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                    }
                }
            }
            // Fairly commonplace asset property
            else if (property is AssetPropertyInteger)
            {
                AssetPropertyInteger theAssetProperty = property as AssetPropertyInteger;
                if (null != theAssetProperty)
                {
                    showMatAssInfo = showMatAssInfo + theAssetProperty.Name + "= " + theAssetProperty.Value.ToString() + "\r\n";

                    IList<AssetProperty> connPropList = theAssetProperty.GetAllConnectedProperties();
                    if (connPropList.Count > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                    }

                    int num_conn_props = theAssetProperty.NumberOfConnectedProperties;
                    if (num_conn_props > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                    }
                }
            }
            // Fairly commonplace asset property
            else if (property is AssetPropertyEnum)
            {
                AssetPropertyEnum theAssetProperty = property as AssetPropertyEnum;
                if (null != theAssetProperty)
                {
                    showMatAssInfo = showMatAssInfo + theAssetProperty.Name + "= " + theAssetProperty.Value.ToString() + "\r\n";

                    IList<AssetProperty> connPropList = theAssetProperty.GetAllConnectedProperties();
                    if (connPropList.Count > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                    }

                    int num_conn_props = theAssetProperty.NumberOfConnectedProperties;
                    if (num_conn_props > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                    }
                }
            }
            // A common asset property
            else if (property is AssetPropertyDouble)
            {
                AssetPropertyDouble theAssetPropertyDouble = property as AssetPropertyDouble;
                if (null != theAssetPropertyDouble)
                {
                    showMatAssInfo = showMatAssInfo + theAssetPropertyDouble.Name + "= " + theAssetPropertyDouble.Value.ToString() + "\r\n";
                    
                    IList<AssetProperty> connPropList = theAssetPropertyDouble.GetAllConnectedProperties();
                    if (connPropList.Count > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                    }

                    int num_conn_props = theAssetPropertyDouble.NumberOfConnectedProperties;
                    if(num_conn_props > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                    }
                }
            }
            // Another fairly commonplace asset property
            else if (property is AssetPropertyBoolean)
            {
                AssetPropertyBoolean theAssetProperty = property as AssetPropertyBoolean;
                if (null != theAssetProperty)
                {
                    showMatAssInfo = showMatAssInfo + theAssetProperty.Name + "= " + theAssetProperty.Value.ToString() + "\r\n";

                    IList<AssetProperty> connPropList = theAssetProperty.GetAllConnectedProperties();
                    if (connPropList.Count > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                    }

                    int num_conn_props = theAssetProperty.NumberOfConnectedProperties;
                    if (num_conn_props > 0)
                    {
                        showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                    }
                }
            }            
            // A reference is a kind of bridge to a more complicated assset property tree
            else if (property is AssetPropertyReference)
            {
                AssetPropertyReference theAssetPropertyReference = property as AssetPropertyReference;
                
                if (null != theAssetPropertyReference)
                {
                    IList<string> connectedPropertyNames = getConnectedPropertiesNames(theAssetPropertyReference);
                    showMatAssInfo = showMatAssInfo + theAssetPropertyReference.Name + " \n";


                    IList<AssetProperty> connPropList = theAssetPropertyReference.GetAllConnectedProperties();
                }
            }
            else if (property is Asset)
            {
                Asset theLocalAsset = property as Asset;
                showMatAssInfo = showMatAssInfo + "property is Asset!! \n";
                showMatAssInfo = showMatAssInfo + "val.Size = " + theLocalAsset.Size.ToString() + " \n";
            }
            else
            {
                showMatAssInfo = showMatAssInfo + property.Name + property.ToString() + "OTHER TYPE \r\n";

                IList<AssetProperty> connPropList = property.GetAllConnectedProperties();
                if (connPropList.Count > 0)
                {
                    showMatAssInfo = showMatAssInfo + "Conn props List Size = " + connPropList.Count.ToString() + " \n";
                }

                int num_conn_props = property.NumberOfConnectedProperties;
                if (num_conn_props > 0)
                {
                    showMatAssInfo = showMatAssInfo + "Num conn props = " + num_conn_props.ToString() + " \n";
                }
            }
        }    

        /// <summary>
        /// Builds the material for a plastic or vinyl appearance. It writes a scaled texture when
        /// the colour has a bitmap that resolves to an existing file, otherwise the four-component
        /// flat colour. It returns false when neither can be written, so importMaterial_2014 uses
        /// the simple material.
        /// </summary>
        private bool handlePlasticVinylSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "plasticvinyl_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    // The bitmap hangs off the colour property as a connected asset named
                    // UnifiedBitmapSchema. Without it, only the flat colour is possible.
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            // Real-world scale is converted to centimetres: inches ×2.54, feet
                            // ×30.48, decimetres ×10, metres ×100, millimetres ×0.1. Other units
                            // keep the default of 1.
                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    // For example, a scale of 12 inches gives 30.48 centimetres.
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    // For example, 0.5 metres gives 50 centimetres.
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    // For example, 300 millimetres gives 30 centimetres.
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            // The Y scale is converted the same way, but independently. A missing
                            // Y scale keeps 1 even when the X scale is set.
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    // The stored bitmap path is resolved through the library and
                                    // the configured folders. An unresolved name comes back
                                    // unchanged and fails the check below.
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    // The texture material is written only when the resolved file
                                    // exists. Otherwise the schema's flat colour is used below.
                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        // Worked example: a 2 ft tile converts to 60.96 cm, so
                                        // scaleU is 30.48 / 60.96 = 0.5. With a unit outside the
                                        // list the scale stays 1, and the factor becomes 30.48.
                                        float scaleV = 30.48f / texScaleY;
                                        // The material is created under the id OnMaterial has just
                                        // selected, so the polymeshes that follow use it through
                                        // that same id.
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);                                        
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!needsDiffuseColor)
                    {
                        IList<double> valueAsDoubles = propColor.GetValueAsDoubles();

                        // The flat-colour fallback needs four components. With any other count
                        // nothing is written and false makes the caller use the simple material.
                        if (valueAsDoubles.Count == 4)
                        {
                            // The components are passed in their stored order. The fourth becomes
                            // the alpha argument of setDiffuseColor.
                            float rf = (float)valueAsDoubles[0];
                            float gf = (float)valueAsDoubles[1];
                            float bf = (float)valueAsDoubles[2];
                            float transp = (float)valueAsDoubles[3]; ;
                            int matId = _currentMaterialId;

                            // Create material for scene handler cache
                            this._sceneHandlerDotNET.beginMaterial(matId);
                            this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                            this._sceneHandlerDotNET.endMaterial();

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as the plastic handler, reading "masonrycmu_color", but it also passes the
        /// common tint to the texture material. The flat-colour fallback does not use the tint.
        /// </summary>
        private bool handleMasonryCMUSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            float tintf = 1.0f;
            float tintg = 1.0f;
            float tinth = 1.0f;
            float tinta = 1.0f;

            bool hasTintColor = false;
            AssetPropertyBoolean theTintAssetProperty = getAssetPropertyByName(theAsset, "common_Tint_toggle") as AssetPropertyBoolean;
            if (null != theTintAssetProperty)
            {
                // The tint defaults to white (1,1,1,1), so an untinted texture is unchanged. Only
                // RGB is taken from the tint colour.
                hasTintColor = (bool)(theTintAssetProperty.Value);
            }

            if (hasTintColor)
            {
                // When the toggle is on but the colour is missing or of another type, the white
                // default remains.
                AssetPropertyDoubleArray4d theTintAssetPropertyColor = getAssetPropertyByName(theAsset, "common_Tint_color") as AssetPropertyDoubleArray4d;
                if (null != theTintAssetPropertyColor)
                {
                    // Only the first three values are read, so the tint alpha stays 1.
                    IList<double> valueAsDoubles = theTintAssetPropertyColor.GetValueAsDoubles();
                    tintf = (float)valueAsDoubles[0];
                    tintg = (float)valueAsDoubles[1];
                    tinth = (float)valueAsDoubles[2];
                }
            }

            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "masonrycmu_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            // The real-world scale is converted to centimetres exactly as in the
                            // plastic handler, with the same list of units.
                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            // The bitmap path is resolved as in the other handlers. Only an
                            // existing file leads to the texture material.
                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        // The tint is attached only to the texture material. The
                                        // flat-colour branch below has no tint call.
                                        this._sceneHandlerDotNET.setTintColor(tintf, tintg, tinth, tinta);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!needsDiffuseColor)
                    {
                        IList<double> valueAsDoubles = propColor.GetValueAsDoubles();

                        if (valueAsDoubles.Count == 4)
                        {
                            float rf = (float)valueAsDoubles[0];
                            float gf = (float)valueAsDoubles[1];
                            float bf = (float)valueAsDoubles[2];
                            float transp = (float)valueAsDoubles[3]; ;
                            // The flat fallback uses the masonry colour as stored. The tint read
                            // above plays no part in it.
                            int matId = _currentMaterialId;

                            // Create material for scene handler cache
                            this._sceneHandlerDotNET.beginMaterial(matId);
                            this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                            this._sceneHandlerDotNET.endMaterial();

                            return true;
                        }
                    }
                }
            }
            
            return false;
        }

        private bool listUnknownSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, string schemaName)
        {
            string showStuff = "Schema Name: ";
            showStuff += schemaName;
            showStuff += " \n";

            int cter = 0;
            for (int t = 0; t < theAsset.Size; ++t)
            {
                AssetProperty prop = theAsset[t];

                string propName = prop.Name;
                showStuff += prop.Name;
                showStuff += " : ";
                showStuff += prop.Type.ToString();
                showStuff += " \n";
                
                cter++;
                if (cter > 15)
                {
                    MessageBox.Show(showStuff);
                    cter = 0;
                    showStuff = "Schema Name: ";
                    showStuff += schemaName;
                    showStuff += " \n";
                }
                
            }

            MessageBox.Show(showStuff);

            return false;
        }

        private void listColor(AssetPropertyDoubleArray4d color, string propertyName)
        {
            IList<double> valueAsDoubles = color.GetValueAsDoubles();

            if (valueAsDoubles.Count == 4)
            {
                int rf = (int)((float)valueAsDoubles[0] * 255.0f);
                int gf = (int)((float)valueAsDoubles[1] * 255.0f);
                int bf = (int)((float)valueAsDoubles[2] * 255.0f);
                int af = (int)((float)valueAsDoubles[3] * 255.0f);

                string showText = propertyName;
                showText += " \n";
                showText = showText + "R=" + rf.ToString() + ", G=" + gf.ToString() + ", B=" + bf.ToString() + ", A=" + af.ToString();

                MessageBox.Show(showText);
            }
            else if (valueAsDoubles.Count == 3)
            {
                int rf = (int)((float)valueAsDoubles[0] * 255.0f);
                int gf = (int)((float)valueAsDoubles[1] * 255.0f);
                int bf = (int)((float)valueAsDoubles[2] * 255.0f);

                string showText = propertyName;
                showText += " \n";
                showText = showText + "R=" + rf.ToString() + ", G=" + gf.ToString() + ", B=" + bf.ToString();

                MessageBox.Show(showText);
            }

        }

        /// <summary>
        /// Glazing is written as a transparent cube-map material, from a preset or custom
        /// transmittance colour plus a reflectance. It returns true in every case, so glazing never
        /// falls back to the simple material.
        /// </summary>
        private bool handleGlazingSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // The defaults below are used when the asset has no transmittance colour setting.
            float matTrans_R = 218.0f / 255.0f;
            float matTrans_G = 227.0f / 255.0f;
            float matTrans_B = 224.0f / 255.0f;
            float matRefl = 0.5f;

            // The transmittance setting is read as an integer property. When it is absent or of
            // another type, the default colour stays.
            AssetPropertyInteger myTransmittanceColor = getAssetPropertyByName(theAsset, "glazing_transmittance_color") as AssetPropertyInteger;
            if (null != myTransmittanceColor)
            {
                // For example, value 1 gives (172, 203, 187) divided by 255, which is about
                // (0.675, 0.796, 0.733).
                int theTransColor = myTransmittanceColor.Value;
                // The integer selects a preset RGB. Value 6 reads a custom colour from the
                // transmittance map, and any other value keeps the defaults.
                if (theTransColor == 0)
                {
                    // Clear
                    matTrans_R = 218.0f / 255.0f;
                    matTrans_G = 227.0f / 255.0f;
                    matTrans_B = 224.0f / 255.0f;
                }
                else if (theTransColor == 1)
                {
                    // Blue
                    matTrans_R = 172.0f / 255.0f;
                    matTrans_G = 203.0f / 255.0f;
                    matTrans_B = 187.0f / 255.0f;
                }
                else if (theTransColor == 2)
                {
                    // Gray
                    matTrans_R = 115.0f / 255.0f;
                    matTrans_G = 114.0f / 255.0f;
                    matTrans_B = 120.0f / 255.0f;
                }
                else if (theTransColor == 3)
                {
                    // Bronze
                    matTrans_R = 93.0f / 255.0f;
                    matTrans_G = 131.0f / 255.0f;
                    matTrans_B = 166.0f / 255.0f;
                }
                else if (theTransColor == 4)
                {
                    // Green
                    matTrans_R = 166.0f / 255.0f;
                    matTrans_G = 200.0f / 255.0f;
                    matTrans_B = 196.0f / 255.0f;
                }
                else if (theTransColor == 5)
                {
                    // Neutral
                    matTrans_R = 148.0f / 255.0f;
                    matTrans_G = 131.0f / 255.0f;
                    matTrans_B = 119.0f / 255.0f;
                }
                else if (theTransColor == 6)
                {
                    // Custom
                    AssetPropertyDoubleArray4d theTransmittanceColorMap = getAssetPropertyByName(theAsset, "glazing_transmittance_map") as AssetPropertyDoubleArray4d;
                    if (null != theTransmittanceColorMap)
                    {
                        IList<double> valueAsDoubles = theTransmittanceColorMap.GetValueAsDoubles();

                        // Three values are enough here. A fourth value, if present, is not read.
                        if (valueAsDoubles.Count >= 3)
                        {
                            matTrans_R = (float)valueAsDoubles[0];
                            matTrans_G = (float)valueAsDoubles[1];
                            matTrans_B = (float)valueAsDoubles[2];
                        }
                    }
                }
            }

            // Reflectance 0.5 is kept when the property is missing or is not a double.
            AssetPropertyDouble myReflectance = getAssetPropertyByName(theAsset, "glazing_reflectance") as AssetPropertyDouble;
            if (null != myReflectance)
            {
                matRefl = (float)myReflectance.Value;
            }

            // Create material for scene handler cache
            int matId = _currentMaterialId;
            // Glazing always becomes a transparent cube-map material, with reflectance passed as
            // the fourth component.
            this._sceneHandlerDotNET.beginCubeMapMaterial(matId);
            this._sceneHandlerDotNET.setTransparent(true);
            this._sceneHandlerDotNET.setCubeMapDiffuseColor(matTrans_R, matTrans_G, matTrans_B, matRefl);
            this._sceneHandlerDotNET.endMaterial();

            return true;
        }

        private bool handleStoneSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "stone_color");
            // Stone reads its colour only through a bitmap reference. Without an existing texture
            // it returns false, and the simple colour path is used.
            if (null != theAssetPropColor)
            {
                // Stone's colour is read as a reference with a connected bitmap, not as a colour
                // value, so there is no flat colour to fall back to.
                AssetPropertyReference propColor = theAssetPropColor as AssetPropertyReference;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            // Only an existing texture file produces a material, which is then
                            // scaled like the other handlers' textures.
                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Same texture flow as the other handlers, with the common tint passed on. The colour is a
        /// reference, though, so there is no flat-colour fallback, and false is returned when no
        /// texture is written.
        /// </summary>
        private bool handleHardwoodSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            float tintf = 1.0f;
            float tintg = 1.0f;
            float tinth = 1.0f;
            float tinta = 1.0f;

            bool hasTintColor = false;
            AssetPropertyBoolean theTintAssetProperty = getAssetPropertyByName(theAsset, "common_Tint_toggle") as AssetPropertyBoolean;
            if (null != theTintAssetProperty)
            {
                hasTintColor = (bool)(theTintAssetProperty.Value);
            }

            if (hasTintColor)
            {
                AssetPropertyDoubleArray4d theTintAssetPropertyColor = getAssetPropertyByName(theAsset, "common_Tint_color") as AssetPropertyDoubleArray4d;
                if (null != theTintAssetPropertyColor)
                {
                    IList<double> valueAsDoubles = theTintAssetPropertyColor.GetValueAsDoubles();
                    tintf = (float)valueAsDoubles[0];
                    tintg = (float)valueAsDoubles[1];
                    tinth = (float)valueAsDoubles[2];
                }
            }

            AssetPropertyDoubleArray4d theWoodColor = getAssetPropertyByName(theAsset, "hardwood_tint_color") as AssetPropertyDoubleArray4d;
            if (null != theWoodColor)
            {
                IList<double> valueAsDoubles = theWoodColor.GetValueAsDoubles();

                if (valueAsDoubles.Count == 4)
                {
                    float matTintColorR = (float)valueAsDoubles[0];
                    float matTintColorG = (float)valueAsDoubles[1];
                    float matTintColorB = (float)valueAsDoubles[2];
                    float matTintColorA = (float)valueAsDoubles[3];
                }
                else if (valueAsDoubles.Count == 3)
                {
                    float matTintColorR = (float)valueAsDoubles[0];
                    float matTintColorG = (float)valueAsDoubles[1];
                    float matTintColorB = (float)valueAsDoubles[2];
                }
            }

            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "hardwood_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyReference propColor = theAssetPropColor as AssetPropertyReference;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    // When no connected property is named UnifiedBitmapSchema, the first connected
                    // property is tried instead.
                    if ((null == theConnProp) && propColor.NumberOfConnectedProperties > 0)
                    {
                        // Index 0 is within range here, because NumberOfConnectedProperties was
                        // just checked to be above zero.
                        theConnProp = propColor.GetConnectedProperty(0);
                    }
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    // The resolved path decides everything that follows. If the
                                    // file is not there, the method returns false and the simple
                                    // material is used.
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.setTintColor(tintf, tintg, tinth, tinta);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Reads "concrete_color" with the masonry handler's flow: texture first with the tint,
        /// then the flat colour without it.
        /// </summary>
        private bool handleConcreteSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            float tintf = 1.0f;
            float tintg = 1.0f;
            float tinth = 1.0f;
            float tinta = 1.0f;

            bool hasTintColor = false;
            AssetPropertyBoolean theTintAssetProperty = getAssetPropertyByName(theAsset, "common_Tint_toggle") as AssetPropertyBoolean;
            if (null != theTintAssetProperty)
            {
                hasTintColor = (bool)(theTintAssetProperty.Value);
            }

            if (hasTintColor)
            {
                AssetPropertyDoubleArray4d theTintAssetPropertyColor = getAssetPropertyByName(theAsset, "common_Tint_color") as AssetPropertyDoubleArray4d;
                if (null != theTintAssetPropertyColor)
                {
                    IList<double> valueAsDoubles = theTintAssetPropertyColor.GetValueAsDoubles();
                    tintf = (float)valueAsDoubles[0];
                    tintg = (float)valueAsDoubles[1];
                    tinth = (float)valueAsDoubles[2];
                }
            }

            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "concrete_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.setTintColor(tintf, tintg, tinth, tinta);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!needsDiffuseColor)
                    {
                        // The flat colour is written only when it has exactly four components. Any
                        // other count ends in false.
                        IList<double> valueAsDoubles = propColor.GetValueAsDoubles();

                        if (valueAsDoubles.Count == 4)
                        {
                            float rf = (float)valueAsDoubles[0];
                            float gf = (float)valueAsDoubles[1];
                            float bf = (float)valueAsDoubles[2];
                            float transp = (float)valueAsDoubles[3]; ;
                            int matId = _currentMaterialId;

                            // Create material for scene handler cache
                            this._sceneHandlerDotNET.beginMaterial(matId);
                            this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                            this._sceneHandlerDotNET.endMaterial();

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads "ceramic_color" with the plastic handler's flow: no tint, texture first, then the
        /// flat colour.
        /// </summary>
        private bool handleCeramicSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "ceramic_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!needsDiffuseColor)
                    {
                        // When no texture was written, the four stored components become the flat
                        // diffuse colour.
                        IList<double> valueAsDoubles = propColor.GetValueAsDoubles();

                        if (valueAsDoubles.Count == 4)
                        {
                            float rf = (float)valueAsDoubles[0];
                            float gf = (float)valueAsDoubles[1];
                            float bf = (float)valueAsDoubles[2];
                            float transp = (float)valueAsDoubles[3]; ;
                            int matId = _currentMaterialId;

                            // Create material for scene handler cache
                            this._sceneHandlerDotNET.beginMaterial(matId);
                            this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                            this._sceneHandlerDotNET.endMaterial();

                            return true;
                        }
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Reads "generic_diffuse", with the tint on the texture path and the flat colour as the
        /// fallback, like the concrete handler.
        /// </summary>
        private bool handleGenericSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            float tintf = 1.0f;
            float tintg = 1.0f;
            float tinth = 1.0f;
            float tinta = 1.0f;

            bool hasTintColor = false;
            AssetPropertyBoolean theTintAssetProperty = getAssetPropertyByName(theAsset, "common_Tint_toggle") as AssetPropertyBoolean;
            if (null != theTintAssetProperty)
            {
                hasTintColor = (bool)(theTintAssetProperty.Value);
            }

            if (hasTintColor)
            {
                AssetPropertyDoubleArray4d theTintAssetPropertyColor = getAssetPropertyByName(theAsset, "common_Tint_color") as AssetPropertyDoubleArray4d;
                if (null != theTintAssetPropertyColor)
                {
                    IList<double> valueAsDoubles = theTintAssetPropertyColor.GetValueAsDoubles();
                    tintf = (float)valueAsDoubles[0];
                    tintg = (float)valueAsDoubles[1];
                    tinth = (float)valueAsDoubles[2];
                }
            }

            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "generic_diffuse");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {
                    bool needsDiffuseColor = false;
                    AssetProperty theConnProp = getConnectedPropertyByName(propColor, "UnifiedBitmapSchema");
                    if (null != theConnProp)
                    {
                        Asset theTextureAsset = theConnProp as Asset;
                        if (null != theTextureAsset)
                        {
                            float texScaleX = 1.0f;
                            float texScaleY = 1.0f;

                            AssetPropertyDistance theAPD = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleX") as AssetPropertyDistance;
                            if (null != theAPD)
                            {
                                float rwsx = (float)theAPD.Value;
                                if (theAPD.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleX = rwsx;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleX = rwsx * 2.54f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleX = rwsx * 30.48f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleX = rwsx * 10.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleX = rwsx * 100.0f;
                                }
                                else if (theAPD.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleX = rwsx * 0.1f;
                                }
                            }
                            AssetPropertyDistance theAPD2 = getAssetPropertyByName(theTextureAsset, "texture_RealWorldScaleY") as AssetPropertyDistance;
                            if (null != theAPD2)
                            {
                                float rwsy = (float)theAPD2.Value;
                                if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    texScaleY = rwsy;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    texScaleY = rwsy * 2.54f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    texScaleY = rwsy * 30.48f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    texScaleY = rwsy * 10.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    texScaleY = rwsy * 100.0f;
                                }
                                else if (theAPD2.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    texScaleY = rwsy * 0.1f;
                                }
                            }

                            AssetProperty theAssetPropTexture = getAssetPropertyByName(theTextureAsset, "unifiedbitmap_Bitmap");
                            if (null != theAssetPropTexture)
                            {
                                AssetPropertyString theASP_Texture = theAssetPropTexture as AssetPropertyString;
                                if (null != theASP_Texture)
                                {
                                    string theTexturePath = theASP_Texture.Value;
                                    // As in the other handlers, an unresolved bitmap name is also
                                    // recorded for the missing-texture list shown in Finish.
                                    string theDiffuseTexturePath = getCorrectTextureFilename_2014(theTexturePath);

                                    if (isFilePresent(theDiffuseTexturePath))
                                    {
                                        needsDiffuseColor = true;
                                        // we were given the texture scale in real world coordinates.
                                        // We need a scale factor for the texture coordinates
                                        // meters per texture is 30.48/texture_RealWorldScaleX
                                        float scaleU = 30.48f / texScaleX;
                                        float scaleV = 30.48f / texScaleY;
                                        int matId = _currentMaterialId;

                                        // Create material for scene handler cache
                                        this._sceneHandlerDotNET.beginTextureMaterial(matId);
                                        this._sceneHandlerDotNET.setDiffuseTexture(theDiffuseTexturePath);
                                        this._sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleU, scaleV);
                                        this._sceneHandlerDotNET.setTintColor(tintf, tintg, tinth, tinta);
                                        this._sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!needsDiffuseColor)
                    {
                        IList<double> valueAsDoubles = propColor.GetValueAsDoubles();

                        if (valueAsDoubles.Count == 4)
                        {
                            float rf = (float)valueAsDoubles[0];
                            float gf = (float)valueAsDoubles[1];
                            float bf = (float)valueAsDoubles[2];
                            float transp = (float)valueAsDoubles[3]; ;
                            int matId = _currentMaterialId;

                            // Create material for scene handler cache
                            this._sceneHandlerDotNET.beginMaterial(matId);
                            this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                            this._sceneHandlerDotNET.endMaterial();

                            return true;
                        }
                    }
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Wall paint has no texture path here. Only a four-component "wallpaint_color" produces a
        /// material, and anything else returns false.
        /// </summary>
        private bool handleWallPaintSchema_2014(Autodesk.Revit.DB.Visual.Asset theAsset, Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Color
            AssetProperty theAssetPropColor = getAssetPropertyByName(theAsset, "wallpaint_color");
            if (null != theAssetPropColor)
            {
                AssetPropertyDoubleArray4d propColor = theAssetPropColor as AssetPropertyDoubleArray4d;
                if (null != propColor)
                {                    
                    IList<double> valueAsDoubles = propColor.GetValueAsDoubles();
                    
                    if (valueAsDoubles.Count == 4)
                    {
                        float rf = (float)valueAsDoubles[0];
                        float gf = (float)valueAsDoubles[1];
                        float bf = (float)valueAsDoubles[2];
                        float transp = (float)valueAsDoubles[3]; ;
                        int matId = _currentMaterialId;

                        // Create material for scene handler cache
                        this._sceneHandlerDotNET.beginMaterial(matId);
                        this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, transp);
                        this._sceneHandlerDotNET.endMaterial();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This dispatches on the rendering asset's BaseSchema. It returns false for unknown or
        /// unsupported schemas so the caller falls back to the material's plain colour.
        /// </summary>
        private bool handleComplexMaterial_2014(Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            string showStuff = "handleComplexMaterial_2014 \n";

            showStuff = showStuff + "theMaterial.Name = " + theMaterial.Name + " \n";

            // The appearance asset is looked up in the material's own document, so a material from
            // a linked file finds its asset there.
            AppearanceAssetElement theAppAssetElem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId) as Autodesk.Revit.DB.AppearanceAssetElement;
            if(null == theAppAssetElem)
            {
                return false;
            }

            // A missing element or rendering asset returns false at once, and the caller writes
            // the simple material instead.
            Autodesk.Revit.DB.Visual.Asset theRenderingAsset = theAppAssetElem.GetRenderingAsset();
            if(null == theRenderingAsset)
            {
                return false;
            }

            AssetProperty theBaseAssetProperty = getAssetPropertyByName(theRenderingAsset, "BaseSchema");
            bool hasBaseAssetProperty = false;
            if (null != theBaseAssetProperty)
            {
                hasBaseAssetProperty = true;
            }
            else
            {
                // try identification using the name and the borrowed assets
                string showMatAssName = theRenderingAsset.Name;
                // An asset without BaseSchema is matched by name against the caller's asset map.
                // When the borrowed asset has a BaseSchema, it replaces the rendering asset for
                // the handler call.
                if (_assetByNameMap.ContainsKey(showMatAssName))
                {
                    Asset theBorrowedAsset = null;
                    if (_assetByNameMap.TryGetValue(showMatAssName, out theBorrowedAsset))
                    {
                        // make borrowed asset the new rendering asset to be evaluated
                        theRenderingAsset = theBorrowedAsset;
                        theBaseAssetProperty = getAssetPropertyByName(theRenderingAsset, "BaseSchema");
                        if (null != theBaseAssetProperty)
                        {
                            hasBaseAssetProperty = true;
                        }
                        
                    }
                }
            }

            if (hasBaseAssetProperty)
            {
                // A BaseSchema that is not a string property also ends in false.
                AssetPropertyString theBaseAssetProperty_asString = theBaseAssetProperty as AssetPropertyString;
                if (null != theBaseAssetProperty_asString)
                {
                    string matSchemaName = theBaseAssetProperty_asString.Value;
                    string showStuff2 = "matSchemaName=" + matSchemaName;

                    // Each known schema name goes to its handler, and the handler's result is
                    // returned directly. The comparison is exact and case-sensitive.
                    if (matSchemaName == "WallPaintSchema")
                    {
                        return handleWallPaintSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if(matSchemaName == "GenericSchema")
                    {
                        return handleGenericSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "MasonryCMUSchema")
                    {
                        return handleMasonryCMUSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "PlasticVinylSchema")
                    {
                        return handlePlasticVinylSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "CeramicSchema")
                    {
                        return handleCeramicSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if(matSchemaName == "ConcreteSchema")
                    {
                        return handleConcreteSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "HardwoodSchema")
                    {
                        return handleHardwoodSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if(matSchemaName == "GlazingSchema")
                    {
                        return handleGlazingSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if(matSchemaName == "StoneSchema")
                    {
                        return handleStoneSchema_2014(theRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "SolidGlassSchema")
                    {
                        // These four schemas are recognised but not converted. False makes the
                        // caller fall back to the simple material, just as for unknown names.
                        return false;
                    }
                    else if (matSchemaName == "WaterSchema")
                    {
                        return false;
                    }
                    else if (matSchemaName == "MetallicPaintSchema")
                    {
                        return false;
                    }
                    else if (matSchemaName == "MetalSchema")
                    {
                        return false;
                    }
                }
            }

            return false;
        }
        // handleSimpleMaterial_2014(): No color attribute at all in material --> use grey
        private void handleSimpleMaterial_2014(Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            bool useGrey = false;
            // An invalid colour gets mid grey, so the element stays visible instead of getting no
            // material.
            if (!theMaterial.Color.IsValid)
            {
                useGrey = true; // remote unsure case. 
                                // Customer can make own divisions of materials and will get previously undefined materials visible now.
            }

            if (useGrey) // no color at all - quite unlike BIMXplorer - so set to grey!
            {
                this._sceneHandlerDotNET.beginMaterial(_currentMaterialId);
                this._sceneHandlerDotNET.setDiffuseColor(0.5f, 0.5f, 0.5f, 1.0f);
                this._sceneHandlerDotNET.endMaterial();
            }
            else
            {
                // Create material for scene handler cache
                int matId = _currentMaterialId;
                this._sceneHandlerDotNET.beginMaterial(matId);

                // Give color
                float maxVal = 255.0f;
                // The colour bytes become floats from 0 to 1. For example, (255, 128, 0) gives
                // (1.0, 0.502, 0.0).
                float rf = (float)theMaterial.Color.Red / maxVal;
                float gf = (float)theMaterial.Color.Green / maxVal;
                float bf = (float)theMaterial.Color.Blue / maxVal;
                float a = 1.0f;

                // Revit transparency is a percentage. The alpha is (100 − percent)/100, so 30 %
                // becomes alpha 0.7.
                int theTranspPercent = theMaterial.Transparency;
                // Zero transparency keeps alpha at 1 and the material opaque. Only a positive
                // value marks the material transparent.
                if (theTranspPercent > 0)
                {
                    float maxVal2 = 100.0f;
                    this._sceneHandlerDotNET.setTransparent(true);
                    int thePercent = 100 - theTranspPercent;
                    // A percentage above 100 would give a negative alpha, so the remainder is held
                    // at 0.
                    if (thePercent < 0)
                    {
                        thePercent = 0;
                    }
                    a = ((float)thePercent) / maxVal2;
                }

                this._sceneHandlerDotNET.setDiffuseColor(rf, gf, bf, a);

                this._sceneHandlerDotNET.endMaterial();
            }
        }

        /// <summary>
        /// The appearance asset is tried first. Only when it produces nothing is the material's own
        /// colour written, so every material id gets some entry.
        /// </summary>
        private void importMaterial_2014(Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {            
            bool eval = handleComplexMaterial_2014(theMaterial, theMaterialNode);

            if(!eval)
            {
                handleSimpleMaterial_2014(theMaterial, theMaterialNode);
            }
        }

        /// <summary>
        /// Instance parameters go under their parameter group label. Only instances get the
        /// UniqueId. Empty strings are left out, and Yes/No integers become booleans.
        /// </summary>
        private void extractPropertySets(Element theElement, bool isElementType)
        {
            if (null == theElement)
                return;

            if (!isElementType)
            {
                // extract uuid
                string uuid = theElement.UniqueId;
                // The UniqueId is stored in group "UniqueId" under the key "uuid". Element types
                // skip it, so an instance's properties hold a single uuid.
                _sceneHandlerDotNET.setStringProperty("UniqueId", "uuid", uuid);
            }

            ParameterMap params_of_element = theElement.ParametersMap;

            if (null == params_of_element)
                return;

            // The forward iterator visits each parameter in the element's map once. Entries that
            // are not Parameter objects are passed over.
            ParameterMapIterator it = params_of_element.ForwardIterator();
            if (null == it)
                return;
            while (it.MoveNext())
            {
                if (it.Current is Parameter)
                {
                    Parameter param = it.Current as Parameter;
                    if (null != param)
                    {
                        // LabelUtils gives the display label of the parameter's group, which
                        // becomes the property group. The definition name becomes the key.
                        string theParamGroup = LabelUtils.GetLabelFor(param.Definition.ParameterGroup);
                        string theParameterName = param.Definition.Name;
                        if(theParameterName == "magiQPD")  // name used in two "Material Parameters"
                            continue;  // would only give annoying warnings in post processing anyway

                        // ElementId-valued parameters, and any storage type other than String,
                        // Double or Integer, match no branch and are not written.
                        if (param.StorageType == StorageType.String)
                        {
                            if(!string.IsNullOrEmpty(param.AsString()))
                            {
                                // BIMXplorer needs to know parameter group, not used in Dynamo
                                _sceneHandlerDotNET.setStringProperty(theParamGroup, theParameterName, param.AsString());
                            }
                        }
                        else if (param.StorageType == StorageType.Double)
                        {
                            // Double values are passed in Revit's internal units, without
                            // conversion.
                            float floatVal = Convert.ToSingle(param.AsDouble());
                            _sceneHandlerDotNET.setFloatProperty(theParamGroup, theParameterName, floatVal);
                        }
                        else if (param.StorageType == StorageType.Integer)
                        {
                            if (ParameterType.YesNo == param.Definition.ParameterType)
                            {
                                // Only 0 counts as no. Any other integer counts as yes.
                                if(param.AsInteger() == 0)
                                {
                                    _sceneHandlerDotNET.setBoolProperty(theParamGroup, theParameterName, false);
                                }
                                else
                                {
                                    _sceneHandlerDotNET.setBoolProperty(theParamGroup, theParameterName, true);
                                }
                                
                            }
                            else
                            {
                                int intVal = param.AsInteger();
                                _sceneHandlerDotNET.setIntProperty(theParamGroup, theParameterName, intVal);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returning true lets Revit go on with the export. Nothing is prepared here.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        public void Finish()
        {
            // All texture names that could not be resolved during the export are listed in one
            // dialog at the end. The set removes duplicates.
            if(_missingTexturesList.Count > 0)
            {
                // Each name goes on its own line. When every texture was found, no dialog is
                // shown.
                string missingTexturesListString = "";
                foreach(string t in _missingTexturesList)
                {
                    missingTexturesListString += t;
                    missingTexturesListString += " \n";
                }

                FlexibleMessageBox.Show(missingTexturesListString, "Missing textures");
            }
        }

        public bool IsCanceled()
        {
            // Always false, so the export runs to completion once started.
            return false;
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Proceed lets Revit walk every element of the view.
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {

        }

        /// <summary>
        /// This closes the element's open mesh and scene object, builds any decal quad, and pops
        /// the element, document and id pushed for it. The order matters: the decal and link checks
        /// read the current element before it is popped.
        /// </summary>
        public void OnElementEnd(ElementId elementId)
        {
            // These per-element flags are reset first, so they cannot leak into the next element.
            _flipVerticalSiteMesh = false;
            _createTwoSidedMesh = false;

            // A mesh is still open here only for elements whose polymeshes arrived outside an
            // instance. Instance meshes are closed in OnInstanceEnd.
            if (_isProcessingMesh)
            {
                // endSceneObject closes the element's geometry as a plain scene object, not as a
                // prototype, because no instance owns it.
                _sceneHandlerDotNET.endTriangleMesh();

                _currentFaceId = 0;

                _sceneHandlerDotNET.endSceneObject();
                _isProcessingMesh = false;
                _isProcessingElement = false;
            }
            else
            {
                _isProcessingElement = false;
            }

            if (_isProcessingDecal)
            {
                _isProcessingDecal = false;

                // popElement has not run yet, so this is still the element that is ending.
                Element currentElem = getCurrentElement();

                if (null != currentElem)
                {
                    // The quad list and normal are filled by extractLineGeometryFromDecalElement.
                    // createDecalGeometry runs only when that call found exactly four lines.
                    IList<Autodesk.Revit.DB.XYZ> decalQuadVertsList = new List<Autodesk.Revit.DB.XYZ>();
                    Autodesk.Revit.DB.XYZ normalFromDecal = new XYZ();

                    if(extractLineGeometryFromDecalElement(currentElem, ref decalQuadVertsList, ref normalFromDecal))
                    {
                        createDecalGeometry(currentElem, decalQuadVertsList, normalFromDecal);
                    }
                }
            }


            // A link instance element pushed its linked document on entry. That document is popped
            // here, before the element itself, while getCurrentElement still returns the link.
            if(getCurrentElement() is Autodesk.Revit.DB.RevitLinkInstance)
            {
                popDocument();
            }

            // The element and its id are popped last, after every step that reads them, so the
            // next callback sees the parent element or an empty stack.
            popElement();
            popElementId();

            if (_useSingleMatPerFurniture)
            {
                _isProcessingFurniture = false;
                _hasChoosenSingleMatForThisFurniture = false;
            }
        }

        /// <summary>
        /// Revit calls this for every instance. The outermost instance decides whether its symbol
        /// geometry is exported once as a prototype, or skipped because the prototype already
        /// exists. Nested instances only push their transform and symbol id.
        /// </summary>
        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            // Nested (grouped) instance. We use matrix stack to collect
            // and accumulate transformation matrices at all levels.
            if (_isProcessingInstance)
            {
                // he we only collect transformation information and we do it
                // mainly in order to keep track of when
                // the nested instances stops processing !
                // we also push node id on stack to keep track of it
                // in order to reconstruct higher level
                // scene object prototypes later
                // on correctly.
                _isInsideNestedInstance = true;
                // The transform stack accumulates nested transforms. OnInstanceEnd pops exactly
                // one transform per nested begin.
                _instanceMatrixStack.PushTransform(node.GetTransform());

                // push nodeSymbolId
                int theId = node.GetSymbolId().IntegerValue;
                // A nested symbol id is pushed so that the ids pushed and popped stay balanced,
                // and getCurrentInstanceNodeSymbolId reports the innermost instance.
                pushInstanceNodeSymbolId(theId);

                return RenderNodeAction.Proceed;
            }

            // Polymeshes the owning element emitted before this instance are in world
            // coordinates. They are closed as an ordinary scene object here, so they are not
            // registered as the symbol prototype.
            if (_isProcessingMesh)
            {
                _sceneHandlerDotNET.endTriangleMesh();

                _currentFaceId = 0;

                _sceneHandlerDotNET.endSceneObject();
                _isProcessingMesh = false;
            }

            // From here on this is the outermost instance. Any begin that arrives before its end
            // takes the nested branch above.
            _isProcessingInstance = true;
            bool isNewInstance = false;
            bool isDynGeom = false;

            Element current = getCurrentElement();

            // The element geometry is probed for a Solid at Medium detail. Any solid marks the
            // instance as geometry that cannot be shared as a prototype.
            Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            myOptions.DetailLevel = ViewDetailLevel.Medium;
            // This reads getCurrentElement, so OnElementBegin must have pushed the owning element
            // before any instance begins.
            GeometryElement geomElem = current.get_Geometry(myOptions);
            // A null geometry element leaves isDynGeom false, so the instance is treated as a
            // shareable prototype.
            if (null != geomElem)
            {
                IEnumerator<GeometryObject> giter = geomElem.GetEnumerator();
                while (giter.MoveNext())
                {
                    if (giter.Current is Autodesk.Revit.DB.Solid)
                    {
                        // Dynamic geometry!
                        isDynGeom = true;
                        break;
                    }
                }
            }

            // The symbol id together with the current document's title forms the prototype key
            // used by every later check for this instance.
            ElementId symbol_id = node.GetSymbolId();
            int symbolId = symbol_id.IntegerValue;

            // Prototypes are keyed by document title plus symbol id. This keeps equal symbol ids
            // from different linked documents apart.
            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
            {
                isNewInstance = true;
            }

            // Solid geometry is exported as a unique scene object with its own matrix instead of a
            // shared prototype. OnInstanceEnd takes the _isMakingUniqueInstance path for it.
            if (isDynGeom)
            {
                _isMakingUniqueInstance = true;
                isNewInstance = true;
            }

            // push nodeSymbolId
            pushInstanceNodeSymbolId(symbolId);

            // Proceed lets Revit send the symbol's materials and polymeshes. OnPolymesh collects
            // them into a new mesh, which OnInstanceEnd closes.
            if (isNewInstance)
            {
                return RenderNodeAction.Proceed;
            }

            // Skip avoids tessellating the symbol again. OnInstanceEnd still places an instance of
            // the existing prototype.
            return RenderNodeAction.Skip;
        }

        /// <summary>
        /// This closes whatever OnInstanceBegin opened. A nested level only pops its transform. A
        /// unique instance closes its own scene object with a matrix. Otherwise the prototype mesh
        /// is closed if one was built, and an instance referencing it is emitted.
        /// </summary>
        public void OnInstanceEnd(InstanceNode node)
        {
            // Fix up nested groups in stack
            if (_isInsideNestedInstance)
            {
                // No more nested instances on stack?
                // === 1 implies the main instance is already on stack, so 
                // nested instances has been processed
                if (_instanceMatrixStack.StackSize() == 1)
                {
                    // When the stack holds one transform, this end closes the last nested level.
                    // The transform and its symbol id are popped, and the nested flag is cleared.
                    // The outer instance's own end comes later, with the flag clear.
                    _instanceMatrixStack.PopTransform();

                    popInstanceNodeSymbolId();

                    _isInsideNestedInstance = false;
                    return;
                }
                else if (_instanceMatrixStack.StackSize() > 1)
                {
                    // more than one nested instance on stack
                    _instanceMatrixStack.PopTransform();

                    // With more than one transform, an outer nested level is still open, so the
                    // flag stays set. For two nested levels, the first end sees size 2 and the
                    // second sees size 1.
                    popInstanceNodeSymbolId();
                    return;
                }
            }

            // Unique instances are written once, with their own matrix, and never registered as
            // prototypes, so the code returns before the prototype placement below.
            if (_isMakingUniqueInstance)
            {
                // A unique instance whose element produced no polymesh has nothing to close. Only
                // the symbol stack and the flags are reset.
                if (_isProcessingMesh)
                {
                    // Instance with a transform matrix
                    Autodesk.Revit.DB.Transform trans = node.GetTransform();
                    Autodesk.Revit.DB.XYZ v0 = trans.BasisX;
                    Autodesk.Revit.DB.XYZ v1 = trans.BasisY;
                    Autodesk.Revit.DB.XYZ v2 = trans.BasisZ;
                    Autodesk.Revit.DB.XYZ t = trans.Origin;

                    _sceneHandlerDotNET.endTriangleMesh();

                    _currentFaceId = 0;

                    // The rows are the basis axes followed by the origin. Only the origin is
                    // scaled from feet to metres, because the basis vectors are unitless.
                    _sceneHandlerDotNET.setMatrix((float)v0.X, (float)v0.Y, (float)v0.Z, 0.0f,
                        (float)v1.X, (float)v1.Y, (float)v1.Z, 0.0f,
                        (float)v2.X, (float)v2.Y, (float)v2.Z, 0.0f,
                        0.3048f * (float)t.X, 0.3048f * (float)t.Y, 0.3048f * (float)t.Z, 1.0f);

                    // endSceneObject, rather than the prototype variant, means this mesh is drawn
                    // once at its matrix and never matches hasPrototypeById.
                    _sceneHandlerDotNET.endSceneObject();
                    _isProcessingMesh = false;
                }

                // The symbol id pushed by OnInstanceBegin is popped on this path too, keeping the
                // stack balanced.
                popInstanceNodeSymbolId();

                _isProcessingInstance = false;
                _isMakingUniqueInstance = false;
                return;
            }

            // On the shared path the key is rebuilt from the node, so it matches the one
            // OnInstanceBegin checked.
            ElementId symbol_id = node.GetSymbolId();
            int symbolId = symbol_id.IntegerValue;

            if (_isProcessingMesh)
            {
                _sceneHandlerDotNET.endTriangleMesh();

                _currentFaceId = 0;

                // The mesh is registered under the document title and symbol id, so the check
                // below finds it and every later occurrence of the symbol is skipped in
                // OnInstanceBegin.
                _sceneHandlerDotNET.endSceneObjectAsPrototype(getCurrentDocument().Title, symbolId);
                _isProcessingMesh = false;
            }

            // The id is popped before the placement below, which uses the local symbolId rather
            // than the stack.
            popInstanceNodeSymbolId();

            bool isRpcTree = false;
            // This is the element that owns the instance, because elements are popped only in
            // OnElementEnd.
            Element theElemFromId = getCurrentElement();
            if (null != theElemFromId)
            {
                // These are plant family instances whose family name contains "RPC". Their
                // instance matrix gets a random rotation so repeated trees do not all face the
                // same way.
                if (theElemFromId.Category.Name == "Planting")
                {
                    Autodesk.Revit.DB.FamilyInstance fi = theElemFromId as Autodesk.Revit.DB.FamilyInstance;
                    if (null != fi)
                    {
                        Autodesk.Revit.DB.FamilySymbol fs = fi.Symbol;
                        if (null != fs)
                        {
                            Autodesk.Revit.DB.Family theFamily = fs.Family;
                            if (null != theFamily)
                            {
                                // String.Contains is case-sensitive here, so only "RPC" in
                                // capitals marks a tree.
                                if (theFamily.Name.Contains("RPC"))
                                {
                                    isRpcTree = true;
                                }
                            }
                        }
                    }
                }
            }

            // This is true both for a prototype just built and for one built earlier, so every
            // occurrence gets its own placement.
            if (_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
            {
                // Instance with a transform matrix
                Autodesk.Revit.DB.Transform trans = node.GetTransform();
                Autodesk.Revit.DB.XYZ v0 = trans.BasisX;
                Autodesk.Revit.DB.XYZ v1 = trans.BasisY;
                Autodesk.Revit.DB.XYZ v2 = trans.BasisZ;
                Autodesk.Revit.DB.XYZ t = trans.Origin;

                string revitInstElemName = string.Empty;
                string revitInstElemCategory = string.Empty;

                if (null != theElemFromId)
                {
                    revitInstElemName = theElemFromId.Name;
                    // Name and category are passed to beginInstance. Both stay empty when no
                    // element is current.
                    revitInstElemCategory = theElemFromId.Category.Name;
                }
                // Begin instance. It is implemented using
                // tunnel shaped instancing in Bimxplorer.
                _sceneHandlerDotNET.beginInstance(0,
                    getCurrentDocument().Title,
                    symbolId,
                    revitInstElemName,
                    revitInstElemCategory
                );
                if(_extractPropertySets)
                {
                    extractPropertySets(theElemFromId, false);
                    
                    // theElemFromId is dereferenced here without a null check, so this path
                    // expects a current element whenever properties are extracted.
                    Element typeFromElem = getCurrentDocument().GetElement(theElemFromId.GetTypeId());
                    // The type is fetched from the current document, so for linked geometry it
                    // comes from the linked file.
                    extractPropertySets(typeFromElem, true);

                    // additional properties
                    if(revitInstElemCategory == "Ducts" || revitInstElemCategory == "Pipes")
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true); // name belongs to revit category of same type!
                    }
                    else if (revitInstElemCategory == "Duct Insulations" || revitInstElemCategory == "Pipe Insulations")
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true); // name belongs to revit category of same type!
                    }
                }


                if (isRpcTree)
                {
                    _sceneHandlerDotNET.setInstanceMatrixRandomRot((float)v0.X, (float)v0.Y, (float)v0.Z, 0.0f,
                        (float)v1.X, (float)v1.Y, (float)v1.Z, 0.0f,
                        (float)v2.X, (float)v2.Y, (float)v2.Z, 0.0f,
                        0.3048f * (float)t.X, 0.3048f * (float)t.Y, 0.3048f * (float)t.Z, 1.0f);
                }
                else
                {
                    // Other instances use their transform unchanged, with only the origin
                    // converted to metres.
                    _sceneHandlerDotNET.setInstanceMatrix((float)v0.X, (float)v0.Y, (float)v0.Z, 0.0f,
                        (float)v1.X, (float)v1.Y, (float)v1.Z, 0.0f,
                        (float)v2.X, (float)v2.Y, (float)v2.Z, 0.0f,
                        0.3048f * (float)t.X, 0.3048f * (float)t.Y, 0.3048f * (float)t.Z, 1.0f);
                }

                // End current instance.
                _sceneHandlerDotNET.endInstance();
            }

            // Clearing this closes the outermost instance, so the next OnInstanceBegin starts a
            // new one.
            _isProcessingInstance = false;
        }


        /// <summary>
        /// A link's geometry is exported once per document title and symbol id. Later placements of
        /// the same link are skipped and only get an instance in OnLinkEnd.
        /// </summary>
        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            bool isNewInstance = false;

            // The prototype key is the current document's title plus the link's symbol id, the
            // same scheme used for family instances.
            int symId = node.GetSymbolId().IntegerValue;

            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symId))
            {
                isNewInstance = true;

                Autodesk.Revit.DB.Transform trans = node.GetTransform();
                if (null != trans)
                {
                    // The reflection flag stays set while the link's polymeshes are processed, and
                    // OnLinkEnd clears it. It is set only for the first (new) placement, because
                    // the others are skipped.
                    if (trans.HasReflection)
                    {
                        _linkTransformationHasReflection = true;
                    }
                }
            }

            if (isNewInstance)
            {
                // This is paired with endLinkObjectAsPrototype in OnLinkEnd. The same prototype
                // test runs there and is still false, because the prototype is registered only at
                // that end.
                _sceneHandlerDotNET.beginLinkObject(0);
                return RenderNodeAction.Proceed;
            }

            // Skip stops Revit from sending this link's contents again. OnLinkEnd still places an
            // instance of the stored prototype.
            return RenderNodeAction.Skip;
        }

        public void OnLinkEnd(LinkNode node)
        {
            // The flag is cleared for every link end, including skipped placements, so the next
            // link starts without it.
            _linkTransformationHasReflection = false;

            int symId = node.GetSymbolId().IntegerValue;

            // The link prototype is closed only when OnLinkBegin opened it. A link seen before
            // falls straight through to placing an instance.
            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symId))
            {
                string linkFileName = string.Empty;
                // The link type is looked up in the host document m_doc, not the current document.
                Autodesk.Revit.DB.RevitLinkType rlt = m_doc.GetElement(node.GetSymbolId()) as Autodesk.Revit.DB.RevitLinkType;
                if (null != rlt)
                {
                    // The link type's name is passed along as the link's file name. It stays empty
                    // when the symbol is not a RevitLinkType.
                    linkFileName = rlt.Name;
                }

                _sceneHandlerDotNET.endLinkObjectAsPrototype(getCurrentDocument().Title, symId, linkFileName);
            }

            // Every link occurrence, new or not, gets an instance placed with its own transform.
            // The origin is converted from feet to metres.
            Autodesk.Revit.DB.Transform trans = node.GetTransform();
            Autodesk.Revit.DB.XYZ v0 = trans.BasisX;
            Autodesk.Revit.DB.XYZ v1 = trans.BasisY;
            Autodesk.Revit.DB.XYZ v2 = trans.BasisZ;
            Autodesk.Revit.DB.XYZ t = trans.Origin;

            string revitInstElemNameX = string.Empty;
            string revitInstElemCategoryX = string.Empty;
            // Name and category stay empty when no element is current.
            Element currentElemX = getCurrentElement();
            if (null != currentElemX)
            {
                revitInstElemNameX = currentElemX.Name;
                revitInstElemCategoryX = currentElemX.Category.Name;
            }

            // beginLinkInstance takes the same title and symbol id as endLinkObjectAsPrototype,
            // which ties this placement to the stored link geometry.
            _sceneHandlerDotNET.beginLinkInstance(0,
                    getCurrentDocument().Title,
                    symId,
                    revitInstElemNameX,
                    revitInstElemCategoryX
            );
            // X-AXIS
            // Y-AXIS
            // Z-AXIS
            // ORIGIN
            _sceneHandlerDotNET.setLinkInstanceMatrix((float)v0.X, (float)v0.Y, (float)v0.Z, 0.0f,
                                                           (float)v1.X, (float)v1.Y, (float)v1.Z, 0.0f,
                                                           (float)v2.X, (float)v2.Y, (float)v2.Z, 0.0f,
                                                           0.3048f * (float)t.X, 0.3048f * (float)t.Y, 0.3048f * (float)t.Z, 1.0f);
            _sceneHandlerDotNET.endLinkInstance();
            
        }

        /// <summary>
        /// A face is skipped when the material just before it produced a decal texture. The flag is
        /// consumed here, so only one face is skipped per decal material.
        /// </summary>
        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            // Skip any faces for decals - they will be coded in OnMaterials later
            if (_skipFaceDueToDecal && _supportDecals)
            {
                _skipFaceDueToDecal = false;
                return RenderNodeAction.Skip;
            }

            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {

        }

        public void OnLight(LightNode node)
        {

        }
        
        /// <summary>
        /// Only planting and generic model RPC content becomes a tree billboard prototype.
        /// Entourage, people and vehicles are dropped.
        /// </summary>
        public void OnRPC(RPCNode node)
        {
            // The RPC content belongs to the current element. Without one there is no category to
            // test, so nothing is created.
            Element theCurrentElement = getCurrentElement();
            if (null == theCurrentElement)
                return;

            // Categories are compared by their name strings. Entourage, People and Vehicles return
            // early, before the allow-list below is checked.
            if (theCurrentElement.Category.Name == "Entourage")
                return;
            if (theCurrentElement.Category.Name == "People")
                return;

            if (theCurrentElement.Category.Name == "Vehicles")
                return;

            if (theCurrentElement.Category.Name == "Planting" || theCurrentElement.Category.Name == "Generic Models")
            {
                // ok, allowed category
            }
            else
            {
                return; // only these categories are created as rpc instances
            }

            // A negative value means no instance symbol is on the stack. The billboard is tied to
            // the enclosing instance symbol, so without one there is nothing to attach it to.
            int symbolId = getCurrentInstanceNodeSymbolId();
            if (symbolId < 0)
                return;

            SimpleBoundingBox bBox = new SimpleBoundingBox();

            // The billboard size comes from the element's mesh bounds, in metres. Elements whose
            // geometry is not a single top-level instance are rejected.
            if (!computeBBForRPCFamilyInstance(theCurrentElement, bBox))
            {
                return;  // no geometry --> no instance
            }
            string showStuff = "OnRPC \n";
            showStuff += "bBox: \n";
            showStuff = showStuff + "min=" + bBox._minX.ToString() + ", " + bBox._minY.ToString() + ", " + bBox._minZ.ToString() + " \n";
            showStuff = showStuff + "max=" + bBox._maxX.ToString() + ", " + bBox._maxY.ToString() + ", " + bBox._maxZ.ToString() + " \n";

            // node.GetAsset gives the local RPC asset. Its Name is the key into the preloaded map.
            Autodesk.Revit.DB.Visual.Asset theAsset_Local = node.GetAsset();
            
            Autodesk.Revit.DB.Visual.Asset theAsset_Global = null;

            // The local asset is matched by name against the preloaded RPC asset map. The keyword
            // used for the texture name comes only from the matched global asset.
            string rpcAssetName = theAsset_Local.Name;

            if (_RPC_assetByNameMap.ContainsKey(rpcAssetName))
            {
                Asset assetBorrowed = null;
                if (_RPC_assetByNameMap.TryGetValue(rpcAssetName, out assetBorrowed))
                {
                    theAsset_Global = assetBorrowed;
                }
            }

            // Handle Texture
            string rpcTreeTextureFilename = getRPCTreeTextureFilename(theAsset_Local, theAsset_Global);

            int rpcTextureId = 0;
            // Each texture file name gets a single material, reused by all trees that share it.
            if (_RPC_Texture_ID_Map.ContainsKey(rpcTreeTextureFilename))
            {
                int existTextureMaterialId;
                if (_RPC_Texture_ID_Map.TryGetValue(rpcTreeTextureFilename, out existTextureMaterialId))
                {
                    rpcTextureId = existTextureMaterialId;
                }                
            }
            else
            {
                // createRPCTreeMaterial returns the id of the new material. It is stored so that
                // later trees with the same texture reuse it.
                rpcTextureId = _sceneHandlerDotNET.createRPCTreeMaterial(rpcTreeTextureFilename);
                _RPC_Texture_ID_Map.Add(rpcTreeTextureFilename, rpcTextureId);
            }

            // Handle Width and Height
            float xw = bBox._maxX - bBox._minX;
            float yw = bBox._maxY - bBox._minY;
            float rpcWidth = xw;
            if (yw > xw)
            {
                rpcWidth = yw;
            }

            float zw = bBox._maxZ - bBox._minZ;

            // height is also available from "RPCPlantHeight" assetproperty, double, to be multiplied by 0.3048f
            string looksLike =
            "rpcWidth=" + rpcWidth.ToString() + " \n" +
            "rpcHeight=" + zw.ToString();

            // The billboard is stored as a prototype keyed by the current document's title and the
            // innermost instance symbol id, the same kind of key OnInstanceEnd uses to place
            // instances.
            _sceneHandlerDotNET.createRPCTreePrototype(getCurrentDocument().Title, symbolId, rpcWidth, zw, rpcTextureId);
        }

        /// <summary>
        /// The scene holds one material per id, while each linked document numbers its own. A
        /// material keeps its Revit id unless a material of another document holds it already;
        /// then it gets a negative id of its own.
        /// </summary>
        int getSceneMaterialId(Autodesk.Revit.DB.Material theMaterial)
        {
            // Worked example: material 500 of the host document first gets 500. Material 500 of a
            // linked document has a different key and finds 500 already taken. With one entry
            // stored, it gets -(1 + 1) = -2.
            string key = theMaterial.Document.Title + "/" + theMaterial.Id.IntegerValue.ToString();
            int sceneMatId;
            if (!_sceneMaterialIdMap.TryGetValue(key, out sceneMatId))
            {
                sceneMatId = theMaterial.Id.IntegerValue;
                if (_sceneMaterialIdMap.ContainsValue(sceneMatId))
                {
                    sceneMatId = -(_sceneMaterialIdMap.Count + 1);
                }
                // The chosen id is stored at once, so later calls for the same document and
                // material return it unchanged.
                _sceneMaterialIdMap[key] = sceneMatId;
            }
            return sceneMatId;
        }

        /// <summary>
        /// Revit reports the material before the faces or polymeshes that use it. The selected id
        /// stays in _currentMaterialId for every following polymesh until the next material.
        /// </summary>
        public void OnMaterial(MaterialNode node)
        {
            if (_useSingleMatPerFurniture)
            {
                if (_isProcessingFurniture)
                {
                    if (_hasChoosenSingleMatForThisFurniture)
                    {
                        return;
                    }
                }
            }

            // check for transparent decal material
            // only works for Material Node material overrides and no one else
            if (_supportDecals)
            {
                // An appearance override that yields a decal texture marks the next face to be
                // skipped. Its geometry is drawn separately as a quad in OnElementEnd.
                if (node.HasOverriddenAppearance)
                {
                    // The skip flag is replaced on every overridden material. It is true only when
                    // a decal texture was just written.
                    bool didWrite = extractDecalMaterial(node.GetAppearanceOverride());
                    _skipFaceDueToDecal = didWrite;
                }
            }


            // An invalid id maps to material 0. Geometry after this is then collected under the
            // default material.
            if (node.MaterialId == ElementId.InvalidElementId)
            {
                _currentMaterialId = 0;
                return;
            }
            string testShowDocTitle = "node.MaterialId = " + node.MaterialId.IntegerValue.ToString() + " \n";

            // The document of the current link is tried first. Only when that fails is the host
            // document used.
            Autodesk.Revit.DB.Material theMaterial = getCurrentDocument().GetElement(node.MaterialId) as Autodesk.Revit.DB.Material;
            if (null == theMaterial)
            {
                theMaterial = m_doc.GetElement(node.MaterialId) as Autodesk.Revit.DB.Material;
            }

            if (null != theMaterial)
            {
                int theMatId = getSceneMaterialId(theMaterial);

                string str2 = "matIdFromMat = " + theMatId.ToString();
                // When the material is the same as the previous one, the import is not repeated.
                // The furniture flag below is also left unset in that case.
                if (theMatId == _currentMaterialId)
                {
                    return;
                }

                _currentMaterialId = theMatId;

                // A material is imported only once per id. The scene handler cache is the record
                // of what has been written.
                if (!_sceneHandlerDotNET.hasMaterialById(_currentMaterialId))
                {
                    // importMaterial_2014 writes under _currentMaterialId, which is why that field
                    // is assigned before this call.
                    importMaterial_2014(theMaterial, node);
                }
            }
            else 
            {
                // A material that cannot be found in either document also maps to the default id
                // 0.
                _currentMaterialId = 0; // maybe not so good, intends to have default index here only
            }

            if (_useSingleMatPerFurniture)
            {
                if (_isProcessingFurniture)
                {                    
                    _hasChoosenSingleMatForThisFurniture = true;
                }
            }
        }


        public void OnPolymesh(PolymeshTopology node)
        {
            // The face counter is incremented here and reset to 0 when a new mesh begins. The
            // first polymesh of a scene object therefore tags its vertices with face id 0, and
            // each later one with 1, 2 and so on.
            _currentFaceId++;

            // The first polymesh of an element opens a scene object and a triangle mesh. Later
            // polymeshes of the same element append to it until OnElementEnd or OnInstanceEnd
            // closes it.
            if (!_isProcessingMesh)
            {            
                string elemName = string.Empty;
                string elemCategory = string.Empty;
                Element currentElem = getCurrentElement();
                if (null != currentElem)
                {
                    elemName = currentElem.Name;
                    elemCategory = currentElem.Category.Name;
                }
                // The first argument is 0 in every beginSceneObject call here. Name and category
                // stay empty when no element is current.
                _sceneHandlerDotNET.beginSceneObject(0, elemName, elemCategory);

                // Properties are attached here for elements outside an instance and for unique
                // instances. Shared instances get their properties in OnInstanceEnd, on the
                // instance object instead of the shared prototype mesh.
                if (!_isProcessingInstance || _isMakingUniqueInstance)
                {
                    if(_extractPropertySets)
                    {
                        // Properties are written right after beginSceneObject, so they attach to
                        // the object just opened.
                        extractPropertySets(currentElem, false);

                        // The type's parameters are added after the instance's own, with
                        // isElementType true, so no second UniqueId is written.
                        Element typeFromElem = getCurrentDocument().GetElement(currentElem.GetTypeId());
                        extractPropertySets(typeFromElem, true);

                        // additional properties
                        if (elemCategory == "Ducts" || elemCategory == "Pipes")
                        {
                            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true); // name belongs to revit category of same type!
                        }
                        else if (elemCategory == "Duct Insulations" || elemCategory == "Pipe Insulations")
                        {
                            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true); // name belongs to revit category of same type!
                        }
                    }
                }

                _sceneHandlerDotNET.beginTriangleMesh();

                // This reset happens after the increment above, so a fresh mesh starts numbering
                // its faces at 0.
                _currentFaceId = 0;

                _isProcessingMesh = true;
            }


            int numFacets = node.NumberOfFacets; // number of triangles
            int numPoints = node.NumberOfPoints; // number of points known to the topology (less than 3 x Num triangles!)
            int numNormals = node.NumberOfNormals; // 0, 1, or _Num_Triangles_ (3 per triangle duplicated, so actually also num points)
            int numUVs = node.NumberOfUVs; // 0, or _Num_Triangles_

            // This must be read before this polymesh adds any points, because the points below are
            // appended to the same material's vertex array and the facet indices are offset by
            // this earlier count.
            int vertexArraySize = _sceneHandlerDotNET.getVertexArraySizeForMaterialId(_currentMaterialId);
            // may be >= 0!!!

            bool inverveTriangleOrderDueToTwoSidedSiteMesh = false;
            // A reflecting link transform turns triangle winding inside out. The flag set in
            // OnLinkBegin drives both the negated normals and the swapped indices below.
            if (_linkTransformationHasReflection)
            {
                inverveTriangleOrderDueToTwoSidedSiteMesh = true;
            }
            // 1. Points
            IList<Autodesk.Revit.DB.XYZ> points = node.GetPoints();
            // Points are added in order, so each keeps the position that the facet indices refer
            // to once vertexArraySize is added.
            foreach (Autodesk.Revit.DB.XYZ vertex in points)
            {
                // Inside a nested instance, points are given in the nested symbol's own space. The
                // accumulated stack transform is applied before the feet-to-metres scale (0.3048).
                if (_isInsideNestedInstance)
                {
                    Autodesk.Revit.DB.XYZ pt = _instanceMatrixStack.GetCurrentTransform().OfPoint(vertex);
                    // Revit coordinates are in feet and the scene is in metres: 10 ft becomes
                    // 3.048 m.
                    _sceneHandlerDotNET.addVertex(_currentMaterialId, (float)(0.3048 * pt.X), (float)(0.3048 * pt.Y), (float)(0.3048 * pt.Z), _currentFaceId);
                }
                else
                {
                    _sceneHandlerDotNET.addVertex(_currentMaterialId, (float)(0.3048 * vertex.X), (float)(0.3048 * vertex.Y), (float)(0.3048 * vertex.Z), _currentFaceId);
                }
            }

            // 2. Textures
            if (numUVs > 0)
            {
                // Texture coordinates are appended in the same order as the points. When there are
                // none, this polymesh adds nothing to that array.
                IList<Autodesk.Revit.DB.UV> allUVLocal = node.GetUVs();

                foreach (Autodesk.Revit.DB.UV uv in allUVLocal)
                {
                    _sceneHandlerDotNET.addTexCoord(_currentMaterialId, (float)uv.U, (float)uv.V);
                }
            }

            // 3. Normals
            DistributionOfNormals howNormals = node.DistributionOfNormals;
            // AtEachPoint adds the topology's own normals. The two other handled cases add
            // NumberOfPoints copies. Any other distribution adds none.
            switch(howNormals)
            {
                case DistributionOfNormals.AtEachPoint:
                    {
                        // each point has own normal (included in topology)
                        IList<Autodesk.Revit.DB.XYZ> allNormals = node.GetNormals();
                        foreach (Autodesk.Revit.DB.XYZ no in allNormals)
                        {
                            Autodesk.Revit.DB.XYZ normalToAdd = no;
                            if (inverveTriangleOrderDueToTwoSidedSiteMesh)
                            {
                                // For a reflected link, the normal is flipped before the nested
                                // transform is applied, matching the swapped winding below.
                                normalToAdd = normalToAdd.Multiply(-1.0);
                            }
                            if (_isInsideNestedInstance)
                            {
                                normalToAdd = _instanceMatrixStack.GetCurrentTransform().OfVector(normalToAdd);
                            }
                            _sceneHandlerDotNET.addNormal(_currentMaterialId, (float)normalToAdd.X, (float)normalToAdd.Y, (float)normalToAdd.Z);
                        }
                        break;
                    }
                // A single normal is read and copied to every point, so the normal array stays the
                // same length as the vertex array.
                case DistributionOfNormals.OnePerFace:
                    {
                        // each face has one normal - same normal for all 3 points.  Strange.
                        Autodesk.Revit.DB.XYZ theCommonNormalForAllPoints = node.GetNormal(0).Normalize();  // need only one normal, take first
                        if (inverveTriangleOrderDueToTwoSidedSiteMesh)
                        {
                            theCommonNormalForAllPoints = theCommonNormalForAllPoints.Multiply(-1.0);
                        }
                        if (_isInsideNestedInstance)
                        {
                            theCommonNormalForAllPoints = _instanceMatrixStack.GetCurrentTransform().OfVector(theCommonNormalForAllPoints);
                        }
                        
                        // common normal needs to be replicated for all points
                        for (int t = 0; t < node.NumberOfPoints; ++t)
                        {
                            _sceneHandlerDotNET.addNormal(_currentMaterialId, (float)theCommonNormalForAllPoints.X, (float)theCommonNormalForAllPoints.Y, (float)theCommonNormalForAllPoints.Z);
                        }
                        break;
                    }
                // Placeholder normals keep the normal array aligned with the vertex array. The
                // facet loop below overwrites them with each facet's normal through
                // updateNormalAtPos.
                case DistributionOfNormals.OnEachFacet:
                    {
                        // one normal per facet; placeholder normals here, replaced per facet below
                        Autodesk.Revit.DB.XYZ theCommonNormalForAllPoints = new XYZ(0.0, 0.0, 1.0);  // use Z axis.  I don't know whether this is correct.  Not used for opaque meshes anyway.

                        for (int t = 0; t < node.NumberOfPoints; ++t)
                        {
                            _sceneHandlerDotNET.addNormal(_currentMaterialId, (float)theCommonNormalForAllPoints.X, (float)theCommonNormalForAllPoints.Y, (float)theCommonNormalForAllPoints.Z);
                        }
                        break;
                    }
                default:
                    break;
            }

            // This holds only for OnEachFacet. With that distribution, each facet's own normal is
            // written onto its three vertices in the facet loop.
            bool needsShaderSmoothing = false;
            if (node.DistributionOfNormals == DistributionOfNormals.OnEachFacet)
            {
                needsShaderSmoothing = true; // the trick from sketchup
            }

            // 4. Facets
            int normalCounter = 0; // this one goes in step with triangles, triangles ARE faces!
            IList<PolymeshFacet> allFacets = node.GetFacets();
            // Facet indices are local to this polymesh. Adding vertexArraySize offsets them past
            // the vertices already stored for this material id. For example, with 120 stored
            // vertices, a facet (0,1,2) becomes indices (120,121,122).
            foreach (PolymeshFacet theFacet in allFacets)
            {
                /*
                 * Amazing! pV1 etc is index into pointsArray, but additive to 0 for the first triangle - it includes all points in the previous triangles!
                 */
                int indexV1 = theFacet.V1 + vertexArraySize;
                int indexV2 = theFacet.V2 + vertexArraySize;
                int indexV3 = theFacet.V3 + vertexArraySize;

                // Swapping the second and third index reverses the winding. This keeps front faces
                // facing outward after a mirroring link transform, and it matches the normals,
                // which are negated above.
                if (inverveTriangleOrderDueToTwoSidedSiteMesh)
                {
                    indexV2 = theFacet.V3 + vertexArraySize;
                    indexV3 = theFacet.V2 + vertexArraySize;
                }

                // 5. Indices
                _sceneHandlerDotNET.addIndex(_currentMaterialId, indexV1);
                _sceneHandlerDotNET.addIndex(_currentMaterialId, indexV2);
                _sceneHandlerDotNET.addIndex(_currentMaterialId, indexV3);

                if (needsShaderSmoothing) // by example, land has one normal per face but we need it smoothed.
                {
                    // The normal index advances once per facet, which matches OnEachFacet giving
                    // exactly one normal per facet.
                    Autodesk.Revit.DB.XYZ offTheNormalsArrayTheNormalForThisFacet = node.GetNormal(normalCounter);
                    if (inverveTriangleOrderDueToTwoSidedSiteMesh)
                    {
                        offTheNormalsArrayTheNormalForThisFacet = offTheNormalsArrayTheNormalForThisFacet.Multiply(-1.0);
                    }
                    if (_isInsideNestedInstance)
                    {
                        offTheNormalsArrayTheNormalForThisFacet = _instanceMatrixStack.GetCurrentTransform().OfVector(offTheNormalsArrayTheNormalForThisFacet);
                    }

                    // These writes use the offset indices, so they target the vertices of this
                    // polymesh in the shared array. When several facets share a vertex, the last
                    // facet processed wins.
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, indexV1, (float)offTheNormalsArrayTheNormalForThisFacet.X, (float)offTheNormalsArrayTheNormalForThisFacet.Y, (float)offTheNormalsArrayTheNormalForThisFacet.Z);
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, indexV2, (float)offTheNormalsArrayTheNormalForThisFacet.X, (float)offTheNormalsArrayTheNormalForThisFacet.Y, (float)offTheNormalsArrayTheNormalForThisFacet.Z);
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, indexV3, (float)offTheNormalsArrayTheNormalForThisFacet.X, (float)offTheNormalsArrayTheNormalForThisFacet.Y, (float)offTheNormalsArrayTheNormalForThisFacet.Z);
                }

                // normalCounter counts facets, so on the i-th pass GetNormal(normalCounter) reads
                // facet i's normal.
                ++normalCounter;
            }
        }

        /// <summary>
        /// This draws the decal as two triangles (p0,p1,p2) and (p0,p2,p3) with UV corners (0,0) to
        /// (1,1). It uses the element id as the material id and needs the decal material to exist
        /// already.
        /// </summary>
        private bool createDecalGeometry(Element elem, IList<Autodesk.Revit.DB.XYZ> quadVertices, XYZ normal)
        {
            // The element id alone names the material. extractDecalMaterial creates it under the
            // id read from "decalelementId", so the two must agree for the quad to be drawn.
            int matId = elem.Id.IntegerValue;
            if (!_sceneHandlerDotNET.hasMaterialById(matId))
            {
                return false;
            }

            string theElemName = string.Empty;
            string theElemCategory = "Decal";
            if (null != elem)
            {
                theElemName = elem.Name;                
            }

            // The list is expected to hold at least four points, as produced by the line
            // extraction.
            Autodesk.Revit.DB.XYZ p0 = quadVertices[0];
            Autodesk.Revit.DB.XYZ p1 = quadVertices[1];
            Autodesk.Revit.DB.XYZ p2 = quadVertices[2];
            Autodesk.Revit.DB.XYZ p3 = quadVertices[3];

            // The decal becomes a scene object of its own, with category "Decal", separate from
            // any mesh the element had open.
            _sceneHandlerDotNET.beginSceneObject(0, theElemName, theElemCategory);
            _sceneHandlerDotNET.beginTriangleMesh();

            _currentFaceId = 0;

            // Six unindexed vertices form the two triangles, each with the shared normal and its
            // corner texture coordinate. No addIndex calls are made for them.
            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p0.X), (float)(0.3048 * p0.Y), (float)(0.3048 * p0.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 0.0f, 0.0f);

            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p1.X), (float)(0.3048 * p1.Y), (float)(0.3048 * p1.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 1.0f, 0.0f);

            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p2.X), (float)(0.3048 * p2.Y), (float)(0.3048 * p2.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 1.0f, 1.0f);

            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p0.X), (float)(0.3048 * p0.Y), (float)(0.3048 * p0.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 0.0f, 0.0f);

            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p2.X), (float)(0.3048 * p2.Y), (float)(0.3048 * p2.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 1.0f, 1.0f);

            _sceneHandlerDotNET.addVertex(matId, (float)(0.3048 * p3.X), (float)(0.3048 * p3.Y), (float)(0.3048 * p3.Z));
            _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(matId, 0.0f, 1.0f);

            _sceneHandlerDotNET.endTriangleMesh();

            _currentFaceId = 0;

            _sceneHandlerDotNET.endSceneObject();

            return true;
        }

        /// <summary>
        /// A decal is accepted only when its geometry is exactly four lines. The start points,
        /// taken in reverse order, give the quad corners, and the normal comes from the first two
        /// edges.
        /// </summary>
        private bool extractLineGeometryFromDecalElement(Element elem, ref IList<Autodesk.Revit.DB.XYZ> quadVertices, ref XYZ normal)
        {
            // The geometry is read at Medium detail, as in the other geometry probes in this
            // class.
            Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            myOptions.DetailLevel = ViewDetailLevel.Medium;
            GeometryElement geomElem = elem.get_Geometry(myOptions);
            if (null == geomElem)
            {
                return false;
            }

            // Do not extract, if something else than a rectangle
            IEnumerator<GeometryObject> giter = geomElem.GetEnumerator();
            int numberLines = 0;
            bool onlyLines = true;

            // A first pass only counts. Any object that is not a line, or a count other than four,
            // rejects the element before the output list is touched.
            while (giter.MoveNext())
            {
                if (giter.Current is Line)
                {
                    numberLines += 1;
                }
                else
                {
                    onlyLines = false;
                }
            }

            if (!onlyLines)
                return false;

            if (numberLines != 4)
                return false;

            IList<Autodesk.Revit.DB.XYZ> outList = new List<Autodesk.Revit.DB.XYZ>();

            // A second enumeration collects the start point of each line, in the order the
            // geometry lists them.
            IEnumerator<GeometryObject> geomObjIter = geomElem.GetEnumerator();

            while (geomObjIter.MoveNext())
            {
                GeometryObject geomObj = geomObjIter.Current as GeometryObject;
                if (geomObj is Line)
                {
                    Line theLine = geomObj as Line;
                    outList.Add(theLine.GetEndPoint(0));

                }
            }

            // apply different order of points
            for (int j = 3; j > -1; j--)
            {
                // The loop reverses the start points, appending to the caller's list. Lines
                // starting at s0, s1, s2 and s3 give the quad s3, s2, s1, s0, which reverses its
                // winding.
                Autodesk.Revit.DB.XYZ dp = outList[j];
                quadVertices.Add(dp);
            }

            // The normal is the cross product of the first two edges of the reversed quad, so its
            // direction follows that reversed order.
            Autodesk.Revit.DB.XYZ edge_1 = quadVertices[1] - quadVertices[0];
            Autodesk.Revit.DB.XYZ edge_2 = quadVertices[2] - quadVertices[1];
            Autodesk.Revit.DB.XYZ edge_1_normed = edge_1.Normalize();
            Autodesk.Revit.DB.XYZ edge_2_normed = edge_2.Normalize();
            Autodesk.Revit.DB.XYZ crossP = edge_1_normed.CrossProduct(edge_2_normed);
            normal = crossP.Normalize();

            return true;
        }

        /// <summary>
        /// This works only for a family instance whose geometry is one top-level GeometryInstance.
        /// The bounds are taken from the meshes below it, in metres.
        /// </summary>
        private bool computeBBForRPCFamilyInstance(Element elem, SimpleBoundingBox bBox)
        {
            // Only a FamilyInstance with a symbol is measured. Anything else returns false, and
            // OnRPC creates no billboard.
            Autodesk.Revit.DB.FamilyInstance fi = elem as Autodesk.Revit.DB.FamilyInstance;
            if (null == fi)
                return false;

            Autodesk.Revit.DB.FamilySymbol fs = fi.Symbol;
            if (null == fs)
                return false;

            int symbolId = fs.Id.IntegerValue;
                
            Autodesk.Revit.DB.Options myOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            myOptions.DetailLevel = ViewDetailLevel.Medium;
            GeometryElement geomElem = elem.get_Geometry(myOptions);
            if (null == geomElem)
            {
                return false;
            }

            bool isFirstLevelInstances = false;
            IEnumerator<GeometryObject> giter = geomElem.GetEnumerator();
            // A first pass counts the top-level objects. The element qualifies only when there is
            // exactly one object and it is a GeometryInstance.
            int giterCnter = 0;
            while (giter.MoveNext())
            {
                giterCnter += 1;
            }
            if (giterCnter == 1)
            {
                IEnumerator<GeometryObject> giter2 = geomElem.GetEnumerator();
                giter2.MoveNext();
                GeometryObject geom = giter2.Current;
                if (geom is Autodesk.Revit.DB.GeometryInstance)
                {
                    Autodesk.Revit.DB.FamilySymbol theFirstLevelInstSymbol = (geom as Autodesk.Revit.DB.GeometryInstance).Symbol;
                    int symbolInstId = theFirstLevelInstSymbol.Id.IntegerValue;
                    isFirstLevelInstances = true;
                }
            }

            if (isFirstLevelInstances)
            {
                // The walk starts with no transform and marks the first level, so the bounds come
                // out in the symbol's own space.
                extractInstanceGeometry_RPC(geomElem, false, null, true, bBox);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This walks the instance tree and expands bBox with every mesh vertex, in metres. Solids
        /// are ignored. Transforms are combined as parent × local while descending.
        /// </summary>
        private void extractInstanceGeometry_RPC(Autodesk.Revit.DB.GeometryElement geomElem, bool isTransformed, Autodesk.Revit.DB.Transform trans, bool isFirstInstance, SimpleBoundingBox bBox)
        {
            if (null == geomElem)
                return; 

            // A null transform with isTransformed set is treated as untransformed.
            if (isTransformed)
            {
                if (null == trans)
                {
                    isTransformed = false;
                }
            }

            IEnumerator<GeometryObject> giter = geomElem.GetEnumerator();
            while (giter.MoveNext())
            {
                GeometryObject geom = giter.Current;
                if (geom is Autodesk.Revit.DB.Solid)
                {
                    // solids do not contribute to the bounding box
                }
                else if (geom is Autodesk.Revit.DB.GeometryInstance)
                {
                    Autodesk.Revit.DB.GeometryInstance geomInst = geom as Autodesk.Revit.DB.GeometryInstance;
                    Autodesk.Revit.DB.FamilySymbol instSymbol = geomInst.Symbol;

                    // At the first level the instance transform is not applied, so the bounds are
                    // in the symbol's own space.
                    if (isFirstInstance)
                    {
                        extractInstanceGeometry_RPC(geomInst.SymbolGeometry, false, null, false, bBox);
                    }
                    else
                    {
                        if (isTransformed)
                        {
                            Autodesk.Revit.DB.Transform theLocalTransform = geomInst.Transform;
                            if (null == theLocalTransform)
                            {
                                extractInstanceGeometry_RPC(geomInst.SymbolGeometry, true, trans, false, bBox);
                            }
                            else
                            {
                                // combine transforms
                                Autodesk.Revit.DB.Transform newCombinedTransform = trans.Multiply(theLocalTransform);
                                extractInstanceGeometry_RPC(geomInst.SymbolGeometry, true, newCombinedTransform, false, bBox);
                            }                            
                        }
                        else
                        {
                            Autodesk.Revit.DB.Transform theLocalTransform = geomInst.Transform;
                            if (null == theLocalTransform)
                            {
                                // No transforms
                                extractInstanceGeometry_RPC(geomInst.SymbolGeometry, false, null, false, bBox);
                            }
                            else
                            {
                                // Below the first level, a child's own transform starts the chain
                                // when no transform came from above.
                                extractInstanceGeometry_RPC(geomInst.SymbolGeometry, true, theLocalTransform, false, bBox);
                            }
                        }
                    }
                }
                else if (geom is Autodesk.Revit.DB.Mesh)
                {
                    Autodesk.Revit.DB.Mesh mesh = geom as Autodesk.Revit.DB.Mesh;
                    bool inverveTriangleOrderDueToReflectionInTransform = false;
                    if (isTransformed)
                    {
                        inverveTriangleOrderDueToReflectionInTransform = trans.HasReflection;
                    }

                    // Every vertex of every triangle expands the box. Scaling by 0.3048 to metres
                    // keeps the bounds in the same units as the exported meshes.
                    int thisMeshTriangleCount = mesh.NumTriangles;
                    for (int thisMeshTriangleCounter = 0; thisMeshTriangleCounter < thisMeshTriangleCount; thisMeshTriangleCounter++)
                    {
                        Autodesk.Revit.DB.MeshTriangle meshTri = mesh.get_Triangle(thisMeshTriangleCounter);

                        for (int triangleCounter = 0; triangleCounter < 3; triangleCounter++)
                        {
                            Autodesk.Revit.DB.XYZ p = null;
                            // Reversing the vertex order under reflection leaves the bounds
                            // unchanged. It only keeps the traversal in step with the mesh
                            // winding.
                            if (inverveTriangleOrderDueToReflectionInTransform)
                            {
                                p = meshTri.get_Vertex(2 - triangleCounter);
                            }
                            else
                            {
                                p = meshTri.get_Vertex(triangleCounter);
                            }

                            if (isTransformed)
                            {
                                Autodesk.Revit.DB.XYZ thePoint = p;
                                Autodesk.Revit.DB.XYZ transformedPoint = trans.OfPoint(thePoint);
                                bBox.expand((float)(0.3048 * transformedPoint.X), (float)(0.3048 * transformedPoint.Y), (float)(0.3048 * transformedPoint.Z));
                            }
                            else
                            {
                                bBox.expand((float)(0.3048 * p.X), (float)(0.3048 * p.Y), (float)(0.3048 * p.Z));
                            }
                        }
                    }
                }
            }
        }
    }
}
