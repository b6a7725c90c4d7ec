/*
 * Lets the user change the scene's sun direction and its horizon and sky colours, with a live
 * preview, and undoes every change on Cancel. The constructor first records the handler's current
 * azimuth, elevation and both colours as the originals. It then fills the controls and wires the
 * events. Slider scrolls and text-box Leave events update azimuth_current or elevation_current and
 * push the pair through updateSunDirection. Each colour button sends its pick straight to the
 * handler. OK only closes and leaves the scene as it is, while Cancel reapplies the recorded
 * values before closing.
 */
#undef USE_SIMPLELOGGER

using System;
using System.Drawing;
using System.Windows.Forms;
using ViewerXbimInterface;
using ViewerXbimInterface.ViewModel;

/// <summary>
/// class handling dialog for changing sunlight direction and sky colors
/// 
/// @date 2023-11-21
/// 
/// </summary>

namespace ViewerGUIDotNet
{
    public class SunLightDialog : Form
    {

        /// <summary>
        /// Handler supplied by the caller; every change made in this dialog reaches it at once, not
        /// when the dialog closes.
        /// </summary>
        daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Colours read when the dialog opened, with 0..1 components in _X, _Y and _Z; they are
        /// kept only so Cancel can restore them.
        /// </summary>
        daltaRio.SimpleVec3DotNET _horizonColor_original;
        daltaRio.SimpleVec3DotNET _skyColor_original;

        private Label label_HorizonColor;
        private Label label_SkyColor;
        private Button button_HorizonColor;
        private Button button_SkyColor;

        /// <summary>
        /// The originals are the whole-degree values taken at construction and restored on Cancel;
        /// the current values track what the controls show and are what updateSunDirection sends.
        /// </summary>
        private int azimuth_original;
        private int azimuth_current;
        private int elevation_original;
        private int elevation_current;

        public SunLightDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            _horizonColor_original = _sceneHandlerDotNET.getHorizonColor();
            // Components are scaled from 0..1 to 0..255 and truncated, so 0.5 gives 127;
            // Color.FromArgb throws if a component maps outside 0..255.
            button_HorizonColor.BackColor = Color.FromArgb((int)(_horizonColor_original._X * 255.0f),
                                                           (int)(_horizonColor_original._Y * 255.0f),
                                                           (int)(_horizonColor_original._Z * 255.0f));
            _skyColor_original = _sceneHandlerDotNET.getSkyColor();
            button_SkyColor.BackColor = Color.FromArgb((int)(_skyColor_original._X * 255.0f),
                                                       (int)(_skyColor_original._Y * 255.0f),
                                                       (int)(_skyColor_original._Z * 255.0f));

            button_HorizonColor.Click += new EventHandler(HorizonColorButton_Click);
            button_SkyColor.Click += new EventHandler(SkyColorButton_Click);

            float sunAzi = _sceneHandlerDotNET.getSunAzimuth();
            float sunAlt = _sceneHandlerDotNET.getSunAltitude();

            // Casting truncates, so an azimuth of 45.7 becomes 45, and Cancel later restores that
            // whole-degree value, not the exact one read.
            azimuth_original = (int)sunAzi;
            azimuth_current = azimuth_original;

            elevation_original = (int)sunAlt;
            elevation_current = elevation_original;

            textBox_Azimuth.Text = azimuth_current.ToString();
            textBox_Elevation.Text = elevation_current.ToString();

            // TrackBar.Value throws unless the value lies within the bar's range, 0..360 for
            // azimuth and 0..90 for elevation, so the handler's angles must start inside those
            // ranges.
            trackBar_Azimuth.Value = azimuth_current;
            trackBar_Elevation.Value = elevation_current;

            button_OK.Click += new EventHandler(OKButton_Click);
            button_Cancel.Click += new EventHandler(CancelButton_Click);

            textBox_Azimuth.Leave += new EventHandler(textBox_Azimuth_Leave);
            textBox_Elevation.Leave += new EventHandler(textBox_Elevation_Leave);

            // Scroll is raised by user moves of the slider, not by the Value assignments in this
            // class, so the text-box handlers can set the slider without re-entering these scroll
            // handlers.
            trackBar_Azimuth.Scroll += new EventHandler(trackBar_Azimuth_Scroll);
            trackBar_Elevation.Scroll += new EventHandler(trackBar_Elevation_Scroll);
        }

