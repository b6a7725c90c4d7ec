/*
 * Shows a text in a read-only, multiline box that scrolls both ways and does not wrap. The caller
 * passes the text to setTheDescription before showing the dialog. OK is both the accept and the
 * cancel button, so Enter and Escape also close the dialog with an OK result.
 */
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog that shows a long read-only text, such as the in-memory log.
    /// </summary>
    public class DescriptionDialog : Form
    {
        private System.Windows.Forms.TextBox textBox_Description;
        private System.Windows.Forms.Button button_OK;

        public DescriptionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null shows an empty box. Any "\r\n" pairs are first reduced to "\n", so the second
        /// replace does not turn them into "\r\r\n".
        /// </summary>
        public void setTheDescription(string theDescription)
        {
            // The engine's log uses '\n' only; a TextBox breaks lines on "\r\n".
            textBox_Description.Text = (theDescription == null) ? "" : theDescription.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_OK = new System.Windows.Forms.Button();
            this.textBox_Description = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            this.button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(485, 405);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // textBox_Description
            // 
            this.textBox_Description.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox_Description.Location = new System.Drawing.Point(12, 12);
            this.textBox_Description.Multiline = true;
            this.textBox_Description.Name = "textBox_Description";
            this.textBox_Description.ReadOnly = true;
            this.textBox_Description.ScrollBars = ScrollBars.Both;
            this.textBox_Description.Size = new System.Drawing.Size(548, 380);
            this.textBox_Description.TabIndex = 0;
            this.textBox_Description.WordWrap = false;
            // 
            // DescriptionDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_OK;
            this.ClientSize = new System.Drawing.Size(572, 440);
            this.Controls.Add(this.textBox_Description);
            this.Controls.Add(this.button_OK);
            this.Name = "DescriptionDialog";
            this.Text = "Description";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
