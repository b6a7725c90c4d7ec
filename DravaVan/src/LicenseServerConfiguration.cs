/*
 * Holds what is needed to reach the licence server: credentials, proxy, server generation and
 * endpoint paths. The constructor copies the single configured URL into all five URL fields, so
 * the primary, fallback and final addresses start out equal.
 */
namespace DravaVan
{
	public class LicenseServerConfiguration
	{
		public enum LicenseServerType
		{
			OldLicenseServer,
			NewLicenseServer
		}

		// The new system is the default, as in LicensingDialog.
		public LicenseServerType _licenseServerType = LicenseServerType.NewLicenseServer;
		public string _user = "";
		public string _password = "";
		public string _proxyURL = "";
		public string _proxyPort = "";
		public string _proxyUser = "";
		public string _proxyPass = "";
		public string _serverURL;
		public string _fallbackServerURL;
		public string _serverURL_V2;
		public string _serverURL_V2_fallback;
		public string _serverURL_V2_final;
		public string _endpointConnect = "/connect";
		public string _endpointRefresh = "/refresh";
		public string _endpointDisconnect = "/disconnect";

		public LicenseServerConfiguration()
		{
			// The server's address is the setting "LicenseServerURL" in the program's config file.
			string serverURL = System.Configuration.ConfigurationManager.AppSettings["LicenseServerURL"];
			// A missing setting yields null from AppSettings, leaving all five URLs null.
			_serverURL = serverURL;
			_fallbackServerURL = serverURL;
			_serverURL_V2 = serverURL;
			_serverURL_V2_fallback = serverURL;
			_serverURL_V2_final = serverURL;
		}

		/// <summary>
		/// Only switches the generation; the URLs and endpoints are left unchanged.
		/// </summary>
		public void setLicenseServerType(LicenseServerType licenseServerType)
		{
			_licenseServerType = licenseServerType;
		}
	}
}
