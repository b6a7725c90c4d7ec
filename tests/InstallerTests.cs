/*
 * Runs two installer classes through the System.Configuration.Install phases, each with a fresh
 * InstallContext. The registry test clears the key, runs Install then Commit with one shared state
 * table, and checks the stored value. It then overwrites that value and commits again. The folder
 * test builds a temporary program tree, names it through the context parameters and calls
 * Uninstall.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        // installutil runs Install, then Commit; Commit records the trial start once.
        [Fact]
        public void RegistryInstallerCommitRecordsTrialStartOnce()
        {
            var installer = new RegistryUtility.Installer1 { Context = new InstallContext() };
            var key = installer.GetRegistryKey();
            // Passing false means no error is raised when the key is absent, so the test starts
            // from a missing key whether or not an earlier run left one.
            key.DeleteSubKeyTree("SOFTWARE\\BIMXplorer\\1.7.6", false);
            // One state table goes to Install and to both Commit calls, as the install framework
            // passes one saved state through its phases.
            var state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);
            var value = (string)key.OpenSubKey("SOFTWARE\\BIMXplorer\\1.7.6").GetValue("Configuration");
            // The expected value comes from the installer's own EncryptString over today's date in
            // invariant MM/dd/yyyy, so the test does not depend on how the encryption works.
            Assert.Equal(installer.EncryptString(DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)), value);

            // A marker value written between two commits shows that the second Commit keeps an
            // existing value.
            key.OpenSubKey("SOFTWARE\\BIMXplorer\\1.7.6", true).SetValue("Configuration", "kept");
            installer.Commit(state);
            Assert.Equal("kept", key.OpenSubKey("SOFTWARE\\BIMXplorer\\1.7.6").GetValue("Configuration"));
        }

        // Uninstall removes the licence files of the installed program (Commit's folder ACLs need Windows).
        [Fact]
        public void FolderInstallerUninstallRemovesLicenceFiles()
        {
            var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var exec = Path.Combine(target, "DORTEREL", "BIMXplorer v1.7.6");
            Directory.CreateDirectory(Path.Combine(exec, "license"));
            Directory.CreateDirectory(Path.Combine(exec, "config"));
            foreach (var f in new[] { "license/hwinfo.lic", "license/licenseconfig.lic", "config/logfile.log", "config/keep.txt" })
                File.WriteAllText(Path.Combine(exec, f), "x");
            var installer = new FolderUtility.FolderPermissionInstaller { Context = new InstallContext() };
            // The exec folder built above lies below this target, under the two folder names the
            // installer looks in.
            installer.Context.Parameters["TheTargetDir"] = target;
            installer.Uninstall(new Hashtable());
            Assert.False(File.Exists(Path.Combine(exec, "license/hwinfo.lic")));
            Assert.False(File.Exists(Path.Combine(exec, "license/licenseconfig.lic")));
            Assert.False(File.Exists(Path.Combine(exec, "config/logfile.log")));
            // keep.txt shows that Uninstall deletes only the named files and leaves the rest of
            // the config folder.
            Assert.True(File.Exists(Path.Combine(exec, "config/keep.txt")));
        }
    }
}
