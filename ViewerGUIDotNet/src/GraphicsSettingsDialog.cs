/*
 * Reads the scene's SSAO and sky flags when the dialog opens and shows them in the check boxes.
 * Each check box is wired to the scene handler, so a toggle calls enableSSAO or enableSky at once.
 * OK asks the handler to write its settings file from the scene's current state. Cancel sends back
 * the values read at open.
 */
using System;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Graphics settings: ambient occlusion (SSAO) and sky. A change is applied to the scene at
    /// once; OK writes the settings file, Cancel restores the values read at open.
    /// </summary>
    public class GraphicsSettingsDialog : Form
    {
        private SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// These are the scene values at open, kept as the values that Cancel puts back.
        /// </summary>
        private bool ssao_original;
        private bool sky_original;

        private System.Windows.Forms.CheckBox checkBox_SSAO;
        private System.Windows.Forms.CheckBox checkBox_Sky;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public GraphicsSettingsDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            // The boxes are set before the CheckedChanged handlers are attached further down. As a
            // result, filling them in here does not call enableSSAO or enableSky.
            ssao_original = _sceneHandlerDotNET.getSSAOEnabled();
            this.checkBox_SSAO.Checked = ssao_original;

            sky_original = _sceneHandlerDotNET.getSkyEnabled();
            this.checkBox_Sky.Checked = sky_original;

            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
            this.checkBox_SSAO.CheckedChanged += new System.EventHandler(this.checkBox_SSAO_CheckedChanged);
            this.checkBox_Sky.CheckedChanged += new System.EventHandler(this.checkBox_Sky_CheckedChanged);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.checkBox_SSAO = new System.Windows.Forms.CheckBox();
            this.checkBox_Sky = new System.Windows.Forms.CheckBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox_SSAO
            // 
            this.checkBox_SSAO.AutoSize = true;
            this.checkBox_SSAO.Location = new System.Drawing.Point(12, 16);
            this.checkBox_SSAO.Name = "checkBox_SSAO";
            this.checkBox_SSAO.TabIndex = 0;
            this.checkBox_SSAO.Text = "Ambient occlusion (SSAO)";
            this.checkBox_SSAO.UseVisualStyleBackColor = true;
            // 
            // checkBox_Sky
            // 
            this.checkBox_Sky.AutoSize = true;
            this.checkBox_Sky.Location = new System.Drawing.Point(12, 46);
            this.checkBox_Sky.Name = "checkBox_Sky";
            this.checkBox_Sky.TabIndex = 1;
            this.checkBox_Sky.Text = "Sky";
            this.checkBox_Sky.UseVisualStyleBackColor = true;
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
            // GraphicsSettingsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 125);
            this.Controls.Add(this.checkBox_SSAO);
            this.Controls.Add(this.checkBox_Sky);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GraphicsSettingsDialog";
            this.Text = "Graphics Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void OKButton_Click(Object sender, EventArgs e)
        {
            // No values are passed. The handler writes what the scene holds, which already matches
            // the boxes because every toggle was applied as it happened.
            _sceneHandlerDotNET.writeGraphicsSettingsFile();

            this.Close();
        }

        private void CancelButton_Click(Object sender, EventArgs e)
        {
            // Both flags are restored, even when only one of them was changed.
            _sceneHandlerDotNET.enableSSAO(ssao_original);
            _sceneHandlerDotNET.enableSky(sky_original);

            this.Close();
        }

        private void checkBox_SSAO_CheckedChanged(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.enableSSAO(this.checkBox_SSAO.Checked);
        }

        private void checkBox_Sky_CheckedChanged(object sender, EventArgs e)
        {
            _sceneHandlerDotNET.enableSky(this.checkBox_Sky.Checked);
        }
    }
}
