/*
 * Lets the user edit a fixed set of scene-handler settings: section outline on/off, offsets and
 * width, edge calculation on/off and vertex limits, mesh splitting on/off with its vertex limit,
 * and the speech-to-text model index. The constructor reads each value from SceneHandlerDotNET
 * into an *_original and a *_current field, fills the controls, and only then attaches the event
 * handlers. From then on, every accepted edit updates its *_current field and is pushed to the
 * scene handler at once, so the viewer changes while the dialog is still open. OK saves the live
 * values to the settings file, Cancel writes the originals back, and Defaults applies fixed values
 * live without saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;
using ViewerXbimInterface;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// The dialog has no local copy that waits for OK. The scene handler holds the live state, and
    /// the two field sets only track what to show and what to roll back to.
    /// </summary>
    public class AdvancedSettingsDialog : Form
    {
        /// <summary>
        /// All control fields are null until InitializeComponent assigns them, so nothing may touch
        /// a control before that call in the constructor.
        /// </summary>
        private Button button_Cancel;
        private Button button_OK;
        private TextBox textBox_SectionOutlineOffset1;
        private TextBox textBox_SectionOutlineOffset2;
        private TextBox textBox_SectionOutlineWidth;
        private Label label_SectionOutlineOffset1;
        private Label label_SectionOutlineOffset2;
        private Label label_SectionOutlineWidth;
        private TextBox textBox_EdgeCalcMaxVerts;
        private Label label_EdgeCalcMaxVerts;
        private TextBox textBox_EdgeCalcMaxVertsWithFaceInfo;
        private Label label_EdgeCalcMaxVertsWithFaceInfo;

        /// <summary>
        /// Every read and write goes straight to this shared handler. Dispose does not touch it, so
        /// it outlives the dialog.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// The *_original fields are assigned only in the constructor and never change afterwards.
        /// That makes them a stable rollback point for Cancel, even after Defaults has run.
        /// </summary>
        private bool RenderSectionOutlines_original;
        private float SectionOutlineOffset1_original;
        private float SectionOutlineOffset2_original;
        private float SectionOutlineWidth_original;
        private bool BuildEdgeList_original;
        private int EdgeCalcMaxVerts_original;
        private int EdgeCalcMaxFaces_original;
        private int EdgeCalcMeanVertsPerFace_original;
        private int EdgeCalcMaxVertsPerFace_original;
        private int EdgeCalcMaxVertsWithFaceInfo_original;
        private bool SplitMeshes_original;
        private int MaxVerticesWithSplit_original;
        private int Language_STT_original;
        /// <summary>
        /// Updated by LanguageSelectionChanged whenever the combo box index changes. Cancel
        /// compares it with Language_STT_original to decide whether the model needs resetting.
        /// </summary>
        private int Language_STT_current;

        /// <summary>
        /// A *_current field changes only after a successful parse, a checkbox change or Defaults.
        /// Rejected text never reaches it, so it always holds the last value sent to the scene
        /// handler.
        /// </summary>
        private bool RenderSectionOutlines_current;
        private float SectionOutlineOffset1_current;
        private float SectionOutlineOffset2_current;
        private float SectionOutlineWidth_current;
        private bool BuildEdgeList_current;
        private int EdgeCalcMaxVerts_current;
        private int EdgeCalcMaxFaces_current;
        private int EdgeCalcMeanVertsPerFace_current;
        private int EdgeCalcMaxVertsPerFace_current;
        private int EdgeCalcMaxVertsWithFaceInfo_current;
        private bool SplitMeshes_current;
        private int MaxVerticesWithSplit_current;

        private CheckBox checkBox_RenderSectionOutlines;
        private Label label_Threshold;
        private CheckBox checkBox_BuildEdgeList;
        private Button button_Defaults;
        private CheckBox checkBox_SplitMeshes;
        private TextBox textBox_MaxVerticesWithSplit;
        private Label label_MaxVerticesWithSplit;
        private Label Language_STT_label;
        private ComboBox Language_STT_comboBox;

        /// <summary>
        /// theSceneHandler is dereferenced right after InitializeComponent, so a null argument
        /// throws at the first read.
        /// </summary>
        public AdvancedSettingsDialog(SceneHandlerDotNET theSceneHandler)
        {
            // Must come first, because the reads below lead into transferCurrentValuesToControls,
            // which writes to the controls this call creates.
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;


            // Each setting is read twice in effect: once into an *_original field kept for Cancel,
            // and once into a *_current field edited by the controls.
            RenderSectionOutlines_original = _sceneHandlerDotNET.getBoolEnvVarByName("RenderSectionOutlines");
            RenderSectionOutlines_current = RenderSectionOutlines_original;

            // These string names are the only link to the scene handler. The same strings are
            // repeated in Cancel, Defaults and each handler, and all copies must match for a value
            // to round-trip.
            SectionOutlineOffset1_original = _sceneHandlerDotNET.getFloatEnvVarByName("SectionOutlineOffset1");
            SectionOutlineOffset2_original = _sceneHandlerDotNET.getFloatEnvVarByName("SectionOutlineOffset2");
            SectionOutlineWidth_original = _sceneHandlerDotNET.getFloatEnvVarByName("SectionOutlineWidth");;

            SectionOutlineOffset1_current = SectionOutlineOffset1_original;
            SectionOutlineOffset2_current = SectionOutlineOffset2_original;
            SectionOutlineWidth_current = SectionOutlineWidth_original;

            // The speech-to-text language is stored as an index and shown as the combo box
            // SelectedIndex. It must stay within the four items: English, Swedish, International,
            // Custom.
            Language_STT_original = _sceneHandlerDotNET.getWhisperModel();
            Language_STT_current = Language_STT_original;

            BuildEdgeList_original = _sceneHandlerDotNET.getBoolEnvVarByName("BuildEdgeList");
            BuildEdgeList_current = BuildEdgeList_original;

            EdgeCalcMaxVerts_original = _sceneHandlerDotNET.getIntEnvVarByName("EdgeCalcMaxVerts");
            EdgeCalcMaxFaces_original = _sceneHandlerDotNET.getIntEnvVarByName("EdgeCalcMaxFaces");
            EdgeCalcMeanVertsPerFace_original = _sceneHandlerDotNET.getIntEnvVarByName("EdgeCalcMeanVertsPerFace");
            EdgeCalcMaxVertsPerFace_original = _sceneHandlerDotNET.getIntEnvVarByName("EdgeCalcMaxVertsPerFace");
            EdgeCalcMaxVertsWithFaceInfo_original = _sceneHandlerDotNET.getIntEnvVarByName("EdgeCalcMaxVertsWithFaceInfo");

            EdgeCalcMaxVerts_current = EdgeCalcMaxVerts_original;
            EdgeCalcMaxFaces_current = EdgeCalcMaxFaces_original;
            EdgeCalcMeanVertsPerFace_current = EdgeCalcMeanVertsPerFace_original;
            EdgeCalcMaxVertsPerFace_current = EdgeCalcMaxVertsPerFace_original;
            EdgeCalcMaxVertsWithFaceInfo_current = EdgeCalcMaxVertsWithFaceInfo_original;

            // The field is named SplitMeshes, but the scene handler variable it maps to is
            // "SplitTriangularMeshes". Use the string name when adding new reads or writes.
            SplitMeshes_original = _sceneHandlerDotNET.getBoolEnvVarByName("SplitTriangularMeshes");
            SplitMeshes_current = SplitMeshes_original;

            // The field is named MaxVerticesWithSplit, but the scene handler variable it maps to
            // is "MaxVerticesPerIndividualMesh".
            MaxVerticesWithSplit_original = _sceneHandlerDotNET.getIntEnvVarByName("MaxVerticesPerIndividualMesh");
            MaxVerticesWithSplit_current = MaxVerticesWithSplit_original;

            // This runs before any event handler is attached, so filling the controls from the
            // loaded values does not echo writes back to the scene handler. Keep it ahead of the
            // subscriptions below.
            transferCurrentValuesToControls();

            // With AcceptButton and CancelButton set in InitializeComponent, Enter and Esc also go
            // through these two Click handlers.
            button_OK.Click += new EventHandler(OKButton_Click);
            button_Cancel.Click += new EventHandler(CancelButton_Click);
            button_Defaults.Click += new EventHandler(DefaultsButton_Click);

            textBox_SectionOutlineOffset1.Leave += new EventHandler(textBox_SectionOutlineOffset1_Leave);
            textBox_SectionOutlineOffset2.Leave += new EventHandler(textBox_SectionOutlineOffset2_Leave);
            textBox_SectionOutlineWidth.Leave += new EventHandler(textBox_SectionOutlineWidth_Leave);
            // The subscription comes after the initial SelectedIndex assignment, so opening the
            // dialog does not re-send the model that is already active.
            Language_STT_comboBox.SelectedIndexChanged += new EventHandler(LanguageSelectionChanged);

            // Parsing on Leave rather than on each keystroke lets partial text such as "-" or ""
            // exist while the user is typing.
            textBox_EdgeCalcMaxVerts.Leave += new EventHandler(textBox_EdgeCalcMaxVerts_Leave);
            textBox_EdgeCalcMaxVertsWithFaceInfo.Leave += new EventHandler(textBox_EdgeCalcMaxVertsWithFaceInfo_Leave);

            // CheckStateChanged is attached after the initial Checked values are set, so loading
            // the dialog writes nothing back.
            checkBox_RenderSectionOutlines.CheckStateChanged += new EventHandler(checkBox_RenderSectionOutlines_CheckStateChanged);
            checkBox_BuildEdgeList.CheckStateChanged += new EventHandler(checkBox_BuildEdgeList_CheckStateChanged);

            checkBox_SplitMeshes.CheckStateChanged += new EventHandler(checkBox_SplitMeshes_CheckStateChanged);
            textBox_MaxVerticesWithSplit.Leave += new EventHandler(textBox_MaxVerticesWithSplit_Leave);
        }

        /// <summary>
        /// Pushes the *_current fields into the controls. It is used at startup and after Defaults,
        /// and these fields are the source of truth for what the dialog shows.
        /// </summary>
        private void transferCurrentValuesToControls() 
        {
            // ToString uses the current culture, as does float.TryParse in the Leave handlers. A
            // shown value such as "0,001" in a comma-decimal culture therefore parses back
            // unchanged.
            textBox_SectionOutlineOffset1.Text = SectionOutlineOffset1_current.ToString();
            textBox_SectionOutlineOffset2.Text = SectionOutlineOffset2_current.ToString();
            textBox_SectionOutlineWidth.Text = SectionOutlineWidth_current.ToString();

            // Once the handlers are attached, assigning a different index here raises
            // SelectedIndexChanged and applies that model straight away.
            Language_STT_comboBox.SelectedIndex = Language_STT_current;

            textBox_EdgeCalcMaxVerts.Text = EdgeCalcMaxVerts_current.ToString();
            textBox_EdgeCalcMaxVertsWithFaceInfo.Text = EdgeCalcMaxVertsWithFaceInfo_current.ToString();

            // This is equivalent to assigning Checked directly. Once the handlers are attached,
            // assigning a value equal to the current state raises no event.
            if (RenderSectionOutlines_current)
            {
                checkBox_RenderSectionOutlines.Checked = true;
            }
            else
            {
                checkBox_RenderSectionOutlines.Checked = false;
            }
            if (BuildEdgeList_current)
            {
                checkBox_BuildEdgeList.Checked = true;
            }
            else
            {
                checkBox_BuildEdgeList.Checked = false;
            }
            if (SplitMeshes_current)
            {
                checkBox_SplitMeshes.Checked = true;
            }
            else
            {
                checkBox_SplitMeshes.Checked = false;
            }
            // This box stays enabled and editable whatever state checkBox_SplitMeshes is in, and
            // its value is applied either way.
            textBox_MaxVerticesWithSplit.Text = MaxVerticesWithSplit_current.ToString();
        }

        
        /// <summary>
        /// Child controls are released by base.Dispose through the Controls collection. components
        /// is never assigned in this class, so the null check skips its Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds and positions the controls and sets OK as AcceptButton and Cancel as
        /// CancelButton. The order of the combo box items defines the language index mapping, where
        /// 0 is English and 3 is Custom, used by getWhisperModel, Defaults and Cancel.
        /// </summary>
        private void InitializeComponent() {
            this.button_Cancel = new Button();
            this.button_OK = new Button();
            this.textBox_SectionOutlineOffset1 = new TextBox();
            this.textBox_SectionOutlineOffset2 = new TextBox();
            this.textBox_SectionOutlineWidth = new TextBox();
            this.label_SectionOutlineOffset1 = new Label();
            this.label_SectionOutlineOffset2 = new Label();
            this.label_SectionOutlineWidth = new Label();
            this.textBox_EdgeCalcMaxVerts = new TextBox();
            this.label_EdgeCalcMaxVerts = new Label();
            this.textBox_EdgeCalcMaxVertsWithFaceInfo = new TextBox();
            this.label_EdgeCalcMaxVertsWithFaceInfo = new Label();
            this.checkBox_RenderSectionOutlines = new CheckBox();
            this.label_Threshold = new Label();
            this.checkBox_BuildEdgeList = new CheckBox();
            this.button_Defaults = new Button();
            this.checkBox_SplitMeshes = new CheckBox();
            this.textBox_MaxVerticesWithSplit = new TextBox();
            this.label_MaxVerticesWithSplit = new Label();
            this.Language_STT_label = new Label();
            this.Language_STT_comboBox = new ComboBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(257, 379);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(174, 379);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // textBox_SectionOutlineOffset1
            // 
            this.textBox_SectionOutlineOffset1.Location = new Point(216, 47);
            this.textBox_SectionOutlineOffset1.Name = "textBox_SectionOutlineOffset1";
            this.textBox_SectionOutlineOffset1.Size = new Size(100, 22);
            this.textBox_SectionOutlineOffset1.TabIndex = 0;
            // 
            // textBox_SectionOutlineOffset2
            // 
            this.textBox_SectionOutlineOffset2.Location = new Point(216, 76);
            this.textBox_SectionOutlineOffset2.Name = "textBox_SectionOutlineOffset2";
            this.textBox_SectionOutlineOffset2.Size = new Size(100, 22);
            this.textBox_SectionOutlineOffset2.TabIndex = 1;
            // 
            // textBox_SectionOutlineWidth
            // 
            this.textBox_SectionOutlineWidth.Location = new Point(216, 104);
            this.textBox_SectionOutlineWidth.Name = "textBox_SectionOutlineWidth";
            this.textBox_SectionOutlineWidth.Size = new Size(100, 22);
            this.textBox_SectionOutlineWidth.TabIndex = 2;
            // 
            // label_SectionOutlineOffset1
            // 
            this.label_SectionOutlineOffset1.AutoSize = true;
            this.label_SectionOutlineOffset1.Location = new Point(54, 50);
            this.label_SectionOutlineOffset1.Name = "label_SectionOutlineOffset1";
            this.label_SectionOutlineOffset1.Size = new Size(156, 17);
            this.label_SectionOutlineOffset1.TabIndex = 5;
            this.label_SectionOutlineOffset1.Text = "Section outline offset 1:";
            // 
            // label_SectionOutlineOffset2
            // 
            this.label_SectionOutlineOffset2.AutoSize = true;
            this.label_SectionOutlineOffset2.Location = new Point(54, 79);
            this.label_SectionOutlineOffset2.Name = "label_SectionOutlineOffset2";
            this.label_SectionOutlineOffset2.Size = new Size(156, 17);
            this.label_SectionOutlineOffset2.TabIndex = 6;
            this.label_SectionOutlineOffset2.Text = "Section outline offset 2:";
            // 
            // label_SectionOutlineWidth
            // 
            this.label_SectionOutlineWidth.AutoSize = true;
            this.label_SectionOutlineWidth.Location = new Point(69, 107);
            this.label_SectionOutlineWidth.Name = "label_SectionOutlineWidth";
            this.label_SectionOutlineWidth.Size = new Size(141, 17);
            this.label_SectionOutlineWidth.TabIndex = 7;
            this.label_SectionOutlineWidth.Text = "Section outline width:";
            // 
            // textBox_EdgeCalcMaxVerts
            // 
            this.textBox_EdgeCalcMaxVerts.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.textBox_EdgeCalcMaxVerts.Location = new Point(216, 229);
            this.textBox_EdgeCalcMaxVerts.Name = "textBox_EdgeCalcMaxVerts";
            this.textBox_EdgeCalcMaxVerts.Size = new Size(100, 22);
            this.textBox_EdgeCalcMaxVerts.TabIndex = 3;
            // 
            // label_EdgeCalcMaxVerts
            // 
            this.label_EdgeCalcMaxVerts.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.label_EdgeCalcMaxVerts.AutoSize = true;
            this.label_EdgeCalcMaxVerts.Location = new Point(120, 232);
            this.label_EdgeCalcMaxVerts.Name = "label_EdgeCalcMaxVerts";
            this.label_EdgeCalcMaxVerts.Size = new Size(90, 17);
            this.label_EdgeCalcMaxVerts.TabIndex = 9;
            this.label_EdgeCalcMaxVerts.Text = "Max vertices:";
            // 
            // textBox_EdgeCalcMaxVertsWithFaceInfo
            // 
            this.textBox_EdgeCalcMaxVertsWithFaceInfo.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.textBox_EdgeCalcMaxVertsWithFaceInfo.Location = new Point(216, 257);
            this.textBox_EdgeCalcMaxVertsWithFaceInfo.Name = "textBox_EdgeCalcMaxVertsWithFaceInfo";
            this.textBox_EdgeCalcMaxVertsWithFaceInfo.Size = new Size(100, 22);
            this.textBox_EdgeCalcMaxVertsWithFaceInfo.TabIndex = 4;
            // 
            // label_EdgeCalcMaxVertsWithFaceInfo
            // 
            this.label_EdgeCalcMaxVertsWithFaceInfo.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.label_EdgeCalcMaxVertsWithFaceInfo.AutoSize = true;
            this.label_EdgeCalcMaxVertsWithFaceInfo.Location = new Point(20, 260);
            this.label_EdgeCalcMaxVertsWithFaceInfo.Name = "label_EdgeCalcMaxVertsWithFaceInfo";
            this.label_EdgeCalcMaxVertsWithFaceInfo.Size = new Size(190, 17);
            this.label_EdgeCalcMaxVertsWithFaceInfo.TabIndex = 11;
            this.label_EdgeCalcMaxVertsWithFaceInfo.Text = "Max vertices (with Face Info):";
            // 
            // checkBox_RenderSectionOutlines
            // 
            this.checkBox_RenderSectionOutlines.AutoSize = true;
            this.checkBox_RenderSectionOutlines.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBox_RenderSectionOutlines.Location = new Point(54, 20);
            this.checkBox_RenderSectionOutlines.Name = "checkBox_RenderSectionOutlines";
            this.checkBox_RenderSectionOutlines.Size = new Size(179, 21);
            this.checkBox_RenderSectionOutlines.TabIndex = 14;
            this.checkBox_RenderSectionOutlines.Text = "Render section outlines";
            this.checkBox_RenderSectionOutlines.UseVisualStyleBackColor = true;
            // 
            // label_Threshold
            // 
            this.label_Threshold.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.label_Threshold.AutoSize = true;
            this.label_Threshold.Location = new Point(6, 209);
            this.label_Threshold.Name = "label_Threshold";
            this.label_Threshold.Size = new Size(204, 17);
            this.label_Threshold.TabIndex = 15;
            this.label_Threshold.Text = "Threshold for edge calculation:";
            // 
            // checkBox_BuildEdgeList
            // 
            this.checkBox_BuildEdgeList.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.checkBox_BuildEdgeList.AutoSize = true;
            this.checkBox_BuildEdgeList.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBox_BuildEdgeList.Location = new Point(9, 185);
            this.checkBox_BuildEdgeList.Name = "checkBox_BuildEdgeList";
            this.checkBox_BuildEdgeList.Size = new Size(224, 21);
            this.checkBox_BuildEdgeList.TabIndex = 16;
            this.checkBox_BuildEdgeList.Text = "Calculate edges (for snapping)";
            this.checkBox_BuildEdgeList.UseVisualStyleBackColor = true;
            // 
            // button_Defaults
            // 
            this.button_Defaults.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.button_Defaults.Location = new Point(93, 379);
            this.button_Defaults.Name = "button_Defaults";
            this.button_Defaults.Size = new Size(75, 23);
            this.button_Defaults.TabIndex = 17;
            this.button_Defaults.Text = "Defaults";
            this.button_Defaults.UseVisualStyleBackColor = true;
            // 
            // checkBox_SplitMeshes
            // 
            this.checkBox_SplitMeshes.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.checkBox_SplitMeshes.AutoSize = true;
            this.checkBox_SplitMeshes.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBox_SplitMeshes.Location = new Point(24, 301);
            this.checkBox_SplitMeshes.Name = "checkBox_SplitMeshes";
            this.checkBox_SplitMeshes.Size = new Size(210, 21);
            this.checkBox_SplitMeshes.TabIndex = 18;
            this.checkBox_SplitMeshes.Text = "Split large triangular meshes";
            this.checkBox_SplitMeshes.UseVisualStyleBackColor = true;
            // 
            // textBox_MaxVerticesWithSplit
            // 
            this.textBox_MaxVerticesWithSplit.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.textBox_MaxVerticesWithSplit.Location = new Point(216, 328);
            this.textBox_MaxVerticesWithSplit.Name = "textBox_MaxVerticesWithSplit";
            this.textBox_MaxVerticesWithSplit.Size = new Size(100, 22);
            this.textBox_MaxVerticesWithSplit.TabIndex = 19;
            // 
            // label_MaxVerticesWithSplit
            // 
            this.label_MaxVerticesWithSplit.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.label_MaxVerticesWithSplit.AutoSize = true;
            this.label_MaxVerticesWithSplit.Location = new Point(57, 331);
            this.label_MaxVerticesWithSplit.Name = "label_MaxVerticesWithSplit";
            this.label_MaxVerticesWithSplit.Size = new Size(153, 17);
            this.label_MaxVerticesWithSplit.TabIndex = 20;
            this.label_MaxVerticesWithSplit.Text = "Max vertices per mesh:";
            // 
            // Language_STT_label
            // 
            this.Language_STT_label.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.Language_STT_label.AutoSize = true;
            this.Language_STT_label.Location = new Point(28, 146);
            this.Language_STT_label.Name = "Language_STT_label";
            this.Language_STT_label.Size = new Size(182, 17);
            this.Language_STT_label.TabIndex = 21;
            this.Language_STT_label.Text = "Language (Speech-to-text):";
            // 
            // Language_STT_comboBox
            // 
            this.Language_STT_comboBox.FormattingEnabled = true;
            this.Language_STT_comboBox.Items.AddRange(new object[] {
            "English",
            "Swedish",
            "International",
            "Custom"});
            this.Language_STT_comboBox.Location = new Point(217, 142);
            this.Language_STT_comboBox.Name = "Language_STT_comboBox";
            this.Language_STT_comboBox.Size = new Size(120, 24);
            this.Language_STT_comboBox.TabIndex = 22;
            // 
            // AdvancedSettingsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new Size(351, 412);
            this.Controls.Add(this.Language_STT_comboBox);
            this.Controls.Add(this.Language_STT_label);
            this.Controls.Add(this.label_MaxVerticesWithSplit);
            this.Controls.Add(this.textBox_MaxVerticesWithSplit);
            this.Controls.Add(this.checkBox_SplitMeshes);
            this.Controls.Add(this.button_Defaults);
            this.Controls.Add(this.checkBox_BuildEdgeList);
            this.Controls.Add(this.label_Threshold);
            this.Controls.Add(this.checkBox_RenderSectionOutlines);
            this.Controls.Add(this.label_EdgeCalcMaxVertsWithFaceInfo);
            this.Controls.Add(this.textBox_EdgeCalcMaxVertsWithFaceInfo);
            this.Controls.Add(this.label_EdgeCalcMaxVerts);
            this.Controls.Add(this.textBox_EdgeCalcMaxVerts);
            this.Controls.Add(this.label_SectionOutlineWidth);
            this.Controls.Add(this.label_SectionOutlineOffset2);
            this.Controls.Add(this.label_SectionOutlineOffset1);
            this.Controls.Add(this.textBox_SectionOutlineWidth);
            this.Controls.Add(this.textBox_SectionOutlineOffset2);
            this.Controls.Add(this.textBox_SectionOutlineOffset1);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "AdvancedSettingsDialog";
            this.Text = "Advanced Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Edits are applied live through the Leave and CheckStateChanged handlers. OK first takes
        /// focus so a box still being edited raises Leave, then writes the current values to the
        /// settings file.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e) {
            // If the box being left holds bad text, its Leave handler shows the message and
            // restores the last accepted value. The save below then proceeds with that restored
            // value.
            this.button_OK.Focus();
            this.button_OK.DialogResult = DialogResult.OK;
            // This is the only place the dialog persists anything. Cancel and Defaults change only
            // the live values.
            _sceneHandlerDotNET.saveEnvVarsFile();
            Close();
        }

        /// <summary>
        /// Cancel writes the *_original snapshot taken in the constructor back over the live
        /// values, then closes without saving the file.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e) {
            // The originals are written back unconditionally, even for settings the user never
            // touched, so a Defaults press followed by Cancel is fully undone.
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset1", SectionOutlineOffset1_original);
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset2", SectionOutlineOffset2_original);
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineWidth", SectionOutlineWidth_original);

            // setWhisperModel is called only when the selection has actually changed since the
            // dialog opened. Reselecting the same language leaves the model untouched.
            if (Language_STT_current != Language_STT_original)
            {
                _sceneHandlerDotNET.setWhisperModel(Language_STT_original);
            }
            // Only these two of the five edge values read in the constructor are restored, because
            // only these two have controls that can change them.
            _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVerts", EdgeCalcMaxVerts_original);
            _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVertsWithFaceInfo", EdgeCalcMaxVertsWithFaceInfo_original);

            _sceneHandlerDotNET.setBoolEnvVarByName("RenderSectionOutlines", RenderSectionOutlines_original);
            _sceneHandlerDotNET.setBoolEnvVarByName("BuildEdgeList", BuildEdgeList_original);
            _sceneHandlerDotNET.setBoolEnvVarByName("SplitTriangularMeshes", SplitMeshes_original);
            _sceneHandlerDotNET.setIntEnvVarByName("MaxVerticesPerIndividualMesh", MaxVerticesWithSplit_original);

            Close();
        }

        /// <summary>
        /// Nothing is saved here. The user still has to press OK to persist the defaults, and a
        /// later Cancel restores the constructor snapshot.
        /// </summary>
        private void DefaultsButton_Click(object sender, EventArgs e)
        {
            // Defaults applies fixed values. Language index 1 is the second combo item, "Swedish",
            // in the order set in InitializeComponent.
            RenderSectionOutlines_current = true;
            // For example, after Defaults the offset boxes show 0.001 and 0.0015 and the width box
            // shows 2, as formatted by the current culture.
            SectionOutlineOffset1_current = 0.001f;
            SectionOutlineOffset2_current = 0.0015f;
            SectionOutlineWidth_current = 2.0f;
            BuildEdgeList_current = true;
            EdgeCalcMaxVerts_current = 3000;
            EdgeCalcMaxVertsWithFaceInfo_current = 4000;
            SplitMeshes_current = true;
            MaxVerticesWithSplit_current = 30000;
            // If the combo box already shows index 1, no SelectedIndexChanged fires and
            // setWhisperModel is not called again.
            Language_STT_current = 1;

            // The handlers are attached by now, so changing the controls here fires them. A
            // changed SelectedIndex calls setWhisperModel through LanguageSelectionChanged, which
            // is the only way the default language reaches the scene handler. A changed checkbox
            // also writes its own variable.
            transferCurrentValuesToControls();

            // Setting a TextBox's Text never raises Leave, and a checkbox raises CheckStateChanged
            // only when its state actually flips. The numeric and bool values are therefore
            // written explicitly here, even where a handler may already have written the same
            // value.
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset1", SectionOutlineOffset1_current);
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset2", SectionOutlineOffset2_current);
            _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineWidth", SectionOutlineWidth_current);
            _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVerts", EdgeCalcMaxVerts_current);
            _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVertsWithFaceInfo", EdgeCalcMaxVertsWithFaceInfo_current);
            _sceneHandlerDotNET.setBoolEnvVarByName("RenderSectionOutlines", RenderSectionOutlines_current);
            _sceneHandlerDotNET.setBoolEnvVarByName("BuildEdgeList", BuildEdgeList_current);
            _sceneHandlerDotNET.setBoolEnvVarByName("SplitTriangularMeshes", SplitMeshes_current);
            _sceneHandlerDotNET.setIntEnvVarByName("MaxVerticesPerIndividualMesh", MaxVerticesWithSplit_current);
        }

        /// <summary>
        /// Shared pattern for the float boxes: the value is checked when focus leaves the box. Text
        /// that TryParse rejects in the current culture shows a message and puts back the last
        /// accepted value, so neither the field nor the scene handler changes. Accepted text is
        /// rewritten from the parsed value, so "2.50" is shown again as "2.5".
        /// </summary>
        private void textBox_SectionOutlineOffset1_Leave(object sender, EventArgs e) {
            float newValue;
            // The default float styles accept exponents and thousands separators, so "1e-3" is
            // stored as 0.001. Negative values and the culture's NaN or infinity symbols also
            // parse. No range check follows.
            if (!float.TryParse(this.textBox_SectionOutlineOffset1.Text, out newValue)) {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_SectionOutlineOffset1.Text = SectionOutlineOffset1_current.ToString();
            } else {
                SectionOutlineOffset1_current = newValue;
                // The text is rewritten even when the parsed value equals the old one. Setting
                // Text does not raise Leave again, so there is no loop.
                this.textBox_SectionOutlineOffset1.Text = SectionOutlineOffset1_current.ToString();
                _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset1", SectionOutlineOffset1_current);
            }
        }

        /// <summary>
        /// Same logic as the offset 1 handler, differing only in field, box and variable name. A
        /// change to one float handler normally belongs in all three.
        /// </summary>
        private void textBox_SectionOutlineOffset2_Leave(object sender, EventArgs e) {
            float newValue;
            if (!float.TryParse(this.textBox_SectionOutlineOffset2.Text, out newValue)) {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_SectionOutlineOffset2.Text = SectionOutlineOffset2_current.ToString();
            } else {
                SectionOutlineOffset2_current = newValue;
                this.textBox_SectionOutlineOffset2.Text = SectionOutlineOffset2_current.ToString();
                _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineOffset2", SectionOutlineOffset2_current);
            }
        }

        /// <summary>
        /// Applies the language as soon as the selection changes, without waiting for OK.
        /// </summary>
        private void LanguageSelectionChanged(object sender, EventArgs e)
        {
            // The index is passed straight through as the model number, so item order in
            // InitializeComponent and the scene handler's numbering must agree.
            Language_STT_current = Language_STT_comboBox.SelectedIndex;
            _sceneHandlerDotNET.setWhisperModel(Language_STT_current);
        }

        /// <summary>
        /// Same float pattern as the offset handlers, writing "SectionOutlineWidth". Zero and
        /// negative widths are accepted as they parse.
        /// </summary>
        private void textBox_SectionOutlineWidth_Leave(object sender, EventArgs e) {
            float newValue;
            if (!float.TryParse(this.textBox_SectionOutlineWidth.Text, out newValue)) {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_SectionOutlineWidth.Text = SectionOutlineWidth_current.ToString();
            } else {
                SectionOutlineWidth_current = newValue;
                this.textBox_SectionOutlineWidth.Text = SectionOutlineWidth_current.ToString();
                _sceneHandlerDotNET.setFloatEnvVarByName("SectionOutlineWidth", SectionOutlineWidth_current);
            }
        }

        /// <summary>
        /// Shared pattern for the int boxes: a decimal such as "3000.5", an empty box, or a value
        /// beyond Int32 range fails TryParse and restores the previous value. Any value that
        /// parses, including zero or a negative number, is accepted and applied.
        /// </summary>
        private void textBox_EdgeCalcMaxVerts_Leave(object sender, EventArgs e) {
            // Integer parsing allows surrounding whitespace and a leading sign but no group
            // separators, so "3,000" or "3 000" is rejected and the box reverts to, say, 3000.
            int newValue;
            if (!int.TryParse(this.textBox_EdgeCalcMaxVerts.Text, out newValue)) {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_EdgeCalcMaxVerts.Text = EdgeCalcMaxVerts_current.ToString();
            } else {
                EdgeCalcMaxVerts_current = newValue;
                this.textBox_EdgeCalcMaxVerts.Text = EdgeCalcMaxVerts_current.ToString();
                _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVerts", EdgeCalcMaxVerts_current);
            }
        }

        /// <summary>
        /// Same int pattern, writing "EdgeCalcMaxVertsWithFaceInfo". No check ties this value to
        /// EdgeCalcMaxVerts, so it may be set lower than that limit.
        /// </summary>
        private void textBox_EdgeCalcMaxVertsWithFaceInfo_Leave(object sender, EventArgs e) {
            int newValue;
            if (!int.TryParse(this.textBox_EdgeCalcMaxVertsWithFaceInfo.Text, out newValue)) {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_EdgeCalcMaxVertsWithFaceInfo.Text = EdgeCalcMaxVertsWithFaceInfo_current.ToString();
            } else {
                EdgeCalcMaxVertsWithFaceInfo_current = newValue;
                this.textBox_EdgeCalcMaxVertsWithFaceInfo.Text = EdgeCalcMaxVertsWithFaceInfo_current.ToString();
                _sceneHandlerDotNET.setIntEnvVarByName("EdgeCalcMaxVertsWithFaceInfo", EdgeCalcMaxVertsWithFaceInfo_current);
            }
        }

        /// <summary>
        /// The box is named for MaxVerticesWithSplit, but the value is written under
        /// "MaxVerticesPerIndividualMesh", matching the name read in the constructor.
        /// </summary>
        private void textBox_MaxVerticesWithSplit_Leave(object sender, EventArgs e)
        {
            int newValue;
            if (!int.TryParse(this.textBox_MaxVerticesWithSplit.Text, out newValue))
            {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_MaxVerticesWithSplit.Text = MaxVerticesWithSplit_current.ToString();
            }
            else
            {
                MaxVerticesWithSplit_current = newValue;
                this.textBox_MaxVerticesWithSplit.Text = MaxVerticesWithSplit_current.ToString();
                _sceneHandlerDotNET.setIntEnvVarByName("MaxVerticesPerIndividualMesh", MaxVerticesWithSplit_current);
            }
        }

        /// <summary>
        /// Checkbox handlers mirror the control into the *_current field and apply it live. They
        /// fire both for user clicks and when transferCurrentValuesToControls changes the state.
        /// </summary>
        private void checkBox_RenderSectionOutlines_CheckStateChanged(object sender, EventArgs e)
        {
            // With the default two-state checkbox, Checked alone decides the value. The bool is
            // then sent even when it matches what the scene handler already holds.
            if (checkBox_RenderSectionOutlines.Checked)
            {
                RenderSectionOutlines_current = true;
            }
            else
            {
                RenderSectionOutlines_current = false;
            }
            _sceneHandlerDotNET.setBoolEnvVarByName("RenderSectionOutlines", RenderSectionOutlines_current);
        }

        /// <summary>
        /// Same pattern, writing the "BuildEdgeList" variable. It does not enable or disable the
        /// two edge-limit boxes.
        /// </summary>
        private void checkBox_BuildEdgeList_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBox_BuildEdgeList.Checked)
            {
                BuildEdgeList_current = true;
            }
            else
            {
                BuildEdgeList_current = false;
            }
            _sceneHandlerDotNET.setBoolEnvVarByName("BuildEdgeList", BuildEdgeList_current);
        }

        /// <summary>
        /// Writes under "SplitTriangularMeshes", the name used in the constructor, Cancel and
        /// Defaults, not under the field's own name.
        /// </summary>
        private void checkBox_SplitMeshes_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBox_SplitMeshes.Checked)
            {
                SplitMeshes_current = true;
            }
            else
            {
                SplitMeshes_current = false;
            }
            _sceneHandlerDotNET.setBoolEnvVarByName("SplitTriangularMeshes", SplitMeshes_current);
        }
    }
}
