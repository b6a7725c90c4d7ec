namespace DravaVan
{
	public class BIMXLicenseConfig
	{
		// In the order of the codes LicensingDialog writes to licenseconfig.lic ("0" to "3").
		public enum LicenseType
		{
			None,
			NodeLocked,
			Floating,
			FloatingV2
		}

		public LicenseType _licenseType;
		public string _user = "";
		public string _password = "";
		public string _proxyURL = "";
		public string _proxyPort = "";
		public string _proxyUser = "";
		public string _proxyPass = "";
	}
}