        #region Auto generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.TrackBar trackBar_Azimuth;
        private System.Windows.Forms.Label label_Azimuth;
        private System.Windows.Forms.TextBox textBox_Azimuth;
        private System.Windows.Forms.Label label_azi_0;
        private System.Windows.Forms.Label label_azi_360;
        private System.Windows.Forms.Label label_Elevation;
        private System.Windows.Forms.TrackBar trackBar_Elevation;
        private System.Windows.Forms.Label label_el_0;
        private System.Windows.Forms.Label label_el_90;
        private System.Windows.Forms.TextBox textBox_Elevation;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.trackBar_Azimuth = new System.Windows.Forms.TrackBar();
            this.label_Azimuth = new System.Windows.Forms.Label();
            this.textBox_Azimuth = new System.Windows.Forms.TextBox();
            this.label_azi_0 = new System.Windows.Forms.Label();
            this.label_azi_360 = new System.Windows.Forms.Label();
            this.label_Elevation = new System.Windows.Forms.Label();
            this.trackBar_Elevation = new System.Windows.Forms.TrackBar();
            this.label_el_0 = new System.Windows.Forms.Label();
            this.label_el_90 = new System.Windows.Forms.Label();
            this.textBox_Elevation = new System.Windows.Forms.TextBox();
            this.label_HorizonColor = new System.Windows.Forms.Label();
            this.label_SkyColor = new System.Windows.Forms.Label();
            this.button_HorizonColor = new System.Windows.Forms.Button();
            this.button_SkyColor = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Azimuth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Elevation)).BeginInit();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(170, 318);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 10;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(251, 318);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 11;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // trackBar_Azimuth
            // 
            this.trackBar_Azimuth.Location = new System.Drawing.Point(12, 33);
            this.trackBar_Azimuth.Maximum = 360;
            this.trackBar_Azimuth.Name = "trackBar_Azimuth";
            this.trackBar_Azimuth.Size = new System.Drawing.Size(257, 56);
            this.trackBar_Azimuth.TabIndex = 1;
            this.trackBar_Azimuth.TickFrequency = 20;
            // 
            // label_Azimuth
            // 
            this.label_Azimuth.AutoSize = true;
            this.label_Azimuth.Location = new System.Drawing.Point(13, 13);
            this.label_Azimuth.Name = "label_Azimuth";
            this.label_Azimuth.Size = new System.Drawing.Size(62, 17);
            this.label_Azimuth.TabIndex = 0;
            this.label_Azimuth.Text = "Azimuth:";
            // 
            // textBox_Azimuth
            // 
            this.textBox_Azimuth.Location = new System.Drawing.Point(276, 33);
            this.textBox_Azimuth.Name = "textBox_Azimuth";
            this.textBox_Azimuth.Size = new System.Drawing.Size(50, 22);
            this.textBox_Azimuth.TabIndex = 2;
            // 
            // label_azi_0
            // 
            this.label_azi_0.AutoSize = true;
            this.label_azi_0.Location = new System.Drawing.Point(22, 72);
            this.label_azi_0.Name = "label_azi_0";
            this.label_azi_0.Size = new System.Drawing.Size(16, 17);
            this.label_azi_0.TabIndex = 3;
            this.label_azi_0.Text = "0";
            // 
            // label_azi_360
            // 
            this.label_azi_360.AutoSize = true;
            this.label_azi_360.Location = new System.Drawing.Point(237, 72);
            this.label_azi_360.Name = "label_azi_360";
            this.label_azi_360.Size = new System.Drawing.Size(32, 17);
            this.label_azi_360.TabIndex = 4;
            this.label_azi_360.Text = "360";
            this.label_azi_360.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_Elevation
            // 
            this.label_Elevation.AutoSize = true;
            this.label_Elevation.Location = new System.Drawing.Point(12, 121);
            this.label_Elevation.Name = "label_Elevation";
            this.label_Elevation.Size = new System.Drawing.Size(70, 17);
            this.label_Elevation.TabIndex = 5;
            this.label_Elevation.Text = "Elevation:";
            // 
            // trackBar_Elevation
            // 
            this.trackBar_Elevation.Location = new System.Drawing.Point(12, 142);
            this.trackBar_Elevation.Maximum = 90;
            this.trackBar_Elevation.Name = "trackBar_Elevation";
            this.trackBar_Elevation.Size = new System.Drawing.Size(257, 56);
            this.trackBar_Elevation.TabIndex = 6;
            this.trackBar_Elevation.TickFrequency = 5;
            // 
            // label_el_0
            // 
            this.label_el_0.AutoSize = true;
            this.label_el_0.Location = new System.Drawing.Point(22, 180);
            this.label_el_0.Name = "label_el_0";
            this.label_el_0.Size = new System.Drawing.Size(16, 17);
            this.label_el_0.TabIndex = 8;
            this.label_el_0.Text = "0";
            // 
            // label_el_90
            // 
            this.label_el_90.AutoSize = true;
            this.label_el_90.Location = new System.Drawing.Point(240, 180);
            this.label_el_90.Name = "label_el_90";
            this.label_el_90.Size = new System.Drawing.Size(24, 17);
            this.label_el_90.TabIndex = 9;
            this.label_el_90.Text = "90";
            // 
            // textBox_Elevation
            // 
            this.textBox_Elevation.Location = new System.Drawing.Point(276, 142);
            this.textBox_Elevation.Name = "textBox_Elevation";
            this.textBox_Elevation.Size = new System.Drawing.Size(50, 22);
            this.textBox_Elevation.TabIndex = 7;
            // 
            // label_HorizonColor
            // 
            this.label_HorizonColor.AutoSize = true;
            this.label_HorizonColor.Location = new System.Drawing.Point(13, 218);
            this.label_HorizonColor.Name = "label_HorizonColor";
            this.label_HorizonColor.Size = new System.Drawing.Size(96, 17);
            this.label_HorizonColor.TabIndex = 12;
            this.label_HorizonColor.Text = "Horizon color:";
            // 
            // label_SkyColor
            // 
            this.label_SkyColor.AutoSize = true;
            this.label_SkyColor.Location = new System.Drawing.Point(39, 252);
            this.label_SkyColor.Name = "label_SkyColor";
            this.label_SkyColor.Size = new System.Drawing.Size(70, 17);
            this.label_SkyColor.TabIndex = 13;
            this.label_SkyColor.Text = "Sky color:";
            // 
            // button_HorizonColor
            // 
            this.button_HorizonColor.Location = new System.Drawing.Point(115, 215);
            this.button_HorizonColor.Name = "button_HorizonColor";
            this.button_HorizonColor.Size = new System.Drawing.Size(75, 23);
            this.button_HorizonColor.TabIndex = 14;
            this.button_HorizonColor.UseVisualStyleBackColor = true;
            // 
            // button_SkyColor
            // 
            this.button_SkyColor.Location = new System.Drawing.Point(115, 249);
            this.button_SkyColor.Name = "button_SkyColor";
            this.button_SkyColor.Size = new System.Drawing.Size(75, 23);
            this.button_SkyColor.TabIndex = 15;
            this.button_SkyColor.UseVisualStyleBackColor = true;
            // 
            // SunLightDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(338, 353);
            this.Controls.Add(this.button_SkyColor);
            this.Controls.Add(this.button_HorizonColor);
            this.Controls.Add(this.label_SkyColor);
            this.Controls.Add(this.label_HorizonColor);
            this.Controls.Add(this.textBox_Elevation);
            this.Controls.Add(this.label_el_90);
            this.Controls.Add(this.label_el_0);
            this.Controls.Add(this.trackBar_Elevation);
            this.Controls.Add(this.label_Elevation);
            this.Controls.Add(this.label_azi_360);
            this.Controls.Add(this.label_azi_0);
            this.Controls.Add(this.textBox_Azimuth);
            this.Controls.Add(this.label_Azimuth);
            this.Controls.Add(this.trackBar_Azimuth);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SunLightDialog";
            this.Text = "Sunlight Settings";
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Azimuth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Elevation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #region Event handling

        void OKButton_Click(Object sender, EventArgs e)
        {
            // Accepting with Enter keeps focus in the text box; taking it applies the typed value.
            button_OK.Focus();

            button_OK.DialogResult = DialogResult.OK;

            // No scene call is made here, because the handlers already applied every previewed
            // value.
            Close();
        }

        void CancelButton_Click(Object sender, EventArgs e)
        {
            // Restores the angles and both colours recorded at construction, undoing every live
            // change; the form's CancelButton is this button, so pressing Escape also runs this.
            float sunAzi = (float)azimuth_original;
            float sunAlt = (float)elevation_original;

            _sceneHandlerDotNET.setSunDirection(sunAzi, sunAlt);
            _sceneHandlerDotNET.setHorizonColor((float)_horizonColor_original._X,
                                                (float)_horizonColor_original._Y,
                                                (float)_horizonColor_original._Z);
            _sceneHandlerDotNET.setSkyColor((float)_skyColor_original._X,
                                            (float)_skyColor_original._Y,
                                            (float)_skyColor_original._Z);

            Close();
        }

        void HorizonColorButton_Click(Object sender, EventArgs e)
        {
            // A new ColorDialog is created on each click, so it opens at its default colour rather
            // than the button's current one.
            ColorDialog dialog = new ColorDialog();
            dialog.AllowFullOpen = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The button face shows the pick, and the handler receives it as 0..1 floats, so R
                // 128 becomes 128/255, about 0.502.
                button_HorizonColor.BackColor = dialog.Color;
                
                float r = (float)dialog.Color.R;
                float g = (float)dialog.Color.G;
                float b = (float)dialog.Color.B;

                float r1 = r / 255.0f;
                float g1 = g / 255.0f;
                float b1 = b / 255.0f;

                // Applied at once for preview; only Cancel reverts it.
                _sceneHandlerDotNET.setHorizonColor(r1, g1, b1);
            }
        }

        void SkyColorButton_Click(Object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.AllowFullOpen = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Same conversion as for the horizon colour, applied to the sky colour and
                // reverted only by Cancel.
                button_SkyColor.BackColor = dialog.Color;

                float r = (float)dialog.Color.R;
                float g = (float)dialog.Color.G;
                float b = (float)dialog.Color.B;

                float r1 = r / 255.0f;
                float g1 = g / 255.0f;
                float b1 = b / 255.0f;

                _sceneHandlerDotNET.setSkyColor(r1, g1, b1);
            }
        }

        void textBox_Azimuth_Leave(Object sender, EventArgs e)
        {
            int azimuth;
            // Text that is not a number, including an empty box, shows a message and puts back the
            // last accepted azimuth, leaving the scene unchanged.
            if (Int32.TryParse(textBox_Azimuth.Text, out azimuth) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Azimuth.Text = azimuth_current.ToString();
                return;
            }

            // Out-of-range input is clamped rather than rejected, so "400" becomes 360 and "-5"
            // becomes 0; this also keeps the TrackBar.Value assignment below within range.
            if (azimuth < 0)
                azimuth = 0;
            if (azimuth > 360)
                azimuth = 360;

            azimuth_current = azimuth;

            // Writing the value back normalises the text, so "+07" shows as "7".
            textBox_Azimuth.Text = azimuth_current.ToString();
            trackBar_Azimuth.Value = azimuth_current;

            updateSunDirection();
        }

        void textBox_Elevation_Leave(Object sender, EventArgs e)
        {
            int elevation;
            if (Int32.TryParse(textBox_Elevation.Text, out elevation) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Elevation.Text = elevation_current.ToString();
                return;
            }

            // Clamped the same way to the elevation range, so "120" becomes 90.
            if (elevation < 0)
                elevation = 0;
            if (elevation > 90)
                elevation = 90;

            elevation_current = elevation;

            textBox_Elevation.Text = elevation_current.ToString();
            trackBar_Elevation.Value = elevation_current;

            updateSunDirection();
        }

        void trackBar_Azimuth_Scroll(Object sender, EventArgs e)
        {
            // The slider value is already within 0..360, so no clamping is needed; the box is
            // updated to match and the scene follows each scroll step.
            azimuth_current = trackBar_Azimuth.Value;
            textBox_Azimuth.Text = azimuth_current.ToString();

            updateSunDirection();
        }

        void trackBar_Elevation_Scroll(Object sender, EventArgs e)
        {
            elevation_current = trackBar_Elevation.Value;
            textBox_Elevation.Text = elevation_current.ToString();

            updateSunDirection();
        }

        #endregion

        /// <summary>
        /// Sends both current angles together, so changing one angle keeps the other at its last
        /// accepted value.
        /// </summary>
        private void updateSunDirection()
        {
            float sunAzimuth = (float)azimuth_current;
            float sunAltitude = (float)elevation_current;

            _sceneHandlerDotNET.setSunDirection(sunAzimuth, sunAltitude);
        }
    }
}
