/*
 * Keeps IFC import options in a plain text file under the user's application data folder, as one
 * "Key=value" line per setting. The constructor builds the path and loads at once.
 * LoadSettingsFile fills ifcImportOptions from the file, or writes a fresh file from the current
 * options when none exists. SaveSettingsFile writes every option back in a fixed order: booleans
 * as 1 or 0, modes as small integers, numbers in invariant culture. ProcessSettingsFileLine parses
 * these back one line at a time, and options missing from the file keep whatever value the
 * IfcImportOptions object already holds.
 */
using System;
using System.IO;
using System.Globalization;
using ViewerXbimInterface;

namespace ViewerGUIDotNet
{
	public class IfcSettingsManager
	{
		/// <summary>
		/// Full path of the settings file: the application data folder, a "BIMXplorer" folder,
		/// BIMXGlobalsDotNet.BIMX_VERSION_STR, then "config\IfcSettings.txt", so each version
		/// string gets its own settings file.
		/// </summary>
		private String config_file_name;
		/// <summary>
		/// Public and shared with callers, who read it after loading and change it before calling
		/// SaveSettingsFile, which writes whatever it holds at that moment.
		/// </summary>
		public IfcImportOptions ifcImportOptions;
		public IfcSettingsManager()
		{
			String appdatafolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			this.config_file_name = appdatafolder;
			this.config_file_name += "\\BIMXplorer\\";
			this.config_file_name += BIMXGlobalsDotNet.BIMX_VERSION_STR;
			this.config_file_name += "\\config\\IfcSettings.txt";

			// Loading runs in the constructor, so a new instance already holds the file's values,
			// or has written the defaults out if the file was missing.
			this.LoadSettingsFile();
		}

		public void LoadSettingsFile()
		{
			if(this.config_file_name == null)
			{
				return;
			}

			// Created only if absent, so calling LoadSettingsFile again on an existing object
			// overwrites just the keys found in the file and leaves the others as they were.
			if(this.ifcImportOptions == null)
			{
				this.ifcImportOptions = new IfcImportOptions();
			}

			// A missing file is written out from the current options (the defaults on first run),
			// so the next load finds every key.
			if(File.Exists(this.config_file_name) == false)
			{
				this.SaveSettingsFile();
				return;
			}

			String[] allfileLines = File.ReadAllLines(this.config_file_name);
			// Because each line is handled on its own, the order of lines in the file does not
			// matter, and if a key appears twice the later line wins.
			foreach(String s in allfileLines)
			{
				// Lines starting with "#" are comments, such as the two header lines
				// SaveSettingsFile writes; a line with spaces before "#" is not skipped here but
				// matches no key and is ignored anyway.
				if(s.StartsWith("#"))
				{
					continue;
				}

				this.ProcessSettingsFileLine(s);
			}

			return;
		}

