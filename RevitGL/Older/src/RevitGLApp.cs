/*
 * Runs the viewer window inside a Revit external command and keeps all of its state in static
 * fields. Run shows a startup dialog and prepares the user folders. Through CreateForm it then
 * shows the license dialog, which picks demo, pro or free mode; in pro mode it also reserves a
 * floating license and starts a heartbeat thread. Once the scene handler and main form exist, Run
 * wires them together, imports the Revit database into the scene and enters MainLoop, which pumps
 * Windows messages and renders until the form closes or Terminate is called. Afterwards the
 * heartbeat is stopped, the license released, the license dialog flag file reset and everything
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using daltaRio;
using ViewerGUIDotNet;
using DravaVan;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System.IO;
using System.Reflection;

using System.Windows.Forms;

using System.Security.Permissions;

namespace RevitGL
{
    /// <summary>
    /// App for handling init and maincall-loop
    /// </summary>
    public sealed class RevitGLApp
    {
        /// <summary>
        /// The constructor is private and this is the only instance; the state that Run, CreateForm
        /// and MainLoop share lives in static fields, so it carries over from one Run call to the
        /// next within the same process.
        /// </summary>
        private static readonly RevitGLApp instance = new RevitGLApp();

        private RevitGLApp()
        {
        }

        /// <summary>
        /// When true, Run skips the license dialog, opens the form in free mode and renders from
        /// the Application.Idle event inside Application.Run; when false it goes through CreateForm
        /// and MainLoop.
        /// </summary>
        private static bool _useOnIdleRenderLoop = false;
        /// <summary>
        /// When true, Run creates the scene handler and a free-mode form before calling CreateForm,
        /// and every mode branch in CreateForm then leaves them as they are instead of creating its
        /// own.
        /// </summary>
        private static bool _createWindowBeforeCheckingLicense = false;
        
        /// <summary>
        /// Set by CreateForm or Run; MainLoop dereferences it on every pass, so it must be set
        /// before MainLoop starts. Dispose and DestroyForm set it back to null.
        /// </summary>
        public static ViewerGUIMainForm _mainForm;
        /// <summary>
        /// Created together with the form in CreateForm or Run and handed to it; Dispose stops its
        /// rendering, closes it and sets it to null.
        /// </summary>
        public static SceneHandlerDotNET _sceneHandlerDotNET;
        public static UIApplication   revitUIApplication;	
        public static string pluginExecPath;

        /// <summary>
        /// Becomes true on any Dispose call and stays true until Run resets it; MainLoop stops as
        /// soon as it is true.
        /// </summary>
        private static bool isDisposed = false;
        /// <summary>
        /// Cleared by Terminate and Dispose; MainLoop only keeps running while it is true.
        /// </summary>
        private static bool isRunning = true;
        private static bool isActive = true;
        /// <summary>
        /// When true, Run shows the progress bar before the database import.
        /// </summary>
        private static bool _useProgressBar = true;

        /// <summary>
        /// Created on the first pro-mode CreateForm and reused by later retries within the same
        /// Run; Run releases it and sets it to null at the end.
        /// </summary>
        private static LicenseServer _licenseServer = null;
        /// <summary>
        /// Runs SendPing; it is only started after a LICENSE_RESERVED answer, and Run aborts and
        /// joins it after MainLoop.
        /// </summary>
        private static System.Threading.Thread _licenseServerThread = null;

        public static ViewerGUIMainForm MainForm
        {
            get { return _mainForm; }
            set { _mainForm = value; }
        }
        
        public static bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// Used by Run both on its early exit and at its end.
        /// </summary>
        private static void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The cleanup runs once: a second call finds isDisposed set and only sets it again. With
        /// disposing false, as from the finalizer, the form and scene handler are not closed; only
        /// isRunning is cleared and the form reference dropped.
        /// </summary>
        private static void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Cleanup stuff unmanaged
                    if (_mainForm != null)
                    {
                        _mainForm.Close();
                    }

                    if (_sceneHandlerDotNET!=null)
                    {
                        //delete the scene dotnet handler off the net, since we are creating a dll later which will destroy it when closing
                        _sceneHandlerDotNET.setDoRendering(false);
                        _sceneHandlerDotNET.closeAndDelete();
                        _sceneHandlerDotNET = null;
                    }
                }
                isRunning = false;
                _mainForm = null;
            }

            // Set outside the check, so after any call MainLoop exits at its next test until Run
            // resets the flag.
            isDisposed = true;   
        }

        /// <summary>
        /// Runs when the runtime finalizes the single instance; it passes false so it does not
        /// touch the form or the scene handler.
        /// </summary>
        ~RevitGLApp()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies only the files directly inside sourceDir, not its subfolders, into targetDir,
        /// creating targetDir if needed. GetFiles throws when sourceDir is missing, and File.Copy
        /// throws when a file of the same name already exists in targetDir, since overwrite is not
        /// requested.
        /// </summary>
        private static void CopyFilesInDir(string sourceDir, string targetDir)
        {
            System.IO.Directory.CreateDirectory(targetDir);
            string[] files = System.IO.Directory.GetFiles(sourceDir);
            foreach(string currentFile in files)
            {
                System.IO.File.Copy(currentFile, System.IO.Path.Combine(targetDir, System.IO.Path.GetFileName(currentFile)));
            }
        }

        /// <summary>
        /// Builds the versioned folder under ApplicationData the same way as CreateForm and Run,
        /// and fills it only when it does not exist yet: an empty license folder, then the config,
        /// filtering and sample prefab files copied from the plugin folder. Once the folder exists,
        /// later calls copy nothing, so changes to the bundled files do not reach an existing user
        /// folder; if a copy throws, the partly filled folder stays and is skipped next time.
        /// </summary>
        private static void SetupLocalUserFolder(string execDir)
        {
            string userPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            userPath += "/BIMXplorer/"; 
            userPath += BIMXGlobalsDotNet.BIMX_VERSION_STR;

            //check if our app data folder exists, if not create it by copying the files from the bundle there
            if (!System.IO.Directory.Exists(userPath))
            {
                System.IO.Directory.CreateDirectory(userPath);
                System.IO.Directory.CreateDirectory(userPath + "/license");

                string targetConfigDir = userPath; 
                targetConfigDir += "/config";
                CopyFilesInDir(execDir + "/config", targetConfigDir);

                string targetFilterDir = userPath; 
                targetFilterDir += "/filtering";
                CopyFilesInDir(execDir + "/filtering", targetFilterDir);

                // The prefabs_export folder is created first and the samples go into its Samples
                // subfolder, while the source is execDir/prefabs/Samples.
                string sourcePrefabDir = userPath + "/prefabs_export";
                System.IO.Directory.CreateDirectory(sourcePrefabDir);
                string targetPrefabDir = sourcePrefabDir; 
                targetPrefabDir += "/Samples";
                CopyFilesInDir(execDir + "/prefabs/Samples", targetPrefabDir);
            }

        }

        /// <summary>
        /// Creates the product folder in the user's Documents folder and its Screenshots subfolder;
        /// CreateDirectory leaves existing folders untouched, so this runs on every start. The
        /// returned path is what SceneHandlerDotNET receives as bimxPath.
        /// </summary>
        private static string SetupBimxFolders()
        {
            string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string bimxPath = personalFolder + "/BIMXplorer";

            System.IO.Directory.CreateDirectory(bimxPath);
            string screenshotPath = bimxPath+"/Screenshots";
            System.IO.Directory.CreateDirectory(screenshotPath);

            return bimxPath;
        }


        /// <summary>
        /// Overwrites license/ShowLicenseDialog.txt in the given user folder with three fixed
        /// lines, the last setting ShowLicenseDialogOnNextStart to 0. WriteAllLines throws if the
        /// license subfolder does not exist; SetupLocalUserFolder is what creates it.
        /// </summary>
        private static void ResetShowDialogFile(string dirPath)
        {
            //setting Showdialog back to 0
            string dialogFile = dirPath + "\\license\\ShowLicenseDialog.txt";
            string[] text = 
            { 
                "#BIMXplorer config file for License dialog",
                "#Do NOT remove this file!",
                "ShowLicenseDialogOnNextStart=0"
            };

            System.IO.File.WriteAllLines(dialogFile, text);
        }

        /// <summary>
        /// Writes a single line to license/hwinfo.lic. It turns on all five hardware identifiers in
        /// SystemInfo, clears its config string, reads the combined system info, then passes it
        /// through InverseByBase, Boring and EncryptString in that order, each step taking the
        /// previous result.
        /// </summary>
        private static void GenerateAndSaveHwInfoFile(string dirPath)
        {
            string hwFile = dirPath + "\\license\\hwinfo.lic";
            SystemInfo.UseUUID = true;
            SystemInfo.UseMacAddress = true; //moree flexcible
            SystemInfo.UseProcessorID = true;
            SystemInfo.UseBiosSerial = true;
            SystemInfo.UsePhysicalMediaSerialNumber = true;

            SystemInfo._configString = "";
            string encrypted1 = SystemInfo.GetSystemInfo("BMX");
            string encrypted2 = Encryption.InverseByBase(encrypted1, 10);
            string encrypted3 = Encryption.Boring(encrypted2);
            string encrypted4 = Encryption.EncryptString(encrypted3);

            string[] text = 
            {
                encrypted4
            };

            System.IO.File.WriteAllLines(hwFile, text);            
        }


        /// <summary>
        /// Shows the license dialog and acts on its outcome. Returns true when Run should import
        /// and start MainLoop, and false when the user quits or no license could be obtained.
        /// alwaysShowDialog is handed to the dialog, and the retries below pass true so the dialog
        /// is shown again. Any exception, including one from the folder setup, is shown with its
        /// stack trace, calls Terminate and returns false.
        /// </summary>
        private static bool CreateForm(bool alwaysShowDialog)
        {
            try
            {
                //load dll again here because we need it in order to launch the dialog
                string execLocation = Assembly.GetExecutingAssembly().Location;
                // The plugin assembly's folder: the source of the bundled config files and the
                // starter path given to the dialog.
                string execDir      = Path.GetDirectoryName(execLocation);
                
                // The same versioned ApplicationData path that SetupLocalUserFolder fills, passed
                // to the dialog and to the scene handler as userPath.
                string userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                userPath+="/BIMXplorer/"; 
                userPath+=BIMXGlobalsDotNet.BIMX_VERSION_STR;

                string bimxPath = SetupBimxFolders(); 

                // Runs before the dialog so the license and config folders exist when it opens.
                SetupLocalUserFolder(execDir);

                //now we open the License dialog, which does everything from thereon
                BIMXConfig dialog = new BIMXConfig("BMX", /*starter path*/execDir, /*userpath*/userPath, 30, "131", alwaysShowDialog);
                byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
                dialog.TripleDESKey = key;

                // The three exit results return false; DemoMode, ProMode and any other result,
                // which is treated as free mode, lead to a form.
                BIMXConfig.RunTypes runType = dialog.ShowDialog();

                if (runType == BIMXConfig.RunTypes.ExitedDemoWithTimerOff)
                {
                    return false;
                }
                else if (runType == BIMXConfig.RunTypes.ExitedWithCancelButton)
                {
                    return false;
                }
                else if (runType == BIMXConfig.RunTypes.ExitedWithCloseButton)
                {
                    return false;
                }
                else if (runType == BIMXConfig.RunTypes.DemoMode)
                {
                    // If Run already created a free-mode form, demo mode keeps that one rather
                    // than replacing it.
                    if (!_createWindowBeforeCheckingLicense)
                    {
                        _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                        _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.DEMO_MODE);
                        _mainForm.Show();
                    }
                    return true;
                }
                else if (runType == BIMXConfig.RunTypes.ProMode)
                {
                    // The dialog's floating-license settings supply the user, password and proxy
                    // fields for the license server connection.
                    BIMXLicenseConfig licenseC = dialog._floatingLicenseConfig;
                    if (licenseC == null)
                    {
                        //should not happen 
                        MessageBox.Show("Invalid license credentials!");
                        return false;
                    }
                    else
                    {
                        LicenseServerConfiguration serverConfig = new LicenseServerConfiguration();
                        serverConfig._user      = licenseC._user;
                        serverConfig._password  = licenseC._password;
                        serverConfig._proxyURL  = licenseC._proxyURL;
                        serverConfig._proxyPort = licenseC._proxyPort;
                        serverConfig._proxyUser = licenseC._proxyUser;
                        serverConfig._proxyPass = licenseC._proxyPass;
                        // Only these two license types set a server type; any other type keeps
                        // whatever LicenseServerConfiguration starts with.
                        if      (licenseC._licenseType == BIMXLicenseConfig.LicenseType.TRIAL_NET_ACCOUNT)
                        {
                            serverConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.LEASED_CHARGED_LICENSE_SERVER);
                        }
                        else if (licenseC._licenseType == BIMXLicenseConfig.LicenseType.TRIAL_FLOATING_ACCOUNT)
                        {
                            serverConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.FOR_TESTING_FREE_LICENSE_SETUP);
                        }
                    
                        if (_licenseServer==null)
                        { //we prevent the generation of a new license connection each time, we want to reuse the license GUID
                            _licenseServer = new LicenseServer(serverConfig);
                        }
                        else
                        { //updates license connection parameters but keeps the license GUID
                            _licenseServer.setLicenseServerConfig(serverConfig);
                        }
                        
                        //license is verified synchronously
                        LicenseServer.LicenseServerResponse licenseAnswer = _licenseServer.GetLicense();

                        // Only a reserved license starts the heartbeat and passes the server's
                        // final token, run through getRandomStr, to the form.
                        if (licenseAnswer == LicenseServer.LicenseServerResponse.LICENSE_RESERVED)
                        {
                            //creating thread to constantly send heartbeat, but only after reserveLicense has been sucessfull
                            _licenseServerThread = new System.Threading.Thread(new System.Threading.ThreadStart(_licenseServer.SendPing));
                            _licenseServerThread.Start();
                            // A background thread does not keep the process alive; Run still
                            // aborts and joins it explicitly.
                            _licenseServerThread.IsBackground = true;
                            _licenseServerThread.Priority     = System.Threading.ThreadPriority.BelowNormal;
                            //making sure that thread already runs to make subsequent destruction engineerin easier
                            while (!_licenseServerThread.IsAlive) ;  //could be much more elegant with semaphore     
                            
                            if (!_createWindowBeforeCheckingLicense)
                            {
                                _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                                _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.PRO_MODE);
                                _mainForm.setFinalToken(_sceneHandlerDotNET.getRandomStr(_licenseServer.GetFinalToken()));
                                _mainForm.Show();
                            }
                            return true;    
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.RETRY_IN_TEN_MINUTES)
                        { //this happen if the heartbeat is still running after a crash
                            // This branch opens a pro-mode form without starting a heartbeat
                            // thread and without setting the final token.
                            if (!_createWindowBeforeCheckingLicense)
                            {
                                _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                                _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.PRO_MODE);
                                _mainForm.Show();
                            }
                            return true;
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.NO_LICENSE_AVAILABLE)
                        {
                            // For this and the following error answers, Yes calls CreateForm(true)
                            // to show the dialog again with the same _licenseServer, and the
                            // nested call's result becomes this call's result, each retry adding a
                            // stack frame; No returns false.
                            DialogResult diaAnswer = MessageBox.Show("No floating license available!\n(all licenses for this account are currently in use)!\nDo you want to specify a different account?", "No floating license available", MessageBoxButtons.YesNo);
                            if (diaAnswer == DialogResult.Yes)
                            {
                                return CreateForm(true); //recursion
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.INVALID_ACCOUNT)
                        {
                            DialogResult diaAnswer = MessageBox.Show("Not a valid license account!\nDo you want to specify different credentials?", "Account not valid", MessageBoxButtons.YesNo);
                            if (diaAnswer == DialogResult.Yes)
                            {
                                return CreateForm(true);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.INVALID_PROXY_SETTINGS)
                        {
                            DialogResult diaAnswer = MessageBox.Show("Invalid proxy settings!\nDo you want to specify different settings?", "Invalid Proxy Settings", MessageBoxButtons.YesNo);
                            if (diaAnswer == DialogResult.Yes)
                            {
                                return CreateForm(true);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.NO_CONNECTION_TO_LICENSE_SERVER)
                        {
                            DialogResult diaAnswer = MessageBox.Show("Could not contact license server! Possible causes:\n-No internet connection\n-Invalid proxy settings\n-License server is down\nDo you want to specify different settings?", "Could Not Contact License Server", MessageBoxButtons.YesNo);
                            if (diaAnswer == DialogResult.Yes)
                            {
                                return CreateForm(true);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (licenseAnswer == LicenseServer.LicenseServerResponse.UNKNOWN_ERROR)
                        {
                            DialogResult diaAnswer = MessageBox.Show("Unknown server error! \nDo you want to specify different settings?", "Unknown License Server Error", MessageBoxButtons.YesNo);
                            if (diaAnswer == DialogResult.Yes)
                            {
                                return CreateForm(true);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    if (!_createWindowBeforeCheckingLicense)
                    {
                        _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                        _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.FREE_MODE);
                        _mainForm.Show();
                    }
                    return true;
                }
                
                // Reached only in pro mode when the server answer is none of those handled above.
                return false;
            }
            catch (Exception e)
            {
                // Terminate only clears isRunning; Run skips MainLoop anyway because this call
                // returns false.
                MessageBox.Show("A Basecode Error Occurred While Creating The Application's Form:\n\r" + "\n\r" + "Stack Trace:\n\r\t" + e.StackTrace + "\n\r", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Terminate();
                return false;
            }
        }

        /// <summary>
        /// Hides, closes and drops the form, then forces a garbage collection.
        /// </summary>
        private static void DestroyForm()
        {
            if (_mainForm != null)
            {
                _mainForm.Hide();
                _mainForm.Close();
                _mainForm = null;
            }

            GC.Collect(); //make sure the destructors of the QT gui are called
        }

        /// <summary>
        /// Pumps messages and renders one frame per pass while isRunning is set, isDisposed is
        /// clear and the form is not disposed. Rendering is switched off while DoEvents runs
        /// handlers and back on for renderScene. When the form is minimized, each pass sleeps 500
        /// ms, so at most about two frames a second are drawn. Requires _mainForm and
        /// _sceneHandlerDotNET to be set.
        /// </summary>
        private static void MainLoop()
        {
            while ((isRunning) && (!isDisposed) && (!_mainForm.IsDisposed))
            {
                _sceneHandlerDotNET.setDoRendering(false);
                Application.DoEvents(); // if close on one frame doesnt matter
                // A handler run inside DoEvents can close and dispose the form, so this check
                // keeps renderScene from running after that.
                if (_mainForm.IsDisposed)
                {
                    break;
                }
                _sceneHandlerDotNET.setDoRendering(true);
                _sceneHandlerDotNET.renderScene();
                //taskmanager goes to ZERO when minimized, so this here can always be done !!!!!
                if (_mainForm.WindowState == FormWindowState.Minimized)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        //we need this to have a continuous geometry loading on idle if we run in parallel with another app
        private static bool AppStillIdle
        {
            // True while PeekMessage finds no message waiting for this thread; a zero window
            // handle and a zero filter range make it look at every message.
            get
            {
                NativeMethods.Message msg;
                return !NativeMethods.PeekMessage(out msg,
                                                 IntPtr.Zero,
                                                 0, 0, 0);
            }
        }
        /// <summary>
        /// WinForms raises Idle when the message queue has emptied. The loop keeps rendering until
        /// a message arrives, instead of drawing one frame per Idle event.
        /// </summary>
        public static void OnApplicationIdle(object sender, EventArgs e)
        {
            while (AppStillIdle)
            {
                _sceneHandlerDotNET.renderScene();
            }
        }

        #region public methods

        /// <summary>
        /// main init function being call by the external revit process
        /// </summary>
        /// <param name="application"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>

        public static void Run(UIApplication application, ref string message, ElementSet elements)
        {
            // Any result other than Retry disposes and returns at once, before any folder setup
            // and without resetting the license dialog file.
            StartupDialog startUpDialog = new StartupDialog();

            if (startUpDialog.ShowDialog() != DialogResult.Retry)
            {
                Dispose();
                return;
            }

            revitUIApplication = application;

            if (_useOnIdleRenderLoop) //this option should be kept so that parallel running applications still load the rest of the geometry
            {
                // This path opens a free-mode form without CreateForm, so no license dialog is
                // shown and no database import runs; Application.Run blocks until the form closes.
                string execLocation = Assembly.GetExecutingAssembly().Location;
                string execDir = Path.GetDirectoryName(execLocation);

                string userPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                userPath += "/BIMXplorer/";
                userPath += BIMXGlobalsDotNet.BIMX_VERSION_STR;

                string bimxPath = SetupBimxFolders(); 
                SetupLocalUserFolder(execDir);

                _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.FREE_MODE);
                _mainForm.Show();
                // The scene handler gets the form, its scene tree and its progress bar, which
                // exist only once the form has been created.
                _sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
                _sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
                _sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

                // Added before Application.Run so idle rendering starts together with the message
                // loop.
                Application.Idle += new EventHandler(OnApplicationIdle);

                Application.Run(_mainForm);
            }
            else
            {
                if (_createWindowBeforeCheckingLicense)
                {
                    // Here the free-mode form is created first, and CreateForm(false) then only
                    // runs the license dialog, since its branches skip creating a form in this
                    // mode.
                    string execLocation = Assembly.GetExecutingAssembly().Location;
                    string execDir = Path.GetDirectoryName(execLocation);

                    string userPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    userPath += "/BIMXplorer/";
                    userPath += BIMXGlobalsDotNet.BIMX_VERSION_STR;

                    string bimxPath = SetupBimxFolders();
                    SetupLocalUserFolder(execDir);

                    _sceneHandlerDotNET = new SceneHandlerDotNET(execLocation, userPath, bimxPath);
                    _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.FREE_MODE);
                    _mainForm.Show();
                    GC.Collect();
                        
                    // A previous Run ends in Dispose, which leaves isDisposed true and isRunning
                    // false in these static fields; without this reset MainLoop would end at its
                    // first test.
                    isRunning = true;
                    isDisposed = false;
                    isActive = true;

                    _sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
                    _sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
                    _sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);
                    // If CreateForm returns false, the import and MainLoop are skipped, and the
                    // form already shown is closed by Dispose at the end.
                    if (CreateForm(false))
                    {
                        RevitDatabaseImporter databaseImporter = new RevitDatabaseImporter(_sceneHandlerDotNET);

                        // The progress bar is initialized before ImportDirectly receives it.
                        _mainForm.InitProgressBar();
                        if (_useProgressBar)
                        {
                            _mainForm._progressBar.Show();
                        }

                        databaseImporter.ImportDirectly(_mainForm._progressBar);

                        MainLoop();
                    }
                }
                else if (CreateForm(false))
                    {
                        // The same reset as in the window-first path, needed because Dispose from
                        // a previous Run left these flags set.
                        isRunning  = true;
                        isDisposed = false;
                        isActive   = true;

                        // In this path the form comes from CreateForm, so the wiring has to follow
                        // that call.
                        _sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
                        _sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
                        _sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

                        RevitDatabaseImporter databaseImporter = new RevitDatabaseImporter(_sceneHandlerDotNET);

                        _mainForm.InitProgressBar();
                        if (_useProgressBar)
                        {
                            _mainForm._progressBar.Show();
                        }

                        databaseImporter.ImportDirectly(_mainForm._progressBar);

                        MainLoop();
                    }

                //deinit and release license:
                if (_licenseServerThread != null)
                {
                    // Runs after MainLoop returns or after CreateForm fails; Join waits for the
                    // heartbeat thread to end, so SendRelease below follows the last ping.
                    _licenseServerThread.Abort(); //send thread destruct command
                    _licenseServerThread.Join();  //wait for termination
                }
            
                if (_licenseServer!=null)
                {
                    _licenseServer.SendRelease(); //call license server release explictly
                }

                // With both cleared, the next Run's pro-mode CreateForm builds a new
                // LicenseServer.
                _licenseServerThread = null; //destruct thread
                _licenseServer       = null; //destruct license server connection help

            }

            // Recomputes the same versioned ApplicationData path; the dialog flag is reset on both
            // paths, including when CreateForm returned false.
            string userPath1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            userPath1 += "/BIMXplorer/";
            userPath1 += BIMXGlobalsDotNet.BIMX_VERSION_STR;
            ResetShowDialogFile(userPath1);
            
            Dispose();
            // Application.Exit asks every message loop of the application to end and closes its
            // windows.
            Application.Exit();
        }

        /// <summary>
        /// Only clears isRunning; MainLoop ends at its next test, and Run sets the flag again on
        /// its next call.
        /// </summary>
        public static void Terminate()
        {
            isRunning = false; 
        }

        #endregion

        public static void ResetEverything()
        {
        }
    }
}
