/*
 * Drives the licence dialogs on the test thread: each dialog is shown modally while a WinForms
 * timer answers every newly opened form, as a user would. Each test instance gets two fresh
 * temporary folders, each with a license subfolder, passed as the assembly and roaming folders of
 * the configuration. The trial test writes backdated start dates to the registry with the
 * installer's encryption. The server test runs LicenseServer.exe as a separate process and calls
 * the client in an AppDomain whose config file points at that process's port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DravaVan;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
	public class LicenceTests
	{
		private readonly string _assemblyDir = NewFolderWithLicense();
		private readonly string _roamingDir = NewFolderWithLicense();

		private static string NewFolderWithLicense()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "license"));
			return dir;
		}

		// Runs show() while a timer hands every form opened since to answer(), as a user would answer the dialogs.
		private static T Answering<T>(Func<T> show, Action<Form> answer)
		{
			// Forms open before show() are set aside, so answer() only ever sees forms opened by
			// the call under test.
			var earlier = Application.OpenForms.Cast<Form>().ToArray();
			using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				// A form stays in the list until it closes, so answer() may run for it on several
				// ticks; the handlers below use flags or field checks to act only once. ToArray
				// copies the list because answer() may close forms.
				timer.Tick += (s, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().Except(earlier).ToArray()) answer(form); };
				timer.Start();
				// The modal loop of show() pumps this thread's messages, and that is what lets the
				// timer tick; disposing the timer on return stops it.
				return show();
			}
		}

		private BIMXConfig NewConfig(bool alwaysShowDialog)
		{
			return new BIMXConfig("BMX", _assemblyDir, _roamingDir, 30, "131", alwaysShowDialog);
		}

		private static void RecordTrialStart(DateTime start)
		{
			var installer = new RegistryUtility.Installer1();
			// Same text format and encryption as the installer's Commit, so a start date can be
			// set in the past.
			installer.GetRegistryKey().CreateSubKey("SOFTWARE\\BIMXplorer\\1.7.6").SetValue("Configuration", installer.EncryptString(start.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
		}

		// The trial run is offered only while the trial recorded at install has days left.
		[Fact]
		public void TrialRunIsEnabledOnlyWithDaysLeft()
		{
			// With the key cleared, the first pass, which has no date, runs with no recorded
			// start.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\BIMXplorer\\1.7.6", false);
			// Each later pass overwrites the value. The asserts below expect a start 29 days back
			// to give "1 Day(s)" and an enabled trial button, and a start 30 days back or none to
			// give "Finished".
			foreach (var trialStart in new DateTime?[] { null, DateTime.Today.AddDays(-30), DateTime.Today.AddDays(-29) })
			{
				if (trialStart != null)
					RecordTrialStart(trialStart.Value);
				bool? trialEnabled = null;
				string days = null;
				var runType = Answering(() => NewConfig(false).ShowDialog(), form =>
				{
					trialEnabled = Find<Button>(form, "btnTrial").Enabled;
					days = Find<Label>(form, "lblDays").Text;
					// Closing rather than clicking makes ShowDialog return Cancel.
					form.Close();
				});
				Assert.Equal(BIMXConfig.RunTypes.Cancel, runType);
				Assert.Equal(trialStart == DateTime.Today.AddDays(-29), trialEnabled);
				Assert.Equal(trialStart == DateTime.Today.AddDays(-29) ? "1 Day(s)" : "Finished", days);
			}
		}

		// The floating set-up is saved to licenseconfig.lic; the next start reads it back without the dialog,
		// and shows the dialog again, filled in, when the flag file asks for it.
		[Fact]
		public void FloatingSetUpIsSavedAndReadBack()
		{
			var config = NewConfig(false);
			var runType = Answering(() => config.ShowDialog(), form =>
			{
				// The click lands after this tick, so a filled user field means the form was
				// already answered.
				if (Find<TextBox>(form, "textBox_User").Text != "")
					return;
				Find<TextBox>(form, "textBox_User").Text = "user@example.org";
				Find<TextBox>(form, "textBox_Password").Text = "secret";
				Find<TextBox>(form, "textBox_Proxy_Server").Text = "http://proxy";
				Find<TextBox>(form, "textBox_Proxy_Port").Text = "3128";
				Find<CheckBox>(form, "checkBox_UseOldLicenseSystem").Checked = true;
				// Click posts the click, so it runs once the dialog's message loop is running.
				Click(form, "button_Init_Floating");
			});
			Assert.Equal(BIMXConfig.RunTypes.Floating, runType);
			Assert.True(File.Exists(Path.Combine(_assemblyDir, "license", "licenseconfig.lic")));

			bool shown = false;
			config = NewConfig(false);
			// With the saved file and no flag file, ShowDialog returns Floating without opening a
			// form, so shown stays false.
			runType = Answering(() => config.ShowDialog(), form => { shown = true; form.Close(); });
			Assert.False(shown);
			Assert.Equal(BIMXConfig.RunTypes.Floating, runType);
			Assert.Equal(BIMXLicenseConfig.LicenseType.Floating, config._floatingLicenseConfig._licenseType);
			// The two proxy credential fields were never filled, so they read back as empty
			// strings.
			Assert.Equal(new[] { "user@example.org", "secret", "http://proxy", "3128", "", "" },
				new[] { config._floatingLicenseConfig._user, config._floatingLicenseConfig._password, config._floatingLicenseConfig._proxyURL, config._floatingLicenseConfig._proxyPort, config._floatingLicenseConfig._proxyUser, config._floatingLicenseConfig._proxyPass });

			// The third line, set to 1, makes the next start show the dialog, filled in from the
			// saved file.
			File.WriteAllLines(Path.Combine(_roamingDir, "license", "ShowLicenseDialog.txt"), new[] { "#BIMXplorer config file for License dialog", "#Do NOT remove this file!", "ShowLicenseDialogOnNextStart=1" });
			string user = null;
			runType = Answering(() => NewConfig(false).ShowDialog(), form => { user = Find<TextBox>(form, "textBox_User").Text; form.Close(); });
			Assert.Equal("user@example.org", user);
			Assert.Equal(BIMXConfig.RunTypes.Cancel, runType);
		}

		// Node-locked activation with a key that does not match this computer is refused and nothing is registered.
		[Fact]
		public void NodeLockedActivationWithWrongKeyIsRefused()
		{
			// The flags step the answer through one sequence: activate, enter a key, close the
			// message, cancel the key dialog, close the licence dialog.
			bool activating = false, keyEntered = false, refused = false, cancelled = false;
			var runType = Answering(() => NewConfig(false).ShowDialog(), form =>
			{
				if (form is LicensingDialog && !activating)
				{
					activating = true;
					Find<RadioButton>(form, "radioButton_NodeLocked").Checked = true;
					Click(form, "button_Activate_NodeLocked");
				}
				else if (form is frmDialog && !keyEntered)
				{
					keyEntered = true;
					// The key dialog must already show a base string before any key is typed.
					Assert.NotEqual("", Find<TextBox>(form, "txtBaseString").Text);
					Find<TextBox>(form, "txtKey").Text = "WRONG-KEY";
					Click(form, "btnOK");
				}
				else if (!(form is LicensingDialog) && !(form is frmDialog))
				{
					// Any other form is the message that follows the wrong key; closing it records
					// the refusal.
					refused = true;
					form.Close();
				}
				else if (form is frmDialog && refused && !cancelled)
				{
					cancelled = true;
					Click(form, "btnCancel");
				}
				else if (form is LicensingDialog && cancelled && !Application.OpenForms.OfType<frmDialog>().Any())
				{
					// The licence dialog is closed only when no key dialog remains open, so
					// ShowDialog returns Cancel.
					form.Close();
				}
			});
			Assert.True(refused);
			Assert.Equal(BIMXConfig.RunTypes.Cancel, runType);
			Assert.False(File.Exists(Path.Combine(_assemblyDir, "license", "nodeinfo.lic")));
			Assert.False(File.Exists(Path.Combine(_assemblyDir, "license", "licenseconfig.lic")));
		}

		// Against the stand-in the client gets the refusal from both server types, and no connection once it is gone;
		// without a licence no release is sent. The client runs in a domain of its own, with the program's setting in its config file.
		[Fact]
		public void LicenseServerIsRefusedByStandIn()
		{
			// WriteLicenseServerConfig picks a free loopback port and writes it as the
			// LicenseServerURL setting in this file.
			string configFile = Path.Combine(_assemblyDir, "ViewerDotNet.exe.config");
			int port = WriteLicenseServerConfig(configFile);
			// The client reads its setting from its domain's configuration file, so a new domain
			// pointed at this file is needed.
			AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = configFile });
			var requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
			string standIn = Path.Combine(Bin, "LicenseServer.exe");
			// Under Mono the server exe runs through the runtime's own executable with the exe
			// path first; elsewhere it is started directly. The port is the last argument either
			// way.
			bool mono = Type.GetType("Mono.Runtime") != null;
			var start = new ProcessStartInfo(mono ? Process.GetCurrentProcess().MainModule.FileName : standIn, (mono ? "\"" + standIn + "\" " : "") + port) { UseShellExecute = false, RedirectStandardOutput = true };
			try
			{
				using (Process server = Process.Start(start))
				{
					// Only lines containing " -> " are kept; they are the request lines compared
					// below.
					server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains(" -> ")) requests.Enqueue(e.Data); };
					server.BeginOutputReadLine();
					try
					{
						WaitForPort(port);
						program.DoCallBack(GetLicenseFromBothServerTypes);
						Assert.Equal(new[] { "WrongUserOrPassword", "NoConnection" }, (string[])program.GetData("responses"));
						// The pause lets the asynchronous output reader deliver the last request
						// lines.
						Thread.Sleep(500);
						// One connect and three public key requests, each refused with 401; the
						// two SendRelease calls add no request.
						Assert.Equal(new[] { "POST /connect -> 401", "GET /publickey -> 401", "GET /publickey -> 401", "GET /publickey -> 401" }, requests.ToArray());
					}
					finally
					{
						server.Kill();
						server.WaitForExit();
					}
				}
				// Once the server process has ended, the same calls in the same domain find no
				// connection for either server type.
				program.DoCallBack(GetLicenseFromBothServerTypes);
				Assert.Equal(new[] { "NoConnection", "NoConnection" }, (string[])program.GetData("responses"));
			}
			finally
			{
				AppDomain.Unload(program);
			}
		}

		// As Program does it: a server configuration, GetLicense, and SendRelease at the end.
		private static void GetLicenseFromBothServerTypes()
		{
			var newServer = new LicenseServer(new LicenseServerConfiguration { _user = "user", _password = "secret" });
			var oldConfig = new LicenseServerConfiguration { _user = "user", _password = "secret" };
			oldConfig.setLicenseServerType(LicenseServerConfiguration.LicenseServerType.OldLicenseServer);
			var oldServer = new LicenseServer(oldConfig);
			// The results are stored as strings so that they can cross back to the test's domain.
			AppDomain.CurrentDomain.SetData("responses", new[] { newServer.GetLicense().ToString(), oldServer.GetLicense().ToString() });
			newServer.SendRelease();
			oldServer.SendRelease();
		}

		private static void WaitForPort(int port)
		{
			// Up to 101 attempts 100 ms apart; once the when filter fails, the last
			// SocketException is thrown.
			for (int i = 0; ; i++)
			{
				try
				{
					using (new TcpClient("127.0.0.1", port))
						return;
				}
				catch (SocketException) when (i < 100)
				{
					Thread.Sleep(100);
				}
			}
		}

		// The start gate goes on only on "Start BIMXplorer".
		[Fact]
		public void StartupDialogGoesOnOnlyOnStart()
		{
			// Only btnTrial gives Retry; the other button and closing the form give some other
			// result.
			Assert.Equal(DialogResult.Retry, Answering(() => new StartupDialog().ShowDialog(), form => Click(form, "btnTrial")));
			Assert.NotEqual(DialogResult.Retry, Answering(() => new StartupDialog().ShowDialog(), form => Click(form, "button_Init_Floating")));
			Assert.NotEqual(DialogResult.Retry, Answering(() => new StartupDialog().ShowDialog(), form => form.Close()));
		}
	}
}
