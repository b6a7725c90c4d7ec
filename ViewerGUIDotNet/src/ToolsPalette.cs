/*
 * Runs a small fixed-size tool dialog that rebuilds its visible controls from scratch whenever one
 * of its mode buttons or measure-mode radio buttons changes. The constructor creates every control
 * once and wires the handlers. UpdateEverything then empties the form's Controls collection and
 * re-adds only the groups that fit the current state: the five toggle buttons always, and the
 * measure widgets only while Measure is checked. The five toggle buttons act as a group where a
 * user check leaves at most one of them checked. Two guard flags stop the handlers from
 * re-entering while the code itself is changing Checked values. A user close only hides the form,
 * so the same instance and its control state come back on the next show.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Pipes;
using Newtonsoft.Json;
using daltaRio;

namespace ViewerGUIDotNet
{
	/// <summary>
	/// Summary description for ToolsPalette.
	/// </summary>
	public class ToolsPalette : System.Windows.Forms.Form
    {
        /// <summary>
        /// REGULAR and CENTER match the two measure radio buttons;
        /// RadioButtons_Measure_MeasureMode_CheckedChanged maps the radio states to this enum, and
        /// UpdateEverything maps it back.
        /// </summary>
        private enum MESAURE_MODE { REGULAR, CENTER };
        /// <summary>
        /// Holds the measure mode across rebuilds; SetupMeasure writes it back into the radio
        /// buttons each time the measure group is re-added.
        /// </summary>
        private MESAURE_MODE _measureMode;
        /// <summary>
        /// Set only while SetupMeasure assigns the radio buttons' Checked values, so the
        /// CheckedChanged events those writes raise return at once.
        /// </summary>
        private bool _skipMeasureModeEvent;
        /// <summary>
        /// Set while one toggle-button handler unchecks the others, so their CheckedChanged
        /// handlers skip both the group logic and a second rebuild.
        /// </summary>
        private bool _skipBaseButtonEvents;
        private System.Windows.Forms.CheckBox _checkBox_Measure;
        private System.Windows.Forms.CheckBox _checkBox_Annotation;
        private System.Windows.Forms.CheckBox _checkBox_Properties;
        private System.Windows.Forms.CheckBox _checkBox_Sectioning;
        private System.Windows.Forms.Label _label_Measure_SnapRadius;
        private System.Windows.Forms.TrackBar _trackBar_Measure_SnapRadius;
        private System.Windows.Forms.TextBox _textBox_Measure_SnapRadius;
        private System.Windows.Forms.CheckBox _checkBox_Measure_VertexSnap;
        private System.Windows.Forms.CheckBox _checkBox_Measure_EdgeSnap;
        private System.Windows.Forms.CheckBox _checkBox_Measure_PlaneSnap;
        private System.Windows.Forms.Button _button_Measure_AddLabel;
        private System.Windows.Forms.RadioButton _radioButton_Measure_Regular;
        private System.Windows.Forms.RadioButton _radioButton_Measure_Center;
        private System.Windows.Forms.CheckBox _checkBox_Geometry;
        /// <summary>
        /// Kept from the constructor and set to null in the FormClosing handler when the close did
        /// not come from the user.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The order matters: controls must exist before handlers can be attached to them, and
		/// handlers are attached only after the initial Checked values are set in
		/// CreateAllControls, so those writes run no handler code.
		/// </summary>
		public ToolsPalette(SceneHandlerDotNET theSceneHandler)
		{
            _sceneHandlerDotNET = theSceneHandler;
            // Starts as REGULAR to agree with the Regular radio button, which CreateAllControls
            // creates already checked.
            _measureMode = MESAURE_MODE.REGULAR;
            CreateAllControls();
            SetupAllEventHandlers();
            // First build of the visible controls: all toggle buttons start unchecked, so only the
            // five toggle buttons are added.
            UpdateEverything();

            // Uses a close handler, so closing the window by hand keeps the instance alive rather
            // than disposing it.
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SectioningDialog_FormClosing);
		}

        private void SetupAllEventHandlers()
        {
            // Both radio buttons share one handler, which reads both Checked states, so it does
            // not matter which button raised the event.
            _radioButton_Measure_Regular.CheckedChanged += new System.EventHandler(RadioButtons_Measure_MeasureMode_CheckedChanged);
            _radioButton_Measure_Center.CheckedChanged += new System.EventHandler(RadioButtons_Measure_MeasureMode_CheckedChanged);
            _checkBox_Measure.CheckedChanged += new System.EventHandler(this.BaseButtons_CheckedChanged_Measure);
            _checkBox_Annotation.CheckedChanged += new System.EventHandler(this.BaseButtons_CheckedChanged_Annotation);
            _checkBox_Properties.CheckedChanged += new System.EventHandler(this.BaseButtons_CheckedChanged_Properties);
            _checkBox_Sectioning.CheckedChanged += new System.EventHandler(BaseButtons_CheckedChanged_Sectioning);
            _checkBox_Geometry.CheckedChanged += new System.EventHandler(BaseButtons_CheckedChanged_Geometry);
        }

        /// <summary>
        /// Makes the toggle buttons mutually exclusive. Example: with Annotation checked, a click
        /// on Measure lands here with Measure checked, unchecks Annotation (its handler returns
        /// early because of the flag), and then rebuilds the form once. Unchecking Measure leaves
        /// the other buttons alone and still rebuilds.
        /// </summary>
        private void BaseButtons_CheckedChanged_Measure(object sender, System.EventArgs e)
        {
            if (_skipBaseButtonEvents == true)
            {
                return;
            }

            // Each write of false below raises that box's CheckedChanged synchronously, but only
            // when the value actually changes; without this flag each of those handlers would run
            // its own rebuild.
            _skipBaseButtonEvents = true;
            if (_checkBox_Measure.Checked == true)
            {
                _checkBox_Annotation.Checked = false;
                _checkBox_Properties.Checked = false;
                _checkBox_Sectioning.Checked = false;
                _checkBox_Geometry.Checked = false;
            }
            // Cleared before the rebuild so the next user click on any toggle button is handled
            // normally.
            _skipBaseButtonEvents = false;
            // Runs for both checking and unchecking, so removing the check from Measure also
            // removes the measure widgets.
            this.UpdateEverything();
        }

        /// <summary>
        /// Follows the same pattern as the Measure handler, with Annotation as the button that
        /// stays checked; no Annotation-specific controls are added in UpdateEverything, so the
        /// rebuild only drops the measure group.
        /// </summary>
        private void BaseButtons_CheckedChanged_Annotation(object sender, System.EventArgs e)
        {
            if (_skipBaseButtonEvents == true)
            {
                return;
            }

            _skipBaseButtonEvents = true;
            if (_checkBox_Annotation.Checked == true)
            {
                _checkBox_Measure.Checked = false;
                _checkBox_Properties.Checked = false;
                _checkBox_Sectioning.Checked = false;
                _checkBox_Geometry.Checked = false;
            }
            _skipBaseButtonEvents = false;
            this.UpdateEverything();
        }

        /// <summary>
        /// Same exclusive-check pattern for Properties; the rebuild leaves only the five toggle
        /// buttons on the form.
        /// </summary>
        private void BaseButtons_CheckedChanged_Properties(object sender, System.EventArgs e)
        {
            if (_skipBaseButtonEvents == true)
            {
                return;
            }

            _skipBaseButtonEvents = true;
            if (_checkBox_Properties.Checked == true)
            {
                _checkBox_Annotation.Checked = false;
                _checkBox_Measure.Checked = false;
                _checkBox_Sectioning.Checked = false;
                _checkBox_Geometry.Checked = false;
            }
            _skipBaseButtonEvents = false;
            this.UpdateEverything();
        }

        /// <summary>
        /// Same exclusive-check pattern for Sectioning, again followed by one rebuild after the
        /// flag is cleared.
        /// </summary>
        private void BaseButtons_CheckedChanged_Sectioning(object sender, System.EventArgs e)
        {
            if (_skipBaseButtonEvents == true)
            {
                return;
            }

            _skipBaseButtonEvents = true;
            if (_checkBox_Sectioning.Checked == true)
            {
                _checkBox_Annotation.Checked = false;
                _checkBox_Properties.Checked = false;
                _checkBox_Measure.Checked = false;
                _checkBox_Geometry.Checked = false;
            }
            _skipBaseButtonEvents = false;
            this.UpdateEverything();
        }

        /// <summary>
        /// Same exclusive-check pattern for Geometry; Geometry sits alone on the third row of the
        /// toggle buttons, at (12, 94).
        /// </summary>
        private void BaseButtons_CheckedChanged_Geometry(object sender, System.EventArgs e)
        {
            if (_skipBaseButtonEvents == true)
            {
                return;
            }

            _skipBaseButtonEvents = true;
            if (_checkBox_Geometry.Checked == true)
            {
                _checkBox_Annotation.Checked = false;
                _checkBox_Properties.Checked = false;
                _checkBox_Sectioning.Checked = false;
                _checkBox_Measure.Checked = false;
            }
            _skipBaseButtonEvents = false;
            this.UpdateEverything();
        }

        /// <summary>
        /// A user click on a radio button raises CheckedChanged twice, once for the button being
        /// cleared and once for the button being set. Example: going from Regular to Center, the
        /// first event may see neither button checked, so _measureMode keeps its value and nothing
        /// happens. The event that sees Center checked changes the mode and rebuilds once.
        /// </summary>
        private void RadioButtons_Measure_MeasureMode_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_skipMeasureModeEvent == true)
            {
                return;
            }

            // Kept so the rebuild below runs only on a real change of mode.
            MESAURE_MODE theOldValue = _measureMode;
            if (_radioButton_Measure_Regular.Checked == true)
            {
                _measureMode = MESAURE_MODE.REGULAR;
            }
            else if (_radioButton_Measure_Center.Checked == true)
            {
                _measureMode = MESAURE_MODE.CENTER;
            }

            // Skips the rebuild when neither button is checked or the mode is unchanged, which
            // covers the extra event from the radio pair.
            if (theOldValue != _measureMode)
            {
                UpdateEverything();
            }
        }

        /// <summary>
        /// Creates and lays out every control once, including the ones that are not shown yet.
        /// Their positions are fixed here, so the rebuilds only add or remove controls and never
        /// move them.
        /// </summary>
        private void CreateAllControls()
        {
            this._checkBox_Measure = new System.Windows.Forms.CheckBox();
            this._checkBox_Annotation = new System.Windows.Forms.CheckBox();
            this._checkBox_Properties = new System.Windows.Forms.CheckBox();
            this._checkBox_Sectioning = new System.Windows.Forms.CheckBox();
            this._checkBox_Geometry = new System.Windows.Forms.CheckBox();
            this._label_Measure_SnapRadius = new System.Windows.Forms.Label();
            this._trackBar_Measure_SnapRadius = new System.Windows.Forms.TrackBar();
            this._textBox_Measure_SnapRadius = new System.Windows.Forms.TextBox();
            this._checkBox_Measure_VertexSnap = new System.Windows.Forms.CheckBox();
            this._checkBox_Measure_EdgeSnap = new System.Windows.Forms.CheckBox();
            this._checkBox_Measure_PlaneSnap = new System.Windows.Forms.CheckBox();
            this._button_Measure_AddLabel = new System.Windows.Forms.Button();
            this._radioButton_Measure_Regular = new System.Windows.Forms.RadioButton();
            this._radioButton_Measure_Center = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).BeginInit();
            // The BeginInit/SuspendLayout calls pair with the EndInit/ResumeLayout calls at the
            // end, so the form does not lay itself out again after each property assignment.
            this.SuspendLayout();
            //
            // _checkBox_Measure
            //
            this._checkBox_Measure.Appearance = System.Windows.Forms.Appearance.Button;
            // The toggle buttons form a two-column grid of 110x35 cells at x 12 and 128, with rows
            // at y 12, 53 and 94.
            this._checkBox_Measure.Location = new System.Drawing.Point(12, 12);
            this._checkBox_Measure.MinimumSize = new System.Drawing.Size(110, 35);
            this._checkBox_Measure.Name = "checkBox_Measure";
            this._checkBox_Measure.Size = new System.Drawing.Size(110, 35);
            this._checkBox_Measure.TabIndex = 0;
            this._checkBox_Measure.Text = "Measure";
            this._checkBox_Measure.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBox_Measure.UseVisualStyleBackColor = true;
            //
            // _checkBox_Annotation
            //
            this._checkBox_Annotation.Appearance = System.Windows.Forms.Appearance.Button;
            this._checkBox_Annotation.Location = new System.Drawing.Point(128, 12);
            this._checkBox_Annotation.MinimumSize = new System.Drawing.Size(110, 35);
            this._checkBox_Annotation.Name = "checkBox_Annotation";
            this._checkBox_Annotation.Size = new System.Drawing.Size(110, 35);
            this._checkBox_Annotation.TabIndex = 1;
            this._checkBox_Annotation.Text = "Annotation";
            this._checkBox_Annotation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBox_Annotation.UseVisualStyleBackColor = true;
            //
            // _checkBox_Properties
            //
            this._checkBox_Properties.Appearance = System.Windows.Forms.Appearance.Button;
            this._checkBox_Properties.Location = new System.Drawing.Point(12, 53);
            this._checkBox_Properties.MinimumSize = new System.Drawing.Size(110, 35);
            this._checkBox_Properties.Name = "checkBox_Properties";
            this._checkBox_Properties.Size = new System.Drawing.Size(110, 35);
            this._checkBox_Properties.TabIndex = 2;
            this._checkBox_Properties.Text = "Properties";
            this._checkBox_Properties.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBox_Properties.UseVisualStyleBackColor = true;
            //
            // _checkBox_Sectioning
            //
            this._checkBox_Sectioning.Appearance = System.Windows.Forms.Appearance.Button;
            this._checkBox_Sectioning.Location = new System.Drawing.Point(128, 53);
            this._checkBox_Sectioning.MinimumSize = new System.Drawing.Size(110, 35);
            this._checkBox_Sectioning.Name = "checkBox_Sectioning";
            this._checkBox_Sectioning.Size = new System.Drawing.Size(110, 35);
            this._checkBox_Sectioning.TabIndex = 3;
            this._checkBox_Sectioning.Text = "Sectioning";
            this._checkBox_Sectioning.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBox_Sectioning.UseVisualStyleBackColor = true;
            //
            // _label_Measure_SnapRadius
            //
            this._label_Measure_SnapRadius.AutoSize = true;
            // The snap-radius label, text box and track bar share the band from y 183 to y 266,
            // below the radio buttons at y 150.
            this._label_Measure_SnapRadius.Location = new System.Drawing.Point(9, 186);
            this._label_Measure_SnapRadius.Name = "label_Measure_SnapRadius";
            this._label_Measure_SnapRadius.Size = new System.Drawing.Size(113, 17);
            this._label_Measure_SnapRadius.TabIndex = 4;
            this._label_Measure_SnapRadius.Text = "Snap radius (m):";
            //
            // _trackBar_Measure_SnapRadius
            //
            this._trackBar_Measure_SnapRadius.Location = new System.Drawing.Point(12, 210);
            this._trackBar_Measure_SnapRadius.Name = "trackBar_Measure_SnapRadius";
            this._trackBar_Measure_SnapRadius.Size = new System.Drawing.Size(226, 56);
            this._trackBar_Measure_SnapRadius.TabIndex = 5;
            //
            // _textBox_Measure_SnapRadius
            //
            this._textBox_Measure_SnapRadius.Location = new System.Drawing.Point(128, 183);
            this._textBox_Measure_SnapRadius.Name = "textBox_Measure_SnapRadius";
            this._textBox_Measure_SnapRadius.Size = new System.Drawing.Size(66, 22);
            this._textBox_Measure_SnapRadius.TabIndex = 6;
            //
            // _checkBox_Measure_VertexSnap
            //
            this._checkBox_Measure_VertexSnap.AutoSize = true;
            this._checkBox_Measure_VertexSnap.Location = new System.Drawing.Point(12, 272);
            this._checkBox_Measure_VertexSnap.Name = "checkBox_Measure_VertexSnap";
            this._checkBox_Measure_VertexSnap.Size = new System.Drawing.Size(105, 21);
            this._checkBox_Measure_VertexSnap.TabIndex = 7;
            this._checkBox_Measure_VertexSnap.Text = "Vertex snap";
            this._checkBox_Measure_VertexSnap.UseVisualStyleBackColor = true;
            //
            // _checkBox_Measure_EdgeSnap
            //
            this._checkBox_Measure_EdgeSnap.AutoSize = true;
            this._checkBox_Measure_EdgeSnap.Location = new System.Drawing.Point(12, 299);
            this._checkBox_Measure_EdgeSnap.Name = "checkBox_Measure_EdgeSnap";
            this._checkBox_Measure_EdgeSnap.Size = new System.Drawing.Size(98, 21);
            this._checkBox_Measure_EdgeSnap.TabIndex = 8;
            this._checkBox_Measure_EdgeSnap.Text = "Edge snap";
            this._checkBox_Measure_EdgeSnap.UseVisualStyleBackColor = true;
            //
            // _checkBox_Measure_PlaneSnap
            //
            this._checkBox_Measure_PlaneSnap.AutoSize = true;
            this._checkBox_Measure_PlaneSnap.Location = new System.Drawing.Point(12, 326);
            this._checkBox_Measure_PlaneSnap.Name = "checkBox_Measure_PlaneSnap";
            this._checkBox_Measure_PlaneSnap.Size = new System.Drawing.Size(101, 21);
            this._checkBox_Measure_PlaneSnap.TabIndex = 9;
            this._checkBox_Measure_PlaneSnap.Text = "Plane snap";
            this._checkBox_Measure_PlaneSnap.UseVisualStyleBackColor = true;
            //
            // _button_Measure_AddLabel
            //
            this._button_Measure_AddLabel.Location = new System.Drawing.Point(12, 372);
            this._button_Measure_AddLabel.Name = "button_Measure_AddLabel";
            this._button_Measure_AddLabel.Size = new System.Drawing.Size(227, 35);
            this._button_Measure_AddLabel.TabIndex = 10;
            this._button_Measure_AddLabel.Text = "ADD LABEL";
            this._button_Measure_AddLabel.UseVisualStyleBackColor = true;
            //
            // _radioButton_Measure_Regular
            //
            this._radioButton_Measure_Regular.AutoSize = true;
            this._radioButton_Measure_Regular.Location = new System.Drawing.Point(12, 150);
            this._radioButton_Measure_Regular.Name = "radioButton_Measure_Regular";
            this._radioButton_Measure_Regular.Size = new System.Drawing.Size(79, 21);
            this._radioButton_Measure_Regular.TabIndex = 11;
            this._radioButton_Measure_Regular.TabStop = true;
            this._radioButton_Measure_Regular.Text = "Regular";
            this._radioButton_Measure_Regular.UseVisualStyleBackColor = true;
            // Regular starts checked to agree with _measureMode; the handler is not attached yet,
            // so this write runs no code.
            this._radioButton_Measure_Regular.Checked = true;
            //
            // _radioButton_Measure_Center
            //
            this._radioButton_Measure_Center.AutoSize = true;
            this._radioButton_Measure_Center.Location = new System.Drawing.Point(128, 150);
            this._radioButton_Measure_Center.Name = "radioButton_Measure_Center";
            this._radioButton_Measure_Center.Size = new System.Drawing.Size(71, 21);
            this._radioButton_Measure_Center.TabIndex = 12;
            this._radioButton_Measure_Center.TabStop = true;
            this._radioButton_Measure_Center.Text = "Center";
            this._radioButton_Measure_Center.UseVisualStyleBackColor = true;
            this._radioButton_Measure_Center.Checked = false;
            //
            // _checkBox_Geometry
            //
            this._checkBox_Geometry.Appearance = System.Windows.Forms.Appearance.Button;
            this._checkBox_Geometry.Location = new System.Drawing.Point(12, 94);
            this._checkBox_Geometry.MinimumSize = new System.Drawing.Size(110, 35);
            this._checkBox_Geometry.Name = "checkBox_Geometry";
            this._checkBox_Geometry.Size = new System.Drawing.Size(110, 35);
            this._checkBox_Geometry.TabIndex = 13;
            this._checkBox_Geometry.Text = "Geometry";
            this._checkBox_Geometry.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBox_Geometry.UseVisualStyleBackColor = true;
            //
            // ToolsPalette
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // The client area is sized for the full measure layout, down to the Add Label button
            // at y 372 to 407. Smaller layouts leave blank space because the dialog cannot be
            // resized.
            this.ClientSize = new System.Drawing.Size(251, 434);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToolsPalette";
            this.Text = "Tools";
            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Every change rebuilds the whole form from an empty Controls collection instead of
        /// toggling Visible. Example: with Measure checked in Regular mode the form holds 14
        /// controls (5 toggle buttons, 2 radios, 7 snap widgets); with Measure unchecked it holds
        /// only the 5 toggle buttons.
        /// </summary>
        private void UpdateEverything()
        {
            // Controls.Clear removes the controls without disposing them, so the same instances,
            // still held in fields with their Checked and Text values, can be added again below.
            ClearAllComponents();

            SetupBase();
            if (_checkBox_Measure.Checked == true)
            {
                SetupMeasure();
                // Reads the radio button directly; SetupMeasure has just synced it with
                // _measureMode.
                if (_radioButton_Measure_Regular.Checked == true)
                {
                    SetupMeasureRegular();
                }
                else
                {
                    SetupMeasureCenter();
                }
            }
        }

        private void ClearAllComponents()
        {
            this.SuspendLayout();
            // Removing everything first means each Setup method only adds controls, so a group
            // that is no longer wanted simply is not re-added.
            this.Controls.Clear();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds the two measure-mode radio buttons and restores their Checked states from
        /// _measureMode, because the field and not the controls is treated as the record of the
        /// mode.
        /// </summary>
        private void SetupMeasure()
        {
            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).BeginInit();
            this.SuspendLayout();

            this.Controls.Add(this._radioButton_Measure_Center);
            this.Controls.Add(this._radioButton_Measure_Regular);

            // Set so the Checked writes below do not run the radio handler while the form is in
            // the middle of a rebuild.
            _skipMeasureModeEvent = true;
            // Both buttons are written explicitly so the pair always ends with exactly one
            // checked, matching _measureMode.
            if (_measureMode == MESAURE_MODE.REGULAR)
            {
                _radioButton_Measure_Regular.Checked = true;
                _radioButton_Measure_Center.Checked = false;
            }
            else
            {
                _radioButton_Measure_Regular.Checked = false;
                _radioButton_Measure_Center.Checked = true;
            }
            _skipMeasureModeEvent = false;

            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds the snap-radius label, text box, track bar, the three snap check boxes and the Add
        /// Label button. These are shown only when Measure is checked and the Regular radio is
        /// selected.
        /// </summary>
        private void SetupMeasureRegular()
        {
            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).BeginInit();
            this.SuspendLayout();

            this.Controls.Add(this._button_Measure_AddLabel);
            this.Controls.Add(this._checkBox_Measure_PlaneSnap);
            this.Controls.Add(this._checkBox_Measure_EdgeSnap);
            this.Controls.Add(this._checkBox_Measure_VertexSnap);
            this.Controls.Add(this._textBox_Measure_SnapRadius);
            this.Controls.Add(this._trackBar_Measure_SnapRadius);
            this.Controls.Add(this._label_Measure_SnapRadius);

            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SetupMeasureCenter()
        {
        }

        /// <summary>
        /// Re-adds the five toggle buttons. It is called at the start of every rebuild, so they
        /// stay visible in every state.
        /// </summary>
        private void SetupBase()
        {
            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).BeginInit();
            this.SuspendLayout();

            this.Controls.Add(this._checkBox_Geometry);
            this.Controls.Add(this._checkBox_Sectioning);
            this.Controls.Add(this._checkBox_Properties);
            this.Controls.Add(this._checkBox_Annotation);
            this.Controls.Add(this._checkBox_Measure);

            ((System.ComponentModel.ISupportInitialize)(this._trackBar_Measure_SnapRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the container is released here when disposing is true; base.Dispose then runs
			// the Form's own cleanup.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// When the user closes the window, the close is cancelled and the form is hidden, so the
        /// palette can be shown again with its state intact. Any other close reason lets the close
        /// go ahead and drops the scene handler reference.
        /// </summary>
        private void SectioningDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
                this.Hide();
            }
            else
            {
                // Runs for close reasons other than UserClosing; the form is not cancelled here,
                // so it actually closes.
                _sceneHandlerDotNET = null;
            }
        }

        private void ResetButton_Click(object sender, System.EventArgs e)
        {
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
        }
    }
}
