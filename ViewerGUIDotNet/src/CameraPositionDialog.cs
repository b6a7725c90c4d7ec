/*
 * A form that reads X, Y and Z from three text boxes and passes them to setCameraPosition on the
 * scene handler given at construction. Go (also Enter) moves the camera and leaves the form open;
 * Close (also Escape) closes it.
 */
using System;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Moves the camera to the coordinate entered. "Go" keeps the dialog open for the next one.
    /// </summary>
    public class CameraPositionDialog : Form
    {
        /// <summary>
        /// Only called here, never created or disposed by this dialog.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;

        private System.Windows.Forms.Label label_X;
        private System.Windows.Forms.Label label_Y;
        private System.Windows.Forms.Label label_Z;
        private System.Windows.Forms.TextBox textBox_X;
        private System.Windows.Forms.TextBox textBox_Y;
        private System.Windows.Forms.TextBox textBox_Z;
        private System.Windows.Forms.Button button_Go;
        private System.Windows.Forms.Button button_Close;

        public CameraPositionDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _sceneHandlerDotNET = theSceneHandler;

            this.button_Go.Click += new EventHandler(GoButton_Click);
            this.button_Close.Click += new EventHandler(CloseButton_Click);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label_X = new System.Windows.Forms.Label();
            this.label_Y = new System.Windows.Forms.Label();
            this.label_Z = new System.Windows.Forms.Label();
            this.textBox_X = new System.Windows.Forms.TextBox();
            this.textBox_Y = new System.Windows.Forms.TextBox();
            this.textBox_Z = new System.Windows.Forms.TextBox();
            this.button_Go = new System.Windows.Forms.Button();
            this.button_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_X
            // 
            this.label_X.AutoSize = true;
            this.label_X.Location = new System.Drawing.Point(12, 15);
            this.label_X.Name = "label_X";
            this.label_X.Text = "X:";
            // 
            // label_Y
            // 
            this.label_Y.AutoSize = true;
            this.label_Y.Location = new System.Drawing.Point(12, 45);
            this.label_Y.Name = "label_Y";
            this.label_Y.Text = "Y:";
            // 
            // label_Z
            // 
            this.label_Z.AutoSize = true;
            this.label_Z.Location = new System.Drawing.Point(12, 75);
            this.label_Z.Name = "label_Z";
            this.label_Z.Text = "Z:";
            // 
            // textBox_X
            // 
            this.textBox_X.Location = new System.Drawing.Point(40, 12);
            this.textBox_X.Name = "textBox_X";
            this.textBox_X.Size = new System.Drawing.Size(230, 22);
            this.textBox_X.TabIndex = 0;
            this.textBox_X.Text = "0";
            // 
            // textBox_Y
            // 
            this.textBox_Y.Location = new System.Drawing.Point(40, 42);
            this.textBox_Y.Name = "textBox_Y";
            this.textBox_Y.Size = new System.Drawing.Size(230, 22);
            this.textBox_Y.TabIndex = 1;
            this.textBox_Y.Text = "0";
            // 
            // textBox_Z
            // 
            this.textBox_Z.Location = new System.Drawing.Point(40, 72);
            this.textBox_Z.Name = "textBox_Z";
            this.textBox_Z.Size = new System.Drawing.Size(230, 22);
            this.textBox_Z.TabIndex = 2;
            this.textBox_Z.Text = "0";
            // 
            // button_Go
            // 
            this.button_Go.Location = new System.Drawing.Point(114, 110);
            this.button_Go.Name = "button_Go";
            this.button_Go.Size = new System.Drawing.Size(75, 23);
            this.button_Go.TabIndex = 3;
            this.button_Go.Text = "Go";
            this.button_Go.UseVisualStyleBackColor = true;
            // 
            // button_Close
            // 
            this.button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Close.Location = new System.Drawing.Point(195, 110);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new System.Drawing.Size(75, 23);
            this.button_Close.TabIndex = 4;
            this.button_Close.Text = "Close";
            this.button_Close.UseVisualStyleBackColor = true;
            // 
            // CameraPositionDialog
            // 
            this.AcceptButton = this.button_Go;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Close;
            this.ClientSize = new System.Drawing.Size(282, 145);
            this.Controls.Add(this.label_X);
            this.Controls.Add(this.label_Y);
            this.Controls.Add(this.label_Z);
            this.Controls.Add(this.textBox_X);
            this.Controls.Add(this.textBox_Y);
            this.Controls.Add(this.textBox_Z);
            this.Controls.Add(this.button_Go);
            this.Controls.Add(this.button_Close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CameraPositionDialog";
            this.Text = "Go to Coordinate";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Parsing uses the current culture's number format; nothing moves unless all three parse.
        /// </summary>
        private void GoButton_Click(object sender, EventArgs e)
        {
            float x, y, z;
            // The chain stops at the first box that does not parse, so one message covers all
            // three, and the camera is moved only once every value parsed.
            if (!float.TryParse(this.textBox_X.Text, out x)
                || !float.TryParse(this.textBox_Y.Text, out y)
                || !float.TryParse(this.textBox_Z.Text, out z))
            {
                MessageBox.Show("Must enter numeric values!");
                return;
            }
            // The values are passed on with no range check; the boxes keep their text, so pressing
            // Go again repeats the same move.
            _sceneHandlerDotNET.setCameraPosition(x, y, z);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // The button's Cancel DialogResult already closes a form shown with ShowDialog; this
            // call also closes one opened with Show.
            this.Close();
        }
    }
}
