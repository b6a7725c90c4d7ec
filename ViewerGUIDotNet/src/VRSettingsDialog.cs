/*
 * A settings form that reports headset status and, on OK, hands the scene handler one flag before
 * closing. The constructor builds the controls, then asks the borrowed scene handler once whether
 * a headset is connected and puts the answer in the label. OK passes the checkbox state to
 * writeVRSettingsFile, while Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// VR settings: shows whether a headset is connected; OK writes the VR settings file with the
    /// chosen render resolution.
    /// </summary>
    public class VRSettingsDialog : Form
    {
        /// <summary>
        /// Used by the constructor and by OK. It must be non-null, because the constructor calls
        /// isOculusConnected on it directly.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;

        private System.Windows.Forms.Label label_Headset;
        private System.Windows.Forms.CheckBox checkBox_OptimalResolution;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public VRSettingsDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            // The status is read only here, so the label does not change if a headset is plugged
            // in or removed while the dialog is open.
            if (_sceneHandlerDotNET.isOculusConnected())
            {
                this.label_Headset.Text = "Headset: connected";
            }
            else
            {
                this.label_Headset.Text = "Headset: not connected";
            }

            // Wired after InitializeComponent, because the buttons exist only from that point on.
            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label_Headset = new System.Windows.Forms.Label();
            this.checkBox_OptimalResolution = new System.Windows.Forms.CheckBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Headset
            // 
            this.label_Headset.AutoSize = true;
            this.label_Headset.Location = new System.Drawing.Point(12, 16);
            this.label_Headset.Name = "label_Headset";
            // 
            // checkBox_OptimalResolution
            // 
            this.checkBox_OptimalResolution.AutoSize = true;
            this.checkBox_OptimalResolution.Checked = true;
            this.checkBox_OptimalResolution.Location = new System.Drawing.Point(12, 46);
            this.checkBox_OptimalResolution.Name = "checkBox_OptimalResolution";
            this.checkBox_OptimalResolution.TabIndex = 0;
            this.checkBox_OptimalResolution.Text = "Use optimal resolution";
            this.checkBox_OptimalResolution.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 90);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 90);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // VRSettingsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 125);
            this.Controls.Add(this.label_Headset);
            this.Controls.Add(this.checkBox_OptimalResolution);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "VRSettingsDialog";
            this.Text = "VR Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void OKButton_Click(Object sender, EventArgs e)
        {
            // The checkbox starts checked, so pressing OK without touching it passes true.
            _sceneHandlerDotNET.writeVRSettingsFile(this.checkBox_OptimalResolution.Checked);

            this.Close();
        }

        private void CancelButton_Click(Object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
