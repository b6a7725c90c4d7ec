/*
 * Defines two pick-one dialogs, each a search box over a list. SelectElementTypeDialog collects
 * names of one kind (link names, element types, property sets or properties) from the database's
 * property manager, or element types from a color-coding set when one is given. It filters them by
 * case-insensitive substring as the user types. SelectPropertyDialog takes a ready list of
 * PropSetDataSource entries, sorts it by group and then by display text, and shows it owner-drawn,
 * with bold group header rows above indented entries. Each dialog offers a has-selection check to
 * make before its selection is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Drawing;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Lists names of the kind given by PropertyType and returns the one picked as text.
    /// </summary>
    public class SelectElementTypeDialog : Form
    {
        public enum PropertyType
        {
            LinkName,
            ElementType,
            PropertySet,
            Property
        }

        SelectElementTypeDialog.PropertyType _propType;
        SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Optional; when set and the kind is ElementType, its element type names replace those of
        /// the property manager.
        /// </summary>
        ColorCodingSetDotNET _theColorCodingSet;
        /// <summary>
        /// Full name list built in the constructor; the search only filters what reaches the list
        /// box and leaves this list whole.
        /// </summary>
        List<string> _defaultElementTypesList;

        private System.Windows.Forms.ListBox listBox_ElementTypes;
        private System.Windows.Forms.TextBox textBox_Search;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public SelectElementTypeDialog(SceneHandlerDotNET theSceneHandler, SelectElementTypeDialog.PropertyType propType, ColorCodingSetDotNET theColorCodingSet = null)
        {
            InitializeComponent();

            // Stays "Select" only if propType is none of the four named values.
            string titleStr = "Select";
            if (propType == PropertyType.ElementType)
            {
                titleStr = "Element Type";
            }
            else if (propType == PropertyType.LinkName)
            {
                titleStr = "Link Name";
            }
            else if (propType == PropertyType.PropertySet)
            {
                titleStr = "Property Set";
            }
            else if (propType == PropertyType.Property)
            {
                titleStr = "Property";
            }
            this.Text = titleStr;

            _sceneHandlerDotNET = theSceneHandler;
            _propType = propType;
            _theColorCodingSet = theColorCodingSet;

            // The default list must be built before updateListBoxContents, which reads it; the
            // search box is still empty here, so every name is shown.
            setupDefaultList();

            updateListBoxContents();

            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
            this.textBox_Search.TextChanged += new System.EventHandler(this.SrchBox_TextChanged);
        }

        public bool hasSelectedText()
        {
            if (this.listBox_ElementTypes.SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Throws NullReferenceException when nothing is selected, so check hasSelectedText first.
        /// </summary>
        public string getSelectedText()
        {
            return this.listBox_ElementTypes.SelectedItem.ToString();
        }

        /// <summary>
        /// Clears and refills _defaultElementTypesList. If the scene handler, its database or the
        /// property manager is null, it returns with the list empty. Null names are skipped in
        /// every branch.
        /// </summary>
        private void setupDefaultList()
        {
            // Reset default list
            if (_defaultElementTypesList == null)
            {
                _defaultElementTypesList = new List<string>();
            }
            else
            {
                _defaultElementTypesList.Clear();
            }

            // Make sure there's a valid db
            if (_sceneHandlerDotNET == null)
            {
                return;
            }

            DatabaseDotNET theDb = _sceneHandlerDotNET.getDatabase();
            if (theDb == null)
            {
                return;
            }

            PropertyManagerDotNET thePropMan = theDb.getOrCreatePropertyManager();
            if (thePropMan == null)
            {
                return;
            }

            // The color-coding set is read only after a property manager was obtained, so a null
            // property manager yields an empty list even when a set was given.
            if ((_propType == PropertyType.ElementType) && (_theColorCodingSet != null))
            {
                for (int i = 0; i < _theColorCodingSet.getNumberOfElementTypeNames(); i++)
                {
                    string typeName = _theColorCodingSet.getElementTypeNameAt(i);
                    if (typeName != null)
                    {
                        _defaultElementTypesList.Add(typeName);
                    }
                }
            }
            else if (_propType == PropertyType.ElementType)
            {
                for (int i = 0; i < thePropMan.getNumberOfElementTypeNames(); i++)
                {
                    String name = thePropMan.getElementTypeNameAt(i);
                    if (name != null)
                    {
                        _defaultElementTypesList.Add(name);
                    }
                }
            }
            else if (_propType == PropertyType.PropertySet)
            {
                for (int i = 0; i < thePropMan.getNumberOfPropertySetNames(); i++)
                {
                    String name = thePropMan.getPropertySetNameAt(i);
                    if (name != null)
                    {
                        _defaultElementTypesList.Add(name);
                    }
                }
            }
            else if (_propType == PropertyType.Property)
            {
                for (int i = 0; i < thePropMan.getNumberOfPropertyNames(); i++)
                {
                    String name = thePropMan.getPropertyNameAt(i);
                    if (name != null)
                    {
                        _defaultElementTypesList.Add(name);
                    }
                }
            }
            else if (_propType == PropertyType.LinkName)
            {
                for (int i = 0; i < thePropMan.getNumberOfLinkNames(); i++)
                {
                    String name = thePropMan.getLinkNameAt(i);
                    if (name != null)
                    {
                        _defaultElementTypesList.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list box from the default list. With search text "wal", both "Wall" and
        /// "CURTAINWALL" stay because IndexOf ignores case; an empty search box shows every name.
        /// </summary>
        private void updateListBoxContents()
        {
            // BeginUpdate and EndUpdate hold off repainting while all items are replaced.
            this.listBox_ElementTypes.BeginUpdate();
    
            this.listBox_ElementTypes.Items.Clear();

            if (!string.IsNullOrEmpty(this.textBox_Search.Text))
            {
                foreach (String currStr in _defaultElementTypesList)
                {
                    if (currStr.IndexOf(this.textBox_Search.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        this.listBox_ElementTypes.Items.Add(currStr);
                    }
                }
            }
            else
            {
                this.listBox_ElementTypes.Items.AddRange(_defaultElementTypesList.ToArray());
            }

            this.listBox_ElementTypes.EndUpdate();
        }

        private void SrchBox_TextChanged(object sender, EventArgs e)
        {
            this.updateListBoxContents();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.listBox_ElementTypes = new System.Windows.Forms.ListBox();
            this.textBox_Search = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(269, 314);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(188, 314);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // listBox_ElementTypes
            // 
            this.listBox_ElementTypes.FormattingEnabled = true;
            this.listBox_ElementTypes.ItemHeight = 16;
            this.listBox_ElementTypes.Location = new System.Drawing.Point(13, 68);
            this.listBox_ElementTypes.Name = "listBox_ElementTypes";
            this.listBox_ElementTypes.Size = new System.Drawing.Size(331, 228);
            this.listBox_ElementTypes.TabIndex = 5;
            // 
            // textBox_Search
            // 
            this.textBox_Search.Location = new System.Drawing.Point(13, 40);
            this.textBox_Search.Name = "textBox_Search";
            this.textBox_Search.Size = new System.Drawing.Size(331, 22);
            this.textBox_Search.TabIndex = 6;
            // 
            // SelectElementTypeDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(356, 349);
            this.Controls.Add(this.textBox_Search);
            this.Controls.Add(this.listBox_ElementTypes);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectElementTypeDialog";
            this.Text = "Element Type";
            this.Load += new System.EventHandler(this.SelectElementTypeDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Reasserts the button's OK result, which the designer already set, before closing the
        /// form.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.button_OK.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SelectElementTypeDialog_Load(object sender, EventArgs e)
        {

        }
    }

    /// <summary>
    /// Shows a given list of PropSetDataSource entries grouped under bold header rows and returns
    /// the Value of the entry picked.
    /// </summary>
    public class SelectPropertyDialog : Form
    {
        public enum PropertyType
        {
            LinkName,
            ElementType,
            PropertySet,
            Property
        }

        /// <summary>
        /// Row object placed in the list box: either a group header (isGroup true, Value -1,
        /// Display holding the group name) or an entry carrying the source's Value and Display.
        /// </summary>
        public class PropSetDataSourceProxy
        {
            public bool isGroup { get; set; }
            public int    Value { get; set; }
            public string Display { get; set; }
        }

        SelectPropertyDialog.PropertyType _propType;
        SceneHandlerDotNET _sceneHandlerDotNET;
        List<string> _defaultElementTypesList;

        private System.Windows.Forms.ListBox listBox_ElementTypes;
        private System.Windows.Forms.TextBox textBox_Search;

        /// <summary>
        /// Sorted copy of the list passed to the constructor.
        /// </summary>
        private List<PropSetDataSource> _allPropSetDataSourceItems;
        /// <summary>
        /// Entries of _allPropSetDataSourceItems whose Display contains the search text, kept in
        /// sorted order and rebuilt on each search change.
        /// </summary>
        private List<PropSetDataSource> _filteredPropSetDataSourceItems;

        /// <summary>
        /// Bold version of the list font, created when the first header row is drawn and reused
        /// afterwards.
        /// </summary>
        private System.Drawing.Font myGroupFont;

        /// <summary>
        /// Orders entries by group name and then by display text within the same group, both
        /// compared through Comparer.Default. For example, (B,a),(A,z),(A,c) sorts to
        /// (A,c),(A,z),(B,a).
        /// </summary>
        private class MyComparer : IComparer<PropSetDataSource>
        {
            public int Compare(PropSetDataSource x, PropSetDataSource y)
            {
                int preferGroupSort = 1; // Depends on ascending vs descending
                int displaySort = Comparer.Default.Compare(x.Display, y.Display);

                if (preferGroupSort == 0)
                {
                    // Only compare displays if it is not a group (0)
                    return displaySort;
                }

                int groupSort = Comparer.Default.Compare(Convert.ToString(x.Group), Convert.ToString(y.Group));
                if (groupSort == 0)
                {
                    // Only compare displays if it is the same group
                    return displaySort;
                }
                else
                {
                    return groupSort;
                }
            }
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        public SelectPropertyDialog(SceneHandlerDotNET theSceneHandler, SelectPropertyDialog.PropertyType propType, List<PropSetDataSource> theCompleteList)
        {
            InitializeComponent();

            // Entries are copied into a new list so the sort below leaves the order of the
            // caller's list as it was; a null list throws on Count.
            _allPropSetDataSourceItems = new List<PropSetDataSource>();
            for (int i = 0; i < theCompleteList.Count; i++)
            {
                _allPropSetDataSourceItems.Add(theCompleteList[i]);
            }

            // The sort must precede updateListBoxContents, which emits a header whenever the group
            // changes and so needs the entries of each group side by side.
            _allPropSetDataSourceItems.Sort(new MyComparer());

            // Owner drawing lets DrawItemHandler style header rows differently; DisplayMember
            // names the proxy property that holds the row text.
            this.listBox_ElementTypes.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox_ElementTypes.DisplayMember = "Display";
            this.listBox_ElementTypes.DrawItem += new DrawItemEventHandler(this.DrawItemHandler);

            // Mouse down, click and up are all handled, so a header row hit with the left button
            // does not stay selected.
            this.listBox_ElementTypes.MouseDown += new MouseEventHandler(this.AllMouseEventHandler);
            this.listBox_ElementTypes.MouseClick += new MouseEventHandler(this.AllMouseEventHandler);
            this.listBox_ElementTypes.MouseUp += new MouseEventHandler(this.AllMouseEventHandler);

            string titleStr = "Select Property";
            this.Text = titleStr;

            _sceneHandlerDotNET = theSceneHandler;
            _propType = propType;

            setupDefaultList();

            updateListBoxContents();

            this.button_OK.Click += new System.EventHandler(this.OKButton_Click);
            this.button_Cancel.Click += new System.EventHandler(this.CancelButton_Click);
            this.textBox_Search.TextChanged += new System.EventHandler(this.SrchBox_TextChanged);
        }

        /// <summary>
        /// Maps the cursor to a row with IndexFromPoint, returning early on -1 (no row under the
        /// cursor). Only header proxies have their selection cleared; selecting entries is left to
        /// the list box.
        /// </summary>
        private void AllMouseEventHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int clickedIndex = this.listBox_ElementTypes.IndexFromPoint(e.X, e.Y);
                if (clickedIndex < 0)
                {
                    return;
                }
                PropSetDataSourceProxy currProp = this.listBox_ElementTypes.Items[clickedIndex] as PropSetDataSourceProxy;
                if (currProp != null && currProp.isGroup)
                {
                    // Prevent mouse up / mouse down from selection groups
                    this.listBox_ElementTypes.SelectedValue = null;
                    this.listBox_ElementTypes.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Draws header rows in the cached bold font and entries in the list font indented by three
        /// spaces, with black text over the background that the event args paint, selection
        /// highlight included.
        /// </summary>
        private void DrawItemHandler(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            Brush myBrush = Brushes.Black;
            // e.Index can be -1 when the list is empty, in which case only the
            // background and focus are drawn.
            if (this.listBox_ElementTypes.Items != null && e.Index >= 0 && (e.Index < this.listBox_ElementTypes.Items.Count))
            {
                PropSetDataSourceProxy currItem = this.listBox_ElementTypes.Items[e.Index] as PropSetDataSourceProxy;
                if (currItem != null)
                { 
                    if (currItem.isGroup)
                    {
                        if (myGroupFont == null)
                        {
                            myGroupFont = new Font(e.Font.FontFamily, e.Font.Size, System.Drawing.FontStyle.Bold);
                        }
                        e.Graphics.DrawString(currItem.Display, myGroupFont, myBrush, e.Bounds);
                    }
                    else
                    {
                        String displayString = "   " + currItem.Display;

                        e.Graphics.DrawString(displayString, e.Font, myBrush, e.Bounds);
                    }
                }
            }
        }

        private void MeasureItemHandler(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = 22;
        }

        /// <summary>
        /// True for any selected row, header rows included; getSelectedPropertyValue returns -1 for
        /// a header, so check that result as well.
        /// </summary>
        public bool hasSelectedPropertyValue()
        {
            if (this.listBox_ElementTypes.SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the Value of the selected entry, or -1 when nothing or a header row is selected.
        /// </summary>
        public int getSelectedPropertyValue()
        {
            int retVal = -1;
            if (this.listBox_ElementTypes.SelectedItem != null)
            {
                PropSetDataSourceProxy selectedItem = this.listBox_ElementTypes.SelectedItem as PropSetDataSourceProxy;
                if (selectedItem != null && !selectedItem.isGroup)
                {
                    retVal = selectedItem.Value;
                }
            }

            return retVal;
        }

        private void setupDefaultList()
        {

        }

        /// <summary>
        /// Filters by case-insensitive substring on Display, then refills the list box in sorted
        /// order, adding a header proxy each time the group differs from that of the previous
        /// entry. For entries (A,x),(A,y),(B,z) and search "z", only (B,z) passes, and the list
        /// shows header B and then z; groups with no matches get no header.
        /// </summary>
        private void updateListBoxContents()
        {
            // First update filtered list
            if (_filteredPropSetDataSourceItems == null)
            {
                _filteredPropSetDataSourceItems = new List<PropSetDataSource>();
            }
            // The list is reused across calls and cleared rather than reallocated.
            _filteredPropSetDataSourceItems.Clear();

            if (!string.IsNullOrEmpty(this.textBox_Search.Text))
            {
                for (int i = 0; i < _allPropSetDataSourceItems.Count; i++)
                {
                    if (_allPropSetDataSourceItems[i].Display.IndexOf(this.textBox_Search.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        _filteredPropSetDataSourceItems.Add(_allPropSetDataSourceItems[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _allPropSetDataSourceItems.Count; i++)
                {
                    _filteredPropSetDataSourceItems.Add(_allPropSetDataSourceItems[i]);
                }
            }

            // Next update the UI
            this.listBox_ElementTypes.BeginUpdate();
    
            this.listBox_ElementTypes.Items.Clear();

            // prevGroup starts null, so the first entry gets a header unless its own group is
            // null.
            String prevGroup = null;
            for (int i = 0; i < _filteredPropSetDataSourceItems.Count; i++)
            {
                PropSetDataSource item = _filteredPropSetDataSourceItems[i];
                if (prevGroup != item.Group)
                {
                    this.listBox_ElementTypes.Items.Add(new PropSetDataSourceProxy { isGroup = true, Value = -1, Display = item.Group});
                    prevGroup = item.Group;
                }

                this.listBox_ElementTypes.Items.Add(new PropSetDataSourceProxy { isGroup = false, Value = item.Value, Display = item.Display });
            }

            this.listBox_ElementTypes.EndUpdate();
        }

        private void SrchBox_TextChanged(object sender, EventArgs e)
        {
            // Rebuilds the rows on every change of the search text.
            this.updateListBoxContents();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.listBox_ElementTypes = new System.Windows.Forms.ListBox();
            this.textBox_Search = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(269, 314);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(188, 314);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // listBox_ElementTypes
            // 
            this.listBox_ElementTypes.FormattingEnabled = true;
            this.listBox_ElementTypes.ItemHeight = 16;
            this.listBox_ElementTypes.Location = new System.Drawing.Point(13, 68);
            this.listBox_ElementTypes.Name = "listBox_ElementTypes";
            this.listBox_ElementTypes.Size = new System.Drawing.Size(331, 228);
            this.listBox_ElementTypes.TabIndex = 5;
            // 
            // textBox_Search
            // 
            this.textBox_Search.Location = new System.Drawing.Point(13, 40);
            this.textBox_Search.Name = "textBox_Search";
            this.textBox_Search.Size = new System.Drawing.Size(331, 22);
            this.textBox_Search.TabIndex = 6;
            // 
            // SelectElementTypeDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(356, 349);
            this.Controls.Add(this.textBox_Search);
            this.Controls.Add(this.listBox_ElementTypes);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectElementTypeDialog";
            this.Text = "Element Type";
            this.Load += new System.EventHandler(this.SelectElementTypeDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Reasserts the button's OK result, which the designer already set, before closing the
        /// form.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.button_OK.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SelectElementTypeDialog_Load(object sender, EventArgs e)
        {

        }
    }
}
