/*
 * Modal dialog that shows a prototype's layer id in a spin box limited to -1 through 9 and, on OK,
 * writes the chosen value back with setLayerId; Cancel closes without touching the prototype.
 */
using System;
using System.Windows.Forms;
using daltaRio;
using ViewerXbimInterface;

namespace ViewerGUIDotNet
{
	public class LayerIdDialog : Form
	{
		private PrototypeDotNET _thePrototype;
		private int layerId_original;
		private int layerId_current;

		public LayerIdDialog(PrototypeDotNET thePrototype)
		{
			InitializeComponent();

			this._thePrototype = thePrototype;
			this.layerId_original = _thePrototype.getLayerId();
			this.layerId_current = this.layerId_original;

			this.spin_LayerId.Increment = 1;
			this.spin_LayerId.Minimum = -1;
			this.spin_LayerId.Maximum = 9;
			// The maximum is widened to an existing id above 9 so it can be shown; an id below -1
			// would still make the Value assignment throw, since NumericUpDown rejects values
			// outside its range.
			if(this.layerId_original > this.spin_LayerId.Maximum)
			{
				this.spin_LayerId.Maximum = this.layerId_original;
			}

			this.spin_LayerId.Value = this.layerId_original;

			this.button_OK.Click += new EventHandler(OKButton_Click);
			this.button_Cancel.Click += new EventHandler(CancelButton_Click);
		}

		private void OKButton_Click(Object sender, EventArgs e)
		{
			// With DialogResult set to OK, closing ends ShowDialog with OK, letting the caller
			// tell a confirm from a cancel.
			this.button_OK.DialogResult = DialogResult.OK;

			if(_thePrototype != null)
			{
				this.layerId_current = (int)spin_LayerId.Value;

				this._thePrototype.setLayerId(this.layerId_current);
			}

			this.Close();
			return;
		}

		private void CancelButton_Click(Object sender, EventArgs e)
		{
			this.Close();
			return;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private Button button_Cancel;
		private Button button_OK;
		private System.Windows.Forms.Label label_LayerId;
		private System.Windows.Forms.NumericUpDown spin_LayerId;

		private void InitializeComponent()
		{
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.label_LayerId = new System.Windows.Forms.Label();
			this.spin_LayerId = new System.Windows.Forms.NumericUpDown();
			this.SuspendLayout();
			//
			// button_Cancel
			//
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(195, 120);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			//
			// button_OK
			//
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(114, 120);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			//
			// spin_LayerId
			//
			this.spin_LayerId.Location = new System.Drawing.Point(170, 12);
			this.spin_LayerId.Name = "spin_LayerId";
			this.spin_LayerId.Size = new System.Drawing.Size(100, 22);
			this.spin_LayerId.TabIndex = 0;
			//
			// label_LayerId
			//
			this.label_LayerId.AutoSize = true;
			this.label_LayerId.Location = new System.Drawing.Point(31, 15);
			this.label_LayerId.Name = "label_LayerId";
			this.label_LayerId.Size = new System.Drawing.Size(133, 17);
			this.label_LayerId.TabIndex = 5;
			this.label_LayerId.Text = "Layer ID:";
			//
			// LayerIdDialog
			//
			this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(282, 155);
			this.Controls.Add(this.label_LayerId);
			this.Controls.Add(this.spin_LayerId);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LayerIdDialog";
			this.Text = "Layer ID";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
