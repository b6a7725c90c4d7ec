/*
 * Holds a scale factor that starts at 1 and is shown in the text box. Only the OK click handler
 * replaces it, so after Cancel getScaleFactor still returns 1 or an earlier accepted value.
 */
using System;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog with the scale factor of a 3DS import. It stays open until the factor is a
    /// positive number.
    /// </summary>
    public class ThreeDsOptionsDialog : Form
    {
        private double _scaleFactor = 1.0;

        private System.Windows.Forms.Label label_ScaleFactor;
        private System.Windows.Forms.TextBox textBox_ScaleFactor;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public ThreeDsOptionsDialog()
        {
            InitializeComponent();

            // This ToString and the TryParse in OKButton_Click both use the current culture, so
            // the default shown here parses back unchanged.
            this.textBox_ScaleFactor.Text = _scaleFactor.ToString();

            this.button_OK.Click += new EventHandler(OKButton_Click);
        }

        public double getScaleFactor()
        {
            return _scaleFactor;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.label_ScaleFactor = new System.Windows.Forms.Label();
            this.textBox_ScaleFactor = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 70);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 70);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // label_ScaleFactor
            // 
            this.label_ScaleFactor.AutoSize = true;
            this.label_ScaleFactor.Location = new System.Drawing.Point(12, 24);
            this.label_ScaleFactor.Name = "label_ScaleFactor";
            this.label_ScaleFactor.TabIndex = 3;
            this.label_ScaleFactor.Text = "Scale Factor:";
            // 
            // textBox_ScaleFactor
            // 
            this.textBox_ScaleFactor.Location = new System.Drawing.Point(114, 21);
            this.textBox_ScaleFactor.Name = "textBox_ScaleFactor";
            this.textBox_ScaleFactor.Size = new System.Drawing.Size(156, 22);
            this.textBox_ScaleFactor.TabIndex = 0;
            // 
            // ThreeDsOptionsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 105);
            this.Controls.Add(this.textBox_ScaleFactor);
            this.Controls.Add(this.label_ScaleFactor);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ThreeDsOptionsDialog";
            this.Text = "3DS Import Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Resetting DialogResult to None on error keeps the modal dialog open.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            double vd;
            // For example, "0" or "-2" parse but fail the positive check, while "abc" fails
            // TryParse itself.
            if (!double.TryParse(this.textBox_ScaleFactor.Text, out vd) || vd <= 0.0)
            {
                MessageBox.Show("Must enter a positive numeric value!");
                this.DialogResult = DialogResult.None;
                return;
            }
            _scaleFactor = vd;
        }
    }
}
