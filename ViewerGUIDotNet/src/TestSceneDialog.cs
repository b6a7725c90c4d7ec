/*
 * Collects four values for a generated test scene: object count, number of object types, object
 * size and scene size. On OK it passes them to the scene handler's setupTestScene. Each text box's
 * Leave handler parses its entry and stores it in the matching _current field, and invalid text is
 * rejected with the previous value put back. Cancel closes without touching the scene, and the
 * getters return the last accepted values to the caller.
 */
#undef USE_SIMPLELOGGER

using System;
using System.Windows.Forms;
using ViewerXbimInterface;
using ViewerXbimInterface.ViewModel;

/// <summary>
/// class handling dialog for settini up a number of test objects
/// 
/// @date 2023-11-22
/// 
/// </summary>

namespace ViewerGUIDotNet
{
    public class TestSceneDialog : Form
    {
        /// <summary>
        /// Used only by OK, which passes it the four stored values.
        /// </summary>
        daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Hold the last accepted entry of each box; OK sends these, not the raw box text, and the
        /// getters return them.
        /// </summary>
        int _numObjects_current;
        int _numObjectTypes_current;
        float _objectSize_current;
        float _sceneSize_current;

        #region Getters and setters

        /// <summary>
        /// The getters read the stored fields, so after Cancel they still return whatever was last
        /// accepted, even though nothing was sent to the scene.
        /// </summary>
        public int getNumObjects()
        {
            return _numObjects_current;
        }

        public int getNumObjectTypes()
        {
            return _numObjectTypes_current;
        }

        public float getObjectSize()
        {
            return _objectSize_current;
        }

        public float getSceneSize()
        {
            return _sceneSize_current;
        }
        #endregion

        public TestSceneDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            // Defaults shown on opening are 100 objects, 50 types, size 2 and scene size 100;
            // pressing OK without edits sends exactly these.
            _numObjects_current = 100;
            _numObjectTypes_current = 50;
            _objectSize_current = 2.0f;
            _sceneSize_current = 100.0f;

            // The boxes are used by their names as they stand: textBox_FOV holds the object count,
            // textBox_Near the type count, textBox_Far the object size and textBox_Speed the scene
            // size, matching their labels.
            textBox_FOV.Text = _numObjects_current.ToString();
            textBox_Near.Text = _numObjectTypes_current.ToString();
            textBox_Far.Text = _objectSize_current.ToString();
            textBox_Speed.Text = _sceneSize_current.ToString();

            button_OK.Click += new EventHandler(OKButton_Click);
            button_Cancel.Click += new EventHandler(CancelButton_Click);

            textBox_FOV.Leave += new EventHandler(textBox_FOV_Leave);
            textBox_Near.Leave += new EventHandler(textBox_Near_Leave);
            textBox_Far.Leave += new EventHandler(textBox_Far_Leave);
            textBox_Speed.Leave += new EventHandler(textBox_Speed_Leave);
        }

        #region Auto generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox_Speed;
        private System.Windows.Forms.Label label_Speed;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.TextBox textBox_FOV;
        private System.Windows.Forms.TextBox textBox_Near;
        private System.Windows.Forms.TextBox textBox_Far;
        private System.Windows.Forms.Label label_FOV;
        private System.Windows.Forms.Label label_Near;
        private System.Windows.Forms.Label label_Far;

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
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 141);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 141);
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
            this.label_FOV.Location = new System.Drawing.Point(62, 15);
            this.label_FOV.Name = "label_FOV";
            this.label_FOV.Size = new System.Drawing.Size(94, 17);
            this.label_FOV.TabIndex = 5;
            this.label_FOV.Text = "Num. objects:";
            // 
            // label_Near
            // 
            this.label_Near.AutoSize = true;
            this.label_Near.Location = new System.Drawing.Point(39, 44);
            this.label_Near.Name = "label_Near";
            this.label_Near.Size = new System.Drawing.Size(125, 17);
            this.label_Near.TabIndex = 6;
            this.label_Near.Text = "Num. object types:";
            // 
            // label_Far
            // 
            this.label_Far.AutoSize = true;
            this.label_Far.Location = new System.Drawing.Point(74, 72);
            this.label_Far.Name = "label_Far";
            this.label_Far.Size = new System.Drawing.Size(82, 17);
            this.label_Far.TabIndex = 7;
            this.label_Far.Text = "Object size:";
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
            this.label_Speed.Size = new System.Drawing.Size(81, 17);
            this.label_Speed.TabIndex = 9;
            this.label_Speed.Text = "Scene size:";
            // 
            // TestSceneDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 176);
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
            this.Name = "TestSceneDialog";
            this.Text = "Scene Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #region Event handling

        void OKButton_Click(Object sender, EventArgs e)
        {
            button_OK.DialogResult = DialogResult.OK;

            // Accepting with Enter keeps focus in the text box, so OK takes it and the box's
            // Leave handler stores the value.
            button_OK.Focus();

            // Sends the stored fields, not the box text, so it depends on the focused box's Leave
            // handler having run; no range check is made, so zero or negative counts are passed on
            // as they are.
            _sceneHandlerDotNET.setupTestScene(_numObjects_current, _numObjectTypes_current, _objectSize_current, _sceneSize_current);

            Close();
        }

        void CancelButton_Click(Object sender, EventArgs e)
        {
            // Closes with the designer's Cancel result and makes no call to the scene handler.
            Close();
        }

        void textBox_FOV_Leave(Object sender, EventArgs e)
        {
            int numObjects;
            // Text that is not a number, including an empty box, shows a message and restores the
            // previous count; any parsed integer, zero or negative included, is stored.
            if (Int32.TryParse(textBox_FOV.Text, out numObjects) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_FOV.Text = _numObjects_current.ToString();
                return;
            }

            _numObjects_current = numObjects;

            textBox_FOV.Text = _numObjects_current.ToString();
        }

        void textBox_Near_Leave(Object sender, EventArgs e)
        {
            int numObjectTypes;
            // Same parsing rule, applied to the number of object types.
            if (Int32.TryParse(textBox_Near.Text, out numObjectTypes) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Near.Text = _numObjectTypes_current.ToString();
                return;
            }

            _numObjectTypes_current = numObjectTypes;

            textBox_Near.Text = _numObjectTypes_current.ToString();
        }

        void textBox_Far_Leave(Object sender, EventArgs e)
        {
            float objectSize;
            // float.TryParse and ToString both use the current culture, so in a comma-decimal
            // culture "2,5" is accepted and shown back as "2,5".
            if (float.TryParse(textBox_Far.Text, out objectSize) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Far.Text = _objectSize_current.ToString();
                return;
            }

            _objectSize_current = objectSize;

            // Writing the value back normalises the text, so "2.50" shows as "2.5".
            textBox_Far.Text = _objectSize_current.ToString();
        }

        void textBox_Speed_Leave(Object sender, EventArgs e)
        {
            float sceneSize;
            // Same culture-dependent float parsing, applied to the scene size.
            if (float.TryParse(textBox_Speed.Text, out sceneSize) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                textBox_Speed.Text = _sceneSize_current.ToString();
                return;
            }

            _sceneSize_current = sceneSize;

            textBox_Speed.Text = _sceneSize_current.ToString();
        }
        #endregion

    }
}
