/*
 * Lets the user edit a list of folders kept one per line in TexturePaths.ini under the per-user
 * application data folder. The constructor builds that path and loads the file into the list box.
 * Add and Remove change only the list in memory. OK writes the whole list back before closing, and
 * Cancel closes without writing anything.
 */
using System;
using System.IO;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Edits the extra folders searched for textures, one folder a line in
    /// %APPDATA%\BIMXplorer\184\config\TexturePaths.ini, which the Revit importers read. Lines
    /// starting with '#' are kept as they are.
    /// </summary>
    public class TexturePathsDialog : Form
    {
        private String _texturePathsFile;

        private System.Windows.Forms.ListBox listBox_Paths;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.Button button_Remove;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public TexturePathsDialog(SceneHandlerDotNET theSceneHandler)
        {
            InitializeComponent();

            _texturePathsFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            _texturePathsFile += "\\BIMXplorer\\";
            _texturePathsFile += BIMXGlobalsDotNet.BIMX_VERSION_STR;
            _texturePathsFile += "\\config\\TexturePaths.ini";

            // Without the file the list starts empty, and the file is first written on OK.
            if (File.Exists(_texturePathsFile))
            {
                foreach (String line in File.ReadAllLines(_texturePathsFile))
                {
                    // Blank lines are skipped here, so they are gone from the file after the next
                    // save.
                    if (line.Length > 0)
                    {
                        this.listBox_Paths.Items.Add(line);
                    }
                }
            }

            this.button_Add.Click += new System.EventHandler(this.AddButton_Click);
            this.button_Remove.Click += new System.EventHandler(this.RemoveButton_Click);
            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.listBox_Paths = new System.Windows.Forms.ListBox();
            this.button_Add = new System.Windows.Forms.Button();
            this.button_Remove = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox_Paths
            // 
            this.listBox_Paths.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBox_Paths.HorizontalScrollbar = true;
            this.listBox_Paths.Location = new System.Drawing.Point(12, 12);
            this.listBox_Paths.Name = "listBox_Paths";
            this.listBox_Paths.Size = new System.Drawing.Size(436, 200);
            this.listBox_Paths.TabIndex = 0;
            // 
            // button_Add
            // 
            this.button_Add.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.button_Add.Location = new System.Drawing.Point(12, 225);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(85, 23);
            this.button_Add.TabIndex = 1;
            this.button_Add.Text = "Add...";
            this.button_Add.UseVisualStyleBackColor = true;
            // 
            // button_Remove
            // 
            this.button_Remove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.button_Remove.Location = new System.Drawing.Point(103, 225);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new System.Drawing.Size(85, 23);
            this.button_Remove.TabIndex = 2;
            this.button_Remove.Text = "Remove";
            this.button_Remove.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(373, 225);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(292, 225);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // TexturePathsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(460, 260);
            this.Controls.Add(this.listBox_Paths);
            this.Controls.Add(this.button_Add);
            this.Controls.Add(this.button_Remove);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.Name = "TexturePathsDialog";
            this.Text = "Texture Paths";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void AddButton_Click(Object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    // This is an exact, case-sensitive string match, so the same folder with
                    // different casing or a trailing separator can still be added twice.
                    if (!this.listBox_Paths.Items.Contains(folderBrowserDialog.SelectedPath))
                    {
                        this.listBox_Paths.Items.Add(folderBrowserDialog.SelectedPath);
                    }
                }
            }
        }

        private void RemoveButton_Click(Object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, and then Remove does nothing.
            if (this.listBox_Paths.SelectedIndex > -1)
            {
                this.listBox_Paths.Items.RemoveAt(this.listBox_Paths.SelectedIndex);
            }
        }

        private void OKButton_Click(Object sender, EventArgs e)
        {
            // Items are copied in list order, so the file keeps the order shown; an empty list
            // writes an empty file.
            String[] lines = new String[this.listBox_Paths.Items.Count];
            this.listBox_Paths.Items.CopyTo(lines, 0);

            File.WriteAllLines(_texturePathsFile, lines);

            this.Close();
        }

        private void CancelButton_Click(Object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
