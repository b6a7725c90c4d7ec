using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using daltaRio;
using ViewerGUIDotNet;
using ViewerXbimInterface;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // The File menu, the scene tree and full screen of the main form, each started at its menu item
    // (or key) with the dialogs it opens answered through their own controls.
    public class ViewerFileTests : IDisposable
    {
        private readonly List<Form> _openBefore = Application.OpenForms.Cast<Form>().ToList();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "viewer-file-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ViewerGUIMainForm _form = GuiTests.CreateMainForm(BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);

        public ViewerFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        // The form goes with the windows it opened (the scene tree only hides when closed).
        public void Dispose()
        {
            Application.OpenForms.Cast<Form>().Except(_openBefore).ToList().ForEach(f => f.Dispose());
            Directory.Delete(_folder, true);
        }

        private string Temp(string name)
        {
            return Path.Combine(_folder, name);
        }

        private SceneHandlerDotNET Engine
        {
            get { return _form._sceneHandlerDotNET; }
        }

        // Clicks File > item while a timer answers the modal windows it opens, in turn; a window
        // beyond the answers is closed and fails the test.
        private void Click(string item, params Action<Form>[] answers)
        {
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            int answered = 0;
            string unexpected = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                if (modal == null)
                    return;
                seen.Add(modal);
                if (answered < answers.Length)
                    answers[answered++](modal);
                else
                {
                    unexpected = modal.GetType().Name + " " + modal.Text;
                    modal.Close();
                }
            };
            timer.Start();
            GuiTests.Item(_form, "&File", item).PerformClick();
            timer.Stop();
            timer.Dispose();
            Assert.Null(unexpected);
            Assert.Equal(answers.Length, answered);
        }

        private static Action<Form> Press(string button)
        {
            return form => All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        // Mono's open and save dialogs: the file name box, then Open or Save.
        private static Action<Form> FileName(string fileName)
        {
            return form =>
            {
                All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                All(form).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        // Mono's folder dialog: the folder is chosen in its tree, from the disk under My Computer down.
        private static Action<Form> Folder(string path)
        {
            return form =>
            {
                TreeView tree = All(form).OfType<TreeView>().Single();
                TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "My Computer");
                node.Expand();
                node = node.Nodes[0];
                foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node.Expand();
                    node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                }
                tree.SelectedNode = node;
                Press("OK")(form);
            };
        }

        // The models at the top of the scene: file name, and "link" for a linked one.
        private string[] Models()
        {
            GroupDotNET root = Engine.getDatabase().getOrCreateRootGroup();
            return Enumerable.Range(0, root.getNumberOfChildren()).Select(i => root.getChildAsInstanceAt(i))
                .Select(m => Path.GetFileName(m.getName()) + (m.getPrototype().isLinkPrototype() ? " link" : "")).ToArray();
        }

        // Open replaces the scene with an IFC file (through its options dialog) and with a .bmx saved before.
        [Fact]
        public void OpenReplacesTheSceneWithAnIfcOrASavedBmx()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc2x3.ifc"));
            Engine.saveBinaryFile(Temp("saved.bmx"), false);

            Click("&Open...", FileName(GuiTests.DataFile("model_ifc4.ifc")), Press("OK"));
            Assert.Equal(new[] { "model_ifc4.ifc" }, Models());

            Click("&Open...", Press("No"), FileName(Temp("saved.bmx")));
            Assert.Equal(new[] { "model_ifc2x3.ifc" }, Models());
            Assert.Equal(Temp("saved.bmx"), Engine.getFileIOInfoManager().getFileNameGrz());

            // A saved scene given on the command line (loadFileFromArgs, as Program calls it) opens the same way.
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            _form.loadFileFromArgs(Temp("saved.bmx"));
            Assert.Equal(new[] { "model_ifc2x3.ifc" }, Models());
        }

        // Add puts the first file in an empty scene as its model, a second IFC beside it as a model of its
        // own and a saved .bmx beside them as a link.
        [Fact]
        public void AddBringsFilesBesideTheFirst()
        {
            Click("&Add...", FileName(GuiTests.DataFile("model_ifc4.ifc")), Press("OK"));
            Engine.saveBinaryFile(Temp("saved.bmx"), false);
            Click("&Add...", FileName(GuiTests.DataFile("model_ifc2x3.ifc")), Press("OK"));
            Click("&Add...", FileName(Temp("saved.bmx")));

            Assert.Equal(new[] { "model_ifc4.ifc", "model_ifc2x3.ifc", "saved link" }, Models());
        }

        // Open Folder lists the IFC files of the folder tree; the checked ones are loaded, each as a model.
        [Fact]
        public void OpenFolderLoadsTheChosenIfcFiles()
        {
            Directory.CreateDirectory(Temp("sub"));
            File.Copy(GuiTests.DataFile("model_ifc4.ifc"), Temp("a.ifc"));
            File.Copy(GuiTests.DataFile("model_ifc2x3.ifc"), Temp("sub/b.ifc"));
            File.Copy(GuiTests.DataFile("model_ifc2x3.ifc"), Temp("sub/c.ifc"));
            File.WriteAllText(Temp("notes.txt"), "");
            string[] listed = null;
            Action<Form> choose = form =>
            {
                CheckedListBox files = All(form).OfType<CheckedListBox>().Single();
                listed = files.Items.Cast<string>().Select(f => f.Replace('\\', '/')).OrderBy(f => f).ToArray();
                files.SetItemChecked(files.Items.Cast<string>().ToList().FindIndex(f => f.EndsWith("c.ifc")), false);
                Press("OK")(form);
            };

            Click("&Open Folder...", Folder(_folder), choose, Press("OK"));

            Assert.Equal(new[] { "a.ifc", "sub/b.ifc", "sub/c.ifc" }, listed);
            Assert.Equal(new[] { "a.ifc", "b.ifc" }, Models());
        }

        // Save asks for a name the first time; a changed scene makes Open ask first (Cancel stops it, Yes
        // saves the change to the file); Save As writes another file, which becomes the current one.
        [Fact]
        public void SaveAndTheSavePromptOnOpen()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            Click("&Save", FileName(Temp("scene.bmx")));
            FileIOInfoManagerDotNET fileIO = Engine.getFileIOInfoManager();
            Assert.Equal(Temp("scene.bmx"), fileIO.getFileNameGrz());
            Assert.False(fileIO.hasAnyChanges());

            Object(Engine, "Slab").setAsVisible(false);
            Assert.True(fileIO.hasAnyChanges());
            Click("&Open...", Press("Cancel"));
            Assert.Equal(new[] { "model_ifc4.ifc" }, Models());
            Assert.True(fileIO.hasAnyChanges());

            Click("&Open...", Press("Yes"), FileName(GuiTests.DataFile("model_ifc2x3.ifc")), Press("OK"));
            Assert.Equal(new[] { "model_ifc2x3.ifc" }, Models());
            Click("&Save As...", FileName(Temp("copy.bmx")));
            Assert.Equal(Temp("copy.bmx"), fileIO.getFileNameGrz());

            Engine.loadBinaryFile(Temp("scene.bmx"));
            Assert.False(Object(Engine, "Slab").isVisible());
            Engine.loadBinaryFile(Temp("copy.bmx"));
            Assert.Equal(new[] { "model_ifc2x3.ifc" }, Models());
        }

        // The rules the file jobs rest on: a cancelled options dialog loads or writes nothing, a folder without
        // IFC files is reported, and Yes in the save prompt of a scene without a file asks for its name.
        [Fact]
        public void CancelledChoicesLeaveTheSceneAndAnUnnamedSceneIsSavedAs()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            Directory.CreateDirectory(Temp("empty"));

            Click("&Open...", Press("No"), FileName(GuiTests.DataFile("model_ifc2x3.ifc")), Press("Cancel"));
            Click("&Export IFC...", Press("Cancel"));
            Click("&Open Folder...", Press("No"), Folder(Temp("empty")), Press("OK"));
            Assert.Equal(new[] { "model_ifc4.ifc" }, Models());
            Assert.Empty(Directory.GetFiles(_folder));

            Click("&Open...", Press("Yes"), FileName(Temp("unnamed.bmx")), Press("Cancel"));
            Assert.Equal(Temp("unnamed.bmx"), Engine.getFileIOInfoManager().getFileNameGrz());
            Assert.Equal(new[] { "model_ifc4.ifc" }, Models());
        }

        // Each choice of the export dialog writes its objects: Wall A is selected and the slab hidden.
        [Fact]
        public void ExportIfcWritesTheChosenObjects()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            Object(Engine, "Wall A").setAsSelected(true);
            Object(Engine, "Slab").setAsVisible(false);
            string[,] choices =
            {
                { "Selected objects", "Wall A" },
                { "Visible objects", "Wall A,Post,Panel,Column 1,Column 2,Radiator,Desk" },
                { "Everything", "Wall A,Slab,Post,Panel,Column 1,Column 2,Radiator,Desk" },
                { "Everything but the selection", "Slab,Post,Panel,Column 1,Column 2,Radiator,Desk" },
            };
            for (int i = 0; i < choices.GetLength(0); i++)
            {
                string choice = choices[i, 0];
                string file = Temp("export" + i + ".ifc");
                Action<Form> options = form =>
                {
                    All(form).OfType<RadioButton>().Single(r => r.Text == choice).Checked = true;
                    Press("OK")(form);
                };
                Click("&Export IFC...", options, FileName(file));

                SceneHandlerDotNET back = new SceneHandlerDotNET(_folder, _folder, _folder);
                new XbimInterface(back).loadIFC(file, new IfcImportOptions());
                Assert.Equal(choice + ": " + choices[i, 1], choice + ": " + string.Join(",", Objects(back.getDatabase().getOrCreateRootGroup()).Select(o => o.getName())));
                back.Dispose();
            }
        }

        // The BCF issues and viewpoints of a saved file join the open scene, which stays as it is.
        [Fact]
        public void AddViewpointsFromFileTakesTheIssuesOfASavedScene()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc2x3.ifc"));
            Engine.getBcfManager().getOrCreateCurrentSession();
            Engine.takeBcfSnapshot(0);
            Engine.takeVpSnapshot();
            Engine.saveBinaryFile(Temp("issues.bmx"), false);
            Engine.getBcfManager().removeAndDeleteSessionAt(0);
            Engine.getBcfManager().removeAndDeleteViewpointAt(0);
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));

            Click("&Add Viewpoints from File...", FileName(Temp("issues.bmx")));

            BcfManagerDotNET bcf = Engine.getBcfManager();
            Assert.Equal(1, bcf.getNumberOfSessions());
            Assert.Equal(1, bcf.getSessionAt(0).getNumberOfMarkups());
            Assert.Equal(1, bcf.getNumberOfViewpoints());
            Assert.Equal(new[] { "model_ifc4.ifc" }, Models());
        }

        // The scene tree shows the loaded scene; choosing a node selects its object, and the next choice
        // deselects it again, also after a scene change has rebuilt the tree.
        [Fact]
        public void SceneTreeShowsTheSceneAndSelectsTheChosenObject()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            GuiTests.Item(_form, "&Information", "&Scene Tree...").PerformClick();
            TreeView tree = All(_form._theSceneTreeDialog).OfType<TreeView>().Single();
            List<TreeNode> nodes = new List<TreeNode>();
            Action<TreeNodeCollection> walk = null;
            walk = collection => { foreach (TreeNode n in collection) { nodes.Add(n); walk(n.Nodes); } };
            walk(tree.Nodes);
            Assert.Equal(Objects(Engine.getDatabase().getOrCreateRootGroup()).Select(o => o.getName()),
                nodes.Where(n => n.Nodes.Count == 0 && n.Tag is InstanceDotNET).Select(n => n.Text));

            tree.SelectedNode = nodes.First(n => n.Text == "Column 1");
            Assert.True(Object(Engine, "Column 1").isSelected());
            tree.SelectedNode = nodes.First(n => n.Text == "Radiator");
            Assert.False(Object(Engine, "Column 1").isSelected());
            Assert.True(Object(Engine, "Radiator").isSelected());

            GuiTests.Item(_form, "&Geometry", "&Fix Normals On Selected Objects (for IFC geometry)").PerformClick();
            Engine.renderScene();
            nodes.Clear();
            walk(tree.Nodes);
            tree.SelectedNode = nodes.First(n => n.Text == "Column 1");
            Assert.Equal(new[] { "Column 1" }, Objects(Engine.getDatabase().getOrCreateRootGroup()).Where(o => o.isSelected()).Select(o => o.getName()));
        }

        // F8 in the 3-D view takes the window to full screen without menu, status bar and border, and
        // the next F8 brings all of it back.
        [Fact]
        public void F8TogglesFullScreen()
        {
            Control view = Engine.getOrCreateControl();
            MethodInfo keyUp = view.GetType().GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic);
            System.Drawing.Rectangle bounds = _form.Bounds;
            FormBorderStyle border = _form.FormBorderStyle;

            keyUp.Invoke(view, new object[] { new KeyEventArgs(Keys.F8) });
            Assert.True(_form.isFullScreen());
            Assert.Null(_form.Menu);
            Assert.Equal(FormBorderStyle.None, _form.FormBorderStyle);
            Assert.Equal(Screen.FromControl(_form).Bounds, _form.Bounds);

            keyUp.Invoke(view, new object[] { new KeyEventArgs(Keys.F8) });
            Assert.False(_form.isFullScreen());
            Assert.NotNull(_form.Menu);
            Assert.Equal(border, _form.FormBorderStyle);
            // Mono lays the window out anew when the menu comes back, so only its place is compared.
            Assert.Equal(bounds.Location, _form.Location);
        }

        // Exit on a changed scene asks first; Cancel keeps the window, No closes it unsaved.
        [Fact]
        public void ExitAsksToSaveAChangedScene()
        {
            _form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            Click("E&xit", Press("Cancel"));
            Assert.True(_form.Visible);
            Click("E&xit", Press("No"));
            Assert.True(_form.IsDisposed);
            Assert.Empty(Directory.GetFiles(_folder));
        }
    }
}
