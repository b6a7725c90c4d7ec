namespace ViewerGUIDotNet
{
    public class CollisionMeshOptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton_ConvexMesh;
        private System.Windows.Forms.RadioButton radioButton_TriMesh;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public CollisionMeshOptionsDialog()
        {
            InitializeComponent();
        }

        public bool useTriMesh()
        {
            if (radioButton_TriMesh.Checked)
            {
                return true;
            }

            return false;
        }

        public bool useConvexMesh()
        {
            if (radioButton_ConvexMesh.Checked)
            {
                return true;
            }

            return false;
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_ConvexMesh = new System.Windows.Forms.RadioButton();
            this.radioButton_TriMesh = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(195, 116);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(114, 116);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton_ConvexMesh);
            this.groupBox1.Controls.Add(this.radioButton_TriMesh);
            this.groupBox1.Location = new System.Drawing.Point(12, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(258, 80);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Representation";
            // 
            // radioButton_ConvexMesh
            // 
            this.radioButton_ConvexMesh.AutoSize = true;
            this.radioButton_ConvexMesh.Location = new System.Drawing.Point(7, 50);
            this.radioButton_ConvexMesh.Name = "radioButton_ConvexMesh";
            this.radioButton_ConvexMesh.Size = new System.Drawing.Size(113, 21);
            this.radioButton_ConvexMesh.TabIndex = 1;
            this.radioButton_ConvexMesh.Text = "Convex Mesh";
            this.radioButton_ConvexMesh.UseVisualStyleBackColor = true;
            // 
            // radioButton_TriMesh
            // 
            this.radioButton_TriMesh.AutoSize = true;
            this.radioButton_TriMesh.Checked = true;
            this.radioButton_TriMesh.Location = new System.Drawing.Point(7, 22);
            this.radioButton_TriMesh.Name = "radioButton_TriMesh";
            this.radioButton_TriMesh.Size = new System.Drawing.Size(119, 21);
            this.radioButton_TriMesh.TabIndex = 0;
            this.radioButton_TriMesh.TabStop = true;
            this.radioButton_TriMesh.Text = "Triangle Mesh";
            this.radioButton_TriMesh.UseVisualStyleBackColor = true;
            // 
            // CollisionMeshOptionsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(282, 151);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CollisionMeshOptionsDialog";
            this.Text = "Collision Mesh Options";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
