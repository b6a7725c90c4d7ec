/*
 * Hosts the engine's render control in the main window, builds the menu bar by hand, and turns
 * menu clicks into calls on the shared scene handler, through which the commands reach the engine.
 * The engine calls back through the interface methods. onEngineEvent fans events out to whichever
 * tool dialogs exist, and the onPhotonEvent overloads turn numbered engine events into messages
 * queued on the meeting client. Joining a meeting is a sequence driven by client callbacks, which
 * are marshalled onto the UI thread, with _photonClient and two flags as the shared state. File
 * commands pick loaders by extension, defer the BVH rebuild across a batch and run it once at the
 * end. The scene handler and application mode must be set before the menu is built, because menu
 * availability and the window title depend on the mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using daltaRio;
using ViewerXbimInterface;
using ExitGames.Client.DemoBasisCode;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Main window and the receiver of engine callbacks. The engine reaches the GUI only through
    /// the IViewerGUIMainFormDotNET members, onEngineEvent, the onPhotonEvent overloads and the
    /// status-bar setters, so their signatures must stay in step with that interface.
    /// </summary>
    public class ViewerGUIMainForm : Form, IViewerGUIMainFormDotNET
    {
        /// <summary>
        /// Set once in the constructor before InitializeComponent runs. The menu build reads it to
        /// disable items, to create the developer-only menu item and to build the window title, so
        /// changing it later changes neither the menu nor the title.
        /// </summary>
        private BIMXPLORER_APPLICATION_MODE _applicationMode;
        private bool _demoMode;

        /// <summary>
        /// Kept in a field so the full-screen toggles can put the menu back by assigning it to Menu
        /// after hiding it with null.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem miFile;
        private System.Windows.Forms.MenuItem miFileExit;
        private System.Windows.Forms.MenuItem miFileOpen;
        private System.Windows.Forms.MenuItem miFileOpen_New;
        private System.Windows.Forms.MenuItem miFileAdd;
        private System.Windows.Forms.MenuItem miFolderOpen;
        private System.Windows.Forms.MenuItem miFileAppendFile;
        private System.Windows.Forms.MenuItem miFileAppendFileAsLink;
        private System.Windows.Forms.MenuItem miFileSave;
        private System.Windows.Forms.MenuItem miFileSaveAs;
        private System.Windows.Forms.MenuItem miFileExportBCF;
        private System.Windows.Forms.MenuItem miFileExportIFC;
        private System.Windows.Forms.MenuItem miFileAddVPs;
        private System.Windows.Forms.MenuItem miFileImportIFC;
        private System.Windows.Forms.MenuItem miFileImportIFCAppend;
        private System.Windows.Forms.MenuItem miFileImportIFCAppendAsLink;
        private System.Windows.Forms.MenuItem miFileImport3ds;
        private System.Windows.Forms.MenuItem miFileImportSkp;
        /// <summary>
        /// Created only when the mode is BIMX_DEVELOPER, so in every other mode this field stays
        /// null.
        /// </summary>
        private System.Windows.Forms.MenuItem miFileSaveSelectionAsPlyFile;
        private System.Windows.Forms.MenuItem miSettings;
        private System.Windows.Forms.MenuItem miGraphicsSettings;
        private System.Windows.Forms.MenuItem miCameraSettings;
        private System.Windows.Forms.MenuItem miVRSettings;
        private System.Windows.Forms.MenuItem miSunlightSettings;
        private System.Windows.Forms.MenuItem miTexturePaths;
        private System.Windows.Forms.MenuItem miShadowSettings;
        private System.Windows.Forms.MenuItem miRendererSettings;
        private System.Windows.Forms.MenuItem miAdvancedSettings;
        private System.Windows.Forms.MenuItem miCollision;
        private System.Windows.Forms.MenuItem miToggleCollision;
        private System.Windows.Forms.MenuItem miClearAllCollisions;
        private System.Windows.Forms.MenuItem miGenerateCollisionForSelection;
        private System.Windows.Forms.MenuItem miClearCollisionForSelection;
        /// <summary>
        /// A MenuItem whose Text is "-" is drawn by WinForms as a separator line. It has no Click
        /// handler, but it still takes an Index slot, which shifts the items after it.
        /// </summary>
        private System.Windows.Forms.MenuItem miCollisionSeparatorLine;
        private System.Windows.Forms.MenuItem miGenerateCollisionMeshes;
        private System.Windows.Forms.MenuItem miGenerateCollisionMeshesFloorsStairs;
        private System.Windows.Forms.MenuItem miGenerateCollisionMeshesFloorsStairsTopography;
        private System.Windows.Forms.MenuItem miGenerateCollisionMeshesFloorsStairsWallsColumns;
        private System.Windows.Forms.MenuItem miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography;
        private System.Windows.Forms.MenuItem miVisibility;
        private System.Windows.Forms.MenuItem miHideSelected;
        private System.Windows.Forms.MenuItem miUnhideAll;
        private System.Windows.Forms.MenuItem miLinksVisibility;
        private System.Windows.Forms.MenuItem miSectioning;
        private System.Windows.Forms.MenuItem miViewpoints;
        private System.Windows.Forms.MenuItem miInfo;
        private System.Windows.Forms.MenuItem miSelectionInfo;
        private System.Windows.Forms.MenuItem miSceneTree;
        private System.Windows.Forms.MenuItem miMeasure;
        private System.Windows.Forms.MenuItem miSelectMode;
        /// <summary>
        /// The three select-mode items act as a radio group. Each of their click handlers checks
        /// its own item and unchecks the other two, and Object starts out checked.
        /// </summary>
        private System.Windows.Forms.MenuItem miSelectModeSceneObject;
        private System.Windows.Forms.MenuItem miSelectModeFace;
        private System.Windows.Forms.MenuItem miSelectModeTriangle;
        private System.Windows.Forms.MenuItem miGeometry;
        private System.Windows.Forms.MenuItem miFixNormalsOnSelection;
        private System.Windows.Forms.MenuItem miFixNormalsOnAllObjects;
        private System.Windows.Forms.MenuItem miFlipNormalsOnSelection;
        private System.Windows.Forms.MenuItem miFiltering;
        private System.Windows.Forms.MenuItem miColorCoding;
        private System.Windows.Forms.MenuItem miLabels;
        private System.Windows.Forms.MenuItem miBcfManager;
        private System.Windows.Forms.MenuItem miCreateMarkup;
        private System.Windows.Forms.MenuItem miRemoveAllLabels;
        private System.Windows.Forms.MenuItem miRemoveAllMarkups;
        private System.Windows.Forms.MenuItem miCollaboration;
        /// <summary>
        /// Availability depends on the mode. Trial and node-locked builds disable all three meeting
        /// items, while the meeting viewer keeps only Disconnect enabled.
        /// </summary>
        private System.Windows.Forms.MenuItem GenerateMeetingID;
        private System.Windows.Forms.MenuItem ConnectPhotonReal;
        private System.Windows.Forms.MenuItem DisconnectPhotonReal;
        private System.Windows.Forms.MenuItem miHelp;
        private System.Windows.Forms.MenuItem HelpAbout;
        private System.Windows.Forms.MenuItem HelpSetupSimpleScene;
        private System.Windows.Forms.MenuItem HelpSetupTestScene;
        private System.Windows.Forms.MenuItem HelpGoToCoordinate;
        private System.Windows.Forms.MenuItem HelpRunCommand;
        private System.Windows.Forms.MenuItem HelpShowInMemoryLog;
        private System.Windows.Forms.MenuItem LicenseOptionsDialog;
        private System.Windows.Forms.MenuItem StartPhotonTest;
        private System.Windows.Forms.MenuItem StopPhotonTest;

        /// <summary>
        /// Public because IFC loading and export receive it to report progress. It starts hidden,
        /// is re-centred on every resize, and file commands hide it again when they finish, even
        /// when nothing was loaded.
        /// </summary>
        public System.Windows.Forms.ProgressBar _progressBar;
        /// <summary>
        /// Every menu command and dialog works through this handler. InitializeComponent calls
        /// getOrCreateControl on it, so it must be assigned before the menu and controls are built.
        /// </summary>
        public SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Holds which full-screen mode is active and what to restore. The menu and status bar
        /// visibility are switched alongside its Maximize and Restore calls.
        /// </summary>
        private FormState _formState = new FormState();

        /// <summary>
        /// Used only by the start and stop handlers of the older session path. Being static, it is
        /// shared by every instance of the form and outlives any one of them until stopPhotonThread
        /// clears it.
        /// </summary>
        private static PhotonInterface _photonInterface;
        /// <summary>
        /// Null whenever the older session runs on the UI thread. stopPhotonThread uses null to
        /// choose between ending the session through the interface and aborting the thread.
        /// </summary>
        private static System.Threading.Thread _photonThread;
        /// <summary>
        /// Non-null from PhotonConnect_Click until EndPhotonThreadAndCleanup. Every onPhotonEvent
        /// overload checks it, so engine events raised outside a meeting are dropped. Connect
        /// refuses to start while it is set.
        /// </summary>
        private static DemoClient _photonClient;
        /// <summary>
        /// Connect intent. It is set when a connection starts and cleared by the Disconnect menu or
        /// by cleanup. OnJoinedLobby enters a room only while it is true.
        /// </summary>
        private bool _isTryingToConnectToPhoton = false;
        /// <summary>
        /// Set by OnJoinedRoom and cleared by OnLeftRoom and by cleanup. PhotonDisconnect_Click
        /// reads it to choose between leaving the room and disconnecting.
        /// </summary>
        private bool _isInPhotonMeetingRoom = false;
        /// <summary>
        /// Meeting ID typed in the connect dialog. It becomes the room name in OpJoinOrCreateRoom,
        /// so two users meet only if their IDs match exactly.
        /// </summary>
        private String _photonRoomName;
        /// <summary>
        /// Passed to the DemoClient constructor. OnJoinedRoom reads the nickname back from
        /// LocalPlayer rather than from this field.
        /// </summary>
        private String _photonNickName;
        /// <summary>
        /// Set from outside through setFinalToken. While it is null, PhotonConnect_Click refuses to
        /// connect, and once set it is handed to each new DemoClient.
        /// </summary>
        private String _finalToken;

        public String _assetLibraryPath;

        /// <summary>
        /// Created eagerly in the constructor so onEngineEvent can always forward to it. The
        /// dialogs below it start null and are built on first use by their menu handlers.
        /// </summary>
        public SceneTreeDialog _theSceneTreeDialog;
        public PropBagTestForm _thePropertiesDialog;
        /// <summary>
        /// Lazily created by ColorCoding_Click. Until then onEngineEvent skips it, so it only sees
        /// events raised after it first opens.
        /// </summary>
        public ColorCodingManagerDialog _theColorCodingManagerDialog;
        public SectioningDialog _theSectioningDialog;
        public MeasureDialog _theMeasureDialog;
        /// <summary>
        /// Lazily created by Markup_Click. Unlike the other tool dialogs it is not in the
        /// onEngineEvent fan-out.
        /// </summary>
        public MarkupDialog _theMarkupDialog;
        public ViewpointsDialog _theViewpointsDialog;
        public BcfDialog _theBcfDialog;
        /// <summary>
        /// Created by the "create prefab" command in RunCommand_Click. Once it exists it receives
        /// every engine event, whatever the sender.
        /// </summary>
        public CreatePrefabDialog _theCreatePrefabDialog;

        // Standard-block
        private System.Windows.Forms.StatusBar _statusBar;
        /// <summary>
        /// Left panel, with spring sizing so it takes the remaining width. Connection status and
        /// the desktop or VR mode text are written here.
        /// </summary>
        public System.Windows.Forms.StatusBarPanel _statusBarPanel1;
        /// <summary>
        /// Right panel, sized to its contents. It starts with today's date and is overwritten by
        /// setScreenResolutionStatusBarPanel.
        /// </summary>
        public System.Windows.Forms.StatusBarPanel _statusBarPanel2;
        private bool _supportIFC = true;
        // End of standard block

        private System.ComponentModel.Container components = null;
        // NVIDIA DEDICATED GRAPHICS
        [DllImport("nvapi64.dll", EntryPoint = "fake")]
        private static extern int LoadNvApi64();
        [DllImport("nvapi.dll", EntryPoint = "fake")]
        private static extern int LoadNvApi32();

        /// <summary>
        /// Calling either import makes the runtime load the NVIDIA API library into the process.
        /// The entry point is then looked up and fails, and the library may be absent altogether.
        /// Both exceptions are swallowed, so startup continues on machines without an NVIDIA
        /// driver.
        /// </summary>
        private void InitializeDedicatedGraphics()
        {
            try
            {
                // The 64-bit process must load the 64-bit library and a 32-bit process the 32-bit
                // one. Loading the other bitness fails.
                if (Environment.Is64BitProcess)
                {
                    LoadNvApi64();
                }
                else
                {
                    LoadNvApi32();
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Stores the license token that meeting connections need. A call with null makes
        /// PhotonConnect_Click refuse to connect again.
        /// </summary>
        public void setFinalToken(String ft)
        {
            _finalToken = ft;
        }

        /// <summary>
        /// Picks the loader by searching the whole path, case-sensitively, for ".ifc"/".IFC" or
        /// ".grx"/".GRX". A path containing ".ifc" anywhere wins over ".grx". Any other file is
        /// silently ignored, as is a call made before a scene handler exists.
        /// </summary>
        public void loadFileFromArgs(String fileName)
        {
            if (_sceneHandlerDotNET == null)
            {
                return;
            }

            // At most one flag ends up true. The else-if makes IFC win over the binary formats
            // when a path contains both substrings.
            bool loadGrx = false;
            bool loadIfc = false;

            // Contains checks the whole path, not just the extension. Example: "house.IFC" sets
            // loadIfc, but "house.Ifc" matches neither list, so nothing loads and no message is
            // shown.
            if ((fileName.Contains(".ifc"))
                || (fileName.Contains(".IFC")))
            {
                loadIfc = true;
            }
            else if ((fileName.Contains(".grx"))
                || (fileName.Contains(".GRX"))
                || (fileName.Contains(".bmx"))
                || (fileName.Contains(".BMX")))
            {
                // ".bmx" and ".BMX" paths use the same binary loader as ".grx".
                loadGrx = true;
            }

            if (loadGrx)
            {
                // This plain loader takes no append or link flags, unlike loadBinaryFile_New used
                // by the menu commands.
                _sceneHandlerDotNET.loadBinaryFile(fileName);
            }
            else if (loadIfc)
            {
                // Command-line IFC loads use fixed options: property sets on, IfcSpace off, and
                // useDatabase off. The Open dialog is not shown.
                bool createTwoLevelBvh = false;
                bool extractPropertySets = true;
                bool importIfcSpace = false;

                // A fresh settings manager supplies default import options, and only the three
                // fields set below are overridden for command-line loads.
                IfcSettingsManager theIfcSettingsManager = new IfcSettingsManager();
                theIfcSettingsManager.ifcImportOptions.useDatabase = createTwoLevelBvh;
                theIfcSettingsManager.ifcImportOptions.extractPropertySets = extractPropertySets;
                theIfcSettingsManager.ifcImportOptions.importIfcSpace = importIfcSpace;
                // The IFC reader is bound to the scene handler and writes the model into its
                // database. The progress bar is passed in so the reader can report progress during
                // the load.
                XbimInterface theXbimInterface = new XbimInterface(_sceneHandlerDotNET);
                theXbimInterface.loadIFC(fileName, theIfcSettingsManager.ifcImportOptions, _progressBar);
            }
        }

        /// <summary>
        /// Order matters. The GPU library is loaded before any control is created, and the scene
        /// handler and mode are stored before InitializeComponent, because InitializeComponent
        /// reads _applicationMode and calls _sceneHandlerDotNET.getOrCreateControl().
        /// </summary>
        public ViewerGUIMainForm(SceneHandlerDotNET sh, BIMXPLORER_APPLICATION_MODE mode)
        {
            // Runs before anything creates a window or a graphics context, so the GPU library is
            // already in the process when the render control is made.
            InitializeDedicatedGraphics();

            _sceneHandlerDotNET = sh;
            _applicationMode = mode;

            InitializeComponent();

            // The scene tree and properties dialogs are created eagerly, so onEngineEvent always
            // has them to forward to. The other dialogs are created lazily on first use and stay
            // null until then.
            _theSceneTreeDialog = new SceneTreeDialog(this);
            // Setting Owner keeps each tool dialog above the main window and closes it together
            // with the main window.
            _theSceneTreeDialog.Owner = this;

            _thePropertiesDialog = new PropBagTestForm(this);
            _thePropertiesDialog.Owner = this;

            // Resize and Shown share one handler, so the progress bar is centred both on first
            // display and on every later resize.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ViewerGUIMainForm_FormClosing);
            this.Resize += ViewerGUIMainForm_SizeChanged;
            this.Shown += ViewerGUIMainForm_SizeChanged;
        }

        public PropBagTestFormSaS getPropertiesDialogSaS()
        {
            return null;
        }

        // INTERFACE METHODS
        public void onEngineEvent(String eventTypeStr, int sender)
        {
            // Routing by sender. The scene tree skips sender 1, viewpoints, BCF and sectioning
            // take only sender 0, and properties, filtering and prefab dialogs take every sender.
            // Dialogs that are still null are skipped, so nothing is queued for them.
            if (_theSceneTreeDialog != null)
            {
                if (sender != 1)
                {
                    _theSceneTreeDialog.onEngineEvent(eventTypeStr);
                }
            }
            if (_thePropertiesDialog != null)
            {
                _thePropertiesDialog.onEngineEvent(eventTypeStr);
            }
            if (_theColorCodingManagerDialog != null)
            {
                _theColorCodingManagerDialog.onEngineEvent(eventTypeStr);
            }
            if (_theViewpointsDialog != null)
            {
                if (sender == 0)
                {
                    _theViewpointsDialog.onEngineEvent(eventTypeStr);
                }
            }
            if (_theBcfDialog != null)
            {
                if (sender == 0)
                {
                    _theBcfDialog.onEngineEvent(eventTypeStr);
                }
            }
            if (_theSectioningDialog != null)
            {
                if (sender == 0)
                {
                    _theSectioningDialog.onEngineEvent(eventTypeStr);
                }
            }
            if (_theCreatePrefabDialog != null)
            {
                _theCreatePrefabDialog.onEngineEvent(eventTypeStr);
            }

            // Event from BIMXplorer keyboard shortcut or menus
            if ((eventTypeStr == "VICODE_SELECT_FOLDER") && (sender == 0))
            {
                // The four VICODE events act only for sender 0. Each is turned into the matching
                // text command, so it opens the same file or folder picker as typing the command.
                // Example: "VICODE_OPEN_FILE" from sender 0 shows a .vcd open dialog, while the
                // same event from sender 1 only reaches the dialogs above.
                this.RunCommand("vicode folder");
            }
            else if ((eventTypeStr == "VICODE_SAVE_FILE") && (sender == 0))
            {
                this.RunCommand("vicode save file");
            }
            else if ((eventTypeStr == "VICODE_OPEN_FILE") && (sender == 0))
            {
                this.RunCommand("vicode open file");
            }
            else if ((eventTypeStr == "VICODE_ADD_FILE") && (sender == 0))
            {
                this.RunCommand("vicode add file");
            }
        }

        public void onUpdateSync()
        {
        }

        public void onPhotonEvent(int evtType)
        {
            switch (evtType)
            {
                default:
                    break;
            }
        }

        /// <summary>
        /// Each onPhotonEvent overload maps a numeric event type from the engine to a DemoEventCode
        /// and queues it on the Photon client. The numbers are shared with the engine side, so a
        /// type must be added under the overload whose argument types match. Unknown types, and
        /// calls made while no client exists, are dropped without error.
        /// </summary>
        public void onPhotonEvent(int evtType, String message)
        {
            switch (evtType)
            {
                // Type 26 carries a prefab identifier string in StringValue and is queued as a
                // delete.
                case 26:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerDeletePrefab;
                        theGeneralEvent.StringValue = message;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Type 27 uses the same single-string layout as 26 but queues a temporary hide.
                case 27:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerTmpHidePrefab;
                        theGeneralEvent.StringValue = message;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, int value)
        {
            switch (evtType)
            {
                // Type 12 places its integer in IntValue.
                case 12:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerCalledGather;
                        theGeneralEvent.IntValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Delete events 14 and 16 put their integer in UniqueIdValue, the same field the
                // create events 13 and 15 fill. The receiver can then match a delete to the object
                // it created.
                case 14:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerDeleteDimension;
                        theGeneralEvent.UniqueIdValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                case 16:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerDeleteMarkup;
                        theGeneralEvent.UniqueIdValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Types 18 and 19 are a show and hide pair for a submodel, each with the integer
                // in IntValue.
                case 18:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerShowSubmodel;
                        theGeneralEvent.IntValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                case 19:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerHideSubmodel;
                        theGeneralEvent.IntValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Type 22 also uses IntValue.
                case 22:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerUndoTmpHide;
                        theGeneralEvent.IntValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, bool value)
        {
            switch (evtType)
            {
                // Types 8 and 10 carry only a flag in BoolValue.
                case 8:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerChangeMiniModelMode;
                        theGeneralEvent.BoolValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                case 10:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerResetSectionPlane;
                        theGeneralEvent.BoolValue = value;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Controller ray length is pushed straight into the client's player state rather than
        /// queued as a general event.
        /// </summary>
        public void onPhotonEvent(int evtType, float value)
        {
            switch (evtType)
            {
                case 7:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurControllerRightRayLength(value);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Types 1–6 update the local player's pose directly. For types 3–6, controller index 0 or
        /// 1 selects which hand. Only type 17 is queued as a general event.
        /// </summary>
        public void onPhotonEvent(int evtType, float x, float y, float z)
        {
            switch (evtType)
            {
                case 1:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurPlayerPos(x, y, z);
                    }
                    break;
                case 2:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurPlayerDir(x, y, z);
                    }
                    break;
                case 3:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurControllerPos(0, x, y, z);
                    }
                    break;
                case 4:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurControllerPos(1, x, y, z);
                    }
                    break;
                case 5:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurControllerDir(0, x, y, z);
                    }
                    break;
                case 6:
                    if (_photonClient != null)
                    {
                        _photonClient.updateOurControllerDir(1, x, y, z);
                    }
                    break;
                // Unlike types 1–6, type 17 is queued as a general event with its vector split
                // into the X, Y and Z fields.
                case 17:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerMoveMiniModel;
                        theGeneralEvent.X = x;
                        theGeneralEvent.Y = y;
                        theGeneralEvent.Z = z;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, SectionInfoDotNET sectionInfo)
        {
            switch (evtType)
            {
                // Types 9 and 11 carry the same section payload and differ only in event code, so
                // the choice between them is made on the engine side.
                case 9:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerSetSectionPlane;
                        theGeneralEvent.SectionInfoValue = sectionInfo;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                case 11:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerSetSectionPlaneRealtime;
                        theGeneralEvent.SectionInfoValue = sectionInfo;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, MiniModelInfoDotNET miniModelInfo)
        {
            switch (evtType)
            {
                // Type 20 is the only mini-model event with a structured payload. The mode change,
                // type 8, travels as a bool.
                case 20:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerChangeMiniModel;
                        theGeneralEvent.MiniModelInfoValue = miniModelInfo;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, IdListDotNET idList)
        {
            switch (evtType)
            {
                // Type 21 sends a whole list of object ids in one event rather than one event per
                // object.
                case 21:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerTmpHideObjects;
                        theGeneralEvent.IdListValue = idList;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dimensions and markups carry the engine's uniqueId, so a later delete event (14 or 16)
        /// can name the same object.
        /// </summary>
        public void onPhotonEvent(int evtType, DistLabelInfoDotNET distLabelInfo, int uniqueId)
        {
            switch (evtType)
            {
                // The engine's uniqueId travels with the label data so a later type 14 delete can
                // name the same dimension.
                case 13:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerCreateDimension;
                        theGeneralEvent.DistLabelInfoValue = distLabelInfo;
                        theGeneralEvent.UniqueIdValue = uniqueId;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, Markup3DDotNET theMarkup3D, int uniqueId)
        {
            switch (evtType)
            {
                // Same layout as type 13: the payload plus UniqueIdValue, which type 16 later
                // reuses.
                case 15:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerCreateMarkup;
                        theGeneralEvent.Markup3DValue = theMarkup3D;
                        theGeneralEvent.UniqueIdValue = uniqueId;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, MatrixDotNET theMatrix, int objectId)
        {
            switch (evtType)
            {
                // Object moves pair the full transform with an integer id. Prefab moves, type 25,
                // use a GUID string instead.
                case 23:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerMoveObject;
                        theGeneralEvent.MatrixValue = theMatrix;
                        theGeneralEvent.UniqueIdValue = objectId;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Prefabs are identified by GUID strings, while plain objects (type 23) use an integer id.
        /// </summary>
        public void onPhotonEvent(int evtType, MatrixDotNET theMatrix, String objectGuid)
        {
            switch (evtType)
            {
                // The GUID goes in StringValue here, while in types 24 and 28 StringValue holds
                // the message.
                case 25:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerMovePrefab;
                        theGeneralEvent.MatrixValue = theMatrix;
                        theGeneralEvent.StringValue = objectGuid;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        public void onPhotonEvent(int evtType, String message, MatrixDotNET theMatrix, String objectGuid)
        {
            switch (evtType)
            {
                // Type 24 puts the message in StringValue and the object GUID in StringValue2,
                // with the placement in MatrixValue.
                case 24:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerAddPrefab;
                        theGeneralEvent.StringValue = message;
                        theGeneralEvent.MatrixValue = theMatrix;
                        theGeneralEvent.StringValue2 = objectGuid;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Type 28 uses three string slots: StringValue is the message, StringValue2 the prototype
        /// GUID and StringValue3 the object GUID. Type 24 puts the object GUID in StringValue2
        /// instead.
        /// </summary>
        public void onPhotonEvent(int evtType, String message, String protoGuid, MatrixDotNET theMatrix, String objectGuid)
        {
            switch (evtType)
            {
                case 28:
                    if (_photonClient != null)
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerAddPrefab2;
                        theGeneralEvent.StringValue = message;
                        theGeneralEvent.StringValue2 = protoGuid;
                        theGeneralEvent.MatrixValue = theMatrix;
                        theGeneralEvent.StringValue3 = objectGuid;
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Types 29–32 arrive as one packed event object. Each case copies only the getters that
        /// its event code uses.
        /// </summary>
        public void onPhotonEvent(PhotonEventDotNET thePhotonEvt)
        {
            // A single guard up front replaces the per-case checks of the other overloads. With no
            // client, the event's getters are never called.
            if (_photonClient == null)
            {
                return;
            }
            int evtType = thePhotonEvt.getEventType();
            switch (evtType)
            {
                // Type 29 copies six fields: flag, transform, float, colour-style vector, point
                // array and identifier string.
                case 29:
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerCreateMarkup2;
                        theGeneralEvent.BoolValue = thePhotonEvt.getBoolValue();
                        theGeneralEvent.MatrixValue = thePhotonEvt.getMatrix();
                        theGeneralEvent.FloatValue = thePhotonEvt.getFloatValue();
                        theGeneralEvent.Vec4Value = thePhotonEvt.getVec4Value();
                        theGeneralEvent.Vec3ArrayValue = thePhotonEvt.getVec3Array();
                        theGeneralEvent.StringValue = thePhotonEvt.getStringValue();
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Type 30 needs only the new points and the string that names the markup to
                // extend.
                case 30:
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerAddSegmentsToMarkup2;
                        theGeneralEvent.Vec3ArrayValue = thePhotonEvt.getVec3Array();
                        theGeneralEvent.StringValue = thePhotonEvt.getStringValue();
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Type 31 deletes by string identifier alone.
                case 31:
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerDeleteMarkup2;
                        theGeneralEvent.StringValue = thePhotonEvt.getStringValue();
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                // Type 32 copies the same fields as type 29 except the point array, so an edit
                // changes properties but not the drawn points.
                case 32:
                    {
                        GeneralEventObject theGeneralEvent = new GeneralEventObject();
                        theGeneralEvent.EventType = DemoPlayer.DemoEventCode.PlayerEditMarkup2;
                        theGeneralEvent.BoolValue = thePhotonEvt.getBoolValue();
                        theGeneralEvent.MatrixValue = thePhotonEvt.getMatrix();
                        theGeneralEvent.FloatValue = thePhotonEvt.getFloatValue();
                        theGeneralEvent.Vec4Value = thePhotonEvt.getVec4Value();
                        theGeneralEvent.StringValue = thePhotonEvt.getStringValue();
                        _photonClient.AddGeneralEvent(theGeneralEvent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Photon callbacks can arrive off the UI thread. BeginInvoke marshals them onto the form's
        /// thread and returns at once, so the caller never blocks on UI work.
        /// </summary>
        public void onPhotonGuiEvent(DemoClient.PhotonGuiEventType evtType)
        {
            PhotonGuiEventDelegate UpdateUIDelegate = new PhotonGuiEventDelegate(onPhotonGuiEventInternal);
            this.BeginInvoke(UpdateUIDelegate, new object[] { evtType });
        }

        /// <summary>
        /// Matches onPhotonGuiEventInternal, so BeginInvoke can unpack the single enum argument
        /// from the object array.
        /// </summary>
        private delegate void PhotonGuiEventDelegate(DemoClient.PhotonGuiEventType evtType);

        /// <summary>
        /// Runs on the UI thread. It drives the connect sequence: connect, then lobby, then
        /// join-or-create room. Failure and leave events end in disconnect and cleanup.
        /// </summary>
        public void onPhotonGuiEventInternal(DemoClient.PhotonGuiEventType evtType)
        {
            // Connect sequence as driven here: OnConnected and OnConnectedToMaster only update
            // status, OnJoinedLobby issues the room request, and OnJoinedRoom enters multi-user
            // mode. Failure and leave cases call DisconnectFromPhoton, which leads to
            // OnDisconnected and cleanup.
            switch (evtType)
            {
                case DemoClient.PhotonGuiEventType.OnConnected:
                    {
                        // Every case logs its event name first, so the console shows the exact
                        // order of callbacks during a connect or disconnect.
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnConnected");

                        // Update our status...
                        this.updateStatusBar(0, "Connected to meeting server");
                    }
                    break;
                // Status text only. The lobby join that follows is not started from this form.
                case DemoClient.PhotonGuiEventType.OnConnectedToMaster:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnConnectedToMaster");

                        // Update our status...
                        this.updateStatusBar(0, "Connected to master meeting server");
                    }
                    break;
                // A failed connect tears the client down directly. After that the client is null,
                // so later handlers take their null branches.
                case DemoClient.PhotonGuiEventType.OnCouldNotConnect:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnCouldNotConnect");

                        // Update our status...
                        this.updateStatusBar(0, "Could not connect to meeting server. Will now disconnect...");

                        // Do the necessary stuff if we could not connect to photon
                        this.EndPhotonThreadAndCleanup();
                    }
                    break;
                // Only logged. The status bar is updated once OnJoinedRoom arrives.
                case DemoClient.PhotonGuiEventType.OnCreatedRoom:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnCreatedRoom");
                    }
                    break;
                case DemoClient.PhotonGuiEventType.OnCreateRoomFailed:
                    {
                        // Only logged. Unlike OnJoinedRoomFailed, this case does not start a
                        // disconnect.
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnCreateRoomFailed");
                    }
                    break;
                // Every disconnect, whether requested or not, ends up here and clears the client
                // and the meeting flags.
                case DemoClient.PhotonGuiEventType.OnDisconnected:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnDisconnected");

                        this.EndPhotonThreadAndCleanup();
                    }
                    break;
                case DemoClient.PhotonGuiEventType.OnJoinedLobby:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnJoinedLobby");

                        // _isTryingToConnectToPhoton is cleared by the Disconnect menu. A lobby
                        // join that arrives after the user asked to disconnect therefore does not
                        // enter a room.
                        if (_isTryingToConnectToPhoton)
                        {
                            // Update our status...
                            this.updateStatusBar(0, "Joined meeting lobby, will now enter meeting room...");

                            _sceneHandlerDotNET.printConsoleStr("We should try to enter the meeting room...");
                        }
                        else
                        {
                            _sceneHandlerDotNET.printConsoleStr("We are not trying to connect to photon, but instead is trying to disconnect....");
                        }

                        // Both the intent flag and a live client are required. If the client was
                        // already cleaned up, the else branch below only logs.
                        if (_isTryingToConnectToPhoton && (_photonClient != null))
                        {
                            // The room request is sent even if the client state is not yet
                            // JoinedLobby. The mismatch is only logged.
                            if (_photonClient.State != Photon.Realtime.ClientState.JoinedLobby)
                            {
                                _sceneHandlerDotNET.printConsoleStr("We are not (yet) in the Lobby, but will try to enter meeting room anyway...");
                            }

                            // Connect rejects blank meeting IDs before a client exists, so this
                            // null check guards only against the field being cleared in between.
                            if (_photonRoomName != null)
                            {
                                // customtProps is built but not passed into enterRoomParams.
                                System.Collections.Hashtable customtProps = new System.Collections.Hashtable();
                                customtProps.Add("map", "blue");
                                customtProps.Add("units", 2);

                                // The meeting ID from the connect dialog is the room name, so
                                // everyone who enters the same ID shares one room. Up to 10
                                // players are allowed.
                                var enterRoomParams = new Photon.Realtime.EnterRoomParams()
                                {
                                    RoomName = _photonRoomName,
                                    RoomOptions = new Photon.Realtime.RoomOptions()
                                    {
                                        MaxPlayers = 10,
                                    }
                                };
                                // OpJoinOrCreateRoom joins the named room if it exists and creates
                                // it otherwise, so the first user with a meeting ID creates the
                                // room.
                                bool couldEnterRoom = _photonClient.OpJoinOrCreateRoom(enterRoomParams);
                                if (couldEnterRoom)
                                {
                                    _sceneHandlerDotNET.printConsoleStr("We could enter room!");
                                }
                                else
                                {
                                    // A false return only means the request could not be sent. The
                                    // status text says we will disconnect, but no disconnect is
                                    // issued from this branch.
                                    _sceneHandlerDotNET.printConsoleStr("We could NOT enter room!");

                                    // Update our status...
                                    this.updateStatusBar(0, "Could not create/join meeting room, we will now disconnect...");
                                }
                            }
                            else
                            {
                                // Without a room name there is nothing to join. Disconnecting ends
                                // engine multi-user mode now, and OnDisconnected later clears the
                                // client.
                                _sceneHandlerDotNET.printConsoleStr("Meeting room name is null or invalid!");

                                this.DisconnectFromPhoton();
                            }
                        }
                        else if (_photonClient == null)
                        {
                            _sceneHandlerDotNET.printConsoleStr("_photonClient is null! Cannot enter meeting room");
                        }
                    }
                    break;
                case DemoClient.PhotonGuiEventType.OnJoinedRoom:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnJoinedRoom");

                        if (_photonClient != null)
                        {
                            // LocalPlayer is checked separately because the room can be joined
                            // while the local player object is unavailable. In that case the
                            // engine is not given an id or name.
                            if (_photonClient.LocalPlayer != null)
                            {
                                String ourActorIdStr = "Our Actor ID: " + _photonClient.LocalPlayer.ActorNumber.ToString();
                                _sceneHandlerDotNET.printConsoleStr(ourActorIdStr);

                                String ourUserIdStr = "Our User ID: " + _photonClient.LocalPlayer.UserId;
                                _sceneHandlerDotNET.printConsoleStr(ourUserIdStr);

                                // Hands the Photon actor number and nickname to the engine so it
                                // can tag our own objects and events.
                                _sceneHandlerDotNET.setOurIdAndName(_photonClient.LocalPlayer.ActorNumber, _photonClient.LocalPlayer.NickName);
                            }
                            else
                            {
                                _sceneHandlerDotNET.printConsoleStr("GUI:OnJoinedRoom - _photonClient.LocalPlayer is null!");
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.printConsoleStr("GUI:OnJoinedRoom - _photonClient is null!");
                        }

                        // The flag is set even when the client or LocalPlayer was null.
                        // PhotonDisconnect_Click relies on it to choose leave-room over
                        // disconnect.
                        _isInPhotonMeetingRoom = true;

                        // Update our status...
                        if (_sceneHandlerDotNET.isInVRMode())
                        {
                            this.updateStatusBar(0, "Meeting room joined, we are now in multi-user mode [VR]");
                        }
                        else
                        {
                            this.updateStatusBar(0, "Meeting room joined, we are now in multi-user mode [Desktop]");
                        }
                    }
                    break;
                case DemoClient.PhotonGuiEventType.OnJoinedRoomFailed:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnJoinedRoomFailed");

                        // Update our status...
                        this.updateStatusBar(0, "Could not create/join meeting room, we will now disconnect...");

                        // Ends engine multi-user mode and asks the client to disconnect. Cleanup
                        // runs when OnDisconnected arrives.
                        DisconnectFromPhoton();
                    }
                    break;
                case DemoClient.PhotonGuiEventType.OnLeftLobby:
                    {
                        // Only logged. Leaving the lobby is part of entering a room, so it must
                        // not disconnect.
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnLeftLobby");
                    }
                    break;
                // Leaving the room always ends the whole connection. DisconnectFromPhoton then
                // leads to OnDisconnected, which performs the cleanup.
                case DemoClient.PhotonGuiEventType.OnLeftRoom:
                    {
                        _sceneHandlerDotNET.printConsoleStr("GUI:OnLeftRoom");

                        // Cleared before disconnecting, so a Disconnect click that arrives in
                        // between takes the plain disconnect path.
                        _isInPhotonMeetingRoom = false;

                        // Update our status...
                        this.updateStatusBar(0, "Meeting room left, we will now disconnect...");

                        this.DisconnectFromPhoton();
                    }
                    break;
                default:
                    break;
            }
        }

        public void onSasRequestEvent(String guidStr)
        {
        }

        /// <summary>
        /// Centres a bar one third of the form width wide, at mid-height. Example: a 1024x534 form
        /// gives x=341, y=237 and width 341. ViewerGUIMainForm_SizeChanged repeats the same sums.
        /// </summary>
        public void InitProgressBar()
        {
            Size wsize = this.Size;
            int width = wsize.Width;
            int height = wsize.Height;
            int xoffset = width / 3;
            // The bar is 30 high and its top is 30 above mid-height, so its bottom edge sits
            // exactly at mid-height.
            int yoffset = height / 2 - 30;

            _progressBar.Location = new System.Drawing.Point(xoffset, yoffset);
            // The width equals the x offset, so the bar spans from one third to two thirds of the
            // form width.
            _progressBar.Size = new System.Drawing.Size(xoffset, 30);
        }

        /// <summary>
        /// Dual-screen full screen is always left first, so both modes are never active together.
        /// Then normal full screen toggles. The menu and status bar are hidden whenever either mode
        /// is on.
        /// </summary>
        public void toggleFullScreen()
        {
            if (_formState.IsMaximizedOculusDual)
            {
                _formState.RestoreOculusDual(this);
                _statusBar.Visible = true;
                // Reassigning the stored MainMenu restores the menu bar after full screen had set
                // Menu to null.
                this.Menu = mainMenu1;    // show menu
            }

            // Set up flags to track whether to restore or maximize
            if (_formState.IsMaximized)
            {
                _formState.Restore(this);
                _statusBar.Visible = true;
                this.Menu = mainMenu1;    // show menu
            }
            else
            {
                // With the status bar hidden and Menu null, the scene control, docked to fill,
                // takes the whole window.
                _statusBar.Visible = false;
                _formState.Maximize(this);
                this.Menu = null;         // no menu
            }
        }

        public bool isFullScreen()
        {
            // Reports only normal full screen. Dual-screen mode is reported by
            // isOculusDualFullScreen.
            if (_formState.IsMaximized)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of toggleFullScreen: normal full screen is restored first, then dual-screen mode
        /// toggles.
        /// </summary>
        public void toggleOculusDualFullScreen()
        {
            if (_formState.IsMaximized)
            {
                _formState.Restore(this);
                _statusBar.Visible = true;
                this.Menu = mainMenu1;    // show menu
            }
            if (_formState.IsMaximizedOculusDual)
            {
                // Reached either to leave dual mode or, through the else branch, to enter it.
                // Normal full screen is always restored above first.
                _formState.RestoreOculusDual(this);
                _statusBar.Visible = true;
                this.Menu = mainMenu1;    // show menu
            }
            else
            {
                _statusBar.Visible = false;
                _formState.MaximizeOculusDual(this);
                this.Menu = null;         // no menu
            }
        }

        public bool isOculusDualFullScreen()
        {
            if (_formState.IsMaximizedOculusDual)
            {
                return true;
            }
            return false;
        }

        public void setScreenResolutionStatusBarPanel(int width, int height)
        {
            // Example: 1920 and 1080 give "1920 X 1080", which replaces the date shown at startup.
            String str = width.ToString();
            str += " X ";
            str += height.ToString();

            _statusBarPanel2.Text = str;
        }

        /// <summary>
        /// Mode 0 is desktop and 1 is VR. Any other value leaves the panel unchanged.
        /// </summary>
        public void updateStatusBarWithVRMode(int mode)
        {
            if (mode == 0)
            {
                // The engine's renderer description follows the mode label after " | ". A value
                // other than 0 or 1 leaves the previous text in place.
                _statusBarPanel1.Text = "Desktop Mode | " + _sceneHandlerDotNET.getGpuOglRendererString();
            }
            else if (mode == 1)
            {
                _statusBarPanel1.Text = "VR Mode | " + _sceneHandlerDotNET.getGpuOglRendererString();
            }
        }

        /// <summary>
        /// Disposes only the designer container; dialogs and the Photon client are not released
        /// here.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the classic MainMenu by hand. Each item's Index must match its position in the
        /// parent's AddRange list. Which items are enabled depends on _applicationMode, so that
        /// field must be set before this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miFile = new System.Windows.Forms.MenuItem();
            this.miFileExit = new System.Windows.Forms.MenuItem();
            this.miFileOpen_New = new System.Windows.Forms.MenuItem();
            this.miFileAdd = new System.Windows.Forms.MenuItem();
            this.miFolderOpen = new System.Windows.Forms.MenuItem();
            this.miFileSave = new System.Windows.Forms.MenuItem();
            this.miFileSaveAs = new System.Windows.Forms.MenuItem();
            this.miFileExportBCF = new System.Windows.Forms.MenuItem();
            this.miFileExportIFC = new System.Windows.Forms.MenuItem();
            this.miFileAddVPs = new System.Windows.Forms.MenuItem();
            if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_DEVELOPER)
            { 
                this.miFileSaveSelectionAsPlyFile = new System.Windows.Forms.MenuItem();
            }

            this.miSettings = new System.Windows.Forms.MenuItem();          // Settings
            this.miGraphicsSettings = new System.Windows.Forms.MenuItem();
            this.miCameraSettings = new System.Windows.Forms.MenuItem();
            this.miVRSettings = new System.Windows.Forms.MenuItem();
            this.miSunlightSettings = new System.Windows.Forms.MenuItem();
            this.miTexturePaths = new System.Windows.Forms.MenuItem();
            this.miShadowSettings = new System.Windows.Forms.MenuItem();
            this.miRendererSettings = new System.Windows.Forms.MenuItem();
            this.miAdvancedSettings = new System.Windows.Forms.MenuItem();

            this.miCollision = new System.Windows.Forms.MenuItem();
            this.miToggleCollision = new System.Windows.Forms.MenuItem();
            this.miClearAllCollisions = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionForSelection = new System.Windows.Forms.MenuItem();
            this.miClearCollisionForSelection = new System.Windows.Forms.MenuItem();
            this.miCollisionSeparatorLine = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionMeshes = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionMeshesFloorsStairs = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionMeshesFloorsStairsTopography = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionMeshesFloorsStairsWallsColumns = new System.Windows.Forms.MenuItem();
            this.miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography = new System.Windows.Forms.MenuItem();

            this.miVisibility = new System.Windows.Forms.MenuItem();        //Visiblity
            this.miHideSelected = new System.Windows.Forms.MenuItem();
            this.miUnhideAll = new System.Windows.Forms.MenuItem();
            this.miLinksVisibility = new System.Windows.Forms.MenuItem();
            this.miSectioning = new System.Windows.Forms.MenuItem();
            this.miViewpoints = new System.Windows.Forms.MenuItem();

            this.miInfo = new System.Windows.Forms.MenuItem();
            this.miSelectionInfo = new System.Windows.Forms.MenuItem();
            this.miSceneTree = new System.Windows.Forms.MenuItem();
            this.miMeasure = new System.Windows.Forms.MenuItem();

            this.miSelectMode = new System.Windows.Forms.MenuItem();        // Select
            this.miSelectModeSceneObject = new System.Windows.Forms.MenuItem();
            this.miSelectModeFace = new System.Windows.Forms.MenuItem();
            this.miSelectModeTriangle = new System.Windows.Forms.MenuItem();

            this.miGeometry = new System.Windows.Forms.MenuItem();          // Geometry
            this.miFixNormalsOnSelection = new System.Windows.Forms.MenuItem();
            this.miFixNormalsOnAllObjects = new System.Windows.Forms.MenuItem();
            this.miFlipNormalsOnSelection = new System.Windows.Forms.MenuItem();

            this.miFiltering = new System.Windows.Forms.MenuItem();        // Filtering
            this.miColorCoding = new System.Windows.Forms.MenuItem();
            
            this.miLabels = new System.Windows.Forms.MenuItem();        // Markups and BCF
            this.miBcfManager = new System.Windows.Forms.MenuItem();
            this.miCreateMarkup = new System.Windows.Forms.MenuItem();
            this.miRemoveAllLabels = new System.Windows.Forms.MenuItem();
            this.miRemoveAllMarkups = new System.Windows.Forms.MenuItem();

            this.miCollaboration = new System.Windows.Forms.MenuItem();     // Photon
            this.GenerateMeetingID = new System.Windows.Forms.MenuItem();
            this.ConnectPhotonReal = new System.Windows.Forms.MenuItem();
            this.DisconnectPhotonReal = new System.Windows.Forms.MenuItem();

            this.miHelp = new System.Windows.Forms.MenuItem();          // Help
            this.HelpAbout = new System.Windows.Forms.MenuItem();
            this.HelpSetupSimpleScene = new System.Windows.Forms.MenuItem();
            this.HelpSetupTestScene = new System.Windows.Forms.MenuItem();
            this.HelpGoToCoordinate = new System.Windows.Forms.MenuItem();
            this.HelpRunCommand = new System.Windows.Forms.MenuItem();
            this.HelpShowInMemoryLog = new System.Windows.Forms.MenuItem();
            this.LicenseOptionsDialog = new System.Windows.Forms.MenuItem();

            this.StartPhotonTest = new System.Windows.Forms.MenuItem();
            this.StopPhotonTest = new System.Windows.Forms.MenuItem();

            this._statusBar = new System.Windows.Forms.StatusBar();
            this._statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this._statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();

            this.SuspendLayout();

            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFile,                // File
            this.miSettings,            // Settings
            this.miCollision,           // Collision
            this.miVisibility,          // Visibility
            this.miInfo,                // Information
            this.miSelectMode,          // Select
            this.miGeometry,            // Geometry
            this.miFiltering,          // Filtering
            this.miLabels,            // Markups and BCF
            this.miCollaboration,       // Photon
            this.miHelp});              // Help

            // 
            // miFile
            // 
            this.miFile.Index = 0;
            this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFileOpen_New,
            this.miFileAdd,
            this.miFolderOpen,
            this.miFileSave,
            this.miFileSaveAs,
            this.miFileExportBCF,
            this.miFileExportIFC,
            this.miFileAddVPs,
            this.miFileExit});
            this.miFile.Text = "&File";
            // 
            // miFileOpen_New
            // 
            this.miFileOpen_New.Index = 0;
            this.miFileOpen_New.Text = "&Open...";
            this.miFileOpen_New.Click += new System.EventHandler(this.OnFileOpen_New);
            // 
            // miFileAdd
            // 
            this.miFileAdd.Index = 1;
            this.miFileAdd.Text = "&Add...";
            this.miFileAdd.Click += new System.EventHandler(this.OnFileAdd_New);
            // 
            // miFolderOpen
            // 
            this.miFolderOpen.Index = 2;
            this.miFolderOpen.Text = "&Open Folder...";
            this.miFolderOpen.Click += new System.EventHandler(this.OnFolderOpen);
            // 
            // miFileSave
            // 
            this.miFileSave.Index = 3;
            this.miFileSave.Text = "&Save";
            this.miFileSave.Click += new System.EventHandler(this.OnFileSave);
            // 
            // miFileSaveAs
            // 
            this.miFileSaveAs.Index = 4;
            this.miFileSaveAs.Text = "&Save As...";
            this.miFileSaveAs.Click += new System.EventHandler(this.OnFileSaveAs);
            // 
            // miFileExportBCF
            // 
            this.miFileExportBCF.Index = 5;
            this.miFileExportBCF.Text = "&Export BCF...";
            this.miFileExportBCF.Click += new System.EventHandler(this.OnFileExportBCF);
            // 
            // miFileExportIFC
            // 
            this.miFileExportIFC.Index = 6;
            this.miFileExportIFC.Text = "&Export IFC...";
            this.miFileExportIFC.Click += new System.EventHandler(this.ExportSelectionAsIfc_Click);
            // 
            // miFileAddVPs
            // 
            this.miFileAddVPs.Index = 7;
            this.miFileAddVPs.Text = "&Add Viewpoints from File...";
            this.miFileAddVPs.Click += new System.EventHandler(this.OnFileAddViewpointsFromBmx);
            // 
            // miFileExit
            // 
            this.miFileExit.Index = 8;
            this.miFileExit.Text = "E&xit";
            this.miFileExit.Click += new System.EventHandler(this.FileExit_Click);
            if (_applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER)
            {
                this.miFileOpen_New.Enabled = false;
                this.miFileAdd.Enabled = false;
                this.miFolderOpen.Enabled = false;
                this.miFileSave.Enabled = false;
                this.miFileSaveAs.Enabled = false;
                this.miFileExportIFC.Enabled = false;
            }

            // 
            // miSettings
            // 
            this.miSettings.Index = 1;
            this.miSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miGraphicsSettings,
            this.miCameraSettings,
            this.miVRSettings,
            this.miSunlightSettings,
            this.miTexturePaths,
            this.miShadowSettings,
            this.miRendererSettings,
            this.miAdvancedSettings});
            this.miSettings.Text = "&Settings";
            // 
            // miGraphicsSettings
            // 
            this.miGraphicsSettings.Index = 0;
            this.miGraphicsSettings.Text = "&Graphics Settings...";
            this.miGraphicsSettings.Click += new System.EventHandler(this.GraphicsSettings_Click);
            // 
            // miCameraSettings
            // 
            this.miCameraSettings.Index = 1;
            this.miCameraSettings.Text = "&Camera Settings...";
            this.miCameraSettings.Click += new System.EventHandler(this.CameraSettings_Click);
            // 
            // miVRSettings
            // 
            this.miVRSettings.Index = 2;
            this.miVRSettings.Text = "&VR Settings...";
            this.miVRSettings.Click += new System.EventHandler(this.VRSettings_Click);
            // 
            // miSunlightSettings
            // 
            this.miSunlightSettings.Index = 3;
            this.miSunlightSettings.Text = "&Sunlight Settings...";
            this.miSunlightSettings.Click += new System.EventHandler(this.SunlightSettings_Click);
            // 
            // miTexturePaths
            // 
            this.miTexturePaths.Index = 4;
            this.miTexturePaths.Text = "&Texture Paths...";
            this.miTexturePaths.Click += new System.EventHandler(this.TexturePaths_Click);
            // 
            // miShadowSettings
            // 
            this.miShadowSettings.Index = 5;
            this.miShadowSettings.Text = "&Shadow Settings...";
            this.miShadowSettings.Click += new System.EventHandler(this.ShadowSettings_Click);
            // 
            // miRendererSettings
            // 
            this.miRendererSettings.Index = 6;
            this.miRendererSettings.Text = "&Renderer Settings...";
            this.miRendererSettings.Click += new System.EventHandler(this.RendererSettings_Click);
            // 
            // miAdvancedSettings
            // 
            this.miAdvancedSettings.Index = 7;
            this.miAdvancedSettings.Text = "&Advanced Settings...";
            this.miAdvancedSettings.Click += new System.EventHandler(this.AdvancedSettings_Click);

            // 
            // miCollision
            // 
            this.miCollision.Index = 2;
            this.miCollision.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miToggleCollision,
            this.miClearAllCollisions,
            this.miGenerateCollisionForSelection,
            this.miClearCollisionForSelection,
            this.miCollisionSeparatorLine,
            this.miGenerateCollisionMeshes,
            this.miGenerateCollisionMeshesFloorsStairs,
            this.miGenerateCollisionMeshesFloorsStairsTopography,
            this.miGenerateCollisionMeshesFloorsStairsWallsColumns,
            this.miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography});
            this.miCollision.Text = "&Collision";
            // 
            // miToggleCollision
            // 
            this.miToggleCollision.Index = 0;
            this.miToggleCollision.Text = "&Toggle Collision ON/OFF (c)";
            this.miToggleCollision.Click += new System.EventHandler(this.OnToggleCollisionMeshes);
            // 
            // miClearAllCollisions
            // 
            this.miClearAllCollisions.Index = 1;
            this.miClearAllCollisions.Text = "&Clear All Collision Meshes";
            this.miClearAllCollisions.Click += new System.EventHandler(this.OnClearAllCollisionMeshesInScene);
            // 
            // miGenerateCollisionForSelection
            // 
            this.miGenerateCollisionForSelection.Index = 2;
            this.miGenerateCollisionForSelection.Text = "&Generate Collision Mesh For Selection";
            this.miGenerateCollisionForSelection.Click += new System.EventHandler(this.OnGenerateCollisionMeshForSelection);
            // 
            // miClearCollisionForSelection
            // 
            this.miClearCollisionForSelection.Index = 3;
            this.miClearCollisionForSelection.Text = "&Clear Collision Mesh For Selection";
            this.miClearCollisionForSelection.Click += new System.EventHandler(this.OnClearCollisionMeshForSelection);
            // 
            // separator line
            // 
            this.miCollisionSeparatorLine.Index = 4;
            this.miCollisionSeparatorLine.Text = "-";
            // 
            // miGenerateCollisionMeshes
            // 
            this.miGenerateCollisionMeshes.Index = 5;
            this.miGenerateCollisionMeshes.Text = "&Generate Collision Meshes (Everything)";
            this.miGenerateCollisionMeshes.Click += new System.EventHandler(this.GenerateCollisionMeshes_Click);
            // 
            // miGenerateCollisionMeshesFloorsStairs
            // 
            this.miGenerateCollisionMeshesFloorsStairs.Index = 6;
            this.miGenerateCollisionMeshesFloorsStairs.Text = "&Generate Collision Meshes (Floors|Stairs)";
            this.miGenerateCollisionMeshesFloorsStairs.Click += new System.EventHandler(this.GenerateCollisionMeshes_Click_1);
            // 
            // miGenerateCollisionMeshesFloorsStairsTopography
            // 
            this.miGenerateCollisionMeshesFloorsStairsTopography.Index = 7;
            this.miGenerateCollisionMeshesFloorsStairsTopography.Text = "&Generate Collision Meshes (Floors|Stairs|Topography)";
            this.miGenerateCollisionMeshesFloorsStairsTopography.Click += new System.EventHandler(this.GenerateCollisionMeshes_Click_2);
            // 
            // miGenerateCollisionMeshesFloorsStairsWallsColumns
            // 
            this.miGenerateCollisionMeshesFloorsStairsWallsColumns.Index = 8;
            this.miGenerateCollisionMeshesFloorsStairsWallsColumns.Text = "&Generate Collision Meshes (Floors|Stairs|Walls|Columns)";
            this.miGenerateCollisionMeshesFloorsStairsWallsColumns.Click += new System.EventHandler(this.GenerateCollisionMeshes_Click_3);
            // 
            // miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography
            // 
            this.miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography.Index = 9;
            this.miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography.Text = "&Generate Collision Meshes (Floors|Stairs|Walls|Columns|Topography)";
            this.miGenerateCollisionMeshesFloorsStairsWallsColumnsTopography.Click += new System.EventHandler(this.GenerateCollisionMeshes_Click_4);

            // 
            // miVisibility
            // 
            this.miVisibility.Index = 3;
            this.miVisibility.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miHideSelected,
            this.miUnhideAll,
            this.miLinksVisibility,
            this.miSectioning,
            this.miViewpoints});
            this.miVisibility.Text = "&Visibility";
            // 
            // miHideSelected
            // 
            this.miHideSelected.Index = 0;
            this.miHideSelected.Text = "&Hide Selected Objects (h)";
            this.miHideSelected.Click += new System.EventHandler(this.HideSelected_Click);
            // 
            // miUnhideAll
            // 
            this.miUnhideAll.Index = 1;
            this.miUnhideAll.Text = "&Unhide All Objects (u)";
            this.miUnhideAll.Click += new System.EventHandler(this.UnhideAll_Click);
            // 
            // miLinksVisibility
            // 
            this.miLinksVisibility.Index = 2;
            this.miLinksVisibility.Text = "&Submodel Visibility...";
            this.miLinksVisibility.Click += new System.EventHandler(this.LinksVisibility_Click);
            // 
            // miSectioning
            // 
            this.miSectioning.Index = 3;
            this.miSectioning.Text = "&Sectioning...";
            this.miSectioning.Click += new System.EventHandler(this.Sectioning_Click);
            // 
            // miViewpoints
            // 
            this.miViewpoints.Index = 4;
            this.miViewpoints.Text = "&Viewpoints...";
            this.miViewpoints.Click += new System.EventHandler(this.Viewpoints_Click);

            // 
            // miInformation
            //
            this.miInfo.Index = 4;
            this.miInfo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSelectionInfo,
            this.miSceneTree,
            this.miMeasure});
            this.miInfo.Text = "&Information";
            // 
            // miSelectionInfo
            // 
            this.miSelectionInfo.Index = 0;
            this.miSelectionInfo.Text = "&Selection Info";
            this.miSelectionInfo.Click += new System.EventHandler(this.HelpSelectionInfo_Click);
            // 
            // miSceneTree
            // 
            this.miSceneTree.Index = 1;
            this.miSceneTree.Text = "&Scene Tree...";
            this.miSceneTree.Click += new System.EventHandler(this.SceneTree_Click);
            // 
            // miMeasure
            // 
            this.miMeasure.Index = 2;
            this.miMeasure.Text = "&Measure Distance...";
            this.miMeasure.Click += new System.EventHandler(this.Measure_Click);

            // 
            // miSelectMode
            // 
            this.miSelectMode.Index = 5;
            this.miSelectMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSelectModeSceneObject,
            this.miSelectModeFace,
            this.miSelectModeTriangle});
            this.miSelectMode.Text = "&Select Mode";
            // 
            // miSelectModeSceneObject
            // 
            this.miSelectModeSceneObject.Index = 0;
            this.miSelectModeSceneObject.Text = "&Object";
            this.miSelectModeSceneObject.Checked = true;
            this.miSelectModeSceneObject.Click += new System.EventHandler(this.SelectModeSceneObject_Click);
            // 
            // miSelectModeFace
            // 
            this.miSelectModeFace.Index = 1;
            this.miSelectModeFace.Text = "&Face";
            this.miSelectModeFace.Checked = false;
            this.miSelectModeFace.Click += new System.EventHandler(this.SelectModeFace_Click);
            // 
            // miSelectModeTriangle
            // 
            this.miSelectModeTriangle.Index = 2;
            this.miSelectModeTriangle.Text = "&Triangle";
            this.miSelectModeTriangle.Checked = false;
            this.miSelectModeTriangle.Click += new System.EventHandler(this.SelectModeTriangle_Click);

            // 
            // miGeometry
            // 
            this.miGeometry.Index = 6;
            this.miGeometry.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFixNormalsOnSelection,
            this.miFixNormalsOnAllObjects,
            this.miFlipNormalsOnSelection});
            this.miGeometry.Text = "&Geometry";
            // 
            // miFixNormalsOnSelection
            // 
            this.miFixNormalsOnSelection.Index = 0;
            this.miFixNormalsOnSelection.Text = "&Fix Normals On Selected Objects (for IFC geometry)";
            this.miFixNormalsOnSelection.Click += new System.EventHandler(this.FixNormalsOnSelection_Click);
            // 
            // miFixNormalsOnAllObjects
            // 
            this.miFixNormalsOnAllObjects.Index = 1;
            this.miFixNormalsOnAllObjects.Text = "&Fix Normals On All Objects (for IFC geometry)";
            this.miFixNormalsOnAllObjects.Click += new System.EventHandler(this.FixNormalsOnAllObjects_Click);
            // 
            // miFlipNormalsOnSelection
            // 
            this.miFlipNormalsOnSelection.Index = 2;
            this.miFlipNormalsOnSelection.Text = "&Flip Normals On Selection";
            this.miFlipNormalsOnSelection.Click += new System.EventHandler(this.FlipNormalsOnSelection_Click);

            // 
            // miFiltering
            // 
            this.miFiltering.Index = 7;
            this.miFiltering.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miColorCoding});
            this.miFiltering.Text = "&Filtering";
            // 
            // miColorCoding
            // 
            this.miColorCoding.Index = 0;
            this.miColorCoding.Text = "&Filtering Manager...";
            this.miColorCoding.Click += new System.EventHandler(this.ColorCoding_Click);

            // 
            // miMarkupsAndBcf
            // 
            this.miLabels.Index = 8;
            this.miLabels.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miBcfManager,
            this.miCreateMarkup,
            this.miRemoveAllLabels,
            this.miRemoveAllMarkups});
            this.miLabels.Text = "&Markups and BCF";
            // 
            // miBcfManager
            // 
            this.miBcfManager.Index = 0;
            this.miBcfManager.Text = "&BCF Manager...";
            this.miBcfManager.Click += new System.EventHandler(this.BcfManager_Click);
            // 
            // miCreateMarkup
            // 
            this.miCreateMarkup.Index = 1;
            this.miCreateMarkup.Text = "&Create Markup...";
            this.miCreateMarkup.Click += new System.EventHandler(this.Markup_Click);
            // 
            // miRemoveAllLabels
            // 
            this.miRemoveAllLabels.Index = 2;
            this.miRemoveAllLabels.Text = "&Remove all 3D-labels";
            this.miRemoveAllLabels.Click += new System.EventHandler(this.RemoveAllLabels_Click);
            // 
            // miRemoveAllMarkups
            // 
            this.miRemoveAllMarkups.Index = 3;
            this.miRemoveAllMarkups.Text = "&Remove all Markups";
            this.miRemoveAllMarkups.Click += new System.EventHandler(this.RemoveAllMarkups_Click);

            // 
            // miCollaboration
            // 
            this.miCollaboration.Index = 9;
            this.miCollaboration.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.GenerateMeetingID,
            this.ConnectPhotonReal,
            this.DisconnectPhotonReal});
            this.miCollaboration.Text = "&Collaboration";
            // 
            // GenerateMeetingID
            // 
            this.GenerateMeetingID.Index = 0;
            this.GenerateMeetingID.Text = "&Generate New Meeting ID...";
            this.GenerateMeetingID.Click += new System.EventHandler(this.GenerateMeetingId_Click);
            // 
            // ConnectPhotonReal
            // 
            this.ConnectPhotonReal.Index = 1;
            this.ConnectPhotonReal.Text = "&Connect to Meeting...";
            this.ConnectPhotonReal.Click += new System.EventHandler(this.PhotonConnect_Click);
            // 
            // DisconnectPhotonReal
            // 
            this.DisconnectPhotonReal.Index = 2;
            this.DisconnectPhotonReal.Text = "&Disconnect from Meeting";
            this.DisconnectPhotonReal.Click += new System.EventHandler(this.PhotonDisconnect_Click);

            if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL
                || (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED))
            {
                this.GenerateMeetingID.Enabled = false;
                this.ConnectPhotonReal.Enabled = false;
                this.DisconnectPhotonReal.Enabled = false;
            }
            else if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER)
            {
                this.GenerateMeetingID.Enabled = false;
                this.ConnectPhotonReal.Enabled = false;
            }

            // 
            // miHelp
            //
            this.miHelp.Index = 10;
            this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.HelpAbout,
            this.HelpSetupSimpleScene,
            this.HelpSetupTestScene,
            this.HelpGoToCoordinate,
            this.HelpRunCommand,
            this.HelpShowInMemoryLog,
            this.LicenseOptionsDialog});
            this.miHelp.Text = "&Help";

            // 
            // HelpAbout
            // 
            this.HelpAbout.Index = 0;
            this.HelpAbout.Text = "&About";
            this.HelpAbout.Click += new System.EventHandler(this.HelpAbout_Click);
            // 
            // HelpSetupSimpleScene
            // 
            this.HelpSetupSimpleScene.Index = 1;
            this.HelpSetupSimpleScene.Text = "&Setup Simple Scene";
            this.HelpSetupSimpleScene.Click += new System.EventHandler(this.OnFileSetupSimpleScene);
            // 
            // HelpSetupTestScene
            // 
            this.HelpSetupTestScene.Index = 2;
            this.HelpSetupTestScene.Text = "&Setup Test Scene";
            this.HelpSetupTestScene.Click += new System.EventHandler(this.OnHelpSetupTestScene);
            // 
            // HelpGoToCoordinate
            // 
            this.HelpGoToCoordinate.Index = 3;
            this.HelpGoToCoordinate.Text = "&Go to coordinate...";
            this.HelpGoToCoordinate.Click += new System.EventHandler(this.OnHelpGoToCoordinate);
            // 
            // HelpRunCommand
            // 
            this.HelpRunCommand.Index = 4;
            this.HelpRunCommand.Text = "&Run command...";
            this.HelpRunCommand.Click += new System.EventHandler(this.RunCommand_Click);
            // 
            // HelpShowInMemoryLog
            // 
            this.HelpShowInMemoryLog.Index = 5;
            this.HelpShowInMemoryLog.Text = "&Show in-memory log...";
            this.HelpShowInMemoryLog.Click += new System.EventHandler(this.ShowInMemoryLog_Click);
            // 
            // LicenseOptionsDialog
            // 
            this.LicenseOptionsDialog.Index = 6;
            this.LicenseOptionsDialog.Text = "&License Options Dialog";
            this.LicenseOptionsDialog.Click += new System.EventHandler(this.OnLicenseOptionsDialog);

            if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER)
            {
                this.HelpSetupSimpleScene.Enabled = false;
                this.HelpSetupTestScene.Enabled = false;
                this.HelpRunCommand.Enabled = false;
                this.LicenseOptionsDialog.Enabled = false;
            }

            // 
            // progressBar1
            // 
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._progressBar.Location = new System.Drawing.Point(150, 180);
            this._progressBar.Name = "progressBar1";
            this._progressBar.Size = new System.Drawing.Size(300, 30);
            this._progressBar.Visible = false;
            this._progressBar.Minimum = 1;
            this._progressBar.Step = 1;


            // 
            // _SceneHandlerDotNET
            // 
            this._sceneHandlerDotNET.getOrCreateControl().Name = "_SceneHandlerDotNET";
            this._sceneHandlerDotNET.getOrCreateControl().TabIndex = 0;
            this._sceneHandlerDotNET.getOrCreateControl().ClientSize = new System.Drawing.Size(1024, 514);
            this._sceneHandlerDotNET.getOrCreateControl().Dock = System.Windows.Forms.DockStyle.Fill;          


            // 
            // statusBarPanel1
            //
            this._statusBarPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
            this._statusBarPanel1.Text = "Ready...";
            this._statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;

            // 
            // statusBarPanel2
            //
            this._statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
            this._statusBarPanel2.ToolTipText = "Started: " + System.DateTime.Now.ToShortTimeString();
            this._statusBarPanel2.Text = System.DateTime.Today.ToLongDateString();
            this._statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;

            // 
            // statusBar
            //
            this._statusBar.ShowPanels = true;
            this._statusBar.Panels.Add(this._statusBarPanel1);
            this._statusBar.Panels.Add(this._statusBarPanel2);


            // 
            // ViewerGUIMainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 534);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._sceneHandlerDotNET.getOrCreateControl());
            this.Controls.Add(this._statusBar);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";

            String titleStr;
            if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER)
            {
                titleStr = "BIMXplorer Meeting Viewer";
            }
            else
            {
                titleStr = "BIMXplorer";
            }
            titleStr += " v";
            titleStr += BIMXGlobalsDotNet.BIMX_VERSION_WITH_DOTS_STR;
            if (this._applicationMode == BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL)
            {
                titleStr += " [Trial Version]";
            }
            this.Text = titleStr;

            this.Icon = Properties.Resources.BIMXIcons;

            this.ResumeLayout(false);
        }

        /// <summary>
        /// A cancel in the save prompt is only offered when the user closes the form. Closes for
        /// other reasons, such as Windows shutdown, skip the prompt. In every path that is not
        /// cancelled, the Photon thread is stopped before the form goes.
        /// </summary>
        private void ViewerGUIMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // May show a Yes/No/Cancel prompt and then a Save As dialog, both modal, before
                // the close goes ahead.
                BIMX_CHECK_SAVE_RESULT result = this.CheckAndHandleNeedForSave();
                if (result == BIMX_CHECK_SAVE_RESULT.USER_CANCELED)
                {
                    // Setting Cancel keeps the form open, and returning here also skips the Photon
                    // shutdown below, so a cancelled close leaves any meeting running.
                    e.Cancel = true;
                    return;
                }
            }

            // This seems to be necessary to be able to close BIMXplorer without the risk of not being able to restart...
            stopPhotonThread();

            // Leave the meeting and stop the client's update thread before the form goes
            if (_photonClient != null)
            {
                // Cleanup is called directly instead of waiting for OnDisconnected, so the
                // client's update thread ends before the form goes. A later OnDisconnected then
                // finds the client null and only logs.
                DisconnectFromPhoton();
                EndPhotonThreadAndCleanup();
            }
        }

        private void ViewerGUIMainForm_SizeChanged(object sender, EventArgs e)
        {
            // Uses the outer Size, borders included, not ClientSize. Example: a 1040x573 window
            // gives x=346, y=256 and width 346.
            System.Drawing.Size newFormSize = this.Size;
            int width = newFormSize.Width;
            int height = newFormSize.Height;
            int xoffset = width / 3;
            int yoffset = height / 2 - 30;

            _progressBar.Location = new System.Drawing.Point(xoffset, yoffset);
            _progressBar.Size = new System.Drawing.Size(xoffset, 30);
        }

        /// <summary>
        /// Returns USER_CANCELED only when the user picks Cancel. "No", no changes, no file
        /// manager, or a dismissed Save As dialog all return USER_PRESSED_NO, so callers carry on.
        /// </summary>
        private BIMX_CHECK_SAVE_RESULT CheckAndHandleNeedForSave()
        {
            // Stays USER_PRESSED_NO when there is no file manager or no unsaved change, so callers
            // go ahead without prompting.
            BIMX_CHECK_SAVE_RESULT result = BIMX_CHECK_SAVE_RESULT.USER_PRESSED_NO;
            // Set on Yes when the scene has no file name yet, or when saving only the changes
            // fails. Either way the Save As dialog below is shown.
            bool doSaveAs = false;

            FileIOInfoManagerDotNET fileIoManager = _sceneHandlerDotNET.getFileIOInfoManager();
            if (fileIoManager != null)
            {
                // hasAnyChanges covers geometry and non-geometry edits. Only when it is true is
                // the user asked at all.
                if (fileIoManager.hasAnyChanges())
                {
                    // Ask user if he/her wants to save the changes...
                    String fileName = "Do you want to save the changes you made to:\n";
                    // The prompt shows only the file name, not the full path. An unsaved scene is
                    // shown as "[unnamed]".
                    if (fileIoManager.hasFileNameGrz())
                    {
                        fileName += Path.GetFileName(fileIoManager.getFileNameGrz());
                    }
                    else
                    {
                        fileName += "[unnamed]";
                    }
                    // In a Yes/No/Cancel box, closing it with Esc or the close button returns
                    // Cancel, which aborts the caller.
                    DialogResult dialogResult = MessageBox.Show(fileName, "BIMXplorer", MessageBoxButtons.YesNoCancel);
                    if (dialogResult == DialogResult.Yes)
                    {
                        // Yes - save...
                        if (fileIoManager.hasFileNameGrz())
                        {
                            // When geometry changed, the whole file is rewritten through
                            // saveBinaryFile. Otherwise only the changes are written. If that
                            // incremental save fails, the code falls back to Save As.
                            if (fileIoManager.hasGeometryChanges())
                            {
                                // Save with geometry...
                                bool saveWithGeometry = false;
                                // Makes the same saveBinaryFile call, with the same flag, as Save
                                // As, but to the file's existing name.
                                _sceneHandlerDotNET.saveBinaryFile(fileIoManager.getFileNameGrz(), saveWithGeometry);

                                // Return
                                result = BIMX_CHECK_SAVE_RESULT.USER_SAVED;
                                return result;
                            }
                            else
                            {
                                // saveGrzFileChanges reports success. A false result drops to the
                                // Save As dialog instead of losing the edits.
                                if (_sceneHandlerDotNET.saveGrzFileChanges())
                                {
                                    // Return
                                    result = BIMX_CHECK_SAVE_RESULT.USER_SAVED;
                                    return result;
                                }
                                else
                                {
                                    doSaveAs = true;
                                }
                            }
                        }
                        else
                        {
                            doSaveAs = true;
                        }
                    }
                    else if (dialogResult == DialogResult.Cancel)
                    {
                        result = BIMX_CHECK_SAVE_RESULT.USER_CANCELED;
                        return result;
                    }
                    else if (dialogResult == DialogResult.No)
                    {
                        // No - continue with application closing, but do NOT save
                        result = BIMX_CHECK_SAVE_RESULT.USER_PRESSED_NO;
                        return result;
                    }
                }
            }

            // Reached only from the Yes branch. A dismissed dialog falls through and returns
            // USER_PRESSED_NO.
            if (doSaveAs)
            {
                bool gotFileName = false;
                String fileName = "NOTHING";

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // The only filter offered is .bmx, so Save As from here always targets that
                // format.
                saveFileDialog.Filter = "BIMXplorer file (*.bmx)|*.bmx";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.AddExtension = true;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    gotFileName = true;
                    fileName = saveFileDialog.FileName;
                }
                if (gotFileName)
                {
                    bool saveWithGeometry = false;
                    _sceneHandlerDotNET.saveBinaryFile(fileName, saveWithGeometry);

                    // Return
                    result = BIMX_CHECK_SAVE_RESULT.USER_SAVED_AS;
                    return result;
                }
            }

            return result;
        }

        private void FileExit_Click(object sender, System.EventArgs e)
        {
            // Close raises FormClosing, so Exit gets the same save prompt and meeting shutdown as
            // the window's close button.
            this.Close();
        }

        private void OnCouchDBUpload(object sender, System.EventArgs e)
        {
        }

        private void OnCouchDBDownload(object sender, System.EventArgs e)
        {
        }

        private void OnCouchDBModify(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Sends two non-ASCII strings to the engine and reads each back. The message shows the
        /// original next to both returned strings, so a mismatch shows that Unicode does not
        /// survive the round trip.
        /// </summary>
        private void TestJapanese()
        {
            String japaneseStr = "家具モデル";
            String theIntString = "Test med åäöÅÄÖ";
            // Each set is read back before the next set, because the engine holds only one string
            // at a time.
            _sceneHandlerDotNET.setUnicodeString(japaneseStr);
            String japaneseFromBIMX = _sceneHandlerDotNET.getUnicodeString();
            _sceneHandlerDotNET.setUnicodeString(theIntString);
            String theInt = _sceneHandlerDotNET.getUnicodeString();
            
            String theMsg = "Testing Japanese (and Scandi) " + " \n";
            theMsg += japaneseStr + " \n";
            theMsg += japaneseFromBIMX + " \n";
            theMsg += theInt + " \n";
            System.Windows.Forms.MessageBox.Show(theMsg);
        }

        private void HelpAbout_Click(object sender, System.EventArgs e)
        {
            // Static help text only, with no engine call.
            String theMsg = "Questions, Comments, Bugs? " + " \n";
            theMsg += "Contact: " + " \n";
            theMsg += "info@viewer-support.example";
            System.Windows.Forms.MessageBox.Show(theMsg);
        }

        /// <summary>
        /// The markup dialog is created once and reused. Create-markup mode is re-enabled on every
        /// click, even if the dialog is already open.
        /// </summary>
        private void Markup_Click(object sender, System.EventArgs e)
        {
            // Created once and reused. Closing the dialog elsewhere must hide it rather than
            // dispose it, or the next Show would act on a disposed form.
            if (_theMarkupDialog == null)
            {
                _theMarkupDialog = new MarkupDialog(_sceneHandlerDotNET);
                _theMarkupDialog.Owner = this;
            }
            // Markup mode is set before the dialog is shown, so the first click in the view can
            // already place a markup.
            _sceneHandlerDotNET.setCreateMarkupMode(true);
            _theMarkupDialog.Show();
        }

        private void Measure_Click(object sender, System.EventArgs e)
        {
            // Same reuse pattern as the markup dialog. Measure mode is switched on with every
            // click, even when the dialog is already open.
            if (_theMeasureDialog == null)
            {
                _theMeasureDialog = new MeasureDialog(_sceneHandlerDotNET);
                _theMeasureDialog.Owner = this;
            }
            _sceneHandlerDotNET.setMeasureDistanceMode(true);
            _theMeasureDialog.Show();
        }

        /// <summary>
        /// Section planes need the GPU renderer. On the other renderer the user is told how to
        /// switch, and no dialog or section mode is started.
        /// </summary>
        private void Sectioning_Click(object sender, System.EventArgs e)
        {
            if (!_sceneHandlerDotNET.getTryToUseGpuRenderer())
            {
                String theMsg = "You are currently using the OpenGL 4.3 Renderer." + " \n";
                theMsg += "Section planes are only supported with the OpenGL 4.5 Renderer." + " \n";
                theMsg += "Use Settings->Renderer Settings to make the required changes." + " \n";
                System.Windows.Forms.MessageBox.Show(theMsg);
                return;
            }
            if (_theSectioningDialog == null)
            {
                _theSectioningDialog = new SectioningDialog(_sceneHandlerDotNET);
                _theSectioningDialog.Owner = this;
            }
            // Section-definition mode starts only on the GPU renderer, because the check above
            // returns first otherwise.
            _sceneHandlerDotNET.setDefineSectionPlaneMode(true);
            _theSectioningDialog.Show();
        }

        private void Viewpoints_Click(object sender, System.EventArgs e)
        {
            // Once created, this dialog starts getting sender-0 engine events from onEngineEvent.
            // Before the first click it misses all of them.
            if (_theViewpointsDialog == null)
            {
                _theViewpointsDialog = new ViewpointsDialog(_sceneHandlerDotNET);
                _theViewpointsDialog.Owner = this;
            }
            _theViewpointsDialog.Show();
        }

        private void BcfManager_Click(object sender, System.EventArgs e)
        {
            // Same lazy pattern. Its presence also turns on BCF event forwarding in onEngineEvent.
            if (_theBcfDialog == null)
            {
                _theBcfDialog = new BcfDialog(_sceneHandlerDotNET);
                _theBcfDialog.Owner = this;
            }
            _theBcfDialog.Show();
        }

        private void HelpSelectionInfo_Click(object sender, System.EventArgs e)
        {
            // Uses the properties dialog built in the constructor, so it is never null here.
            _thePropertiesDialog.Show();
        }

        private void GraphicsSettings_Click(object sender, EventArgs e)
        {
            // A new modeless settings dialog is created on every click, so repeated clicks open
            // separate copies.
            GraphicsSettingsDialog graphicsSettingsDialog = new GraphicsSettingsDialog(_sceneHandlerDotNET);
            graphicsSettingsDialog.Owner = this;
            graphicsSettingsDialog.Show();
        }

        private void CameraSettings_Click(object sender, EventArgs e)
        {
            // Same per-click pattern as graphics settings: a new modeless copy each time.
            CameraDialog cameraDialog = new CameraDialog(_sceneHandlerDotNET);
            cameraDialog.Owner = this;
            cameraDialog.Show();
        }

        private void VRSettings_Click(object sender, EventArgs e)
        {
            // Same per-click pattern: a new modeless copy each time.
            VRSettingsDialog vrSettingsDialog = new VRSettingsDialog(_sceneHandlerDotNET);
            vrSettingsDialog.Owner = this;
            vrSettingsDialog.Show();
        }

        private void SunlightSettings_Click(object sender, EventArgs e)
        {
            // Same per-click pattern: a new modeless copy each time.
            SunLightDialog sunLightDialog = new SunLightDialog(_sceneHandlerDotNET);
            sunLightDialog.Owner = this;
            sunLightDialog.Show();
        }

        /// <summary>
        /// Shadows have the same GPU renderer requirement as sectioning.
        /// </summary>
        private void ShadowSettings_Click(object sender, EventArgs e)
        {
            if (!_sceneHandlerDotNET.getTryToUseGpuRenderer())
            {
                String theMsg = "You are currently using the OpenGL 4.3 Renderer." + " \n";
                theMsg += "Shadows are only supported with the OpenGL 4.5 Renderer." + " \n";
                theMsg += "Use Settings->Renderer Settings to make the required changes." + " \n";
                System.Windows.Forms.MessageBox.Show(theMsg);
                return;
            }

            // Reached only on the GPU renderer. After that it follows the same per-click pattern
            // as the other settings dialogs.
            ShadowsDialog shadowsDialog = new ShadowsDialog(_sceneHandlerDotNET);
            shadowsDialog.Owner = this;
            shadowsDialog.Show();
        }

        private void RendererSettings_Click(object sender, EventArgs e)
        {
            // Always available, because this is where the user switches renderer to unlock
            // sections and shadows.
            RendererSettingsDialog rendererSettingsDialog = new RendererSettingsDialog(_sceneHandlerDotNET);
            rendererSettingsDialog.Owner = this;
            rendererSettingsDialog.Show();
        }

        private void AdvancedSettings_Click(object sender, EventArgs e)
        {
            // Same per-click pattern: a new modeless copy each time.
            AdvancedSettingsDialog advancedSettingsDialog = new AdvancedSettingsDialog(_sceneHandlerDotNET);
            advancedSettingsDialog.Owner = this;
            advancedSettingsDialog.Show();
        }

        private void LinksVisibility_Click(object sender, System.EventArgs e)
        {
            // Same per-click pattern: a new modeless copy each time.
            LinkVisibilityDialog linkVisibilityDialog = new LinkVisibilityDialog(_sceneHandlerDotNET);
            linkVisibilityDialog.Owner = this;
            linkVisibilityDialog.Show();
        }

        private void TexturePaths_Click(object sender, System.EventArgs e)
        {
            // Same per-click pattern: a new modeless copy each time.
            TexturePathsDialog texturePathsDialog = new TexturePathsDialog(_sceneHandlerDotNET);
            texturePathsDialog.Owner = this;
            texturePathsDialog.Show();
        }

        private void SceneTree_Click(object sender, System.EventArgs e)
        {
            // Shows the scene tree built in the constructor, which has been getting events since
            // startup.
            _theSceneTreeDialog.Show();
        }

        /// <summary>
        /// The number passed to generateCollisionMeshes picks the object set, matching the menu
        /// text: 0 everything, 1 floors/stairs, 2 adds topography, 3 adds walls/columns, 4 adds
        /// both. The Yes/No answer decides whether links are included.
        /// </summary>
        private void GenerateCollisionMeshes_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to include Links?", "Generate Collision Meshes", MessageBoxButtons.YesNo);
            // A Yes/No box has no Cancel, so one of the two branches always runs and meshes are
            // always generated.
            if (dialogResult == DialogResult.Yes)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(0, true);
                return;
            }
            else if (dialogResult == DialogResult.No)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(0, false);
                return;
            }
        }

        private void GenerateCollisionMeshes_Click_1(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to include Links?", "Generate Collision Meshes", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // Same flow as the everything case with object set 1: floors and stairs.
                _sceneHandlerDotNET.generateCollisionMeshes(1, true);
                return;
            }
            else if (dialogResult == DialogResult.No)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(1, false);
                return;
            }
        }

        private void GenerateCollisionMeshes_Click_2(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to include Links?", "Generate Collision Meshes", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // Object set 2: floors, stairs and topography.
                _sceneHandlerDotNET.generateCollisionMeshes(2, true);
                return;
            }
            else if (dialogResult == DialogResult.No)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(2, false);
                return;
            }
        }

        private void GenerateCollisionMeshes_Click_3(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to include Links?", "Generate Collision Meshes", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // Object set 3: floors, stairs, walls and columns.
                _sceneHandlerDotNET.generateCollisionMeshes(3, true);
                return;
            }
            else if (dialogResult == DialogResult.No)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(3, false);
                return;
            }
        }

        private void GenerateCollisionMeshes_Click_4(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to include Links?", "Generate Collision Meshes", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // Object set 4: all of set 3 plus topography.
                _sceneHandlerDotNET.generateCollisionMeshes(4, true);
                return;
            }
            else if (dialogResult == DialogResult.No)
            {
                _sceneHandlerDotNET.generateCollisionMeshes(4, false);
                return;
            }
        }

        private void OnToggleCollisionMeshes(object sender, EventArgs e)
        {
            // No confirmation is asked, matching the "c" key shown in the menu text.
            _sceneHandlerDotNET.toggleCollision();
        }

        private void OnClearAllCollisionMeshesInScene(object sender, EventArgs e)
        {
            // Only Yes clears. No leaves every collision mesh in place.
            DialogResult dialogResult = MessageBox.Show("Do you want to clear/remove all collision meshes in the scene?", "Clear Collision Meshes", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                _sceneHandlerDotNET.clearAllCollisionMeshesInScene();
                return;
            }
        }

        /// <summary>
        /// Tri-mesh maps to 0, and the other choice to 1. Cancel generates nothing.
        /// </summary>
        private void OnGenerateCollisionMeshForSelection(object sender, EventArgs e)
        {
            // A fresh modal dialog on each click. It is disposed after use because closing a form
            // shown with ShowDialog does not dispose it.
            CollisionMeshOptionsDialog theColMshDialog = new CollisionMeshOptionsDialog();
            theColMshDialog.StartPosition = FormStartPosition.CenterParent;
            if (theColMshDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (theColMshDialog.useTriMesh())
                {
                    // The option choice maps to 0 or 1, and the engine gets nothing when the
                    // dialog is not confirmed with OK.
                    _sceneHandlerDotNET.generateCollisionMeshForSelection(0);
                }
                else
                {
                    _sceneHandlerDotNET.generateCollisionMeshForSelection(1);
                }
            }
            theColMshDialog.Dispose();
        }

        private void OnClearCollisionMeshForSelection(object sender, EventArgs e)
        {
            // Acts on the current selection without asking.
            _sceneHandlerDotNET.clearCollisionMeshForSelection();
        }

        private void ToggleSSAO_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.toggleSSAO();
        }

        private void ToggleSky_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.toggleSky();
        }

        private void OnFileOpen(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "GRX files (*.grx)|*.grx";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = openFileDialog.FileName;
            }
            if (gotFileName)
            {
                _sceneHandlerDotNET.loadBinaryFile(fileName);
            }
        }

        /// <summary>
        /// With an empty scene there is nothing to attach viewpoints to, so the command returns
        /// before the file dialog is shown.
        /// </summary>
        private void OnFileAddViewpointsFromBmx(object sender, System.EventArgs e)
        {
            // The empty-scene check passes if the database or root group is null, so in that case
            // the file dialog is still shown.
            daltaRio.DatabaseDotNET theDatabase = _sceneHandlerDotNET.getDatabase();
            if (theDatabase != null)
            {
                daltaRio.GroupDotNET rootGroup = theDatabase.getOrCreateRootGroup();
                if (rootGroup != null)
                {
                    // A root group with no children means no model is loaded, and the command ends
                    // without a message.
                    if (rootGroup.getNumberOfChildren() < 1)
                    {
                        return;
                    }
                }
            }

            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            // Both filter entries list only *.bmx, so other files can still be chosen by typing a
            // name but are skipped by the extension check below.
            openFileDialog.Filter = "All supported files|*.bmx|BIMXplorer files (*.bmx)|*.bmx";
            openFileDialog.FilterIndex = 1;
            String extStr = null;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (openFileDialog.FileName != null)
                {
                    fileName = openFileDialog.FileName;
                    extStr = Path.GetExtension(fileName);
                    gotFileName = true;
                }
            }

            if (gotFileName)
            {
                // Extension matching is case-sensitive and only these three spellings are
                // accepted. A file named .bMx is silently skipped.
                if ((extStr == ".BMX") || (extStr == ".bmx") || (extStr == ".Bmx"))
                {
                    _sceneHandlerDotNET.loadBcfAndViewpointsFromBinaryFile(fileName, 0);
                }
            }

            // The bar is hidden even when nothing was loaded, so a bar left visible by an earlier
            // step does not stay on screen.
            _progressBar.Hide();
        }
        
        /// <summary>
        /// Add keeps the current scene. Only when the scene is empty does the first file replace
        /// the database and take no link. Every later file is appended.
        /// </summary>
        private void OnFileAdd_New(object sender, System.EventArgs e)
        {
            bool emptyScene = false;

            // Check if this is an empty scene...
            DatabaseDotNET theDatabase = _sceneHandlerDotNET.getDatabase();
            if (theDatabase != null)
            {
                GroupDotNET rootGroup = theDatabase.getOrCreateRootGroup();
                if (rootGroup != null)
                {
                    // Empty means the root group has no children. Only then does the first file
                    // replace the database and the camera go home.
                    if (rootGroup.getNumberOfChildren() < 1)
                    {
                        emptyScene = true;
                    }
                }
            }

            // A single file is linked by default. Several files switch this off below for the
            // whole batch.
            bool createLink = true;
            bool gotFileName = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            // The "All supported" entry lists every loadable format. Each format also has its own
            // entry, which only narrows what the dialog shows.
            openFileDialog.Filter = "All supported files|*.bmx;*.grx;*.grz;*.ifc;*.skp;*.3ds;*.fbx|BIMXplorer files (*.bmx)|*.bmx|OLD BIMXplorer files (*.grx)|*.grx|OLD BIMXplorer files (*.grz)|*.grz|IFC files (*.ifc)|*.ifc|SketchUp files (*.skp)|*.skp|3DS Files (*.3ds)|*.3ds|FBX files (*.fbx)|*.fbx";
            openFileDialog.FilterIndex = 1;
            int numFiles = 0;
            int fileNumber = 0;
            String extStr = null;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // FileNames is checked for content, so gotFileName is true only when at least one
                // path came back.
                if ((openFileDialog.FileNames != null) && (openFileDialog.FileNames.Length > 0))
                {
                    gotFileName = true;
                    numFiles = openFileDialog.FileNames.Length;
                }
                if (gotFileName)
                {
                    // Selecting several files turns linking off for the whole batch, and the scene
                    // is rebuilt once at the end. A single file is added as a link.
                    if (openFileDialog.FileNames.Length > 1)
                    {
                        createLink = false;
                    }
                    else
                    {
                        String fileName = openFileDialog.FileNames[0];
                    }
                    // The options dialog is chosen from the first file's extension only. In a
                    // mixed selection, the other formats use the defaults set below.
                    extStr = Path.GetExtension(openFileDialog.FileNames[0]);
                }
            }

            // Temp support
            bool createTwoSided = true;
            // Defaults used when the first file is not .skp or .3ds. Files of those formats later
            // in a mixed selection still use these values.
            bool duplicateTwoSided = false;
            bool scaleSkpOrFbxModel = false;
            bool fbxClearFileScaling = true;
            double scaleFactor = 1.0;
            if (gotFileName)
            {
                // Each dialog stays null unless the first file's format needs it, and the disposal
                // at the end skips null ones.
                IfcOptionsDialogAdvanced ifcDialog = null;
                SkpOptionsDialog_New skpDialog = null;
                ThreeDsOptionsDialog threeDsDialog = null;
                IfcSettingsManager _ifcSettingsManager = null;
                // Cancelling an options dialog aborts the whole add before any file is loaded.
                if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc"))
                {
                    // The options dialog edits the settings manager in place. Each IFC load below
                    // reuses the same manager with per-file overrides.
                    _ifcSettingsManager = new IfcSettingsManager();
                    ifcDialog = new IfcOptionsDialogAdvanced(_ifcSettingsManager);
                    ifcDialog.StartPosition = FormStartPosition.CenterParent;
                    if (ifcDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
                else if ((extStr == ".SKP") || (extStr == ".skp") || (extStr == ".Skp"))
                {
                    skpDialog = new SkpOptionsDialog_New();
                    skpDialog.StartPosition = FormStartPosition.CenterParent;
                    // Both answers are read only on OK. Cancel returns before any file is touched.
                    if (skpDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (skpDialog.createTwoSided())
                        {
                            createTwoSided = true;
                        }
                        else
                        {
                            createTwoSided = false;
                        }
                        if (skpDialog.duplicateTwoSided())
                        {
                            duplicateTwoSided = true;
                        }
                        else
                        {
                            duplicateTwoSided = false;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if ((extStr == ".3DS") || (extStr == ".3ds"))
                {
                    threeDsDialog = new ThreeDsOptionsDialog();
                    threeDsDialog.StartPosition = FormStartPosition.CenterParent;
                    if (threeDsDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The factor stays 1.0 unless the first file is .3ds. The same variable
                        // also reaches .skp imports later in the loop.
                        scaleFactor = threeDsDialog.getScaleFactor();
                    }
                    else
                    {
                        return;
                    }
                }

                // Only the first file of the loop can clear the database, and only if the scene
                // was empty. Example: empty scene, "a.ifc" and "b.bmx" selected: a.ifc loads with
                // append and link off, then b.bmx appends unlinked, because two files turned
                // linking off.
                bool clearDatabase = true;
                foreach (String fileName in openFileDialog.FileNames)
                {
                    // Recomputed for each file, so after the loop extStr holds the last file's
                    // extension, which the rebuild check below reads.
                    extStr = Path.GetExtension(fileName);

                    // IFC files always link after the first file, even in multi-select, because
                    // addAsLink ignores createLink. Their import options also defer the BVH
                    // rebuild to the end of the loop.
                    if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc"))
                    {
                        // Counts only IFC files, while numFiles counts every selected file.
                        // Example: "a.ifc", "b.skp", "c.ifc" show "(1/3)" and then "(2/3)".
                        fileNumber++;

                        bool append = true;
                        bool addAsLink = true;
                        if (clearDatabase && emptyScene)
                        {
                            append = false;
                            addAsLink = false;
                            clearDatabase = false;
                        }

                        if (_ifcSettingsManager == null)
                        {
                            _ifcSettingsManager = new IfcSettingsManager();
                        }
                        _ifcSettingsManager.ifcImportOptions.appendFile = append;
                        _ifcSettingsManager.ifcImportOptions.createLink = addAsLink;
                        // Every IFC load skips its own rebuild. The single rebuild after the loop
                        // covers all of them.
                        _ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = false;
                        // Example: the second IFC of four files adds " (2/4)" to the progress
                        // text.
                        _ifcSettingsManager.ifcImportOptions.additionalProgresString = " (" + fileNumber.ToString() + "/" + numFiles.ToString() + ")";
                        XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                        xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                        // Forces a collection after each IFC load so memory from large models is
                        // freed before the next file is parsed.
                        System.GC.Collect();
                    }
                    else if ((extStr == ".BMX") || (extStr == ".bmx") || (extStr == ".Bmx") ||
                                (extStr == ".GRX") || (extStr == ".grx") || (extStr == ".Grx") ||
                                (extStr == ".GRZ") || (extStr == ".grz") || (extStr == ".Grz"))
                    {
                        bool append = true;
                        if (clearDatabase && emptyScene)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        // Binary files follow the batch-wide createLink, unlike IFC files, which
                        // always link after the first.
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        _sceneHandlerDotNET.loadBinaryFile_New(fileName, append, loadAsLink, fbxClearFileScaling);
                    }
                    else if ((extStr == ".3DS") || (extStr == ".3ds"))
                    {
                        bool append = true;
                        if (clearDatabase && emptyScene)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        float scaleFactorF = (float)scaleFactor;
                        float scaleFactorAdditionalF = 1.0f;
                        // The first argument picks the format in these branches: 0 for .skp, 1 for
                        // .3ds and 2 for .fbx.
                        _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(1, fileName, append, loadAsLink, scaleSkpOrFbxModel, duplicateTwoSided, scaleFactorF, scaleFactorAdditionalF);
                    }
                    else if ((extStr == ".FBX") || (extStr == ".Fbx") || (extStr == ".fbx"))
                    {
                        bool append = true;
                        if (clearDatabase && emptyScene)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        float scaleFactorF = 1.0f;
                        float scaleFactorAdditionalF = 1.0f;
                        // FBX imports always use unit scale and both two-sided flags off, whatever
                        // the dialogs returned.
                        _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(2, fileName, append, loadAsLink, false, false, scaleFactorF, scaleFactorAdditionalF);
                    }
                    else if  ((extStr == ".SKP") || (extStr == ".skp") || (extStr == ".Skp"))
                    {
                        bool append = true;
                        if (clearDatabase && emptyScene)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool importAsLink = false;
                        if (createLink)
                        {
                            importAsLink = true;
                        }
                        // The import blocks the UI thread, so Refresh paints the bar before the
                        // long call starts.
                        _progressBar.Visible = true;
                        _progressBar.Show();
                        _progressBar.Refresh();

                        String userInfo = "Importing SketchUp File...";
                        // Text is drawn straight onto the progress bar once. It is not redrawn
                        // when the bar repaints.
                        using (Graphics g = _progressBar.CreateGraphics())
                        {
                            g.DrawString(userInfo, SystemFonts.DefaultFont, Brushes.Black,
                                                new PointF(_progressBar.Width / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Width / 2.0F),
                                                _progressBar.Height / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Height / 2.0F)));
                        }

                        bool importOk = false;
                        try
                        {
                            float scaleFactorUserF = (float)scaleFactor;
                            float scaleFactorAdditionalUserF = 1.0f;
                            // Two-sided handling and the user scale come from the options chosen
                            // earlier. The additional scale is fixed at 1.
                            importOk = _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(0, fileName, append, importAsLink, createTwoSided, duplicateTwoSided, 
                                                                                        scaleFactorUserF, scaleFactorAdditionalUserF);
                        }
                        catch (Exception)
                        {
                            // An exception ends the whole command here. Later files, the BVH
                            // rebuild and the camera reset are skipped.
                            _progressBar.Visible = false;
                            _progressBar.Hide();

                            String msg = "Error during file import: " + fileName;
                            System.Windows.Forms.MessageBox.Show(msg);
                            return;
                        }
                        _progressBar.Visible = false;
                        _progressBar.Hide();

                        // A false result is only logged, and the loop goes on with the next file.
                        if (importOk == false)
                        {
                            _sceneHandlerDotNET.printConsoleStr("Error during file import: " + fileName);
                        }
                    }
                }

                // Two-level BVH does not need to be rebuilt
                if (createLink == false)
                {
                    // Several files were appended unlinked, so the merged scene needs one rebuild
                    // whatever the formats.
                    _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                }
                else
                {
                    // With a single linked file, only IFC needs the explicit rebuild, because its
                    // load deferred it. Example: one ".ifc" rebuilds here, while one ".bmx" does
                    // not.
                    if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc"))
                    {
                        _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                    }
                }

                // The camera is reset only when the scene started empty, so adding to an existing
                // model keeps the current view.
                if (emptyScene)
                {
                    _sceneHandlerDotNET.setCameraToHomePosition();
                }

                if (ifcDialog != null)
                {
                    // The option dialogs were shown modally, so they are disposed here once the
                    // loads are done.
                    ifcDialog.Dispose();
                }
                if (skpDialog != null)
                {
                    skpDialog.Dispose();
                }
            }

            _progressBar.Hide();
        }

        /// <summary>
        /// Offers to save first, then loads every .ifc under the chosen folder, including
        /// subfolders, after the user picks which files to load.
        /// </summary>
        private void OnFolderOpen(object sender, System.EventArgs e)
        {
            if (CheckAndHandleNeedForSave() == BIMX_CHECK_SAVE_RESULT.USER_CANCELED)
            {
                return;
            }

            String folderPath = "NOTHING";
            // Any result other than OK ends the command after disposing the dialog, so an empty
            // path never reaches the search.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                folderPath = folderBrowserDialog.SelectedPath;
            }
            else
            {
                if (folderBrowserDialog != null)
                {
                    folderBrowserDialog.Dispose();
                }
                return;
            }

            if (folderBrowserDialog != null)
            {
                folderBrowserDialog.Dispose();
            }

            // Guards against a folder removed between picking it and searching it.
            if (!System.IO.Directory.Exists(folderPath))
            {
                return;
            }

            List<String> fileNamesList = new List<String>();
            // Searches subfolders too. On Windows the match ignores case, and a three-letter
            // extension pattern also matches longer extensions that begin with it, such as
            // ".ifcxml".
            string[] fileArray = System.IO.Directory.GetFiles(folderPath, "*.ifc", System.IO.SearchOption.AllDirectories);
            foreach (String theFile in fileArray)
            {
                fileNamesList.Add(theFile);
            }

            // An empty search stops here with a message, so the selection dialog never opens with
            // an empty list.
            if (fileNamesList.Count < 1)
            {
                MessageBox.Show("No IFC files found in folder!");
                return;
            }

            // Lets the user pick a subset of the found files. Anything but OK leaves
            // theSelectedFiles null.
            IfcFolderDialog ifcFolderDialog = new IfcFolderDialog(folderPath, fileNamesList);
            List<String> theSelectedFiles = null;
            if (ifcFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                theSelectedFiles = ifcFolderDialog.GetSelectedFiles();
            }
            if (ifcFolderDialog != null)
            {
                ifcFolderDialog.Dispose();
            }

            if (theSelectedFiles == null)
            {
                return;
            }

            // The save prompt has already run above, so the loader can replace the scene at once.
            LoadMultipleIfcFiles(theSelectedFiles);
        }

        /// <summary>
        /// Always treats the scene as new: the first file replaces the database and the rest are
        /// appended as links. The rebuild runs exactly once in either branch, because the two
        /// conditions cannot both be true.
        /// </summary>
        private void LoadMultipleIfcFiles(List<String> fileNames)
        {
            // Both constants are fixed true. The first file always replaces the database, and the
            // options dialog is always shown.
            bool NEW_EMPTY_SCENE = true;
            bool CREATE_TWO_LEVEL_BVH_BEFORE_IMPORT = true;


            bool createLink = true;
            bool gotFileName = false;
            if (fileNames.Count > 0)
            {
                gotFileName = true;
            }
            if (gotFileName)
            {
                // Several files turn linking off for the batch, and that makes the first rebuild
                // branch below run.
                if (fileNames.Count > 1)
                {
                    createLink = false;
                }
                else
                {
                    String fileName = fileNames[0];
                }
            }
            else
            {
                return;
            }
            int numFiles = fileNames.Count;
            int fileNumber = 0;

            if (gotFileName)
            {
                IfcOptionsDialogAdvanced ifcDialog = null;
                IfcSettingsManager ifcSettingsManager = null;
                // The options dialog edits the settings manager in place. Cancel disposes it and
                // returns before any file loads.
                if (CREATE_TWO_LEVEL_BVH_BEFORE_IMPORT)
                {
                    ifcSettingsManager = new IfcSettingsManager();
                    ifcDialog = new IfcOptionsDialogAdvanced(ifcSettingsManager);
                    ifcDialog.StartPosition = FormStartPosition.CenterParent;
                    if (ifcDialog.ShowDialog() != DialogResult.OK)
                    {
                        if (ifcDialog != null)
                        {
                            ifcDialog.Dispose();
                        }
                        return;
                    }
                }

                bool clearDatabase = true;
                foreach (String fileName in fileNames)
                {
                    // Counts every file, so the progress suffix runs from (1/N) to (N/N) here.
                    fileNumber++;

                    if (CREATE_TWO_LEVEL_BVH_BEFORE_IMPORT)
                    {
                        bool append = true;
                        bool addAsLink = true;
                        // The first file has append and link off, so it replaces the database.
                        // Every later file appends as a link, whatever createLink says.
                        if (clearDatabase && NEW_EMPTY_SCENE)
                        {
                            append = false;
                            addAsLink = false;
                            clearDatabase = false;
                        }
                        if (ifcSettingsManager == null)
                        {
                            ifcSettingsManager = new IfcSettingsManager();
                        }
                        ifcSettingsManager.ifcImportOptions.appendFile = append;
                        ifcSettingsManager.ifcImportOptions.createLink = addAsLink;
                        ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = false;
                        // Example: the third of five files adds " (3/5)" to the progress text.
                        ifcSettingsManager.ifcImportOptions.additionalProgresString = " (" + fileNumber.ToString() + "/" + numFiles.ToString() + ")";
                        XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                        xbimInterface.loadIFC(fileName, ifcSettingsManager.ifcImportOptions, _progressBar);
                        // Forces a collection after each load so a large model's memory is freed
                        // before the next file is parsed.
                        System.GC.Collect();
                    }
                }

                if (createLink == false)
                {
                    _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                }
                if (createLink && CREATE_TWO_LEVEL_BVH_BEFORE_IMPORT)
                {
                    _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                }
                if (NEW_EMPTY_SCENE)
                {
                    _sceneHandlerDotNET.setCameraToHomePosition();
                }

                if (ifcDialog != null)
                {
                    ifcDialog.Dispose();
                }
            }

            _progressBar.Hide();
            return;
        }

        /// <summary>
        /// Open replaces the scene. Unlike Add, the first file always clears the database whether
        /// the scene was empty, and the camera is always reset. .xbim is routed through the IFC
        /// path.
        /// </summary>
        private void OnFileOpen_New(object sender, System.EventArgs e)
        {
            if (CheckAndHandleNeedForSave() == BIMX_CHECK_SAVE_RESULT.USER_CANCELED)
            {
                return;
            }

            bool createLink = true;
            bool gotFileName = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            // The "All supported" entry also accepts *.xbim, although no separate .xbim entry
            // exists.
            openFileDialog.Filter = "All supported files|*.bmx;*.grx;*.grz;*.ifc;*.skp;*.3ds;*.fbx;*.xbim|BIMXplorer files (*.bmx)|*.bmx|OLD BIMXplorer files (*.grx)|*.grx|OLD BIMXplorer files (*.grz)|*.grz|IFC files (*.ifc)|*.ifc|SketchUp files (*.skp)|*.skp|3DS Files (*.3ds)|*.3ds|FBX files (*.fbx)|*.fbx";
            openFileDialog.FilterIndex = 1;
            int numFiles = 0;
            int fileNumber = 0;
            String extStr = null;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if ((openFileDialog.FileNames != null) && (openFileDialog.FileNames.Length > 0))
                {
                    gotFileName = true;
                    numFiles = openFileDialog.FileNames.Length;
                }
                if (gotFileName)
                {
                    if (openFileDialog.FileNames.Length > 1)
                    {
                        createLink = false;
                    }
                    else
                    {
                        String fileName = openFileDialog.FileNames[0];
                    }
                    extStr = Path.GetExtension(openFileDialog.FileNames[0]);
                }
            }

            // Temp support
            bool createTwoSided = true;
            bool duplicateTwoSided = false;
            bool scaleSkpOrFbxModel = false;
            bool fbxClearFileScaling = true;
            double scaleFactor = 1.0;
            if (gotFileName)
            {
                IfcOptionsDialogAdvanced ifcDialog = null;
                SkpOptionsDialog_New skpDialog = null;
                ThreeDsOptionsDialog threeDsDialog = null;
                IfcSettingsManager _ifcSettingsManager = null;
                // ".xbim" and ".xBIM" open the IFC options dialog too. Other spellings fall
                // through with no dialog, and the loop below skips them.
                if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc") || (extStr == ".xbim") || (extStr == ".xBIM"))
                {
                    _ifcSettingsManager = new IfcSettingsManager();
                    ifcDialog = new IfcOptionsDialogAdvanced(_ifcSettingsManager);
                    ifcDialog.StartPosition = FormStartPosition.CenterParent;
                    if (ifcDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
                else if ((extStr == ".SKP") || (extStr == ".skp") || (extStr == ".Skp"))
                {
                    skpDialog = new SkpOptionsDialog_New();
                    skpDialog.StartPosition = FormStartPosition.CenterParent;
                    if (skpDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (skpDialog.createTwoSided())
                        {
                            createTwoSided = true;
                        }
                        else
                        {
                            createTwoSided = false;
                        }
                        if (skpDialog.duplicateTwoSided())
                        {
                            duplicateTwoSided = true;
                        }
                        else
                        {
                            duplicateTwoSided = false;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if ((extStr == ".3DS") || (extStr == ".3ds"))
                {
                    threeDsDialog = new ThreeDsOptionsDialog();
                    threeDsDialog.StartPosition = FormStartPosition.CenterParent;
                    if (threeDsDialog.ShowDialog() == DialogResult.OK)
                    {
                        scaleFactor = threeDsDialog.getScaleFactor();
                    }
                    else
                    {
                        return;
                    }
                }

                bool clearDatabase = true;
                foreach (String fileName in openFileDialog.FileNames)
                {
                    extStr = Path.GetExtension(fileName);

                    // Only the exact spellings ".xbim" and ".xBIM" count as xBIM here.
                    if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc") || (extStr == ".xbim") || (extStr == ".xBIM"))
                    {
                        fileNumber++;

                        bool append = true;
                        bool addAsLink = true;
                        // No empty-scene condition here: the first file always clears, and the
                        // save prompt above has already dealt with the old scene.
                        if (clearDatabase)
                        {
                            append = false;
                            addAsLink = false;
                            clearDatabase = false;
                        }

                        if (_ifcSettingsManager == null)
                        {
                            _ifcSettingsManager = new IfcSettingsManager();
                        }
                        _ifcSettingsManager.ifcImportOptions.appendFile = append;
                        _ifcSettingsManager.ifcImportOptions.createLink = addAsLink;
                        _ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = false;
                        _ifcSettingsManager.ifcImportOptions.additionalProgresString = " (" + fileNumber.ToString() + "/" + numFiles.ToString() + ")";
                        XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                        xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                        // Same per-file collection as in the Add command, to free memory between
                        // loads.
                        System.GC.Collect();
                    }
                    else if ((extStr == ".BMX") || (extStr == ".bmx") || (extStr == ".Bmx") ||
                                (extStr == ".GRX") || (extStr == ".grx") || (extStr == ".Grx") ||
                                (extStr == ".GRZ") || (extStr == ".grz") || (extStr == ".Grz"))
                    {
                        bool append = true;
                        if (clearDatabase)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        // The batch-wide createLink decides linking for every binary file except a
                        // first one that clears the database.
                        _sceneHandlerDotNET.loadBinaryFile_New(fileName, append, loadAsLink, fbxClearFileScaling);
                    }
                    else if ((extStr == ".3DS") || (extStr == ".3ds"))
                    {
                        bool append = true;
                        if (clearDatabase)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        float scaleFactorF = (float)scaleFactor;
                        float scaleFactorAdditionalF = 1.0f;
                        // The scale comes from the .3ds options dialog, which was shown only if
                        // the first file was .3ds. Otherwise it is 1.0.
                        _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(1, fileName, append, loadAsLink, scaleSkpOrFbxModel, duplicateTwoSided, scaleFactorF, scaleFactorAdditionalF);
                    }
                    else if ((extStr == ".FBX") || (extStr == ".Fbx") || (extStr == ".fbx"))
                    {
                        bool append = true;
                        if (clearDatabase)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool loadAsLink = false;
                        if (createLink)
                        {
                            loadAsLink = true;
                        }
                        float scaleFactorF = 1.0f;
                        float scaleFactorAdditionalF = 1.0f;
                        _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(2, fileName, append, loadAsLink, false, false, scaleFactorF, scaleFactorAdditionalF);
                    }
                    else if ((extStr == ".SKP") || (extStr == ".skp") || (extStr == ".Skp"))
                    {
                        bool append = true;
                        if (clearDatabase)
                        {
                            append = false;
                            clearDatabase = false;
                        }
                        bool importAsLink = false;
                        if (createLink)
                        {
                            importAsLink = true;
                        }
                        // The bar is shown and painted before the blocking import, as in the Add
                        // command.
                        _progressBar.Visible = true;
                        _progressBar.Show();
                        _progressBar.Refresh();

                        String userInfo = "Importing SketchUp File...";
                        using (Graphics g = _progressBar.CreateGraphics())
                        {
                            g.DrawString(userInfo, SystemFonts.DefaultFont, Brushes.Black,
                                                new PointF(_progressBar.Width / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Width / 2.0F),
                                                _progressBar.Height / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Height / 2.0F)));
                        }

                        bool importOk = false;
                        try
                        {
                            float scaleFactorUserF = (float)scaleFactor;
                            float scaleFactorAdditionalUserF = 1.0f;
                            importOk = _sceneHandlerDotNET.importSkpOr3dsOrFbxFile_New(0, fileName, append, importAsLink, createTwoSided, duplicateTwoSided,
                                                                                        scaleFactorUserF, scaleFactorAdditionalUserF);
                        }
                        catch (Exception)
                        {
                            // As in the Add command, an exception ends the whole command and skips
                            // the rebuild and the camera reset.
                            _progressBar.Visible = false;
                            _progressBar.Hide();

                            String msg = "Error during file import: " + fileName;
                            System.Windows.Forms.MessageBox.Show(msg);
                            return;
                        }
                        _progressBar.Visible = false;
                        _progressBar.Hide();

                        if (importOk == false)
                        {
                            _sceneHandlerDotNET.printConsoleStr("Error during file import: " + fileName);
                        }
                    }
                }

                // Two-level BVH does not need to be rebuilt
                if (createLink == false)
                {
                    _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                }
                else
                {
                    if ((extStr == ".IFC") || (extStr == ".ifc") || (extStr == ".Ifc") || (extStr == ".xbim") || (extStr == ".xBIM"))
                    {
                        _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                    }
                }
                // Opening always resets the camera, unlike Add, which keeps the current view on a
                // scene that was not empty.
                _sceneHandlerDotNET.setCameraToHomePosition();

                if (ifcDialog != null)
                {
                    ifcDialog.Dispose();
                }
                if (skpDialog != null)
                {
                    skpDialog.Dispose();
                }
            }

            _progressBar.Hide();
        }

        private void OnFileAppendFile(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "GRX files (*.grx)|*.grx";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = openFileDialog.FileName;
            }
            if (gotFileName)
            {
                // The flag picks plain append or append as link. The link variant below differs
                // only by passing true.
                _sceneHandlerDotNET.appendBinaryFile(fileName, false);
            }
        }

        private void OnFileAppendFileAsLink(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "GRX files (*.grx)|*.grx";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = openFileDialog.FileName;
            }
            if (gotFileName)
            {
                // The same .grx append as the plain variant, but the file is kept as a link.
                _sceneHandlerDotNET.appendBinaryFile(fileName, true);
            }
        }

        private void OnFileImport3ds(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "3ds files (*.3ds)|*.3ds";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = openFileDialog.FileName;
            }
            if (gotFileName)
            {
                _sceneHandlerDotNET.import3dsFile(fileName, false, false);
            }
        }

        private void OnFileImportSkp (object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "SketchUp files (*.skp)|*.skp";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = openFileDialog.FileName;
            }
            if (gotFileName)
            {
                bool append = false;
                bool createLink = false;
                bool createTwoSided = false;

                SkpOptionsDialog skpDialog = new SkpOptionsDialog();
                skpDialog.StartPosition = FormStartPosition.CenterParent;
                if (skpDialog.ShowDialog() == DialogResult.OK)
                {
                    if (skpDialog.createTwoSided())
                    {
                        createTwoSided = true;
                    }
                    // The single choice sets both append and link. Without it, the import replaces
                    // the scene unlinked.
                    if (skpDialog.appendAsLink())
                    {
                        append = true;
                        createLink = true;
                    }

                    _progressBar.Visible = true;
                    _progressBar.Show();
                    _progressBar.Refresh();

                    String userInfo = "Importing SketchUp File...";
                    using (Graphics g = _progressBar.CreateGraphics())
                    {
                        g.DrawString(userInfo, SystemFonts.DefaultFont, Brushes.Black,
                                            new PointF(_progressBar.Width / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Width / 2.0F),
                                            _progressBar.Height / 2 - (g.MeasureString(userInfo, SystemFonts.DefaultFont).Height / 2.0F)));
                    }

                    bool importOk = false;
                    try
                    {
                        // This older import call takes no scale factors or duplicate flag.
                        importOk = _sceneHandlerDotNET.importSkpFile(fileName, append, createLink, createTwoSided);
                    }
                    catch (Exception)
                    {
                        _progressBar.Visible = false;
                        _progressBar.Hide();
                        String msg = "Error during file import: " + fileName;
                        System.Windows.Forms.MessageBox.Show(msg);
                        return;
                    }
                    _progressBar.Visible = false;
                    _progressBar.Hide();

                    if (importOk == false)
                    {
                        // The error is shown in a message box, while the newer open and add
                        // commands only log it.
                        System.Windows.Forms.MessageBox.Show("Error during file import!");
                    }
                }
                skpDialog.Dispose();
            }
        }

        /// <summary>
        /// The first file replaces the scene and the rest are appended, none as links. Each load
        /// rebuilds the BVH itself.
        /// </summary>
        private void OnFileImportIFC(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "IFC files (*.ifc)|*.ifc";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
            }
            if (gotFileName)
            {
                IfcSettingsManager _ifcSettingsManager = null;
                _ifcSettingsManager = new IfcSettingsManager();
                IfcOptionsDialogAdvanced ifcDialog = new IfcOptionsDialogAdvanced(_ifcSettingsManager);
                ifcDialog.StartPosition = FormStartPosition.CenterParent;
                if (ifcDialog.ShowDialog() == DialogResult.OK)
                {
                    // Each load rebuilds on its own, so no rebuild follows the loop.
                    _ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = true;
                    bool firstTime = true;
                    foreach (String fileName in openFileDialog.FileNames)
                    {
                        if (firstTime)
                        {
                            _ifcSettingsManager.ifcImportOptions.appendFile = false;
                            _ifcSettingsManager.ifcImportOptions.createLink = false;
                            XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                            xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                            firstTime = false;
                        }
                        else
                        {
                            _ifcSettingsManager.ifcImportOptions.appendFile = true;
                            _ifcSettingsManager.ifcImportOptions.createLink = false;
                            XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                            xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                        }
                    }
                }
                ifcDialog.Dispose();
            }
        }

        private void OnFileImportIFCAppend(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "IFC files (*.ifc)|*.ifc";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
            }
            if (gotFileName)
            {
                IfcSettingsManager _ifcSettingsManager = null;
                _ifcSettingsManager = new IfcSettingsManager();
                IfcOptionsDialogAdvanced ifcDialog = new IfcOptionsDialogAdvanced(_ifcSettingsManager);
                ifcDialog.StartPosition = FormStartPosition.CenterParent;
                if (ifcDialog.ShowDialog() == DialogResult.OK)
                {
                    // Every file appends, unlinked, and each load rebuilds on its own.
                    _ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = true;
                    _ifcSettingsManager.ifcImportOptions.appendFile = true;
                    _ifcSettingsManager.ifcImportOptions.createLink = false;
                    foreach (String fileName in openFileDialog.FileNames)
                    {
                        XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                        xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                    }
                }
                ifcDialog.Dispose();
            }
        }

        /// <summary>
        /// All files are appended as links with the rebuild deferred, then the scene is rebuilt
        /// once after the loop.
        /// </summary>
        private void OnFileImportIFCAppendAsLink(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "IFC files (*.ifc)|*.ifc";
            openFileDialog.FilterIndex = 1;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
            }
            if (gotFileName)
            {
                IfcSettingsManager _ifcSettingsManager = null;
                _ifcSettingsManager = new IfcSettingsManager();
                IfcOptionsDialogAdvanced ifcDialog = new IfcOptionsDialogAdvanced(_ifcSettingsManager);
                ifcDialog.StartPosition = FormStartPosition.CenterParent;
                if (ifcDialog.ShowDialog() == DialogResult.OK)
                {
                    // The rebuild is deferred so several linked files cost only the single rebuild
                    // after the loop.
                    _ifcSettingsManager.ifcImportOptions.rebuildBvhAndUploadToGpu = false;
                    _ifcSettingsManager.ifcImportOptions.appendFile = true;
                    _ifcSettingsManager.ifcImportOptions.createLink = true;
                    foreach (String fileName in openFileDialog.FileNames)
                    {
                        XbimInterface xbimInterface = new XbimInterface(_sceneHandlerDotNET);
                        xbimInterface.loadIFC(fileName, _ifcSettingsManager.ifcImportOptions, _progressBar);
                    }
                    _sceneHandlerDotNET.rebuildBvhAndUploadToGpuAfterImport();
                }
                ifcDialog.Dispose();
            }
        }

        private void OnFileExportBCF(object sender, System.EventArgs e)
        {
            // Export needs the BCF manager. If it is null the command stops with an error message.
            BcfManagerDotNET theBcfMngr = _sceneHandlerDotNET.getBcfManager();
            if (theBcfMngr == null)
            {
                System.Windows.Forms.MessageBox.Show("ERROR: Cannot create BCF manager!");
                return;
            }

            // More than one session counts as having content without checking markups. With a
            // single session, it must hold at least one markup.
            bool hasMarkups = false;
            // Example: two sessions with no markups count as content, while one session needs at
            // least one markup.
            if (theBcfMngr.getNumberOfSessions() > 1)
            {
                hasMarkups = true;
            }
            else if (theBcfMngr.getNumberOfSessions() > 0)
            {
                if (theBcfMngr.getSessionAt(0).getNumberOfMarkups() > 0)
                {
                    hasMarkups = true;
                }
            }

            if (hasMarkups == false)
            {
                System.Windows.Forms.MessageBox.Show("We have no BCF issues/markups in this file!");
                return;
            }

            BcfExportDialog bcfExportDialog = new BcfExportDialog(_sceneHandlerDotNET);
            // Shown modally, so the export finishes, or is cancelled, before this handler returns.
            bcfExportDialog.ShowDialog();
        }

        private void OnFileSaveAs(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Save As always writes a new .bmx and never uses the incremental change save.
            saveFileDialog.Filter = "BIMXplorer file (*.bmx)|*.bmx";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.AddExtension = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = saveFileDialog.FileName;
            }
            if (gotFileName)
            {
                bool saveWithGeometry = false;
                // Saves through the same call the save prompt uses, to the path the user chose.
                _sceneHandlerDotNET.saveBinaryFile(fileName, saveWithGeometry);
            }
        }

        /// <summary>
        /// With a known file and no changes this does nothing. It also falls through to Save As
        /// when there is no file name, or when the incremental save fails.
        /// </summary>
        private void OnFileSave(object sender, System.EventArgs e)
        {
            FileIOInfoManagerDotNET fileIoManager = _sceneHandlerDotNET.getFileIOInfoManager();
            if (fileIoManager != null)
            {
                // A scene with no file name skips straight to the Save As dialog below.
                if (fileIoManager.hasFileNameGrz())
                {
                    if (fileIoManager.hasAnyChanges())
                    {
                        if (fileIoManager.hasGeometryChanges())
                        {
                            // Save with geometry...
                            bool saveWithGeometry = false;
                            // Geometry edits cause a full rewrite to the existing file name, and
                            // the command returns without a dialog.
                            _sceneHandlerDotNET.saveBinaryFile(fileIoManager.getFileNameGrz(), saveWithGeometry);
                            return;
                        }
                        else
                        {
                            // Save without geometry
                            if (_sceneHandlerDotNET.saveGrzFileChanges())
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Nothing has changed, so no file is written and no dialog is shown.
                        return;
                    }
                }
            }

            // Reached when there is no file name or the incremental save returned false.
            bool gotFileName = false;
            String fileName = "NOTHING";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "BIMXplorer file (*.bmx)|*.bmx";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.AddExtension = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = saveFileDialog.FileName;
            }
            if (gotFileName)
            {
                bool saveWithGeometry = false;
                _sceneHandlerDotNET.saveBinaryFile(fileName, saveWithGeometry);
            }
        }

        private void OnFileSaveSelectionAsPlyFile(object sender, System.EventArgs e)
        {
            bool gotFileName = false;
            String fileName = "NOTHING";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PLY files (*.ply)|*.ply";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.AddExtension = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = saveFileDialog.FileName;
            }
            if (gotFileName)
            {
                // Writes only the current selection, in PLY format, to the chosen path.
                _sceneHandlerDotNET.saveSelectionAsPlyFile(fileName);
            }
        }

        private void OnFileSetupSimpleScene(object sender, System.EventArgs e)
        {
            _sceneHandlerDotNET.setupSimpleScene();
        }

        private void OnHelpSetupTestScene(object sender, System.EventArgs e)
        {
            TestSceneDialog testSceneDialog = new TestSceneDialog(_sceneHandlerDotNET);
            testSceneDialog.StartPosition = FormStartPosition.CenterParent;
            if (testSceneDialog.ShowDialog() == DialogResult.OK)
            {
                // The four values are read from the dialog after OK and before Dispose, while its
                // state is still there.
                _sceneHandlerDotNET.setupTestScene(testSceneDialog.getNumObjects(), testSceneDialog.getNumObjectTypes(), 
                                                    testSceneDialog.getObjectSize(), testSceneDialog.getSceneSize());
            }
            testSceneDialog.Dispose();
        }

        private void OnHelpGoToCoordinate(object sender, System.EventArgs e)
        {
            // Modeless, so the user can enter coordinates while the view stays live.
            CameraPositionDialog cameraPositionDialog = new CameraPositionDialog(_sceneHandlerDotNET);
            cameraPositionDialog.Owner = this;
            cameraPositionDialog.Show();
        }

        private void HideSelected_Click(object sender, System.EventArgs e)
        {
            _sceneHandlerDotNET.hideSelectedObject();
        }

        private void UnhideAll_Click(object sender, System.EventArgs e)
        {
            _sceneHandlerDotNET.unhideAllObjects();
        }

        /// <summary>
        /// Menu order is object, face, triangle, but the engine codes are 0, 2, 1. Face is 2 and
        /// triangle is 1.
        /// </summary>
        private void SelectModeSceneObject_Click(object sender, EventArgs e)
        {
            miSelectModeSceneObject.Checked = true;
            miSelectModeFace.Checked = false;
            miSelectModeTriangle.Checked = false;

            // Checkmarks are set before the engine call. Object selection is engine code 0.
            _sceneHandlerDotNET.setCurrentSelectionMode(0);
        }

        private void SelectModeFace_Click(object sender, EventArgs e)
        {
            miSelectModeSceneObject.Checked = false;
            miSelectModeFace.Checked = true;
            miSelectModeTriangle.Checked = false;

            // Face selection is engine code 2, not 1.
            _sceneHandlerDotNET.setCurrentSelectionMode(2);
        }

        private void SelectModeTriangle_Click(object sender, EventArgs e)
        {
            miSelectModeSceneObject.Checked = false;
            miSelectModeFace.Checked = false;
            miSelectModeTriangle.Checked = true;

            // Triangle selection is engine code 1.
            _sceneHandlerDotNET.setCurrentSelectionMode(1);
        }

        private void FixNormalsOnSelection_Click(object sender, EventArgs e)
        {
            // Acts only on the selected objects, without the confirmation that the all-objects
            // variant asks for.
            _sceneHandlerDotNET.calculateNormalsOnSelectedObject();
        }

        private void FixNormalsOnAllObjects_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("This process could take several minutes depending on scene complexity."
                                                    + "\nIt is only suitable for IFC files where many objects need correction."
                                                    + "\nAre you sure you want to continue?", "Fix Normals On All Objects", MessageBoxButtons.YesNo);
            // Only Yes starts the long recalculation. No does nothing.
            if (dialogResult == DialogResult.Yes)
            {
                _sceneHandlerDotNET.calculateNormalsOnAllObjects();
                return;
            }
        }

        private void FlipNormalsOnSelection_Click(object sender, EventArgs e)
        {
            // Flips the normals on the selection without asking.
            _sceneHandlerDotNET.flipNormalsOnSelection();
        }

        private void ColorCoding_Click(object sender, EventArgs e)
        {
            // Created once. Its presence turns on event forwarding from onEngineEvent for every
            // sender.
            if (_theColorCodingManagerDialog == null)
            {
                _theColorCodingManagerDialog = new ColorCodingManagerDialog(_sceneHandlerDotNET);
                _theColorCodingManagerDialog.Owner = this;
            }
            _theColorCodingManagerDialog.Show();
        }

        private void RemoveAllLabels_Click(object sender, EventArgs e)
        {
            // Clears labels without asking. Markups are cleared by the separate command below.
            _sceneHandlerDotNET.clearAllLabelsInScene();
        }

        private void RemoveAllMarkups_Click(object sender, EventArgs e)
        {
            // Clears markups without asking.
            _sceneHandlerDotNET.clearAllMarkupsInScene();
        }

        private void SaveLabels_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.saveLabelFile();
        }

        /// <summary>
        /// Writes a marker file under the per-version AppData folder. WriteAllLines throws if that
        /// license folder does not exist.
        /// </summary>
        private void OnLicenseOptionsDialog(object sender, System.EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Show license dialog next time BIMXplorer starts?", "Show License Dialog", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // The path is the per-user application data folder, then a folder named after the
                // application and version, then the license folder and the file name.
                String pathStr = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                pathStr += "\\BIMXplorer\\";
                pathStr += BIMXGlobalsDotNet.BIMX_VERSION_STR;
                pathStr += "\\license\\ShowLicenseDialog.txt";

                // WriteAllLines creates the file or overwrites it, so repeated Yes answers leave
                // one file with these three lines.
                String[] lines = { "#BIMXplorer config file for License dialog",
                                    "#Do NOT remove this file!",
                                    "ShowLicenseDialogOnNextStart=1"};

                // Write the lines to the file.
                System.IO.File.WriteAllLines(pathStr, lines);
                return;
            }
        }

        /// <summary>
        /// With no thread, Photon ran on the UI thread and is ended through the interface.
        /// Otherwise the thread is aborted and joined. Both references are cleared so a restart
        /// builds fresh objects.
        /// </summary>
        private void stopPhotonThread()
        {
            if (_photonThread == null)
            {
                // In this case the Photon code is running in the main thread
                if (_photonInterface != null)
                {
                    // With no thread, ending the session through the interface is the only way to
                    // stop it.
                    _photonInterface.endMultiUserSession();
                }
            }
            else
            {
                _photonThread.Abort();
                _photonThread.Join();
            }

            // Clearing the interface lets the next start build a new one instead of reusing an
            // ended session.
            if (_photonInterface != null)
            {
                _photonInterface = null;
            }

            _photonThread = null;
        }

        private void PhotonStop_Click(object sender, EventArgs e)
        {
            // Stops only when something is running, but ends engine multi-user mode in every case.
            if (_photonThread != null || _photonInterface != null)
            {
                stopPhotonThread();
            }

            _sceneHandlerDotNET.endMultiUserMode();
        }

        /// <summary>
        /// Any running session is stopped before a new one starts. runInSameThread is fixed to
        /// true, so no thread is created here.
        /// </summary>
        private void PhotonStart_Click(object sender, EventArgs e)
        {
            // Stop if already running
            if (_photonThread != null || _photonInterface != null)
            {
                stopPhotonThread();
            }


            // Init multi-user mode
            _sceneHandlerDotNET.initMultiUserMode();

            // Start a new thread
            bool runInSameThread = true;
            // The interface gets the scene handler and the thread flag, which is fixed to true, so
            // _photonThread stays null after this call.
            _photonInterface = new PhotonInterface(_sceneHandlerDotNET, runInSameThread);

            if (runInSameThread == false)
            {
                _photonThread = new System.Threading.Thread(new System.Threading.ThreadStart(_photonInterface.Beta_Test));
                _photonThread.Start();

                // Wait before continue
                do
                {
                } while (!_photonThread.IsAlive);
            }
        }

        /// <summary>
        /// If no option is chosen, the export falls back to everything except the selection.
        /// Cancelling the options dialog exits before the file dialog is shown.
        /// </summary>
        private void ExportSelectionAsIfc_Click(object sender, EventArgs e)
        {
            // The initial value is replaced in every OK path. Any other result returns before it
            // is used.
            IfcExportMode exportMode = IfcExportMode.Selected;
            IfcExportOptionsDialog ifcExportOptionsDialog = new IfcExportOptionsDialog();
            ifcExportOptionsDialog.StartPosition = FormStartPosition.CenterParent;
            if (ifcExportOptionsDialog.ShowDialog() == DialogResult.OK)
            {
                if (ifcExportOptionsDialog.exportOnlySelected())
                {
                    exportMode = IfcExportMode.Selected;
                }
                else if (ifcExportOptionsDialog.exportOnlyVisible())
                {
                    exportMode = IfcExportMode.Visible;
                }
                else if (ifcExportOptionsDialog.exportEverything())
                {
                    exportMode = IfcExportMode.Everything;
                }
                else
                {
                    exportMode = IfcExportMode.EverythingButSelection;
                }
            }
            else
            {
                return;
            }

            bool gotFileName = false;
            String fileName = "NOTHING";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "IFC files (*.ifc)|*.ifc";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.AddExtension = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                gotFileName = true;
                fileName = saveFileDialog.FileName;
            }
            if (gotFileName)
            {
                // The chosen mode is the only export option set. All other IfcExportOptions values
                // stay at their defaults.
                IfcExportOptions ifcExportOptions = new IfcExportOptions();
                ifcExportOptions.exportMode = exportMode;
                XbimWriterInterface xbimWriter = new XbimWriterInterface(_sceneHandlerDotNET);
                // The writer reports progress on the shared bar and writes to the chosen path.
                xbimWriter.saveSelectionAsIFC(fileName, ifcExportOptions, _progressBar);
            }
        }

        /// <summary>
        /// Commands named by the four "vicode" strings first ask for a file or folder and pass the
        /// path to the engine. Any other command goes to the engine as-is. Cancelling a file dialog
        /// runs nothing.
        /// </summary>
        private void RunCommand(String theCommand)
        {
            if (String.IsNullOrEmpty(theCommand) || String.IsNullOrWhiteSpace(theCommand))
            {
                return;
            }

            bool runCommandOnFolder = false;
            bool runCommandOnFileSaveAs = false;
            bool runCommandOnFileNameOpen = false;
            bool runCommandOnFileNameAdd = false;
            // Matching is exact and case-sensitive. "VICODE FOLDER" goes to the engine here as a
            // plain command, while RunCommand_Click accepts four spellings.
            if ((theCommand == "vicode folder") )
            {
                runCommandOnFolder = true;
            }
            else if ((theCommand == "vicode save file"))
            {
                runCommandOnFileSaveAs = true;
            }
            else if ((theCommand == "vicode open file"))
            {
                runCommandOnFileNameOpen = true;
            }
            else if ((theCommand == "vicode add file"))
            {
                runCommandOnFileNameAdd = true;
            }

            // Save, open and add commands need a .vcd path. Without one, the engine is never
            // called.
            if (runCommandOnFileSaveAs)
            {
                bool gotFileName = false;
                String fileName = "NOTHING";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Vicode file (*.vcd)|*.vcd";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.AddExtension = true;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    gotFileName = true;
                    fileName = saveFileDialog.FileName;
                }
                if (gotFileName)
                {
                    // The command text goes with the path, so the engine can tell the save, open
                    // and add variants apart.
                    if (_sceneHandlerDotNET.runCommand(theCommand, fileName) == false)
                    {
                        System.Windows.Forms.MessageBox.Show("Unknown command!");
                        return;
                    }
                }
            }
            else if (runCommandOnFileNameOpen || runCommandOnFileNameAdd)
            {
                bool gotFileName = false;
                String fileName = "NOTHING";
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "Vicode files (*.vcd)|*.vcd";
                openFileDialog.FilterIndex = 1;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    gotFileName = true;
                    fileName = openFileDialog.FileName;
                }
                if (gotFileName)
                {
                    if (_sceneHandlerDotNET.runCommand(theCommand, fileName) == false)
                    {
                        System.Windows.Forms.MessageBox.Show("Unknown command!");
                        return;
                    }
                }
            }
            else if (runCommandOnFolder)
            {
                // A cancelled dialog leaves the placeholder path. The existence check below then
                // turns that into an error message.
                String folderPath = "NOTHING";
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    folderPath = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    if (folderBrowserDialog != null)
                    {
                        folderBrowserDialog.Dispose();
                    }
                }

                if (folderBrowserDialog != null)
                {
                    folderBrowserDialog.Dispose();
                }

                // Cancelling the folder dialog leaves folderPath at its placeholder. The existence
                // check then reports it as an invalid directory.
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.Windows.Forms.MessageBox.Show("Not a valid directory!");
                    return;
                }

                if (_sceneHandlerDotNET.runCommand(theCommand, folderPath) == false)
                {
                    System.Windows.Forms.MessageBox.Show("Unknown command!");
                    return;
                }
            }
            else
            {
                // Commands outside the four vicode forms go to the engine unchanged, and false
                // means the engine did not recognise them.
                if (_sceneHandlerDotNET.runCommand(theCommand) == false)
                {
                    System.Windows.Forms.MessageBox.Show("Unknown command!");
                }
            }
        }

        private void ShowInMemoryLog_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.printConsoleStr("ShowInMemoryLog_Click");

            // The whole in-memory log is read as one string and shown in a modal text dialog.
            String inMemLog = _sceneHandlerDotNET.getInMemoryLog();

            DescriptionDialog dialog = new DescriptionDialog();
            dialog.setTheDescription(inMemLog);
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ShowDialog();
            dialog.Dispose();
        }

        /// <summary>
        /// A few commands are handled in the GUI: the Unicode round-trip test, prefab creation, and
        /// the vicode file commands, which go through RunCommand. Everything else goes to the
        /// engine.
        /// </summary>
        private void RunCommand_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.printConsoleStr("RunCommand_Click");

            bool gotOkFromDialog = false;
            String theCommand = null;
            RunCommandDialog dialog = new RunCommandDialog();
            dialog.StartPosition = FormStartPosition.CenterParent;
            // Only OK proceeds. Anything else disposes the dialog and returns.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                theCommand = dialog.getCommand();
                gotOkFromDialog = true;
            }
            if (gotOkFromDialog == false)
            {
                dialog.Dispose();
                return;
            }

            if ((String.IsNullOrEmpty(theCommand)) || String.IsNullOrWhiteSpace(theCommand))
            {
                dialog.Dispose();
                return;
            }

            // Handled in the GUI and never sent to the engine. Both spellings run the same Unicode
            // test.
            if ((theCommand == "test japanese")
                || (theCommand == "testjapanese"))
            {
                TestJapanese();
                return;
            }
            else if (theCommand == "create prefab")
            {
                // Created once and reused. From then on it also receives engine events through
                // onEngineEvent.
                if (_theCreatePrefabDialog == null)
                {
                    _theCreatePrefabDialog = new CreatePrefabDialog(_sceneHandlerDotNET);
                    _theCreatePrefabDialog.Owner = this;
                }

                // Enables prefab placement with the fixed arguments 1, 0, 0 and 90 degrees.
                _sceneHandlerDotNET.setCreatePrefabMode(true, 1, 0, 0f, 90.0f);

                _theCreatePrefabDialog.Show();

                return;
            }

            bool runCommandOnFolder = false;
            bool runCommandOnFileNameGrz = false;
            // Four spellings open the folder picker here. Other case variants go to the engine as
            // plain text.
            if ((theCommand == "vicode folder") || (theCommand == "VICODE FOLDER")
                || (theCommand == "Vicode folder") || (theCommand == "Vicode Folder"))
            {
                runCommandOnFolder = true;
            }
            else if ((theCommand == "vicode fix normals"))
            {
                // This command runs on .grz files, so a multi-select file dialog is shown instead
                // of the folder picker.
                runCommandOnFileNameGrz = true;
            }
            else if ((theCommand == "vicode open file"))
            {
                // Open, add and save are delegated to RunCommand, which shows a .vcd file dialog
                // and passes the path.
                RunCommand("vicode open file");
                dialog.Dispose();
                return;
            }
            else if ((theCommand == "vicode add file"))
            {
                RunCommand("vicode add file");
                dialog.Dispose();
                return;
            }
            else if ((theCommand == "vicode save file"))
            {
                RunCommand("vicode save file");
                dialog.Dispose();
                return;
            }

            // Runs the command once per selected .grz file. A single "Unknown command!" is shown
            // if any of them fails.
            if (runCommandOnFileNameGrz)
            {
                bool gotFileName = false;
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "GRZ files (*.grz)|*.grz";
                openFileDialog.FilterIndex = 1;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    gotFileName = true;
                }
                if (gotFileName)
                {
                    bool isNotOK = false;
                    foreach (String fileName in openFileDialog.FileNames)
                    {
                        // Every selected file is tried even after a failure. Example: three files
                        // where the second fails still process the third, and one message follows.
                        if (_sceneHandlerDotNET.runCommand(theCommand, fileName) == false)
                        {
                            isNotOK = true;
                        }
                    }
                    if (isNotOK)
                    {
                        System.Windows.Forms.MessageBox.Show("Unknown command!");
                    }
                }
            }
            else if (runCommandOnFolder)
            {
                String folderPath = "NOTHING";
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    folderPath = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    if (folderBrowserDialog != null)
                    {
                        folderBrowserDialog.Dispose();
                    }
                }

                if (folderBrowserDialog != null)
                {
                    folderBrowserDialog.Dispose();
                }

                // Unlike RunCommand, this path falls through to dispose the run-command dialog
                // after reporting an invalid folder.
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.Windows.Forms.MessageBox.Show("Not a valid directory!");
                }
                else if (_sceneHandlerDotNET.runCommand(theCommand, folderPath) == false)
                {
                    System.Windows.Forms.MessageBox.Show("Unknown command!");
                }
            }
            else
            {
                // Plain commands go to the engine as text with no path.
                if (_sceneHandlerDotNET.runCommand(theCommand) == false)
                {
                    System.Windows.Forms.MessageBox.Show("Unknown command!");
                }
            }

            dialog.Dispose();
        }

        /// <summary>
        /// One connection at a time. It needs the license token and a non-blank meeting ID and
        /// nickname. Multi-user mode is initialised before the client starts, so events from the
        /// client find the engine ready.
        /// </summary>
        private void PhotonConnect_Click(object sender, System.EventArgs e)
        {
            _sceneHandlerDotNET.printConsoleStr("PhotonConnect_Click");

            // A live client blocks a second connection. The user must disconnect first, which
            // clears the client.
            if (_photonClient != null)
            {
                System.Windows.Forms.MessageBox.Show("Already connected! Disconnect before trying to reconnect!");
                return;
            }

            // Checked before the dialog opens, so the user is not asked for a meeting ID that
            // could not be used.
            if (_finalToken == null)
            {
                System.Windows.Forms.MessageBox.Show("No connection established to license server! \nCould not connect to meeting server!");
                return;
            }

            bool gotOkFromDialog = false;

            bool isInVrMode = false;

            ConnectMultiUserDialog dialog = new ConnectMultiUserDialog(_sceneHandlerDotNET);
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Both fields are written before they are checked, so a blank entry still replaces
                // the previous values even though no connection is made.
                _photonRoomName = dialog.getMeetingID();
                _photonNickName = dialog.getNickName();
                isInVrMode = dialog.isInVRMode();
                gotOkFromDialog = true;
            }
            if (gotOkFromDialog == false)
            {
                dialog.Dispose();
                return;
            }

            if ((String.IsNullOrEmpty(_photonRoomName)) || String.IsNullOrWhiteSpace(_photonRoomName))
            {
                dialog.Dispose();
                return;
            }

            if ((String.IsNullOrEmpty(_photonNickName)) || String.IsNullOrWhiteSpace(_photonNickName))
            {
                dialog.Dispose();
                return;
            }

            // Init multi-user mode
            _sceneHandlerDotNET.initMultiUserMode();

            // The nickname, VR choice and token go to the client. The room name stays in the field
            // until OnJoinedLobby uses it.
            _photonClient = new DemoClient(_sceneHandlerDotNET, _photonNickName, isInVrMode, _finalToken);
            // Set before Start so that an OnJoinedLobby arriving from the connect sequence sees
            // the intent and enters the room.
            _isTryingToConnectToPhoton = true;
            // Hook before Start so no GUI callback from the connect sequence is missed.
            _photonClient.OnUpdateBimxGui = this.onPhotonGuiEvent;
            _photonClient.Start(true);

            // Update our status...
            this.updateStatusBar(0, "Trying to connect to meeting server...");

            dialog.Dispose();
        }

        /// <summary>
        /// Stops the client's update thread and forgets the client. A second call only logs,
        /// because the client is already null.
        /// </summary>
        private void EndPhotonThreadAndCleanup()
        {
            _sceneHandlerDotNET.printConsoleStr("EndPhotonThreadAndCleanup() called");

            if (_photonClient == null)
            {
                _sceneHandlerDotNET.printConsoleStr("_photonClient is null!");
                return;
            }

            // The update thread is ended while the client reference is still held. The reference
            // is then dropped so a new connect can start.
            _photonClient.endUpdateThread();
            _photonClient = null;
            _isTryingToConnectToPhoton = false;
            // Both meeting flags are reset with the client, so a fresh connect starts from a clean
            // state.
            _isInPhotonMeetingRoom = false;

            // Update our status...
            this.updateStatusBar(0, "Ready...");
        }

        /// <summary>
        /// Ends multi-user mode in the engine at once. The client's own teardown follows from its
        /// OnDisconnected callback.
        /// </summary>
        private void DisconnectFromPhoton()
        {
            _sceneHandlerDotNET.printConsoleStr("DisconnectFromPhoton() called");

            // Engine multi-user mode ends even when there is no client, so calling this again is
            // harmless for the engine side.
            _sceneHandlerDotNET.endMultiUserMode();

            if (_photonClient == null)
            {
                _sceneHandlerDotNET.printConsoleStr("_photonClient is null!");
                return;
            }

            // Starts the disconnect. The client's OnDisconnected callback, marshalled through
            // onPhotonGuiEvent, then runs EndPhotonThreadAndCleanup.
            _photonClient.Disconnect(Photon.Realtime.DisconnectCause.DisconnectByClientLogic);
        }

        private void GenerateMeetingId_Click(object sender, EventArgs e)
        {
            // Shown modally and disposed at once. The generated ID is not stored by this form.
            GenerateMeetingIdDialog dialog = new GenerateMeetingIdDialog();
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ShowDialog();
            dialog.Dispose();
        }

        /// <summary>
        /// Clears the connect intent first, so a lobby join still in flight will not enter a room.
        /// Inside a room it leaves first, and OnLeftRoom then disconnects.
        /// </summary>
        private void PhotonDisconnect_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.printConsoleStr("PhotonDisconnect_Click");

            _isTryingToConnectToPhoton = false;

            if (_photonClient == null)
            {
                System.Windows.Forms.MessageBox.Show("We are NOT in multi-user mode!");
                return;
            }

            if (_isInPhotonMeetingRoom)
            {
                // The first false leaves for good rather than as an inactive player who may
                // rejoin. OnLeftRoom then disconnects.
                _photonClient.OpLeaveRoom(false, false);
            }
            else
            {
                // Outside a room there is nothing to leave, so it disconnects directly, and
                // OnDisconnected does the cleanup.
                _photonClient.Disconnect(Photon.Realtime.DisconnectCause.DisconnectByClientLogic);
            }
        }

        /// <summary>
        /// Panel 0 is the left status text and 1 is the right panel. Other values are ignored.
        /// </summary>
        public void updateStatusBar(int whichPanel, String text)
        {
            if (whichPanel == 0)
            {
                _statusBarPanel1.Text = text;
            }
            else if (whichPanel == 1)
            {
                _statusBarPanel2.Text = text;
            }
        }
    }
}