		/// <summary>
		/// Rebuilds the path the same way as the constructor if it is null, then replaces the whole
		/// file with all options. The config folder must already exist, since File.WriteAllLines
		/// does not create directories and throws when the folder is missing.
		/// </summary>
		public void SaveSettingsFile()
		{
			if(this.config_file_name == null)
			{
				String appdatafolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				this.config_file_name = appdatafolder;
				this.config_file_name += "\\BIMXplorer\\";
				this.config_file_name += BIMXGlobalsDotNet.BIMX_VERSION_STR;
				this.config_file_name += "\\config\\IfcSettings.txt";
			}

			if(this.ifcImportOptions == null)
			{
				this.ifcImportOptions = new IfcImportOptions();
			}

			// Slots 0 and 1 hold header comments and slots 2 to 23 one key each; a new setting
			// needs a larger array, a new slot here and a matching branch in
			// ProcessSettingsFileLine.
			String[] fileLines = new String[24];

			fileLines[0] = "#BIMXplorer IFC import settings";
			fileLines[1] = "#Do NOT remove this file!";

			if(this.ifcImportOptions.useDatabase == true)
			{
				fileLines[2] = "UseDatabase=1";
			}
			else
			{
				fileLines[2] = "UseDatabase=0";
			}

			if(this.ifcImportOptions.extractPropertySets == true)
			{
				fileLines[3] = "ExtractPropertySets=1";
			}
			else
			{
				fileLines[3] = "ExtractPropertySets=0";
			}

			if(this.ifcImportOptions.importIfcSpace == true)
			{
				fileLines[4] = "ImportIfcSpace=1";
			}
			else
			{
				fileLines[4] = "ImportIfcSpace=0";
			}

			// Any mode other than FilePrecision is saved as 1, which loads back as CustomPrecision.
			if(this.ifcImportOptions.precisionModeGeometry == PrecisionMode.FilePrecision)
			{
				fileLines[5] = "PrecisionModeGeometry=0";
			}
			else
			{
				fileLines[5] = "PrecisionModeGeometry=1";
			}

			if(this.ifcImportOptions.precisionModeFeature == PrecisionMode.FilePrecision)
			{
				fileLines[6] = "PrecisionModeFeature=0";
			}
			else
			{
				fileLines[6] = "PrecisionModeFeature=1";
			}


			// Numbers use the invariant culture so the decimal separator is always '.', e.g. 0.001
			// is written as "0.001" even where the user's locale would print "0,001"; the loader
			// parses with the same culture so the value reads back under any locale.
			fileLines[7] = "CustomPrecisionGeometry=" +
						(this.ifcImportOptions.CustomPrecisionGeometry.ToString(CultureInfo.InvariantCulture));

			fileLines[8] = "CustomPrecisionFeature=" +
						(this.ifcImportOptions.CustomPrecisionFeature.ToString(CultureInfo.InvariantCulture));

			fileLines[9] = "FuzzyFactorGeometry=" +
						(this.ifcImportOptions.FuzzyFactorGeometry.ToString(CultureInfo.InvariantCulture));

			fileLines[10] = "FuzzyFactorFeature=" +
						(this.ifcImportOptions.FuzzyFactorFeature.ToString(CultureInfo.InvariantCulture));

			// Any mode other than Multiple or MultipleWithIndividualFallback is saved as 2, which loads back as Individual.
			if(this.ifcImportOptions.BooleanOperationModeGeometry == BooleanOperationMode.Multiple)
			{
				fileLines[11] = "BooleanOperationModeGeometry=0";
			}
			else if(this.ifcImportOptions.BooleanOperationModeGeometry == BooleanOperationMode.MultipleWithIndividualFallback)
			{
				fileLines[11] = "BooleanOperationModeGeometry=1";
			}
			else
			{
				fileLines[11] = "BooleanOperationModeGeometry=2";
			}

			if(this.ifcImportOptions.BooleanOperationModeFeature == BooleanOperationMode.Multiple)
			{
				fileLines[12] = "BooleanOperationModeFeature=0";
			}
			else if(this.ifcImportOptions.BooleanOperationModeFeature == BooleanOperationMode.MultipleWithIndividualFallback)
			{
				fileLines[12] = "BooleanOperationModeFeature=1";
			}
			else
			{
				fileLines[12] = "BooleanOperationModeFeature=2";
			}

			if(this.ifcImportOptions.CheckTopologyGeometry == true)
			{
				fileLines[13] = "CheckTopologyGeometry=1";
			}
			else
			{
				fileLines[13] = "CheckTopologyGeometry=0";
			}

			if(this.ifcImportOptions.CheckTopologyFeature == true)
			{
				fileLines[14] = "CheckTopologyFeature=1";
			}
			else
			{
				fileLines[14] = "CheckTopologyFeature=0";
			}

			if(this.ifcImportOptions.UnifyGeometry == true)
			{
				fileLines[15] = "UnifyGeometry=1";
			}
			else
			{
				fileLines[15] = "UnifyGeometry=0";
			}

			if(this.ifcImportOptions.UnifyFeature == true)
			{
				fileLines[16] = "UnifyFeature=1";
			}
			else
			{
				fileLines[16] = "UnifyFeature=0";
			}

			if(this.ifcImportOptions.ignoreIfcSweptDiskSolidParams == true)
			{
				fileLines[17] = "IgnoreIfcSweptDiskSolidParams=1";
			}
			else
			{
				fileLines[17] = "IgnoreIfcSweptDiskSolidParams=0";
			}


			fileLines[18] = "LinearDeflection=" +
						(this.ifcImportOptions.LinearDeflection.ToString(CultureInfo.InvariantCulture));

			fileLines[19] = "AngularDeflection=" +
						(this.ifcImportOptions.AngularDeflection.ToString(CultureInfo.InvariantCulture));

			fileLines[20] = "RebarAndRailingAngularDeflection=" +
						(this.ifcImportOptions.RebarAndRailingAngularDeflection.ToString(CultureInfo.InvariantCulture));

			if(this.ifcImportOptions.ProcessOpenings == true)
			{
				fileLines[21] = "ProcessOpenings=1";
			}
			else
			{
				fileLines[21] = "ProcessOpenings=0";
			}

			if(ifcImportOptions.AllowAdditionalOffset == true)
			{
				fileLines[22] = "AllowAdditionalOffset=1";
			}
			else
			{
				fileLines[22] = "AllowAdditionalOffset=0";
			}

			if(ifcImportOptions.AllowSuitablePrecisionToBeSet == true)
			{
				fileLines[23] = "AllowSuitablePrecisionToBeSet=1";
			}
			else
			{
				fileLines[23] = "AllowSuitablePrecisionToBeSet=0";
			}

			File.WriteAllLines(this.config_file_name, fileLines);

			return;
		}

