/*
 * Lets the user choose a trial run, a node-locked license or a floating license, and saves that
 * choice. The constructor builds four file paths, fills the floating fields from the config it is
 * given, and enables one group of controls. Node-locked activation derives a hardware base string
 * and an expected password (SetDefaults), then compares them with the stored registration file
 * (CheckRegister). If they do not match, it asks frmDialog before writing that file. Both
 * activation paths then save the settings through SerializeConfigFileAsXml and set a DialogResult
 * that tells the caller which path was taken: Retry for trial, OK for node-locked, Yes for
 * floating.
 */
using Newtonsoft.Json;
namespace DravaVan
{
	public class LicensingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Hardware-derived string, either computed from SystemInfo or read back from the hwinfo
		/// file; MakePassword and frmDialog both need it to be set first.
		/// </summary>
		private string _BaseString;
		/// <summary>
		/// Expected registration password derived from _BaseString and _Identifier; MakeRegFile
		/// writes it and CheckRegister compares the registration file against it.
		/// </summary>
		private string _Password;
		private string _PasswordFromUserFile;
		private string _SoftName;
		private string _RegFilePath;
		private string _HwInfoFilePath;
		private string _FloatingLicenseFilePath;
		private string _ConfigFilePath;
		private string _Identifier;
		/// <summary>
		/// Settings passed in by the caller, possibly null; the activation handlers create a new
		/// instance when it is null, so after the dialog closes it holds whatever was last saved.
		/// </summary>
		public BIMXLicenseConfig _floatingLicenseConfig;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnTrial;
		private System.Windows.Forms.Label lblComment;
		private System.Windows.Forms.Label lblDaysToEnd;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.GroupBox grbTrialRunning;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label_Proxy_Port;
		private System.Windows.Forms.TextBox textBox_Proxy_Port;
		private System.Windows.Forms.TextBox textBox_Proxy_Server;
		private System.Windows.Forms.Label label_Proxy_Server;
		private System.Windows.Forms.Label label_Proxy_Settings;
		private System.Windows.Forms.TextBox textBox_Password;
		private System.Windows.Forms.Label label_Password;
		private System.Windows.Forms.TextBox textBox_User;
		private System.Windows.Forms.Label label_User;
		private System.Windows.Forms.Button button_Init_Floating;
		private System.Windows.Forms.RadioButton radioButton_NodeLocked;
		private System.Windows.Forms.RadioButton radioButton_Floating;
		private System.Windows.Forms.Button button_Activate_NodeLocked;
		private System.Windows.Forms.Label label_ProxyPass;
		private System.Windows.Forms.Label label_ProxyUser;
		private System.Windows.Forms.TextBox textBox_ProxyPass;
		private System.Windows.Forms.TextBox textBox_ProxyUser;
		public LicensingDialog(BIMXLicenseConfig theLicenseConfig, string assemblyDirectory, string roamingBimxDirectory, int DaysToEnd, string SoftwareName, string IdentificationString)
		{
			_SoftName = SoftwareName;
			_Identifier = IdentificationString;
			// Three files sit under the assembly's license folder, while the hardware info file
			// goes under the roaming directory; no folder is created here, so a write fails when
			// the license folder is missing.
			_FloatingLicenseFilePath = assemblyDirectory;
			_FloatingLicenseFilePath += "\\license\\licenseconfig.lic";
			_RegFilePath = assemblyDirectory;
			_RegFilePath += "\\license\\nodeinfo.lic";
			_HwInfoFilePath = roamingBimxDirectory;
			_HwInfoFilePath += "\\license\\hwinfo.lic";
			_ConfigFilePath = assemblyDirectory;
			_ConfigFilePath += "\\license\\licenseconfig.dat";
			_PasswordFromUserFile = "";
			_floatingLicenseConfig = theLicenseConfig;
			this.InitializeComponent();
			checkBox_UseOldLicenseSystem.Checked = false; // This is a new version and we want by DEFAULT the new system.
			// Both radio buttons share one handler, which only reads radioButton_Floating.Checked,
			// so either sender yields the same layout. It is wired before the Checked assignments
			// below, so they can already fire it; the explicit Enable calls then set the state in
			// every case.
			this.radioButton_Floating.CheckedChanged += new System.EventHandler(this.radioButton_Floating_CheckedChanged);
			this.radioButton_NodeLocked.CheckedChanged += new System.EventHandler(this.radioButton_Floating_CheckedChanged);
			// Defaults run first so that a stored config, when present, overrides the checkbox.
			this.PopulateFloatingSettingsWithDefaults();
			this.PopulateFloatingSettingsFromConfig();
			// Any type other than NodeLocked, including Floating and FloatingV2, shows the
			// floating controls.
			if (theLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.NodeLocked)
			{
				this.radioButton_NodeLocked.Checked = true;
				this.Enable_Floating_License_Controls(false);
				this.Enable_Node_Locked_Controls(true);
			}
			else
			{
				this.radioButton_Floating.Checked = true;
				this.Enable_Floating_License_Controls(true);
				this.Enable_Node_Locked_Controls(false);
			}
			// Wired here rather than in InitializeComponent, unlike btnTrial and the activate
			// button; attaching it in the designer as well would run Init_Floating_Click twice per
			// click.
			this.button_Init_Floating.Click += new System.EventHandler(this.Init_Floating_Click);

			this.lblDays.Text = DaysToEnd.ToString() + " Day(s)";
			// For example, 5 shows "5 Day(s)", while 0 or a negative count shows "Finished" and
			// disables the trial button, so Retry can no longer be returned.
			if (DaysToEnd <= 0)
			{
				this.lblDays.Text = "Finished";
				this.btnTrial.Enabled = false;
			}
		}

