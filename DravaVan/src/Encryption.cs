namespace DravaVan
{
	public static class Encryption
	{
		private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		// The reversible scheme of LicensingDialog and RegistryUtility: UTF-16 bytes, each XORed with its index, then Base64.
		public static string EncryptString(string str)
		{
			byte[] encStr = System.Text.Encoding.Unicode.GetBytes(str);
			byte[] newStr = new byte[encStr.Length];
			for (int i = 0; i < encStr.Length; i++)
				newStr[i] = (byte)(encStr[i] ^ i);
			return System.Convert.ToBase64String(newStr);
		}

		// Each digit of the given base is replaced by its complement (base - 1 - digit); other characters stay.
		public static string InverseByBase(string str, int numberBase)
		{
			char[] result = str.ToCharArray();
			for (int i = 0; i < result.Length; i++)
			{
				int digit = Digits.IndexOf(result[i]);
				if (digit >= 0 && digit < numberBase)
					result[i] = Digits[numberBase - 1 - digit];
			}
			return new string(result);
		}

		// Letters and digits only, in upper case and in groups of five, so that the string can be read out and typed.
		public static string Boring(string str)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			int count = 0;
			foreach (char c in str.ToUpperInvariant())
			{
				if (Digits.IndexOf(c) < 0)
					continue;
				if (count > 0 && count % 5 == 0)
					result.Append('-');
				result.Append(c);
				count++;
			}
			return result.ToString();
		}

		// The node-locked key of a base string: one way (SHA-256 of identifier and base string), so the base string does not give it.
		public static string MakePassword(string baseString, string identifier)
		{
			byte[] hash;
			using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
			{
				hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(identifier + "|" + baseString));
			}
			return Boring(System.BitConverter.ToString(hash, 0, 10));
		}
	}
}
