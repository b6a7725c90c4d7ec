/*
 * Presents a fixed-size window for controlling a section plane: a reset button, plus two
 * drop-downs that pick a sub-file and one of its storeys so the plane can be placed at that level
 * through the scene handler. Both drop-downs are filled from the database's per-file storey info
 * in index order, so a combo index is also the index passed back to the scene handler. The
 * constructor and onEngineEvent rebuild the file list and then call refreshStoreyList. The
 * selection handlers keep the two index fields in step with the combos. Closing by the user only
 * hides the window so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using daltaRio;

namespace ViewerGUIDotNet
{
    public class SectioningDialog : Form
    {
        SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Index of the chosen sub-file in both the file combo and the database's storey-info list;
        /// -1 means no file is chosen.
        /// </summary>
        int _currentFileSelection;
        /// <summary>
        /// Index of the chosen storey within the current file's storeys; -1 when that file has none
        /// or no file is chosen.
        /// </summary>
        int _currentStoreySelection;
        int _numFiles;

        private System.Windows.Forms.Button button_Reset;
        private System.Windows.Forms.ComboBox comboBox_File;
        private System.Windows.Forms.ComboBox comboBox_Storey;
        private System.Windows.Forms.Button button_SetStorey;
        private System.Windows.Forms.Label label_File;
        private System.Windows.Forms.Label label_Storey;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label_Offset;

        public SectioningDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            // Initialization
            _currentFileSelection = -1;
            _currentStoreySelection = -1;
            _numFiles = -1;

            SuspendLayout(); // Stops update of form during updates of forms

            this.comboBox_File.Items.Clear();
            // Items are added in database index order, which is what lets _currentFileSelection
            // double as the database index.
            for (int i = 0; i < _sceneHandlerDotNET.getDatabase().getNumberOfIfcFileStoreyInfo(); i++)
            {
                this.comboBox_File.Items.Add(_sceneHandlerDotNET.getDatabase().getIfcFileStoreyAt(i).getFileName());
            }

            // With at least one file, the first is preselected and its storeys loaded; with none,
            // both selections stay -1 and the storey combo stays empty.
            if (_sceneHandlerDotNET.getDatabase().getNumberOfIfcFileStoreyInfo() > 0)
            {
                _currentFileSelection = 0;
                comboBox_File.SelectedIndex = 0;
                refreshStoreyList();
            }

            ResumeLayout(false); // Begin form updates
            PerformLayout(); // Perform pending layout updates

            // Register event callbacks
            this.comboBox_File.SelectedIndexChanged += new System.EventHandler(this.FileSelectionChanged);
            // Like the file handler above, this one is attached only after the initial fill, so
            // the programmatic selections made earlier raise no events; the fields were set
            // directly for that reason.
            this.comboBox_Storey.SelectedIndexChanged += new System.EventHandler(this.StoreySelectionChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SectioningDialog_FormClosing);
            this.button_Reset.Click += new System.EventHandler(this.ResetButton_Click);
            this.button_SetStorey.Click += new System.EventHandler(this.SetSectionByStoreyButton_Click);
        }

        /// <summary>
        /// Reacts only to the "SCENE_CHANGED" string; any other string leaves the dialog as it was.
        /// The selection handlers are attached by now, so setting SelectedIndex here can also raise
        /// FileSelectionChanged; refreshStoreyList clears the storey combo first, so running it
        /// more than once gives the same list.
        /// </summary>
        public void onEngineEvent(String eventTypeStr)
        {
            if (eventTypeStr == "SCENE_CHANGED")
            {
                SuspendLayout(); // Stops update of form during updates of forms

                // Update info on ifc-files
                this.comboBox_File.Items.Clear();
                for (int i = 0; i < _sceneHandlerDotNET.getDatabase().getNumberOfIfcFileStoreyInfo(); i++)
                {
                    this.comboBox_File.Items.Add(_sceneHandlerDotNET.getDatabase().getIfcFileStoreyAt(i).getFileName());
                }

                this.comboBox_Storey.Items.Clear();
                if (_sceneHandlerDotNET.getDatabase().getNumberOfIfcFileStoreyInfo() > 0)
                {
                    _currentFileSelection = 0;
                    comboBox_File.SelectedIndex = 0;
                    this.refreshStoreyList();
                }
                else
                {
                    // No files left: both selections go to -1 so SetSectionByStoreyButton_Click
                    // does nothing; the storey combo was already cleared above.
                    _currentFileSelection = -1;
                    _currentStoreySelection = -1;
                }

                ResumeLayout(false); // Begin form updates
                PerformLayout(); // Perform pending layout updates
            }
        }

        /// <summary>
        /// Fills the storey list for the current file and selects the first storey. When the list
        /// ends up empty, _currentStoreySelection is set to -1.
        /// </summary>
        private void refreshStoreyList()
        {
            this.comboBox_Storey.Items.Clear();

            // Guards against having no chosen file or an empty file combo before the database is
            // indexed with _currentFileSelection.
            if (_currentFileSelection > -1 && this.comboBox_File.Items.Count > 0)
            {
                for (int i = 0; i < _sceneHandlerDotNET.getDatabase().getIfcFileStoreyAt(_currentFileSelection).getNumStoreys(); i++)
                {
                    this.comboBox_Storey.Items.Add(_sceneHandlerDotNET.getDatabase().getIfcFileStoreyAt(_currentFileSelection).getStoreyNameAt(i));
                }
            }

            // Setting SelectedIndex raises StoreySelectionChanged only once its handler is
            // attached; assigning the field directly keeps it right during the constructor too.
            if (comboBox_Storey.Items.Count > 0)
            {
                this.comboBox_Storey.SelectedIndex = 0;
                _currentStoreySelection = 0;
            }
            else
            {
                _currentStoreySelection = -1;
            }
        }

        private void refreshFileList()
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Offset = new System.Windows.Forms.Label();
            this.button_Reset = new System.Windows.Forms.Button();
            this.comboBox_File = new System.Windows.Forms.ComboBox();
            this.comboBox_Storey = new System.Windows.Forms.ComboBox();
            this.button_SetStorey = new System.Windows.Forms.Button();
            this.label_File = new System.Windows.Forms.Label();
            this.label_Storey = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Offset
            // 
            this.label_Offset.AutoSize = true;
            this.label_Offset.Location = new System.Drawing.Point(20, 15);
            this.label_Offset.Name = "label_Offset";
            this.label_Offset.Size = new System.Drawing.Size(282, 17);
            this.label_Offset.TabIndex = 7;
            this.label_Offset.Text = "Left-click on surface to define section plane";
            // 
            // button_Reset
            // 
            this.button_Reset.Location = new System.Drawing.Point(421, 12);
            this.button_Reset.Name = "button_Reset";
            this.button_Reset.Size = new System.Drawing.Size(100, 23);
            this.button_Reset.TabIndex = 14;
            this.button_Reset.Text = "Reset plane";
            this.button_Reset.UseVisualStyleBackColor = true;
            // 
            // comboBox_File
            // 
            this.comboBox_File.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_File.DropDownWidth = 220;
            this.comboBox_File.FormattingEnabled = true;
            this.comboBox_File.Location = new System.Drawing.Point(23, 77);
            this.comboBox_File.Name = "comboBox_File";
            this.comboBox_File.Size = new System.Drawing.Size(182, 24);
            this.comboBox_File.TabIndex = 15;
            // 
            // comboBox_Storey
            // 
            this.comboBox_Storey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Storey.FormattingEnabled = true;
            this.comboBox_Storey.Location = new System.Drawing.Point(216, 77);
            this.comboBox_Storey.Name = "comboBox_Storey";
            this.comboBox_Storey.Size = new System.Drawing.Size(182, 24);
            this.comboBox_Storey.TabIndex = 16;
            // 
            // button_SetStorey
            // 
            this.button_SetStorey.Location = new System.Drawing.Point(421, 78);
            this.button_SetStorey.Name = "button_SetStorey";
            this.button_SetStorey.Size = new System.Drawing.Size(100, 23);
            this.button_SetStorey.TabIndex = 17;
            this.button_SetStorey.Text = "Set at level";
            this.button_SetStorey.UseVisualStyleBackColor = true;
            // 
            // label_File
            // 
            this.label_File.AutoSize = true;
            this.label_File.Location = new System.Drawing.Point(20, 57);
            this.label_File.Name = "label_File";
            this.label_File.Size = new System.Drawing.Size(159, 17);
            this.label_File.TabIndex = 18;
            this.label_File.Text = "Use levels from sub-file:";
            // 
            // label_Storey
            // 
            this.label_Storey.AutoSize = true;
            this.label_Storey.Location = new System.Drawing.Point(213, 57);
            this.label_Storey.Name = "label_Storey";
            this.label_Storey.Size = new System.Drawing.Size(46, 17);
            this.label_Storey.TabIndex = 19;
            this.label_Storey.Text = "Level:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(213, 17);
            this.label1.TabIndex = 20;
            this.label1.Text = "(Shift + Left-drag to move plane)";
            // 
            // SectioningDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(550, 111);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_Storey);
            this.Controls.Add(this.label_File);
            this.Controls.Add(this.button_SetStorey);
            this.Controls.Add(this.comboBox_Storey);
            this.Controls.Add(this.comboBox_File);
            this.Controls.Add(this.button_Reset);
            this.Controls.Add(this.label_Offset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SectioningDialog";
            this.Text = "Sectioning";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// A user close is cancelled: section-plane definition mode is switched off in the scene
        /// handler and the window is hidden for later reuse. Any other close reason lets the form
        /// close and drops the scene handler reference.
        /// </summary>
        private void SectioningDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Ignore closing and hide instead:
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _sceneHandlerDotNET.setDefineSectionPlaneMode(false);

                e.Cancel = true;
                this.Visible = false;
                this.Hide();
            }
            else
            {
                _sceneHandlerDotNET = null;
            }
        }

        private void ResetButton_Click(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.resetSectionPlane(0);
        }

        private void SetSectionByStoreyButton_Click(object sender, EventArgs e)
        {
            // Acts only when both a file and a storey are chosen; for file 0 and storey 2 it asks
            // the scene handler for a section at storey 2 of file 0 with an offset of 1.2, passed
            // as float.
            if (_currentFileSelection > -1 && _currentStoreySelection > -1)
            {
                double offsetFromElevation = 1.2;
                _sceneHandlerDotNET.setSectionByStorey(_currentFileSelection, _currentStoreySelection, (float)offsetFromElevation);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
        }

        private void FileSelectionChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the combo has no selection, in which case refreshStoreyList
            // leaves the storey list empty and sets the storey selection to -1.
            _currentFileSelection = this.comboBox_File.SelectedIndex;
            refreshStoreyList();
        }

        private void StoreySelectionChanged(object sender, EventArgs e)
        {
            _currentStoreySelection = this.comboBox_Storey.SelectedIndex;
        }
    }
}
