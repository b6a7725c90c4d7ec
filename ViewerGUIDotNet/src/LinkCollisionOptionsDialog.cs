/*
 * Dialog that lets the user pick one of five link collision mesh options and reports the choice as
 * a number from 0 to 4 through getCollisionOption.
 */
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
	public class LinkCollisionOptionsDialog : Form
	{
		public LinkCollisionOptionsDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The radio buttons share one group box, so only one is checked; "Everything" starts
		/// checked, giving 0 if the user changes nothing, and 4 is returned whenever none of the
		/// first four is checked.
		/// </summary>
		public int getCollisionOption()
		{
			if(radioButton_0.Checked == true)
			{
				return 0; //Everything
			}
			else if(radioButton_1.Checked == true)
			{
				return 1; //Floors & Stairs
			}
			else if(radioButton_2.Checked == true)
			{
				return 2; //Floors, Stairs & Topography
			}
			else if(radioButton_3.Checked == true)
			{
				return 3; //Floors, Stairs, Walls & Columns
			}
			else
			{
				return 4; //Floors, Stairs, Walls, Columns & Topography
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		System.ComponentModel.IContainer components;
		Button button_Cancel;
		Button button_OK;
		GroupBox groupBox1;
		RadioButton radioButton_1;
		RadioButton radioButton_0;
		RadioButton radioButton_2;
		RadioButton radioButton_3;
		RadioButton radioButton_4;

		private void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton_1 = new System.Windows.Forms.RadioButton();
			this.radioButton_0 = new System.Windows.Forms.RadioButton();
			this.radioButton_2 = new System.Windows.Forms.RadioButton();
			this.radioButton_3 = new System.Windows.Forms.RadioButton();
			this.radioButton_4 = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			// button_Cancel
			//
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(266, 214);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			//
			// button_OK
			//
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(185, 214);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			//
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButton_4);
			this.groupBox1.Controls.Add(this.radioButton_3);
			this.groupBox1.Controls.Add(this.radioButton_2);
			this.groupBox1.Controls.Add(this.radioButton_1);
			this.groupBox1.Controls.Add(this.radioButton_0);
			this.groupBox1.Location = new System.Drawing.Point(12, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(329, 164);
			this.groupBox1.TabIndex = 11;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			//
			// radioButton_1
			//
			this.radioButton_1.AutoSize = true;
			this.radioButton_1.Location = new System.Drawing.Point(7, 50);
			this.radioButton_1.Name = "radioButton_1";
			this.radioButton_1.Size = new System.Drawing.Size(115, 21);
			this.radioButton_1.TabIndex = 1;
			this.radioButton_1.Text = "Floors | Stairs";
			this.radioButton_1.UseVisualStyleBackColor = true;
			//
			// radioButton_0
			//
			this.radioButton_0.AutoSize = true;
			this.radioButton_0.Checked = true;
			this.radioButton_0.Location = new System.Drawing.Point(7, 22);
			this.radioButton_0.Name = "radioButton_0";
			this.radioButton_0.Size = new System.Drawing.Size(96, 21);
			this.radioButton_0.TabIndex = 0;
			this.radioButton_0.TabStop = true;
			this.radioButton_0.Text = "Everything";
			this.radioButton_0.UseVisualStyleBackColor = true;
			//
			// radioButton_2
			//
			this.radioButton_2.AutoSize = true;
			this.radioButton_2.Location = new System.Drawing.Point(7, 77);
			this.radioButton_2.Name = "radioButton_2";
			this.radioButton_2.Size = new System.Drawing.Size(203, 21);
			this.radioButton_2.TabIndex = 2;
			this.radioButton_2.Text = "Floors | Stairs | Topography";
			this.radioButton_2.UseVisualStyleBackColor = true;
			//
			// radioButton_3
			//
			this.radioButton_3.AutoSize = true;
			this.radioButton_3.Location = new System.Drawing.Point(7, 104);
			this.radioButton_3.Name = "radioButton_3";
			this.radioButton_3.Size = new System.Drawing.Size(225, 21);
			this.radioButton_3.TabIndex = 3;
			this.radioButton_3.Text = "Floors | Stairs | Walls | Columns";
			this.radioButton_3.UseVisualStyleBackColor = true;
			//
			// radioButton_4
			//
			this.radioButton_4.AutoSize = true;
			this.radioButton_4.Location = new System.Drawing.Point(7, 131);
			this.radioButton_4.Name = "radioButton_4";
			this.radioButton_4.Size = new System.Drawing.Size(313, 21);
			this.radioButton_4.TabIndex = 4;
			this.radioButton_4.Text = "Floors | Stairs | Walls | Columns | Topography";
			this.radioButton_4.UseVisualStyleBackColor = true;
			//
			// LinkCollisionOptionsDialog
			//
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(353, 249);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LinkCollisionOptionsDialog";
			this.Text = "Link Collision Mesh Options";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
