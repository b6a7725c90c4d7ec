/*
 * Drives the main form's menus end to end under xUnit and then reads back what the engine holds.
 * Each test builds a floating-mode main form, clicks menu items, fills in dialog controls and
 * presses their buttons. Non-modal dialogs are found in Application.OpenForms and handled
 * directly. Modal ones are answered from a timer inside Answering. Engine state is reached by
 * reflection: a scene handler's native pointer is looked up in a static address table, and the
 * object found there is read through its private fields. The constructor snapshots three user
 * files and the open forms, and Dispose restores both, so every test instance cleans up after
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using daltaRio;
using ViewerGUIDotNet;
using Xunit;

namespace Tests
{
    // The settings, collision, visibility, tool and help menus of the main form, answered through
    // the dialogs' own controls; what the engine holds is read back afterwards.
    public class ViewerToolTests : IDisposable
    {
        /// <summary>
        /// The per-user application-data folder for this version; the config, licence and prefab
        /// paths used below are all joined to it.
        /// </summary>
        static readonly string LocalUserDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BIMXplorer/" + BIMXGlobalsDotNet.BIMX_VERSION_STR;
        /// <summary>
        /// Maps each full path to its bytes as found at construction, or to null when the file did
        /// not exist; Dispose reads null as "delete".
        /// </summary>
        readonly Dictionary<string, byte[]> userFiles = new Dictionary<string, byte[]>();
        /// <summary>
        /// Field initializers run on construction, so forms already open before the test are kept
        /// out of Dispose's cleanup.
        /// </summary>
        readonly List<Form> openBefore = Application.OpenForms.Cast<Form>().ToList();

        // The files the jobs write into the user's folder are put back as they were, and the windows
        // they open are closed.
        public ViewerToolTests()
        {
            // The files the settings, texture-path and licence jobs write, so each must be put
            // back.
            foreach (string file in new[] { "config/engine_settings.txt", "config/TexturePaths.ini", "license/ShowLicenseDialog.txt" })
            {
                string path = Path.Combine(LocalUserDir, file);
                // A missing file is recorded as null rather than skipped, so a file the test
                // creates is removed again.
                userFiles[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public void Dispose()
        {
            // ToList copies the new forms first, because disposing a form changes
            // Application.OpenForms while it is being enumerated.
            Application.OpenForms.Cast<Form>().Except(openBefore).ToList().ForEach(f => f.Dispose());
            foreach (KeyValuePair<string, byte[]> file in userFiles)
            {
                if (file.Value == null)
                {
                    // The file was absent before the test, so whatever the test wrote is removed.
                    File.Delete(file.Key);
                }
                else
                {
                    // Restores the exact bytes read at construction.
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
        }

        ViewerGUIMainForm NewForm()
        {
            // Every test, and every "next start" inside a test, uses the floating application
            // mode.
            return GuiTests.CreateMainForm(BIMXPLORER_APPLICATION_MODE.BIMX_FLOATING);
        }

        /// <summary>
        /// Menu and item texts are passed with their '&amp;' mnemonic markers, for example
        /// "&amp;Settings".
        /// </summary>
        static void Click(ViewerGUIMainForm form, string menu, string item)
        {
            GuiTests.Item(form, menu, item).PerformClick();
        }

        static T Opened<T>() where T : Form
        {
            // Enumerable.Last takes the most recently listed instance when a dialog type was
            // opened again, and throws if none is open.
            return Application.OpenForms.OfType<T>().Last();
        }

        static void Press(Form form, string button)
        {
            Helpers.Find<Button>(form, button).PerformClick();
        }

        // Types into a text box and leaves it; the dialogs take a value when its box loses focus.
        static void Type(Form form, string box, string text)
        {
            // Setting Text alone does not commit the value, because the dialog reads it on Leave.
            TextBox textBox = Helpers.Find<TextBox>(form, box);
            textBox.Text = text;
            // OnLeave is protected on Control, so it is invoked through reflection; this raises
            // Leave without moving focus, which a test form may not hold.
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(textBox, new object[] { EventArgs.Empty });
        }

        // Types into a text box and presses Enter, which clicks the accept button while the box keeps focus.
        static void TypeAndAccept(Form form, string box, string text)
        {
            TextBox textBox = Helpers.Find<TextBox>(form, box);
            // The box keeps focus, so the value reaches the dialog through its accept-button
            // handler rather than through Leave.
            textBox.Focus();
            textBox.Text = text;
            ((Button)form.AcceptButton).PerformClick();
        }

        // Runs the action while a timer hands each modal window it opens, in turn, to the next answer;
        // a window beyond those is closed and named in the failure.
        static void Answering(Action action, params Action<Form>[] answers)
        {
            // Forms open before the action are marked as seen, so only windows the action opens
            // are answered.
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            // One label per modal window handled, in the order they appeared; its count is checked
            // against the answers.
            var windows = new List<string>();
            // A Windows Forms timer ticks on the UI message loop, and ShowDialog runs a nested
            // loop, so ticks keep firing while the action is blocked inside a modal dialog.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Picks the first visible modal form not yet handled; a tick that finds none
                    // does nothing.
                    Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                    if (modal != null)
                    {
                        // Marked before answering, so a window that is still closing is not
                        // answered twice on a later tick.
                        seen.Add(modal);
                        // After this Add, Count is the 1-based position of the window: with two
                        // answers, the third window gets Close instead.
                        windows.Add(modal.GetType().Name + " " + modal.Text);
                        (windows.Count <= answers.Length ? answers[windows.Count - 1] : f => f.Close())(modal);
                    }
                };
                // Started before the action, because the action does not return until its modal
                // windows close.
                timer.Start();
                // Runs synchronously; any exception it throws propagates after the timer is
                // disposed.
                action();
            }
            // Fails when fewer windows opened than answers were given, and also when extra windows
            // had to be closed.
            Assert.Equal(answers.Length, windows.Count);
        }

        static Action<Form> Button(string text)
        {
            // Looks only at the form's direct child buttons and strips '&', so "Yes" matches
            // "&Yes"; First throws if no button matches.
            return form => form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        // Answers Mono's file, folder or colour dialog with a choice.
        static Action<Form> Choose(object choice)
        {
            // The choice is cast to string for file and folder dialogs and unboxed to Color for
            // the colour dialog.
            return form =>
            {
                // The visible form keeps the dialog component in an "owner" field; Field walks
                // base classes to find it.
                object dialog = Field(form, "owner");
                if (dialog is FileDialog)
                {
                    ((ComboBox)Field(dialog, "fileNameComboBox")).Text = (string)choice;
                    // The click is posted with BeginInvoke, so it runs after this tick handler
                    // returns rather than inside it.
                    form.BeginInvoke((Action)((Button)Field(dialog, "openSaveButton")).PerformClick);
                }
                else if (dialog is FolderBrowserDialog)
                {
                    ((FolderBrowserDialog)dialog).SelectedPath = (string)choice;
                    // Setting DialogResult on a modal form ends its ShowDialog with OK.
                    form.DialogResult = DialogResult.OK;
                }
                else
                {
                    ((ColorDialog)dialog).Color = (Color)choice;
                    ((Button)Field(dialog, "okButton")).PerformClick();
                }
            };
        }

        static object Field(object o, string name)
        {
            // GetField with NonPublic does not return private fields declared on base classes,
            // hence the walk up BaseType.
            for (Type type = o.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return field.GetValue(o);
                }
            }
            // Reached only when no class in the chain declares the name, so a renamed field fails
            // loudly.
            throw new MissingFieldException(o.GetType().Name, name);
        }

        // The engine stand-in's object at a native address, the scene handler's engine and a value it keeps by name.
        static object Native(IntPtr address)
        {
            // The type is looked up by name in the scene handler's assembly; its private static
            // addressTable maps native addresses to objects.
            Type nativeObject = typeof(SceneHandlerDotNET).Assembly.GetType("grxCore.NativeObject");
            object table = nativeObject.GetField("addressTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Reflection writes the out parameter of TryGetValue back into slot 1 of this array;
            // it is left null when the address is not in the table.
            object[] found = { address, null };
            table.GetType().GetMethod("TryGetValue").Invoke(table, found);
            return found[1];
        }

        /// <summary>
        /// unsafe because getNativeDatabase returns a pointer, which is cast to IntPtr for the
        /// table lookup.
        /// </summary>
        static unsafe object Engine(SceneHandlerDotNET sh)
        {
            return Field(Native((IntPtr)sh.getDatabase().getNativeDatabase()), "Engine");
        }

        static object State(SceneHandlerDotNET sh, string name)
        {
            // A missing key leaves value null, so tests can assert that a setting was removed, as
            // the section-plane reset does.
            object value;
            ((Dictionary<string, object>)Field(Engine(sh), "Settings")).TryGetValue(name, out value);
            return value;
        }

        // The objects with a collision mesh: name/mesh style.
        static IEnumerable<string> CollisionMeshes(SceneHandlerDotNET sh)
        {
            // Keys are scene nodes and values are the mesh styles.
            IDictionary meshes = (IDictionary)Field(Engine(sh), "CollisionMeshes");
            // Each entry becomes Name + "/" + style, for example "Test instance 0/0"; sorting
            // makes assertions independent of dictionary order.
            return meshes.Keys.Cast<object>().Select(node => Field(node, "Name") + "/" + meshes[node]).OrderBy(m => m);
        }

        static unsafe object Prototype(PrototypeDotNET prototype)
        {
            // Same address-table lookup as Engine, keyed by the prototype's native pointer.
            return Native((IntPtr)prototype.getNativePrototype());
        }

        static unsafe object Instance(InstanceDotNET instance)
        {
            // Same lookup for an instance; the tests read its Matrix field.
            return Native((IntPtr)instance.getNativeInstance());
        }

        static float[] Normals(PrototypeDotNET prototype)
        {
            // Follows Content, Geom and Renderables, and reads only the first renderable's mesh.
            object renderable = ((IList)Field(Field(Field(Prototype(prototype), "Content"), "Geom"), "Renderables"))[0];
            // ToArray copies the normals, so a snapshot stays fixed when the engine later changes
            // the mesh.
            return ((List<float>)Field(Field(renderable, "Mesh"), "Normals")).ToArray();
        }

        // Each settings dialog shows the engine's values and writes the user's changes, which
        // the next scene handler reads back; Cancel puts the shown values back.
        [Fact]
        public void SettingsDialogsWriteWhatTheNextSceneHandlerReads()
        {
            // Each NewForm builds its own scene handler, which reads the user files at start.
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            // The initial SSAO value is read first, so the test flips it whatever the stored
            // setting was.
            bool ssao = sh.getSSAOEnabled();
            // The folder has no trailing '/'; the same string is chosen in the folder dialog and
            // then looked for in the list at the end.
            string textureFolder = Path.GetTempPath().TrimEnd('/');

            Click(form, "&Settings", "&Graphics Settings...");
            Helpers.Find<CheckBox>(Opened<GraphicsSettingsDialog>(), "checkBox_SSAO").Checked = !ssao;
            // OK applies the flipped SSAO value; sky is read only afterwards, as the baseline for
            // the cancelled change.
            Press(Opened<GraphicsSettingsDialog>(), "button_OK");
            bool sky = sh.getSkyEnabled();
            Click(form, "&Settings", "&Graphics Settings...");
            Assert.Equal(!ssao, Helpers.Find<CheckBox>(Opened<GraphicsSettingsDialog>(), "checkBox_SSAO").Checked);
            Helpers.Find<CheckBox>(Opened<GraphicsSettingsDialog>(), "checkBox_Sky").Checked = !sky;
            Helpers.Find<CheckBox>(Opened<GraphicsSettingsDialog>(), "checkBox_SSAO").Checked = ssao;
            // Both the sky and SSAO changes are cancelled; the engine must still hold the values
            // applied by the first OK.
            Press(Opened<GraphicsSettingsDialog>(), "button_Cancel");
            Assert.Equal(new[] { !ssao, sky }, new[] { sh.getSSAOEnabled(), sh.getSkyEnabled() });

            Click(form, "&Settings", "&Camera Settings...");
            // FOV is committed through Leave and eye height through Enter; both are checked on the
            // next scene handler.
            Type(Opened<CameraDialog>(), "textBox_FOV", "55");
            TypeAndAccept(Opened<CameraDialog>(), "text_EyeHeight", "1.5");

            Click(form, "&Settings", "&VR Settings...");
            Helpers.Find<CheckBox>(Opened<VRSettingsDialog>(), "checkBox_OptimalResolution").Checked = false;
            Press(Opened<VRSettingsDialog>(), "button_OK");

            Click(form, "&Settings", "&Sunlight Settings...");
            // 500 is typed as the azimuth; the assertion after OK expects it to arrive as 360.
            Type(Opened<SunLightDialog>(), "textBox_Azimuth", "500");
            Type(Opened<SunLightDialog>(), "textBox_Elevation", "30");
            // The colour button opens a modal colour dialog answered with pure red; 255 in each
            // channel reads back as 1f.
            Answering(() => Press(Opened<SunLightDialog>(), "button_HorizonColor"), Choose(Color.FromArgb(255, 0, 0)));
            Press(Opened<SunLightDialog>(), "button_OK");
            Assert.Equal(new[] { 360f, 30f }, new[] { sh.getSunAzimuth(), sh.getSunAltitude() });
            Assert.Equal(new[] { 1f, 0, 0 }, new[] { sh.getHorizonColor()._X, sh.getHorizonColor()._Y, sh.getHorizonColor()._Z });

            Click(form, "&Settings", "&Texture Paths...");
            // Add opens a folder browser, answered with the temp folder.
            Answering(() => Press(Opened<TexturePathsDialog>(), "button_Add"), Choose(textureFolder));
            Press(Opened<TexturePathsDialog>(), "button_OK");

            Click(form, "&Settings", "&Renderer Settings...");
            Helpers.Find<CheckBox>(Opened<RendererSettingsDialog>(), "checkBox_GpuRenderer").Checked = true;
            Type(Opened<RendererSettingsDialog>(), "textBox_MaxNumDrawCalls", "512");
            Press(Opened<RendererSettingsDialog>(), "button_OK");

            // Shadows need the GPU renderer, now chosen.
            Click(form, "&Settings", "&Shadow Settings...");
            // The later assertions expect HQ to read back as EVSM and resolution index 0 as a 512
            // shadow map.
            Helpers.Find<RadioButton>(Opened<ShadowsDialog>(), "radioButton_SunlightShadows").Checked = true;
            Helpers.Find<RadioButton>(Opened<ShadowsDialog>(), "radioButton_HQ").Checked = true;
            Helpers.Find<ComboBox>(Opened<ShadowsDialog>(), "comboBox_Resolution").SelectedIndex = 0;
            Type(Opened<ShadowsDialog>(), "textBox_NearRange", "0.5");
            Press(Opened<ShadowsDialog>(), "button_OK");
            Click(form, "&Settings", "&Shadow Settings...");
            // Reopening shows HQ still chosen; Cancel must not undo the applied shadow settings.
            Assert.True(Helpers.Find<RadioButton>(Opened<ShadowsDialog>(), "radioButton_HQ").Checked);
            Press(Opened<ShadowsDialog>(), "button_Cancel");
            Assert.True(sh.getUseEVSM());

            Click(form, "&Settings", "&Advanced Settings...");
            Type(Opened<AdvancedSettingsDialog>(), "textBox_EdgeCalcMaxVerts", "1234");
            // Index 2 is expected back from getWhisperModel as 2.
            Helpers.Find<ComboBox>(Opened<AdvancedSettingsDialog>(), "Language_STT_comboBox").SelectedIndex = 2;
            Press(Opened<AdvancedSettingsDialog>(), "button_OK");

            // A fresh form starts a new scene handler, which must read everything the dialogs
            // wrote; that is why the constructor backs up the user files.
            SceneHandlerDotNET next = NewForm()._sceneHandlerDotNET;
            Assert.Equal(!ssao, next.getSSAOEnabled());
            // The near plane is not set in this test and is checked to stay at 0.1.
            Assert.Equal(new[] { 55f, 1.5f, 0.1f }, new[] { next.getFloatVariableByName("CAM_FOV"), next.getFloatVariableByName("CAM_EYE_HEIGHT"), next.getFloatVariableByName("CAM_NEAR_PLANE") });
            Assert.Equal(false, State(next, "vrUseOptimalResolution"));
            Assert.True(next.getTryToUseGpuRenderer());
            Assert.Equal(512, next.getMaxNumDrawCallsPerSSBO());
            Assert.Equal(512, next.getShadowMapSize());
            Assert.Equal(0.5f, next.getShadowNearRange());
            Assert.Equal(1234, next.getIntEnvVarByName("EdgeCalcMaxVerts"));
            Assert.Equal(2, next.getWhisperModel());
            Click(form, "&Settings", "&Texture Paths...");
            // The reopened dialog stays open, and Dispose closes it.
            Assert.Contains(textureFolder, Helpers.Find<ListBox>(Opened<TexturePathsDialog>(), "listBox_Paths").Items.Cast<string>());
        }

        // On the cube of Setup Simple Scene, selected: collision meshes for the selection
        // and the scene, hide and unhide, the selection mode, and normals fixed and flipped.
        [Fact]
        public void CollisionVisibilitySelectModeAndNormalsActOnTheScene()
        {
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            // Setup Simple Scene gives a single cube prototype, and its first instance is used
            // throughout.
            Click(form, "&Help", "&Setup Simple Scene");
            PrototypeDotNET cube = sh.getDatabase().getPrototypeAt(0);
            InstanceDotNET instance = cube.getInstanceReferenceAt(0);
            // The "For Selection" menu items act only on this selected instance.
            instance.setAsSelected(true);

            // The modal options dialog is answered with a convex mesh, which reads back as style
            // 1.
            Answering(() => Click(form, "&Collision", "&Generate Collision Mesh For Selection"), f => { Helpers.Find<RadioButton>(f, "radioButton_ConvexMesh").Checked = true; Press(f, "button_OK"); });
            Assert.Equal(new[] { instance.getName() + "/1" }, CollisionMeshes(sh));
            Click(form, "&Collision", "&Clear Collision Mesh For Selection");
            Assert.Empty(CollisionMeshes(sh));
            Answering(() => Click(form, "&Collision", "&Generate Collision Meshes (Everything)"), Button("Yes"));
            // "Everything" gives the instance and the cube's prototype style 0 each, listed in
            // sorted order.
            Assert.Equal(new[] { instance.getName() + "/0", cube.getName() + "/0" }, CollisionMeshes(sh));
            Answering(() => Click(form, "&Collision", "&Clear All Collision Meshes"), Button("Yes"));
            Assert.Empty(CollisionMeshes(sh));
            Click(form, "&Collision", "&Toggle Collision ON/OFF (c)");
            // The collision toggle starts from off, so one click reads back as true.
            Assert.Equal(true, State(sh, "state.collision"));

            Click(form, "&Visibility", "&Hide Selected Objects (h)");
            Assert.False(instance.isVisible());
            Click(form, "&Visibility", "&Unhide All Objects (u)");
            Assert.True(instance.isVisible());

            Click(form, "&Select Mode", "&Face");
            // Face reads back as 2 and Triangle as 1, and the Triangle item shows a check.
            Assert.Equal(2, State(sh, "state.selectionMode"));
            Click(form, "&Select Mode", "&Triangle");
            Assert.Equal(1, State(sh, "state.selectionMode"));
            Assert.True(GuiTests.Item(form, "&Select Mode", "&Triangle").Checked);

            Click(form, "&Geometry", "&Fix Normals On Selected Objects (for IFC geometry)");
            // Snapshot of the fixed normals; the cube is expected to have 24 floats.
            float[] normals = Normals(cube);
            Assert.Equal(24, normals.Length);
            Click(form, "&Geometry", "&Flip Normals On Selection");
            // Flipping negates every component.
            Assert.Equal(normals.Select(n => -n), Normals(cube));
            // The triangles were turned too, so normals fixed from them keep pointing the new way.
            Answering(() => Click(form, "&Geometry", "&Fix Normals On All Objects (for IFC geometry)"), Button("Yes"));
            Assert.Equal(normals.Select(n => -n), Normals(cube));
        }

        // The link's check boxes show and hide its instance, and its menu sets and removes an override
        // colour, goes to it, gives it collision meshes and deletes it.
        [Fact]
        public void SubmodelVisibilityActsOnTheLink()
        {
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            // The scene is saved to this temp file and loaded back as a link, giving a second copy
            // of the cube.
            string linkFile = Path.Combine(Path.GetTempPath(), "ViewerToolTests_link.bmx");
            Click(form, "&Help", "&Setup Simple Scene");
            sh.saveBinaryFile(linkFile, false);
            sh.loadBinaryFile_New(linkFile, true, true, false);
            DatabaseDotNET db = sh.getDatabase();
            // The link is taken to be the prototype added last.
            PrototypeDotNET link = db.getPrototypeAt(db.getNumberOfPrototypes() - 1);
            InstanceDotNET instance = link.getInstanceReferenceAt(0);
            string linkName = link.getName();
            // The camera is moved away first, so going to the link visibly moves it.
            sh.setCameraPosition(9, 9, 9);

            Click(form, "&Visibility", "&Submodel Visibility...");
            Form dialog = Opened<LinkVisibilityDialog>();
            TreeView tree = Helpers.Find<TreeView>(dialog, "treeView1");
            // Single throws unless exactly one top-level node carries the link's name.
            TreeNode linkNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == linkName);
            Assert.True(linkNode.Checked && linkNode.Nodes[0].Checked);
            tree.SelectedNode = linkNode.Nodes[0];
            // Space is sent through the tree's protected OnKeyDown on the selected child node; the
            // instance must then be hidden.
            typeof(TreeView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new KeyEventArgs(Keys.Space) });
            Assert.False(instance.isVisible());

            tree.SelectedNode = linkNode;
            // Items are used by position: colour, remove colour, go to, collision meshes, delete.
            Menu.MenuItemCollection menu = ((ContextMenu)Field(dialog, "_mnuContextMenu")).MenuItems;
            Answering(() => menu[0].PerformClick(), Choose(Color.FromArgb(0, 0, 255)));
            // Pure blue becomes the RGBA override colour 0, 0, 1, 1.
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, (float[])Field(Prototype(link), "OverrideColor"));
            menu[1].PerformClick();
            Assert.Null(Field(Prototype(link), "OverrideColor"));
            menu[2].PerformClick();
            float[] camera = (float[])Field(Engine(sh), "Camera");
            float[] matrix = (float[])Field(Instance(instance), "Matrix");
            // The camera's first three values must equal elements 12 to 14 of the instance matrix.
            Assert.Equal(matrix.Skip(12).Take(3), camera.Take(3));
            Answering(() => menu[3].PerformClick(), f => { Helpers.Find<RadioButton>(f, "radioButton_0").Checked = true; Press(f, "button_OK"); });
            // The link's copy of the cube, not the scene's own.
            Assert.Equal(new[] { "Test instance 0/0" }, CollisionMeshes(sh));
            int prototypes = db.getNumberOfPrototypes();
            Answering(() => menu[4].PerformClick(), Button("Yes"));
            // Deleting removes exactly one prototype and the link's node from the open tree.
            Assert.Equal(prototypes - 1, db.getNumberOfPrototypes());
            Assert.DoesNotContain(linkName, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            File.Delete(linkFile);
        }

        // The storeys of a loaded IFC file are listed, a storey places the section plane at its
        // elevation and Reset removes it; the floors-and-stairs collision meshes go to the slab alone.
        [Fact]
        public void SectioningByStoreyAndCollisionByCategoryOnAnIfcModel()
        {
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            // Renderer settings are written before the IFC model is loaded.
            sh.writeRendererSettings(true, false, false, 1024);
            form.loadFileFromArgs(GuiTests.DataFile("model_ifc4.ifc"));

            Click(form, "&Visibility", "&Sectioning...");
            Form dialog = Opened<SectioningDialog>();
            // Opening the dialog switches the engine into define-section-plane mode, and closing
            // it switches it back.
            Assert.Equal(true, State(sh, "state.defineSectionPlaneMode"));
            // Items are reduced to file names first, so the combo box may hold full paths.
            Assert.Equal(new[] { "model_ifc4.ifc" }, Helpers.Find<ComboBox>(dialog, "comboBox_File").Items.Cast<string>().Select(Path.GetFileName));
            Assert.Equal(new[] { "Ground Floor", "First Floor" }, Helpers.Find<ComboBox>(dialog, "comboBox_Storey").Items.Cast<string>());
            Helpers.Find<ComboBox>(dialog, "comboBox_Storey").SelectedIndex = 1;
            Press(dialog, "button_SetStorey");
            // Index 1 is "First Floor"; the elevation must equal 4.2 to three decimal places.
            Assert.Equal(3f + 1.2f, (float)State(sh, "state.sectionPlane.0.elevation"), 3);
            Press(dialog, "button_Reset");
            // Reset removes the setting itself, so State returns null.
            Assert.Null(State(sh, "state.sectionPlane.0.elevation"));
            dialog.Close();
            Assert.Equal(false, State(sh, "state.defineSectionPlaneMode"));

            // The prompt is answered No, yet meshes are still expected, and each must belong to
            // the slab with style 0.
            Answering(() => Click(form, "&Collision", "&Generate Collision Meshes (Floors|Stairs)"), Button("No"));
            Assert.NotEmpty(CollisionMeshes(sh));
            Assert.All(CollisionMeshes(sh), m => Assert.Equal("Slab/0", m));
        }

        // The measuring snap settings and the markup settings reach the engine as the user
        // sets them; Next and Undo add and take back markups, and the Remove items clear them.
        [Fact]
        public void MeasureAndMarkupSettingsReachTheEngine()
        {
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;

            Click(form, "&Information", "&Measure Distance...");
            Form measure = Opened<MeasureDialog>();
            Assert.Equal(true, State(sh, "state.measureDistanceMode"));
            Helpers.Find<CheckBox>(measure, "checkBox_VertexSnap").Checked = false;
            Helpers.Find<RadioButton>(measure, "radioButton_ForceCenter").Checked = true;
            // The radius reaches the engine on Leave, with no OK button involved.
            Type(measure, "textBox_Radius", "0.25");
            Assert.Equal(0.25f, State(sh, "state.snapRadius"));
            Assert.Equal(new[] { 0f, 1, 1, 0, 1, 1 }, (float[])State(sh, "state.snapFlags"));
            // Closing the dialog ends measure-distance mode.
            measure.Close();
            Assert.Equal(false, State(sh, "state.measureDistanceMode"));

            Click(form, "&Markups and BCF", "&Create Markup...");
            Form markup = Opened<MarkupDialog>();
            Assert.Equal(true, State(sh, "state.createMarkupMode"));
            Type(markup, "textBox_Radius", "0.05");
            Helpers.Find<RadioButton>(markup, "radioButton_Intersection").Checked = true;
            // Green becomes 0, 1, 0; xUnit compares the nested float array element by element.
            Answering(() => Press(markup, "button_MarkupColor"), Choose(Color.FromArgb(0, 255, 0)));
            Assert.Equal(new object[] { 0.05f, false, true, new[] { 0f, 1, 0 } },
                new[] { State(sh, "state.markupPenRadius"), State(sh, "state.markupOnPlane"), State(sh, "state.markupOnIntersection"), State(sh, "state.markupColor") });
            Press(markup, "button_Next");
            Press(markup, "button_Next");
            Press(markup, "button_Undo");
            // Two Next presses followed by one Undo leave one markup.
            Assert.Equal(1, State(sh, "state.markupCount"));
            Click(form, "&Markups and BCF", "&Remove all Markups");
            Assert.Equal(0, State(sh, "state.markupCount"));
            Click(form, "&Markups and BCF", "&Remove all 3D-labels");
            Assert.Equal(0, State(sh, "state.labelCount"));
        }

        // The test scenes, "create prefab" saving the selection as a prefab file, a vicode command
        // on that file, going to a coordinate, the in-memory log, and the licence flag for the next start.
        [Fact]
        public void HelpMenuCommandsReachTheEngine()
        {
            ViewerGUIMainForm form = NewForm();
            SceneHandlerDotNET sh = form._sceneHandlerDotNET;
            Click(form, "&Help", "&Setup Simple Scene");
            // The simple scene puts one child under the root group.
            Assert.Equal(1, sh.getDatabase().getOrCreateRootGroup().getNumberOfChildren());
            // Setup Test Scene opens a modal options dialog whose values are committed on Leave
            // before OK.
            Answering(() => Click(form, "&Help", "&Setup Test Scene"), f => { Type(f, "textBox_FOV", "5"); Type(f, "textBox_Near", "2"); Press(f, "button_OK"); });
            Assert.Equal(2, sh.getDatabase().getNumberOfPrototypes());
            Assert.Equal(5, sh.getDatabase().getOrCreateRootGroup().getNumberOfChildren());

            InstanceDotNET selected = sh.getDatabase().getPrototypeAt(1).getInstanceReferenceAt(0);
            string selectedName = selected.getName();
            selected.setAsSelected(true);
            // Files present before are listed, so the prefab just written is found by difference;
            // Single requires exactly one new file.
            string prefabs = Path.Combine(LocalUserDir, "prefabs_export");
            Directory.CreateDirectory(prefabs);
            string[] before = Directory.GetFiles(prefabs);
            // The command dialog enters create-prefab mode and leaves a non-modal
            // CreatePrefabDialog open.
            Answering(() => Click(form, "&Help", "&Run command..."), f => { Helpers.Find<TextBox>(f, "textBox_Command").Text = "create prefab"; Press(f, "button_OK"); });
            Assert.Equal(true, State(sh, "state.createPrefabMode"));
            Press(Opened<CreatePrefabDialog>(), "button_Save");
            string prefab = Path.Combine(Path.GetTempPath(), "ViewerToolTests_prefab.grz");
            File.Copy(Directory.GetFiles(prefabs).Except(before).Single(), prefab, true);
            // The prefab is copied to the temp folder, then removed from the user's export folder.
            File.Delete(Directory.GetFiles(prefabs).Except(before).Single());

            // "vicode fix normals" opens the chosen .grz files, fixes their normals and saves them.
            Answering(() => Click(form, "&Help", "&Run command..."), f => { Helpers.Find<TextBox>(f, "textBox_Command").Text = "vicode fix normals"; Press(f, "button_OK"); }, Choose(prefab));
            SceneHandlerDotNET opened = NewForm()._sceneHandlerDotNET;
            // A separate form loads the fixed file, so the first form's scene stays unchanged.
            opened.loadBinaryFile(prefab);
            File.Delete(prefab);
            Assert.Equal(selectedName, opened.getDatabase().getOrCreateRootGroup().getChildAsInstanceAt(0).getName());
            // The prefab holds only the selected instance, under its original name.
            Assert.Equal(1, opened.getDatabase().getOrCreateRootGroup().getNumberOfChildren());
            Assert.Equal(24, Normals(opened.getDatabase().getPrototypeAt(1)).Length);

            Click(form, "&Help", "&Go to coordinate...");
            Type(Opened<CameraPositionDialog>(), "textBox_X", "1");
            Type(Opened<CameraPositionDialog>(), "textBox_Y", "2");
            Type(Opened<CameraPositionDialog>(), "textBox_Z", "3");
            Press(Opened<CameraPositionDialog>(), "button_Go");
            // Go moves the camera to exactly the typed coordinates.
            Assert.Equal(new[] { 1f, 2, 3 }, ((float[])Field(Engine(sh), "Camera")).Take(3));

            string log = null;
            // The log text is read inside the answer, before OK closes the dialog.
            Answering(() => Click(form, "&Help", "&Show in-memory log..."), f => { log = Helpers.Find<TextBox>(f, "textBox_Description").Text; Press(f, "button_OK"); });
            Assert.Contains("RunCommand_Click", log);
            // Both handlers that ran in this test must appear in the log.
            Assert.Contains("ShowInMemoryLog_Click", log);

            Answering(() => Click(form, "&Help", "&License Options Dialog"), Button("Yes"));
            // Yes writes the licence flag file that the constructor backed up.
            Assert.Contains("ShowLicenseDialogOnNextStart=1", File.ReadAllLines(Path.Combine(LocalUserDir, "license", "ShowLicenseDialog.txt")));
        }
    }
}
