/*
 * Starts the viewer either as a console batch job or as a window. Main attaches to the parent
 * console and lets batchProcessHasBeenPerformed parse the arguments. For a valid batch job it
 * builds a SceneHandlerDotNET in batch mode, imports the IFC files into one scene, saves a .bmx
 * file and exits. Otherwise CreateForm runs the license dialog and, depending on the run type,
 * creates the shared scene handler and main form, starting a ping thread for a floating license.
 * Main then wires the form into the scene handler, opens a single file argument and hands control
 * to MainLoop until the form is disposed. On the way out it stops the ping thread, sends a license
 * release and writes the hardware info file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using ViewerGUIDotNet;
using daltaRio;
using DravaVan;
using ViewerXbimInterface;

namespace ViewerDotNet
{
	static class Program
	{
		/// <summary>
		/// Passing -1 to AttachConsole selects the console of the process that launched the
		/// program, so batch output appears in the calling command prompt.
		/// </summary>
		private const int ATTACH_PARENT_PROCESS = -1;

		[DllImport("kernel32.dll")]
		static extern bool AttachConsole(int dwProcessId);

		[DllImport("kernel32.dll")]
		static extern bool FreeConsole();

		/*************************************
		* Variables
		*************************************/
		private static bool _useOnIdleRenderLoop = false;
	    private static int _frameCounter = 0;
		/// <summary>
		/// Set by CreateForm or by the idle-loop branch of Main; MainLoop checks its state on every
		/// pass.
		/// </summary>
		public static ViewerGUIMainForm _mainForm = null;
		/// <summary>
		/// Every render, import and save goes through this handler, so it must exist before
		/// batchImportIFCs, MainLoop or OnApplicationIdle runs.
		/// </summary>
		public static SceneHandlerDotNET _sceneHandlerDotNET = null;
		private static bool isDisposed = false;
		/// <summary>
		/// MainLoop keeps going while this is true and isDisposed is false; Main sets both just
		/// before entering it.
		/// </summary>
		private static bool isRunning = true;
		private static bool isActive = true;
		/// <summary>
		/// Kept across CreateForm retries: a later pass gives it new settings instead of creating
		/// another server object, and Main sends its release at exit.
		/// </summary>
		private static DravaVan.LicenseServer _licenseServer = null;
		/// <summary>
		/// Runs SendPing in the background once the main server grants a license; Main aborts and
		/// joins it before the release is sent.
		/// </summary>
		private static System.Threading.Thread _licenseServerThread = null;

		/// <summary>
		/// Copies only the top-level files of sourceDir and skips subfolders. File.Copy without the
		/// overwrite flag throws if a target file already exists, and a missing source folder makes
		/// GetFiles throw.
		/// </summary>
		private static void CopyFilesInDir(string sourceDir, string targetDir)
		{
			Directory.CreateDirectory(targetDir);
			foreach (var f in Directory.GetFiles(sourceDir)) { File.Copy(f, Path.Combine(targetDir, Path.GetFileName(f))); }
		}

		/// <summary>
		/// Sets up the per-version folder under roaming application data. Everything inside runs
		/// only when that version folder is missing, so later starts copy nothing again, even if
		/// the templates next to the executable have changed.
		/// </summary>
		private static void SetupLocalUserFolder(string execDir)
		{
			string localDir1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			localDir1 += "/BIMXplorer/";
			localDir1 += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;
			if (!Directory.Exists(localDir1))
			{
				Directory.CreateDirectory(localDir1);
			    // ResetShowDialogFile and GenerateAndSaveHwInfoFile write their files into this
			    // license subfolder.
			    Directory.CreateDirectory(localDir1 + "/license");
					
				string targetDir = localDir1 + "/config";
				string sourceDir = execDir + "/config";
				CopyFilesInDir(sourceDir, targetDir);
					

				targetDir = localDir1 + "/filtering";
				sourceDir = execDir + "/filtering";
				CopyFilesInDir(sourceDir, targetDir);

				string prefabsExportDir = localDir1 + "/prefabs_export";
				Directory.CreateDirectory(prefabsExportDir);
				// The Samples templates go one level down, under prefabs_export, while config and
				// filtering are mirrored directly.
				targetDir = prefabsExportDir + "/Samples";
				sourceDir = execDir + "/prefabs/Samples";
				CopyFilesInDir(sourceDir, targetDir);
			}
		}

		/// <summary>
		/// Creates the documents folder and its Screenshots subfolder on every call;
		/// CreateDirectory does nothing for folders that exist, so repeated starts are harmless.
		/// The returned path is passed to the scene handler.
		/// </summary>
		private static string SetupBimxFolders()
		{
			//BIMXFilesPath in Documents
			string bimxFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/BIMXplorer";
			Directory.CreateDirectory(bimxFilesPath);
			//create a screenshot folder
			Directory.CreateDirectory(bimxFilesPath + "/Screenshots");
			return bimxFilesPath;
		}

		private static void ResetShowDialogFile(string dirPath)
		{
			// The path mixes "/" from the caller with "\\" here, which Windows accepts; the
			// license subfolder must already exist or WriteAllLines throws.
			string showLicenseDialogFilePath = dirPath + "\\license\\ShowLicenseDialog.txt";
			string[] lines = {
				"#BIMXplorer config file for License dialog",
				"#Do NOT remove this file!",
		        "ShowLicenseDialogOnNextStart=0"
			};
			// Overwrites the whole file, leaving the dialog switched off for the next start; only
			// the trial and floating starts call this.
			System.IO.File.WriteAllLines(showLicenseDialogFilePath, lines);
		}

		/// <summary>
		/// Builds a machine identifier from the enabled SystemInfo sources, passes it through the
		/// DravaVan encoding calls and writes it as the only line of license/hwinfo.lic, replacing
		/// any earlier file.
		/// </summary>
		private static void GenerateAndSaveHwInfoFile(string dirPath)
		{
		    string hwInfoFilePath = dirPath + "\\license\\hwinfo.lic";

			// These are static settings read by SystemInfo; all five are switched on before
			// GetSystemInfo is called.
			DravaVan.SystemInfo.UseUUID = true;
			DravaVan.SystemInfo.UseMacAddress = true;
			DravaVan.SystemInfo.UseProcessorID = true;
			DravaVan.SystemInfo.UseBiosSerial = true;
			DravaVan.SystemInfo.UsePhysicalMediaSerialNumber = true;
			DravaVan.SystemInfo._configString = "";

			string encryptedString = DravaVan.Encryption.EncryptString(DravaVan.Encryption.Boring(DravaVan.Encryption.InverseByBase(DravaVan.SystemInfo.GetSystemInfo("BMX"), 10)));
			string[] lines = {encryptedString};

			System.IO.File.WriteAllLines(hwInfoFilePath, lines);
		}


        /// <summary>
        /// Imports the files in list order into the shared scene handler and saves the result.
        /// Exceptions from loading or saving are not caught here and reach Main; the method returns
        /// true once saving returns.
        /// </summary>
        private static bool batchImportIFCs(List<string> ifcsToImport, string bmxToSave)
        {
            System.Console.WriteLine("batchImportIFCs - 0");

            bool first_file = true;
            foreach (var item in ifcsToImport)
            {
                System.Console.WriteLine("batchImportIFCs - 1");

                bool appendFile = true;
                bool createLink = true;


                // The first file starts a fresh scene, and every later file is appended and
                // linked, so the list order decides which model is the base.
                if (first_file == true)
                {
                    appendFile = false;
                    createLink = false;
                    first_file = false;
                }

                ViewerXbimInterface.IfcImportOptions importOptions = new ViewerXbimInterface.IfcImportOptions();
                importOptions.appendFile = appendFile;
                importOptions.createLink = createLink;
                // The per-file rebuild and GPU upload are skipped, and processAfterBatchImport is
                // called once after the loop instead.
                importOptions.rebuildBvhAndUploadToGpu = false;

                // A new XbimInterface is created for each file, all bound to the same scene
                // handler.
                XbimInterface xbimInterface = new ViewerXbimInterface.XbimInterface(Program._sceneHandlerDotNET);
                xbimInterface.loadIFC(item, importOptions, null);

                // Forces a full garbage collection after each file, so objects left unreferenced
                // by the previous import are reclaimed before the next one loads.
                System.GC.Collect();

                System.Console.WriteLine("batchImportIFCs - 2");
            }

            System.Console.WriteLine("batchImportIFCs - 3");
            Program._sceneHandlerDotNET.processAfterBatchImport();

            System.Console.WriteLine("batchImportIFCs - 4");
            Program._sceneHandlerDotNET.saveBinaryFile(bmxToSave, false);

            System.Console.WriteLine("batchImportIFCs - 5");
            return true;
        }

        /// <summary>
        /// Returns false for anything that is not a valid batch job, including syntax errors and
        /// empty folders, so Main goes on to start the window with the same arguments. For a valid
        /// job it sets up the same folders as a window start, creates the scene handler in batch
        /// mode and runs the import.
        /// </summary>
        private static bool batchProcessHasBeenPerformed(string[] args)
        {
            System.Console.WriteLine("batchProcessHasBeenPerformed - BEGIN");

            bool result = false;
            var BPHelper = new BatchProcessHelper();
            var batchProcessingArgs = BPHelper.ProcessArgs(args);
            System.Console.WriteLine("ProcessArgs:");
            System.Console.WriteLine(batchProcessingArgs.ToString());

            if (batchProcessingArgs == BatchProcessHelper.CommandLineArgsProcessingResult.NO_BATCH_PROCESSING) { return result; }
            if (batchProcessingArgs == BatchProcessHelper.CommandLineArgsProcessingResult.NO_IFC_FILES_IN_FOLDER) { return result; }
            if (batchProcessingArgs == BatchProcessHelper.CommandLineArgsProcessingResult.WRONG_SYNTAX_OR_MISSING_ARGS) { return result; }

            var ifcsToProcess = BPHelper.GetIFCsToProcess();
            if(ifcsToProcess == null)
            {
                System.Console.WriteLine("Nothing to import...");
                return result;
            }
            System.Console.WriteLine("IFC files to import:");
            foreach (var ifc in ifcsToProcess)
            {
                System.Console.WriteLine(ifc);
            }
            
            var bimxToSave = BPHelper.GetBimxToSave();
            if (bimxToSave == null)
            {
                System.Console.WriteLine("Nothing to save...");
                return result;
            }
            System.Console.WriteLine("BMX files to save:");
            System.Console.WriteLine(bimxToSave);

            result = true;
            
            string execDir;
            string dirPath;
            string localUserDir;
            string bmxFilesPath;
            //setup shared file folders
            {
                System.Console.WriteLine("Setting up paths");
                // execDir is the full path of the assembly file and dirPath is its folder; the
                // scene handler receives the file path, while SetupLocalUserFolder gets the
                // folder.
                execDir = Assembly.GetExecutingAssembly().Location;
                dirPath = Path.GetDirectoryName(execDir);

                //local folder in Application Data
                localUserDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                localUserDir += "/BIMXplorer/";
                localUserDir += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;

                //BIMXFilesPath in Documents
                bmxFilesPath = SetupBimxFolders();
            }

            {
                //Copy dirs to localUserDir...
                System.Console.WriteLine("Setting up folders");
                // Runs before the scene handler is created, so on a first run the config and
                // filtering files are already copied into the user folder.
                SetupLocalUserFolder(dirPath);
            }

            System.Console.WriteLine("Create SceneHandler...");
            _sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
            // No main form exists in batch mode; the handler is switched to batch mode before the
            // first import.
            _sceneHandlerDotNET.setupForBatchMode();

            //start import of IFCs
            System.Console.WriteLine("Import IFCs...");
            // The import result becomes the return value, so Main exits only after the .bmx file
            // has been written.
            result = batchImportIFCs(ifcsToProcess, bimxToSave);

            return result;
        }
        //---------------------------------------------------------------



		private static bool CreateForm(bool alwaysShowDialog)
		{
			// Shows the license dialog and builds the scene handler and main form for the chosen
			// run type; true means a form is shown and ready for MainLoop. Any exception from
			// setup, the dialog or form creation is caught below and turned into false.
			try
			{
				string execDir = Assembly.GetExecutingAssembly().Location;
				string dirPath = Path.GetDirectoryName(execDir);

				//local folder in Application Data
				string localUserDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				localUserDir += "/BIMXplorer/";
				localUserDir += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;

				//BIMXFilesPath in Documents
				string bmxFilesPath = SetupBimxFolders();

				//Copy dirs to localUserDir...
				SetupLocalUserFolder(dirPath);

				// alwaysShowDialog is false on the first call and true on every retry from the
				// floating-license prompts below, so the dialog appears again for new settings.
				BIMXConfig bimxConfig = new BIMXConfig("BMX", dirPath, localUserDir, 30, "131", alwaysShowDialog);
				// placeholder key, replace with the real 24-byte key
				byte[] tripleDESKeyBytes = new byte[24];
				bimxConfig.TripleDESKey = tripleDESKeyBytes;
				// The dialog blocks until it is closed, and its run type picks the mode:
				// Standalone gives a trial form, Floating goes to the license server, and any
				// value not listed gets a node-locked form.
				BIMXConfig.RunTypes runType = bimxConfig.ShowDialog();

				switch (runType)
				{
					// These results return without creating a form, and Main then skips MainLoop.
					case BIMXConfig.RunTypes.NotValid:
						return false;
					case BIMXConfig.RunTypes.Error:
						return false;
					case BIMXConfig.RunTypes.Cancel:
						return false;
					case BIMXConfig.RunTypes.Standalone:

						ResetShowDialogFile(localUserDir);
						_sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
						_mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL);
						_mainForm.Show();
						return true;

					case BIMXConfig.RunTypes.Floating:
						// Floating and FloatingV2 choose the old or new server protocol; for any
						// other license type the server type is left at the configuration's own
						// setting.
						BIMXLicenseConfig licenseConfig = bimxConfig._floatingLicenseConfig;
						if (licenseConfig == null)
						{
							MessageBox.Show("Invalid license credentials!");
							return false;
						}
						LicenseServerConfiguration lsConfig = new LicenseServerConfiguration();
						lsConfig._user = licenseConfig._user;
						lsConfig._password = licenseConfig._password;
						lsConfig._proxyURL = licenseConfig._proxyURL;
						lsConfig._proxyPort = licenseConfig._proxyPort;
						lsConfig._proxyUser = licenseConfig._proxyUser;
						lsConfig._proxyPass = licenseConfig._proxyPass;
						if (licenseConfig._licenseType == BIMXLicenseConfig.LicenseType.Floating)
						{
							lsConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.OldLicenseServer);
						}
						else if (licenseConfig._licenseType == BIMXLicenseConfig.LicenseType.FloatingV2)
						{
							lsConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.NewLicenseServer);
						}

						if (_licenseServer == null)
						{
							_licenseServer = new LicenseServer(lsConfig);
						}
						else
						{
							_licenseServer.setLicenseServerConfig(lsConfig);
						}
						// The response decides the branch; each error response asks whether to
						// retry, and Yes calls CreateForm again, so every retry adds one recursion
						// level whose result is returned.
						LicenseServer.LicenseServerResponse response = _licenseServer.GetLicense();
						if (response == LicenseServer.LicenseServerResponse.LicenseAvailable)
						{
							// A ping thread runs only for a license from the main server; the
							// fallback-server branch starts none.
							_licenseServerThread = new System.Threading.Thread(new System.Threading.ThreadStart(_licenseServer.SendPing));
							_licenseServerThread.Start();
							// Setting IsBackground after Start is allowed, and it keeps the thread
							// from holding the process open once Main returns.
							_licenseServerThread.IsBackground = true;
							_licenseServerThread.Priority = System.Threading.ThreadPriority.BelowNormal;

							// Spins until the thread reports it has started, before the form is
							// created.
							while (_licenseServerThread.IsAlive == false) { }
							ResetShowDialogFile(localUserDir);
							_sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
							_mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
							// Only this branch gives the form a final token, obtained by passing
							// the server's token through getRandomStr.
							_mainForm.setFinalToken(_sceneHandlerDotNET.getRandomStr(_licenseServer.GetFinalToken()));
							_mainForm.Show();

							return true;
						}
						else if (response == LicenseServer.LicenseServerResponse.LicenseAvailableOnFallbackServer)
						{
							// A fallback-server license gets a form without ping thread or token;
							// Main still sends a release at exit because _licenseServer is set.
							ResetShowDialogFile(localUserDir);
							_sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
							_mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
							_mainForm.Show();
							return true;
						}
						else if (response == LicenseServer.LicenseServerResponse.NoLicenseAvailable)
						{
							DialogResult result = MessageBox.Show("No floating license available!\n(all licenses for this account are currently in use)!\nDo you want to specify a different account?", "No floating license available", MessageBoxButtons.YesNo);
							if (result == DialogResult.Yes)
							{
								return CreateForm(true);
							}
							else
							{
								return false;
							}
						}
						else if (response == LicenseServer.LicenseServerResponse.WrongUserOrPassword)
						{
							DialogResult result = MessageBox.Show("Not a valid license account!\nDo you want to specify different credentials?", "Account not valid", MessageBoxButtons.YesNo);
							if (result == DialogResult.Yes)
							{
								return CreateForm(true);
							}
							else
							{
								return false;
							}
						}
						else if (response == LicenseServer.LicenseServerResponse.InvalidProxySettings)
						{
							DialogResult result = MessageBox.Show("Invalid proxy settings!\nDo you want to specify different settings?", "Invalid Proxy Settings", MessageBoxButtons.YesNo);
							if (result == DialogResult.Yes)
							{
								return CreateForm(true);
							}
							else
							{
								return false;
							}
						}
						else if (response == LicenseServer.LicenseServerResponse.NoConnection)
						{
							DialogResult result = MessageBox.Show("Could not contact license server! Possible causes:\n-No internet connection\n-Invalid proxy settings\n-License server is down\nDo you want to specify different settings?", "Could Not Contact License Server", MessageBoxButtons.YesNo);
							if (result == DialogResult.Yes)
							{
								return CreateForm(true);
							}
							else
							{
								return false;
							}
						}
						else if (response == LicenseServer.LicenseServerResponse.ServerError)
						{
							DialogResult result = MessageBox.Show("Unknown server error! \nDo you want to specify different settings?", "Unknown License Server Error", MessageBoxButtons.YesNo);
							if (result == DialogResult.Yes)
							{
								return CreateForm(true);
							}
							else
							{
								return false;
							}
						}
						else
						{
							// Any other response ends startup without a message.
							return false;
						}

					// Any run type other than those listed above starts node-locked and leaves the
					// dialog file unchanged.
					default:
						//no license option selected
						_sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
						_mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED);
						_mainForm.Show();
						return true;
				}
			}
			catch (Exception e)
			{
				// The box shows the stack trace but not the exception message.
				System.Windows.Forms.MessageBox.Show("A Basecode Error Occurred While Creating The Application's Form:\n\nStack Trace:\n\t" + e.StackTrace + "\n", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
        }
        //-----------------------------------------------
        private static void MainLoop()
        {
            //renderLoop
            while (isRunning && !isDisposed && !_mainForm.IsDisposed)
            {
                //processmessages
                _sceneHandlerDotNET.setDoRendering(false);
                // Rendering is off while DoEvents handles queued window messages and onUpdateSync
                // runs, and is switched back on only for renderScene. The loop ends once the form
                // is disposed, which closing a form opened with Show causes.
                System.Windows.Forms.Application.DoEvents();
                _mainForm.onUpdateSync();

                _sceneHandlerDotNET.setDoRendering(true);
                _sceneHandlerDotNET.renderScene();
                // While the window is minimized, each pass sleeps 500 ms, so the loop checks for
                // messages about twice a second instead of spinning.
                if (_mainForm.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                {
                    System.Threading.Thread.Sleep(500);
                }

            }

        }
        //-----------------------------------------------

        static bool AppStillIdle
        {
            // With no window and a 0..0 filter, PeekMessage looks at any message for this thread;
            // flags 0 leaves the message in the queue for Windows Forms to handle.
            get
            {
                // Declare a Message structure 
                NativeMethods.Message msg;

                // Check if there is a message in the current thread message queue
                /*****************
                *  1. If yes, idle processing should be stopped
                *******/
                return !NativeMethods.PeekMessage(out msg,
                    IntPtr.Zero, (uint)0, (uint)0, (uint)0);
            }
        }

        /// <summary>
        /// Attached to Application.Idle only on the idle-loop start path; it renders frame after
        /// frame until a message arrives, then returns so Windows Forms can process it and raise
        /// Idle again.
        /// </summary>
        public static void OnApplicationIdle(object sender, EventArgs e)
        {
            // Demonstration of how to keep your app doing work
            while (AppStillIdle)
            {
                _sceneHandlerDotNET.renderScene();
            }
        }


        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
		static void Main(string[] args)
		{
            // Where kernel32 is not available (Mono on Linux) there is no console to attach to.
            try { AttachConsole(ATTACH_PARENT_PROCESS); } catch (TypeLoadException) { }

            // A valid batch job never reaches the window code: the process exits with code 0 after
            // the import.
            if (batchProcessHasBeenPerformed(args))
            {
                // Simulates the return,Enter key press
                SendKeys.SendWait("{ENTER}");
                // Exits the application and få Command prompt back
                System.Environment.Exit(0);
                return;
            }

            // Exactly one argument is taken as a file to open once the form exists; with any other
            // count, nothing is opened here.
            bool hasInputfile = false;
			string inputfilepath = null;
			if ((args != null)&&(args.Length == 1))
			{
				inputfilepath = args[0];
				hasInputfile = true;
			}

			// Both calls must come before the first window is created, so they precede both start
			// paths.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// The idle path skips the license dialog, always uses node-locked mode and renders
			// from the Idle event under Application.Run.
			if (_useOnIdleRenderLoop)
			{
				string execDir = Assembly.GetExecutingAssembly().Location;
				string dirPath = Path.GetDirectoryName(execDir);

				//local folder in Application Data
				string localUserDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				localUserDir += "/BIMXplorer/";
				localUserDir += ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR;

				//BIMXFilesPath in Documents
				string bmxFilesPath = SetupBimxFolders();

				//Copy dirs to localUserDir...
				SetupLocalUserFolder(dirPath);

				_sceneHandlerDotNET = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
				_mainForm = new ViewerGUIMainForm(_sceneHandlerDotNET, BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED);
				_mainForm.Show();

				//init after show
				_mainForm.InitProgressBar();
				// The scene handler gets its form, scene tree and progress bar from the shown
				// form; the CreateForm path repeats this order after CreateForm returns.
				_sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
				_sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
				_sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

				// The handler is attached before Application.Run, so rendering starts with the
				// first idle period.
				Application.Idle += new EventHandler(OnApplicationIdle);
						
				Application.Run(_mainForm);
			}
			else
			{
				// When CreateForm returns false no loop runs, but the cleanup and the hardware
				// file below still run.
				if (CreateForm(false))
				{
					// The loop flags are reset after the dialog, so MainLoop starts in the running
					// state.
					System.GC.Collect();
					isRunning = true;
					isDisposed = false;
					isActive = true;

					//init after show
					_mainForm.InitProgressBar();
					_sceneHandlerDotNET.setViewerGUIMainForm(_mainForm);
					_sceneHandlerDotNET.setSceneTree(_mainForm._theSceneTreeDialog);
					_sceneHandlerDotNET.setProgressBar(_mainForm._progressBar);

					if(hasInputfile && inputfilepath != null)
					{
						// The file is loaded only after the scene handler has its form, tree and
						// progress bar.
						_mainForm.loadFileFromArgs(inputfilepath);
					}

					// Blocks until the form is disposed.
					MainLoop();
				}

				//cleanup license thread and generate hwInfo.lic file
				if(_licenseServerThread != null)
				{
					// Abort stops the SendPing thread and Join waits for it to end, so pinging has
					// stopped before the release below is sent.
					_licenseServerThread.Abort();
					_licenseServerThread.Join();
				}

				if (_licenseServer != null)
				{
					// The release is sent whenever a server object exists, including after the
					// fallback branch or a declined retry, where no ping thread ran.
					_licenseServer.SendRelease();
				}

				_licenseServerThread = null;
				_licenseServer = null;
			}

			//generate hwinfo.lic file
			GenerateAndSaveHwInfoFile(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BIMXplorer/" + ViewerGUIDotNet.BIMXGlobalsDotNet.BIMX_VERSION_STR);
		}
    }
}
