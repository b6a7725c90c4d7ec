/*
 * Installer that runs when the setup installs, commits or uninstalls the product, working from the
 * install folder built from the setup's "TheTargetDir" parameter. Commit grants the built-in Users
 * group Modify rights on four subfolders. It then writes an add-in manifest into each year folder
 * from 2016 to 2024 that exists under the ProgramData add-ins root, each pointing at that year's
 * plugin DLL. Uninstall reverses this by deleting runtime files from the license and config
 * folders and the same manifests. The product name string is repeated in Commit and Uninstall, and
 * the two must match for the uninstall to find the manifests.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;

namespace FolderUtility
{
	/// <summary>
	/// RunInstaller(true) lets the setup's custom actions find this class in the assembly and run
	/// its Install, Commit, Rollback and Uninstall overrides.
	/// </summary>
	[RunInstaller(true)]
	public class FolderPermissionInstaller : Installer
	{
		/// <summary>
		/// Container created by InitializeComponent and released in Dispose.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Creates the component container that Dispose later releases.
		/// </summary>
		public FolderPermissionInstaller()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Install adds nothing to the base behaviour. Permission and manifest work waits for
		/// Commit, which the installer framework calls only after every installer's Install has
		/// succeeded.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// Call the base method
			base.Install(stateSaver);
		}

		/// <summary>
		/// Does the real setup work once the installation is committed. Any exception thrown here,
		/// such as a missing subfolder in SetDirectorySecurity, surfaces as an installation error.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Commit(System.Collections.IDictionary savedState)
		{
			// Call the base method
			base.Commit(savedState);

			// Get targetdir for the current Installation sequence
			string execFolder = this.GetBimxExecFolder();
			// Each of these four folders must already exist under the install folder, because
			// reading a folder's access control list fails when the folder is not there.
			string procesDir = Path.Combine(execFolder, "config");
			this.SetDirectorySecurity(procesDir);

			procesDir = Path.Combine(execFolder, "license");
			this.SetDirectorySecurity(procesDir);

			procesDir = Path.Combine(execFolder, "filtering");
			this.SetDirectorySecurity(procesDir);

			procesDir = Path.Combine(execFolder, "prefabs");
			this.SetDirectorySecurity(procesDir);

			// Used both in each manifest's file name and in its Text element. It must stay
			// identical to the copy in Uninstall, or uninstall will look for file names that were
			// never written.
			var bimxNameAndVersion = "BIMXplorer v1.7.6";

			// If this root folder is missing, no year folders are probed and no manifests are
			// written.
			var addinsFolder = @"C:\ProgramData\Autodesk\Revit\Addins";
			var dirExists = false;
			if (Directory.Exists(addinsFolder))
			{
				dirExists = true;
			}

			// One flag per supported year, 2016 to 2024. A year gets a manifest only when its own
			// subfolder already exists; this code never creates one.
			var r2024Exists = false;
			var r2023Exists = false;
			var r2022Exists = false;
			var r2021Exists = false;
			var r2020Exists = false;
			var r2019Exists = false;
			var r2018Exists = false;
			var r2017Exists = false;
			var r2016Exists = false;

			if (dirExists)
			{
				var revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2024";
				if (Directory.Exists(revitDir))
				{
					r2024Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2023";
				if (Directory.Exists(revitDir))
				{
					r2023Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2022";
				if (Directory.Exists(revitDir))
				{
					r2022Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2021";
				if (Directory.Exists(revitDir))
				{
					r2021Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2020";
				if (Directory.Exists(revitDir))
				{
					r2020Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2019";
				if (Directory.Exists(revitDir))
				{
					r2019Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2018";
				if (Directory.Exists(revitDir))
				{
					r2018Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2017";
				if (Directory.Exists(revitDir))
				{
					r2017Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2016";
				if (Directory.Exists(revitDir))
				{
					r2016Exists = true;
				}
			}

			// For example, when only the 2022 folder exists, a single file is written in it, named
			// with the product string followed by " 2022.addin", with its Assembly set to
			// RevitViewerPlugin_2022.dll inside the install folder.
			if (dirExists)
			{
				if (r2024Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2024\" + bimxNameAndVersion + " 2024.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2024.dll");
					// Each year's manifest carries its own fixed ClientId. The nine values all
					// differ from one another.
					var GUIDstr = "04B8201D-6A5E-482D-BA1E-1C71F972DFD6";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2023Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2023\" + bimxNameAndVersion + " 2023.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2023.dll");
					var GUIDstr = "E1507C28-210C-4CF7-AFD8-AD40F7AAECF3";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2022Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2022\" + bimxNameAndVersion + " 2022.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2022.dll");
					var GUIDstr = "93F043FE-3FA4-4454-B810-0B54A2BCB262";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2021Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2021\" + bimxNameAndVersion + " 2021.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2021.dll");
					var GUIDstr = "CECAF2F7-E336-4E09-9FF7-BEC1DACDF9FC";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2020Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2020\" + bimxNameAndVersion + " 2020.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2020.dll");
					var GUIDstr = "D038E23D-2819-4854-AB29-71A8B66A2013";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2019Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2019\" + bimxNameAndVersion + " 2019.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2019.dll");
					var GUIDstr = "DD6EFF4C-DF28-4192-A3CF-F2341F19041E";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2018Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2018\" + bimxNameAndVersion + " 2018.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2018.dll");
					var GUIDstr = "CA6B0555-75A4-4C63-A04B-0CB2F595F3CD";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2017Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2017\" + bimxNameAndVersion + " 2017.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2017.dll");
					var GUIDstr = "B5E021C9-C99F-4FE7-8DA9-BF19877921FE";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}

				if (r2016Exists)
				{
					var addinFN = @"C:\ProgramData\Autodesk\Revit\Addins\2016\" + bimxNameAndVersion + " 2016.addin";
					var addinDllFN = Path.Combine(execFolder, "RevitViewerPlugin_2016.dll");
					var GUIDstr = "BF6F8981-ED21-4BAB-948F-9401CA55989E";
					CreateAndSaveRvtAddin(addinFN, addinDllFN, GUIDstr, bimxNameAndVersion);
				}
			}
		}

		/// <summary>
		/// Rollback only delegates to the base class. The folder rights and manifests are created
		/// in Commit, which the framework does not run when the installation is rolled back.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Rollback(System.Collections.IDictionary savedState)
		{
			// Call the base method
			base.Rollback(savedState);
		}

		/// <summary>
		/// Deletes files the product creates at run time, then the manifests Commit wrote, and
		/// calls the base method last.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			// Call the uninstall method to remove hwinfo.lic created during installation - in case current user was not an administrator 
			// and could not delete the file from the program files folder
			var execFolder = GetBimxExecFolder();
			// These three files sit in the license folder; each is deleted only if it is present.
			RemoveLicenseRelatedFile(Path.Combine(execFolder, @"license\hwinfo.lic"));
			RemoveLicenseRelatedFile(Path.Combine(execFolder, @"license\nodeinfo.lic"));
			RemoveLicenseRelatedFile(Path.Combine(execFolder, @"license\licenseconfig.lic"));

			RemoveLicenseRelatedFile(Path.Combine(execFolder, @"license\ShowLicenseDialog.txt"));
			// The log lives in the config folder, the same folder Commit opened to the Users
			// group.
			RemoveLicenseRelatedFile(Path.Combine(execFolder, @"config\logfile.log"));

			// Must match the string in Commit so the manifest file names built below are the ones
			// Commit wrote.
			var bimxNameAndVersion = "BIMXplorer v1.7.6";

			var addinsFolder = @"C:\ProgramData\Autodesk\Revit\Addins";
			var dirExists = false;
			if (Directory.Exists(addinsFolder))
			{
				dirExists = true;
			}

			var r2024Exists = false;
			var r2023Exists = false;
			var r2022Exists = false;
			var r2021Exists = false;
			var r2020Exists = false;
			var r2019Exists = false;
			var r2018Exists = false;
			var r2017Exists = false;
			var r2016Exists = false;

			if (dirExists)
			{
				var revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2024";
				if (Directory.Exists(revitDir))
				{
					r2024Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2023";
				if (Directory.Exists(revitDir))
				{
					r2023Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2022";
				if (Directory.Exists(revitDir))
				{
					r2022Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2021";
				if (Directory.Exists(revitDir))
				{
					r2021Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2020";
				if (Directory.Exists(revitDir))
				{
					r2020Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2019";
				if (Directory.Exists(revitDir))
				{
					r2019Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2018";
				if (Directory.Exists(revitDir))
				{
					r2018Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2017";
				if (Directory.Exists(revitDir))
				{
					r2017Exists = true;
				}

				revitDir = @"C:\ProgramData\Autodesk\Revit\Addins\2016";
				if (Directory.Exists(revitDir))
				{
					r2016Exists = true;
				}
			}

			// Manifests are removed only from year folders that still exist. A manifest that has
			// already been deleted by hand is skipped without error, because the helper checks
			// that the file exists first.
			if (dirExists)
			{
				if (r2024Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2024\" + bimxNameAndVersion + " 2024.addin");
				}

				if (r2023Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2023\" + bimxNameAndVersion + " 2023.addin");
				}

				if (r2022Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2022\" + bimxNameAndVersion + " 2022.addin");
				}

				if (r2021Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2021\" + bimxNameAndVersion + " 2021.addin");
				}

				if (r2020Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2020\" + bimxNameAndVersion + " 2020.addin");
				}

				if (r2019Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2019\" + bimxNameAndVersion + " 2019.addin");
				}

				if (r2018Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2018\" + bimxNameAndVersion + " 2018.addin");
				}

				if (r2017Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2017\" + bimxNameAndVersion + " 2017.addin");
				}

				if (r2016Exists)
				{
					RemoveLicenseRelatedFile(@"C:\ProgramData\Autodesk\Revit\Addins\2016\" + bimxNameAndVersion + " 2016.addin");
				}
			}

			// Call the base method
			base.Uninstall(savedState);
		}

		/// <summary>
		/// Builds the manifest XML line by line. The DLL path, ClientId and display text are
		/// concatenated verbatim into their elements, while the class name, type, description,
		/// visibility and vendor fields are the same for every year.
		/// </summary>
		private void CreateAndSaveRvtAddin(string addinFileName, string addinDllFileName,
			                               string guidStr, string bimxNameAndVersion)
		{
			string[] linesOfText = {
				"<?xml version=\"1.0\"?>",
				"<RevitAddIns>",
				"  <AddIn Type=\"Command\">",
				"    <Assembly>" + addinDllFileName + "</Assembly>",
				"    <ClientId>" + guidStr + "</ClientId>",
				"    <FullClassName>RevitGL.Command</FullClassName>",
				"    <Text>" + bimxNameAndVersion + "</Text>",
				"    <Description>Real-Time Rendering of the Current Scene</Description>",
				"    <VisibilityMode>AlwaysVisible</VisibilityMode>",
				"    <VendorId>JALDEZA</VendorId>",
				"    <VendorDescription>DORTEREL, www.viewer-vendor.example</VendorDescription>",
				"  </AddIn>",
				"</RevitAddIns>",
			};

			// Creates the file or overwrites an existing one, so running the installation again
			// replaces each manifest instead of adding a second copy.
			File.WriteAllLines(addinFileName, linesOfText);
		}

		/// <summary>
		/// Reads the "TheTargetDir" value that the setup passes in its custom action data and trims
		/// surrounding whitespace. It then appends a fixed two-level subfolder, so every path this
		/// installer touches lies below that subfolder.
		/// </summary>
		private string GetBimxExecFolder()
		{
			string tgtDir = Context.Parameters["TheTargetDir"].Trim();
			string commonPath = @"DORTEREL\BIMXplorer v1.7.6";
			var bimxExecFolder = Path.Combine(tgtDir, commonPath);
			return bimxExecFolder;
		}

		/// <summary>
		/// Reads only the access (DACL) section, adds two Allow rules granting Modify to the
		/// built-in Users group and writes the list back. Because the propagation flags are None,
		/// the rules cover the folder itself as well as its children.
		/// </summary>
		private void SetDirectorySecurity(string targetdir)
		{
			// Get a DirectorySecurity object that represents the 
			// current security settings.
			DirectorySecurity dSecurity = Directory.GetAccessControl(targetdir, AccessControlSections.Access);

			// Add the FileSystemAccessRule to the security settings.
			var securityId=new SecurityIdentifier("S-1-0-0");
			// The well-known built-in Users group SID that both rules are granted to.
			var bultInUsers=new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, securityId);
			FileSystemAccessRule objAccessRule = new FileSystemAccessRule(bultInUsers, FileSystemRights.Modify,
				InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);

			FileSystemAccessRule objAccessRule1 = new FileSystemAccessRule(bultInUsers, FileSystemRights.Modify,
				InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);

			// Add the FileSystemAccessRule to the security settings. 
			dSecurity.AddAccessRule(objAccessRule);
			// The first rule is inherited by files and the second by subfolders. Together they let
			// ordinary users change existing and new content anywhere below the folder.
			dSecurity.AddAccessRule(objAccessRule1);

			// Set the new access settings.
			Directory.SetAccessControl(targetdir, dSecurity);
		}

		/// <summary>
		/// Deletes the file only if it exists. An absent file is a no-op, so Uninstall can list
		/// files that may never have been created.
		/// </summary>
		private void RemoveLicenseRelatedFile(string filename)
		{
			FileInfo f = new FileInfo(filename);
			if (f.Exists)
			{
				f.Delete();
			}
		}

		/// <summary>
		/// Releases the designer container when disposing explicitly, then lets the base installer
		/// clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}

		#endregion
	}
}
