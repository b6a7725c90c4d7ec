/*
 * Walks a Revit 3D view through the IExportContext callbacks and streams geometry, materials,
 * property sets, links, decals and plant billboards into a scene handler, converting lengths from
 * feet to meters on the way. Stacks of elements, element ids, documents and instance symbol ids
 * track where the walk stands, and the end callbacks pop what was pushed. OnMaterial picks the
 * current scene material id, importing each material once through a schema handler or a plain
 * color. OnPolymesh then appends vertices, normals, texture coordinates and offset indices under
 * that id into one open triangle mesh per element or instance. The first instance or link of each
 * symbol is walked and stored as a prototype keyed by document title and symbol id, and later ones
 * are skipped and only placed by matrix. Decal faces are dropped and redrawn as textured quads at
 * element end, and textures that could not be found are listed once in Finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Utility;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace RevitGL
{
    partial class ExportContext : IExportContext
    {
        /// <summary>
        /// Gates two steps that must agree: decal material extraction in OnMaterial and the
        /// one-face skip in OnFaceBegin. While both run, the face carrying a decal is dropped and
        /// the decal is drawn later as a separate quad at element end.
        /// </summary>
        private bool _supportDecals = true;
        /// <summary>
        /// Read only in the constructor. When it is false, the progress bar passed in is dropped
        /// and _theProgressBar stays null, so any use of the bar has to allow for null.
        /// </summary>
        bool _useProgressBar = true;

        /// <summary>
        /// The host document given to the constructor. getCurrentDocument falls back to it when no
        /// document is pushed, OnMaterial retries material lookups in it, and OnLinkEnd resolves
        /// link types from it.
        /// </summary>
        private Document m_doc = null;
        /// <summary>
        /// The geometry options in OnInstanceBegin carry this view, so the test for solids sees the
        /// element's geometry as the exported view shows it.
        /// </summary>
        private View3D _the3DViewToExport = null;

        /// <summary>
        /// Receives every material, mesh, prototype, instance, link and property made here. Several
        /// decisions also read back from it: whether a material id or a prototype already exists,
        /// and how many vertices a material already holds.
        /// </summary>
        public daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Cleared at every OnElementEnd, whether or not a mesh was open for the element.
        /// </summary>
        private bool _isProcessingElement;
        /// <summary>
        /// True between a top-level OnInstanceBegin and its OnInstanceEnd. A second OnInstanceBegin
        /// while it is set is treated as a nested instance, and OnPolymesh reads it to decide
        /// whether property sets go on the mesh or on the placed instance.
        /// </summary>
        private bool _isProcessingInstance;
        /// <summary>
        /// Set when the instance's element has a solid. OnInstanceEnd then closes the mesh with
        /// setMatrix instead of storing it as a prototype, and OnPolymesh attaches the property
        /// sets to that mesh directly.
        /// </summary>
        private bool _isMakingUniqueInstance;
        
        // related to furniture / families ...
        private bool _extractPropertySets;
        /// <summary>
        /// When true, OnMaterial keeps only the first material chosen while a furniture element is
        /// being processed, and OnElementEnd resets the two furniture flags below so that the next
        /// element picks again.
        /// </summary>
        private bool _useSingleMatPerFurniture;
        /// <summary>
        /// Set in OnMaterial once a material is taken while _isProcessingFurniture is true. While
        /// it is set in single-material mode, further material nodes of the element are ignored.
        /// </summary>
        private bool _hasChoosenSingleMatForThisFurniture;
        private bool _isProcessingFurniture;

        /// <summary>
        /// True while a scene object with an open triangle mesh exists. OnPolymesh opens one only
        /// when this is false, and OnElementEnd, OnInstanceBegin and OnInstanceEnd close it. A mesh
        /// left open would take in the next element's polymeshes as well.
        /// </summary>
        private bool _isProcessingMesh;
        private bool _isProcessingRPC;
        /// <summary>
        /// Set by OnInstanceBegin for an instance found inside another, and cleared in
        /// OnInstanceEnd when the transform stack is back to one entry. While it is set, OnPolymesh
        /// moves points and normals by the top transform of _instanceMatrixStack.
        /// </summary>
        private bool _isInsideNestedInstance;
        /// <summary>
        /// This flag and _createTwoSidedMesh are cleared at every OnElementEnd, so any setting made
        /// for an element applies to that element at most.
        /// </summary>
        private bool _flipVerticalSiteMesh;
        private bool _createTwoSidedMesh;
        /// <summary>
        /// Set in OnLinkBegin when the content of a link whose transform mirrors is walked, and
        /// cleared first thing in OnLinkEnd. While it is set, OnPolymesh negates normals and swaps
        /// the second and third index of every facet.
        /// </summary>
        private bool _linkTransformationHasReflection;

        /// <summary>
        /// The scene material id that OnPolymesh files geometry under and that the schema handlers
        /// create materials with. 0 means no material. Other values come from getSceneMaterialId,
        /// so they can be negative when two documents share a material id.
        /// </summary>
        private int _currentMaterialId;
        /// <summary>
        /// Polymesh counter inside the open mesh, passed with each vertex. It is reset to 0
        /// whenever a mesh is opened or closed, so the numbering restarts with every scene object.
        /// </summary>
        private int _currentFaceId;

        // RANDOM in case we have some files dupicated
        private Random rand_gen;

        // Stacks
        private Stack<ElementId> _elementIdStack;
        /// <summary>
        /// Pushed and popped together with _elementIdStack, so both stacks keep the same depth.
        /// getCurrentElement returns null on an empty stack, which is why most callers test for
        /// null.
        /// </summary>
        private Stack<Element> _elementStack;
        /// <summary>
        /// The top is the document whose elements are being walked. OnElementEnd pops it when the
        /// ending element is a RevitLinkInstance, and prototype keys, type lookups and material
        /// lookups all use the top's document.
        /// </summary>
        private Stack<Document> _documentStack;
        /// <summary>
        /// Symbol ids of the open instances, top-level and nested alike. OnRPC reads the top to
        /// know which symbol its billboard prototype belongs to, and every OnInstanceEnd path pops
        /// exactly one entry.
        /// </summary>
        private Stack<int> _instanceNodeSymbolIdStack;
        /// <summary>
        /// Holds the transforms of nested instances only. The top-level instance transform is not
        /// applied to points here; it reaches the scene later through setInstanceMatrix or
        /// setMatrix in OnInstanceEnd.
        /// </summary>
        private Transformations _instanceMatrixStack;

        // External files ...
        private string _assetLibraryTexturePath;
        private string _pluginExecPath;
        /// <summary>
        /// Directory of the plugin path with a trailing '/'. The texture search uses it as the base
        /// of its last fallback folder, tmp_textures.
        /// </summary>
        private string _pluginExecDir;
        /// <summary>
        /// Library assets by name. handleComplexMaterial_2014 falls back to it when a material's
        /// rendering asset has no BaseSchema property.
        /// </summary>
        private Dictionary<string, Autodesk.Revit.Utility.Asset> _assetByNameMap;
        /// <summary>
        /// Content assets by name. OnRPC matches the local content asset against it to reach the
        /// asset that holds the keyword with the texture name.
        /// </summary>
        private Dictionary<string, Autodesk.Revit.Utility.Asset> _RPC_assetByNameMap;
        /// <summary>
        /// Texture file name to billboard material id, so the material for a given plant texture is
        /// created once per export and then shared by every billboard that uses it.
        /// </summary>
        private Dictionary<string, int> _RPC_Texture_ID_Map;

        // Decal related
        bool _isProcessingDecal;
        /// <summary>
        /// Set in OnMaterial when a new decal material was created, and consumed by the next
        /// OnFaceBegin, which skips that one face and clears it.
        /// </summary>
        bool _skipFaceDueToDecal;

        // Map linkId-Instance
        Dictionary<int, Element> _linkByIdMap; // key = instance Id / value = link element
        Dictionary<int, Element> _instanceByIdMap; // key = instance Id / value = instance element
        Dictionary<int, Element> _decalByIdMap; // key = instance Id / value = decal element
        /// <summary>
        /// Filled only through getSceneMaterialId. Its values stay distinct from each other, so one
        /// scene material id never stands for materials of two different documents.
        /// </summary>
        Dictionary<string, int> _sceneMaterialIdMap; // key = document title / material Id, value = scene material Id

        // Progress Bar
        private ProgressBar _theProgressBar;

        /// <summary>
        /// Names of textures that could not be resolved. A set keeps each name once, so Finish
        /// lists a texture a single time however many materials use it.
        /// </summary>
        private HashSet<string> _missingTexturesList;
        /// <summary>
        /// The lines of the extra texture path file, or null when the file is absent. Comment lines
        /// are kept here and skipped only at search time.
        /// </summary>
        private string[] _additionalTexturePaths;

        /// <summary>
        /// The caller's maps, progress bar and scene handler are kept by reference, not copied, so
        /// entries the caller adds to the asset maps after construction are still seen by the
        /// lookups here.
        /// </summary>
        public ExportContext(daltaRio.SceneHandlerDotNET theSceneHandler,
                             Document document, 
                             Dictionary<string, Autodesk.Revit.Utility.Asset> theAssetByNameMap,
                             Dictionary<string, Autodesk.Revit.Utility.Asset> theRPCAssetByNameMap,
                             ProgressBar theProgressBar,
                             string assetLibraryPath,
                             string pluginExecPath,
                             View3D the3DViewToExport )
        {
            // Property-set extraction is switched on for every export made through this
            // constructor, and the single-material furniture state starts cleared.
            _extractPropertySets = true;
            _hasChoosenSingleMatForThisFurniture = false;
            _isProcessingFurniture = false;
            
            m_doc = document;
            _sceneHandlerDotNET = theSceneHandler;
            _the3DViewToExport = the3DViewToExport;

            // Every walk flag starts false. The callbacks rely on that, since OnInstanceBegin
            // treats a set _isProcessingInstance as nesting and OnPolymesh opens a mesh only when
            // _isProcessingMesh is false.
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

            // Material 0 is the fallback id that OnPolymesh uses until OnMaterial picks a real
            // material.
            _currentMaterialId = 0;
            _currentFaceId = 0;

            // upload asset path 

            _assetByNameMap = theAssetByNameMap;
            _RPC_assetByNameMap = theRPCAssetByNameMap;
            // Root folder for the library candidates of getCorrectTextureFilename_2014, which
            // joins it with a backslash and a relative texture name or one of its Mats subfolders.
            _assetLibraryTexturePath = assetLibraryPath;

            _pluginExecPath = pluginExecPath;
            // Path.GetDirectoryName drops the file name. For example, C:\a\b.dll gives C:\a, and
            // the line below turns it into C:\a/.
            _pluginExecDir = Path.GetDirectoryName(_pluginExecPath);
            // A trailing '/' is added so that later code can join file names directly.
            _pluginExecDir += "/";
            
            rand_gen = new Random();

            // Each stack starts empty, so the getters return their fallbacks, InvalidElementId,
            // null, m_doc and -1, until the walk pushes something.
            _elementIdStack = new Stack<ElementId>();
            _elementStack = new Stack<Element>();
            _documentStack = new Stack<Document>();
            _instanceNodeSymbolIdStack = new Stack<int>();
            // The scene material id map starts empty for every export, so scene ids are assigned
            // afresh, and a negative id is handed out only on a clash inside this export.
            _sceneMaterialIdMap = new Dictionary<string, int>();

            // The nested-instance transform stack starts empty. OnInstanceEnd reads its size to
            // tell the last nested level from deeper ones.
            _instanceMatrixStack = new Transformations();

            // init linkMap
            if (_linkByIdMap == null)
            {
                // The fields have no initializer, so during construction they are still null and
                // this branch is the one taken. The same holds for the maps and the set below.
                _linkByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _linkByIdMap.Clear();
            }

            // init instanceByIdMap
            if (_instanceByIdMap == null)
            {
                _instanceByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _instanceByIdMap.Clear();
            }

            // init decalByIdMap
            if (_decalByIdMap == null)
            {
                _decalByIdMap = new Dictionary<int, Element>();
            }
            else
            {
                _decalByIdMap.Clear();
            }

            // init RPC_Texture_ID_Map map
            if (_RPC_Texture_ID_Map == null)
            {
                // The billboard texture map starts empty, so every plant texture gets its material
                // created anew in this export.
                _RPC_Texture_ID_Map = new Dictionary<string, int>();
            }
            else
            {
                _RPC_Texture_ID_Map.Clear();
            }

            // init missing textures
            if (_missingTexturesList == null)
            {
                // The missing-texture set starts empty, so Finish reports only the textures missed
                // during this export.
                _missingTexturesList = new HashSet<string>();
            }
            else
            {
                _missingTexturesList.Clear();
            }

            // The extra texture search paths come from TexturePaths.ini under the viewer's
            // application data folder. When the file is absent, the list stays null and that
            // search step is skipped.
            _additionalTexturePaths = null;
            String executablePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // ApplicationData is the per-user roaming application data folder. The rest of the
            // path is appended with backslashes.
            String tmpPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            tmpPath += "\\BIMXplorer\\";
            // The version constant from the viewer globals is part of the folder, so the path file
            // is read from a folder that changes with that constant.
            tmpPath += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;
            tmpPath += "\\config\\TexturePaths.ini";
            // Each line of the file names one folder to search. Lines beginning with '#' stay in
            // the array and are skipped only when the texture search runs.
            if (File.Exists(tmpPath))
            {
                _additionalTexturePaths = System.IO.File.ReadAllLines(tmpPath);
            }

            // The progress bar is stored only when it is enabled. Otherwise the field stays null.
            if (_useProgressBar)
            {
                _theProgressBar = theProgressBar;
            }
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void pushElementId(ElementId elemId)
        {
            // The null checks in these stack helpers only matter for a stack that was never
            // created. The constructor creates all of them, so pushes and pops go through.
            if (_elementIdStack == null)
                return;

            // Must be matched by popElementId in OnElementEnd. An unmatched push would leave
            // getCurrentElementId pointing at an element whose walk has finished.
            _elementIdStack.Push(elemId);
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void popElementId()
        {
            if (_elementIdStack == null)
                return;

            // Stack.Pop throws InvalidOperationException on an empty stack, so every pop here
            // needs an earlier push.
            _elementIdStack.Pop();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private ElementId getCurrentElementId()
        {
            if (_elementIdStack == null)
                return null;

            // An empty stack gives InvalidElementId, not null. Null means only that the stack
            // itself is missing.
            if (_elementIdStack.Count <= 0)
                return ElementId.InvalidElementId;

            // Peek reads the top without removing it, so the id stays current until popElementId.
            return _elementIdStack.Peek();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void pushElement(Element elem)
        {
            if (_elementStack == null)
                return;

            // Pushed together with the element id, so the two stacks keep the same depth and their
            // tops name the same element.
            _elementStack.Push(elem);
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void popElement()
        {
            if (_elementStack == null)
                return;

            // Popped in OnElementEnd only after the decal quad and the link check, which both
            // still need this element on top.
            _elementStack.Pop();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private Element getCurrentElement()
        {
            if (_elementStack == null)
                return null;

            // An empty stack yields null. OnInstanceBegin reads the element's geometry and
            // OnPolymesh reads its type id without a null check, so both expect an element to have
            // been pushed first.
            if (_elementStack.Count <= 0)
                return null;

            return _elementStack.Peek();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void pushDocument(Document doc)
        {
            if (_documentStack == null)
                return;

            // The matching pop happens in OnElementEnd when the ending element is a
            // RevitLinkInstance. Until then, prototype keys and lookups use this document.
            _documentStack.Push(doc);

        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void popDocument()
        {
            if (_documentStack == null)
                return;

            // Called only when the ending element is a RevitLinkInstance, so documents must be
            // pushed for exactly those elements or the stack would drift from the walk.
            _documentStack.Pop();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private Document getCurrentDocument()
        {
            if (_documentStack == null)
                return null;

            // With no document pushed, the host document is used, so lookups outside links fall
            // back to the main model.
            if (_documentStack.Count <= 0)
                return m_doc;

            return _documentStack.Peek();
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void pushInstanceNodeSymbolId( int symbolId )
        {
            if (_instanceNodeSymbolIdStack == null)
                return;

            // Top-level and nested instances both push here, and OnInstanceEnd pops once per
            // instance on each of its paths, so the stack depth follows the instance nesting.
            _instanceNodeSymbolIdStack.Push( symbolId );
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void popInstanceNodeSymbolId()
        {
            if (_instanceNodeSymbolIdStack == null)
                return;

            _instanceNodeSymbolIdStack.Pop();
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private int getCurrentInstanceNodeSymbolId()
        {
            if (_instanceNodeSymbolIdStack == null)
                return -1;

            // -1 means no enclosing instance. OnRPC relies on this to ignore RPC nodes found
            // outside instances.
            if (_instanceNodeSymbolIdStack.Count <= 0)
                return -1;

            return _instanceNodeSymbolIdStack.Peek();
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool isFilePresent(string theFileName)
        {
            // A false result simply moves the texture search on to its next candidate. The catch
            // keeps the search going if the check itself throws.
            try
            {
                if (System.IO.File.Exists(theFileName))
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

        //---------------------------------------------------
        //---------------------------------------------------
        private string getCorrectTextureFilename_2014(string assetFilename)
        {
            // Returns the first candidate path that exists. When none exists, it returns a bare
            // name and records that name as missing, so callers must check the result before using
            // it.
            string correctTextureFilename = String.Empty;
            // Without a '|', the whole value is used as the name, folders and all, for the tries
            // further down.
            string textureNameTerm1 = assetFilename;

            // A value with '|' holds more than one path. The second term wins when it is not
            // empty, so "a.png|lib/b.png" tries lib/b.png.
            if (assetFilename.Contains("|"))
            {
                // Split keeps empty terms. For example, "|b.png" gives an empty first term and
                // b.png as the second.
                string[] terms = assetFilename.Split('|');
                int numTerms = terms.Length;

                // With an empty second term, as in "a.png|", the first term a.png is used.
                string theTextureName = terms[0];

                // take second term if its different from empty string ...
                if ((numTerms > 1) && (terms[1].Length > 0))
                {
                    theTextureName = terms[1];
                }

                correctTextureFilename = theTextureName;
                // The candidates are tried in order: the name as given, then under the library
                // root, then the library's Mats folders 2, 3 and 1, each by file name only. The
                // first file that exists is returned.
                if (isFilePresent(correctTextureFilename))
                {
                    return correctTextureFilename;
                }

                // If we were not able to find the file because the texture filename is actually
                // an ID into the assetLibrary Textures folder, we rebuild its fullpath and try again...
                correctTextureFilename = _assetLibraryTexturePath;
                // Library candidates are joined with backslashes, so they are built as Windows
                // paths.
                correctTextureFilename += "\\";
                correctTextureFilename += theTextureName;

                if (isFilePresent(correctTextureFilename))
                {
                    return correctTextureFilename;
                }

                // Path.GetFileName strips the folders. For example, lib/b.png gives b.png, which
                // is what the Mats folder tries use.
                string tempTextName = Path.GetFileName(theTextureName);

                // Some Materials Textures are located ad Mats folder ...
                correctTextureFilename = _assetLibraryTexturePath;
                correctTextureFilename += "\\2\\Mats\\";
                correctTextureFilename += tempTextName;

                if (isFilePresent(correctTextureFilename))
                {
                    return correctTextureFilename;
                }

                correctTextureFilename = _assetLibraryTexturePath;
                correctTextureFilename += "\\3\\Mats\\";
                correctTextureFilename += tempTextName;

                if (isFilePresent(correctTextureFilename))
                {
                    return correctTextureFilename;
                }

                correctTextureFilename = _assetLibraryTexturePath;
                correctTextureFilename += "\\1\\Mats\\";
                correctTextureFilename += tempTextName;

                if (isFilePresent(correctTextureFilename))
                {
                    return correctTextureFilename;
                }

                // From here on, only the bare file name of the chosen term is tried, so the path
                // part of the asset value is dropped.
                textureNameTerm1 = tempTextName;
            }

            // Both for a plain value and after the '|' tries have failed, the search goes on with
            // textureNameTerm1. It is tried first as given, which for a relative name means
            // relative to the working directory.
            if (isFilePresent(textureNameTerm1))
            {
                return textureNameTerm1;
            }

            if (!isFilePresent(textureNameTerm1))
            {
                string theTextName1 = string.Empty;

                // For a '|' value, only the library-root try is new here, because textureNameTerm1
                // is already the bare name that the Mats tries above used.
                theTextName1 = _assetLibraryTexturePath;
                theTextName1 += "\\";
                theTextName1 += textureNameTerm1;

                if (isFilePresent(theTextName1))
                {
                    correctTextureFilename = theTextName1;
                    return correctTextureFilename;
                }

                string theTextName2 = string.Empty;
                theTextName2 = _assetLibraryTexturePath;
                theTextName2 += "\\2\\Mats\\";
                theTextName2 += textureNameTerm1;

                if (isFilePresent(theTextName2))
                {
                    correctTextureFilename = theTextName2;
                    return correctTextureFilename;
                }

                theTextName2 = _assetLibraryTexturePath;
                theTextName2 += "\\3\\Mats\\";
                theTextName2 += textureNameTerm1;

                if (isFilePresent(theTextName2))
                {
                    correctTextureFilename = theTextName2;
                    return correctTextureFilename;
                }

                theTextName2 = _assetLibraryTexturePath;
                theTextName2 += "\\1\\Mats\\";
                theTextName2 += textureNameTerm1;

                if (isFilePresent(theTextName2))
                {
                    correctTextureFilename = theTextName2;
                    return correctTextureFilename;
                }

            }
            // If nothing is found in the library, the result defaults to the bare name. Extra
            // paths and the plugin's tmp_textures folder are tried after that.
            correctTextureFilename = textureNameTerm1;

            // lastly try with additional paths ...
            if (_additionalTexturePaths != null)
            {
                // Only the file name is appended to each extra folder, so any folders in the asset
                // value play no part in these tries.
                string tempName = Path.GetFileName(textureNameTerm1);

                foreach (string path in _additionalTexturePaths)
                {
                    // Lines in the extra path list that start with '#' are treated as comments.
                    // Every other line is used as a folder with the file name appended.
                    if (path.StartsWith("#"))
                    {
                        // comment line -> do NOT read
                        continue;
                    }

                    // Lines are used as written, without trimming, so leading or trailing spaces
                    // in the path file become part of the folder name.
                    string tmpPath = path;
                    tmpPath += "\\";
                    tmpPath += tempName;
                    if (isFilePresent(tmpPath))
                    {
                        return tmpPath;
                    }
                }
            }

            // if we still have not been able to find the textures try again using only the filename

            if (!isFilePresent(correctTextureFilename))
            {
                // For example, a bare name oak.jpg is looked for as tmp_textures/oak.jpg under the
                // plugin's folder.
                string tmpCorrectTextureFilename = Path.GetFileName(correctTextureFilename);
                // The plugin directory already ends in '/', so "tmp_textures/" is joined directly.
                string fullPath = _pluginExecDir;
                fullPath += "tmp_textures/";
                fullPath += tmpCorrectTextureFilename;
                if (isFilePresent(fullPath))
                    return fullPath;
            }

            // A texture that is still missing is recorded once by name and listed in Finish. The
            // unresolved name is returned anyway, and callers check that it exists before using
            // it.
            if (!isFilePresent(correctTextureFilename))
            {
                // The recorded name is textureNameTerm1. That is the bare file name for '|' values
                // and the full asset value otherwise.
                if (!_missingTexturesList.Contains(textureNameTerm1))
                {
                    _missingTexturesList.Add(textureNameTerm1);
                }
            }

            return correctTextureFilename;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private string getRPCTreeTextureFilename(Autodesk.Revit.Utility.Asset theAssetLocal, Autodesk.Revit.Utility.Asset theAssetGlobal)
        {
            // If either asset is missing, the result is an empty string. OnRPC then uses it as the
            // key in its texture map and to create the billboard material.
            string rpcTextureFilename = string.Empty;
            if (theAssetLocal == null)
                return rpcTextureFilename;

            if (theAssetGlobal == null)
                return rpcTextureFilename;

            // This placeholder stays when there is no global asset keyword, so the result is then
            // the fixed name plus ".png".
            string extractedName = "NOTHING";
            
            // Extract name from keyword disctionary ... with format
            // autodesk:revit:3d:FamilyName:TypeName:0:ImageFormat

            AssetProperty keyword = theAssetGlobal["keyword"];
            if (keyword != null)
            {
                AssetPropertyString asset_keyword = keyword as AssetPropertyString;
                if (asset_keyword != null)
                {
                    string theKeyWordString = asset_keyword.Value;
                    if (theKeyWordString.Contains(":"))
                    {
                        // The keyword is expected to hold at least four ':'-separated terms, as in
                        // the format shown above, since the fourth term is taken by index.
                        char[] charSeparators = new char[] { ':' };
                        string[] names = theKeyWordString.Split(charSeparators);
                        // The keyword is split on ':' and its fourth term is taken. For example,
                        // autodesk:revit:3d:Oak:Tall:0:png gives Oak, and the result is Oak.png.
                        extractedName = names[3];
                    }
                }
            }
            // The extension is always .png, whatever image format the keyword's last term names.
            extractedName += ".png";
            rpcTextureFilename = extractedName;
            return rpcTextureFilename;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void listRPCAssetProperties(Autodesk.Revit.Utility.Asset theAssetLocal, Autodesk.Revit.Utility.Asset theAssetGlobal)
        {
            // This is a debug helper. It only builds text and shows message boxes, and it creates
            // nothing in the scene.
            if (theAssetLocal == null)
                return;

            string showMatAssInfo_1 = "List RPC Asset Local Props: \n";
            showMatAssInfo_1 += "NumberOfConnectedProperties=" + theAssetLocal.NumberOfConnectedProperties.ToString() + " \n";
            
            // Each local property is listed with its name, its property type and its count of
            // connected properties.
            for (int i = 0; i < theAssetLocal.Size; i++)
            {
                AssetProperty prop = theAssetLocal[i];
                int numConn = prop.NumberOfConnectedProperties;
                showMatAssInfo_1 += prop.Name;
                showMatAssInfo_1 += "(" + prop.Type.ToString() + ")";
                showMatAssInfo_1 += "(" + numConn.ToString() + ")";
                showMatAssInfo_1 += " \n";
            }
            // This debug listing shows a modal box for the local asset and a second box for the
            // global one.
            MessageBox.Show(showMatAssInfo_1);

            if (theAssetGlobal == null)
                return;

            string showMatAssInfo = "List RPC Asset Props: \n";
            showMatAssInfo += "theAssetLocal.Name=" + theAssetLocal.Name + " \n";
            showMatAssInfo += "theAssetLocal.Title=" + theAssetLocal.Title + " \n";

            showMatAssInfo += "theAssetGlobal.Name=" + theAssetGlobal.Name + " \n";
            showMatAssInfo += "theAssetGlobal.Title=" + theAssetGlobal.Title + " \n";
            

            // These values appear in the listing unchanged when the BBoxMin or BBoxMax property is
            // absent.
            float bBoxMinX = -3.0f;
            float bBoxMinY = -3.0f;
            float bBoxMinZ = -3.0f;

            float bBoxMaxX = -3.0f;
            float bBoxMaxY = -3.0f;
            float bBoxMaxZ = -3.0f;

            //  BBOX is in global asset ...
            // RPCPlantHeight is in the local asset ... 
            AssetProperty rootAsset = theAssetLocal["BBoxMin"];
            if (rootAsset != null)
            {
                // Entries 0, 1 and 2 of the array are read as X, Y and Z and narrowed to float for
                // the listing.
                DoubleArray bBoxMin = (rootAsset as AssetPropertyDoubleArray3d).Value as DoubleArray;
                bBoxMinX = (float)bBoxMin[0];
                bBoxMinY = (float)bBoxMin[1];
                bBoxMinZ = (float)bBoxMin[2];
            }
            showMatAssInfo += "BBoxMin:" + bBoxMinX.ToString() + ", " + bBoxMinY.ToString() + ", " + bBoxMinZ.ToString() + " \n";


            rootAsset = theAssetLocal["BBoxMax"];
            if (rootAsset != null)
            {
                DoubleArray bBoxMax = (rootAsset as AssetPropertyDoubleArray3d).Value as DoubleArray;
                bBoxMaxX = (float)bBoxMax[0];
                bBoxMaxY = (float)bBoxMax[1];
                bBoxMaxZ = (float)bBoxMax[2];
            }
            showMatAssInfo += "BBoxMax:" + bBoxMaxX.ToString() + ", " + bBoxMaxY.ToString() + ", " + bBoxMaxZ.ToString() + " \n";

            // The keyword is parsed as in getRPCTreeTextureFilename, but the name is shown without
            // the .png suffix.
            string name_from_keyword_3 = "NOTHING";

            // extract name from keyword disctionary ... 

            AssetProperty keyword = theAssetGlobal["keyword"];
            if (keyword != null)
            {
                AssetPropertyString asset_keyword = keyword as AssetPropertyString;
                if (asset_keyword != null)
                {
                    string theKeyWordString = asset_keyword.Value;
                    if (theKeyWordString.Contains(":"))
                    {
                        char[] anARR = new char[] { ':' };
                        string[] names = theKeyWordString.Split(anARR);
                        name_from_keyword_3 = names[3];
                    }
                }
            }

            showMatAssInfo += "name_from_keyword_3=" + name_from_keyword_3 + " \n";

            // RPCPlantHeight
            AssetProperty rootAsset_MIN = theAssetLocal["RPCPlantHeight"];
            float my_rpcHeight = 5.0f;

            if (rootAsset_MIN != null)
            {
                float rpcPlantHeightTmp = (float)(rootAsset_MIN as AssetPropertyDouble).Value;
                // height is in feet ... so convert to meters
                my_rpcHeight = 0.3048f * rpcPlantHeightTmp;
                // For example, a stored height of 20 gives 0.3048 × 20 = 6.096 meters in the
                // listing.
                showMatAssInfo += "RPCPlantHeight=" + my_rpcHeight.ToString() + "[meters]";
            }
            else
            {
                showMatAssInfo += "Could NOT get RPCPlantHeight!!!! \n";
            }
            MessageBox.Show(showMatAssInfo);
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void listAssetProperties(Autodesk.Revit.Utility.Asset theAsset)
        {
            // This debug listing reads theAsset's Name with no null check, so it must be given an
            // asset.
            string showMatAssInfo = "List Asset Props: \n";
            showMatAssInfo += "theAsset.Name=" + theAsset.Name + " \n";
            showMatAssInfo += "theAsset.Title=" + theAsset.Title + " \n";
            showMatAssInfo += "theAsset.LibraryName=" + theAsset.LibraryName + " \n";
            showMatAssInfo += "Num connected props = " + theAsset.NumberOfConnectedProperties.ToString() + " \n";

            // Only two properties are reported: the X real-world scale with its display unit, and
            // the U scale. Either one is left out when the property is missing or has another
            // type.
            AssetPropertyDistance rwsc_X = theAsset["texture_RealWorldScaleX"] as AssetPropertyDistance;
            if (rwsc_X != null)
            {
                showMatAssInfo += rwsc_X.Name;
                showMatAssInfo += " : ";
                showMatAssInfo += rwsc_X.Value.ToString();
                showMatAssInfo += " (";
                showMatAssInfo += rwsc_X.DisplayUnitType.ToString();
                showMatAssInfo += ")";
                showMatAssInfo += " \n";
            }

            AssetPropertyDouble texture_UScale = theAsset["texture_UScale"] as AssetPropertyDouble;
            if (texture_UScale != null)
            {
                showMatAssInfo += texture_UScale.Name;
                showMatAssInfo += " : ";
                showMatAssInfo += texture_UScale.Value.ToString();
                showMatAssInfo += " \n";
            }

            MessageBox.Show(showMatAssInfo);
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool extractDecalMaterial(Autodesk.Revit.Utility.Asset decalAsset)
        {
            // Returns true only when a new decal texture material was created and its texture was
            // set. OnMaterial turns that result into a skip of the next face.
            bool res = false;
            if (decalAsset == null)
                return res;

            int decalElemId = 0;
            bool decalElemIdIsValid = false;
            
            // Without a decal element id, no material is made and false is returned.
            AssetProperty decalElemIdProp = decalAsset["decalelementId"];
            if (decalElemIdProp != null)
            {
                AssetPropertyInteger decalElemIdTmp = decalElemIdProp as AssetPropertyInteger;
                if (decalElemIdTmp != null)
                {
                    // The decal element id is also used as the material id. createDecalGeometry
                    // checks for a material under the same id before it builds the quad.
                    decalElemId = decalElemIdTmp.Value;
                    decalElemIdIsValid = true;
                }
            }

            // get materialId ...
            AssetProperty matIdProp = decalAsset["materialId"];
            if (matIdProp != null)
            {
                AssetPropertyInteger matIdTmp = matIdProp as AssetPropertyInteger;
                if (matIdTmp != null)
                {
                    int matIdInDecal = matIdTmp.Value;
                }
            }

            // no decalElemId... something went wrong
            if (!decalElemIdIsValid)
                return res;

            // The decal material is keyed by the decal element id. If it already exists, the
            // result is false and the face is not skipped for a later decal on the same element.
            if (_sceneHandlerDotNET.hasMaterialById(decalElemId))
                return res;

            // decal-1

            AssetProperty mainDecal1 = decalAsset["decal-1"];
            // Only the first connected property of decal-1 is read. Any further connections are
            // not looked at.
            if (mainDecal1 != null)
            {
                // The first connected property of decal-1 is expected to be a bitmap asset. Its
                // file name goes to the scene handler as it is, without the texture search.
                AssetProperty mainDecal1Conn = mainDecal1.GetConnectedProperty(0);
                if (mainDecal1Conn != null)
                {
                    Autodesk.Revit.Utility.Asset assConn = mainDecal1Conn as Autodesk.Revit.Utility.Asset;
                    if (assConn != null)
                    {
                        AssetProperty assConnBitmap = assConn["unifiedbitmap_Bitmap"];
                        if (assConnBitmap != null)
                        {
                            AssetPropertyString unifBitmap = assConnBitmap as AssetPropertyString;
                            if (unifBitmap != null)
                            {
                                // endMaterial runs whatever setDiffuseTexture returns, so the
                                // begin and end calls stay paired even when the texture cannot be
                                // set.
                                _sceneHandlerDotNET.beginTextureMaterial(decalElemId);
                                // The result of setting the texture decides the return value. A
                                // decal whose texture cannot be set leaves its face drawn.
                                res = _sceneHandlerDotNET.setDiffuseTexture(unifBitmap.Value);
                                _sceneHandlerDotNET.endMaterial();
                            }
                        }
                    }
                }
            }
            return res;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void listAsset_2015(Autodesk.Revit.Utility.Asset rendAss)
        {
            // This debug listing shows the top-level properties of a rendering asset in one
            // message box. A null asset shows nothing.
            if (rendAss == null)
                return;

            string showMatAssInfo = "listAsset_2015: \n";

            // The connected-list count and NumberOfConnectedProperties are each shown only when
            // positive, so the two counts can be compared side by side.
            IList<AssetProperty> assPropConnectedList = rendAss.GetAllConnectedProperties();
            if (assPropConnectedList.Count > 0)
            {
                showMatAssInfo += "rendAss Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
            }
            if (rendAss.NumberOfConnectedProperties > 0)
            {
                showMatAssInfo += "rendAss Num conn props = " + rendAss.NumberOfConnectedProperties.ToString() + " \n";
            }

            for (int i = 0; i < rendAss.Size; i++)
            {
                AssetProperty val = rendAss[i];
                if (val == null)
                    continue;

                // Each top-level property is appended to the same text, and the whole listing is
                // shown once at the end.
                listAssetProperty_2015(val, ref showMatAssInfo);
            }

            MessageBox.Show(showMatAssInfo);
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void listAssetProperty_2015(AssetProperty property, ref string showMatAssInfo)
        {
            // The text is passed by ref, so every call appends to the caller's one listing string.
            // The type tests run in order and the first match decides the layout.
            if (property is AssetPropertyString)
            {
                AssetPropertyString asset_DataPath = property as AssetPropertyString;
                // String, integer, enum, double and boolean properties share the same layout: name
                // and value, then the connection counts when they are positive.
                showMatAssInfo += asset_DataPath.Name + "= " + asset_DataPath.Value.ToString() + "\r\n";

                IList<AssetProperty> assPropConnectedList = asset_DataPath.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (asset_DataPath.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + asset_DataPath.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            else if (property is AssetPropertyInteger)
            {
                AssetPropertyInteger val = property as AssetPropertyInteger;
                showMatAssInfo += val.Name + "= " + val.Value.ToString() + "\r\n";

                IList<AssetProperty> assPropConnectedList = val.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (val.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + val.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            else if (property is AssetPropertyEnum)
            {
                AssetPropertyEnum val = property as AssetPropertyEnum;
                showMatAssInfo += val.Name + "= " + val.Value.ToString() + "\r\n";

                IList<AssetProperty> assPropConnectedList = val.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (val.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + val.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            else if (property is AssetPropertyDouble)
            {
                AssetPropertyDouble val = property as AssetPropertyDouble;
                showMatAssInfo += val.Name + "= " + val.Value.ToString() + "\r\n";

                IList<AssetProperty> assPropConnectedList = val.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (val.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + val.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            else if (property is AssetPropertyBoolean)
            {
                AssetPropertyBoolean val = property as AssetPropertyBoolean;
                showMatAssInfo += val.Name + "= " + val.Value.ToString() + "\r\n";

                IList<AssetProperty> assPropConnectedList = val.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (val.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + val.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            else if (property is AssetPropertyReference)
            {
                // For a reference, only its name is appended to the listing.
                AssetPropertyReference val = property as AssetPropertyReference;
                IList<string> connNameList = val.GetConnectedPropertiesNames();

                showMatAssInfo += val.Name + " \n";
                int numConn = val.GetAllConnectedProperties().Count;
            }
            else if (property is Autodesk.Revit.Utility.Asset)
            {
                // A nested asset shows only its size, and its own properties are not walked.
                Autodesk.Revit.Utility.Asset val = property as Autodesk.Revit.Utility.Asset;
                showMatAssInfo += "property is Asset!! \n";
                showMatAssInfo += "val.Size = " + val.Size.ToString() + " \n";
            }
            else
            {
                // Any other property type shows its name, its ToString text and an OTHER TYPE tag,
                // followed by the connection counts.
                showMatAssInfo += property.Name + property.ToString() + "OTHER TYPE \r\n";
                
                
                IList<AssetProperty> assPropConnectedList = property.GetAllConnectedProperties();
                if (assPropConnectedList.Count > 0)
                {
                    showMatAssInfo += "Conn props List Size = " + assPropConnectedList.Count.ToString() + " \n";
                }
                if (property.NumberOfConnectedProperties > 0)
                {
                    showMatAssInfo += "Num conn props = " + property.NumberOfConnectedProperties.ToString() + " \n";
                }
            }
            return;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        // HANDLERS OF COMPLEX MAT
        //---------------------------------------------------
        //---------------------------------------------------
        private bool handlePlasticVinylSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                           Autodesk.Revit.DB.Material theMaterial,
                                           Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Each schema handler returns true once it has created material _currentMaterialId,
            // and false to let importMaterial_2014 fall back to the simple color. This one reads
            // plasticvinyl_color as a four-component color that may carry a bitmap.
            AssetProperty thePlasticVinylColor = theAsset["plasticvinyl_color"];
            if (thePlasticVinylColor != null)
            {
                AssetPropertyDoubleArray4d theBaseDiffuseCol = thePlasticVinylColor as AssetPropertyDoubleArray4d;
                if (theBaseDiffuseCol != null)
                {
                    bool connHasTexture = false;
                    // The bitmap is looked up as a connection named UnifiedBitmapSchema on the
                    // color property. Without one, the color branch below is used.
                    AssetProperty connAsset = theBaseDiffuseCol.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            // The real-world size defaults to 1, so that a missing size or an
                            // unknown unit still gives a finite scale factor further down.
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                // The real-world size is normalized to centimeters. Inches use
                                // 2.54, feet 30.48, decimeters 10, meters 100 and millimeters 0.1.
                                // Other units leave the default of 1.
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            // The Y size goes through the same unit table as X, so a texture can
                            // have a different size in each direction.
                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    // The raw bitmap value may hold several '|'-separated paths.
                                    // getCorrectTextureFilename_2014 picks one of them and locates
                                    // the file.
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    // The texture material is made only when the resolved file
                                    // exists. Otherwise the plain color below is used.
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // The tile size in centimeters is turned into a ratio of a
                                        // foot to the tile. For example, a 60 cm tile gives 30.48
                                        // / 60 = 0.508. A missing or unknown unit leaves the size
                                        // at 1, which gives 30.48.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        // The texture material uses the current scene material id,
                                        // so the polymeshes OnPolymesh files under that id show
                                        // the texture.
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        // For example, a texture size of 30.48 cm gives a factor
                                        // of 1 in both directions.
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        _sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    // If there is no usable bitmap, the material gets the diffuse color, but only
                    // when it has exactly four components.
                    if (!(connHasTexture))
                    {
                        // A color with any size other than four falls through to false, and the
                        // material gets the simple color instead.
                        DoubleArray known_double_array2 = theBaseDiffuseCol.Value;
                        if (known_double_array2.Size == 4)
                        {
                            float red = (float)known_double_array2[0];
                            float green = (float)known_double_array2[1];
                            float blue = (float)known_double_array2[2];
                            float alpha = (float)known_double_array2[3];
                            int matId = _currentMaterialId;

                            // beginMaterial, not beginTextureMaterial, is used here, since only a
                            // color is set.
                            _sceneHandlerDotNET.beginMaterial(matId);
                            _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                            _sceneHandlerDotNET.endMaterial();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleMasonryCMUSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                                Autodesk.Revit.DB.Material theMaterial,
                                                Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // The tint defaults to white with alpha 1. That default is still passed to
            // setTintColor on the texture path when the toggle is off or missing.
            float tint_red = 1.0f;
            float tint_green = 1.0f;
            float tint_blue = 1.0f;
            float tint_alpha = 1.0f;

            bool useTintColor = false;
            // A missing toggle, or one that is not a boolean property, counts as off.
            AssetPropertyBoolean tintEnabled = theAsset["common_Tint_toggle"] as AssetPropertyBoolean;
            if (tintEnabled != null)
            {
                useTintColor = tintEnabled.Value;
            }

            // The tint color is read only when its toggle is on. Its alpha is never read, so the
            // tint alpha stays 1.
            if (useTintColor)
            {
                AssetPropertyDoubleArray4d common_Tint_color = theAsset["common_Tint_color"] as AssetPropertyDoubleArray4d;
                if (common_Tint_color != null)
                {
                    // The first three entries are read without a size check, so the tint color is
                    // expected to hold at least three components.
                    DoubleArray known_double_array4 = common_Tint_color.Value;
                    tint_red = (float)known_double_array4[0];
                    tint_green = (float)known_double_array4[1];
                    tint_blue = (float)known_double_array4[2];
                }
            }

            AssetProperty masonryCmuColor = theAsset["masonrycmu_color"];
            if (masonryCmuColor != null)
            {
                AssetPropertyDoubleArray4d masonryCmuDiffuseCol = masonryCmuColor as AssetPropertyDoubleArray4d;
                if (masonryCmuDiffuseCol != null)
                {
                    bool connHasTexture = false;
                    // The structure matches the plastic vinyl handler, texture first and plain
                    // color second, with a tint added on the texture path.
                    AssetProperty connAsset = masonryCmuDiffuseCol.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    // Centimeters are taken as they are, because the scale factor
                                    // below is worked out in centimeters.
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // For example, a 20 cm by 40 cm block texture gives 30.48
                                        // / 20 = 1.524 and 30.48 / 40 = 0.762.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        // The tint is applied only on the texture path. The
                                        // color-only fallback ignores it.
                                        _sceneHandlerDotNET.setTintColor(tint_red, tint_green, tint_blue, tint_alpha);
                                        _sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!(connHasTexture))
                    {
                        // Without a texture, the masonry color alone is used, with its own alpha.
                        DoubleArray known_double_array2 = masonryCmuDiffuseCol.Value;
                        if (known_double_array2.Size == 4)
                        {
                            float red = (float)known_double_array2[0];
                            float green = (float)known_double_array2[1];
                            float blue = (float)known_double_array2[2];
                            float alpha = (float)known_double_array2[3];
                            int matId = _currentMaterialId;

                            _sceneHandlerDotNET.beginMaterial(matId);
                            _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                            _sceneHandlerDotNET.endMaterial();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool listUnknownSchema_2014(Autodesk.Revit.Utility.Asset theAsset, string schemaName)
        {
            string showMatAssInfo = "Schema Name: ";
            showMatAssInfo += schemaName;
            showMatAssInfo += " \n";

            int count = 0;
            for (int i = 0; i < theAsset.Size; i++)
            {
                AssetProperty prop = theAsset[i];
                string name = prop.Name;

                showMatAssInfo += prop.Name;
                showMatAssInfo += " : ";
                showMatAssInfo += prop.Type.ToString();
                showMatAssInfo += " \n";
                count++;

                // Properties are shown in batches of 16 per message box to keep each box readable.
                if (count > 15)
                {
                    MessageBox.Show(showMatAssInfo);
                    count = 0;
                    showMatAssInfo = "Schema Name: ";
                    showMatAssInfo += schemaName;
                    showMatAssInfo += " \n";
                }
            }

            MessageBox.Show(showMatAssInfo);

            return false;
        }
        //---------------------------------------------------
        //---------------------------------------------------
        private void listColor(AssetPropertyDoubleArray4d color, string propertyName)
        {
            DoubleArray known_double_array = color.Value;
            if (known_double_array.Size == 4)
            {
                // Components from 0 to 1 are shown as 0–255 integers, truncated. For example, 0.5
                // shows as 127.
                int r = (int)((float)known_double_array[0] * 255.0f);
                int g = (int)((float)known_double_array[1] * 255.0f);
                int b = (int)((float)known_double_array[2] * 255.0f);
                int a = (int)((float)known_double_array[3] * 255.0f);

                string showMaterialValueContent = propertyName;
                showMaterialValueContent += " \n";
                showMaterialValueContent += "R=" + r.ToString() + ", G=" + g.ToString() + ", B=" + b.ToString() + ", A=" + a.ToString();
                MessageBox.Show(showMaterialValueContent);
            }
            else if (known_double_array.Size == 3)
            {
                int r = (int)((float)known_double_array[0] * 255.0f);
                int g = (int)((float)known_double_array[1] * 255.0f);
                int b = (int)((float)known_double_array[2] * 255.0f);

                string showMaterialValueContent = propertyName;
                showMaterialValueContent += " \n";
                showMaterialValueContent += "R=" + r.ToString() + ", G=" + g.ToString() + ", B=" + b.ToString();
                MessageBox.Show(showMaterialValueContent);
            }
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleGlazingSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                              Autodesk.Revit.DB.Material theMaterial,
                                              Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // The defaults equal the Clear entry of the table below, so a missing index property,
            // or an index outside 0 to 6, still gives clear glass.
            float gl_transmittance_red = 0.85490197f;
            float gl_transmittance_green = 0.8901961f;
            float gl_transmittance_blue = 0.8784314f;
            float gl_reflectance = 0.5f;

            // The transmittance color is picked by index. Index 6 reads a custom color, and any
            // other index keeps the clear default.
            AssetPropertyInteger theColorProp = theAsset["glazing_transmittance_color"] as AssetPropertyInteger;
            if (theColorProp != null)
            {
                // Index 6 may also keep the clear default when the custom color property is
                // missing or has fewer than three components.
                int theColorIndex = theColorProp.Value;

                if (theColorIndex == 0) // Clear - glazingtransmittanceclear
                {
                    gl_transmittance_red = 0.85490197f;
                    gl_transmittance_green = 0.8901961f;
                    gl_transmittance_blue = 0.8784314f;
                }
                else if (theColorIndex == 1) // Clear Green - glazingtransmittancecleargreen
                {
                    gl_transmittance_red = 0.6745098f;
                    gl_transmittance_green = 0.79607844f;
                    gl_transmittance_blue = 0.73333335f;
                }
                else if (theColorIndex == 2) // Gray - glazingtransmittancegray
                {
                    gl_transmittance_red = 0.4509804f;
                    gl_transmittance_green = 0.44705883f;
                    gl_transmittance_blue = 0.47058824f;
                }
                else if (theColorIndex == 3) // Blue - glazingtransmittanceblue
                {
                    gl_transmittance_red = 0.3647059f;
                    gl_transmittance_green = 0.5137255f;
                    gl_transmittance_blue = 0.6509804f;
                }
                else if (theColorIndex == 4) // Light Green - glazingtransmittancelightgreen
                {
                    gl_transmittance_red = 0.6509804f;
                    gl_transmittance_green = 0.78431374f;
                    gl_transmittance_blue = 0.76862746f;
                }
                else if (theColorIndex == 5) // Bronze - glazingtransmittancebronze
                {
                    gl_transmittance_red = 0.5803922f;
                    gl_transmittance_green = 0.5137255f;
                    gl_transmittance_blue = 0.46666667f;
                }
                else if (theColorIndex == 6)
                {
                    // glazing_transmittance_map
                    AssetPropertyDoubleArray4d common_Tint_color = theAsset["glazing_transmittance_map"] as AssetPropertyDoubleArray4d;
                    if (common_Tint_color != null)
                    {
                        DoubleArray known_double_array4 = common_Tint_color.Value;
                        // At least three components are needed. A fourth one, if present, is not
                        // read, since the fourth slot is used for reflectance.
                        if (known_double_array4.Size >= 3)
                        {
                            gl_transmittance_red = (float)known_double_array4[0];
                            gl_transmittance_green = (float)known_double_array4[1];
                            gl_transmittance_blue = (float)known_double_array4[2];
                        }
                    }
                }
            }

            // Reflectance defaults to 0.5 when the asset has none.
            AssetPropertyDouble glass_reflectance = theAsset["glazing_reflectance"] as AssetPropertyDouble;
            if (glass_reflectance != null)
            {
                // For example, a reflectance of 0.1 is passed as the fourth value of
                // setCubeMapDiffuseColor, in place of the 0.5 default.
                gl_reflectance = (float)(glass_reflectance.Value);
            }

            // The glazing handler builds a material in every case and returns true, so glass never
            // falls back to the simple color.
            int matId = _currentMaterialId;

            // Glass becomes a transparent cube-map material whose fourth color slot carries the
            // reflectance, not an opacity.
            _sceneHandlerDotNET.beginCubeMapMaterial(matId);
            _sceneHandlerDotNET.setTransparent(true);
            _sceneHandlerDotNET.setCubeMapDiffuseColor(gl_transmittance_red, gl_transmittance_green, gl_transmittance_blue, gl_reflectance);
            _sceneHandlerDotNET.endMaterial();

            return true;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleStoneSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                           Autodesk.Revit.DB.Material theMaterial,
                                           Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Stone has only a texture path. stone_color must be a reference with a
            // UnifiedBitmapSchema connection whose bitmap is found.
            AssetProperty genericDiffuse = theAsset["stone_color"];
            if (genericDiffuse != null)
            {
                // Stone color is read as a reference with no color fallback, so a stone material
                // without a found bitmap returns false and gets the simple color.
                AssetPropertyReference genericDiffuseRef = genericDiffuse as AssetPropertyReference;
                if (genericDiffuseRef != null)
                {
                    bool connHasTexture = false;
                    // Unlike the hardwood handler, stone does not fall back to the first
                    // connection, so only a connection with this exact name counts.
                    AssetProperty connAsset = genericDiffuseRef.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // Stone applies no tint to its texture.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        _sceneHandlerDotNET.endMaterial();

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

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleHardwoodSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                           Autodesk.Revit.DB.Material theMaterial,
                                           Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // The tint is read from common_Tint_toggle and common_Tint_color just as in the
            // masonry handler.
            float tint_red = 1.0f;
            float tint_green = 1.0f;
            float tint_blue = 1.0f;
            float tint_alpha = 1.0f;

            bool useTintColor = false;
            AssetPropertyBoolean tintEnabled = theAsset["common_Tint_toggle"] as AssetPropertyBoolean;
            if (tintEnabled != null)
            {
                useTintColor = tintEnabled.Value;
            }

            if (useTintColor)
            {
                AssetPropertyDoubleArray4d common_Tint_color = theAsset["common_Tint_color"] as AssetPropertyDoubleArray4d;
                if (common_Tint_color != null)
                {
                    DoubleArray known_double_array4 = common_Tint_color.Value;
                    tint_red = (float)known_double_array4[0];
                    tint_green = (float)known_double_array4[1];
                    tint_blue = (float)known_double_array4[2];
                }
            }

            AssetPropertyDoubleArray4d hardwood_tint_color = theAsset["hardwood_tint_color"] as AssetPropertyDoubleArray4d;
            if (hardwood_tint_color != null)
            {
                DoubleArray known_double_array4 = hardwood_tint_color.Value;
                int theSize = known_double_array4.Size;
                if (theSize == 4)
                {
                    float tint2_red = (float)known_double_array4[0];
                    float tint2_green = (float)known_double_array4[1];
                    float tint2_blue = (float)known_double_array4[2];
                    float tint2_alpha = (float)known_double_array4[3];
                }
                else if (theSize == 3)
                {
                    float tint2_red = (float)known_double_array4[0];
                    float tint2_green = (float)known_double_array4[1];
                    float tint2_blue = (float)known_double_array4[2];
                }
            }

            AssetProperty hardWoodColor = theAsset["hardwood_color"];
            if (hardWoodColor != null)
            {
                // Hardwood has no color-only branch, so without a found bitmap it falls back to
                // the simple material.
                AssetPropertyReference hardWoodColorRef = hardWoodColor as AssetPropertyReference;
                if (hardWoodColorRef != null)
                {
                    bool connHasTexture = false;
                    // If no connection is named UnifiedBitmapSchema, the first connected property
                    // is tried instead.
                    AssetProperty connAsset = hardWoodColorRef.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset == null)
                    {
                        if (hardWoodColorRef.NumberOfConnectedProperties > 0)
                        {
                            // GetConnectedProperty(0) takes the first connection whatever its
                            // name. It must still turn out to be an Asset to be used.
                            connAsset = hardWoodColorRef.GetConnectedProperty(0);
                        }
                    }
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // With no scale property, the size stays at 1 cm and the
                                        // factor comes out as 30.48.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        // Only the common tint read at the start of this handler
                                        // reaches the material.
                                        _sceneHandlerDotNET.setTintColor(tint_red, tint_green, tint_blue, tint_alpha);
                                        _sceneHandlerDotNET.endMaterial();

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

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleConcreteSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                           Autodesk.Revit.DB.Material theMaterial,
                                           Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Concrete follows the masonry handler step by step: the tint comes from the common
            // toggle, then a tinted texture is tried, and otherwise a plain color is used.
            float tint_red = 1.0f;
            float tint_green = 1.0f;
            float tint_blue = 1.0f;
            float tint_alpha = 1.0f;

            bool useTintColor = false;
            AssetPropertyBoolean tintEnabled = theAsset["common_Tint_toggle"] as AssetPropertyBoolean;
            if (tintEnabled != null)
            {
                useTintColor = tintEnabled.Value;
            }

            if (useTintColor)
            {
                AssetPropertyDoubleArray4d common_Tint_color = theAsset["common_Tint_color"] as AssetPropertyDoubleArray4d;
                if (common_Tint_color != null)
                {
                    DoubleArray known_double_array4 = common_Tint_color.Value;
                    tint_red = (float)known_double_array4[0];
                    tint_green = (float)known_double_array4[1];
                    tint_blue = (float)known_double_array4[2];
                }
            }

            AssetProperty concreteColor = theAsset["concrete_color"];
            if (concreteColor != null)
            {
                AssetPropertyDoubleArray4d concreteDiffuseCol = concreteColor as AssetPropertyDoubleArray4d;
                if (concreteDiffuseCol != null)
                {
                    bool connHasTexture = false;
                    AssetProperty connAsset = concreteDiffuseCol.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // For example, a texture size of 1 meter becomes 100 cm
                                        // and gives a factor of 30.48 / 100 = 0.3048.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        _sceneHandlerDotNET.setTintColor(tint_red, tint_green, tint_blue, tint_alpha);
                                        _sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!(connHasTexture))
                    {
                        // The concrete color's own alpha becomes the material alpha.
                        DoubleArray known_double_array2 = concreteDiffuseCol.Value;
                        if (known_double_array2.Size == 4)
                        {
                            float red = (float)known_double_array2[0];
                            float green = (float)known_double_array2[1];
                            float blue = (float)known_double_array2[2];
                            float alpha = (float)known_double_array2[3];
                            int matId = _currentMaterialId;

                            _sceneHandlerDotNET.beginMaterial(matId);
                            _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                            _sceneHandlerDotNET.endMaterial();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleCeramicSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                           Autodesk.Revit.DB.Material theMaterial,
                                           Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Ceramic has no tint. Otherwise it uses the texture or color path of the plastic
            // vinyl handler, reading ceramic_color.
            AssetProperty ceramicCol = theAsset["ceramic_color"];
            if (ceramicCol != null)
            {
                AssetPropertyDoubleArray4d ceramicDiffuseCol = ceramicCol as AssetPropertyDoubleArray4d;
                if (ceramicDiffuseCol != null)
                {
                    bool connHasTexture = false;
                    AssetProperty connAsset = ceramicDiffuseCol.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // For example, a size of 12 inches becomes 30.48 cm and
                                        // gives a factor of 1.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        _sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    if (!(connHasTexture))
                    {
                        // no bitmaps ... just set basic color ...
                        DoubleArray known_double_array2 = ceramicDiffuseCol.Value;
                        if (known_double_array2.Size == 4)
                        {
                            float red = (float)known_double_array2[0];
                            float green = (float)known_double_array2[1];
                            float blue = (float)known_double_array2[2];
                            float alpha = (float)known_double_array2[3];
                            int matId = _currentMaterialId;

                            _sceneHandlerDotNET.beginMaterial(matId);
                            _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                            _sceneHandlerDotNET.endMaterial();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleGenericSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                              Autodesk.Revit.DB.Material theMaterial,
                                              Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // The generic handler reads generic_diffuse and otherwise matches the concrete
            // handler, with the same tint, texture and color fallback.
            float tint_red = 1.0f;
            float tint_green = 1.0f;
            float tint_blue = 1.0f;
            float tint_alpha = 1.0f;

            bool useTintColor = false;
            AssetPropertyBoolean tintEnabled = theAsset["common_Tint_toggle"] as AssetPropertyBoolean;
            if (tintEnabled != null)
            {
                useTintColor = tintEnabled.Value;
            }

            if (useTintColor)
            {
                AssetPropertyDoubleArray4d common_Tint_color = theAsset["common_Tint_color"] as AssetPropertyDoubleArray4d;
                if (common_Tint_color != null)
                {
                    DoubleArray known_double_array4 = common_Tint_color.Value;
                    tint_red = (float)known_double_array4[0];
                    tint_green = (float)known_double_array4[1];
                    tint_blue = (float)known_double_array4[2];
                }
            }

            AssetProperty genericDiffuse = theAsset["generic_diffuse"];
            if (genericDiffuse != null)
            {
                AssetPropertyDoubleArray4d genericDiffuseCol = genericDiffuse as AssetPropertyDoubleArray4d;
                if (genericDiffuseCol != null)
                {
                    bool connHasTexture = false;
                    AssetProperty connAsset = genericDiffuseCol.GetConnectedProperty("UnifiedBitmapSchema");
                    if (connAsset != null)
                    {
                        Autodesk.Revit.Utility.Asset unifBitmap = connAsset as Autodesk.Revit.Utility.Asset;
                        if (unifBitmap != null)
                        {
                            float RealWorldScaleX = 1.0f;
                            float RealWorldScaleY = 1.0f;

                            AssetPropertyDistance RWSC_X = unifBitmap["texture_RealWorldScaleX"] as AssetPropertyDistance;
                            if (RWSC_X != null)
                            {
                                float val = (float)RWSC_X.Value;
                                if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleX = val;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleX = val * 2.54f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleX = val * 30.48f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleX = val * 10.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleX = val * 100.0f;
                                }
                                else if (RWSC_X.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleX = val * 0.1f;
                                }
                            }

                            AssetPropertyDistance RWSC_Y = unifBitmap["texture_RealWorldScaleY"] as AssetPropertyDistance;
                            if (RWSC_Y != null)
                            {
                                float val = (float)RWSC_Y.Value;
                                if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                                {
                                    RealWorldScaleY = val;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                                {
                                    RealWorldScaleY = val * 2.54f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET)
                                {
                                    RealWorldScaleY = val * 30.48f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_DECIMETERS)
                                {
                                    RealWorldScaleY = val * 10.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_METERS)
                                {
                                    RealWorldScaleY = val * 100.0f;
                                }
                                else if (RWSC_Y.DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    RealWorldScaleY = val * 0.1f;
                                }
                            }
                            AssetProperty unifBitmapTmp = unifBitmap["unifiedbitmap_Bitmap"];
                            if (unifBitmapTmp != null)
                            {
                                AssetPropertyString unifBitmap_Bitmap = unifBitmapTmp as AssetPropertyString;
                                if (unifBitmap_Bitmap != null)
                                {
                                    string texttureFilename = unifBitmap_Bitmap.Value;

                                    string correctTextureFilename = getCorrectTextureFilename_2014(texttureFilename);
                                    if (isFilePresent(correctTextureFilename))
                                    {
                                        connHasTexture = true;

                                        // For example, a size of 600 millimeters becomes 60 cm and
                                        // gives 30.48 / 60 = 0.508.
                                        float scaleX = 30.48f / RealWorldScaleX;
                                        float scaleY = 30.48f / RealWorldScaleY;
                                        int matId = _currentMaterialId;

                                        _sceneHandlerDotNET.beginTextureMaterial(matId);
                                        _sceneHandlerDotNET.setDiffuseTexture(correctTextureFilename);
                                        _sceneHandlerDotNET.setDiffuseTextureScaleFactor(scaleX, scaleY);
                                        _sceneHandlerDotNET.setTintColor(tint_red, tint_green, tint_blue, tint_alpha);
                                        _sceneHandlerDotNET.endMaterial();

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    if (!(connHasTexture))
                    {
                        DoubleArray known_double_array2 = genericDiffuseCol.Value;
                        if (known_double_array2.Size == 4)
                        {
                            float red = (float)known_double_array2[0];
                            float green = (float)known_double_array2[1];
                            float blue = (float)known_double_array2[2];
                            float alpha = (float)known_double_array2[3];
                            int matId = _currentMaterialId;

                            _sceneHandlerDotNET.beginMaterial(matId);
                            _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                            _sceneHandlerDotNET.endMaterial();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleWallPaintSchema_2014(Autodesk.Revit.Utility.Asset theAsset,
                                                Autodesk.Revit.DB.Material theMaterial,
                                                Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // Wall paint never uses a texture. Only its color is read.
            AssetProperty wallPaintColor = theAsset["wallpaint_color"];
            if (wallPaintColor != null)
            {
                AssetPropertyDoubleArray4d wallPaintDiffuseCol = wallPaintColor as AssetPropertyDoubleArray4d;
                if (wallPaintDiffuseCol != null)
                {
                    DoubleArray known_double_array2 = wallPaintDiffuseCol.Value;
                    // Wall paint is color only and is accepted only with exactly four components.
                    if (known_double_array2.Size == 4)
                    {
                        float red = (float)known_double_array2[0];
                        float green = (float)known_double_array2[1];
                        float blue = (float)known_double_array2[2];
                        float alpha = (float)known_double_array2[3];
                        int matId = _currentMaterialId;

                        _sceneHandlerDotNET.beginMaterial(matId);
                        _sceneHandlerDotNET.setDiffuseColor(red, green, blue, alpha);
                        _sceneHandlerDotNET.endMaterial();
                        return true;
                    }
                    // Each failing check returns false on its own, and each leads to the same
                    // simple-color fallback in importMaterial_2014.
                    return false;
                }
                return false;
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private bool handleComplexMaterial_2014(Autodesk.Revit.DB.Material theMaterial,
                                                Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            string debug_handleComplexMaterial = "handleComplexMaterial_2014 \n";
            debug_handleComplexMaterial += "theMaterial.Name = " + theMaterial.Name + " \n";

            // The appearance asset element is looked up in the material's own document, so a
            // material from a linked model resolves its appearance there.
            Autodesk.Revit.DB.AppearanceAssetElement theMaterialAppearanceElem = theMaterial.Document.GetElement(theMaterial.AppearanceAssetId)
                                                                                 as Autodesk.Revit.DB.AppearanceAssetElement;
            // A material with no appearance asset element returns false and gets the simple color.
            if (theMaterialAppearanceElem == null)
                return false;

            // the rendering asset ...
            Autodesk.Revit.Utility.Asset theMaterialRenderingAsset = theMaterialAppearanceElem.GetRenderingAsset();
            if (theMaterialRenderingAsset == null)
                return false;

            // The schema name is read from BaseSchema. Assets without it are looked up again by
            // name in the library map, whose entries may carry the full schema.
            AssetProperty matRendAssPropBaseSchema = (AssetProperty)theMaterialRenderingAsset["BaseSchema"];
            bool isBaseSchema = false;
            
            if (matRendAssPropBaseSchema != null)
            {
                isBaseSchema = true;
            }
            else
            {
                // try to find asset associated to this rendering...
                string renderAssetName = theMaterialRenderingAsset.Name;
                // If the library entry also lacks BaseSchema, or no entry has this name, the
                // result is false and the simple color is used.
                if (_assetByNameMap.ContainsKey(renderAssetName))
                {
                    Autodesk.Revit.Utility.Asset matAssetRoot = null;
                    if (_assetByNameMap.TryGetValue(renderAssetName, out matAssetRoot))
                    {
                        // From here on the library asset replaces the rendering asset, so every
                        // property the handlers below read comes from it.
                        theMaterialRenderingAsset = matAssetRoot;
                        matRendAssPropBaseSchema = (AssetProperty)theMaterialRenderingAsset["BaseSchema"];
                        if (matRendAssPropBaseSchema != null)
                        {
                            isBaseSchema = true;
                        }
                    }
                }
            }

            if (isBaseSchema)
            {
                // assetProp_2015_Common is of type Autodesk.Revit.Utility.AssetProperty
                // anyways a string can be found...
                AssetPropertyString matRendAssPropBaseSchemaStr = matRendAssPropBaseSchema as AssetPropertyString;
                // A BaseSchema property that is not a string returns false.
                if (matRendAssPropBaseSchemaStr != null)
                {
                    // Schema names are compared exactly and case-sensitively against the list
                    // below.
                    string matSchemaName = matRendAssPropBaseSchemaStr.Value;

                    string debug_SchemaName = "matSchemaName=" + matSchemaName;

                    // Each known schema has its own handler. Schemas that return false, including
                    // the unhandled ones, fall back to the simple color material in
                    // importMaterial_2014.
                    if (matSchemaName == "WallPaintSchema")
                    {
                        return handleWallPaintSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "GenericSchema")
                    {
                        return handleGenericSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "MasonryCMUSchema")
                    {
                        return handleMasonryCMUSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "PlasticVinylSchema")
                    {
                        return handlePlasticVinylSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "CeramicSchema")
                    {
                        return handleCeramicSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "ConcreteSchema")
                    {
                        return handleConcreteSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "HardwoodSchema")
                    {
                        return handleHardwoodSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "GlazingSchema")
                    {
                        return handleGlazingSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "StoneSchema")
                    {
                        return handleStoneSchema_2014(theMaterialRenderingAsset, theMaterial, theMaterialNode);
                    }
                    else if (matSchemaName == "SolidGlassSchema")
                    {
                        // These four names return false directly, which gives the same result as
                        // any name not in the list.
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
                    return false;
                }
                return false;
            }
            return false;
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void handleSimpleMaterial_2014(Autodesk.Revit.DB.Material theMaterial,
                                               Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // If the material's own color is not valid, gray is used, whatever the material node's
            // color holds.
            bool isInvalid = false;
            if (!(theMaterial.Color.IsValid))
            {
                isInvalid = true;
                if (theMaterialNode.Color.IsValid)
                {
                    isInvalid = true;
                }
            }

            // there must be some problem 
            if (isInvalid)
            {
                // A material whose color is not valid gets a neutral gray, so the geometry still
                // renders.
                _sceneHandlerDotNET.beginMaterial(_currentMaterialId);
                _sceneHandlerDotNET.setDiffuseColor(0.5f, 0.5f, 0.5f, 1.0f);
                _sceneHandlerDotNET.endMaterial();
                return;
            }

            int matAndMatNode_MatId = _currentMaterialId;

            // The transparent flag is set between beginMaterial and endMaterial, which is why the
            // transparency test sits inside that pair.
            _sceneHandlerDotNET.beginMaterial(matAndMatNode_MatId);

            // source color ...not divided by 255 ... 
            float maxColorVal_1 = 255.0f;
            // Material colors come as 0–255 bytes and are scaled to the 0–1 range. For example,
            // 128 becomes about 0.502.
            float my_red = (theMaterial.Color.Red / maxColorVal_1);
            float my_green = (theMaterial.Color.Green / maxColorVal_1);
            float my_blue = (theMaterial.Color.Blue / maxColorVal_1);
            float my_alpha = 1.0f;

            // A transparency of 0 keeps alpha at 1 and leaves the transparent flag unset.
            int my_trasparency = theMaterial.Transparency;
            // Transparency is on a 0–100 scale and becomes alpha = (100 − t) / 100. For example,
            // 30 gives 0.7. Values over 100 are held at alpha 0.
            if (my_trasparency > 0)
            {
                float maxTransparencyVal = 100.0f;
                _sceneHandlerDotNET.setTransparent(true);
                int tmpAlpVal = 100 - my_trasparency;
                if (tmpAlpVal < 0)
                    tmpAlpVal = 0;
                my_alpha = (float)tmpAlpVal / maxTransparencyVal;
            }

            _sceneHandlerDotNET.setDiffuseColor(my_red, my_green, my_blue, my_alpha);
            _sceneHandlerDotNET.endMaterial();
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void importMaterial_2014(Autodesk.Revit.DB.Material theMaterial, Autodesk.Revit.DB.MaterialNode theMaterialNode)
        {
            // complex material needs the using of property manager ....
            if (!(handleComplexMaterial_2014(theMaterial, theMaterialNode)))
            {
                // The simple material is written only when no schema handler created one, so a
                // single call writes at most one material for the id.
                handleSimpleMaterial_2014(theMaterial, theMaterialNode);
            }
        }

        //---------------------------------------------------
        //---------------------------------------------------
        private void extractPropertySets(Autodesk.Revit.DB.Element theElement, bool isElementType)
        {
            if (theElement == null)
                return;

            // The UniqueId is attached only to instances. Types share theirs across many elements.
            if (!isElementType)
            {
                string uuid = theElement.UniqueId;
                // The UniqueId goes under a group and key of its own, apart from the parameter
                // groups below.
                _sceneHandlerDotNET.setStringProperty("UniqueId", "uuid", uuid);
            }

            // A null parameter map or iterator ends the extraction early, leaving at most the
            // UniqueId written.
            ParameterMap theMap = theElement.ParametersMap;
            if (theMap == null)
                return;

            ParameterMapIterator it = theMap.ForwardIterator();
            
            if (it == null)
                return;

            while (it.MoveNext())
            {
                // Entries that are not Parameters are skipped. The 'as' cast that follows is
                // checked for null again.
                if (!(it.Current is Autodesk.Revit.DB.Parameter))
                    continue;

                Autodesk.Revit.DB.Parameter param = it.Current as Autodesk.Revit.DB.Parameter;
                if (param == null)
                    continue;

                // Parameters are grouped by the display label of their parameter group, and each
                // value is keyed by the parameter name.
                string paramMapName = LabelUtils.GetLabelFor(param.Definition.ParameterGroup);
                string paramMapValue = param.Definition.Name;
                // HACK related to REVIT problem with parameter "magiQPD"
                if (paramMapValue == "magiQPD")
                    continue;


                // Only string, double and integer storage types are written. Parameters stored any
                // other way are passed over.
                if (param.StorageType == StorageType.String)
                {
                    // String parameters are written only when they are not empty, so empty values
                    // never show up in the viewer.
                    if (!string.IsNullOrEmpty(param.AsString()))
                    {
                        _sceneHandlerDotNET.setStringProperty(paramMapName, paramMapValue, param.AsString());
                    }
                }
                else if (param.StorageType == StorageType.Double)
                {
                    // Doubles are passed as they are stored internally, narrowed to float, with no
                    // unit conversion.
                    double paramValTmp = param.AsDouble();
                    // For example, a length stored internally as 10.0 feet is written as 10.0, not
                    // as 3.048 meters.
                    float paramVal = Convert.ToSingle(paramValTmp);
                    _sceneHandlerDotNET.setFloatProperty(paramMapName, paramMapValue, paramVal);
                }
                else if (param.StorageType == StorageType.Integer)
                {
                    // Yes/No parameters are stored as integers. 0 becomes false and any other
                    // value becomes true.
                    if (ParameterType.YesNo == param.Definition.ParameterType)
                    {
                        if (param.AsInteger() == 0)
                            _sceneHandlerDotNET.setBoolProperty(paramMapName, paramMapValue, false);
                        else
                            _sceneHandlerDotNET.setBoolProperty(paramMapName, paramMapValue, true);
                    }
                    else
                    {
                        // Other integer parameters are written with their raw stored value.
                        int paramVal = param.AsInteger();
                        _sceneHandlerDotNET.setIntProperty(paramMapName, paramMapValue, paramVal);
                    }
                }
            } // it.MoveNext()
        }

        //---------------------------------------------------
        //---------------------------------------------------
        
        //------------------------------------------------------
        public bool Start()
        {
            // Returning true lets the export go ahead. All setup has already been done in the
            // constructor.
            return true;
        }

        //------------------------------------------------------
        public void Finish()
        {
            // Every texture name that could not be resolved during the export is shown once, in
            // one message, at the end.
            if (_missingTexturesList.Count > 0)
            {
                // Names are joined one per line in the set's enumeration order, then shown in one
                // box under a fixed caption.
                string str = "";
                foreach (string name in _missingTexturesList)
                {
                    str += name;
                    str += " \n";
                }
                FlexibleMessageBox.Show(str,"Missing textures");
            }
        }

        //------------------------------------------------------
        public bool IsCanceled()
        {
            // This always returns false, so the export runs to the end of the view.
            return false;
        }

        //------------------------------------------------------
        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Proceed walks everything in the view. The view node itself is not read.
            return RenderNodeAction.Proceed;
        }

        //------------------------------------------------------
        public void OnViewEnd(ElementId elementId)
        {
            return;
        }

        //------------------------------------------------------
        public void OnElementEnd(ElementId elementId) // 3D
        {
            // These per-element mesh options are cleared at every element end, so they never carry
            // over to the next element.
            _flipVerticalSiteMesh = false;
            _createTwoSidedMesh = false;

            // close group element if it is open
            if (_isProcessingMesh)
            {
                // Closing here makes each element one scene object. The face counter is reset so
                // that the next mesh starts again at 0.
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
                // The flag is cleared before the quad is built, so a decal whose quad cannot be
                // made is not tried again at a later element.
                _isProcessingDecal = false;

                // At element end, a decal element's four boundary lines are turned into a textured
                // quad. This only works if its material was registered under the element id.
                Element elem = getCurrentElement();
                if (elem != null)
                {
                    // vertices lists 4 XYZ values representing a quad
                    IList<XYZ> quadVertices = new List<XYZ>();
                    // normal vector representing plane orientation
                    Autodesk.Revit.DB.XYZ normal = new Autodesk.Revit.DB.XYZ();
                    
                    if (extractLineGeometryFromDecalElement(elem, ref quadVertices, ref normal))
                    {
                        // createDecalGeometry returns false when no decal material exists under
                        // the element id, and the element then leaves no quad.
                        createDecalGeometry(elem, quadVertices, normal);
                    }
                }
            }
            
            // finish
            Element elem_test = getCurrentElement();
            // A link instance ends here, so its document is popped before the element itself is.
            if (elem_test is RevitLinkInstance)
            {
                popDocument();
            }

            // Element and element id are pushed as a pair and popped as a pair, so their tops keep
            // describing the same element.
            popElement();
            popElementId();

            // When single-material mode is on, the furniture state is reset at every element end
            // so that the next element picks its own material.
            if (_useSingleMatPerFurniture)
            {
                _isProcessingFurniture = false;
                _hasChoosenSingleMatForThisFurniture = false;
            }
        }

        //------------------------------------------------------
        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            // An instance begun while another is still open is a nested one. Its transform is
            // pushed so OnPolymesh can move its points into the outer instance's space. No new
            // prototype or scene object is started for it.
            if (_isProcessingInstance)
            {
                _isInsideNestedInstance = true;
                // This push must pair with a pop in OnInstanceEnd. Otherwise later nested geometry
                // would be moved by a stale transform.
                _instanceMatrixStack.PushTransform(node.GetTransform());

                // The nested symbol id is pushed as well, so OnRPC inside a nested instance sees
                // the nested symbol and not the outer one.
                int symbId = node.GetSymbolId().IntegerValue;
                pushInstanceNodeSymbolId(symbId);

                // Proceed walks the nested content, and its polymeshes go into the outer
                // instance's open mesh.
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

            _isProcessingInstance = true;
            
            bool extractedMesh = false;
            bool hasSolid = false;
            // An element must be on the stack when an instance begins, since its geometry is read
            // here without a null check.
            Element curElement = getCurrentElement();
            // The geometry options come from the application held by
            // RevitGLApp.revitUIApplication.
            Options opt = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            opt.View = _the3DViewToExport;

            // The element's geometry in the exported view is scanned for any Solid. An element
            // with one is exported as its own mesh placed by matrix, not as a shared prototype.
            GeometryElement geomElem = curElement.get_Geometry(opt);
            if (null != geomElem)
            {
                IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is Solid)
                    {
                        hasSolid = true;
                        break;
                    }
                }
            }

            // The symbol id is the integer value of the instance's type id, and it is one half of
            // the prototype key.
            int symbolId = node.GetSymbolId().IntegerValue;

            // Prototypes are keyed by document title plus symbol id. The same symbol id in a
            // linked document therefore gets its own prototype.
            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
            {
                // A symbol with no stored prototype yet is walked, so that its meshes can be
                // stored as its prototype in OnInstanceEnd.
                extractedMesh = true;
            }

            // Having a solid forces mesh extraction even if a prototype already exists, so this
            // element's geometry is written out on its own.
            if (hasSolid)
            {
                _isMakingUniqueInstance = true;
                extractedMesh = true;
            }

            // set instanceNode symbolId and push it in stack
            pushInstanceNodeSymbolId(symbolId);

            if (extractedMesh)
            {
                return RenderNodeAction.Proceed;
            }
            else
            {
                // With Skip, no geometry is walked for this instance, but OnInstanceEnd still
                // runs. There it places a copy of the existing prototype.
                return RenderNodeAction.Skip;
            }
        }

        //------------------------------------------------------
        public void OnInstanceEnd(InstanceNode node)
        {
            // Nested instances only unwind the transform and symbol-id stacks. The outer
            // instance's mesh stays open until the outer OnInstanceEnd.
            if (_isInsideNestedInstance)
            {
                // when to be done with nested ??
                // when the stack size is 1 ??
                if (_instanceMatrixStack.StackSize() == 1)
                {
                    // With one transform left, this is the outermost nested instance ending.
                    // Nesting ends, and later polymeshes use untransformed points again.
                    _instanceMatrixStack.PopTransform();
                    popInstanceNodeSymbolId();
                    _isInsideNestedInstance = false;
                    return;
                }
                else if (_instanceMatrixStack.StackSize() > 1)
                {
                    // Deeper levels drop only their own transform, which leaves the enclosing
                    // nested transform on top for the rest of its content.
                    _instanceMatrixStack.PopTransform();
                    popInstanceNodeSymbolId();
                    return;
                }
            }

            // A unique instance was begun because the element has a solid. Its mesh is closed and
            // given the instance transform directly instead of being stored as a prototype.
            if (_isMakingUniqueInstance)
            {
                // The open mesh is closed and given the instance transform through setMatrix, so
                // it becomes one placed scene object and no prototype is stored.
                if (_isProcessingMesh)
                {
                    // For example, a transform whose origin is at (10, 0, 0) feet puts the object
                    // 3.048 m along X.
                    Transform transf = node.GetTransform();
                    XYZ basisX = transf.get_Basis(0);
                    XYZ basisY = transf.get_Basis(1);
                    XYZ basisZ = transf.get_Basis(2);
                    XYZ origin = transf.Origin;

                    _sceneHandlerDotNET.endTriangleMesh();
                    _currentFaceId = 0;

                    // Only the origin is scaled from feet to meters. The basis vectors are copied
                    // as they are, because the vertices were already converted when they were
                    // added.
                    _sceneHandlerDotNET.setMatrix(
                            (float)basisX.X, (float)basisX.Y, (float)basisX.Z, 0.0f,
                            (float)basisY.X, (float)basisY.Y, (float)basisY.Z, 0.0f,
                            (float)basisZ.X, (float)basisZ.Y, (float)basisZ.Z, 0.0f,
                            0.3048f * (float)origin.X,
                            0.3048f * (float)origin.Y,
                            0.3048f * (float)origin.Z,
                            1.0f);
                    
                    _sceneHandlerDotNET.endSceneObject();
                    _isProcessingMesh = false;
                }
                // The symbol id is popped even when no mesh was open, so the stack stays balanced.
                popInstanceNodeSymbolId();
                _isProcessingInstance = false;
                _isMakingUniqueInstance = false;
                
            }
            else
            {
                // On the prototype path, a mesh still open here is the first extraction of this
                // symbol. It is stored under document title and symbol id so that later instances
                // can reuse it.
                int symbolId = node.GetSymbolId().IntegerValue;
                if (_isProcessingMesh)
                {
                    _sceneHandlerDotNET.endTriangleMesh();
                    _currentFaceId = 0;
                    
                    // Only the first extraction of a symbol stores a prototype. A skipped instance
                    // reaches this point with no open mesh.
                    _sceneHandlerDotNET.endSceneObjectAsPrototype(getCurrentDocument().Title, symbolId);
                    _isProcessingMesh = false;
                }
                popInstanceNodeSymbolId();

                // RPC CODE STARTS .....
                bool isRPC_Tree = false;
                // The enclosing element is still on top of the stack here, because OnElementEnd
                // pops it later.
                Element peachesElem = getCurrentElement();
                if (peachesElem != null)
                {
                    // An instance counts as a plant billboard only when it is in the Planting
                    // category and its family name contains "RPC". Such instances are placed with
                    // a random rotation.
                    if (peachesElem.Category.Name == "Planting")
                    {
                        // For example, a Planting family named "RPC Oak" counts as a billboard,
                        // while one named "Oak" does not.
                        FamilyInstance famInst = peachesElem as FamilyInstance;
                        if (famInst != null)
                        {
                            FamilySymbol famSymb = famInst.Symbol;
                            if (famSymb != null)
                            {
                                Family fam = famSymb.Family;
                                if (fam != null)
                                {
                                    if (fam.Name.Contains("RPC"))
                                    {
                                        isRPC_Tree = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // This check is true both for the prototype just created and for a skipped
                // instance whose prototype already existed. So every instance of the symbol gets
                // placed.
                if (_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
                {
                    Transform transf = node.GetTransform();
                    XYZ basisX = transf.get_Basis(0);
                    XYZ basisY = transf.get_Basis(1);
                    XYZ basisZ = transf.get_Basis(2);
                    XYZ origin = transf.Origin;

                    // An empty name and category are sent when no element is on the stack.
                    string elemName = "";
                    string elemCategory = "";

                    if (peachesElem != null)
                    {
                        elemName = peachesElem.Name;
                        elemCategory = peachesElem.Category.Name;
                    }


                    // Properties must be set between beginInstance and endInstance so that they
                    // attach to this placed instance.
                    _sceneHandlerDotNET.beginInstance(0, getCurrentDocument().Title, symbolId, elemName, elemCategory);
                    // The property sets of every placed instance are attached here, so instances
                    // that share one prototype still carry their own values.
                    if (_extractPropertySets)
                    {
                        extractPropertySets(peachesElem, false);
                        // Type parameters are read from the current document, since an instance
                        // inside a link has its type id in the linked document.
                        Element rfaTypeElem = getCurrentDocument().GetElement(peachesElem.GetTypeId());
                        // A type id that does not resolve gives null, and extractPropertySets then
                        // returns at once.
                        extractPropertySets(rfaTypeElem, true);

                        // Category names are compared as literal strings, so only these exact
                        // names get the internal pipe flags.
                        if ((elemCategory == "Ducts") || (elemCategory == "Pipes"))
                        {
                            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true);
                        }
                        else if ((elemCategory == "Duct Insulations") || (elemCategory == "Pipe Insulations"))
                        {
                            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true);
                        }
                    }

                    if (isRPC_Tree)
                    {
                        // Planting instances flagged above use setInstanceMatrixRandomRot. All
                        // others use setInstanceMatrix with the same sixteen values.
                        _sceneHandlerDotNET.setInstanceMatrixRandomRot(
                                (float)basisX.X, (float)basisX.Y, (float)basisX.Z, 0.0f,
                                (float)basisY.X, (float)basisY.Y, (float)basisY.Z, 0.0f,
                                (float)basisZ.X, (float)basisZ.Y, (float)basisZ.Z, 0.0f,
                                0.30480000f * (float)origin.X, 
                                0.30480000f * (float)origin.Y, 
                                0.30480000f * (float)origin.Z,
                                1.0f);
                    }


                    else
                    {
                        _sceneHandlerDotNET.setInstanceMatrix(
                                (float)basisX.X, (float)basisX.Y, (float)basisX.Z, 0.0f,
                                (float)basisY.X, (float)basisY.Y, (float)basisY.Z, 0.0f,
                                (float)basisZ.X, (float)basisZ.Y, (float)basisZ.Z, 0.0f,
                                0.30480000f * (float)origin.X, 
                                0.30480000f * (float)origin.Y, 
                                0.30480000f * (float)origin.Z,
                                1.0f);
                    }

                    // endInstance closes the pair that beginInstance opened above, after the
                    // properties and the matrix are set.
                    _sceneHandlerDotNET.endInstance();
                }

                // The top-level flag is cleared last, so the next OnInstanceBegin is treated as a
                // new top-level instance.
                _isProcessingInstance = false;
            }
        }

        //------------------------------------------------------
        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            // A link is walked only the first time its symbol appears in the current document.
            // Later links of the same type skip their content and are only placed in OnLinkEnd.
            bool extractedMesh = false;
            
            int symbolId = node.GetSymbolId().IntegerValue;
            // The key is the title of getCurrentDocument() at this point. OnLinkEnd must build the
            // same key for the prototype test to match.
            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
            {
                extractedMesh = true;

                // if transform has reflection ...
                Transform transf = node.GetTransform();
                // The reflection flag is set only when the link's content is actually walked.
                // OnPolymesh uses it to flip normals and winding for everything inside.
                if ((transf != null) && transf.HasReflection)
                {
                    _linkTransformationHasReflection = true;
                }
            }

            if (extractedMesh)
            {
                // beginLinkObject opens the container that OnLinkEnd closes with
                // endLinkObjectAsPrototype.
                _sceneHandlerDotNET.beginLinkObject(0);
                return RenderNodeAction.Proceed;
            }
            else
            {
                // With Skip, the reflection flag stays unset and nothing inside is walked, but
                // OnLinkEnd still places this link.
                return RenderNodeAction.Skip;
            }
        }

        //------------------------------------------------------
        public void OnLinkEnd(LinkNode node)
        {
            // The flag is cleared first so that geometry after the link is not flipped.
            _linkTransformationHasReflection = false;
            int symbolId = node.GetSymbolId().IntegerValue;
            // This test matches OnLinkBegin. Since the prototype is stored only here, the test is
            // still true at the end of the first visit and false for later links of the same type.
            if (!_sceneHandlerDotNET.hasPrototypeById(getCurrentDocument().Title, symbolId))
            {
                string linkName = "";
                // The link type is looked up in the main document, because the link symbol belongs
                // to the host model.
                RevitLinkType linkType = m_doc.GetElement(node.GetSymbolId()) as RevitLinkType;
                if (linkType != null)
                {
                    linkName = linkType.Name;
                }

                // The link content becomes a prototype under the same title and symbol id that
                // OnLinkBegin tested.
                _sceneHandlerDotNET.endLinkObjectAsPrototype(getCurrentDocument().Title, symbolId, linkName);
            }

            // This transform places the link. Unlike instances, links get no random rotation and
            // no property sets here.
            Transform transf = node.GetTransform();
            
            XYZ basisX = transf.get_Basis(0);
            XYZ basisY = transf.get_Basis(1);
            XYZ basisZ = transf.get_Basis(2);
            XYZ origin = transf.Origin;

            string elemName = "";
            string elemCategory = "";

            Element link = getCurrentElement();
            if (link != null)
            {
                elemName = link.Name;
                elemCategory = link.Category.Name;
            }

            // Every link, first or repeated, gets a placed instance with its own transform. As
            // with instances, only the origin is scaled from feet to meters.
            _sceneHandlerDotNET.beginLinkInstance(0, getCurrentDocument().Title, symbolId, elemName, elemCategory);
            _sceneHandlerDotNET.setLinkInstanceMatrix(
                (float)basisX.X, (float)basisX.Y, (float)basisX.Z, 0.0f,
                (float)basisY.X, (float)basisY.Y, (float)basisY.Z, 0.0f,
                (float)basisZ.X, (float)basisZ.Y, (float)basisZ.Z, 0.0f,
                0.30480000f * (float)origin.X, 
                0.30480000f * (float)origin.Y, 
                0.30480000f * (float)origin.Z, 
                1.0f);
            _sceneHandlerDotNET.endLinkInstance();
        }

        //------------------------------------------------------
        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            // A decal material found in OnMaterial sets this flag. The next face, which carries
            // the decal, is skipped once and the flag is cleared, so only that one face is
            // dropped.
            if (_skipFaceDueToDecal && _supportDecals)
            {
                _skipFaceDueToDecal = false;
                return RenderNodeAction.Skip;
            }
            else
            {
                return RenderNodeAction.Proceed;
            }
        }

        //------------------------------------------------------
        public void OnFaceEnd(FaceNode node)
        {
            return;
        }

        //------------------------------------------------------
        public void OnLight(LightNode node)
        {
            // Lights are not exported.
            return;
        }

        //------------------------------------------------------
        public void OnRPC(RPCNode node)
        {
            // Content nodes are turned only into plant billboards. Without a current element,
            // nothing is made.
            Element curElem = getCurrentElement();
            if (curElem == null)
                return;

            // Billboards are made only for Planting and Generic Models. Entourage, People and
            // Vehicles content is dropped.
            if (curElem.Category.Name == "Entourage")
                return;
            if (curElem.Category.Name == "People")
                return;
            if (curElem.Category.Name == "Vehicles")
                return;
            // For example, a Generic Models element with content passes this test, while a
            // Furniture element returns here.
            if ((curElem.Category.Name != "Planting") && (curElem.Category.Name != "Generic Models"))
                return;

            // The symbol id comes from the stack filled in OnInstanceBegin. An RPC node outside
            // any instance gets -1 and is ignored.
            int symbolId = getCurrentInstanceNodeSymbolId();
            if (symbolId < 0)
                return;

            // need some bounding box computation ...
            SimpleBoundingBox my_bbox = new SimpleBoundingBox();
            // The box is in meters and in the symbol's own space, as computeBBForRPCFamilyInstance
            // builds it. When it cannot be built, no billboard is made.
            bool bbBoxIsComputed = computeBBForRPCFamilyInstance(curElem, my_bbox);
            if (!bbBoxIsComputed)
                return;

            // The node is used as a ContentNode to reach its local asset, whose name is the key
            // into the library map.
            ContentNode cNode = node as ContentNode;
            Autodesk.Revit.Utility.Asset assetLocal = cNode.GetAsset();
            Autodesk.Revit.Utility.Asset assetGlobal = null;

            string assetName = assetLocal.Name;
            // The local content asset is matched by name to the asset found in the library map.
            // Only that asset carries the keyword that gives the texture name.
            if (_RPC_assetByNameMap.ContainsKey(assetName))
            {
                Autodesk.Revit.Utility.Asset tmpAsset = null;
                if (_RPC_assetByNameMap.TryGetValue(assetName, out tmpAsset))
                {
                    assetGlobal = tmpAsset;
                }
            }

            // try to use texture from asset library path ..

            string textureFilename = getRPCTreeTextureFilename(assetLocal, assetGlobal);

            // TEXTURE from map
            int texture_ID = 0;
            // Billboard materials are created once per texture filename and then reused by id for
            // every plant that shares that texture.
            if (_RPC_Texture_ID_Map.ContainsKey(textureFilename))
            {
                int tmpID = 0;
                if (_RPC_Texture_ID_Map.TryGetValue(textureFilename, out tmpID))
                {
                    texture_ID = tmpID;
                }
            }
            else
            {
                // createRPCTreeMaterial is called only for a texture name not yet in the map, and
                // the id it returns is cached for later plants.
                texture_ID = _sceneHandlerDotNET.createRPCTreeMaterial(textureFilename);
                _RPC_Texture_ID_Map.Add(textureFilename, texture_ID);
            }

            // The billboard width is the larger of the X and Y extents. For example, a box 2 m by
            // 3 m by 6 m gives width 3 and height 6.
            float my_width = (my_bbox._maxX - my_bbox._minX);
            float my_depth = (my_bbox._maxY - my_bbox._minY);
            float my_height = my_bbox._maxZ - my_bbox._minZ;

            if (my_depth > my_width)
            {
                my_width = my_depth;
            }

            // The billboard is registered as the prototype for this symbol, so OnInstanceEnd
            // places it through the same prototype path as meshes.
            _sceneHandlerDotNET.createRPCTreePrototype(getCurrentDocument().Title, symbolId, my_width, my_height, texture_ID);
        }
        //------------------------------------------------------
        public void OnDaylightPortal(DaylightPortalNode node)
        {
            // Daylight portals are not exported.
            return;
        }

        //------------------------------------------------------
        // The scene holds one material per id, while each linked document numbers its own. A
        // material keeps its Revit id unless a material of another document holds it already;
        // then it gets a negative id of its own.
        int getSceneMaterialId(Autodesk.Revit.DB.Material theMaterial)
        {
            // For example, material 5 of a document titled Host keeps 5. Material 5 of a document
            // titled LinkA then finds 5 taken and, with one entry already in the map, gets -2.
            string key = theMaterial.Document.Title + "/" + theMaterial.Id.IntegerValue.ToString();
            int sceneMatId;
            // A key seen before returns its stored id at once, so each document and material pair
            // maps to one scene id for the whole export.
            if (!_sceneMaterialIdMap.TryGetValue(key, out sceneMatId))
            {
                sceneMatId = theMaterial.Id.IntegerValue;
                if (_sceneMaterialIdMap.ContainsValue(sceneMatId))
                {
                    // The map's count grows with every new key, so each negative id given here
                    // differs from all earlier ones and from the positive Revit ids.
                    sceneMatId = -(_sceneMaterialIdMap.Count + 1);
                }
                _sceneMaterialIdMap[key] = sceneMatId;
            }
            return sceneMatId;
        }

        //------------------------------------------------------
        public void OnMaterial(MaterialNode node)
        {
            // In single-material mode, the first material seen for a furniture element is kept for
            // all its geometry, and later material nodes are ignored until OnElementEnd.
            if (_useSingleMatPerFurniture && _isProcessingFurniture && _hasChoosenSingleMatForThisFurniture)
            {
                return;
            }


            // DECALS ....
            if (_supportDecals)
            {
                // A decal appearance is turned into a texture material keyed by the decal element
                // id. The face itself is skipped, and the decal is drawn as a separate quad at
                // element end.
                if (node.HasOverriddenAppearance)
                {
                    // extractDecalMaterial returns false for anything that is not a new decal
                    // material. Because the result is assigned, such a material also clears a skip
                    // that was still pending.
                    bool isDecalMat = extractDecalMaterial(node.GetAppearanceOverride());
                    _skipFaceDueToDecal = isDecalMat;

                }
            }

            // NORMAL MATERIALS ... 
            if (node.MaterialId == ElementId.InvalidElementId)
            {
                // An invalid material id maps to scene material 0, and no material is imported for
                // it.
                _currentMaterialId = 0;
            }
            else
            {
                // The material is looked up in the current document first and in the main
                // document only after that. An id present in both resolves to the current document's material.
                Autodesk.Revit.DB.Material newMaterial = getCurrentDocument().GetElement(node.MaterialId) as Autodesk.Revit.DB.Material;
                if (newMaterial == null)
                {
                    newMaterial = m_doc.GetElement(node.MaterialId) as Autodesk.Revit.DB.Material;
                }
                if (newMaterial != null)
                {
                    int matIdFromMat = getSceneMaterialId(newMaterial);
                    // If the material is unchanged, the method returns here, so the
                    // single-material flag below is not set on this path.
                    if (matIdFromMat == _currentMaterialId)
                    {
                        return;
                    }
                    else
                    {
                        _currentMaterialId = matIdFromMat;
                        // Each material is imported at most once per export. The scene handler is
                        // asked whether it already holds the id.
                        if (!_sceneHandlerDotNET.hasMaterialById(_currentMaterialId))
                        {
                            importMaterial_2014(newMaterial, node);
                        }
                    }
                }
                else
                {
                    // An id that does not resolve to a Material in either document falls back to
                    // material 0.
                    _currentMaterialId = 0;
                }
            }

            if (_useSingleMatPerFurniture && _isProcessingFurniture)
            {
                _hasChoosenSingleMatForThisFurniture = true;
            }
        }

        //------------------------------------------------------
        public void OnPolymesh(PolymeshTopology node)
        {
            // The counter is bumped once per polymesh. When a new mesh opens, it is reset to 0
            // below, so the first polymesh of an element is tagged 0 and later ones 1, 2 and so
            // on.
            _currentFaceId++;
            // Only the first polymesh of an element or instance opens a scene object and triangle
            // mesh. Later polymeshes append to it until OnElementEnd or OnInstanceEnd closes it.
            if (!_isProcessingMesh)
            {
                // The name and category label the scene object. Both stay empty when there is no
                // current element.
                string elemName = "";
                string elemCategory = "";
                Element currElem = getCurrentElement();
                if (currElem != null)
                {
                    elemName = currElem.Name;
                    elemCategory = currElem.Category.Name;
                }
                
                _sceneHandlerDotNET.beginSceneObject(0, elemName, elemCategory);
                // Properties are attached here only for plain elements and unique instances. For
                // other instances, they are attached to the placed instance in OnInstanceEnd, so
                // that a shared prototype does not carry one element's values.
                if ((!_isProcessingInstance || _isMakingUniqueInstance) && _extractPropertySets)
                {
                    // currElem is used here for its type id, so property extraction needs a
                    // current element.
                    extractPropertySets(currElem, false);
                    Element rfaTypeElem = getCurrentDocument().GetElement(currElem.GetTypeId());
                    extractPropertySets(rfaTypeElem, true);
                    
                    if ((elemCategory == "Ducts") || (elemCategory == "Pipes"))
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipe", true);
                    }
                    else if ((elemCategory == "Duct Insulations") || (elemCategory == "Pipe Insulations"))
                    {
                        _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsPipeInsulation", true);
                    }
                }

                _sceneHandlerDotNET.beginTriangleMesh();
                _currentFaceId = 0;
                _isProcessingMesh = true;
            }
            int num_facets = node.NumberOfFacets;
            int num_points = node.NumberOfPoints;
            int num_normals = node.NumberOfNormals;
            // num_uvs decides below whether texture coordinates are added at all.
            int num_uvs = node.NumberOfUVs;
            // This must be read before any addVertex call below. Read afterwards, it would include
            // this polymesh's own points and every index would land past them.
            int offset = _sceneHandlerDotNET.getVertexArraySizeForMaterialId(_currentMaterialId);

            // check for link instances transform reflection ...
            bool hasRef = false;
            if (_linkTransformationHasReflection)
            {
                hasRef = true;
            }

            // read vertices
            foreach (XYZ point in node.GetPoints())
            {
                // Inside a nested instance, the points arrive in the nested symbol's space and are
                // moved by the top of the transform stack. Outside one, they are used as given.
                // Either way, feet are turned into meters only after the transform.
                if (_isInsideNestedInstance)
                {
                    // For example, a nested point at (1, 0, 0) feet moved by a transform with
                    // origin (2, 0, 0) feet becomes 3 feet, stored as 0.9144 m.
                    Transform currTransform = _instanceMatrixStack.GetCurrentTransform();
                    XYZ tmpP = currTransform.OfPoint(point);
                    _sceneHandlerDotNET.addVertex(_currentMaterialId,
                                                  0.30480000f * (float)tmpP.X,
                                                  0.30480000f * (float)tmpP.Y,
                                                  0.30480000f * (float)tmpP.Z,
                                                  _currentFaceId);
                }
                else
                {
                    // The placement of top-level instances and links is not applied here. It comes
                    // from the matrices set in OnInstanceEnd and OnLinkEnd.
                    _sceneHandlerDotNET.addVertex(_currentMaterialId,
                                                  0.30480000f * (float)point.X,
                                                  0.30480000f * (float)point.Y,
                                                  0.30480000f * (float)point.Z,
                                                  _currentFaceId);
                }
            }

            // Texture coordinates are added only when the polymesh has them. The texture
            // coordinate array for a material can therefore hold fewer entries than its vertex
            // array.
            if (num_uvs > 0)
            {
                foreach (UV uv in node.GetUVs())
                {
                    // U and V are passed unchanged. Texture scale is set on the material through
                    // setDiffuseTextureScaleFactor, not here.
                    _sceneHandlerDotNET.addTexCoord(_currentMaterialId, (float)uv.U, (float)uv.V);
                }
            }
            
            DistributionOfNormals disNor = node.DistributionOfNormals;
            switch (disNor)
            {
                case DistributionOfNormals.AtEachPoint:
                    {
                        // Per-point normals are used as given, without normalizing, unlike the
                        // one-per-face case below.
                        foreach (XYZ normal in node.GetNormals())
                        {
                            XYZ tmpN = normal;
                            if (hasRef)
                            {
                                // Under a reflecting link transform, each normal is negated so
                                // that it still agrees with the swapped facet winding below.
                                tmpN = tmpN.Multiply(-1.0);
                            }

                            if (_isInsideNestedInstance)
                            {
                                Transform currTransform = _instanceMatrixStack.GetCurrentTransform();
                                // Normals go through OfVector, not OfPoint, so the translation
                                // part of the nested transform is never added to a direction.
                                tmpN = currTransform.OfVector(tmpN);
                            }

                            _sceneHandlerDotNET.addNormal(_currentMaterialId,
                                                         (float)tmpN.X,
                                                         (float)tmpN.Y,
                                                         (float)tmpN.Z);
                        }
                        break;
                    }
                case DistributionOfNormals.OnePerFace:
                    {
                        // The single normal is normalized before any flip or transform is applied.
                        XYZ normal = node.GetNormal(0).Normalize();
                        
                        if (hasRef)
                        {
                            normal = normal.Multiply(-1.0);
                        }

                        if (_isInsideNestedInstance)
                        {
                            Transform currTransformB = _instanceMatrixStack.GetCurrentTransform();
                            normal = currTransformB.OfVector(normal);
                        }

                        // There is only one normal for the whole polymesh, so it is repeated once
                        // per point. This keeps the normal count equal to the vertex count, as
                        // with the per-point case.
                        for (int iii = 0; iii < node.NumberOfPoints; ++iii)
                        {
                            _sceneHandlerDotNET.addNormal(_currentMaterialId,
                                                         (float)normal.X,
                                                         (float)normal.Y,
                                                         (float)normal.Z);
                        }
                        break;
                    }
                // These are placeholder normals, one per point, so the counts line up. The real
                // per-facet normals are written over them in the facet loop once each facet's
                // indices are known.
                case DistributionOfNormals.OnEachFacet:
                    {
                        XYZ normal = new XYZ(0.0, 0.0, 1.0);

                        for (int iii = 0; iii < node.NumberOfPoints; ++iii)
                        {
                            _sceneHandlerDotNET.addNormal(_currentMaterialId,
                                                         (float)normal.X,
                                                         (float)normal.Y,
                                                         (float)normal.Z);
                        }

                        break;
                    }
            }

            // flag marks the per-facet case, in which the facet loop overwrites the placeholder
            // normals added above.
            bool flag = false;
            if (node.DistributionOfNormals == DistributionOfNormals.OnEachFacet)
            {
                flag = true;
            }
            // facetcount is the index of the current facet, and in the per-facet case it selects
            // that facet's normal.
            int facetcount = 0;
            foreach (PolymeshFacet facet in node.GetFacets())
            {
                // Facet indices are local to this polymesh, but vertices for the same material
                // keep going into one shared array. Shifting by the array size taken before the
                // points were added keeps them pointing at this polymesh's vertices. For example,
                // if 120 vertices already exist for the material, facet index 0 becomes 120.
                int v1 = facet.V1 + offset;
                int v2 = facet.V2 + offset;
                int v3 = facet.V3 + offset;
                // A reflecting link transform reverses handedness, so swapping the second and
                // third index restores the winding the viewer expects. This matches the normal
                // flips applied under the same flag.
                if (hasRef)
                {
                    v2 = facet.V3 + offset;
                    v3 = facet.V2 + offset;
                }


                // The indices go to the current material's index list, three per facet, in the
                // possibly swapped order.
                _sceneHandlerDotNET.addIndex(_currentMaterialId, v1);
                _sceneHandlerDotNET.addIndex(_currentMaterialId, v2);
                _sceneHandlerDotNET.addIndex(_currentMaterialId, v3);

                // In per-facet mode, the facet normal is written onto all three of its vertices. A
                // vertex shared by several facets keeps the normal of the last facet that touches
                // it.
                if (flag)
                {
                    // The facet normal is used as given, without normalizing.
                    XYZ normal = node.GetNormal(facetcount);
                    if (hasRef)
                    {
                        normal = normal.Multiply(-1.0);
                    }

                    if (_isInsideNestedInstance)
                    {
                        Transform currTransform = _instanceMatrixStack.GetCurrentTransform();
                        normal = currTransform.OfVector(normal);
                    }

                    // The positions passed here already include the material offset, so they
                    // address the shared per-material array, not this polymesh alone.
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, v1, (float)normal.X, (float)normal.Y, (float)normal.Z);
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, v2, (float)normal.X, (float)normal.Y, (float)normal.Z);
                    _sceneHandlerDotNET.updateNormalAtPos(_currentMaterialId, v3, (float)normal.X, (float)normal.Y, (float)normal.Z);
                }

                facetcount += 1;
            }
        }

        //------------------------------------------------------
        private bool createDecalGeometry(Element elem, IList<XYZ> quadVertices, XYZ normal)
        {
            // The decal element id is also the material id, matching the id under which
            // extractDecalMaterial created the decal material.
            int materialId = elem.Id.IntegerValue;
            // Without a decal material registered under this element id, no quad is created and
            // the caller goes on.
            if (!_sceneHandlerDotNET.hasMaterialById(materialId))
                return false;

            string elemName = "";
            string elemCategory = "Decal";
            if (elem != null)
            {
                elemName = elem.Name;
            }

            // The caller must supply exactly four vertices in the order built by
            // extractLineGeometryFromDecalElement.
            XYZ v0 = quadVertices[0];
            XYZ v1 = quadVertices[1];
            XYZ v2 = quadVertices[2];
            XYZ v3 = quadVertices[3];

            // The quad is its own scene object with category Decal, so it is not merged into the
            // host element's mesh.
            _sceneHandlerDotNET.beginSceneObject(0, elemName, elemCategory);
            _sceneHandlerDotNET.beginTriangleMesh();
            // Each vertex is followed by its normal and its texture coordinate, so the three
            // arrays for the material stay in step.
            _currentFaceId = 0;
            //
            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v0.X), (0.30480000f * (float)v0.Y), (0.30480000f * (float)v0.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            // The corners map to (0,0), (1,0), (1,1) and (0,1), so the texture covers the quad
            // exactly once.
            _sceneHandlerDotNET.addTexCoord(materialId, 0.0f, 0.0f);
            
            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v1.X), (0.30480000f * (float)v1.Y), (0.30480000f * (float)v1.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(materialId, 1.0f, 0.0f);
            
            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v2.X), (0.30480000f * (float)v2.Y), (0.30480000f * (float)v2.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(materialId, 1.0f, 1.0f);

            // The quad is sent as two unindexed triangles, 0-1-2 and 0-2-3, so vertices 0 and 2
            // are repeated with the same texture coordinates.
            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v0.X), (0.30480000f * (float)v0.Y), (0.30480000f * (float)v0.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(materialId, 0.0f, 0.0f);

            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v2.X), (0.30480000f * (float)v2.Y), (0.30480000f * (float)v2.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(materialId, 1.0f, 1.0f);

            _sceneHandlerDotNET.addVertex(materialId, (0.30480000f * (float)v3.X), (0.30480000f * (float)v3.Y), (0.30480000f * (float)v3.Z));
            _sceneHandlerDotNET.addNormal(materialId, (float)normal.X, (float)normal.Y, (float)normal.Z);
            _sceneHandlerDotNET.addTexCoord(materialId, 0.0f, 1.0f);

            _sceneHandlerDotNET.endTriangleMesh();
            _currentFaceId = 0;
            _sceneHandlerDotNET.endSceneObject();

            return true;
        }

        //------------------------------------------------------
        // extractLineGeometryFromDecalElement()
        //------------------------------------------------------
        private bool extractLineGeometryFromDecalElement(Element elem, ref IList<XYZ> quadVertices, ref XYZ normal)
        {
            // Medium detail is requested with no view set, so the decal's geometry is read as the
            // model holds it, not as a view shows it.
            Options opt = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            opt.DetailLevel = ViewDetailLevel.Medium;

            GeometryElement geomElem = elem.get_Geometry(opt);
            if (null == geomElem)
                return false;

            var enumerator0 = geomElem.GetEnumerator();
            // The first pass counts lines and notes any other object. A second pass collects the
            // points only if the shape qualifies.
            int numLines = 0;
            bool onlyLines = true;

            while (enumerator0.MoveNext())
            {
                if (enumerator0.Current is Autodesk.Revit.DB.Line)
                {
                    numLines += 1;
                }
                else
                {
                    onlyLines = false;
                }
            }

            // Only decal geometry made entirely of exactly four lines is accepted as a quad.
            // Anything else returns false and no decal is drawn.
            if (!onlyLines)
                return false;

            if (numLines != 4)
                return false;

            IList<Autodesk.Revit.DB.XYZ> tmpQuadVertices = new List<Autodesk.Revit.DB.XYZ>();
            var enumerator1 = geomElem.GetEnumerator();
            while (enumerator1.MoveNext())
            {
                GeometryObject geomObj = enumerator1.Current;
                if (geomObj is Line)
                {
                    Line line = geomObj as Line;
                    // Only the start point of each line is kept. With four lines forming a closed
                    // loop, these are the four corners in loop order.
                    Autodesk.Revit.DB.XYZ vertSTART = line.GetEndPoint(0);
                    tmpQuadVertices.Add(vertSTART);
                }
            }

            // __ 3 --- __ 2
            //        /\
            //       /  \
            //      /____\
            //     |_0    |_1
            // create right orientation winding ...
            // (where 0,1,2 and 3 are uv coordinates ..)

            for (int i = 3; i > -1; --i)
            {
                // The corners are added in reverse, 3, 2, 1, 0, which reverses the loop direction
                // and so the sign of the normal below.
                quadVertices.Add(tmpQuadVertices[i]);
            }

            // For example, corners (0,0,0), (1,0,0) and (1,1,0) give edges along +X and then +Y,
            // whose cross product is +Z.
            var AminusB = quadVertices[1] - quadVertices[0];
            var CminusB = quadVertices[2] - quadVertices[1];
            var varA_normalize = AminusB.Normalize();
            var varC_normalize = CminusB.Normalize();
            // The normal is the cross product of edge 0→1 and edge 1→2. Reversing the corner order
            // would flip it.
            var my_crossproduct = varA_normalize.CrossProduct(varC_normalize);
            normal = my_crossproduct.Normalize();
            return true;
        }

        //------------------------------------------------------
        private bool computeBBForRPCFamilyInstance(Element elem, SimpleBoundingBox bBox)
        {
            FamilyInstance instance = elem as FamilyInstance;
            if (instance == null)
                return false;

            FamilySymbol symbol = instance.Symbol;
            if (symbol == null)
                return false;

            int symbolId = symbol.Id.IntegerValue;

            // Geometry is read at medium detail with no view set.
            Options opt = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            opt.DetailLevel = ViewDetailLevel.Medium;

            GeometryElement rpcGeomElem = instance.get_Geometry(opt);
            if (null == rpcGeomElem)
                return false;

            bool extractMesh = false;
            var TMPenumerator = rpcGeomElem.GetEnumerator();
            int numGeomObject = 0;
            // This pass only counts the top-level geometry objects, to test for exactly one.
            while (TMPenumerator.MoveNext())
            {
                numGeomObject++;
            }

            // A bounding box is computed only when the RPC instance's geometry is exactly one
            // GeometryInstance. Otherwise the caller gets false and no billboard is made.
            if (numGeomObject == 1)
            {
                var anEnumerator = rpcGeomElem.GetEnumerator();
                // With a single object, a fresh enumerator is advanced once to reach it.
                anEnumerator.MoveNext();
                GeometryObject obj = anEnumerator.Current;

                if (obj is GeometryInstance)
                {
                    int symbId = (obj as GeometryInstance).Symbol.Id.IntegerValue;
                    extractMesh = true;
                }
            }

            if (extractMesh)
            {
                // The box is built in the family symbol's own space, not in model space, because
                // the first level is walked without a transform. Its size comes out the same
                // wherever the instance is placed.
                extractInstanceGeometry_RPC(rpcGeomElem, false, null, true, bBox);
            }
            else
            {
                return false;
            }
            return true;
        }

        //------------------------------------------------------
        private void extractInstanceGeometry_RPC(GeometryElement geomElem, bool isTransformed, Transform trans, bool isFirstInstance, SimpleBoundingBox bBox)
        {
            if (null == geomElem)
                return;

            if (isTransformed)
            {
                // A call marked as transformed but with no transform is treated as untransformed,
                // so trans is never null where it is used below.
                if (null == trans)
                {
                    isTransformed = false;
                }
            }

            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GeometryObject geomObj = enumerator.Current;

                // Only Mesh objects feed the box. Solids, lines, curves and points are ignored.
                if (geomObj is Solid)
                {
                    continue;
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInstance = geomObj as GeometryInstance;
                    Element symbolElem = geomInstance.Symbol;

                    // The outermost instance's transform is left out on purpose, so the box keeps
                    // the plant's size without its placement. Deeper instances compose their
                    // transforms onto the one passed down.
                    if (isFirstInstance)
                    {
                        extractInstanceGeometry_RPC(geomInstance.SymbolGeometry, false, null, false, bBox);
                    }
                    else
                    {
                        if (isTransformed)
                        {
                            Transform instTransf = geomInstance.Transform;
                            if (null == instTransf)
                            {
                                // An inner instance without a transform of its own keeps the
                                // transform passed down.
                                extractInstanceGeometry_RPC(geomInstance.SymbolGeometry, true, trans, false, bBox);
                            }
                            else
                            {
                                // Transforms compose outer times inner, so points are moved by the
                                // innermost transform first.
                                Transform tmpTransf = trans.Multiply(instTransf);
                                extractInstanceGeometry_RPC(geomInstance.SymbolGeometry, true, tmpTransf, false, bBox);
                            }
                        }
                        else
                        {
                            Transform instTransf = geomInstance.Transform;
                            if (null == instTransf)
                            {
                                extractInstanceGeometry_RPC(geomInstance.SymbolGeometry, false, null, false, bBox);
                            }
                            else
                            {
                                // The first transform below the top level starts the chain here,
                                // and deeper levels multiply onto it.
                                extractInstanceGeometry_RPC(geomInstance.SymbolGeometry, true, instTransf, false, bBox);
                            }
                        }
                    }
                }
                else if (geomObj is Mesh)
                {
                    Mesh geomMesh = geomObj as Mesh;
                    bool hasReflection = false;
                    if (isTransformed)
                    {
                        hasReflection = trans.HasReflection;
                    }

                    // Every triangle corner widens the box. Shared vertices are counted more than
                    // once, which does not change the result.
                    int numTris = geomMesh.NumTriangles;
                    for (int i = 0; i < numTris; i++)
                    {
                        MeshTriangle trIndexData = geomMesh.get_Triangle(i);
                        for (int j = 0; j < 3; j++)
                        {
                            Autodesk.Revit.DB.XYZ locV = null;
                            // Under a reflecting transform, the corners are read in reverse. This
                            // changes only the order and not the box.
                            if (hasReflection)
                            {
                                locV = trIndexData.get_Vertex(2 - j);
                            }
                            else
                            {
                                locV = trIndexData.get_Vertex(j);
                            }
                            

                            if (isTransformed)
                            {
                                Autodesk.Revit.DB.XYZ dbXYZ = locV;
                                Autodesk.Revit.DB.XYZ transformedPoint = trans.OfPoint(dbXYZ);
                                // Points are converted from feet to meters before expanding the
                                // box, so the billboard sizes in OnRPC are in meters.
                                bBox.expand((0.30480000f * (float)transformedPoint.X),
                                            (0.30480000f * (float)transformedPoint.Y),
                                            (0.30480000f * (float)transformedPoint.Z));
                                
                            }
                            else
                            {
                                bBox.expand((0.30480000f * (float)locV.X),
                                            (0.30480000f * (float)locV.Y),
                                            (0.30480000f * (float)locV.Z));
                                
                            }
                        }
                    }
                }
                else // Line, Nurbs, Point
                {
                    continue;
                }
            }
        }
    }
}
