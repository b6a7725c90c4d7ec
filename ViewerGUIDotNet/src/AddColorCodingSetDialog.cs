/*
 * A fixed-size dialog that collects a name for a new color coding set and accepts it only if it is
 * non-empty and the color coding manager's isFileNameSuitable approves it. The OK handler rejects
 * a bad name with a message and keeps the dialog open. After the dialog closes, callers read the
 * name with hasNewName and getNewName, which repeat the same test against the current text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
	public class AddColorCodingSetDialog : Form
	{
		daltaRio.SceneHandlerDotNET _sceneHandlerDotNET = null;
		/// <summary>
		/// Must be non-null: both hasNewName and the OK handler call isFileNameSuitable on it
		/// without a check.
		/// </summary>
		daltaRio.ColorCodingManagerDotNET _colorCodingManagerDotNET = null;
		private System.Windows.Forms.Label label_NewName;
		private System.Windows.Forms.TextBox textBox_NewName;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_OK;

		/// <summary>
		/// The handlers are attached after InitializeComponent because the buttons only exist once
		/// it has run.
		/// </summary>
		public AddColorCodingSetDialog( daltaRio.SceneHandlerDotNET theSceneHandler, daltaRio.ColorCodingManagerDotNET theColorCodingManagerDotNET )
		{
			InitializeComponent ();
			_sceneHandlerDotNET = theSceneHandler;
			_colorCodingManagerDotNET = theColorCodingManagerDotNET;
			button_OK.Click += new System.EventHandler ( this.OKButton_Click );
			button_Cancel.Click += new System.EventHandler ( this.CancelButton_Click );
		}

		/// <summary>
		/// Gives the same verdict as the OK handler, so a caller can re-check the text after the
		/// dialog has closed.
		/// </summary>
		public bool hasNewName ()
		{
			if ( textBox_NewName.Text == null )
				return false;
			if ( String.IsNullOrEmpty ( textBox_NewName.Text ) )
				return false;
			if ( !_colorCodingManagerDotNET.isFileNameSuitable ( textBox_NewName.Text ) )
				return false;

			return true;
		}

		public string getNewName ()
		{
			return textBox_NewName.Text;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose ( disposing );
		}

		private void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button ();
			this.button_OK = new System.Windows.Forms.Button ();
			this.label_NewName = new System.Windows.Forms.Label ();
			this.textBox_NewName = new System.Windows.Forms.TextBox ();
			this.SuspendLayout ();
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point ( 269, 66 );
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size ( 75, 23 );
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point ( 188, 66 );
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size ( 75, 23 );
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			// 
			// label_NewName
			// 
			this.label_NewName.AutoSize = true;
			this.label_NewName.Location = new System.Drawing.Point ( 9, 9 );
			this.label_NewName.Name = "label_NewName";
			this.label_NewName.Size = new System.Drawing.Size ( 49, 17 );
			this.label_NewName.TabIndex = 8;
			this.label_NewName.Text = "Name:";
			// 
			// textBox_NewName
			// 
			this.textBox_NewName.Location = new System.Drawing.Point ( 12, 29 );
			this.textBox_NewName.Name = "textBox_NewName";
			this.textBox_NewName.Size = new System.Drawing.Size ( 331, 22 );
			this.textBox_NewName.TabIndex = 9;
			// 
			// AddColorCodingSetDialog
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 8F, 16F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size ( 356, 101 );
			this.Controls.Add ( this.textBox_NewName );
			this.Controls.Add ( this.label_NewName );
			this.Controls.Add ( this.button_OK );
			this.Controls.Add ( this.button_Cancel );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddColorCodingSetDialog";
			this.Text = "Add Color Coding Set";
			this.Load += new System.EventHandler ( this.SelectElementTypeDialog_Load );
			this.ResumeLayout ( false );
			this.PerformLayout ();

		}

	

		private void OKButton_Click( object sender, EventArgs e )
		{
			bool fileNameNotOK = false;
			if ( textBox_NewName.Text == null )
				fileNameNotOK = true;
			if ( String.IsNullOrEmpty ( textBox_NewName.Text ) )
				fileNameNotOK = true;
			if ( !_colorCodingManagerDotNET.isFileNameSuitable ( textBox_NewName.Text ) )
				fileNameNotOK = true;

			if ( fileNameNotOK )
			{
				MessageBox.Show ( "Invalid Name!" );
				// Clicking the button first sets the form's result to OK from the button's own
				// DialogResult, and this line overrides it with None so the dialog stays open for
				// another try.
				this.DialogResult = DialogResult.None;
				return;
			}
	
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.DialogResult = DialogResult.OK;
			Close ();
		}

		/// <summary>
		/// The button's DialogResult is Cancel, so the form reports Cancel when it closes.
		/// </summary>
		private void CancelButton_Click( object sender, EventArgs e )
		{
			this.Close ();
		}

		private void SelectElementTypeDialog_Load( System.Object sender, System.EventArgs e )
		{
		}

	}

}
