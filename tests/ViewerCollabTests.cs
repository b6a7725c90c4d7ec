using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using daltaRio;
using ExitGames.Client.DemoBasisCode;
using ViewerGUIDotNet;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // The BCF, viewpoint, selection-info, filtering and meeting jobs from
    // their menu items, through the dialogs' own controls.
    public class ViewerCollabTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "collab-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<Form> _forms = new List<Form>();

        // The main form as GuiTests makes it, with the scene's user folders here; the form keeps its IFC settings
        // in the roaming config folder that Program lays out.
        private ViewerGUIMainForm CreateMainForm()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BIMXplorer/" + BIMXGlobalsDotNet.BIMX_VERSION_STR + "/config");
            ViewerGUIMainForm form = GuiTests.CreateMainForm(BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING, Path.Combine(_folder, "roaming"), Path.Combine(_folder, "documents"));
            _forms.Add(form);
            return form;
        }

        public void Dispose()
        {
            _forms.ForEach(f => f.Dispose());
            Directory.Delete(_folder, true);
        }

        private static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Single(f => f.Visible);
        }

        // Runs the action while a timer answers, in order, the modal windows of the given types that it opens.
        // An answer that fails, or a window of another type that stays open, is closed and fails the test.
        private static void Answering(Action action, params object[] typesAndAnswers)
        {
            int next = 0, waited = 0;
            Exception failure = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null)
                    return;
                if (next * 2 < typesAndAnswers.Length && top.GetType().Name == (string)typesAndAnswers[next * 2])
                {
                    waited = 0;
                    try
                    {
                        ((Action<Form>)typesAndAnswers[next++ * 2 + 1])(top);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        top.Close();
                    }
                }
                else if (++waited > 40)
                {
                    failure = failure ?? new Exception("unanswered " + top.GetType().Name + ": " + top.Text);
                    top.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            timer.Dispose();
            if (failure != null)
                throw failure;
            Assert.Equal(typesAndAnswers.Length / 2, next);
        }

        private static Action<Form> Press(string buttonText)
        {
            return f => All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();
        }

        // Mono's file dialog: the file name typed in its editable box, then Save.
        private static Action<Form> SaveAs(string path)
        {
            return f =>
            {
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Press("Save")(f);
            };
        }

        private static Action<Form> EnterName(string name)
        {
            return f =>
            {
                Find<TextBox>(f, "textBox_NewName").Text = name;
                Find<Button>(f, "button_OK").PerformClick();
            };
        }

        private static void Mouse(Control control, string handler, Point at)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
        }

        // A left click on a thumbnail list row: in its middle, or on its X in the top-left corner.
        private static void ClickRow(ListBox list, int row, bool onX, bool? releaseOnX = null)
        {
            Rectangle r = list.GetItemRectangle(row);
            Point x = new Point(r.X + 10, r.Y + 10), body = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            Mouse(list, "OnMouseDown", onX ? x : body);
            Mouse(list, "OnMouseUp", (releaseOnX ?? onX) ? x : body);
        }

        private static void ClickCell(DataGridView grid, int column, int row)
        {
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(column, row) });
        }

        // The camera positions of an exported session's markups, from their viewpoint.bcfv files.
        private static string[] Cameras(string bcfZip)
        {
            using (ZipArchive zip = new ZipArchive(File.OpenRead(bcfZip)))
            {
                return zip.Entries.Where(e => e.Name == "viewpoint.bcfv").Select(e =>
                {
                    string xml = new StreamReader(e.Open()).ReadToEnd();
                    int start = xml.IndexOf("<CameraViewPoint>");
                    return xml.Substring(start, xml.IndexOf("</CameraViewPoint>") - start).Replace("<CameraViewPoint>", "");
                }).OrderBy(c => c).ToArray();
            }
        }

        private const string At123 = "<X>1</X><Y>2</Y><Z>3</Z>";

        // The BCF manager starts a new session beside the one of an earlier run, adds issues at the
        // camera, goes to one, deletes one, deletes the earlier session and exports; File > Export BCF exports too.
        [Fact]
        public void BcfManagerKeepsTheIssuesOfItsSessions()
        {
            ViewerGUIMainForm form = CreateMainForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            string earlier = Path.Combine(_folder, "earlier.bmx");
            sh.getBcfManager().getOrCreateCurrentSession();
            sh.takeBcfSnapshot(0);
            sh.saveBinaryFile(earlier, false);
            sh.loadBcfAndViewpointsFromBinaryFile(earlier, 0);
            sh.renderScene();

            GuiTests.Item(form, "&Markups and BCF", "&BCF Manager...").PerformClick();
            BcfDialog dialog = Open<BcfDialog>();
            ComboBox sessions = Find<ComboBox>(dialog, "comboBox_BcfSession");
            ListBox issues = Find<ListBox>(dialog, "viewpointsListBox");
            Assert.Equal(2, sessions.Items.Count);
            Assert.EndsWith(" (active)", sessions.Items[0].ToString());
            Assert.Empty(issues.Items);

            foreach (float x in new[] { 1f, 7f })
            {
                sh.setCameraPosition(x, x + 1, x + 2);
                Find<Button>(dialog, "button_AddIssue").PerformClick();
                sh.renderScene();
            }
            Assert.Equal(2, issues.Items.Count);
            ClickRow(issues, 0, false);
            Find<Button>(dialog, "button_AddIssue").PerformClick();
            sh.renderScene();
            ClickRow(issues, 1, true);
            sh.renderScene();
            Assert.Equal(2, issues.Items.Count);
            // Pressed on the X and released on the item, then the other way round: neither deletes.
            ClickRow(issues, 0, true, false);
            ClickRow(issues, 0, false, true);
            Assert.Equal(2, issues.Items.Count);

            sessions.SelectedIndex = 1;
            Assert.Single(issues.Items);
            Find<Button>(dialog, "button_RemoveSession").PerformClick();
            Assert.Equal(1, sh.getBcfManager().getNumberOfSessions());
            Assert.Single(sessions.Items);
            Assert.Equal(2, sh.getBcfManager().getSessionAt(0).getNumberOfMarkups());

            string exported = Path.Combine(_folder, "issues.bcf");
            Answering(() => Find<Button>(dialog, "button_ExportSession").PerformClick(), "DialogForm", SaveAs(exported));
            Assert.Equal(new[] { At123, At123 }, Cameras(exported));

            string fromFileMenu = Path.Combine(_folder, "file-menu.bcf");
            Answering(() => GuiTests.Item(form, "&File", "&Export BCF...").PerformClick(),
                "BcfExportDialog", (Action<Form>)(f => f.BeginInvoke((Action)(() => Find<Button>(f, "button_ExportSession").PerformClick()))),
                "DialogForm", SaveAs(fromFileMenu),
                "BcfExportDialog", (Action<Form>)(f => f.Close()));
            Assert.Equal(new[] { At123, At123 }, Cameras(fromFileMenu));
        }

        // Viewpoints are added at the camera, one is gone to and one removed.
        [Fact]
        public void ViewpointsAreAddedGoneToAndRemoved()
        {
            ViewerGUIMainForm form = CreateMainForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            GuiTests.Item(form, "&Visibility", "&Viewpoints...").PerformClick();
            ViewpointsDialog dialog = Open<ViewpointsDialog>();
            ListBox list = Find<ListBox>(dialog, "viewpointsListBox");
            foreach (float x in new[] { 1f, 7f })
            {
                sh.setCameraPosition(x, x + 1, x + 2);
                Find<Button>(dialog, "button_AddViewpoint").PerformClick();
            }
            Assert.Equal(2, sh.getBcfManager().getNumberOfViewpoints());
            ClickRow(list, 0, false);
            ClickRow(list, 1, true);
            Assert.Equal(1, sh.getBcfManager().getNumberOfViewpoints());
            Assert.Single(list.Items);

            // The camera is where the first viewpoint was taken: an issue taken now is exported there.
            sh.takeBcfSnapshot(-1);
            string exported = Path.Combine(_folder, "camera.bcf");
            sh.getBcfManager().getOrCreateCurrentSession().saveSessionAsBcfZip(exported);
            Assert.Equal(new[] { At123 }, Cameras(exported));
        }

        private static PropertyStringDotNET StringProperty(IPropertyHolderDotNET holder, string set, string name)
        {
            for (int i = 0; i < holder.getNumberOfPropertySets(); i++)
            {
                for (int j = 0; holder.getPropertySetAt(i).getName() == set && j < holder.getPropertySetAt(i).getNumberOfProperties(); j++)
                {
                    PropertyStringDotNET property = holder.getPropertySetAt(i).getPropertyAt(j) as PropertyStringDotNET;
                    if (property != null && property.getName() == name)
                        return property;
                }
            }
            return null;
        }

        // The selected object's property sets show in the grid of Selection Info, and an edit there is
        // written back to the engine.
        [Fact]
        public void SelectionInfoShowsAndEditsTheSelectedObjectsProperties()
        {
            ViewerGUIMainForm form = CreateMainForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            GuiTests.Item(form, "&Information", "&Selection Info").PerformClick();
            PropertyGrid grid = Find<PropertyGrid>(Open<PropBagTestForm>(), "propertyGrid");
            InstanceDotNET wall = Object(sh, "Wall A");
            wall.setAsSelected(true);
            sh.renderScene();

            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            GridItem reference = root.GridItems.Cast<GridItem>().Single(c => c.Label == "Pset_WallCommon").GridItems.Cast<GridItem>().Single(p => p.Label == "Reference");
            Assert.Equal("W-01", reference.Value);
            reference.PropertyDescriptor.SetValue(grid.SelectedObject, "W-02");
            Assert.Equal("W-02", StringProperty(wall, "Pset_WallCommon", "Reference").getValue());
        }
        private static void WaitFor(Func<bool> condition)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        // What the scene handler's multi-user queue holds, sorted: event type, sender, and its text, unique id or offset.
        private static List<string> Received(SceneHandlerDotNET sh)
        {
            var queue = (ConcurrentQueue<PhotonEventDotNET>)typeof(SceneHandlerDotNET).GetField("_photonEventQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sh);
            return queue.Where(e => e.getEventType() != (int)SceneHandlerDotNET.PhotonEvents.UpdatePlayerPosition && e.getEventType() != (int)SceneHandlerDotNET.PhotonEvents.UpdatePlayerDirection
                && e.getEventType() != (int)SceneHandlerDotNET.PhotonEvents.MiniModelModeChanged)
                .Select(e => (SceneHandlerDotNET.PhotonEvents)e.getEventType() + " " + e.getId() + " " + e.getStringValue() + (e.getUniqueId() < 0 ? "" : e.getUniqueId().ToString()) + (e.getSectionInfo() == null ? "" : " " + e.getSectionInfo().Offset)).OrderBy(e => e).ToList();
        }

        // A meeting ID is generated; Connect is refused without the licence token; with it the viewer
        // meets a second client in one room: each sees the other join, receives the other's section plane or
        // markup, and sees it leave. DemoClient keeps the scene handler of the client started last (the
        // viewer's), so both receive into its queue.
        [Fact]
        public void ViewerMeetsAnotherClientInOneRoom()
        {
            ViewerGUIMainForm form = CreateMainForm();
            string meetingId = null;
            Answering(() => GuiTests.Item(form, "&Collaboration", "&Generate New Meeting ID...").PerformClick(),
                "GenerateMeetingIdDialog", (Action<Form>)(f => { meetingId = Find<TextBox>(f, "textBox_MeetingID").Text; Find<Button>(f, "button_OK").PerformClick(); }));
            Assert.Matches("^[0-9A-F]{12}$", meetingId);
            Answering(() => GuiTests.Item(form, "&Collaboration", "&Connect to Meeting...").PerformClick(), "MessageBoxForm", Press("OK"));

            // The other client, driven as the main form drives its own.
            SceneHandlerDotNET bertScene = new SceneHandlerDotNET(_folder, _folder, _folder);
            DemoClient bert = new DemoClient(bertScene, "Bert", false, "token");
            bool bertJoined = false;
            bert.OnUpdateBimxGui = evt =>
            {
                if (evt == DemoClient.PhotonGuiEventType.OnJoinedLobby)
                    bert.OpJoinOrCreateRoom(new Photon.Realtime.EnterRoomParams { RoomName = meetingId, RoomOptions = new Photon.Realtime.RoomOptions { MaxPlayers = 10 } });
                bertJoined |= evt == DemoClient.PhotonGuiEventType.OnJoinedRoom;
            };
            try
            {
                bert.Start(true);
                WaitFor(() => bertJoined);
                form.setFinalToken("token");
                Answering(() => GuiTests.Item(form, "&Collaboration", "&Connect to Meeting...").PerformClick(), "ConnectMultiUserDialog", (Action<Form>)(f =>
                {
                    Find<TextBox>(f, "textBox_MeetingID").Text = meetingId;
                    Find<TextBox>(f, "textBox_NickName").Text = "Anna";
                    Find<Button>(f, "button_OK").PerformClick();
                }));
                WaitFor(() => form._statusBarPanel1.Text.StartsWith("Meeting room joined"));
                SceneHandlerDotNET sh = form._sceneHandlerDotNET;
                WaitFor(() => Received(sh).Count == 2);

                form.onPhotonEvent(9, new SectionInfoDotNET { Offset = 2.5f, Plane = new Vec4DotNET(0, 0, 1, 2.5f), OutlinePlaneStart = new Vec4DotNET(), OutlinePlaneEnd = new Vec4DotNET(),
                    ModelMatrix = new MatrixDotNET(), Normal = new Vec3DotNET(0, 0, 1) });
                bert.AddGeneralEvent(new GeneralEventObject { EventType = DemoPlayer.DemoEventCode.PlayerCreateMarkup, Markup3DValue = new Markup3DDotNET { Transformation = new MatrixDotNET() }, UniqueIdValue = 42 });
                bert.AddGeneralEvent(new GeneralEventObject { EventType = DemoPlayer.DemoEventCode.PlayerChangeMiniModel, MiniModelInfoValue = new MiniModelInfoDotNET { ScalePivot = new Vec3DotNET(), PodiumOffset = new Vec3DotNET() } });
                WaitFor(() => Received(sh).Count == 5);
                bert.Disconnect();
                WaitFor(() => Received(sh).Count == 6);
                Assert.Equal(new[] { "PlayerChangeMiniModel 1 ", "PlayerCreateMarkup 1 42", "PlayerJoined 1 Bert", "PlayerJoined 2 Anna", "PlayerLeft 1 ", "PlayerSetSectionPlane 2  2.5" }, Received(sh));
            }
            finally
            {
                bert.endUpdateThread();
                bertScene.Dispose();
            }
            GuiTests.Item(form, "&Collaboration", "&Disconnect from Meeting").PerformClick();
            WaitFor(() => form._statusBarPanel1.Text == "Ready...");
            Answering(() => GuiTests.Item(form, "&Collaboration", "&Disconnect from Meeting").PerformClick(), "MessageBoxForm", Press("OK"));
        }
        private static string Describe(ColorCodingManagerDotNET manager)
        {
            var text = new StringBuilder();
            for (int i = 0; i < manager.getNumberOfColorCodingSets(); i++)
            {
                ColorCodingSetDotNET set = manager.getColorCodingSetAt(i);
                text.Append(set.getName() + (set.isEnabled() ? " enabled" : "") + (set.isActive() ? " active" : "") + ":");
                for (int j = 0; j < set.getNumberOfColorCodingObjects(); j++)
                {
                    ColorCodingObjectDotNET rule = set.getColorCodingObjectAt(j);
                    SimpleVec3DotNET color = rule.getColor();
                    text.Append(" " + rule.getElementType() + " " + rule.getPropSetName() + "." + rule.getPropName() + " operator " + rule.getOperatorTypeAsInt()
                        + " " + (rule.hasReferenceValueAsFloat() ? rule.getReferenceValueFloat().ToString() : rule.getReferenceValueBool().ToString()) + " action " + rule.getActionTypeAsInt()
                        + " colour " + color._X + "," + color._Y + "," + color._Z + " level " + rule.getTransparencyLevel() + ";");
                }
                text.Append("\n");
            }
            return text.ToString();
        }

        // Clicks "Search..." in the menu that a right click on the cell shows (the target cell as the right click
        // records it; Mono's ContextMenu.Show waits for the menu to close) and chooses the entry in the picker.
        private static void Search(Form editor, int column, int row, string pickerType, string entry, Func<object, bool> isEntry)
        {
            Func<string, FieldInfo> field = name => editor.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            field("_rowForSearchContextMenu").SetValue(editor, row);
            field("_columnForSearchContextMenu").SetValue(editor, column);
            ContextMenu menu = (ContextMenu)field("_mnuContextMenu").GetValue(editor);
            Answering(() => menu.MenuItems[0].PerformClick(), pickerType, (Action<Form>)(f =>
            {
                Find<TextBox>(f, "textBox_Search").Text = entry;
                ListBox list = Find<ListBox>(f, "listBox_ElementTypes");
                list.SelectedItem = list.Items.Cast<object>().First(isEntry);
                Find<Button>(f, "button_OK").PerformClick();
            }));
        }

        // Types the text into the reference box of the row and leaves the cell, which commits the edit.
        private static void Type(DataGridView grid, int row, string text)
        {
            grid.CurrentCell = grid[3, row];
            grid.EditingControl.Text = text;
            grid.CurrentCell = grid[5, row];
        }

        // Chooses the entry in the open box of the row's cell (Mono commits it when the cell is left).
        private static void Choose(DataGridView grid, int column, string entry, int row = 0)
        {
            grid.CurrentCell = grid[column, row];
            ((ComboBox)grid.EditingControl).SelectedItem = entry;
        }

        // The colour that the screen shows in the middle of a cell.
        private static Color Shown(DataGridView grid, int column, int row)
        {
            Rectangle cell = grid.RectangleToScreen(grid.GetCellDisplayRectangle(column, row, false));
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(pixel))
                    g.CopyFromScreen(cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0, 0, new Size(1, 1));
                return pixel.GetPixel(0, 0);
            }
        }

        // In the Filtering Manager a set is added, its rules (IsExternal = true, red; Length > a typed number) entered
        // with the pickers of the loaded scene and the boxes, renamed, duplicated, moved, another removed, enabled and activated, reopened
        // as saved and given an alpha; Close saves, and the next start has the sets back.
        [Fact]
        public void FilteringManagerEditsAndKeepsTheSets()
        {
            ViewerGUIMainForm form = CreateMainForm();
            form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));
            GuiTests.Item(form, "&Filtering", "&Filtering Manager...").PerformClick();
            ColorCodingManagerDialog manager = Open<ColorCodingManagerDialog>();
            DataGridView sets = Find<DataGridView>(manager, "dataGridView1");
            foreach (string name in new[] { "Walls", "Doors" })
                Answering(() => Find<Button>(manager, "button_Add").PerformClick(), "AddColorCodingSetDialog", EnterName(name));

            sets.CurrentCell = sets[2, 0];
            Find<Button>(manager, "button_Edit").PerformClick();
            ColorCodingSetDialogSimple editor = Open<ColorCodingSetDialogSimple>();
            DataGridView rules = Find<DataGridView>(editor, "dataGridView1");
            Find<Button>(editor, "button_AddRow").PerformClick();
            // Away from the new row's element-type box: Mono writes an open box's value back when it closes.
            rules.CurrentCell = rules[5, 0];
            Search(editor, 0, 0, "SelectElementTypeDialog", "IfcWall", e => e.ToString() == "IfcWall");
            Search(editor, 1, 0, "SelectPropertyDialog", "IsExternal", e => ((SelectPropertyDialog.PropSetDataSourceProxy)e).Display == "IsExternal");
            // The operator's commit rebuilds the reference cell, so that is left to last.
            Choose(rules, 2, "Equal to");
            Choose(rules, 4, "Set color");
            Choose(rules, 3, "True");
            rules.CurrentCell = rules[5, 0];
            Answering(() => ClickCell(rules, 5, 0), "AlphaColorDialog", (Action<Form>)(f =>
            {
                Answering(() => Find<Button>(f, "button_Color").PerformClick(), "DialogForm", (Action<Form>)(colors =>
                {
                    Control red = All(colors).First(c => c.GetType().Name == "SmallColorControl"
                        && ((Color)c.GetType().GetProperty("InternalColor").GetValue(c)).ToArgb() == Color.Red.ToArgb());
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(red, new object[] { EventArgs.Empty });
                    Press("OK")(colors);
                }));
                Find<Button>(f, "button_OK").PerformClick();
            }));
            // A second rule's number typed into the reference box is stored; "abc" is refused with a message and 3 stays.
            Find<Button>(editor, "button_AddRow").PerformClick();
            rules.CurrentCell = rules[5, 1];
            Search(editor, 0, 1, "SelectElementTypeDialog", "IfcWall", e => e.ToString() == "IfcWall");
            Search(editor, 1, 1, "SelectPropertyDialog", "Length", e => ((SelectPropertyDialog.PropSetDataSourceProxy)e).Display == "Length");
            Choose(rules, 2, "Greater than", 1);
            rules.CurrentCell = rules[5, 1];
            Type(rules, 1, "3");
            Answering(() => Type(rules, 1, "abc"), "MessageBoxForm", Press("OK"));
            Assert.Equal("3", rules[3, 1].FormattedValue);
            Find<Button>(editor, "button_OK").PerformClick();

            sets.CurrentCell = sets[2, 0];
            Answering(() => Find<Button>(manager, "button_Rename").PerformClick(), "RenameColorCodingSetDialog", EnterName("Walls by reference"));
            Answering(() => Find<Button>(manager, "button_Duplicate").PerformClick(), "RenameColorCodingSetDialog", EnterName("Walls copy"));
            sets.CurrentCell = sets[2, 1];
            Find<Button>(manager, "button_MoveUp").PerformClick();
            sets.CurrentCell = sets[2, 2];
            Answering(() => Find<Button>(manager, "button_Remove").PerformClick(), "MessageBoxForm", Press("Yes"));
            ClickCell(sets, 0, 1);
            ClickCell(sets, 1, 0);
            sets.CurrentCell = sets[2, 1];
            Find<Button>(manager, "button_Edit").PerformClick();
            rules = Find<DataGridView>(Open<ColorCodingSetDialogSimple>(), "dataGridView1");
            Assert.Equal(new object[] { "IfcWall", "IsExternal", "True", "Set color" }, new[] { 0, 1, 3, 4 }.Select(c => rules[c, 0].FormattedValue));
            Assert.Equal(new object[] { "IfcWall", "Length", "3" }, new[] { 0, 1, 3 }.Select(c => rules[c, 1].FormattedValue));
            Assert.Equal("IfcWall", rules.EditingControl.Text);
            WaitFor(() => Shown(rules, 5, 0).ToArgb() == Color.Red.ToArgb());
            Answering(() => ClickCell(rules, 5, 0), "AlphaColorDialog", (Action<Form>)(f =>
            {
                Find<TrackBar>(f, "trackBar_Alpha").Value = 153;
                Find<Button>(f, "button_OK").PerformClick();
            }));
            Find<Button>(Open<ColorCodingSetDialogSimple>(), "button_OK").PerformClick();
            Find<Button>(manager, "button_Close").PerformClick();

            string length = " IfcWall Quantities (IfcElementQuantity).Length operator 4 3 action 0 colour 1,1,1 level 0;\n";
            string expected = "Walls copy enabled active: IfcWall Pset_WallCommon.IsExternal operator 1 True action 2 colour 1,0,0 level 0;" + length
                + "Walls by reference: IfcWall Pset_WallCommon.IsExternal operator 1 True action 2 colour 1,0,0 level 2;" + length;
            Assert.Equal(expected, Describe(form._sceneHandlerDotNET.getDatabase().getOrCreateColorCodingManager()));
            Assert.Equal(new[] { "Walls copy", "Walls by reference" }, sets.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value));
            Assert.Equal(expected, Describe(CreateMainForm()._sceneHandlerDotNET.getDatabase().getOrCreateColorCodingManager()));
        }
    }
}
