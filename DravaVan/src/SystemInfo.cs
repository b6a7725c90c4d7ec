/*
 * Builds a hardware fingerprint string from Linux system files and network interfaces. The static
 * Use flags choose which identifiers go in, and each is appended after the software name in a
 * fixed order with no separator. Each value is also logged as a "name: value" line in
 * _configString, which only grows, so repeated calls add duplicate lines. Missing files,
 * directories or interfaces give empty strings, so an absent source adds nothing.
 */
namespace DravaVan
{
	public static class SystemInfo
	{
		public static bool UseUUID;
		public static bool UseMacAddress;
		public static bool UseProcessorID;
		public static bool UseBiosSerial;
		public static bool UsePhysicalMediaSerialNumber;
		public static string _configString = "";

		// The software name followed by the chosen hardware identifiers; _configString gets them one per line.
		public static string GetSystemInfo(string softwareName)
		{
			string info = softwareName;
			if (UseUUID)
				info += AddToConfigString("UUID", ReadFirstLine("/etc/machine-id"));
			if (UseMacAddress)
				info += AddToConfigString("MAC Address", GetMacAddress());
			if (UseProcessorID)
				info += AddToConfigString("Processor ID", GetProcessorID());
			if (UseBiosSerial)
				info += AddToConfigString("BIOS", ReadFirstLine("/sys/class/dmi/id/bios_vendor") + ReadFirstLine("/sys/class/dmi/id/bios_version") + ReadFirstLine("/sys/class/dmi/id/bios_date"));
			if (UsePhysicalMediaSerialNumber)
				info += AddToConfigString("Physical Media Serial Number", GetPhysicalMediaSerialNumber());
			return info;
		}

		private static string AddToConfigString(string name, string value)
		{
			_configString += name + ": " + value + "\n";
			return value;
		}

		private static string ReadFirstLine(string path)
		{
			if (System.IO.File.Exists(path) == false)
				return "";
			try
			{
				string[] lines = System.IO.File.ReadAllLines(path);
				// Only the first line, trimmed; an empty file or a read error gives "".
				return lines.Length > 0 ? lines[0].Trim() : "";
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		private static string GetMacAddress()
		{
			string mac = "";
			string interfaceName = null;
			foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
			{
				string address = nic.GetPhysicalAddress().ToString();
				// Loopback interfaces and empty or all-zero addresses are skipped.
				if (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback || address.Trim('0') == "")
					continue;
				// The interface whose name sorts first ordinally wins, so the result does not
				// depend on enumeration order.
				if (interfaceName == null || string.CompareOrdinal(nic.Name, interfaceName) < 0)
				{
					interfaceName = nic.Name;
					mac = address;
				}
			}
			return mac;
		}

		private static string GetProcessorID()
		{
			if (System.IO.File.Exists("/proc/cpuinfo") == false)
				return "";
			foreach (string line in System.IO.File.ReadAllLines("/proc/cpuinfo"))
			{
				if (line.StartsWith("model name"))
					return line.Substring(line.IndexOf(':') + 1).Trim();
			}
			return "";
		}

		private static string GetPhysicalMediaSerialNumber()
		{
			if (System.IO.Directory.Exists("/dev/disk/by-id") == false)
				return "";
			string[] disks = System.IO.Directory.GetFileSystemEntries("/dev/disk/by-id");
			// Sorted ordinally so the same entry wins on each run; "-part" links are partitions,
			// so the first whole-disk link name is returned.
			System.Array.Sort(disks, System.StringComparer.Ordinal);
			foreach (string disk in disks)
			{
				if (disk.Contains("-part") == false)
					return System.IO.Path.GetFileName(disk);
			}
			return "";
		}
	}
}
