/*
 * Collects a meeting ID and a nickname in a fixed-size modal form, and callers read them back
 * through the getters after it closes. The VR-mode flag is read once from the scene handler at
 * construction. The Connect handler rejects an empty or whitespace-only entry by showing a message
 * and resetting DialogResult to None, so the form stays open for correction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
	public class ConnectMultiUserDialog : Form
	{

		private SceneHandlerDotNET _sceneHandlerDotNET;
		private Boolean _isInVRMode;

		private Label label_MeetingID;
		private TextBox textBox_MeetingID;
		private Label label_NickName;
		private TextBox textBox_NickName;

		private System.ComponentModel.IContainer components = null;
		private Button button_Cancel;
		private Button button_OK;

		public ConnectMultiUserDialog( SceneHandlerDotNET theSceneHandler )
		{
			InitializeComponent();
			_sceneHandlerDotNET = theSceneHandler;


			// Sampled once here, so isInVRMode later returns this snapshot rather than asking the
			// handler again.
			_isInVRMode = _sceneHandlerDotNET.isInVRMode();


			// Button bindings
			button_OK.Click += new System.EventHandler(this.OKButton_Click);
			button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);

		}

		public bool isInVRMode()
		{
			return _isInVRMode;
		}
		public string getNickName()
		{
			// Returned untrimmed; the OK handler only checks that the text is not blank.
			return textBox_NickName.Text.ToString();
		}
		public string getMeetingID()
		{
			return textBox_MeetingID.Text.ToString();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.label_MeetingID = new System.Windows.Forms.Label();
			this.textBox_MeetingID = new System.Windows.Forms.TextBox();
			this.label_NickName = new System.Windows.Forms.Label();
			this.textBox_NickName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(178, 157);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 2;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(259, 157);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(100, 23);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "Connect";
			this.button_OK.UseVisualStyleBackColor = true;
			// 
			// label_MeetingID
			// 
			this.label_MeetingID.AutoSize = true;
			this.label_MeetingID.Location = new System.Drawing.Point(13, 13);
			this.label_MeetingID.Name = "label_MeetingID";
			this.label_MeetingID.Size = new System.Drawing.Size(79, 17);
			this.label_MeetingID.TabIndex = 4;
			this.label_MeetingID.Text = "Meeting ID:";
			// 
			// textBox_MeetingID
			// 
			this.textBox_MeetingID.Location = new System.Drawing.Point(13, 34);
			this.textBox_MeetingID.Name = "textBox_MeetingID";
			this.textBox_MeetingID.Size = new System.Drawing.Size(346, 22);
			this.textBox_MeetingID.TabIndex = 0;
			// 
			// label_NickName
			// 
			this.label_NickName.AutoSize = true;
			this.label_NickName.Location = new System.Drawing.Point(13, 82);
			this.label_NickName.Name = "label_NickName";
			this.label_NickName.Size = new System.Drawing.Size(74, 17);
			this.label_NickName.TabIndex = 5;
			this.label_NickName.Text = "Nickname:";
			// 
			// textBox_NickName
			// 
			this.textBox_NickName.Location = new System.Drawing.Point(16, 102);
			this.textBox_NickName.Name = "textBox_NickName";
			this.textBox_NickName.Size = new System.Drawing.Size(250, 22);
			this.textBox_NickName.TabIndex = 1;
			// 
			// ConnectMultiUserDialog
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(371, 192);
			this.Controls.Add(this.textBox_NickName);
			this.Controls.Add(this.label_NickName);
			this.Controls.Add(this.textBox_MeetingID);
			this.Controls.Add(this.label_MeetingID);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectMultiUserDialog";
			this.Text = "Meeting Settings";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(textBox_MeetingID.Text))
			{
				MessageBox.Show("You have to assign Meeting ID!");
				// The button's own OK result is assigned before Click runs, so resetting it to
				// None here keeps a modal ShowDialog from returning.
				DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}

			if (string.IsNullOrWhiteSpace(textBox_MeetingID.Text))
			{
				MessageBox.Show("You have to assign Meeting ID!");
				DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}

			if (string.IsNullOrEmpty(textBox_NickName.Text))
			{
				MessageBox.Show("You have to assign Nickname!");
				DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}

			if (string.IsNullOrWhiteSpace(textBox_NickName.Text))
			{
				MessageBox.Show("You have to assign Nickname!");
				DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}

			// Reached only when both fields hold non-blank text.
			button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;

			Close();
		}
		private void CancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}


	} // public class ConnectMultiUserDialog : Form
} // namespace ViewerGUIDotNet
