/*
 * Builds the main form the way the application's startup does and checks it per application mode:
 * the window title, the top-level menus and which items are enabled. It then clicks menu items and
 * names the window each one opens. Item finds a menu item by its exact text, accelerator ampersand
 * included. OpenedWindow clicks an item and closes whatever new visible form appears, using a
 * WinForms timer for modal dialogs because PerformClick does not return until their ShowDialog
 * ends. Forms use the current user's real folders unless other folders are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using daltaRio;
using ViewerGUIDotNet;
using Xunit;

namespace Tests
{
    public class GuiTests
    {
        // The main form as Program.CreateForm builds it and Program.Main wires it; the user's folders are Program's unless given.
        internal static ViewerGUIMainForm CreateMainForm(BIMXPLORER_APPLICATION_MODE mode, string localUserDir = null, string bmxFilesPath = null)
        {
            // Assembly.Location is the assembly file's path, and it is handed on as is.
            string execDir = typeof(ViewerGUIMainForm).Assembly.Location;
            // Without an argument, the folders lie under the current user's application data and
            // personal folders, so the tests create and use them there.
            localUserDir = localUserDir ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BIMXplorer/" + BIMXGlobalsDotNet.BIMX_VERSION_STR;
            bmxFilesPath = bmxFilesPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/BIMXplorer";
            // The folders that Program.SetupLocalUserFolder and SetupBimxFolders lay out
            Directory.CreateDirectory(localUserDir + "/license");
            Directory.CreateDirectory(localUserDir + "/config");
            Directory.CreateDirectory(bmxFilesPath);
            // The scene handler gets the form, its scene tree dialog and its progress bar only
            // after the form is built, shown and its progress bar initialised.
            SceneHandlerDotNET sceneHandler = new SceneHandlerDotNET(execDir, localUserDir, bmxFilesPath);
            ViewerGUIMainForm form = new ViewerGUIMainForm(sceneHandler, mode);
            form.Show();
            form.InitProgressBar();
            sceneHandler.setViewerGUIMainForm(form);
            sceneHandler.setSceneTree(form._theSceneTreeDialog);
            sceneHandler.setProgressBar(form._progressBar);
            return form;
        }

        internal static string DataFile(string name)
        {
            // Resolves to a data folder three levels above the test assembly's folder; whether the
            // file exists is not checked here.
            return Path.Combine(Path.GetDirectoryName(typeof(GuiTests).Assembly.Location), "..", "..", "..", "data", name);
        }

        internal static MenuItem Item(ViewerGUIMainForm form, string menu, string item)
        {
            // Single throws when no item, or more than one, has the text, so a renamed menu item
            // fails the test here.
            MenuItem top = form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu);
            return top.MenuItems.Cast<MenuItem>().Single(m => m.Text == item);
        }

        static Form NewWindow(HashSet<Form> before)
        {
            // The open forms are copied to a list before searching, and a form listed in before is
            // never reported.
            return Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && !before.Contains(f));
        }

        // Clicks the item and returns the type of the window it opens, which is then closed: a modal
        // one from a timer while its ShowDialog runs, a modeless one after the click returns.
        static string OpenedWindow(MenuItem item)
        {
            // Only forms visible before the click are excluded, so a hidden form that becomes
            // visible counts as opened.
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
            string opened = null;
            // A WinForms timer ticks on the UI thread, which the modal dialog's message loop keeps
            // pumping. The tick can therefore find and close the dialog and let PerformClick
            // return.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form modal = NewWindow(before);
                // Only a modal form is closed from the tick; a modeless window is left for the
                // check after the click.
                if (modal != null && modal.Modal)
                {
                    opened = modal.GetType().Name;
                    modal.Close();
                }
            };
            timer.Start();
            item.PerformClick();
            timer.Stop();
            timer.Dispose();
            // When no modal dialog was closed, the first new visible form is taken as the modeless
            // window; with neither, null is returned.
            Form modeless = NewWindow(before);
            if (opened == null && modeless != null)
            {
                opened = modeless.GetType().Name;
                modeless.Close();
            }
            return opened;
        }

        // Each application mode gets its title and its enabled menu items.
        [Theory]
        [InlineData(BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL, "BIMXplorer v1.8.4 [Trial Version]")]
        [InlineData(BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED, "BIMXplorer v1.8.4")]
        [InlineData(BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING, "BIMXplorer v1.8.4")]
        [InlineData(BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER, "BIMXplorer Meeting Viewer v1.8.4")]
        [InlineData(BIMXPLORER_APPLICATION_MODE.BIMX_DEVELOPER, "BIMXplorer v1.8.4")]
        public void MainFormOpensWithTheMenusOfItsMode(BIMXPLORER_APPLICATION_MODE mode, string title)
        {
            ViewerGUIMainForm form = CreateMainForm(mode);
            try
            {
                Assert.Equal(title, form.Text);
                Assert.Equal(new[] { "&File", "&Settings", "&Collision", "&Visibility", "&Information", "&Select Mode", "&Geometry", "&Filtering", "&Markups and BCF", "&Collaboration", "&Help" },
                    form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());

                // Meeting viewer mode disables the file items and the listed Help items. Trial and
                // node-locked modes disable collaboration, and generating or connecting to a
                // meeting needs both conditions to be false.
                bool meetingViewer = mode == BIMXPLORER_APPLICATION_MODE.BIMX_MEETING_VIEWER;
                bool noCollaboration = mode == BIMXPLORER_APPLICATION_MODE.BIMX_TRIAL || mode == BIMXPLORER_APPLICATION_MODE.BIMX_NODELOCKED;
                foreach (string fileItem in new[] { "&Open...", "&Add...", "&Open Folder...", "&Save", "&Save As...", "&Export IFC..." })
                {
                    Assert.Equal(!meetingViewer, Item(form, "&File", fileItem).Enabled);
                }
                // Export BCF stays enabled in every mode.
                Assert.True(Item(form, "&File", "&Export BCF...").Enabled);
                Assert.Equal(!meetingViewer && !noCollaboration, Item(form, "&Collaboration", "&Generate New Meeting ID...").Enabled);
                Assert.Equal(!meetingViewer && !noCollaboration, Item(form, "&Collaboration", "&Connect to Meeting...").Enabled);
                // Disconnect depends only on noCollaboration, so it stays enabled in meeting
                // viewer mode.
                Assert.Equal(!noCollaboration, Item(form, "&Collaboration", "&Disconnect from Meeting").Enabled);
                foreach (string helpItem in new[] { "&Setup Simple Scene", "&Setup Test Scene", "&Run command...", "&License Options Dialog" })
                {
                    Assert.Equal(!meetingViewer, Item(form, "&Help", helpItem).Enabled);
                }
            }
            finally
            {
                // Disposing in finally closes the form even when an assertion fails.
                form.Dispose();
            }
        }

        // Every menu item that opens a window opens it (file dialogs and message boxes are
        // Mono's DialogForm and MessageBoxForm); viewpoints are added from a file only to a loaded model.
        [Fact]
        public void EveryMenuItemThatOpensAWindowOpensIt()
        {
            ViewerGUIMainForm form = CreateMainForm(BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
            form.setFinalToken("token");
            // Export BCF opens its dialog once the scene has an issue.
            form._sceneHandlerDotNET.getBcfManager().getOrCreateCurrentSession();
            form._sceneHandlerDotNET.takeBcfSnapshot(0);
            // Shadow and sectioning settings open their dialogs only when getTryToUseGpuRenderer
            // is true; otherwise the expected window is a message box.
            bool gpuRenderer = form._sceneHandlerDotNET.getTryToUseGpuRenderer();
            string[,] expected =
            {
                { "&File", "&Open...", "DialogForm" },
                { "&File", "&Add...", "DialogForm" },
                { "&File", "&Open Folder...", "DialogForm" },
                { "&File", "&Save", "DialogForm" },
                { "&File", "&Save As...", "DialogForm" },
                { "&File", "&Export BCF...", "BcfExportDialog" },
                { "&File", "&Export IFC...", "IfcExportOptionsDialog" },
                { "&Settings", "&Graphics Settings...", "GraphicsSettingsDialog" },
                { "&Settings", "&Camera Settings...", "CameraDialog" },
                { "&Settings", "&VR Settings...", "VRSettingsDialog" },
                { "&Settings", "&Sunlight Settings...", "SunLightDialog" },
                { "&Settings", "&Texture Paths...", "TexturePathsDialog" },
                { "&Settings", "&Shadow Settings...", gpuRenderer ? "ShadowsDialog" : "MessageBoxForm" },
                { "&Settings", "&Renderer Settings...", "RendererSettingsDialog" },
                { "&Settings", "&Advanced Settings...", "AdvancedSettingsDialog" },
                { "&Collision", "&Clear All Collision Meshes", "MessageBoxForm" },
                { "&Collision", "&Generate Collision Mesh For Selection", "CollisionMeshOptionsDialog" },
                { "&Collision", "&Generate Collision Meshes (Everything)", "MessageBoxForm" },
                { "&Collision", "&Generate Collision Meshes (Floors|Stairs)", "MessageBoxForm" },
                { "&Collision", "&Generate Collision Meshes (Floors|Stairs|Topography)", "MessageBoxForm" },
                { "&Collision", "&Generate Collision Meshes (Floors|Stairs|Walls|Columns)", "MessageBoxForm" },
                { "&Collision", "&Generate Collision Meshes (Floors|Stairs|Walls|Columns|Topography)", "MessageBoxForm" },
                { "&Visibility", "&Submodel Visibility...", "LinkVisibilityDialog" },
                { "&Visibility", "&Sectioning...", gpuRenderer ? "SectioningDialog" : "MessageBoxForm" },
                { "&Visibility", "&Viewpoints...", "ViewpointsDialog" },
                { "&Information", "&Selection Info", "PropBagTestForm" },
                { "&Information", "&Scene Tree...", "SceneTreeDialog" },
                { "&Information", "&Measure Distance...", "MeasureDialog" },
                { "&Geometry", "&Fix Normals On All Objects (for IFC geometry)", "MessageBoxForm" },
                { "&Filtering", "&Filtering Manager...", "ColorCodingManagerDialog" },
                { "&Markups and BCF", "&BCF Manager...", "BcfDialog" },
                { "&Markups and BCF", "&Create Markup...", "MarkupDialog" },
                { "&Collaboration", "&Generate New Meeting ID...", "GenerateMeetingIdDialog" },
                { "&Collaboration", "&Connect to Meeting...", "ConnectMultiUserDialog" },
                { "&Collaboration", "&Disconnect from Meeting", "MessageBoxForm" },
                { "&Help", "&About", "MessageBoxForm" },
                { "&Help", "&Setup Test Scene", "TestSceneDialog" },
                { "&Help", "&Go to coordinate...", "CameraPositionDialog" },
                { "&Help", "&Run command...", "RunCommandDialog" },
                { "&Help", "&Show in-memory log...", "DescriptionDialog" },
                { "&Help", "&License Options Dialog", "MessageBoxForm" },
            };
            try
            {
                // Rows run in order on one form. A window left open by one row would be reported
                // by the next, so OpenedWindow closes each one it finds.
                for (int i = 0; i < expected.GetLength(0); i++)
                {
                    // Both sides carry the menu and item, so a failing row names the item that
                    // opened the wrong window.
                    Assert.Equal(expected[i, 0] + " > " + expected[i, 1] + ": " + expected[i, 2],
                        expected[i, 0] + " > " + expected[i, 1] + ": " + OpenedWindow(Item(form, expected[i, 0], expected[i, 1])));
                }
                // Before a model is loaded, Add Viewpoints from File opens no window.
                Assert.Null(OpenedWindow(Item(form, "&File", "&Add Viewpoints from File...")));
                // Loading an IFC file from the test data folder gives the scene a model, after
                // which the same item opens a file dialog.
                form.loadFileFromArgs(DataFile("model_ifc4.ifc"));
                Assert.Equal("DialogForm", OpenedWindow(Item(form, "&File", "&Add Viewpoints from File...")));
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
