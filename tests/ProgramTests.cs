using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using daltaRio;
using DravaVan;
using ViewerGUIDotNet;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
	// The program as it starts: Program.Main runs in a domain of its own (the exe's config file, fresh statics),
	// the user's roaming folder is a temporary XDG_CONFIG_HOME, and a timer answers the open forms.
	public class ProgramTests : IDisposable
	{
		private static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/BIMXplorer";
		private readonly string _home = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly bool _documentsExisted = Directory.Exists(Documents);

		public ProgramTests()
		{
			Directory.CreateDirectory(_home);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, ".config"));
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
			Directory.Delete(_home, true);
			// Mono keeps the HOME of the start, so Documents/BIMXplorer is the real one: removed only if the tests made it.
			if (!_documentsExisted && Directory.Exists(Documents))
				Directory.Delete(Documents, true);
			File.Delete(Path.Combine(Bin, "license", "licenseconfig.lic"));
		}

		private string Roaming { get { return Path.Combine(_home, ".config", "BIMXplorer", BIMXGlobalsDotNet.BIMX_VERSION_STR); } }

		// Runs Main(args) in a new domain whose timer hands every open form to the answer method named; returns the domain's data.
		private static AppDomain RunProgram(string answer, string[] args, string configFile = null)
		{
			AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = configFile ?? Path.Combine(Bin, "ViewerDotNet.exe.config") });
			program.SetData("answer", answer);
			program.SetData("args", args);
			program.DoCallBack(RunMain);
			return program;
		}

		private static void RunMain()
		{
			AppDomain domain = AppDomain.CurrentDomain;
			var answer = (Func<Form, bool>)Delegate.CreateDelegate(typeof(Func<Form, bool>), typeof(ProgramTests).GetMethod((string)domain.GetData("answer"), BindingFlags.NonPublic | BindingFlags.Static));
			var answered = new HashSet<Form>();
			using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !answered.Contains(f)).ToArray())
						if (answer(form))
							answered.Add(form);
				};
				timer.Start();
				Type program = Assembly.LoadFrom(Path.Combine(Bin, "ViewerDotNet.exe")).GetType("ViewerDotNet.Program");
				program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { (string[])domain.GetData("args") });
			}
		}

		// A message box: its caption is noted, and its button with the given text clicked.
		private static bool ClickButton(Form form, string text)
		{
			AppDomain.CurrentDomain.SetData("messages", (AppDomain.CurrentDomain.GetData("messages") as string) + form.Text + ";");
			Button button = form.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == text);
			form.BeginInvoke((Action)(() => button.PerformClick()));
			return true;
		}

		private static bool Exit(ViewerGUIMainForm form)
		{
			MenuItem exit = form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).Single(m => m.Text == "E&xit");
			form.BeginInvoke((Action)(() => exit.PerformClick()));
			return true;
		}

		// Trial run in the licence dialog; the main window's title is noted and the window left through File > Exit.
		private static bool AnswerTrialRun(Form form)
		{
			if (form is LicensingDialog)
			{
				AppDomain.CurrentDomain.SetData("trialEnabled", Find<Button>(form, "btnTrial").Enabled);
				Click(form, "btnTrial");
				return true;
			}
			if (form is ViewerGUIMainForm)
			{
				AppDomain.CurrentDomain.SetData("title", form.Text);
				return Exit((ViewerGUIMainForm)form);
			}
			return ClickButton(form, "No");
		}

		// As the trial run, but the window is left only once the scene tree shows the model's objects (or after 30 s).
		private static bool AnswerTrialRunAndWaitForModel(Form form)
		{
			if (form is ViewerGUIMainForm)
			{
				AppDomain domain = AppDomain.CurrentDomain;
				if (domain.GetData("waitSince") == null)
					domain.SetData("waitSince", DateTime.Now);
				TreeView tree = Find<TreeView>(((ViewerGUIMainForm)form)._theSceneTreeDialog, "treeView_Scene");
				var names = new List<string>();
				Action<TreeNodeCollection> collect = null;
				collect = nodes => { foreach (TreeNode node in nodes) { names.Add(node.Text); collect(node.Nodes); } };
				collect(tree.Nodes);
				if (!names.Contains("Wall A") && DateTime.Now - (DateTime)domain.GetData("waitSince") < TimeSpan.FromSeconds(30))
					return false;
				domain.SetData("tree", names.ToArray());
			}
			return AnswerTrialRun(form);
		}

		// Floating licence set up in the dialog; the first refusal is answered Yes (the dialog again), the second No.
		private static bool AnswerFloatingThenNo(Form form)
		{
			AppDomain domain = AppDomain.CurrentDomain;
			if (form is LicensingDialog)
			{
				domain.SetData("dialogs", (int)(domain.GetData("dialogs") ?? 0) + 1);
				Find<TextBox>(form, "textBox_User").Text = "user@example.org";
				Find<TextBox>(form, "textBox_Password").Text = "secret";
				Click(form, "button_Init_Floating");
				return true;
			}
			if (form is ViewerGUIMainForm)
			{
				domain.SetData("title", form.Text);
				return Exit((ViewerGUIMainForm)form);
			}
			return ClickButton(form, domain.GetData("messages") == null ? "Yes" : "No");
		}

		// The licence dialog is closed: the start goes no further.
		private static bool AnswerClose(Form form)
		{
			AppDomain.CurrentDomain.SetData("shown", (AppDomain.CurrentDomain.GetData("shown") as string) + form.GetType().Name + ";");
			form.BeginInvoke((Action)form.Close);
			return true;
		}

		private static void RecordTrialStart()
		{
			var installer = new RegistryUtility.Installer1 { Context = new System.Configuration.Install.InstallContext() };
			installer.GetRegistryKey().DeleteSubKeyTree("SOFTWARE\\BIMXplorer\\1.7.6", false);
			var state = new System.Collections.Hashtable();
			installer.Install(state);
			installer.Commit(state);
			// Mono's registry writes its files a little later; the program's domain reads them.
			installer.GetRegistryKey().OpenSubKey("SOFTWARE\\BIMXplorer\\1.7.6").Flush();
		}

		// With the trial start recorded at install, the licence dialog offers the trial run and the viewer opens in
		// trial mode; the first start copies the program's data into the user's folder, and Exit ends the program with hwinfo.lic.
		[Fact]
		public void TrialRunOpensTheViewerAndExitWritesHwInfo()
		{
			RecordTrialStart();
			AppDomain program = RunProgram("AnswerTrialRun", new string[0]);
			Assert.Equal(true, program.GetData("trialEnabled"));
			Assert.Equal("BIMXplorer v" + BIMXGlobalsDotNet.BIMX_VERSION_WITH_DOTS_STR + " [Trial Version]", program.GetData("title"));
			AppDomain.Unload(program);
			Assert.True(File.Exists(Path.Combine(Roaming, "license", "hwinfo.lic")));
			Assert.Equal(new[] { "ShowLicenseDialogOnNextStart=0" }, File.ReadAllLines(Path.Combine(Roaming, "license", "ShowLicenseDialog.txt")).Skip(2));
			foreach (string file in new[] { "config/engine_settings.txt", "filtering/colorcoding_config.txt" })
				Assert.True(File.Exists(Path.Combine(Roaming, file)), file);
			Assert.True(Directory.Exists(Path.Combine(Roaming, "prefabs_export", "Samples")));
		}

		// The model file given as the only argument is in the scene once the window is up; the render loop has handed
		// the engine's scene change to the scene tree.
		[Fact]
		public void ModelFileArgumentIsLoadedIntoTheScene()
		{
			RecordTrialStart();
			AppDomain program = RunProgram("AnswerTrialRunAndWaitForModel", new[] { GuiTests.DataFile("model_ifc4.ifc") });
			string[] tree = (string[])program.GetData("tree");
			AppDomain.Unload(program);
			Assert.Contains(tree, n => Path.GetFileName(n) == "model_ifc4.ifc");
			Assert.Contains("Wall A", tree);
			Assert.Contains("Column 2", tree);
		}

		private string RunBatch(params string[] args)
		{
			string mono = Process.GetCurrentProcess().MainModule.FileName;
			var start = new ProcessStartInfo(mono, "\"" + Path.Combine(Bin, "ViewerDotNet.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true };
			start.EnvironmentVariables["HOME"] = _home;
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_home, ".config");
			using (Process batch = Process.Start(start))
			{
				string output = batch.StandardOutput.ReadToEnd();
				Assert.True(batch.WaitForExit(120000));
				Assert.Equal(0, batch.ExitCode);
				return output;
			}
		}

		// Instance names below the scene's root: one line per top-level instance (a file), with the names inside it.
		private static string[] FilesAndObjects(string bmx)
		{
			var sh = new SceneHandlerDotNET(Path.Combine(Bin, "ViewerDotNet.exe"), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), Path.GetTempPath());
			sh.loadBinaryFile(bmx);
			GroupDotNET root = sh.getDatabase().getOrCreateRootGroup();
			var files = new List<string>();
			for (int i = 0; i < root.getNumberOfChildren(); i++)
			{
				InstanceDotNET file = root.getChildAsInstanceAt(i);
				var names = new List<string>();
				Action<GroupDotNET> collect = null;
				collect = group =>
				{
					for (int j = 0; j < group.getNumberOfChildren(); j++)
					{
						if (group.isChildGroupAt(j))
							collect(group.getChildAsGroupAt(j));
						else if (group.isChildInstanceAt(j))
						{
							names.Add(group.getChildAsInstanceAt(j).getName());
							if (group.getChildAsInstanceAt(j).isInstanceGroup())
								collect(group.getChildAsInstanceAt(j).getInstanceAsGroup());
						}
					}
				};
				collect(file.getInstanceAsGroup());
				files.Add(Path.GetFileName(file.getName()) + ": " + string.Join(",", names.Where(n => n != "").OrderBy(n => n)));
			}
			sh.Dispose();
			return files.ToArray();
		}

		// Batch mode imports every IFC of a folder (the first as the scene, the rest as links) into a .bmx that holds
		// each file's objects; a single file goes to the target named after -o, with .bmx added.
		[Fact]
		public void BatchModeSavesEveryImportedFileToBmx()
		{
			string folder = Path.Combine(_home, "models");
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			File.Copy(GuiTests.DataFile("model_ifc4.ifc"), Path.Combine(folder, "model_ifc4.ifc"));
			File.Copy(GuiTests.DataFile("model_ifc2x3.ifc"), Path.Combine(folder, "sub", "model_ifc2x3.ifc"));

			Assert.Contains("IMPORT_FILES_SAVE_BMX", RunBatch("-b", folder));
			string objects = "Column 1,Column 2,Desk,Panel,Post,Radiator,Slab,Wall A";
			Assert.Equal(new[] { "model_ifc2x3.ifc: " + objects, "model_ifc4.ifc: " + objects }, FilesAndObjects(Path.Combine(folder, "output.bmx")).OrderBy(f => f));

			Assert.Contains("IMPORT_FILE_SAVE_BMX", RunBatch("-b", Path.Combine(folder, "model_ifc4.ifc"), "-o", "target"));
			Assert.Equal(new[] { "model_ifc4.ifc: " + objects }, FilesAndObjects(Path.Combine(folder, "target.bmx")));
			Assert.True(Directory.Exists(Path.Combine(Roaming, "config")));
		}

		// A folder without IFC files, and a switch without its input, fall back to the viewer's start (the licence
		// dialog); nothing is written.
		[Fact]
		public void BatchModeWithoutInputFallsBackToTheViewer()
		{
			string folder = Path.Combine(_home, "empty");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "model.IFC"), "");
			foreach (string[] args in new[] { new[] { "-b", folder }, new[] { "-b" } })
			{
				AppDomain program = RunProgram("AnswerClose", args);
				Assert.Equal("LicensingDialog;", program.GetData("shown"));
				AppDomain.Unload(program);
			}
			Assert.Equal(new[] { "model.IFC" }, Directory.GetFiles(folder).Select(Path.GetFileName));
		}

		// The floating licence asked from the refusing stand-in gives the refusal message; Yes brings the licence
		// dialog back, No ends the program without a viewer, and no release is sent.
		[Fact]
		public void RefusedFloatingLicenceEndsTheProgramOnNo()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string configFile = Path.Combine(_home, "ViewerDotNet.exe.config");
			File.WriteAllText(configFile, File.ReadAllText(Path.Combine(Bin, "ViewerDotNet.exe.config")).Replace("127.0.0.1:8950", "127.0.0.1:" + port));
			var requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
			var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(Bin, "LicenseServer.exe") + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process server = Process.Start(start))
			{
				server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains(" -> ")) requests.Enqueue(e.Data); };
				server.BeginOutputReadLine();
				try
				{
					for (int i = 0; ; i++)
					{
						try { using (new TcpClient("127.0.0.1", port)) break; }
						catch (SocketException) when (i < 100) { Thread.Sleep(100); }
					}
					AppDomain program = RunProgram("AnswerFloatingThenNo", new string[0], configFile);
					Assert.Equal(2, program.GetData("dialogs"));
					Assert.Equal("Account not valid;Account not valid;", program.GetData("messages"));
					Assert.Null(program.GetData("title"));
					AppDomain.Unload(program);
					Thread.Sleep(500);
					Assert.Equal(new[] { "POST /connect -> 401", "POST /connect -> 401" }, requests.ToArray());
					Assert.True(File.Exists(Path.Combine(Roaming, "license", "hwinfo.lic")));
				}
				finally
				{
					server.Kill();
					server.WaitForExit();
				}
			}
		}
	}
}
