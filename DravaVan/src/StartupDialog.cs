/*
 * A two-button start form that reports the choice only through DialogResult: btnTrial returns
 * Retry, and button_Init_Floating, labelled Cancel, returns Yes. Nothing is read or saved.
 */
namespace DravaVan
{
	public class StartupDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnTrial;
		private System.Windows.Forms.Button button_Init_Floating;

		public StartupDialog()
		{
			this.InitializeComponent();
			// Wired here, while btnTrial's handler is attached inside InitializeComponent.
			this.button_Init_Floating.Click += new System.EventHandler(this.Init_Floating_Click);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
		}

		private void btnTrial_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Retry;
		}


		
		
		private void Activate_NodeLocked_Click(object sender, System.EventArgs e)
		{

				this.DialogResult = System.Windows.Forms.DialogResult.OK;

		}
		
		private void Init_Floating_Click(object sender, System.EventArgs e)
		{
		

			this.DialogResult = System.Windows.Forms.DialogResult.Yes;
		}

		

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnTrial = new System.Windows.Forms.Button();
			this.button_Init_Floating = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnTrial
			// 
			this.btnTrial.Location = new System.Drawing.Point(45, 60);
			this.btnTrial.Margin = new System.Windows.Forms.Padding(4);
			this.btnTrial.Name = "btnTrial";
			this.btnTrial.Size = new System.Drawing.Size(400, 28);
			this.btnTrial.TabIndex = 0;
			this.btnTrial.Text = "Start BIMXplorer";
			this.btnTrial.UseVisualStyleBackColor = true;
			this.btnTrial.Click += new System.EventHandler(this.btnTrial_Click);
			// 
			// button_Init_Floating
			// 
			this.button_Init_Floating.Location = new System.Drawing.Point(45, 25);
			this.button_Init_Floating.Name = "button_Init_Floating";
			this.button_Init_Floating.Size = new System.Drawing.Size(400, 28);
			this.button_Init_Floating.TabIndex = 1;
			this.button_Init_Floating.Text = "Cancel";
			this.button_Init_Floating.UseVisualStyleBackColor = true;
			// 
			// StartupDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(499, 109);
			this.Controls.Add(this.button_Init_Floating);
			this.Controls.Add(this.btnTrial);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartupDialog";
			this.Text = "BIMXplorer";
			this.ResumeLayout(false);

		}
	}
}
