/*
 * Offers two import checkboxes in a fixed-size modal dialog whose OK and Cancel buttons close it
 * with their DialogResult, and the caller reads each box through its getter once the dialog has
 * closed.
 */
namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog with the options of a SketchUp import. The caller reads them after an OK
    /// result.
    /// </summary>
    public class SkpOptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox checkBox_CreateTwoSided;
        /// <summary>
        /// Protected so a derived dialog can relabel this box and reuse it for another option.
        /// </summary>
        protected System.Windows.Forms.CheckBox checkBox_AppendAsLink;

        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public SkpOptionsDialog()
        {
            InitializeComponent();
        }

        public bool createTwoSided()
        {
            return checkBox_CreateTwoSided.Checked;
        }

        public bool appendAsLink()
        {
            return checkBox_AppendAsLink.Checked;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.checkBox_CreateTwoSided = new System.Windows.Forms.CheckBox();
            this.checkBox_AppendAsLink = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 90);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 90);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // checkBox_CreateTwoSided
            // 
            this.checkBox_CreateTwoSided.AutoSize = true;
            this.checkBox_CreateTwoSided.Location = new System.Drawing.Point(12, 16);
            this.checkBox_CreateTwoSided.Name = "checkBox_CreateTwoSided";
            this.checkBox_CreateTwoSided.TabIndex = 0;
            this.checkBox_CreateTwoSided.Text = "Create two-sided faces";
            this.checkBox_CreateTwoSided.UseVisualStyleBackColor = true;
            // 
            // checkBox_AppendAsLink
            // 
            this.checkBox_AppendAsLink.AutoSize = true;
            this.checkBox_AppendAsLink.Location = new System.Drawing.Point(12, 46);
            this.checkBox_AppendAsLink.Name = "checkBox_AppendAsLink";
            this.checkBox_AppendAsLink.TabIndex = 1;
            this.checkBox_AppendAsLink.Text = "Append as link";
            this.checkBox_AppendAsLink.UseVisualStyleBackColor = true;
            // 
            // SkpOptionsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 125);
            this.Controls.Add(this.checkBox_CreateTwoSided);
            this.Controls.Add(this.checkBox_AppendAsLink);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SkpOptionsDialog";
            this.Text = "SketchUp Import Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
