using daltaRio;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    public class ColorCodingManagerDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button_Edit;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column_Enabled;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column_Active;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Name;
        private System.Drawing.Color _enabledColor;
        private Boolean _hasEnabledColor;

        private SceneHandlerDotNET _sceneHandlerDotNET;
        private System.Windows.Forms.Button button_Close;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.Button button_Remove;
        private System.Windows.Forms.Button button_MoveUp;
        private System.Windows.Forms.Button button_MoveDown;
        private System.Windows.Forms.Button button_Rename;
        private System.Windows.Forms.Button button_Duplicate;

        private ColorCodingManagerDotNET _colorCodingManagerDotNET;
        private ColorCodingSetDialogSimple _theColorCodingSetDialogSimple;

        public ColorCodingManagerDialog(SceneHandlerDotNET theSceneHandler)
        {
            _sceneHandlerDotNET = theSceneHandler;

            InitializeComponent();

            this.FormClosing += ColorCodingManagerDialog_FormClosing;
            this.button_Edit.Click += Edit_Button_Click;
            this.button_Close.Click += Close_Button_Click;
            this.button_Rename.Click += Rename_Button_Click;
            this.button_Remove.Click += Remove_Button_Click;
            this.button_Duplicate.Click += Duplicate_Button_Click;
            this.button_Add.Click += Add_Button_Click;
            this.button_MoveUp.Click += MoveUpButton_Click;
            this.button_MoveDown.Click += MoveDownButton_Click;
            dataGridView1.CellContentClick += CellContentClick_Enable;

            populateGridView();
        }

        public void setColorCodingSetDialogSimpleToNULL()
        {
            _theColorCodingSetDialogSimple = null;
        }

        public void onEngineEvent(String eventTypeStr)
        {
            if (eventTypeStr == "SCENE_CHANGED")
            {
                if (_theColorCodingSetDialogSimple != null)
                {
                    _theColorCodingSetDialogSimple.closeWithNoSave();
                    _theColorCodingSetDialogSimple = null;
                }

                rebuildEverything();
            }
        }

        public void closeManually()
        {
            this.Dispose(true);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;

        private void enableColorCodingSet(int setNumber, Boolean enable)
        {
            _colorCodingManagerDotNET.enableColorCodingSetAt(setNumber, enable);
        }

        private void activateColorCodingSet(int setNumber, Boolean activate)
        {
            _colorCodingManagerDotNET.activateColorCodingSetAt(setNumber, activate);
        }

        private void rebuildEverything()
        {
            _colorCodingManagerDotNET = null;

            dataGridView1.Rows.Clear();
            dataGridView1.Refresh();

            populateGridView();
        }

        private void populateGridView()
        {
            if (_colorCodingManagerDotNET == null)
            {
                _colorCodingManagerDotNET = _sceneHandlerDotNET.getDatabase().getOrCreateColorCodingManager();
            }

            for (int i = 0; i < _colorCodingManagerDotNET.getNumberOfColorCodingSets(); i++)
            {
                ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(i);

                int index = dataGridView1.Rows.Add(new object[] { ccsDotNET.isEnabled(), ccsDotNET.isActive(), ccsDotNET.getName() });

                if (!_hasEnabledColor)
                {
                    _enabledColor = dataGridView1[0, index].Style.BackColor;
                    _hasEnabledColor = true;
                }

                if (!ccsDotNET.isEnabled())
                {
                    dataGridView1[0, index].Style.BackColor = Color.LightGray;
                    dataGridView1[1, index].Style.BackColor = Color.LightGray;
                    dataGridView1[2, index].Style.BackColor = Color.LightGray;
                }
            }
        }

        private void Close_Button_Click(object sender, EventArgs e)
        {
            _colorCodingManagerDotNET.saveConfigFile();

            this.Visible = false;
            this.Hide();
        }

        private void Add_Button_Click(object sender, EventArgs e)
        {
            Boolean gotReturn = false;
            string returnedName = null;

            AddColorCodingSetDialog addCCSDialog = new AddColorCodingSetDialog(_sceneHandlerDotNET, _colorCodingManagerDotNET);
            addCCSDialog.StartPosition = FormStartPosition.CenterParent;
            if (
                  (addCCSDialog.ShowDialog() == DialogResult.OK) &&
                  (addCCSDialog.hasNewName() == true)
                )
            {
                gotReturn = true;
                returnedName = addCCSDialog.getNewName();
            }

            if (gotReturn)
            {
                int index = _colorCodingManagerDotNET.createAndAddNewColorCodingSet(returnedName);
                if (index < 0)
                {
                    return;
                }

                ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(index);
                if (ccsDotNET == null)
                {
                    return;
                }

                int rowId = 0;

                rowId = dataGridView1.Rows.Add(new object[] { ccsDotNET.isEnabled(), ccsDotNET.isActive(), ccsDotNET.getName() });

                if (!_hasEnabledColor)
                {
                    _enabledColor = dataGridView1[0, rowId].Style.BackColor;
                    _hasEnabledColor = true;
                }

                if (!ccsDotNET.isEnabled())
                {
                    dataGridView1[0, rowId].Style.BackColor = Color.LightGray;
                    dataGridView1[1, rowId].Style.BackColor = Color.LightGray;
                    dataGridView1[2, rowId].Style.BackColor = Color.LightGray;
                }

                dataGridView1.Refresh();
            }

            addCCSDialog.Dispose();
        }

        private void MoveDownButton_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                System.Windows.Forms.MessageBox.Show("Please select row!");
                return;
            }

            if (_colorCodingManagerDotNET == null)
            {
                return;
            }

            int maxIndex = dataGridView1.Rows.Count;
            int rowIndex = dataGridView1.CurrentRow.Index;
            if (rowIndex < 0)
            {
                return;
            }

            if (rowIndex == (maxIndex - 1))
            {
                return;
            }

            int theColumn = dataGridView1.CurrentCell.ColumnIndex;
            DataGridViewCell oldCell = dataGridView1.CurrentCell;
            DataGridViewRow selectedRow = dataGridView1.Rows[rowIndex];
            dataGridView1.Rows.Remove(selectedRow);
            dataGridView1.Rows.Insert(rowIndex + 1, selectedRow);
            dataGridView1.ClearSelection();
            dataGridView1.CurrentCell = oldCell;

            //actually move in color coding manager:
            _colorCodingManagerDotNET.moveDown(rowIndex);
        }

        private void MoveUpButton_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                System.Windows.Forms.MessageBox.Show("Please select row!");
                return;
            }

            if (_colorCodingManagerDotNET == null)
            {
                return;
            }

            int rowIndex = dataGridView1.CurrentRow.Index;
            if (rowIndex < 0)
            {
                return;
            }

            if (rowIndex == 0)
            {
                return;
            }

            int theColumn = dataGridView1.CurrentCell.ColumnIndex;
            DataGridViewCell oldCell = dataGridView1.CurrentCell;
            DataGridViewRow selectedRow = dataGridView1.Rows[rowIndex];
            dataGridView1.Rows.Remove(selectedRow);
            dataGridView1.Rows.Insert(rowIndex - 1, selectedRow);
            dataGridView1.ClearSelection();
            dataGridView1.CurrentCell = oldCell;

            //actually move in color coding manager:
            _colorCodingManagerDotNET.moveUp(rowIndex);
        }

        private void Duplicate_Button_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                return;
            }

            int selectionIndex = dataGridView1.CurrentCell.RowIndex;
            int numberOfRows = dataGridView1.Rows.Count;

            if (selectionIndex < 0)
            {
                return;
            }

            ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(selectionIndex);
            if (ccsDotNET == null)
            {
                return;
            }

            string existingName = ccsDotNET.getName();

            Boolean gotReturn = false;
            string returnedName = null;

            RenameColorCodingSetDialog addCCSDialog = new RenameColorCodingSetDialog(_sceneHandlerDotNET, _colorCodingManagerDotNET, existingName);
            addCCSDialog.Text = "Duplicate";
            addCCSDialog.StartPosition = FormStartPosition.CenterParent;
            if (
                  (addCCSDialog.ShowDialog() == DialogResult.OK) &&
                  (addCCSDialog.hasNewName() == true)
                )
            {
                gotReturn = true;
                returnedName = addCCSDialog.getNewName();
            }

            if (gotReturn)
            {
                Boolean isAtEnd = false;
                if (selectionIndex == (numberOfRows - 1))
                {
                    isAtEnd = true;
                }

                _colorCodingManagerDotNET.duplicateColorCodingSetAt(selectionIndex, returnedName);

                ColorCodingSetDotNET newCCSDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(selectionIndex + 1);
                if (newCCSDotNET == null)
                {
                    return;
                }

                int rowId = 0;

                if (isAtEnd)
                {
                    rowId = dataGridView1.Rows.Add(new object[] { newCCSDotNET.isEnabled(), newCCSDotNET.isActive(), newCCSDotNET.getName() });
                }
                else
                {
                    dataGridView1.Rows.Insert(selectionIndex + 1, new object[] { newCCSDotNET.isEnabled(), newCCSDotNET.isActive(), newCCSDotNET.getName() });
                    rowId = selectionIndex + 1;
                }

                if (!_hasEnabledColor)
                {
                    _enabledColor = dataGridView1[0, rowId].Style.BackColor;
                    _hasEnabledColor = true;
                }

                if (!newCCSDotNET.isEnabled())
                {
                    dataGridView1[0, rowId].Style.BackColor = Color.LightGray;
                    dataGridView1[1, rowId].Style.BackColor = Color.LightGray;
                    dataGridView1[2, rowId].Style.BackColor = Color.LightGray;
                }

                dataGridView1.Refresh();
            }

            addCCSDialog.Dispose();
        }

        private void Remove_Button_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                return;
            }

            int selectionIndex = dataGridView1.CurrentCell.RowIndex;
            if (selectionIndex < 0)
            {
                return;
            }

            ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(selectionIndex);
            if (ccsDotNET == null)
            {
                return;
            }

            string existingName = ccsDotNET.getName();

            DialogResult dialogResult = MessageBox.Show("Are you sure you want to remove/delete: \n" + existingName, "Confirm removal", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
            }
            else if (dialogResult == DialogResult.No)
            {
                return;
            }

            dataGridView1.Rows.RemoveAt(selectionIndex);

            _colorCodingManagerDotNET.deleteColorCodingSetAt(selectionIndex);
        }

        private void Rename_Button_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                return;
            }

            int selectionIndex = dataGridView1.CurrentCell.RowIndex;

            ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(selectionIndex);
            if (ccsDotNET == null)
            {
                return;
            }

            string existingName = ccsDotNET.getName();

            Boolean gotReturn = false;
            string returnedName = null;

            RenameColorCodingSetDialog addCCSDialog = new RenameColorCodingSetDialog(_sceneHandlerDotNET, _colorCodingManagerDotNET, existingName);
            addCCSDialog.StartPosition = FormStartPosition.CenterParent;
            if (
                  (addCCSDialog.ShowDialog() == DialogResult.OK) &&
                  (addCCSDialog.hasNewName() == true)
                )
            {
                gotReturn = true;
                returnedName = addCCSDialog.getNewName();
            }

            if (gotReturn)
            {
                _colorCodingManagerDotNET.renameColorCodingSetAt(selectionIndex, returnedName);

                dataGridView1[2, selectionIndex].Value = returnedName;
                dataGridView1.Refresh();
            }

            addCCSDialog.Dispose();
        }


        private void Edit_Button_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell == null)
            {
                return;
            }

            int selectionIndex = dataGridView1.CurrentCell.RowIndex;

            ColorCodingSetDotNET ccsDotNET = _colorCodingManagerDotNET.getColorCodingSetAt(selectionIndex);
            if (ccsDotNET == null)
            {
                return;
            }

            if (_theColorCodingSetDialogSimple != null)
            {
                _theColorCodingSetDialogSimple.closeWithSave();
                _theColorCodingSetDialogSimple = null;
            }

            _theColorCodingSetDialogSimple = new ColorCodingSetDialogSimple(_sceneHandlerDotNET, _colorCodingManagerDotNET, ccsDotNET, selectionIndex, this);
            _theColorCodingSetDialogSimple.Owner = this.Owner;
            _theColorCodingSetDialogSimple.Show();
        }

        private void CellContentClick_Enable(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView senderTyped = (DataGridView)sender;

            int enabledColumnIndex = 0;
            int activeColumnIndex = 1;
            if (e.ColumnIndex == enabledColumnIndex && e.RowIndex >= 0)
            {
                Boolean doesNotHaveValue = false;
                if (senderTyped[enabledColumnIndex, e.RowIndex].Value == null)
                {
                    senderTyped[enabledColumnIndex, e.RowIndex].Value = false;
                }
                else if ((Boolean)senderTyped[enabledColumnIndex, e.RowIndex].Value == true)
                {
                    doesNotHaveValue = true;
                }

                senderTyped[enabledColumnIndex, e.RowIndex].Value = doesNotHaveValue ? false : true;

                for (int i = 0; i < dataGridView1.Columns.Count; i++)
                {
                    if (doesNotHaveValue == false)
                    {
                        senderTyped[i, e.RowIndex].Style.BackColor = _enabledColor;
                        enableColorCodingSet(e.RowIndex, true);
                    }
                    else
                    {
                        senderTyped[i, e.RowIndex].Style.BackColor = Color.LightGray;
                        enableColorCodingSet(e.RowIndex, false);
                    }
                }

                if (doesNotHaveValue)
                {
                    // if it was active then:
                    Boolean activeHasValue = false;
                    if (senderTyped[activeColumnIndex, e.RowIndex].Value != null)
                    {
                        if ((Boolean)senderTyped[activeColumnIndex, e.RowIndex].Value == true)
                        {
                            activeHasValue = true;
                        }
                    }

                    senderTyped[activeColumnIndex, e.RowIndex].Value = false;
                }
            }
            else if (e.ColumnIndex == activeColumnIndex && e.RowIndex >= 0)
            {
                Boolean enabledHasValue = false;
                if (senderTyped[enabledColumnIndex, e.RowIndex].Value == null)
                {
                    senderTyped[enabledColumnIndex, e.RowIndex].Value = false;
                }
                else if ((Boolean)senderTyped[enabledColumnIndex, e.RowIndex].Value == true)
                {
                    enabledHasValue = true;
                }

                // can't activate if not enabled:
                if (enabledHasValue == false)
                {
                    return;
                }

                Boolean activeHasValue = false;
                if (senderTyped[activeColumnIndex, e.RowIndex].Value == null)
                {
                    senderTyped[activeColumnIndex, e.RowIndex].Value = false;
                }
                else if ((Boolean)senderTyped[activeColumnIndex, e.RowIndex].Value == true)
                {
                    activeHasValue = true;
                }

                senderTyped[activeColumnIndex, e.RowIndex].Value = activeHasValue ? false : true;

                Boolean hasBecomeActive = !activeHasValue;

                activateColorCodingSet(e.RowIndex, hasBecomeActive);
            }
        }

        private void ColorCodingManagerDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
            {
                e.Cancel = true;

                _colorCodingManagerDotNET.saveConfigFile();

                this.Visible = false;
                this.Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_Enabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_Active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button_Edit = new System.Windows.Forms.Button();
            this.button_Close = new System.Windows.Forms.Button();
            this.button_Add = new System.Windows.Forms.Button();
            this.button_Remove = new System.Windows.Forms.Button();
            this.button_MoveUp = new System.Windows.Forms.Button();
            this.button_MoveDown = new System.Windows.Forms.Button();
            this.button_Rename = new System.Windows.Forms.Button();
            this.button_Duplicate = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Enabled,
            this.Column_Active,
            this.Column_Name});
            this.dataGridView1.Location = new System.Drawing.Point(13, 78);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(541, 182);
            this.dataGridView1.TabIndex = 0;
            // 
            // Column_Enabled
            // 
            this.Column_Enabled.FillWeight = 15F;
            this.Column_Enabled.HeaderText = "Enabled";
            this.Column_Enabled.Name = "Column_Enabled";
            this.Column_Enabled.ReadOnly = true;
            // 
            // Column_Active
            // 
            this.Column_Active.FillWeight = 15F;
            this.Column_Active.HeaderText = "Active";
            this.Column_Active.Name = "Column_Active";
            this.Column_Active.ReadOnly = true;
            // 
            // Column_Name
            // 
            this.Column_Name.FillWeight = 73.85786F;
            this.Column_Name.HeaderText = "Name";
            this.Column_Name.Name = "Column_Name";
            this.Column_Name.ReadOnly = true;
            this.Column_Name.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // button_Edit
            // 
            this.button_Edit.Location = new System.Drawing.Point(224, 12);
            this.button_Edit.Name = "button_Edit";
            this.button_Edit.Size = new System.Drawing.Size(100, 27);
            this.button_Edit.TabIndex = 1;
            this.button_Edit.Text = "Edit...";
            this.button_Edit.UseVisualStyleBackColor = true;
            // 
            // button_Close
            // 
            this.button_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Close.Location = new System.Drawing.Point(479, 266);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new System.Drawing.Size(75, 23);
            this.button_Close.TabIndex = 2;
            this.button_Close.Text = "Close";
            this.button_Close.UseVisualStyleBackColor = true;
            // 
            // button_Add
            // 
            this.button_Add.Location = new System.Drawing.Point(12, 12);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(100, 27);
            this.button_Add.TabIndex = 3;
            this.button_Add.Text = "Add...";
            this.button_Add.UseVisualStyleBackColor = true;
            // 
            // button_Remove
            // 
            this.button_Remove.Location = new System.Drawing.Point(118, 12);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new System.Drawing.Size(100, 27);
            this.button_Remove.TabIndex = 4;
            this.button_Remove.Text = "Remove...";
            this.button_Remove.UseVisualStyleBackColor = true;
            // 
            // button_MoveUp
            // 
            this.button_MoveUp.Location = new System.Drawing.Point(12, 45);
            this.button_MoveUp.Name = "button_MoveUp";
            this.button_MoveUp.Size = new System.Drawing.Size(100, 27);
            this.button_MoveUp.TabIndex = 5;
            this.button_MoveUp.Text = "Move up";
            this.button_MoveUp.UseVisualStyleBackColor = true;
            // 
            // button_MoveDown
            // 
            this.button_MoveDown.Location = new System.Drawing.Point(118, 45);
            this.button_MoveDown.Name = "button_MoveDown";
            this.button_MoveDown.Size = new System.Drawing.Size(100, 27);
            this.button_MoveDown.TabIndex = 6;
            this.button_MoveDown.Text = "Move down";
            this.button_MoveDown.UseVisualStyleBackColor = true;
            // 
            // button_Rename
            // 
            this.button_Rename.Location = new System.Drawing.Point(224, 45);
            this.button_Rename.Name = "button_Rename";
            this.button_Rename.Size = new System.Drawing.Size(100, 27);
            this.button_Rename.TabIndex = 7;
            this.button_Rename.Text = "Rename...";
            this.button_Rename.UseVisualStyleBackColor = true;
            // 
            // button_Duplicate
            // 
            this.button_Duplicate.Location = new System.Drawing.Point(330, 12);
            this.button_Duplicate.Name = "button_Duplicate";
            this.button_Duplicate.Size = new System.Drawing.Size(100, 27);
            this.button_Duplicate.TabIndex = 8;
            this.button_Duplicate.Text = "Duplicate...";
            this.button_Duplicate.UseVisualStyleBackColor = true;
            // 
            // ColorCodingManagerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(566, 301);
            this.Controls.Add(this.button_Duplicate);
            this.Controls.Add(this.button_Rename);
            this.Controls.Add(this.button_MoveDown);
            this.Controls.Add(this.button_MoveUp);
            this.Controls.Add(this.button_Remove);
            this.Controls.Add(this.button_Add);
            this.Controls.Add(this.button_Close);
            this.Controls.Add(this.button_Edit);
            this.Controls.Add(this.dataGridView1);
            this.Name = "ColorCodingManagerDialog";
            this.Text = "Filtering Manager";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        }
}
