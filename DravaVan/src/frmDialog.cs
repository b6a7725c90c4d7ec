/*
 * Shows the identification code and base string read-only and accepts a typed key only if, after
 * trimming, it equals the password passed in by the caller. A wrong key shows an error and keeps
 * the form open; a correct one sets DialogResult OK, and Cancel or Escape closes with Cancel.
 */
namespace DravaVan
{
	// Node-locked activation: shows the identification code and base string to send in, and takes the key that comes back.
	public class frmDialog : System.Windows.Forms.Form
	{
		private string _Password;
		private System.Windows.Forms.Label lblComment;
		private System.Windows.Forms.Label lblIdentifier;
		private System.Windows.Forms.TextBox txtIdentifier;
		private System.Windows.Forms.Label lblBaseString;
		private System.Windows.Forms.TextBox txtBaseString;
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDialog(string BaseString, string Password, string Identifier)
		{
			_Password = Password;
			this.InitializeComponent();
			this.txtIdentifier.Text = Identifier;
			this.txtBaseString.Text = BaseString;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// An exact, case-sensitive comparison; surrounding spaces are trimmed, but inner
			// spaces or dashes are not.
			if (this.txtKey.Text.Trim() != _Password)
			{
				System.Windows.Forms.MessageBox.Show("This key is not valid for this computer!", "Activation", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblComment = new System.Windows.Forms.Label();
			this.lblIdentifier = new System.Windows.Forms.Label();
			this.txtIdentifier = new System.Windows.Forms.TextBox();
			this.lblBaseString = new System.Windows.Forms.Label();
			this.txtBaseString = new System.Windows.Forms.TextBox();
			this.lblKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblComment
			// 
			this.lblComment.Location = new System.Drawing.Point(16, 11);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(510, 36);
			this.lblComment.TabIndex = 0;
			this.lblComment.Text = "Send the identification code and the base string to your supplier and enter the key you receive.";
			// 
			// lblIdentifier
			// 
			this.lblIdentifier.AutoSize = true;
			this.lblIdentifier.Location = new System.Drawing.Point(16, 53);
			this.lblIdentifier.Name = "lblIdentifier";
			this.lblIdentifier.Size = new System.Drawing.Size(136, 17);
			this.lblIdentifier.TabIndex = 1;
			this.lblIdentifier.Text = "Identification Code:";
			// 
			// txtIdentifier
			// 
			this.txtIdentifier.Location = new System.Drawing.Point(158, 50);
			this.txtIdentifier.Name = "txtIdentifier";
			this.txtIdentifier.ReadOnly = true;
			this.txtIdentifier.Size = new System.Drawing.Size(100, 22);
			this.txtIdentifier.TabIndex = 2;
			// 
			// lblBaseString
			// 
			this.lblBaseString.AutoSize = true;
			this.lblBaseString.Location = new System.Drawing.Point(16, 81);
			this.lblBaseString.Name = "lblBaseString";
			this.lblBaseString.Size = new System.Drawing.Size(87, 17);
			this.lblBaseString.TabIndex = 3;
			this.lblBaseString.Text = "Base String:";
			// 
			// txtBaseString
			// 
			this.txtBaseString.Location = new System.Drawing.Point(19, 101);
			this.txtBaseString.Multiline = true;
			this.txtBaseString.Name = "txtBaseString";
			this.txtBaseString.ReadOnly = true;
			this.txtBaseString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBaseString.Size = new System.Drawing.Size(507, 80);
			this.txtBaseString.TabIndex = 4;
			// 
			// lblKey
			// 
			this.lblKey.AutoSize = true;
			this.lblKey.Location = new System.Drawing.Point(16, 193);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(36, 17);
			this.lblKey.TabIndex = 5;
			this.lblKey.Text = "Key:";
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(158, 190);
			this.txtKey.Name = "txtKey";
			this.txtKey.Size = new System.Drawing.Size(368, 22);
			this.txtKey.TabIndex = 6;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(320, 228);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(100, 28);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(426, 228);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 28);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(542, 268);
			this.Controls.Add(this.lblComment);
			this.Controls.Add(this.lblIdentifier);
			this.Controls.Add(this.txtIdentifier);
			this.Controls.Add(this.lblBaseString);
			this.Controls.Add(this.txtBaseString);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDialog";
			this.Text = "BIMXplorer Activation";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
