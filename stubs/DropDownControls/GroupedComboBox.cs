// Stand-in for the DropDownControls library, which is not served here: only the members the viewer calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DropDownControls
{
    /// <summary>
    /// A DataGridView combo box column whose drop-down lists its items under the names of their
    /// groups, read from the item's GroupMember property.
    /// </summary>
    public class GroupedComboBoxColumn : DataGridViewComboBoxColumn
    {
        public GroupedComboBoxColumn()
        {
            CellTemplate = new GroupedComboBoxCell();
        }

        public string GroupMember { get; set; }
    }

    /// <summary>
    /// A combo box cell that takes the column's DisplayMember and ValueMember when it gets its own
    /// DataSource, shows and parses its value through the DataSource's entries, and draws group
    /// headings in its drop-down.
    /// </summary>
    public class GroupedComboBoxCell : DataGridViewComboBoxCell
    {
        private ComboBox _editingBox;

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            DataGridViewComboBoxColumn column = OwningColumn as DataGridViewComboBoxColumn;
            if (column != null && string.IsNullOrEmpty(ValueMember))
            {
                DisplayMember = column.DisplayMember;
                ValueMember = column.ValueMember;
            }
        }

        private string GroupMember
        {
            get
            {
                GroupedComboBoxColumn column = OwningColumn as GroupedComboBoxColumn;
                return column != null ? column.GroupMember : null;
            }
        }

        private static object MemberOf(object entry, string member)
        {
            if (string.IsNullOrEmpty(member))
                return entry;
            PropertyDescriptor property = TypeDescriptor.GetProperties(entry)[member];
            return property != null ? property.GetValue(entry) : null;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter,
                                                    TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            IList entries = DataSource as IList;
            if (entries != null)
            {
                foreach (object entry in entries)
                {
                    if (Equals(MemberOf(entry, ValueMember), value))
                        return Convert.ToString(MemberOf(entry, DisplayMember));
                }
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        /// <summary>Entries of different groups may share a display text, so the drop-down's chosen entry comes first.</summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter,
                                                   TypeConverter valueTypeConverter)
        {
            if (_editingBox != null && _editingBox.SelectedItem != null && Equals(_editingBox.GetItemText(_editingBox.SelectedItem), formattedValue))
                return MemberOf(_editingBox.SelectedItem, ValueMember);
            IList entries = DataSource as IList;
            if (entries != null)
            {
                foreach (object entry in entries)
                {
                    if (Equals(Convert.ToString(MemberOf(entry, DisplayMember)), formattedValue))
                        return MemberOf(entry, ValueMember);
                }
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            _editingBox = DataGridView.EditingControl as ComboBox;
            if (_editingBox == null)
                return;
            object value = GetValue(rowIndex);
            if (_editingBox.DataSource != null && !string.IsNullOrEmpty(ValueMember) && value != null)
                _editingBox.SelectedValue = value;
            if (string.IsNullOrEmpty(GroupMember))
                return;
            _editingBox.DrawMode = DrawMode.OwnerDrawVariable;
            _editingBox.MeasureItem += EditingBox_MeasureItem;
            _editingBox.DrawItem += EditingBox_DrawItem;
        }

        /// <summary>The editing control is shared by every combo box cell of the grid, so it is handed back plain.</summary>
        public override void DetachEditingControl()
        {
            if (_editingBox != null && _editingBox.DrawMode != DrawMode.Normal)
            {
                _editingBox.MeasureItem -= EditingBox_MeasureItem;
                _editingBox.DrawItem -= EditingBox_DrawItem;
                _editingBox.DrawMode = DrawMode.Normal;
            }
            _editingBox = null;
            base.DetachEditingControl();
        }

        private string GroupOf(int index)
        {
            if (index < 0 || index >= _editingBox.Items.Count)
                return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(_editingBox.Items[index])[GroupMember];
            object group = property != null ? property.GetValue(_editingBox.Items[index]) : null;
            return group != null ? group.ToString() : null;
        }

        /// <summary>The first item of each group carries its group's heading above it.</summary>
        private bool StartsGroup(int index)
        {
            string group = GroupOf(index);
            return group != null && (index == 0 || group != GroupOf(index - 1));
        }

        private void EditingBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = _editingBox.Font.Height * (StartsGroup(e.Index) ? 2 : 1);
        }

        private void EditingBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            Rectangle itemBounds = e.Bounds;
            if ((e.State & DrawItemState.ComboBoxEdit) == 0 && StartsGroup(e.Index))
            {
                Rectangle headingBounds = new Rectangle(itemBounds.X, itemBounds.Y, itemBounds.Width, itemBounds.Height / 2);
                itemBounds = new Rectangle(itemBounds.X, headingBounds.Bottom, itemBounds.Width, itemBounds.Height - headingBounds.Height);
                using (Brush back = new SolidBrush(_editingBox.BackColor))
                    e.Graphics.FillRectangle(back, headingBounds);
                using (Font bold = new Font(e.Font, FontStyle.Bold))
                    TextRenderer.DrawText(e.Graphics, GroupOf(e.Index), bold, headingBounds, _editingBox.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            bool selected = (e.State & DrawItemState.Selected) != 0;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : _editingBox.BackColor))
                e.Graphics.FillRectangle(back, itemBounds);
            Rectangle textBounds = new Rectangle(itemBounds.X + 10, itemBounds.Y, itemBounds.Width - 10, itemBounds.Height);
            TextRenderer.DrawText(e.Graphics, _editingBox.GetItemText(_editingBox.Items[e.Index]), e.Font, textBounds,
                                  selected ? SystemColors.HighlightText : _editingBox.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