		/// <summary>
		/// Splits the line at '=', taking the first piece as the key and the second as the value;
		/// anything after a second '=' is dropped. A line without '=' leaves word2 null, which
		/// every TryParse below rejects, so the line changes nothing, as do empty lines and unknown
		/// keys.
		/// </summary>
		private void ProcessSettingsFileLine(String s)
		{
			String[] words = s.Split('=');

			int count = 0;
			String word1 = null;
			String word2 = null;

			foreach(String found in words)
			{
				if(count == 0)
				{
					word1 = String.Copy(found);
				}
				else if(count == 1)
				{
					word2 = String.Copy(found);
				}

				count++;
			}

			if(count < 1)
			{
				return;
			}

			// Keys are matched with StartsWith in this order, so the first key that prefixes word1
			// wins and trailing text before '=' is tolerated, e.g. "UseDatabase =1" still sets
			// useDatabase; a new key that begins with an existing key's full name must be tested
			// before it.
			if(word1.StartsWith("UseDatabase"))
			{
				int x;
				// int.TryParse accepts spaces around the digits, so "UseDatabase= 1 " reads as 1.
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					// For every boolean option a parsed value above zero means true and zero or a
					// negative value means false; a value that is not an integer, such as
					// "UseDatabase=yes", leaves the option unchanged.
					if(x > 0)
					{
						ifcImportOptions.useDatabase = true;
					}
					else
					{
						ifcImportOptions.useDatabase = false;
					}
				}
			}
			else if(word1.StartsWith("ExtractPropertySets"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.extractPropertySets = true;
					}
					else
					{
						ifcImportOptions.extractPropertySets = false;
					}
				}
			}
			else if(word1.StartsWith("ImportIfcSpace"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.importIfcSpace = true;
					}
					else
					{
						ifcImportOptions.importIfcSpace = false;
					}
				}
			}
			else if(word1.StartsWith("PrecisionModeGeometry"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					// Only 0 selects FilePrecision; every other integer, negative ones too,
					// selects CustomPrecision, matching the save side, which writes 0 or 1.
					if(x == 0)
					{
						ifcImportOptions.precisionModeGeometry = PrecisionMode.FilePrecision;
					}
					else
					{
						ifcImportOptions.precisionModeGeometry = PrecisionMode.CustomPrecision;
					}
				}
			}
			else if(word1.StartsWith("PrecisionModeFeature"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x == 0)
					{
						ifcImportOptions.precisionModeFeature = PrecisionMode.FilePrecision;
					}
					else
					{
						ifcImportOptions.precisionModeFeature = PrecisionMode.CustomPrecision;
					}
				}
			}
			else if(word1.StartsWith("CustomPrecisionGeometry"))
			{
				Double x;
				// NumberStyles.Any with the invariant culture accepts the '.' form
				// SaveSettingsFile writes, including exponent notation such as "1E-05", whatever
				// the machine's locale.
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.CustomPrecisionGeometry = x;
				}
			}
			else if(word1.StartsWith("CustomPrecisionFeature"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.CustomPrecisionFeature = x;
				}
			}
			else if(word1.StartsWith("FuzzyFactorGeometry"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.FuzzyFactorGeometry = x;
				}
			}
			else if(word1.StartsWith("FuzzyFactorFeature"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.FuzzyFactorFeature = x;
				}
			}
			else if(word1.StartsWith("BooleanOperationModeGeometry"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					// 0 gives Multiple and 1 gives MultipleWithIndividualFallback. Any other integer, including a
					// negative one, gives Individual.
					if(x == 0)
					{
						ifcImportOptions.BooleanOperationModeGeometry = BooleanOperationMode.Multiple;
					}
					else if(x == 1)
					{
						ifcImportOptions.BooleanOperationModeGeometry = BooleanOperationMode.MultipleWithIndividualFallback;
					}
					else
					{
						ifcImportOptions.BooleanOperationModeGeometry = BooleanOperationMode.Individual;
					}
				}
			}
			else if(word1.StartsWith("BooleanOperationModeFeature"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x == 0)
					{
						ifcImportOptions.BooleanOperationModeFeature = BooleanOperationMode.Multiple;
					}
					else if(x == 1)
					{
						ifcImportOptions.BooleanOperationModeFeature = BooleanOperationMode.MultipleWithIndividualFallback;
					}
					else
					{
						ifcImportOptions.BooleanOperationModeFeature = BooleanOperationMode.Individual;
					}
				}
			}
			else if(word1.StartsWith("CheckTopologyGeometry"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.CheckTopologyGeometry = true;
					}
					else
					{
						ifcImportOptions.CheckTopologyGeometry = false;
					}
				}
			}
			else if(word1.StartsWith("CheckTopologyFeature"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.CheckTopologyFeature = true;
					}
					else
					{
						ifcImportOptions.CheckTopologyFeature = false;
					}
				}
			}
			else if(word1.StartsWith("UnifyGeometry"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.UnifyGeometry = true;
					}
					else
					{
						ifcImportOptions.UnifyGeometry = false;
					}
				}
			}
			else if(word1.StartsWith("UnifyFeature"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.UnifyFeature = true;
					}
					else
					{
						ifcImportOptions.UnifyFeature = false;
					}
				}
			}
			else if(word1.StartsWith("IgnoreIfcSweptDiskSolidParams"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.ignoreIfcSweptDiskSolidParams = true;
					}
					else
					{
						ifcImportOptions.ignoreIfcSweptDiskSolidParams = false;
					}
				}
			}
			else if(word1.StartsWith("ProcessOpenings"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.ProcessOpenings = true;
					}
					else
					{
						ifcImportOptions.ProcessOpenings = false;
					}
				}
			}
			else if(word1.StartsWith("AllowAdditionalOffset"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.AllowAdditionalOffset = true;
					}
					else
					{
						ifcImportOptions.AllowAdditionalOffset = false;
					}
				}
			}
			else if(word1.StartsWith("AllowSuitablePrecisionToBeSet"))
			{
				int x;
				bool val = int.TryParse(word2, out x);
				if(val == true)
				{
					if(x > 0)
					{
						ifcImportOptions.AllowSuitablePrecisionToBeSet = true;
					}
					else
					{
						ifcImportOptions.AllowSuitablePrecisionToBeSet = false;
					}
				}
			}
			else if(word1.StartsWith("LinearDeflection"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.LinearDeflection = x;
				}
			}
			else if(word1.StartsWith("AngularDeflection"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.AngularDeflection = x;
				}
			}
			else if(word1.StartsWith("RebarAndRailingAngularDeflection"))
			{
				Double x;
				bool val = Double.TryParse(word2, NumberStyles.Any, CultureInfo.InvariantCulture, out x);
				if(val == true)
				{
					ifcImportOptions.RebarAndRailingAngularDeflection = x;
				}
			}

			return;
		}
	}
}
