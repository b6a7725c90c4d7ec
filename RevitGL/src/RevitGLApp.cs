/*
 * Opens a rendering viewer window from inside Revit and keeps it running until the user closes it.
 * Run shows a startup dialog and records the Revit application. It then either hosts the form
 * through Application.Run with an idle-time render handler, or calls CreateForm, which seeds
 * per-user folders, resolves a licensing run type and builds the scene handler and main form. In
 * the second path the Revit model is imported into the scene handler, and MainLoop pumps messages
 * and renders until Terminate, Dispose or closing the form stops it. All state is static and
 * shared between these methods. Run ends by releasing any floating license, resetting the
 * license-dialog flag file, disposing and exiting.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Diagnostics;
using System.Threading;

using daltaRio;
using ViewerGUIDotNet;
using DravaVan;

namespace RevitGL
{
    /// <summary>
    /// Every member is static. The single instance created by the static field holds nothing
    /// itself; its finalizer calls Dispose(false), which only clears flags and the form reference.
    /// </summary>
    public sealed class RevitGLApp
    {
        public static ViewerGUIMainForm MainForm
        {
            get { return RevitGLApp._mainForm; }
            set { RevitGLApp._mainForm = value; }
        }

        /// <summary>
        /// Run sets this to true once a form has been created.
        /// </summary>
        public static bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        private static readonly RevitGLApp instance = new RevitGLApp();
        /// <summary>
        /// Nothing in this class assigns this, so Run takes the CreateForm and MainLoop branch
        /// rather than the Application.Idle branch.
        /// </summary>
        private static bool _useOnIdleRenderLoop = false;

        // static members
        public static ViewerGUIMainForm _mainForm = null;
        /// <summary>
        /// Set by CreateForm (or the idle branch of Run) together with _mainForm, then used by
        /// MainLoop and OnApplicationIdle. Dispose shuts it down and nulls it.
        /// </summary>
        public static SceneHandlerDotNET _sceneHandlerDotNET = null;
        /// <summary>
        /// Together with isRunning, this gates MainLoop. Dispose leaves it true, so Run must reset
        /// it before looping again in the same process.
        /// </summary>
        private static bool isDisposed = false;
        private static bool isRunning = true;
        private static bool isActive = true;
        
        /// <summary>
        /// Kept across the recursive CreateForm retries, where only its configuration is replaced.
        /// Run releases it and nulls it after the viewer ends.
        /// </summary>
        private static DravaVan.LicenseServer _licenseServer = null;
        /// <summary>
        /// Started only when the server grants a license outright. Run aborts and joins it before
        /// sending the release.
        /// </summary>
        private static Thread _licenseServerThread = null;
        
        //
        //members to store Revit handles
        public static Autodesk.Revit.UI.UIApplication revitUIApplication;
        public static string pluginExecPath;

        private RevitGLApp(){}

        /// <summary>
        /// Called by Run both when the startup dialog is declined and after the viewer finishes.
        /// </summary>
        static void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does work only on the first call after a reset. The finalizer path (false) skips closing
        /// the form and the scene handler. isDisposed is set either way, so repeated calls do
        /// nothing until Run sets it back to false.
        /// </summary>
        static void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (_mainForm != null)
                        _mainForm.Close();

                    if (_sceneHandlerDotNET != null)
                    {
                        // Rendering is switched off before closeAndDelete, and the field is nulled
                        // so later code here sees no handler.
                        _sceneHandlerDotNET.setDoRendering(false);
                        _sceneHandlerDotNET.closeAndDelete();
                        _sceneHandlerDotNET = null;
                    }
                }
                isRunning = false;
                _mainForm = null;
            }
            isDisposed = true;
        }

        ~RevitGLApp()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies only the top-level files of sourceDir; subfolders are not copied. File.Copy does
        /// not overwrite, and a missing sourceDir makes Directory.GetFiles throw, so errors
        /// propagate to the caller.
        /// </summary>
        private static void CopyFilesInDir(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            
            string[] configFiles = Directory.GetFiles(sourceDir);
            
            foreach (string file in configFiles)
            {
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)));
            }
        }

        /// <summary>
        /// Seeds ApplicationData/BIMXplorer/&lt;version&gt; with a license folder, config and
        /// filtering files, and sample prefabs. Because it returns as soon as the version folder
        /// exists, seeding happens once per version. A folder left by a seeding that failed partway
        /// is also treated as done.
        /// </summary>
        private static void SetupLocalUserFolder(string execDir)
        {
            string localConfigDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            localConfigDir += "/BIMXplorer/";
            localConfigDir += BIMXGlobalsDotNet.BIMX_VERSION_STR;

            if (Directory.Exists(localConfigDir))
                return;

            Directory.CreateDirectory(localConfigDir);
            Directory.CreateDirectory(localConfigDir + "/license");

            {
                string targetDir = localConfigDir;
                targetDir += "/config";
                string sourceDir = execDir + "/config";
                
                CopyFilesInDir(sourceDir, targetDir);
            }

            {
                string targetDir = localConfigDir;
                targetDir += "/filtering";
                string sourceDir = execDir + "/filtering";

                CopyFilesInDir(sourceDir, targetDir);
            }

            //create prefabs dir
            {
                string prefabsDirExport = localConfigDir + "/prefabs_export";
                Directory.CreateDirectory(prefabsDirExport);

                {
                    string targetDir = prefabsDirExport;
                    targetDir += "/Samples";
                    string sourceDir = execDir + "/prefabs/Samples";

                    CopyFilesInDir(sourceDir, targetDir);
                }
            }

        }

        /// <summary>
        /// Creates a folder under the user's Documents directory with a Screenshots subfolder;
        /// CreateDirectory does nothing if they already exist. The parent folder, not Screenshots,
        /// is returned and later passed to SceneHandlerDotNET.
        /// </summary>
        private static string SetupBimxFolders()
        {
            string szHomeFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string screenshotFolder = szHomeFolder + "/BIMXplorer";
            Directory.CreateDirectory(screenshotFolder);

            string sssPath = screenshotFolder + "/Screenshots";
            Directory.CreateDirectory(sssPath);

            return screenshotFolder;
        }

        /// <summary>
        /// Overwrites the flag file with three fixed lines, the last setting
        /// ShowLicenseDialogOnNextStart to 0. The license subfolder must already exist, otherwise
        /// WriteAllLines throws DirectoryNotFoundException.
        /// </summary>
        private static void ResetShowDialogFile(string dirPath)
        {
            string path = dirPath;
            path += "\\license\\ShowLicenseDialog.txt";
            string[] fileContent ={ "#BIMXplorer config file for License dialog", "#Do NOT remove this file!", "ShowLicenseDialogOnNextStart=0" };
            File.WriteAllLines(path, fileContent);
        }

        /// <summary>
        /// Turns on all five hardware sources and clears the config string before collecting system
        /// info tagged "BMX". The result goes through InverseByBase with base 10, then Boring, then
        /// EncryptString, in that order, and is saved as a single line in hwinfo.lic.
        /// </summary>
        private static void GenerateAndSaveHwInfoFile(string dirPath)
        {
            string path = dirPath;
            path += "\\license\\hwinfo.lic";
            DravaVan.SystemInfo.UseUUID = true;
            DravaVan.SystemInfo.UseMacAddress = true;
            DravaVan.SystemInfo.UseProcessorID = true;
            DravaVan.SystemInfo.UseBiosSerial = true;
            DravaVan.SystemInfo.UsePhysicalMediaSerialNumber = true;
            DravaVan.SystemInfo._configString = "";
            string sysinfoString = DravaVan.SystemInfo.GetSystemInfo("BMX");
            string s = DravaVan.Encryption.InverseByBase(sysinfoString, 10);
            s = DravaVan.Encryption.Boring(s);
            s = DravaVan.Encryption.EncryptString(s);
            string[] fileContent ={ s };

            File.WriteAllLines(path, fileContent);
        }

        /// <summary>
        /// Returns true only when a scene handler and main form were created and shown. A Yes
        /// answer to any license-server error prompt recurses with alwaysShowDialog set to true, so
        /// the user can retry until they answer No. Any exception shows its stack trace, calls
        /// Terminate and returns false.
        /// </summary>
        private static bool CreateForm(bool alwaysShowDialog)
        {        
            try
            {
                string execDir = Assembly.GetExecutingAssembly().Location;
                string execFolder = Path.GetDirectoryName(execDir);
                string localConfigDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                localConfigDir += "/BIMXplorer/";
                localConfigDir += BIMXGlobalsDotNet.BIMX_VERSION_STR;
                string screenshotFolder = SetupBimxFolders();

                //Setup folder structure in %appdata%/BIMXplorer
                SetupLocalUserFolder(execFolder);

                //App config
                BIMXConfig bimxConfig = new BIMXConfig("BMX", execFolder, localConfigDir, 30, "131", alwaysShowDialog);
                Byte[] appSpecificKey = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00};

                bimxConfig.TripleDESKey = appSpecificKey;
                
                // The returned run type alone decides which branch below builds the form and in
                // which application mode.
                BIMXConfig.RunTypes runType = bimxConfig.ShowDialog();

                //create sys info data file
                {
                    // This runs before the run type is checked, so hwinfo.lic is written even when
                    // the dialog was cancelled or invalid. An existing file is left untouched.
                    string path = localConfigDir;
                    path += "\\license\\hwinfo.lic";
                    if (!File.Exists(path))
                        GenerateAndSaveHwInfoFile(localConfigDir);
                }

                // NotValid, Cancel and Error all end creation with false and no message shown
                // here.
                if (runType == BIMXConfig.RunTypes.NotValid)
                    return false;

                if (runType == BIMXConfig.RunTypes.Cancel)
                    return false;

                if (runType == BIMXConfig.RunTypes.Error)
                    return false;

                // Standalone opens the form in trial mode without contacting any license server.
                if (runType == BIMXConfig.RunTypes.Standalone)
                {
                    _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localConfigDir, screenshotFolder);
                    _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL);
                    _mainForm.Show();
                    return true;
                }

                //Floating License
                if (runType == BIMXConfig.RunTypes.Floating)
                {
                    // A Floating run type with no floating configuration is reported and rejected.
                    BIMXLicenseConfig licenseConfig = bimxConfig._floatingLicenseConfig;

                    if (licenseConfig == null)
                    {
                        MessageBox.Show("Invalid license credentials!");
                        return false;
                    }

                    //Contact license server
                    LicenseServerConfiguration licenseServerConfig = new LicenseServerConfiguration();
                    licenseServerConfig._user = licenseConfig._user;
                    licenseServerConfig._password = licenseConfig._password;
                    licenseServerConfig._proxyURL = licenseConfig._proxyURL;
                    licenseServerConfig._proxyPort = licenseConfig._proxyPort;
                    licenseServerConfig._proxyUser = licenseConfig._proxyUser;
                    licenseServerConfig._proxyPass = licenseConfig._proxyPass;
                    
                    // The license type selects the server type. If it is neither Floating nor
                    // FloatingV2, setLicenseServerType is not called and the configuration keeps
                    // its default.
                    if (licenseConfig._licenseType == BIMXLicenseConfig.LicenseType.Floating)
                    {
                        // Trial license account
                        licenseServerConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.OldLicenseServer);
                    }
                    else if (licenseConfig._licenseType == BIMXLicenseConfig.LicenseType.FloatingV2)
                    {
                        // BIMX -> LEGACY!
                        licenseServerConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.NewLicenseServer);
                    }                    

                    // On a retry the existing server object is reused, so only its configuration
                    // changes.
                    if (_licenseServer == null)
                    {
                        _licenseServer = new LicenseServer(licenseServerConfig);
                    }
                    else
                    {
                        _licenseServer.setLicenseServerConfig(licenseServerConfig);
                    }

                    // The response is compared below against six known values; any other value
                    // falls through to return false.
                    LicenseServer.LicenseServerResponse licenseResponse = _licenseServer.GetLicense();

                    if (licenseResponse == LicenseServer.LicenseServerResponse.LicenseAvailable)
                    {
                        // create and start license ping thread
                        _licenseServerThread = new Thread(_licenseServer.SendPing);
                        _licenseServerThread.Start();
                        _licenseServerThread.IsBackground = true;
                        _licenseServerThread.Priority = ThreadPriority.BelowNormal;
                        while (!_licenseServerThread.IsAlive);

                        _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localConfigDir, screenshotFolder);
                        _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
                        // The server's final token goes through the scene handler's getRandomStr
                        // before the form receives it. Only this branch sets a token.
                        _mainForm.setFinalToken(_sceneHandlerDotNET.getRandomStr(_licenseServer.GetFinalToken()));
                        _mainForm.Show();
                        return true;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.LicenseAvailableOnFallbackServer)
                    {
                        // The fallback-server branch builds the same floating-mode form but starts
                        // no ping thread and sets no token. Run still calls SendRelease afterwards
                        // because _licenseServer is non-null.
                        _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localConfigDir, screenshotFolder);
                        _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
                        _mainForm.Show();
                        return true;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.NoLicenseAvailable)
                    {
                        //ask whether credentails should be reentered.
                        DialogResult dialogResult = MessageBox.Show("No floating license available!\n(all licenses for this account are currently in use)!\nDo you want to specify a different account?", "No floating license available", MessageBoxButtons.YesNo);
                        // Yes restarts the whole creation with the dialog forced open. The nested
                        // call's result becomes this call's result.
                        if (dialogResult == DialogResult.Yes)
                            return CreateForm(true);
                        else
                            return false;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.WrongUserOrPassword)
                    {
                        //ask whether credentails should be reentered.
                        DialogResult dialogResult = MessageBox.Show("Not a valid license account!\nDo you want to specify different credentials?", "Account not valid", MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                            return CreateForm(true);
                        else
                            return false;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.InvalidProxySettings)
                    {
                        //ask whether proxy settings should be changed.
                        DialogResult dialogResult = MessageBox.Show("Invalid proxy settings!\nDo you want to specify different settings?", "Invalid Proxy Settings", MessageBoxButtons.YesNo);
                        // Proxy errors use the same retry path as the other server responses.
                        if (dialogResult == DialogResult.Yes)
                            return CreateForm(true);
                        else
                            return false;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.NoConnection)
                    {
                        //ask whether proxy settings should be changed.
                        DialogResult dialogResult = MessageBox.Show("Could not contact license server! Possible causes:\n-No internet connection\n-Invalid proxy settings\n-License server is down\nDo you want to specify different settings?", "Could Not Contact License Server", MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                            return CreateForm(true);
                        else
                            return false;
                    }
                    else if (licenseResponse == LicenseServer.LicenseServerResponse.ServerError)
                    {
                        //ask whether proxy settings should be changed.
                        DialogResult dialogResult = MessageBox.Show("Unknown server error! \nDo you want to specify different settings?", "Unknown License Server Error", MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                            return CreateForm(true);
                        else
                            return false;
                    }                    

                    // Reached for any response not handled above.
                    return false;
                }
                else if (
                            (runType == BIMXConfig.RunTypes.Commercial_1) ||
                            (runType == BIMXConfig.RunTypes.Commercial_2) ||
                            (runType == BIMXConfig.RunTypes.Commercial_3) ||
                            (runType == BIMXConfig.RunTypes.Commercial_4) ||
                            (runType == BIMXConfig.RunTypes.Commercial_5)
                            )
                {
                    // All five Commercial run types open the form in node-locked mode.
                    _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localConfigDir, screenshotFolder);
                    _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED);
                    _mainForm.Show();
                    return true;
                }

                // Any other run type creates nothing.
                return false;
            }
            catch (Exception ex)
            {
                // Terminate clears isRunning, and returning false makes Run skip MainLoop and go
                // straight to license cleanup.
                MessageBox.Show("A Basecode Error Occurred While Creating The Application's Form:\n\nStack Trace:\n\t" + ex.StackTrace + "\n",
                      "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Terminate();
                return false;
            }
        }

        /// <summary>
        /// Hides, closes and drops the form, then forces a garbage collection. The scene handler is
        /// left as it is.
        /// </summary>
        private static void DestroyForm()
        {
            if (_mainForm != null)
            {
                _mainForm.Hide();
                _mainForm.Close();
                _mainForm = null;
            }

            GC.Collect();
        }        

        /// <summary>
        /// Requires _mainForm and _sceneHandlerDotNET to be set by CreateForm. The loop ends when
        /// Terminate clears isRunning, Dispose sets isDisposed, or the user closes the form and it
        /// becomes disposed.
        /// </summary>
        private static void MainLoop()
        {
            while (isRunning && !isDisposed && !_mainForm.IsDisposed)
            {
                // Rendering is flagged off while DoEvents dispatches the queued window messages,
                // then flagged on again for the renderScene call.
                _sceneHandlerDotNET.setDoRendering(false);
                Application.DoEvents();
                _sceneHandlerDotNET.setDoRendering(true);

                _sceneHandlerDotNET.renderScene();

                // While minimized, each pass sleeps 500 ms, which limits the loop to about two
                // iterations per second.
                if (_mainForm.WindowState == FormWindowState.Minimized)
                    System.Threading.Thread.Sleep(500);                    
            }
        }

        /// <summary>
        /// PeekMessage with no window, a 0..0 filter and flags 0 only checks the message queue
        /// without removing anything. It returns nonzero when a message is waiting, so this
        /// property is true only for an empty queue.
        /// </summary>
        private static bool AppStillIdle
        {
            get
            {
                NativeMethods.Message msg;
                return !NativeMethods.PeekMessage(out msg, IntPtr.Zero, 0, 0, 0);
            }
        }

        /// <summary>
        /// Renders repeatedly until a message arrives, then returns so Application.Run can dispatch
        /// it. WinForms raises Idle again once the queue is empty.
        /// </summary>
        public static void OnApplicationIdle(object sender, EventArgs e)
        {
            while (AppStillIdle)
            {
                _sceneHandlerDotNET.renderScene();
            }
        }
        
        //This Function is Called by the Revit Plugin Wrapper
        public static void Run(Autodesk.Revit.UI.UIApplication application, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {

            //display the startup screen if nessessary
            StartupDialog startupDialog = new StartupDialog();
            // Any result other than Retry disposes and returns at once, skipping the
            // license-dialog reset and Application.Exit.
            if(startupDialog.ShowDialog() != System.Windows.Forms.DialogResult.Retry)
            { 
                Dispose();                
                return;
            }

            revitUIApplication = application;

            

            // useOnIdleRenderLoop
            if (_useOnIdleRenderLoop)
            {
                string execDir = Assembly.GetExecutingAssembly().Location;
                string execFolder = Path.GetDirectoryName(execDir);
                string localConfigDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                localConfigDir += "/BIMXplorer/";
                localConfigDir += BIMXGlobalsDotNet.BIMX_VERSION_STR;
                string screenshotFolder = SetupBimxFolders();

                //Setup folder structure in %appdata%/BIMXplorer
                SetupLocalUserFolder(execFolder);
                
                // The form is shown before the scene handler gets its form, scene tree and
                // progress bar, the same order used in the licensing branch.
                _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localConfigDir, screenshotFolder);
                _mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED);
                _mainForm.Show();
                _sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
                _sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
                _sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

                // Application.Run blocks until _mainForm closes, rendering through the Idle
                // handler meanwhile.
                Application.Idle += new EventHandler(OnApplicationIdle);
                Application.Run(_mainForm);
            }
            else
            {
                if (CreateForm(false))
                {
                    // A previous Run in the same process leaves isDisposed true and isRunning
                    // false through Dispose. Without this reset, MainLoop would exit at once.
                    isRunning = true;
                    isDisposed = false;
                    isActive = true;
                    _sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
                    _sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
                    _sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

                    // The Revit model is imported synchronously, with visible progress, before any
                    // frame is rendered by MainLoop.
                    RevitDatabaseImporter dbi = new RevitDatabaseImporter(_sceneHandlerDotNET);
                    _mainForm.InitProgressBar();
                    _mainForm._progressBar.Show();
                    dbi.ImportDirectly(_mainForm._progressBar);

                    MainLoop();
                }

                // free the license
                if (_licenseServerThread != null)
                {
                    // This cleanup runs whether or not CreateForm succeeded. The ping thread is
                    // stopped before the release is sent, and SendRelease is called whenever a
                    // server object exists, including after a refused license.
                    _licenseServerThread.Abort();
                    _licenseServerThread.Join();
                }
                if (_licenseServer != null)
                {
                    _licenseServer.SendRelease();
                }
                // Clearing both fields makes the next Run build a new server object.
                _licenseServerThread = null;
                _licenseServer = null;            
            }

            // Reached after either branch, so the next start is written with
            // ShowLicenseDialogOnNextStart set to 0.
            ResetShowDialogFile(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/BIMXplorer/" + BIMXGlobalsDotNet.BIMX_VERSION_STR);
            Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Only clears isRunning. MainLoop sees it at its next condition check, while the form
        /// itself stays open until Dispose.
        /// </summary>
        public static void Terminate()
        {
            isRunning = false;
        }

        public static void ResetEverything()
        {
        }
    }
}
