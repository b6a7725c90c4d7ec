namespace ViewerGUIDotNet {
    partial class MarkupDialog
    {
        /// <summary>
        /// Variablile del designer necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox_Radius;
        private System.Windows.Forms.Label label_Radius;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButton_Plane;
        private System.Windows.Forms.RadioButton radioButton_Intersection;
        private System.Windows.Forms.Button button_MarkupColor;
        private System.Windows.Forms.Label label_MarkupColor;
        private System.Windows.Forms.Button button_Next;
        private System.Windows.Forms.Button button_Undo;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent() {
            this.textBox_Radius = new System.Windows.Forms.TextBox();
            this.label_Radius = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButton_Plane = new System.Windows.Forms.RadioButton();
            this.radioButton_Intersection = new System.Windows.Forms.RadioButton();
            this.button_MarkupColor = new System.Windows.Forms.Button();
            this.label_MarkupColor = new System.Windows.Forms.Label();
            this.button_Next = new System.Windows.Forms.Button();
            this.button_Undo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_Radius
            // 
            this.textBox_Radius.Location = new System.Drawing.Point(399, 9);
            this.textBox_Radius.Name = "textBox_Radius";
            this.textBox_Radius.Size = new System.Drawing.Size(83, 22);
            this.textBox_Radius.TabIndex = 2;
            // 
            // label_Radius
            // 
            this.label_Radius.AutoSize = true;
            this.label_Radius.Location = new System.Drawing.Point(343, 12);
            this.label_Radius.Name = "label_Radius";
            this.label_Radius.Size = new System.Drawing.Size(56, 17);
            this.label_Radius.TabIndex = 7;
            this.label_Radius.Text = "Radius:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(488, 12);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(19, 17);
            label1.TabIndex = 19;
            label1.Text = "m";
            // 
            // radioButton_Plane
            // 
            this.radioButton_Plane.AutoSize = true;
            this.radioButton_Plane.Checked = true;
            this.radioButton_Plane.Location = new System.Drawing.Point(12, 10);
            this.radioButton_Plane.Name = "radioButton_Plane";
            this.radioButton_Plane.Size = new System.Drawing.Size(65, 21);
            this.radioButton_Plane.TabIndex = 20;
            this.radioButton_Plane.TabStop = true;
            this.radioButton_Plane.Text = "Plane";
            this.radioButton_Plane.UseVisualStyleBackColor = true;
            // 
            // radioButton_Intersection
            // 
            this.radioButton_Intersection.AutoSize = true;
            this.radioButton_Intersection.Location = new System.Drawing.Point(86, 10);
            this.radioButton_Intersection.Name = "radioButton_Intersection";
            this.radioButton_Intersection.Size = new System.Drawing.Size(102, 21);
            this.radioButton_Intersection.TabIndex = 21;
            this.radioButton_Intersection.Text = "Intersection";
            this.radioButton_Intersection.UseVisualStyleBackColor = true;
            // 
            // button_MarkupColor
            // 
            this.button_MarkupColor.Location = new System.Drawing.Point(250, 9);
            this.button_MarkupColor.Name = "button_MarkupColor";
            this.button_MarkupColor.Size = new System.Drawing.Size(75, 23);
            this.button_MarkupColor.TabIndex = 23;
            this.button_MarkupColor.UseVisualStyleBackColor = true;
            // 
            // label_MarkupColor
            // 
            this.label_MarkupColor.AutoSize = true;
            this.label_MarkupColor.Location = new System.Drawing.Point(200, 12);
            this.label_MarkupColor.Name = "label_MarkupColor";
            this.label_MarkupColor.Size = new System.Drawing.Size(45, 17);
            this.label_MarkupColor.TabIndex = 22;
            this.label_MarkupColor.Text = "Color:";
            // 
            // button_Next
            // 
            this.button_Next.Location = new System.Drawing.Point(12, 56);
            this.button_Next.Name = "button_Next";
            this.button_Next.Size = new System.Drawing.Size(100, 25);
            this.button_Next.TabIndex = 24;
            this.button_Next.Text = "NEXT";
            this.button_Next.UseVisualStyleBackColor = true;
            // 
            // button_Undo
            // 
            this.button_Undo.Location = new System.Drawing.Point(130, 56);
            this.button_Undo.Name = "button_Undo";
            this.button_Undo.Size = new System.Drawing.Size(100, 25);
            this.button_Undo.TabIndex = 25;
            this.button_Undo.Text = "UNDO";
            this.button_Undo.UseVisualStyleBackColor = true;
            // 
            // MarkupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 100);
            this.Controls.Add(this.button_Undo);
            this.Controls.Add(this.button_Next);
            this.Controls.Add(this.button_MarkupColor);
            this.Controls.Add(this.label_MarkupColor);
            this.Controls.Add(this.radioButton_Intersection);
            this.Controls.Add(this.radioButton_Plane);
            this.Controls.Add(label1);
            this.Controls.Add(this.label_Radius);
            this.Controls.Add(this.textBox_Radius);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkupDialog";
            this.Text = "Create Markup";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
