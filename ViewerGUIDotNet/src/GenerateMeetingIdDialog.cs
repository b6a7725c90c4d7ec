/*
 * Shows a new meeting ID in a read-only box. OK, Enter and Escape all close the dialog with an OK
 * result.
 */
using System;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog that makes a new meeting ID for the participants to enter when they connect
    /// to the meeting.
    /// </summary>
    public class GenerateMeetingIdDialog : Form
    {
        private System.Windows.Forms.Label label_MeetingID;
        private System.Windows.Forms.TextBox textBox_MeetingID;
        private System.Windows.Forms.Button button_OK;

        public GenerateMeetingIdDialog()
        {
            InitializeComponent();

            // A new GUID in "N" format is 32 hex digits with no hyphens. Its first 12 digits are
            // kept and upper-cased, so each new dialog shows a different 12-character ID.
            this.textBox_MeetingID.Text = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_OK = new System.Windows.Forms.Button();
            this.label_MeetingID = new System.Windows.Forms.Label();
            this.textBox_MeetingID = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(269, 70);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // label_MeetingID
            // 
            this.label_MeetingID.AutoSize = true;
            this.label_MeetingID.Location = new System.Drawing.Point(13, 13);
            this.label_MeetingID.Name = "label_MeetingID";
            this.label_MeetingID.TabIndex = 3;
            this.label_MeetingID.Text = "New Meeting ID:";
            // 
            // textBox_MeetingID
            // 
            this.textBox_MeetingID.Location = new System.Drawing.Point(12, 33);
            this.textBox_MeetingID.Name = "textBox_MeetingID";
            this.textBox_MeetingID.ReadOnly = true;
            this.textBox_MeetingID.Size = new System.Drawing.Size(331, 22);
            this.textBox_MeetingID.TabIndex = 0;
            // 
            // GenerateMeetingIdDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_OK;
            this.ClientSize = new System.Drawing.Size(356, 105);
            this.Controls.Add(this.textBox_MeetingID);
            this.Controls.Add(this.label_MeetingID);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenerateMeetingIdDialog";
            this.Text = "Generate New Meeting ID";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
