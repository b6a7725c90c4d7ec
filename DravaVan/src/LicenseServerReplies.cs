/*
 * Public-field classes that carry JSON reply values: a token, a public key's modulus and exponent,
 * and messages.
 */
namespace DravaVan
{
	// The JSON replies LicenseServer reads.
	public class ReceiveToken
	{
		public string token;
	}

	public class ReceiveServerPublic
	{
		public string modulus;
		public string exponent;
	}

	public class ReceiveMessage
	{
		public string message;
	}

	public class ReceiveMessageFull
	{
		public bool status;
		public string message;
		public int id;
	}
}
