/*
 * Asks for a command line in a fixed-size modal dialog; OK and Cancel close it with their
 * DialogResult, Enter and Escape press them, and getCommand then hands back the typed text.
 */
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog that asks for a command line; the caller reads it through getCommand after an
    /// OK result.
    /// </summary>
    public class RunCommandDialog : Form
    {
        private System.Windows.Forms.Label label_Command;
        private System.Windows.Forms.TextBox textBox_Command;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public RunCommandDialog()
        {
            InitializeComponent();
        }

        public string getCommand()
        {
            // Raw text as typed, untrimmed; empty when nothing was entered.
            return textBox_Command.Text;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.label_Command = new System.Windows.Forms.Label();
            this.textBox_Command = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(269, 70);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(188, 70);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // label_Command
            // 
            this.label_Command.AutoSize = true;
            this.label_Command.Location = new System.Drawing.Point(13, 13);
            this.label_Command.Name = "label_Command";
            this.label_Command.TabIndex = 3;
            this.label_Command.Text = "Command:";
            // 
            // textBox_Command
            // 
            this.textBox_Command.Location = new System.Drawing.Point(12, 33);
            this.textBox_Command.Name = "textBox_Command";
            this.textBox_Command.Size = new System.Drawing.Size(331, 22);
            this.textBox_Command.TabIndex = 0;
            // 
            // RunCommandDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(356, 105);
            this.Controls.Add(this.textBox_Command);
            this.Controls.Add(this.label_Command);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RunCommandDialog";
            this.Text = "Run Command";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
