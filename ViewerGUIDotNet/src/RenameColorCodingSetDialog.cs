/*
 * A modal dialog for renaming a color coding set: it shows the current name read-only and takes a
 * new one, which counts as valid only when non-empty and accepted by the color coding manager's
 * isFileNameSuitable. Pressing OK with an invalid name shows a message and keeps the dialog open;
 * the caller then uses hasNewName and getNewName to read the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using daltaRio;

namespace ViewerGUIDotNet
{
    public class RenameColorCodingSetDialog : Form
    {
		private SceneHandlerDotNET _sceneHandlerDotNET;
		private ColorCodingManagerDotNET _colorCodingManagerDotNET;
		/// <summary>
		/// Shown read-only in the current-name box; it is only displayed, never compared with the
		/// new name.
		/// </summary>
		string _oldName;

		private System.Windows.Forms.Label label_CurrentName;
		private System.Windows.Forms.Label label_NewName;
		private System.Windows.Forms.TextBox textBox_NewName;
		private System.Windows.Forms.TextBox textBox_CurrentName;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_OK;
 
        public RenameColorCodingSetDialog(SceneHandlerDotNET theSceneHandler, ColorCodingManagerDotNET theColorCodingManagerDotNET, string oldName)
        {			
			InitializeComponent();

			_sceneHandlerDotNET = theSceneHandler;
			_colorCodingManagerDotNET = theColorCodingManagerDotNET;

			_oldName = oldName;

			this.textBox_CurrentName.Text = _oldName;

			this.button_OK.Click += new EventHandler(OKButton_Click);
			this.button_Cancel.Click += new EventHandler(CancelButton_Click);
		}

		/// <summary>
		/// Repeats the checks OKButton_Click applies, so callers can confirm the result themselves
		/// without trusting the dialog result alone.
		/// </summary>
		public bool hasNewName()
		{
			if(this.textBox_NewName.Text == null) 
				return false;
			if(String.IsNullOrEmpty(this.textBox_NewName.Text))
				return false;
			if(!_colorCodingManagerDotNET.isFileNameSuitable(this.textBox_NewName.Text))
				return false;

			return true;
		}

		public string getNewName()
		{
			return this.textBox_NewName.Text;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.textBox_CurrentName = new System.Windows.Forms.TextBox();
			this.label_CurrentName = new System.Windows.Forms.Label();
			this.label_NewName = new System.Windows.Forms.Label();
			this.textBox_NewName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(269, 150);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(188, 150);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			// 
			// textBox_CurrentName
			// 
			this.textBox_CurrentName.Location = new System.Drawing.Point(12, 33);
			this.textBox_CurrentName.Name = "textBox_CurrentName";
			this.textBox_CurrentName.ReadOnly = true;
			this.textBox_CurrentName.Size = new System.Drawing.Size(331, 22);
			this.textBox_CurrentName.TabIndex = 6;
			// 
			// label_CurrentName
			// 
			this.label_CurrentName.AutoSize = true;
			this.label_CurrentName.Location = new System.Drawing.Point(13, 13);
			this.label_CurrentName.Name = "label_CurrentName";
			this.label_CurrentName.Size = new System.Drawing.Size(100, 17);
			this.label_CurrentName.TabIndex = 7;
			this.label_CurrentName.Text = "Current Name:";
			// 
			// label_NewName
			// 
			this.label_NewName.AutoSize = true;
			this.label_NewName.Location = new System.Drawing.Point(13, 81);
			this.label_NewName.Name = "label_NewName";
			this.label_NewName.Size = new System.Drawing.Size(80, 17);
			this.label_NewName.TabIndex = 8;
			this.label_NewName.Text = "New Name:";
			// 
			// textBox_NewName
			// 
			this.textBox_NewName.Location = new System.Drawing.Point(12, 101);
			this.textBox_NewName.Name = "textBox_NewName";
			this.textBox_NewName.Size = new System.Drawing.Size(331, 22);
			this.textBox_NewName.TabIndex = 9;
			// 
			// RenameDialog
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(356, 185);
			this.Controls.Add(this.textBox_NewName);
			this.Controls.Add(this.label_NewName);
			this.Controls.Add(this.label_CurrentName);
			this.Controls.Add(this.textBox_CurrentName);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameDialog";
			this.Text = "Rename";
			this.Load += new System.EventHandler(this.SelectElementTypeDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The designer gives button_OK a DialogResult of OK, which closes the dialog on any click;
		/// resetting the form's DialogResult to None is what keeps it open after an invalid name.
		/// </summary>
		private void OKButton_Click(object sender, EventArgs e)
		{
			bool err = false;
			if(this.textBox_NewName.Text == null)
			{
				err = true;
			}
			if(String.IsNullOrEmpty(this.textBox_NewName.Text))
			{
				err = true;
			}
			if(!_colorCodingManagerDotNET.isFileNameSuitable(this.textBox_NewName.Text))
			{
				err = true;
			}

			if(err)
			{
				MessageBox.Show("Invalid Name!");
				this.DialogResult = DialogResult.None;
				return;
			}

			this.button_OK.DialogResult = DialogResult.OK;
			this.DialogResult = DialogResult.OK;

			this.Close();
		}

		/// <summary>
		/// The Cancel button already carries DialogResult.Cancel, so the caller sees Cancel after
		/// this close.
		/// </summary>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void SelectElementTypeDialog_Load(object sender, EventArgs e)
		{

		}
    }
}
