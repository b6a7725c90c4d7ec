/*
 * Chooses how the program runs at start-up. It reads saved licence settings from licenseconfig.lic
 * under the assembly directory, a show-again flag from the roaming directory and the trial start
 * from the registry. It then either returns a run type without any user interaction or shows
 * LicensingDialog and maps its result. ShowDialog is the entry point, and its three helpers run
 * before the dialog is built, because the dialog's constructor takes the config and the days left.
 */
namespace DravaVan
{
	// Decides at start-up whether to show LicensingDialog, and how the program runs.
	public class BIMXConfig
	{
		/// <summary>
		/// ShowDialog returns only Cancel, Standalone, Floating and Commercial_1 of these.
		/// </summary>
		public enum RunTypes
		{
			NotValid,
			Cancel,
			Error,
			Standalone,
			Floating,
			Commercial_1,
			Commercial_2,
			Commercial_3,
			Commercial_4,
			Commercial_5
		}

		/// <summary>
		/// Set by ShowDialog: first from the file (null when the file is missing or has fewer than
		/// seven lines), then replaced by the dialog's own config whenever the dialog is shown.
		/// </summary>
		public BIMXLicenseConfig _floatingLicenseConfig;
		public byte[] TripleDESKey;
		private string _SoftName;
		private string _AssemblyDirectory;
		private string _RoamingBimxDirectory;
		private int _TrialDays;
		private string _Identifier;
		private bool _AlwaysShowDialog;

		public BIMXConfig(string SoftwareName, string assemblyDirectory, string roamingBimxDirectory, int TrialDays, string IdentificationString, bool alwaysShowDialog)
		{
			_SoftName = SoftwareName;
			_AssemblyDirectory = assemblyDirectory;
			_RoamingBimxDirectory = roamingBimxDirectory;
			_TrialDays = TrialDays;
			_Identifier = IdentificationString;
			_AlwaysShowDialog = alwaysShowDialog;
		}

		// Yes: floating licence; Retry: trial session; OK: node-locked licence; closed: exit.
		public RunTypes ShowDialog()
		{
			// A null result is swapped for an empty config only for the dialog; the field stays
			// null, so the silent path below is skipped.
			_floatingLicenseConfig = ReadConfigFile();
			using (LicensingDialog dialog = new LicensingDialog(_floatingLicenseConfig ?? new BIMXLicenseConfig(), _AssemblyDirectory, _RoamingBimxDirectory, GetDaysToEnd(), _SoftName, _Identifier))
			{
				// The dialog is skipped only when the caller allows it, no flag asks for it and a
				// file was read; a licence type of None falls through to the dialog.
				if (_AlwaysShowDialog == false && ShowDialogOnNextStart() == false && _floatingLicenseConfig != null)
				{
					if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.Floating || _floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.FloatingV2)
						return RunTypes.Floating;
					if (_floatingLicenseConfig._licenseType == BIMXLicenseConfig.LicenseType.NodeLocked)
					{
						// SetDefaults runs before CheckRegister; if the stored registration fails
						// the check, the dialog is shown after all.
						dialog.SetDefaults();
						if (dialog.CheckRegister())
							return RunTypes.Commercial_1;
					}
				}
				System.Windows.Forms.DialogResult result = dialog.ShowDialog();
				// Taken back for every result, so even Cancel leaves the dialog's config in the
				// field.
				_floatingLicenseConfig = dialog._floatingLicenseConfig;
				if (result == System.Windows.Forms.DialogResult.Yes)
					return RunTypes.Floating;
				if (result == System.Windows.Forms.DialogResult.Retry)
					return RunTypes.Standalone;
				if (result == System.Windows.Forms.DialogResult.OK)
					return RunTypes.Commercial_1;
				return RunTypes.Cancel;
			}
		}

		// The reverse of LicensingDialog.SerializeConfigFileAsXml; null when nothing was saved.
		private BIMXLicenseConfig ReadConfigFile()
		{
			string path = _AssemblyDirectory + "\\license\\licenseconfig.lic";
			if (System.IO.File.Exists(path) == false)
				return null;
			string[] lines = System.IO.File.ReadAllLines(path);
			if (lines.Length < 7)
				return null;
			BIMXLicenseConfig config = new BIMXLicenseConfig();
			// Any code other than "1" to "3" leaves _licenseType at None, so ShowDialog shows the
			// dialog.
			string licenseType = LicensingDialog.DecryptString(lines[0]);
			if (licenseType == "1")
				config._licenseType = BIMXLicenseConfig.LicenseType.NodeLocked;
			else if (licenseType == "2")
				config._licenseType = BIMXLicenseConfig.LicenseType.Floating;
			else if (licenseType == "3")
				config._licenseType = BIMXLicenseConfig.LicenseType.FloatingV2;
			config._user = LicensingDialog.DecryptString(lines[1]);
			config._password = LicensingDialog.DecryptString(lines[2]);
			config._proxyURL = LicensingDialog.DecryptString(lines[3]);
			config._proxyPort = LicensingDialog.DecryptString(lines[4]);
			config._proxyUser = LicensingDialog.DecryptString(lines[5]);
			config._proxyPass = LicensingDialog.DecryptString(lines[6]);
			return config;
		}

		// The flag that Program and the main form write to <roaming>\license\ShowLicenseDialog.txt.
		private bool ShowDialogOnNextStart()
		{
			string path = _RoamingBimxDirectory + "\\license\\ShowLicenseDialog.txt";
			if (System.IO.File.Exists(path) == false)
				return false;
			foreach (string line in System.IO.File.ReadAllLines(path))
			{
				// Only this exact text counts after trimming; "=0" or anything else keeps the
				// dialog off unless another line matches.
				if (line.Trim() == "ShowLicenseDialogOnNextStart=1")
					return true;
			}
			return false;
		}

		// Trial days left since the start the installer (RegistryUtility) records; none without a record.
		private int GetDaysToEnd()
		{
			// A missing key or value, or text that does not parse as MM/dd/yyyy, gives 0 days.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\BIMXplorer\\1.7.6");
			string record = key == null ? null : key.GetValue("Configuration") as string;
			if (record == null)
				return 0;
			System.DateTime trialStart;
			try
			{
				trialStart = System.DateTime.ParseExact(LicensingDialog.DecryptString(record), "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (System.FormatException)
			{
				return 0;
			}
			// A start date in the future gives a negative count, which is returned as 0.
			int daysGone = (System.DateTime.Today - trialStart).Days;
			if (daysGone < 0)
				return 0;
			// Negative once the trial is over: 30 trial days started 45 days ago gives -15.
			return _TrialDays - daysGone;
		}
	}
}
