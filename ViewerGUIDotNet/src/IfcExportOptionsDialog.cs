/*
 * Offers four export scopes as radio buttons in one group box. "Selected objects" is checked at
 * the start. After an OK result the caller asks the three query methods which scope was chosen.
 * When all three return false, the fourth option, everything but the selection, is the one
 * checked.
 */
namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog that asks which objects an IFC export writes. The caller reads the choice after
    /// an OK result.
    /// </summary>
    public class IfcExportOptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton_Selected;
        private System.Windows.Forms.RadioButton radioButton_Visible;
        private System.Windows.Forms.RadioButton radioButton_Everything;
        private System.Windows.Forms.RadioButton radioButton_EverythingButSelection;

        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public IfcExportOptionsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The radio buttons share one container, so exactly one of them is checked. No more than
        /// one of these three methods can return true.
        /// </summary>
        public bool exportOnlySelected()
        {
            return radioButton_Selected.Checked;
        }

        public bool exportOnlyVisible()
        {
            return radioButton_Visible.Checked;
        }

        public bool exportEverything()
        {
            return radioButton_Everything.Checked;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_Selected = new System.Windows.Forms.RadioButton();
            this.radioButton_Visible = new System.Windows.Forms.RadioButton();
            this.radioButton_Everything = new System.Windows.Forms.RadioButton();
            this.radioButton_EverythingButSelection = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 170);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 170);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton_Selected);
            this.groupBox1.Controls.Add(this.radioButton_Visible);
            this.groupBox1.Controls.Add(this.radioButton_Everything);
            this.groupBox1.Controls.Add(this.radioButton_EverythingButSelection);
            this.groupBox1.Location = new System.Drawing.Point(12, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(258, 140);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Export";
            // 
            // radioButton_Selected
            // 
            this.radioButton_Selected.AutoSize = true;
            this.radioButton_Selected.Checked = true;
            this.radioButton_Selected.Location = new System.Drawing.Point(7, 22);
            this.radioButton_Selected.Name = "radioButton_Selected";
            this.radioButton_Selected.TabIndex = 0;
            this.radioButton_Selected.TabStop = true;
            this.radioButton_Selected.Text = "Selected objects";
            this.radioButton_Selected.UseVisualStyleBackColor = true;
            // 
            // radioButton_Visible
            // 
            this.radioButton_Visible.AutoSize = true;
            this.radioButton_Visible.Location = new System.Drawing.Point(7, 50);
            this.radioButton_Visible.Name = "radioButton_Visible";
            this.radioButton_Visible.TabIndex = 1;
            this.radioButton_Visible.Text = "Visible objects";
            this.radioButton_Visible.UseVisualStyleBackColor = true;
            // 
            // radioButton_Everything
            // 
            this.radioButton_Everything.AutoSize = true;
            this.radioButton_Everything.Location = new System.Drawing.Point(7, 78);
            this.radioButton_Everything.Name = "radioButton_Everything";
            this.radioButton_Everything.TabIndex = 2;
            this.radioButton_Everything.Text = "Everything";
            this.radioButton_Everything.UseVisualStyleBackColor = true;
            // 
            // radioButton_EverythingButSelection
            // 
            this.radioButton_EverythingButSelection.AutoSize = true;
            this.radioButton_EverythingButSelection.Location = new System.Drawing.Point(7, 106);
            this.radioButton_EverythingButSelection.Name = "radioButton_EverythingButSelection";
            this.radioButton_EverythingButSelection.TabIndex = 3;
            this.radioButton_EverythingButSelection.Text = "Everything but the selection";
            this.radioButton_EverythingButSelection.UseVisualStyleBackColor = true;
            // 
            // IfcExportOptionsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 205);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IfcExportOptionsDialog";
            this.Text = "IFC Export Options";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
