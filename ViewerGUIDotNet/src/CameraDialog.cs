/*
 * Edits six camera values held by the scene handler: field of view, near and far clip planes,
 * speed, speed multiplier and eye height. Each value is read by name when the dialog is built and
 * kept twice, as the original and as the current value. Leaving a text box parses its text and, if
 * it is valid, sends the value straight to the scene, so edits take effect while the dialog is
 * still open. OK saves the live values to the camera settings file, and Cancel writes all six
 * originals back to the scene.
 */
using daltaRio;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    public class CameraDialog : Form
    {
        private SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Each _original value is read once in the constructor and is used only by Cancel. Each
        /// _current value is the last one accepted by the matching Leave handler, and it is shown
        /// again when new input fails to parse.
        /// </summary>
        private float fov_original;
        private float fov_current;
        private float near_original;
        private float near_current;
        private float far_original;
        private float far_current;
        private float speed_original;
        private float speed_current;
        private float speedMultiplier_original;
        private float speedMultiplier_current;
        private float eyeHeight_original;
        private float eyeHeight_current;

        private System.Windows.Forms.TextBox textBox_Speed;
        private System.Windows.Forms.Label label_Speed;
        private System.Windows.Forms.TextBox text_Multiplier;
        private System.Windows.Forms.Label label_Multiplier;
        private System.Windows.Forms.TextBox text_EyeHeight;
        private System.Windows.Forms.Label label_EyeHeight;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.TextBox textBox_FOV;
        private System.Windows.Forms.TextBox textBox_Near;
        private System.Windows.Forms.TextBox textBox_Far;
        private System.Windows.Forms.Label label_FOV;
        private System.Windows.Forms.Label label_Near;
        private System.Windows.Forms.Label label_Far;

        /// <summary>
        /// Reads each variable before any Leave handler is attached, so the originals are the
        /// scene's values at the moment the dialog opened.
        /// </summary>
        public CameraDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            // The text comes from float.ToString in the current culture, which is the same culture
            // that float.TryParse uses in the Leave handlers, so the shown text parses again.
            fov_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_FOV");
            fov_current = fov_original;
            this.textBox_FOV.Text = this.fov_current.ToString();

            near_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_NEAR_PLANE");
            near_current = near_original;
            this.textBox_Near.Text = this.near_current.ToString();

            far_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_FAR_PLANE");
            far_current = far_original;
            this.textBox_Far.Text = this.far_current.ToString();

            speed_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_SPEED");
            speed_current = speed_original;
            this.textBox_Speed.Text = this.speed_current.ToString();

            speedMultiplier_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_SPEED_MULTIPLIER");
            speedMultiplier_current = speedMultiplier_original;
            this.text_Multiplier.Text = this.speedMultiplier_current.ToString();

            eyeHeight_original = _sceneHandlerDotNET.getFloatVariableByName("CAM_EYE_HEIGHT");
            eyeHeight_current = eyeHeight_original;
            this.text_EyeHeight.Text = this.eyeHeight_current.ToString();

            // OK and Cancel also carry a DialogResult and are the form's Accept and Cancel
            // buttons, so pressing Enter or Escape reaches these Click handlers too.
            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
            // Leave fires when focus moves off the box, not on each keystroke, so a value reaches
            // the scene only after the user tabs or clicks away.
            this.textBox_FOV.Leave += new System.EventHandler(this.textBox_FOV_Leave);
            this.textBox_Near.Leave += new System.EventHandler(this.textBox_Near_Leave);
            this.textBox_Far.Leave += new System.EventHandler(this.textBox_Far_Leave);
            this.textBox_Speed.Leave += new System.EventHandler(this.textBox_Speed_Leave);
            this.text_Multiplier.Leave += new System.EventHandler(this.textBox_Multiplier_Leave);
            this.text_EyeHeight.Leave += new System.EventHandler(this.textBox_EyeHeight_Leave);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.textBox_FOV = new System.Windows.Forms.TextBox();
            this.textBox_Near = new System.Windows.Forms.TextBox();
            this.textBox_Far = new System.Windows.Forms.TextBox();
            this.label_FOV = new System.Windows.Forms.Label();
            this.label_Near = new System.Windows.Forms.Label();
            this.label_Far = new System.Windows.Forms.Label();
            this.textBox_Speed = new System.Windows.Forms.TextBox();
            this.label_Speed = new System.Windows.Forms.Label();
            this.text_Multiplier = new System.Windows.Forms.TextBox();
            this.label_Multiplier = new System.Windows.Forms.Label();
            this.text_EyeHeight = new System.Windows.Forms.TextBox();
            this.label_EyeHeight = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 195);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 195);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // textBox_FOV
            // 
            this.textBox_FOV.Location = new System.Drawing.Point(170, 12);
            this.textBox_FOV.Name = "textBox_FOV";
            this.textBox_FOV.Size = new System.Drawing.Size(100, 22);
            this.textBox_FOV.TabIndex = 0;
            // 
            // textBox_Near
            // 
            this.textBox_Near.Location = new System.Drawing.Point(170, 41);
            this.textBox_Near.Name = "textBox_Near";
            this.textBox_Near.Size = new System.Drawing.Size(100, 22);
            this.textBox_Near.TabIndex = 1;
            // 
            // textBox_Far
            // 
            this.textBox_Far.Location = new System.Drawing.Point(170, 69);
            this.textBox_Far.Name = "textBox_Far";
            this.textBox_Far.Size = new System.Drawing.Size(100, 22);
            this.textBox_Far.TabIndex = 2;
            // 
            // label_FOV
            // 
            this.label_FOV.AutoSize = true;
            this.label_FOV.Location = new System.Drawing.Point(31, 15);
            this.label_FOV.Name = "label_FOV";
            this.label_FOV.Size = new System.Drawing.Size(133, 17);
            this.label_FOV.TabIndex = 5;
            this.label_FOV.Text = "Field of View (FOV):";
            // 
            // label_Near
            // 
            this.label_Near.AutoSize = true;
            this.label_Near.Location = new System.Drawing.Point(57, 44);
            this.label_Near.Name = "label_Near";
            this.label_Near.Size = new System.Drawing.Size(107, 17);
            this.label_Near.TabIndex = 6;
            this.label_Near.Text = "Near clip plane:";
            // 
            // label_Far
            // 
            this.label_Far.AutoSize = true;
            this.label_Far.Location = new System.Drawing.Point(67, 72);
            this.label_Far.Name = "label_Far";
            this.label_Far.Size = new System.Drawing.Size(97, 17);
            this.label_Far.TabIndex = 7;
            this.label_Far.Text = "Far clip plane:";
            // 
            // textBox_Speed
            // 
            this.textBox_Speed.Location = new System.Drawing.Point(170, 97);
            this.textBox_Speed.Name = "textBox_Speed";
            this.textBox_Speed.Size = new System.Drawing.Size(100, 22);
            this.textBox_Speed.TabIndex = 3;
            // 
            // label_Speed
            // 
            this.label_Speed.AutoSize = true;
            this.label_Speed.Location = new System.Drawing.Point(75, 100);
            this.label_Speed.Name = "label_Speed";
            this.label_Speed.Size = new System.Drawing.Size(89, 17);
            this.label_Speed.TabIndex = 9;
            this.label_Speed.Text = "Speed (m/s):";
            // 
            // text_Multiplier
            // 
            this.text_Multiplier.Location = new System.Drawing.Point(170, 125);
            this.text_Multiplier.Name = "text_Multiplier";
            this.text_Multiplier.Size = new System.Drawing.Size(100, 22);
            this.text_Multiplier.TabIndex = 4;
            // 
            // label_Multiplier
            // 
            this.label_Multiplier.AutoSize = true;
            this.label_Multiplier.Location = new System.Drawing.Point(51, 128);
            this.label_Multiplier.Name = "label_Multiplier";
            this.label_Multiplier.Size = new System.Drawing.Size(113, 17);
            this.label_Multiplier.TabIndex = 11;
            this.label_Multiplier.Text = "Speed multiplier:";
            // 
            // text_EyeHeight
            // 
            this.text_EyeHeight.Location = new System.Drawing.Point(170, 153);
            this.text_EyeHeight.Name = "text_EyeHeight";
            this.text_EyeHeight.Size = new System.Drawing.Size(100, 22);
            this.text_EyeHeight.TabIndex = 5;
            // 
            // label_EyeHeight
            // 
            this.label_EyeHeight.AutoSize = true;
            this.label_EyeHeight.Location = new System.Drawing.Point(85, 156);
            this.label_EyeHeight.Name = "label_EyeHeight";
            this.label_EyeHeight.Size = new System.Drawing.Size(79, 17);
            this.label_EyeHeight.TabIndex = 13;
            this.label_EyeHeight.Text = "Eye height:";
            // 
            // CameraDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 230);
            this.Controls.Add(this.label_EyeHeight);
            this.Controls.Add(this.text_EyeHeight);
            this.Controls.Add(this.label_Multiplier);
            this.Controls.Add(this.text_Multiplier);
            this.Controls.Add(this.label_Speed);
            this.Controls.Add(this.textBox_Speed);
            this.Controls.Add(this.label_Far);
            this.Controls.Add(this.label_Near);
            this.Controls.Add(this.label_FOV);
            this.Controls.Add(this.textBox_Far);
            this.Controls.Add(this.textBox_Near);
            this.Controls.Add(this.textBox_FOV);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CameraDialog";
            this.Text = "Camera Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The values are live in the scene through the Leave handlers. OK takes focus so the field
        /// being edited is applied too, then writes them to the settings file.
        /// </summary>
        private void OKButton_Click(Object sender, EventArgs e)
        {
            this.button_OK.Focus();
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            _sceneHandlerDotNET.writeCameraSettingsFile();

            this.Close();
        }

        /// <summary>
        /// Writes all six originals back to the scene, undoing every change the Leave handlers
        /// applied; this handler does not write the settings file. A mouse click on Cancel moves
        /// focus first, so the edited box's Leave handler may apply its value just before this
        /// handler restores the original.
        /// </summary>
        private void CancelButton_Click(Object sender, EventArgs e)
        {
            _sceneHandlerDotNET.setFloatVariableByName("CAM_FOV", fov_original);
            _sceneHandlerDotNET.setFloatVariableByName("CAM_NEAR_PLANE", near_original);
            _sceneHandlerDotNET.setFloatVariableByName("CAM_FAR_PLANE", far_original);
            _sceneHandlerDotNET.setFloatVariableByName("CAM_SPEED", speed_original);
            _sceneHandlerDotNET.setFloatVariableByName("CAM_SPEED_MULTIPLIER", speedMultiplier_original);
            _sceneHandlerDotNET.setFloatVariableByName("CAM_EYE_HEIGHT", eyeHeight_original);

            this.Close();
        }

        /// <summary>
        /// Parses the box with float.TryParse. On failure it shows a message and puts back the last
        /// accepted value without touching the scene. On success it stores the value and sets
        /// CAM_FOV. There is no range check, so zero or negative numbers reach the scene as typed.
        /// </summary>
        private void textBox_FOV_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.textBox_FOV.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_FOV.Text = fov_current.ToString();
                return;
            }

            fov_current = vf;
            // Writing the parsed value back puts the text in standard form, for example "045"
            // becomes "45".
            this.textBox_FOV.Text = fov_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_FOV", fov_current);
        }
        /// <summary>
        /// Same parse, revert and apply steps as textBox_FOV_Leave, for CAM_NEAR_PLANE.
        /// </summary>
        private void textBox_Near_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.textBox_Near.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_Near.Text = near_current.ToString();
                return;
            }

            near_current = vf;
            this.textBox_Near.Text = near_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_NEAR_PLANE", near_current);
        }
        /// <summary>
        /// Same steps again, for CAM_FAR_PLANE read from textBox_Far.
        /// </summary>
        private void textBox_Far_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.textBox_Far.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_Far.Text = far_current.ToString();
                return;
            }

            far_current = vf;
            this.textBox_Far.Text = far_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_FAR_PLANE", far_current);
        }
        /// <summary>
        /// Same steps, for CAM_SPEED read from textBox_Speed.
        /// </summary>
        private void textBox_Speed_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.textBox_Speed.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.textBox_Speed.Text = speed_current.ToString();
                return;
            }

            speed_current = vf;
            this.textBox_Speed.Text = speed_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_SPEED", speed_current);
        }
        /// <summary>
        /// Same steps, for CAM_SPEED_MULTIPLIER read from text_Multiplier, which the constructor
        /// wires to this handler.
        /// </summary>
        private void textBox_Multiplier_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.text_Multiplier.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.text_Multiplier.Text = speedMultiplier_current.ToString();
                return;
            }

            speedMultiplier_current = vf;
            this.text_Multiplier.Text = speedMultiplier_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_SPEED_MULTIPLIER", speedMultiplier_current);
        }
        /// <summary>
        /// The last of the six handlers, for CAM_EYE_HEIGHT from text_EyeHeight; as with the
        /// others, an invalid entry leaves the scene at its previous value.
        /// </summary>
        private void textBox_EyeHeight_Leave(object sender, EventArgs e)
        {
            float vf;
            if (!float.TryParse(this.text_EyeHeight.Text, out vf))
            {
                MessageBox.Show("Must enter numeric value!");
                this.text_EyeHeight.Text = eyeHeight_current.ToString();
                return;
            }

            eyeHeight_current = vf;
            this.text_EyeHeight.Text = eyeHeight_current.ToString();

            _sceneHandlerDotNET.setFloatVariableByName("CAM_EYE_HEIGHT", eyeHeight_current);
        }

    }
}