		private void PopulateFloatingSettingsWithDefaults()
		{
			checkBox_UseOldLicenseSystem.Checked = false;
		}
		/// <summary>
		/// Copies user, password, proxy server and port from the config, and checks the legacy box
		/// only for the Floating type; FloatingV2, NodeLocked or any other type leaves it
		/// unchecked. A null config keeps the defaults.
		/// </summary>
		private void PopulateFloatingSettingsFromConfig()
		{
			if (_floatingLicenseConfig == null)
			{
				return;
			}
			this.textBox_User.Text = _floatingLicenseConfig._user;
			this.textBox_Password.Text = _floatingLicenseConfig._password;
			this.textBox_Proxy_Server.Text = _floatingLicenseConfig._proxyURL;
			this.textBox_Proxy_Port.Text = _floatingLicenseConfig._proxyPort;
			if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.FloatingV2)
			{
				checkBox_UseOldLicenseSystem.Checked = false;
			}
			else if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.Floating)
			{
				checkBox_UseOldLicenseSystem.Checked = true;
			}
			else
			{
				checkBox_UseOldLicenseSystem.Checked = false;
			}
		}

		/// <summary>
		/// Reuses the base string from the hwinfo file when that file exists. Otherwise it enables
		/// every SystemInfo source, clears _configString, computes the string and saves it for
		/// later runs. Both branches then derive _Password, which needs _BaseString already set.
		/// </summary>
		internal void SetDefaults()
		{
			if (System.IO.File.Exists(_HwInfoFilePath) == true)
			{
				MakeBaseStringFromFile();
				MakePassword();
			}
			else
			{
				SystemInfo.UseUUID = true;
				SystemInfo.UseMacAddress = true;
				SystemInfo.UseProcessorID = true;
				SystemInfo.UseBiosSerial = true;
				SystemInfo.UsePhysicalMediaSerialNumber = true;
				SystemInfo._configString = "";
				MakeBaseStringAndSaveToFile();
				MakePassword();
			}
		}

		/// <summary>
		/// Reversible encoding: each UTF-16LE byte is XORed with the low eight bits of its index,
		/// then Base64-encoded. For example, "A" gives bytes 41 00, XORed to 41 01, which is
		/// "QQE=". A null argument throws from GetBytes.
		/// </summary>
		private string EncryptString(string str)
		{
			byte[] encStr = System.Text.Encoding.Unicode.GetBytes(str);
			byte[] newStr = new byte[encStr.Length];
			for (int i = 0; i < encStr.Length; i++)
				newStr[i] = (byte)(encStr[i] ^ i);
			return System.Convert.ToBase64String(newStr);
		}
		/// <summary>
		/// Inverse of EncryptString, since XOR with the same index restores each byte; input that
		/// is not valid Base64 throws FormatException.
		/// </summary>
		internal static string DecryptString(string str)
		{
			byte[] decStr = System.Convert.FromBase64String(str);
			byte[] newStr = new byte[decStr.Length];
			for (int i = 0; i < decStr.Length; i++)
				newStr[i] = (byte)(decStr[i] ^ i);
			return System.Text.Encoding.Unicode.GetString(newStr);
		}

		private void MakeBaseString()
		{
			_BaseString = Encryption.Boring(Encryption.InverseByBase(SystemInfo.GetSystemInfo(_SoftName), 10));
		}
		private void MakeBaseStringAndSaveToFile()
		{
			// Same derivation as MakeBaseString; the result is stored, encoded, as the only line
			// of the hwinfo file.
			_BaseString = Encryption.Boring(Encryption.InverseByBase(SystemInfo.GetSystemInfo(_SoftName), 10));
			string _tmpBaseString = EncryptString(_BaseString);
			System.IO.File.WriteAllLines(_HwInfoFilePath, new string[] { _tmpBaseString });
		}

		private void MakeBaseStringFromFile()
		{
			// Only the first line is decoded; an empty file leaves _BaseString unchanged.
			string[] lines = System.IO.File.ReadAllLines(_HwInfoFilePath);
			int i = 0;
			foreach (string line in lines)
			{
				if (i == 0)
				{
					string _tmpBaseString = DecryptString(line);
					_BaseString = _tmpBaseString;
				}
				i++;
			}
		}

		private void MakePassword()
		{
			_Password = Encryption.MakePassword(_BaseString, _Identifier);
		}
		/// <summary>
		/// Writes the expected password, encoded, as the only line of the registration file;
		/// CheckRegister reads it back.
		/// </summary>
		private void MakeRegFile()
		{
			string _tmpPassword = EncryptString(_Password);
			System.IO.File.WriteAllLines(_RegFilePath, new string[] { _tmpPassword });
		}
		/// <summary>
		/// True only when the registration file exists and its first line decodes to _Password; a
		/// missing file returns false. _Password must already be set through SetDefaults, which
		/// Activate_NodeLocked_Click ensures.
		/// </summary>
		internal bool CheckRegister()
		{
			string _tmpPasswordFromUserFile = "";
			if (System.IO.File.Exists(_RegFilePath) == false)
			{
				return false;
			}
			string[] lines = System.IO.File.ReadAllLines(_RegFilePath);
			int i = 0;
			foreach (string line in lines)
			{

				if (i == 0)
				{
					_tmpPasswordFromUserFile = DecryptString(line);
				}
				i++;
			}
			if (_Password == _tmpPasswordFromUserFile)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Writes a readable summary of the system info string, identifier and base string, and
		/// only when the config file does not exist yet, so an existing file is never overwritten.
		/// </summary>
		private void MakeConfigFile()
		{

			System.IO.FileInfo config = new System.IO.FileInfo(_ConfigFilePath);

			if (config.Exists == false)
			{
				string info = SystemInfo._configString;
				info += "\n";
				info += "Identification Code: ";
				info += "\n";
				info += _Identifier;
				info += " \n";
				info += "Base String: ";
				info += "\n";
				info += _BaseString;
				FileReadWrite.WriteFile(_ConfigFilePath, info);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
		}

		private void btnTrial_Click(object sender, System.EventArgs e)
		{
			// Retry signals a trial run; a modally shown form closes without saving any license
			// settings.
			DialogResult = System.Windows.Forms.DialogResult.Retry;
		}


		private void Activate_NodeLocked_Click(object sender, System.EventArgs e)
		{
			// The base string and _Password are derived only when _BaseString is still null or
			// empty, so later clicks reuse them.
			if (_BaseString == null)
				SetDefaults();
			if (_BaseString == "")
				SetDefaults();
			if (_BaseString == string.Empty)
				SetDefaults();
			// An existing valid registration is kept: a config is built from the text boxes only
			// when none exists, and its type is switched to NodeLocked before saving.
			if (CheckRegister())
			{
				System.Windows.Forms.MessageBox.Show("You already have a valid node-locked license!", "Activation", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				if (_floatingLicenseConfig == null)
				{
					_floatingLicenseConfig = new BIMXLicenseConfig();
					_floatingLicenseConfig._user = this.textBox_User.Text;
					_floatingLicenseConfig._password = this.textBox_Password.Text;
					_floatingLicenseConfig._proxyURL = this.textBox_Proxy_Server.Text;
					_floatingLicenseConfig._proxyPort = this.textBox_Proxy_Port.Text;
				}
				_floatingLicenseConfig._licenseType = BIMXLicenseConfig.LicenseType.NodeLocked;
				SerializeConfigFileAsXml();
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}
			else
			{

				// frmDialog receives the hardware string, expected password and identifier; only
				// its OK result writes the registration file and saves the config, so any other
				// result leaves the form open with nothing written.
				frmDialog frm = new frmDialog(_BaseString, _Password, _Identifier);
				if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					MakeRegFile();
					
					// Unlike the already-registered branch, user and proxy fields are overwritten
					// from the text boxes even on an existing config.
					if (_floatingLicenseConfig == null)
					{
						_floatingLicenseConfig = new BIMXLicenseConfig();
					}
					_floatingLicenseConfig._licenseType = BIMXLicenseConfig.LicenseType.NodeLocked;
					_floatingLicenseConfig._user = this.textBox_User.Text;
					_floatingLicenseConfig._password = this.textBox_Password.Text;
					_floatingLicenseConfig._proxyURL = this.textBox_Proxy_Server.Text;
					_floatingLicenseConfig._proxyPort = this.textBox_Proxy_Port.Text;
					SerializeConfigFileAsXml();
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
				}
			}
		}

		/// <summary>
		/// Writes seven lines, each encoded with EncryptString, in a fixed order: type code, user,
		/// password, proxy URL, proxy port, proxy user, proxy password. Any reader must keep this
		/// order, and every field must be non-null because EncryptString throws on null.
		/// </summary>
		private void SerializeConfigFileAsXml()
		{
			string[] _latestResultElements = new string[7];
			// Type code: 1 NodeLocked, 2 Floating, 3 FloatingV2; any other type stays 0.
			string el0_LicenseType = "0";
			if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.NodeLocked)
			{
				el0_LicenseType = "1";
			}
			else if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.Floating)
			{
				el0_LicenseType = "2";
			}
			else if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.FloatingV2)
			{
				el0_LicenseType = "3";
			}
			string el0 = EncryptString(el0_LicenseType);
			string el1 = EncryptString(_floatingLicenseConfig._user);
			string el2 = EncryptString(_floatingLicenseConfig._password);
			string el3 = EncryptString(_floatingLicenseConfig._proxyURL);
			string el4 = EncryptString(_floatingLicenseConfig._proxyPort);
			string el5 = EncryptString(_floatingLicenseConfig._proxyUser);
			string el6 = EncryptString(_floatingLicenseConfig._proxyPass);
			_latestResultElements[0] = el0;
			_latestResultElements[1] = el1;
			_latestResultElements[2] = el2;
			_latestResultElements[3] = el3;
			_latestResultElements[4] = el4;
			_latestResultElements[5] = el5;
			_latestResultElements[6] = el6;
			// WriteAllLines replaces any previous file.
			System.IO.File.WriteAllLines(_FloatingLicenseFilePath, _latestResultElements);
		}

		/// <summary>
		/// Needs a non-empty user and password; proxy fields may be empty. The legacy checkbox
		/// picks Floating over FloatingV2, all six fields are copied from the text boxes, the file
		/// is written, and Yes closes the form as the floating result.
		/// </summary>
		private void Init_Floating_Click(object sender, System.EventArgs e)
		{
			if (this.textBox_User.Text == "" || this.textBox_Password.Text == "")
			{
				System.Windows.Forms.MessageBox.Show("You must at least specify User and Password ", "Activation", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			if (_floatingLicenseConfig == null)
			{
				_floatingLicenseConfig = new BIMXLicenseConfig();
			}
			if (checkBox_UseOldLicenseSystem.Checked == true)
			{
				_floatingLicenseConfig._licenseType = BIMXLicenseConfig.LicenseType.Floating;
			}
			else
			{
				_floatingLicenseConfig._licenseType = BIMXLicenseConfig.LicenseType.FloatingV2;
			}
			_floatingLicenseConfig._user = this.textBox_User.Text;
			_floatingLicenseConfig._password = this.textBox_Password.Text;
			_floatingLicenseConfig._proxyURL = this.textBox_Proxy_Server.Text;
			_floatingLicenseConfig._proxyPort = this.textBox_Proxy_Port.Text;
			_floatingLicenseConfig._proxyUser = this.textBox_ProxyUser.Text;
			_floatingLicenseConfig._proxyPass = this.textBox_ProxyPass.Text;
			SerializeConfigFileAsXml();
			this.DialogResult = System.Windows.Forms.DialogResult.Yes;
		}
		private void radioButton_Floating_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioButton_Floating.Checked)
			{
				this.Enable_Floating_License_Controls(true);
				this.Enable_Node_Locked_Controls(false);
			}
			else
			{
				this.Enable_Floating_License_Controls(false);
				this.Enable_Node_Locked_Controls(true);
			}
		}
		private void radioButton_Nodelocked_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioButton_NodeLocked.Checked)
			{
				this.Enable_Floating_License_Controls(false);
				this.Enable_Node_Locked_Controls(true);
			}
			else
			{
				this.Enable_Floating_License_Controls(true);
				this.Enable_Node_Locked_Controls(false);
			}
		}

		/// <summary>
		/// Enables or disables all floating inputs, the legacy checkbox and the initialize button
		/// together; every caller passes the opposite value to Enable_Node_Locked_Controls, so
		/// exactly one group is active.
		/// </summary>
		private void Enable_Floating_License_Controls(bool enable)
		{
			if (enable == true)
			{
				this.textBox_Password.Enabled = true;
				this.textBox_Proxy_Port.Enabled = true;
				this.textBox_Proxy_Server.Enabled = true;
				this.textBox_User.Enabled = true;
				this.button_Init_Floating.Enabled = true;
				this.textBox_ProxyUser.Enabled = true;
				this.textBox_ProxyPass.Enabled = true;
				this.checkBox_UseOldLicenseSystem.Enabled = true;
			}
			else
			{
				this.textBox_Password.Enabled = false;
				this.textBox_Proxy_Port.Enabled = false;
				this.textBox_Proxy_Server.Enabled = false;
				this.textBox_User.Enabled = false;
				this.button_Init_Floating.Enabled = false;
				this.textBox_ProxyUser.Enabled = false;
				this.textBox_ProxyPass.Enabled = false;
				this.checkBox_UseOldLicenseSystem.Enabled = false;

			}
		}
		private void Enable_Node_Locked_Controls(bool enable)
		{
			if (enable == true)
			{
				this.button_Activate_NodeLocked.Enabled = true;
			}
			else
			{
				this.button_Activate_NodeLocked.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Created in InitializeComponent like the other controls; the constructor sets it only
		/// after that call, because it is null before then.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox_UseOldLicenseSystem;
		/// <summary>
		/// Creates and lays out every control and attaches Click handlers for btnTrial and the
		/// activate button. The designer marks Floating as checked, and the constructor starts from
		/// that state.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensingDialog));
			this.btnTrial = new System.Windows.Forms.Button();
			this.lblComment = new System.Windows.Forms.Label();
			this.lblDaysToEnd = new System.Windows.Forms.Label();
			this.lblDays = new System.Windows.Forms.Label();
			this.grbTrialRunning = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label_ProxyPass = new System.Windows.Forms.Label();
			this.label_ProxyUser = new System.Windows.Forms.Label();
			this.textBox_ProxyPass = new System.Windows.Forms.TextBox();
			this.textBox_ProxyUser = new System.Windows.Forms.TextBox();
			this.button_Activate_NodeLocked = new System.Windows.Forms.Button();
			this.label_Proxy_Port = new System.Windows.Forms.Label();
			this.textBox_Proxy_Port = new System.Windows.Forms.TextBox();
			this.textBox_Proxy_Server = new System.Windows.Forms.TextBox();
			this.label_Proxy_Server = new System.Windows.Forms.Label();
			this.label_Proxy_Settings = new System.Windows.Forms.Label();
			this.textBox_Password = new System.Windows.Forms.TextBox();
			this.label_Password = new System.Windows.Forms.Label();
			this.textBox_User = new System.Windows.Forms.TextBox();
			this.label_User = new System.Windows.Forms.Label();
			this.button_Init_Floating = new System.Windows.Forms.Button();
			this.radioButton_NodeLocked = new System.Windows.Forms.RadioButton();
			this.radioButton_Floating = new System.Windows.Forms.RadioButton();
			this.checkBox_UseOldLicenseSystem = new System.Windows.Forms.CheckBox();
			this.grbTrialRunning.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnTrial
			// 
			this.btnTrial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnTrial.Location = new System.Drawing.Point(377, 27);
			this.btnTrial.Margin = new System.Windows.Forms.Padding(4);
			this.btnTrial.Name = "btnTrial";
			this.btnTrial.Size = new System.Drawing.Size(132, 28);
			this.btnTrial.TabIndex = 6;
			this.btnTrial.Text = "Trial Run";
			this.btnTrial.UseVisualStyleBackColor = true;
			this.btnTrial.Click += new System.EventHandler(this.btnTrial_Click);
			// 
			// lblComment
			// 
			this.lblComment.Location = new System.Drawing.Point(16, 11);
			this.lblComment.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(510, 53);
			this.lblComment.TabIndex = 0;
			this.lblComment.Text = resources.GetString("lblComment.Text");
			// 
			// lblDaysToEnd
			// 
			this.lblDaysToEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblDaysToEnd.AutoSize = true;
			this.lblDaysToEnd.Location = new System.Drawing.Point(11, 33);
			this.lblDaysToEnd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDaysToEnd.Name = "lblDaysToEnd";
			this.lblDaysToEnd.Size = new System.Drawing.Size(159, 17);
			this.lblDaysToEnd.TabIndex = 3;
			this.lblDaysToEnd.Text = "Days to end trial period:";
			// 
			// lblDays
			// 
			this.lblDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblDays.AutoSize = true;
			this.lblDays.ForeColor = System.Drawing.Color.Red;
			this.lblDays.Location = new System.Drawing.Point(175, 33);
			this.lblDays.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDays.Name = "lblDays";
			this.lblDays.Size = new System.Drawing.Size(48, 17);
			this.lblDays.TabIndex = 4;
			this.lblDays.Text = "[Days]";
			// 
			// grbTrialRunning
			// 
			this.grbTrialRunning.Controls.Add(this.lblDaysToEnd);
			this.grbTrialRunning.Controls.Add(this.lblDays);
			this.grbTrialRunning.Controls.Add(this.btnTrial);
			this.grbTrialRunning.Location = new System.Drawing.Point(13, 462);
			this.grbTrialRunning.Margin = new System.Windows.Forms.Padding(4);
			this.grbTrialRunning.Name = "grbTrialRunning";
			this.grbTrialRunning.Padding = new System.Windows.Forms.Padding(4);
			this.grbTrialRunning.Size = new System.Drawing.Size(517, 75);
			this.grbTrialRunning.TabIndex = 8;
			this.grbTrialRunning.TabStop = false;
			this.grbTrialRunning.Text = "Trial Running";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBox_UseOldLicenseSystem);
			this.groupBox1.Controls.Add(this.label_ProxyPass);
			this.groupBox1.Controls.Add(this.label_ProxyUser);
			this.groupBox1.Controls.Add(this.textBox_ProxyPass);
			this.groupBox1.Controls.Add(this.textBox_ProxyUser);
			this.groupBox1.Controls.Add(this.button_Activate_NodeLocked);
			this.groupBox1.Controls.Add(this.label_Proxy_Port);
			this.groupBox1.Controls.Add(this.textBox_Proxy_Port);
			this.groupBox1.Controls.Add(this.textBox_Proxy_Server);
			this.groupBox1.Controls.Add(this.label_Proxy_Server);
			this.groupBox1.Controls.Add(this.label_Proxy_Settings);
			this.groupBox1.Controls.Add(this.textBox_Password);
			this.groupBox1.Controls.Add(this.label_Password);
			this.groupBox1.Controls.Add(this.textBox_User);
			this.groupBox1.Controls.Add(this.label_User);
			this.groupBox1.Controls.Add(this.button_Init_Floating);
			this.groupBox1.Controls.Add(this.radioButton_NodeLocked);
			this.groupBox1.Controls.Add(this.radioButton_Floating);
			this.groupBox1.Location = new System.Drawing.Point(13, 80);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(517, 375);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Licensing Options";
			// 
			// label_ProxyPass
			// 
			this.label_ProxyPass.AutoSize = true;
			this.label_ProxyPass.Location = new System.Drawing.Point(24, 220);
			this.label_ProxyPass.Name = "label_ProxyPass";
			this.label_ProxyPass.Size = new System.Drawing.Size(73, 17);
			this.label_ProxyPass.TabIndex = 19;
			this.label_ProxyPass.Text = "Password:";
			// 
			// label_ProxyUser
			// 
			this.label_ProxyUser.AutoSize = true;
			this.label_ProxyUser.Location = new System.Drawing.Point(55, 192);
			this.label_ProxyUser.Name = "label_ProxyUser";
			this.label_ProxyUser.Size = new System.Drawing.Size(42, 17);
			this.label_ProxyUser.TabIndex = 18;
			this.label_ProxyUser.Text = "User:";
			// 
			// textBox_ProxyPass
			// 
			this.textBox_ProxyPass.Location = new System.Drawing.Point(103, 217);
			this.textBox_ProxyPass.Name = "textBox_ProxyPass";
			this.textBox_ProxyPass.PasswordChar = '*';
			this.textBox_ProxyPass.Size = new System.Drawing.Size(275, 22);
			this.textBox_ProxyPass.TabIndex = 17;
			// 
			// textBox_ProxyUser
			// 
			this.textBox_ProxyUser.Location = new System.Drawing.Point(103, 189);
			this.textBox_ProxyUser.Name = "textBox_ProxyUser";
			this.textBox_ProxyUser.Size = new System.Drawing.Size(275, 22);
			this.textBox_ProxyUser.TabIndex = 16;
			// 
			// button_Activate_NodeLocked
			// 
			this.button_Activate_NodeLocked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Activate_NodeLocked.Location = new System.Drawing.Point(208, 336);
			this.button_Activate_NodeLocked.Name = "button_Activate_NodeLocked";
			this.button_Activate_NodeLocked.Size = new System.Drawing.Size(100, 28);
			this.button_Activate_NodeLocked.TabIndex = 15;
			this.button_Activate_NodeLocked.Text = "Activate...";
			this.button_Activate_NodeLocked.UseVisualStyleBackColor = true;
			this.button_Activate_NodeLocked.Click += new System.EventHandler(this.Activate_NodeLocked_Click);
			// 
			// label_Proxy_Port
			// 
			this.label_Proxy_Port.AutoSize = true;
			this.label_Proxy_Port.Location = new System.Drawing.Point(59, 164);
			this.label_Proxy_Port.Name = "label_Proxy_Port";
			this.label_Proxy_Port.Size = new System.Drawing.Size(38, 17);
			this.label_Proxy_Port.TabIndex = 14;
			this.label_Proxy_Port.Text = "Port:";
			// 
			// textBox_Proxy_Port
			// 
			this.textBox_Proxy_Port.Location = new System.Drawing.Point(103, 161);
			this.textBox_Proxy_Port.Name = "textBox_Proxy_Port";
			this.textBox_Proxy_Port.Size = new System.Drawing.Size(100, 22);
			this.textBox_Proxy_Port.TabIndex = 13;
			// 
			// textBox_Proxy_Server
			// 
			this.textBox_Proxy_Server.Location = new System.Drawing.Point(103, 132);
			this.textBox_Proxy_Server.Name = "textBox_Proxy_Server";
			this.textBox_Proxy_Server.Size = new System.Drawing.Size(408, 22);
			this.textBox_Proxy_Server.TabIndex = 12;
			// 
			// label_Proxy_Server
			// 
			this.label_Proxy_Server.AutoSize = true;
			this.label_Proxy_Server.Location = new System.Drawing.Point(43, 135);
			this.label_Proxy_Server.Name = "label_Proxy_Server";
			this.label_Proxy_Server.Size = new System.Drawing.Size(54, 17);
			this.label_Proxy_Server.TabIndex = 11;
			this.label_Proxy_Server.Text = "Server:";
			// 
			// label_Proxy_Settings
			// 
			this.label_Proxy_Settings.AutoSize = true;
			this.label_Proxy_Settings.Location = new System.Drawing.Point(24, 111);
			this.label_Proxy_Settings.Name = "label_Proxy_Settings";
			this.label_Proxy_Settings.Size = new System.Drawing.Size(169, 17);
			this.label_Proxy_Settings.TabIndex = 10;
			this.label_Proxy_Settings.Text = "Proxy Settings (Optional):";
			// 
			// textBox_Password
			// 
			this.textBox_Password.Location = new System.Drawing.Point(103, 76);
			this.textBox_Password.Name = "textBox_Password";
			this.textBox_Password.PasswordChar = '*';
			this.textBox_Password.Size = new System.Drawing.Size(275, 22);
			this.textBox_Password.TabIndex = 8;
			// 
			// label_Password
			// 
			this.label_Password.AutoSize = true;
			this.label_Password.Location = new System.Drawing.Point(24, 79);
			this.label_Password.Name = "label_Password";
			this.label_Password.Size = new System.Drawing.Size(73, 17);
			this.label_Password.TabIndex = 7;
			this.label_Password.Text = "Password:";
			// 
			// textBox_User
			// 
			this.textBox_User.Location = new System.Drawing.Point(103, 48);
			this.textBox_User.Name = "textBox_User";
			this.textBox_User.Size = new System.Drawing.Size(275, 22);
			this.textBox_User.TabIndex = 6;
			// 
			// label_User
			// 
			this.label_User.AutoSize = true;
			this.label_User.Location = new System.Drawing.Point(55, 51);
			this.label_User.Name = "label_User";
			this.label_User.Size = new System.Drawing.Size(42, 17);
			this.label_User.TabIndex = 5;
			this.label_User.Text = "User:";
			// 
			// button_Init_Floating
			// 
			this.button_Init_Floating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Init_Floating.Location = new System.Drawing.Point(103, 285);
			this.button_Init_Floating.Name = "button_Init_Floating";
			this.button_Init_Floating.Size = new System.Drawing.Size(400, 28);
			this.button_Init_Floating.TabIndex = 2;
			this.button_Init_Floating.Text = "Initialize Floating License";
			this.button_Init_Floating.UseVisualStyleBackColor = true;
			// 
			// radioButton_NodeLocked
			// 
			this.radioButton_NodeLocked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.radioButton_NodeLocked.AutoSize = true;
			this.radioButton_NodeLocked.Location = new System.Drawing.Point(14, 340);
			this.radioButton_NodeLocked.Name = "radioButton_NodeLocked";
			this.radioButton_NodeLocked.Size = new System.Drawing.Size(167, 21);
			this.radioButton_NodeLocked.TabIndex = 1;
			this.radioButton_NodeLocked.Text = "Node-Locked License";
			this.radioButton_NodeLocked.UseVisualStyleBackColor = true;
			// 
			// radioButton_Floating
			// 
			this.radioButton_Floating.AutoSize = true;
			this.radioButton_Floating.Checked = true;
			this.radioButton_Floating.Location = new System.Drawing.Point(14, 22);
			this.radioButton_Floating.Name = "radioButton_Floating";
			this.radioButton_Floating.Size = new System.Drawing.Size(132, 21);
			this.radioButton_Floating.TabIndex = 0;
			this.radioButton_Floating.TabStop = true;
			this.radioButton_Floating.Text = "Floating License";
			this.radioButton_Floating.UseVisualStyleBackColor = true;
			// 
			// checkBox_UseOldLicenseSystem
			// 
			this.checkBox_UseOldLicenseSystem.AutoSize = true;
			this.checkBox_UseOldLicenseSystem.Location = new System.Drawing.Point(103, 258);
			this.checkBox_UseOldLicenseSystem.Name = "checkBox_UseOldLicenseSystem";
			this.checkBox_UseOldLicenseSystem.Size = new System.Drawing.Size(180, 21);
			this.checkBox_UseOldLicenseSystem.TabIndex = 20;
			this.checkBox_UseOldLicenseSystem.Text = "Use legacy (old) license system";
			this.checkBox_UseOldLicenseSystem.UseVisualStyleBackColor = true;
			// 
			// LicensingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(542, 550);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblComment);
			this.Controls.Add(this.grbTrialRunning);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicensingDialog";
			this.Text = "BIMXplorer Licensing";
			this.grbTrialRunning.ResumeLayout(false);
			this.grbTrialRunning.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

	}
}
