/*
 * A modal dialog that edits a colour including its alpha, with _color as its single state. The
 * Color setter moves the slider, whose ValueChanged handler rebuilds _color with the slider's
 * alpha. "Color..." opens the standard colour dialog seeded with the opaque RGB and keeps the
 * current alpha. Cancel does not restore an earlier value, so Color reflects the last edit either
 * way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal colour dialog with an alpha channel: "Color..." picks red, green and blue in the
    /// standard colour dialog, the slider sets the alpha. Color holds the result after OK.
    /// </summary>
    public class AlphaColorDialog : Form
    {
        /// <summary>
        /// Opaque white until Color is set, matching the slider's start at 255.
        /// </summary>
        private Color _color = Color.White;

        private System.Windows.Forms.Panel panel_Preview;
        private System.Windows.Forms.Button button_Color;
        private System.Windows.Forms.Label label_Alpha;
        private System.Windows.Forms.TrackBar trackBar_Alpha;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public bool AllowFullOpen = true;
        public bool SolidColorOnly = false;

        public AlphaColorDialog()
        {
            InitializeComponent();

            this.button_Color.Click += new EventHandler(ColorButton_Click);
            this.trackBar_Alpha.ValueChanged += new EventHandler(trackBar_Alpha_ValueChanged);
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // ValueChanged fires only if the alpha differs; the handler rebuilds _color from
                // the same ARGB, so _color ends equal to value either way.
                this.trackBar_Alpha.Value = _color.A;
                updatePreview();
            }
        }

        private void updatePreview()
        {
            // Built without alpha, so the panel shows the pure RGB while the label carries the
            // alpha.
            this.panel_Preview.BackColor = Color.FromArgb(_color.R, _color.G, _color.B);
            this.label_Alpha.Text = "Alpha: " + _color.A.ToString();
        }

        private void ColorButton_Click(object sender, EventArgs e)
        {
            using (ColorDialog colorDialog = new ColorDialog())
            {
                colorDialog.AllowFullOpen = AllowFullOpen;
                colorDialog.SolidColorOnly = SolidColorOnly;
                colorDialog.Color = Color.FromArgb(_color.R, _color.G, _color.B);
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    // The current alpha is kept: alpha 128 and a picked pure red give ARGB (128,
                    // 255, 0, 0).
                    _color = Color.FromArgb(_color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                    updatePreview();
                }
            }
        }

        private void trackBar_Alpha_ValueChanged(object sender, EventArgs e)
        {
            // Only the alpha changes here; RGB comes from _color.
            _color = Color.FromArgb(this.trackBar_Alpha.Value, _color.R, _color.G, _color.B);
            updatePreview();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel_Preview = new System.Windows.Forms.Panel();
            this.button_Color = new System.Windows.Forms.Button();
            this.label_Alpha = new System.Windows.Forms.Label();
            this.trackBar_Alpha = new System.Windows.Forms.TrackBar();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Alpha)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_Preview
            // 
            this.panel_Preview.BackColor = System.Drawing.Color.White;
            this.panel_Preview.BorderStyle = BorderStyle.FixedSingle;
            this.panel_Preview.Location = new System.Drawing.Point(12, 12);
            this.panel_Preview.Name = "panel_Preview";
            this.panel_Preview.Size = new System.Drawing.Size(96, 32);
            // 
            // button_Color
            // 
            this.button_Color.Location = new System.Drawing.Point(120, 16);
            this.button_Color.Name = "button_Color";
            this.button_Color.Size = new System.Drawing.Size(100, 23);
            this.button_Color.TabIndex = 0;
            this.button_Color.Text = "Color...";
            this.button_Color.UseVisualStyleBackColor = true;
            // 
            // label_Alpha
            // 
            this.label_Alpha.AutoSize = true;
            this.label_Alpha.Location = new System.Drawing.Point(12, 58);
            this.label_Alpha.Name = "label_Alpha";
            this.label_Alpha.Text = "Alpha: 255";
            // 
            // trackBar_Alpha
            // 
            this.trackBar_Alpha.Location = new System.Drawing.Point(12, 80);
            this.trackBar_Alpha.Maximum = 255;
            this.trackBar_Alpha.Name = "trackBar_Alpha";
            this.trackBar_Alpha.Size = new System.Drawing.Size(258, 45);
            this.trackBar_Alpha.TabIndex = 1;
            this.trackBar_Alpha.TickFrequency = 51;
            this.trackBar_Alpha.Value = 255;
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 135);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 135);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // AlphaColorDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 170);
            this.Controls.Add(this.panel_Preview);
            this.Controls.Add(this.button_Color);
            this.Controls.Add(this.label_Alpha);
            this.Controls.Add(this.trackBar_Alpha);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlphaColorDialog";
            this.Text = "Color";
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Alpha)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
