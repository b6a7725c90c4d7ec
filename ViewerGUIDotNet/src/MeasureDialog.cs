/*
 * Holds the snap settings for distance measuring, shows them in a small dialog, and sends them to
 * the scene handler each time one changes. The constructor sets the starting values, wires the
 * controls, and then sends the whole set once. After that, each checkbox, radio button or radius
 * handler updates its own field and calls setMeasureDistanceSnapSettings with all seven values,
 * read from the fields. The radius text is checked and parsed before it is stored. Closing the
 * window by the user hides it and turns measure mode off, so the same instance and its settings
 * stay alive for the next showing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using daltaRio;

namespace ViewerGUIDotNet
{
    public class MeasureDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Passed in by the constructor and used by every handler, so it has to be set before any
        /// event can fire.
        /// </summary>
        SceneHandlerDotNET _sceneHandlerDotNET;

        private System.Windows.Forms.CheckBox checkBox_EdgeSnap;
        private System.Windows.Forms.CheckBox checkBox_VertexSnap;
        private System.Windows.Forms.CheckBox checkBox_PlaneSnap;
        private System.Windows.Forms.Label label1;
        private RadioButton radioButton_General;
        private RadioButton radioButton_ForceCenter;
        private CheckBox checkBox_CenterSnap;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox_Radius;
        private System.Windows.Forms.Label label_Radius;

        /// <summary>
        /// These fields mirror the controls. Every call to the scene handler passes all of them, so
        /// one changed option still sends the full, current set.
        /// </summary>
        float _snapRadius;
        bool _useVertexSnap;
        bool _useEdgeSnap;
        bool _usePlaneSnap;
        bool _useCenterSnap;
        bool _useForceCenterSnap;

        //// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit Dispose; on the finalizer path the base
            // class is still called.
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
            this.textBox_Radius = new System.Windows.Forms.TextBox();
            this.label_Radius = new System.Windows.Forms.Label();
            this.checkBox_EdgeSnap = new System.Windows.Forms.CheckBox();
            this.checkBox_VertexSnap = new System.Windows.Forms.CheckBox();
            this.checkBox_PlaneSnap = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButton_General = new System.Windows.Forms.RadioButton();
            this.radioButton_ForceCenter = new System.Windows.Forms.RadioButton();
            this.checkBox_CenterSnap = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // textBox_Radius
            // 
            this.textBox_Radius.Location = new System.Drawing.Point(539, 35);
            this.textBox_Radius.Name = "textBox_Radius";
            this.textBox_Radius.Size = new System.Drawing.Size(83, 22);
            this.textBox_Radius.TabIndex = 2;
            // 
            // label_Radius
            // 
            this.label_Radius.AutoSize = true;
            this.label_Radius.Location = new System.Drawing.Point(483, 38);
            this.label_Radius.Name = "label_Radius";
            this.label_Radius.Size = new System.Drawing.Size(56, 17);
            this.label_Radius.TabIndex = 7;
            this.label_Radius.Text = "Radius:";
            // 
            // checkBox_EdgeSnap
            // 
            this.checkBox_EdgeSnap.AutoSize = true;
            this.checkBox_EdgeSnap.Checked = true;
            this.checkBox_EdgeSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_EdgeSnap.Location = new System.Drawing.Point(146, 37);
            this.checkBox_EdgeSnap.Name = "checkBox_EdgeSnap";
            this.checkBox_EdgeSnap.Size = new System.Drawing.Size(98, 21);
            this.checkBox_EdgeSnap.TabIndex = 16;
            this.checkBox_EdgeSnap.Text = "Edge snap";
            this.checkBox_EdgeSnap.UseVisualStyleBackColor = true;
            // 
            // checkBox_VertexSnap
            // 
            this.checkBox_VertexSnap.AutoSize = true;
            this.checkBox_VertexSnap.Checked = true;
            this.checkBox_VertexSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_VertexSnap.Location = new System.Drawing.Point(35, 37);
            this.checkBox_VertexSnap.Name = "checkBox_VertexSnap";
            this.checkBox_VertexSnap.Size = new System.Drawing.Size(105, 21);
            this.checkBox_VertexSnap.TabIndex = 17;
            this.checkBox_VertexSnap.Text = "Vertex snap";
            this.checkBox_VertexSnap.UseVisualStyleBackColor = true;
            // 
            // checkBox_PlaneSnap
            // 
            this.checkBox_PlaneSnap.AutoSize = true;
            this.checkBox_PlaneSnap.Checked = true;
            this.checkBox_PlaneSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_PlaneSnap.Location = new System.Drawing.Point(250, 37);
            this.checkBox_PlaneSnap.Name = "checkBox_PlaneSnap";
            this.checkBox_PlaneSnap.Size = new System.Drawing.Size(101, 21);
            this.checkBox_PlaneSnap.TabIndex = 18;
            this.checkBox_PlaneSnap.Text = "Plane snap";
            this.checkBox_PlaneSnap.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(628, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(19, 17);
            this.label1.TabIndex = 19;
            this.label1.Text = "m";
            // 
            // radioButton_General
            // 
            this.radioButton_General.AutoSize = true;
            this.radioButton_General.Checked = true;
            this.radioButton_General.Location = new System.Drawing.Point(12, 10);
            this.radioButton_General.Name = "radioButton_General";
            this.radioButton_General.Size = new System.Drawing.Size(80, 21);
            this.radioButton_General.TabIndex = 20;
            this.radioButton_General.TabStop = true;
            this.radioButton_General.Text = "General";
            this.radioButton_General.UseVisualStyleBackColor = true;
            // 
            // radioButton_ForceCenter
            // 
            this.radioButton_ForceCenter.AutoSize = true;
            this.radioButton_ForceCenter.Location = new System.Drawing.Point(12, 75);
            this.radioButton_ForceCenter.Name = "radioButton_ForceCenter";
            this.radioButton_ForceCenter.Size = new System.Drawing.Size(143, 21);
            this.radioButton_ForceCenter.TabIndex = 21;
            this.radioButton_ForceCenter.Text = "Force Center (c/c)";
            this.radioButton_ForceCenter.UseVisualStyleBackColor = true;
            // 
            // checkBox_CenterSnap
            // 
            this.checkBox_CenterSnap.AutoSize = true;
            this.checkBox_CenterSnap.Checked = true;
            this.checkBox_CenterSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_CenterSnap.Location = new System.Drawing.Point(357, 38);
            this.checkBox_CenterSnap.Name = "checkBox_CenterSnap";
            this.checkBox_CenterSnap.Size = new System.Drawing.Size(107, 21);
            this.checkBox_CenterSnap.TabIndex = 22;
            this.checkBox_CenterSnap.Text = "Center snap";
            this.checkBox_CenterSnap.UseVisualStyleBackColor = true;
            // 
            // MeasureDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(658, 113);
            this.Controls.Add(this.checkBox_CenterSnap);
            this.Controls.Add(this.radioButton_ForceCenter);
            this.Controls.Add(this.radioButton_General);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_PlaneSnap);
            this.Controls.Add(this.checkBox_VertexSnap);
            this.Controls.Add(this.checkBox_EdgeSnap);
            this.Controls.Add(this.label_Radius);
            this.Controls.Add(this.textBox_Radius);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MeasureDialog";
            this.Text = "Measure Distance";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        /// <summary>
        /// Fields and controls are given their values before any handler is attached, so the setup
        /// does not send settings once per control; the single call at the end sends the starting
        /// state.
        /// </summary>
        public MeasureDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();
            _sceneHandlerDotNET = theSceneHandler;

            _snapRadius = 0.1f;
            _useVertexSnap = true;
            _useEdgeSnap = true;
            _usePlaneSnap = true;
            _useCenterSnap = true;
            _useForceCenterSnap = false;

            FormClosing += new FormClosingEventHandler(SectioningDialog_FormClosing);

            // With the starting value 0.1 this writes the current culture's text for it. Later
            // parse checks compare against that same text.
            textBox_Radius.Text = _snapRadius.ToString();
            checkBox_VertexSnap.Checked = true;
            checkBox_EdgeSnap.Checked = true;
            checkBox_PlaneSnap.Checked = true;
            checkBox_CenterSnap.Checked = true;

            checkBox_VertexSnap.CheckedChanged += new EventHandler(checkBox_VertexSnap_Changed);
            checkBox_EdgeSnap.CheckedChanged += new EventHandler(checkBox_EdgeSnap_Changed);
            checkBox_PlaneSnap.CheckedChanged += new EventHandler(checkBox_PlaneSnap_Changed);
            checkBox_CenterSnap.CheckedChanged += new EventHandler(checkBox_CenterSnap_Changed);

            // The General radio button starts selected, so every snap control stays enabled and
            // _useForceCenterSnap stays false.
            radioButton_General.Checked = true;
            radioButton_ForceCenter.Checked = false;

            // Both radio buttons share one handler. It reads both buttons rather than the sender,
            // so a switch that fires it for each button still ends with the final state.
            radioButton_General.CheckedChanged += new EventHandler(radioButton_General_Changed);
            radioButton_ForceCenter.CheckedChanged += new EventHandler(radioButton_General_Changed);

            textBox_Radius.Leave += new EventHandler(textBox_Radius_Leave);
            // The mouse leaving the box commits the entry, so moving on to the scene applies it;
            // an entry still being typed that does not parse yet is left to focus loss.
            textBox_Radius.MouseLeave += new EventHandler(textBox_Radius_MouseLeave);

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false, 
                                                               _useCenterSnap, _useForceCenterSnap);
        }

        // When close button is pressed, just hide the window.
        private void SectioningDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user is turned into a hide. Other close reasons, such as
            // application exit, let the form close normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _sceneHandlerDotNET.setMeasureDistanceMode(false);

                // Cancelling keeps the form and its fields alive, so showing it again brings back
                // the same settings.
                e.Cancel = true;
                Visible = false;
                Hide();
            }
        }


        private void MeasureDialog_LostFocus(object sender, EventArgs e)
        {
            // A hidden dialog skips the check, so losing focus while hidden gives no error box and
            // sends nothing.
            if (!Visible)
                return;

            float value;
            // A failed parse restores the last good radius text and sends nothing, so the scene
            // keeps its previous value.
            if (!float.TryParse(textBox_Radius.Text, out value))
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Radius.Text = _snapRadius.ToString();
                return;
            }

            _snapRadius = value;
            textBox_Radius.Text = _snapRadius.ToString();

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false, 
                                                               _useCenterSnap, _useForceCenterSnap);
        }

        private void ResetButton_Click(object sender, EventArgs e)
        {
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
        }

        //we changed vertex snap
        private void checkBox_VertexSnap_Changed(object sender, EventArgs e)
        {
            // The control's new state is stored first, so the call below sends it together with
            // the other current values.
            _useVertexSnap = checkBox_VertexSnap.Checked;

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false, 
                                                               _useCenterSnap, _useForceCenterSnap);
        }
        //we changed edge snap
        private void checkBox_EdgeSnap_Changed(object sender, EventArgs e)
        {
            _useEdgeSnap = checkBox_EdgeSnap.Checked;

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false, 
                                                               _useCenterSnap, _useForceCenterSnap);
        }
        //we changed snap mode
        private void radioButton_General_Changed(object sender, EventArgs e)
        {
            // The checkboxes and radius box keep their values while they are disabled. Going back
            // to General enables them again with the choices they had before.
            if (radioButton_General.Checked)
            {
                checkBox_PlaneSnap.Enabled = true;
                checkBox_EdgeSnap.Enabled = true;
                checkBox_VertexSnap.Enabled = true;
                textBox_Radius.Enabled = true;
                checkBox_CenterSnap.Enabled = true;
                _useForceCenterSnap = false;
            }

            // Force center disables the other snap controls but leaves their fields unchanged.
            // They are still sent, together with _useForceCenterSnap set to true.
            if (radioButton_ForceCenter.Checked)
            {
                checkBox_PlaneSnap.Enabled = false;
                checkBox_EdgeSnap.Enabled = false;
                checkBox_VertexSnap.Enabled = false;
                textBox_Radius.Enabled = false;
                checkBox_CenterSnap.Enabled = false;
                _useForceCenterSnap = true;
            }

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false,
                                                               _useCenterSnap, _useForceCenterSnap);
        }
        //we changed plane snap
        private void checkBox_PlaneSnap_Changed(object sender, EventArgs e)
        {
            _usePlaneSnap = checkBox_PlaneSnap.Checked;

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false, 
                                                               _useCenterSnap, _useForceCenterSnap);
        }

        //we changed center snap
        private void checkBox_CenterSnap_Changed(object sender, EventArgs e)
        {
            _useCenterSnap = checkBox_CenterSnap.Checked;

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false,
                                                               _useCenterSnap, _useForceCenterSnap);
        }

        private void textBox_Radius_MouseLeave(object sender, EventArgs e)
        {
            // The radius is committed only when the text differs from the stored value and either
            // parses or the box does not have focus. For example, with 0.1 stored, typing 0.25 and
            // moving the mouse out sends 0.25, while "abc" in the focused box is left alone.
            float value;
            // While the box has focus the user may still be typing; an unchanged entry is not sent again.
            if (textBox_Radius.Text == _snapRadius.ToString() || (textBox_Radius.Focused && !float.TryParse(textBox_Radius.Text, out value)))
                return;

            // Passing on to the Leave handler keeps one path for parsing, error reporting and
            // sending.
            textBox_Radius_Leave(sender, e);
        }

        private void textBox_Radius_Leave(object sender, EventArgs e)
        {
            float value;
            // Any text that fails to parse gets a message box and the previous radius back, so
            // _snapRadius only ever holds a parsed value.
            if (!float.TryParse(textBox_Radius.Text, out value))
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Radius.Text = _snapRadius.ToString();
                return;
            }

            _snapRadius = value;
            // Writing the parsed value back normalises the box. For example, "0.250" becomes
            // "0.25", and that is the text the MouseLeave check later compares against.
            textBox_Radius.Text = _snapRadius.ToString();

            _sceneHandlerDotNET.setMeasureDistanceSnapSettings(_snapRadius, _useVertexSnap, _useEdgeSnap, _usePlaneSnap, false,
                                                               _useCenterSnap, _useForceCenterSnap);
        }
    }
}
