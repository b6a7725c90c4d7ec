/*
 * Loads three renderer flags and the draw-call limit from the scene handler into the controls. On
 * OK it passes all four to writeRendererSettings. The limit is typed as text, but only
 * maxNumDrawCalls_current is written. The text box's Leave handler checks the typed text and
 * updates that field. Cancel closes without writing, and this dialog changes nothing in the
 * running scene.
 */
using System;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Renderer settings, read from the engine at open. OK writes them to the renderer settings
    /// file, which the engine reads when it starts.
    /// </summary>
    public class RendererSettingsDialog : Form
    {
        private SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// This is the last accepted limit and the value that OK writes. User edits change it only
        /// to whole numbers of 1 or more.
        /// </summary>
        private int maxNumDrawCalls_current;

        private System.Windows.Forms.CheckBox checkBox_GpuRenderer;
        private System.Windows.Forms.CheckBox checkBox_SinglePassStereo;
        private System.Windows.Forms.CheckBox checkBox_StereoInstancing;
        private System.Windows.Forms.Label label_MaxNumDrawCalls;
        private System.Windows.Forms.TextBox textBox_MaxNumDrawCalls;
        private System.Windows.Forms.Label label_Restart;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public RendererSettingsDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            this.checkBox_GpuRenderer.Checked = _sceneHandlerDotNET.getTryToUseGpuRenderer();
            this.checkBox_SinglePassStereo.Checked = _sceneHandlerDotNET.getTryToUseNvSinglePassStereo();
            this.checkBox_StereoInstancing.Checked = _sceneHandlerDotNET.getTryToUseStereoInstancing();
            maxNumDrawCalls_current = _sceneHandlerDotNET.getMaxNumDrawCallsPerSSBO();
            this.textBox_MaxNumDrawCalls.Text = maxNumDrawCalls_current.ToString();

            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
            // Leave is the only place where the typed limit is checked and stored.
            this.textBox_MaxNumDrawCalls.Leave += new System.EventHandler(this.textBox_MaxNumDrawCalls_Leave);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.checkBox_GpuRenderer = new System.Windows.Forms.CheckBox();
            this.checkBox_SinglePassStereo = new System.Windows.Forms.CheckBox();
            this.checkBox_StereoInstancing = new System.Windows.Forms.CheckBox();
            this.label_MaxNumDrawCalls = new System.Windows.Forms.Label();
            this.textBox_MaxNumDrawCalls = new System.Windows.Forms.TextBox();
            this.label_Restart = new System.Windows.Forms.Label();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox_GpuRenderer
            // 
            this.checkBox_GpuRenderer.AutoSize = true;
            this.checkBox_GpuRenderer.Location = new System.Drawing.Point(12, 16);
            this.checkBox_GpuRenderer.Name = "checkBox_GpuRenderer";
            this.checkBox_GpuRenderer.TabIndex = 0;
            this.checkBox_GpuRenderer.Text = "Use OpenGL 4.5 Renderer";
            this.checkBox_GpuRenderer.UseVisualStyleBackColor = true;
            // 
            // checkBox_SinglePassStereo
            // 
            this.checkBox_SinglePassStereo.AutoSize = true;
            this.checkBox_SinglePassStereo.Location = new System.Drawing.Point(12, 46);
            this.checkBox_SinglePassStereo.Name = "checkBox_SinglePassStereo";
            this.checkBox_SinglePassStereo.TabIndex = 1;
            this.checkBox_SinglePassStereo.Text = "Use NVIDIA single pass stereo";
            this.checkBox_SinglePassStereo.UseVisualStyleBackColor = true;
            // 
            // checkBox_StereoInstancing
            // 
            this.checkBox_StereoInstancing.AutoSize = true;
            this.checkBox_StereoInstancing.Location = new System.Drawing.Point(12, 76);
            this.checkBox_StereoInstancing.Name = "checkBox_StereoInstancing";
            this.checkBox_StereoInstancing.TabIndex = 2;
            this.checkBox_StereoInstancing.Text = "Use stereo instancing";
            this.checkBox_StereoInstancing.UseVisualStyleBackColor = true;
            // 
            // label_MaxNumDrawCalls
            // 
            this.label_MaxNumDrawCalls.AutoSize = true;
            this.label_MaxNumDrawCalls.Location = new System.Drawing.Point(12, 109);
            this.label_MaxNumDrawCalls.Name = "label_MaxNumDrawCalls";
            this.label_MaxNumDrawCalls.Text = "Max draw calls per SSBO:";
            // 
            // textBox_MaxNumDrawCalls
            // 
            this.textBox_MaxNumDrawCalls.Location = new System.Drawing.Point(200, 106);
            this.textBox_MaxNumDrawCalls.Name = "textBox_MaxNumDrawCalls";
            this.textBox_MaxNumDrawCalls.Size = new System.Drawing.Size(70, 22);
            this.textBox_MaxNumDrawCalls.TabIndex = 3;
            // 
            // label_Restart
            // 
            this.label_Restart.AutoSize = true;
            this.label_Restart.Location = new System.Drawing.Point(12, 142);
            this.label_Restart.Name = "label_Restart";
            this.label_Restart.Text = "Changes take effect after a restart.";
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 175);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 5;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 175);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 4;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // RendererSettingsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 210);
            this.Controls.Add(this.checkBox_GpuRenderer);
            this.Controls.Add(this.checkBox_SinglePassStereo);
            this.Controls.Add(this.checkBox_StereoInstancing);
            this.Controls.Add(this.label_MaxNumDrawCalls);
            this.Controls.Add(this.textBox_MaxNumDrawCalls);
            this.Controls.Add(this.label_Restart);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RendererSettingsDialog";
            this.Text = "Renderer Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void OKButton_Click(Object sender, EventArgs e)
        {
            // Accepting with Enter keeps focus in the text box; taking it applies the typed value.
            this.button_OK.Focus();
            // Moving the focus first fires Leave. If the typed text was rejected there, the
            // previously accepted limit is written instead.
            _sceneHandlerDotNET.writeRendererSettings(
                this.checkBox_GpuRenderer.Checked,
                this.checkBox_SinglePassStereo.Checked,
                this.checkBox_StereoInstancing.Checked,
                maxNumDrawCalls_current);

            this.Close();
        }

        private void CancelButton_Click(Object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A value that is not a positive whole number reverts to the last accepted one.
        /// </summary>
        private void textBox_MaxNumDrawCalls_Leave(object sender, EventArgs e)
        {
            int vi;
            // TryParse fails on empty text, decimals and numbers beyond the int range. Text such
            // as "0" or "-5" parses but then fails the vi < 1 test.
            if (!int.TryParse(this.textBox_MaxNumDrawCalls.Text, out vi) || vi < 1)
            {
                MessageBox.Show("Must enter a positive whole number!");
                // The box shows the last valid value again. For example, typing "abc" over 64
                // brings back "64".
                this.textBox_MaxNumDrawCalls.Text = maxNumDrawCalls_current.ToString();
                return;
            }

            maxNumDrawCalls_current = vi;
            // Writing the number back normalizes the text. For example, " 0128" becomes "128".
            this.textBox_MaxNumDrawCalls.Text = maxNumDrawCalls_current.ToString();
        }
    }
}
