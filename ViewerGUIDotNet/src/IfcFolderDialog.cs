/*
 * Shows the given files as checked items, each listed relative to the folder. The user's checks
 * are then mapped back to full paths. A list row and _fileNames share the same index, because row
 * i was added from _fileNames[i]. This lets GetSelectedFiles return the full path for each checked
 * row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal dialog listing the IFC files found under a folder, all checked; the caller reads the
    /// checked ones through GetSelectedFiles after an OK result.
    /// </summary>
    public class IfcFolderDialog : Form
    {
        /// <summary>
        /// This is the caller's list itself, not a copy. It must stay unchanged while the dialog is
        /// in use, because rows map to it by index.
        /// </summary>
        private List<String> _fileNames;

        private System.Windows.Forms.Label label_Folder;
        private System.Windows.Forms.CheckedListBox checkedListBox_Files;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public IfcFolderDialog(String folderPath, List<String> fileNames)
        {
            InitializeComponent();

            _fileNames = fileNames;

            this.label_Folder.Text = folderPath;
            // The files are listed relative to the folder, in the order found
            foreach (String fileName in _fileNames)
            {
                String shownName = fileName;
                if (fileName.StartsWith(folderPath))
                {
                    // For example, folder "C:\ifc" and file "C:\ifc\a\b.ifc" give "a\b.ifc"; the
                    // trim drops the separator left after the prefix. StartsWith is a plain prefix
                    // test, so a file outside the folder shows its full path.
                    shownName = fileName.Substring(folderPath.Length).TrimStart('\\', '/');
                }
                this.checkedListBox_Files.Items.Add(shownName, true);
            }
        }

        public List<String> GetSelectedFiles()
        {
            List<String> selectedFiles = new List<String>();
            // The result keeps the list order, which is the order of the input list.
            for (int i = 0; i < this.checkedListBox_Files.Items.Count; i++)
            {
                if (this.checkedListBox_Files.GetItemChecked(i))
                {
                    selectedFiles.Add(_fileNames[i]);
                }
            }
            return selectedFiles;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label_Folder = new System.Windows.Forms.Label();
            this.checkedListBox_Files = new System.Windows.Forms.CheckedListBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Folder
            // 
            this.label_Folder.AutoSize = true;
            this.label_Folder.Location = new System.Drawing.Point(12, 9);
            this.label_Folder.Name = "label_Folder";
            // 
            // checkedListBox_Files
            // 
            this.checkedListBox_Files.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBox_Files.CheckOnClick = true;
            this.checkedListBox_Files.Location = new System.Drawing.Point(12, 32);
            this.checkedListBox_Files.Name = "checkedListBox_Files";
            this.checkedListBox_Files.Size = new System.Drawing.Size(436, 310);
            this.checkedListBox_Files.TabIndex = 0;
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(373, 355);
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
            this.button_OK.Location = new System.Drawing.Point(292, 355);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // IfcFolderDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(460, 390);
            this.Controls.Add(this.label_Folder);
            this.Controls.Add(this.checkedListBox_Files);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.Name = "IfcFolderDialog";
            this.Text = "IFC Files in Folder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
