/*
 * Edits one colour-coding set in a grid where each row stands for the object at the same index in
 * the set, with columns for element type (0), property (1), operator (2), reference value (3),
 * action (4) and colour (5). The constructor attaches its handlers and then populateGridView
 * builds the rows, using lookup tables that setupAllDataSources and setupOperatorLists build once
 * and keep. Grid events (dirty-state commit, CellValueChanged, CellParsing) write each edit
 * straight into the set's object. A change then cascades through updatePropertyCell,
 * updateOperatorCell and updateReferenceCell, which swap cell kinds so that later cells in the row
 * fit the earlier choices. Adding, deleting and moving rows changes the grid and the set together
 * so their indices stay aligned, and closing the form stores the link-name text and usually saves
 * and applies the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using daltaRio;


namespace ViewerGUIDotNet
{
    public partial class ColorCodingSetDialogSimple : Form
    {
        
        /// <summary>
        /// Maps each property collection name, which is also an element-type name, to its list of
        /// property entries. setupAllDataSources builds it once. Within each list an entry's Value
        /// equals its index, so the integer stored in a property cell is a position in the list for
        /// that row's element type. The field stays null until the first setup.
        /// </summary>
        private Dictionary<string, List<PropSetDataSource>> _dataSource_XX;

        /// <summary>
        /// The operator names allowed for each data type id, from 0 (ANY) to 4 (STRING). Each list
        /// is used directly as the DataSource of operator combo cells, so the same list instance is
        /// shared by every row of that data type.
        /// </summary>
        private Dictionary<int, List<string>> _operatorDataSourceByDataType;

        /// <summary>
        /// Maps an operator display name to its numeric id. The ids follow the order of
        /// _operatorTypes.
        /// </summary>
        private Dictionary<string, int> _idForOperatorNameDic;

        /// <summary>
        /// Maps an operator id back to its display name. It is the inverse of
        /// _idForOperatorNameDic, and canUseOperatorDataTypePair and getCsOperatorNameForCppId read
        /// it.
        /// </summary>
        private Dictionary<int, string> _operatorNameForIdDic;

        /// <summary>
        /// The two-item list bound as DataSource of every True/False reference cell. Reference
        /// values are matched against these exact strings, so "False" must keep this spelling.
        /// </summary>
        private List<string> _trueFalseDataSource;

        /// <summary>
        /// A checkerboard brush made lazily by createBrushesAndPattern. It is drawn under the
        /// colour of "Set color" rows and on its own for "Set transparent" rows.
        /// </summary>
        private TextureBrush _brushTransparentPattern;

        /// <summary>
        /// A flat brush in the control colour, made lazily, that fills the colour cell of actions
        /// that have no colour.
        /// </summary>
        private SolidBrush _controlColorBrush;

        /// <summary>
        /// The position of this set in the manager. It is passed to saveColorCodingSetFileAt when
        /// the form closes.
        /// </summary>
        private int _colorCodingSetIndex = -1;

        /// <summary>
        /// Set by closeWithNoSave. While it is true, FormClosing neither stores the link text nor
        /// saves. FormClosing clears it at the end.
        /// </summary>
        private bool _closeWithNoSave;

        /// <summary>
        /// Set by closeWithSave so that FormClosing saves whatever the close reason is. FormClosing
        /// clears it at the end.
        /// </summary>
        private bool _closeWithSave;

        /// <summary>
        /// The back colour given to every cell of a row when its enabled checkbox is switched on in
        /// CellContentClick_Enable.
        /// </summary>
        private Color _enabledColor;

        /// <summary>
        /// The position of each name is its data type id: ANY 0, BOOL 1, INT 2, FLOAT 3, STRING 4.
        /// getDataTypeAsInt returns the same numbers.
        /// </summary>
        private string[] _dataTypes = { "ANY", "BOOL", "INT", "FLOAT", "STRING" };

        /// <summary>
        /// Tooltip text indexed by data type id. It appears on a property cell only when a specific
        /// property, not "Any", is chosen. For example, id 3 shows "Float".
        /// </summary>
        private string[] _toolTipDataTypes = { "Any", "Boolean", "Integer", "Float", "Text" };

        /// <summary>
        /// Operator names indexed by operator id. The grid indexes this array directly with ids
        /// read from the objects, so a stored id outside 0–6 would throw. getOperatorTypeAsInt and
        /// both operator dictionaries use the same order.
        /// </summary>
        private string[] _operatorTypes = { "Is defined", "Equal to", "Not equal to", "Less than", "Greater than", "Begins with", "Contains" };

        /// <summary>
        /// Action names indexed by action id, for example 2 gives "Set color". Rows are filled by
        /// indexing this array with the stored id, so the id must lie in 0–5. getActionTypeAsInt
        /// maps the names back in the same order.
        /// </summary>
        private string[] _actionTypes = { "Hide", "Show", "Set color", "Set transparent", "Include", "Exclude" };

        /// <summary>
        /// Link-name operator names, with ANY first. The constructor and
        /// OnLinkNameOperatorComboBoxChanged both treat index 0 as ANY.
        /// </summary>
        private string[] _linkOperatorTypes = { "ANY", "EQUAL_TO", "NOT_EQUAL_TO", "BEGINS_WITH", "CONTAINS" };

        /// <summary>
        /// Transparency labels indexed by level 0–4, in steps of 20 percent.
        /// getTransparencyLevelAsInt maps them back, for example "40 %" to 2.
        /// </summary>
        private string[] _transparencyLevels = { "0 %", "20 %", "40 %", "60 %", "80 %" };

        private bool _hasEnabledColor;


        /// <summary>
        /// The main grid. Row i shows colour-coding object i of the set, and every handler relies
        /// on this shared index.
        /// </summary>
        private DataGridView dataGridView1;

        /// <summary>
        /// True from the moment dgv_CellParsing rejects a numeric entry until dgv_CellEndEdit or
        /// CellBeginEditHandler puts the old value back.
        /// </summary>
        private bool _weHaveErrorInCell;

        /// <summary>
        /// The cell whose numeric entry was rejected. It is kept only while _weHaveErrorInCell is
        /// true.
        /// </summary>
        private DataGridViewCell _theErrorCell;

        /// <summary>
        /// The text the rejected cell held before the edit. It may be null when the cell was empty.
        /// </summary>
        private string _theErrorCellOldValue;

        /// <summary>
        /// Passed to the search dialogs so that they can list element types, properties and link
        /// names.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Owns the set. It is used to apply all sets to the view, to save the set file and to
        /// reach sets by index.
        /// </summary>
        private ColorCodingManagerDotNET _colorCodingManagerDotNET;

        /// <summary>
        /// The set being edited. Every row operation reads or writes its objects by row index.
        /// </summary>
        private ColorCodingSetDotNET _colorCodingSetDotNET;

        /// <summary>
        /// The owning manager dialog, which is told when this form closes.
        /// </summary>
        private ColorCodingManagerDialog _colorCodingManagerDialog;

        /// <summary>
        /// The row of the last right-click on column 0 or 1, or -1 when there is none.
        /// mnuItemSelect_Click reads it and then resets it.
        /// </summary>
        private int _rowForSearchContextMenu = -1;

        /// <summary>
        /// The column of the last right-click, 0 or 1, or -1. It chooses which search dialog
        /// mnuItemSelect_Click opens.
        /// </summary>
        private int _columnForSearchContextMenu = -1;

        /// <summary>
        /// The grid context menu with one "Search..." item. It is shown by dataGridView1_MouseUp.
        /// </summary>
        private ContextMenu _mnuContextMenu;

        /// <summary>
        /// A menu with no items that replaces the context menu of every editing control.
        /// </summary>
        private ContextMenu _mnuContextMenuEmpty;

        /// <summary>
        /// The "Search..." menu for the link-name text box.
        /// </summary>
        private ContextMenu _mnuContextMenuLinkNames;

        /// <summary>
        /// The element-type names taken from the set. It is built once and also becomes the item
        /// list of the element-type column.
        /// </summary>
        private List<string> _allElementTypesList;

        private List<string> _propListDebug;

        public ColorCodingSetDialogSimple(SceneHandlerDotNET theSceneHandler, ColorCodingManagerDotNET theColorCodingManager, ColorCodingSetDotNET theColorCodingSet, int colorCodingSetIndex, ColorCodingManagerDialog colorCodingManagerDialog)
        {
            this._sceneHandlerDotNET = theSceneHandler;
            this._colorCodingManagerDotNET = theColorCodingManager;
            this._colorCodingSetDotNET = theColorCodingSet;
            this._colorCodingSetIndex = colorCodingSetIndex;
            this._colorCodingManagerDialog = colorCodingManagerDialog;

            // The controls used from here on, such as the combo box, the text box and the buttons,
            // are set up by InitializeComponent, so it runs before any of them is touched.
            this.InitializeComponent();
            
            // The title is the set name after a fixed prefix. For example, a set named "Walls"
            // gives "Filtering Set: Walls".
            string csTextString = "Filtering Set: ";
            csTextString += this._colorCodingSetDotNET.getName();
            this.Text = csTextString;

            // The stored link-name operator id is used directly as the combo index, so the ids and
            // the combo items must be in the same order.
            int linkNameOperatorTypeAsInt = this._colorCodingSetDotNET.getLinkNameOperatorTypeAsInt();
            this.comboBox_LinkNameOperator.SelectedIndex = linkNameOperatorTypeAsInt;
            this.textBox_LinkNameReference.Text = this._colorCodingSetDotNET.getLinkNameReferenceValue();

            

            // Operator index 0 is ANY, which needs no reference text, so the box is disabled.
            if (linkNameOperatorTypeAsInt == 0)
            {
                this.textBox_LinkNameReference.Enabled = false;
            }

            // The menus are created here but assigned to controls later. The link-name menu is
            // attached at the end of the constructor, and the grid menu is shown only on a
            // right-click.
            AddContextMenuAndItems();


            this.FormClosing += new FormClosingEventHandler(this.ColorCodingSetDialog_FormClosing);
            this.button_AddRow.Click += new EventHandler(this.AddRow_Button_Click);

            // EditOnEnter opens the editor as soon as a cell becomes current. This is why the
            // dirty-state handler sees combo-box changes without an extra click.
            this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            // The painter draws the grey prompts in empty reference cells and the colour or
            // pattern in the colour column.
            this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);

            this.dataGridView1.CellParsing += new DataGridViewCellParsingEventHandler(this.dgv_CellParsing);
            // Mono's grid never raises CellParsing: there the edited value is parsed when it is validated.
            if (Type.GetType("Mono.Runtime") != null)
            {
                this.dataGridView1.CellValidating += (s, e) => this.dgv_CellParsing(s, new DataGridViewCellParsingEventArgs(e.RowIndex, e.ColumnIndex, e.FormattedValue, typeof(string), null));
            }

            // The dirty-state handler commits combo-box choices at once, which makes
            // CellValueChanged fire during the edit instead of when the cell is left.
            this.dataGridView1.CurrentCellDirtyStateChanged += new EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);

            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dgv_CellValueChanged);
            // CellEndEdit and CellBeginEdit both restore a cell whose numeric input was rejected
            // in dgv_CellParsing.
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dgv_CellEndEdit);

            // A click on a colour button opens the colour dialog, but only for "Set color" rows.
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.CellContentClick_Color);
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.CellBeginEditHandler);

            this.button_OK.Click += new EventHandler(this.OKButton_Click);
            this.button_DeleteRow.Click += new EventHandler(this.DeleteButton_Click);
            this.button_MoveUp.Click += new EventHandler(this.MoveUpButton_Click);
            this.button_MoveDown.Click += new EventHandler(this.MoveDownButton_Click);
            this.button_Refresh.Click += new EventHandler(this.RefreshButton_Click);

            // Link name (sub-model)
            this.textBox_LinkNameReference.Leave += new EventHandler(textBox_LinkNameReference_Leave);
            this.comboBox_LinkNameOperator.SelectedIndexChanged += new EventHandler(OnLinkNameOperatorComboBoxChanged);

            // The grid is filled only after all handlers are attached. The dirty and value-changed
            // handlers check the current cell, which is null while rows are being added.
            this.populateGridView();


            this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.MouseUp += new MouseEventHandler(this.dataGridView1_MouseUp);

            this.textBox_LinkNameReference.ContextMenu = _mnuContextMenuLinkNames;
        }

        private void OnLinkNameOperatorComboBoxChanged(object sender, EventArgs e)
        {
            // The combo index is stored as the link operator id with no mapping. Choosing ANY
            // disables the reference box but keeps the stored reference text.
            int index = this.comboBox_LinkNameOperator.SelectedIndex;

            this._colorCodingSetDotNET.setLinkNameOperatorTypeWithInt(index);
            // The operator is stored at once. The reference text is stored only when the text box
            // loses focus.
            if (index == 0)  // ANY
            {
                this.textBox_LinkNameReference.Enabled = false;
            }
            else
            {
                this.textBox_LinkNameReference.Enabled = true;
            }
        }

        private void textBox_LinkNameReference_Leave(object sender, EventArgs e)
        {
            // Whatever text is in the box is stored unchanged, including an empty string, each
            // time the box loses focus.
            string textValue = this.textBox_LinkNameReference.Text;
            this._colorCodingSetDotNET.setLinkNameReferenceValue(textValue);
        }

        private void grid_EditingControlShowing(object s, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only cells in column 1 are checked. A combo-box editing control in that column
            // brings up a message box.
            if (this.dataGridView1.CurrentCell.ColumnIndex != 1) return;

            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                MessageBox.Show("grid_EditingControlShowing: e.Control is DataGridViewComboBoxEditingControl");
            }
        }


        private void dataGridView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // HitTest gives a row index of -1 for headers and for empty space, so right-clicks
                // there show no menu.
                DataGridView.HitTestInfo hitTest = this.dataGridView1.HitTest(e.X, e.Y);

                if (hitTest.RowIndex >= 0)
                {
                    // Search is offered only for the element-type and property columns, which hold
                    // long lists.
                    if (hitTest.ColumnIndex == 1 || hitTest.ColumnIndex == 0)
                    {
                        this._rowForSearchContextMenu = hitTest.RowIndex;
                        this._columnForSearchContextMenu = hitTest.ColumnIndex;

                        this._mnuContextMenu.Show(this.dataGridView1, e.Location);
                    }
                }
            }
        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The editing controls get an empty menu so the default text-box menu does not appear
            // over the grid.
            e.Control.ContextMenu = this._mnuContextMenuEmpty;
        }


        private void AddContextMenuAndItems()
        {
            // This menu has no items. Giving it to an editing control hides that control's own
            // menu.
            this._mnuContextMenuEmpty = new ContextMenu();



            // HANDLE COLOR CODING SET GRID
            this._mnuContextMenu = new ContextMenu();

            // Create MenuItems
            MenuItem itemSelect = new MenuItem();
            // The ampersand makes S the access key of the item.
            itemSelect.Text = "&Search...";

            this._mnuContextMenu.MenuItems.Add(itemSelect);

            // Wire up event handlers
            itemSelect.Click += this.mnuItemSelect_Click;


            // HANDLE LINK NAMES FILTER
            this._mnuContextMenuLinkNames = new ContextMenu();

            // Create MenuItems
            MenuItem itemSelectLinkNames = new MenuItem();
            // This item has the same text and access key as the grid's item but a separate click
            // handler.
            itemSelectLinkNames.Text = "&Search...";

            this._mnuContextMenuLinkNames.MenuItems.Add(itemSelectLinkNames);

            // Wire up event handlers
            itemSelectLinkNames.Click += this.mnuItemSelectLinkNames_Click;
        }

        private void mnuItemSelectLinkNames_Click(object sender, EventArgs e)
        {
            bool hasSelectedText = false;
            string selectedText = null;
            SelectElementTypeDialog.PropertyType linkNameType = SelectElementTypeDialog.PropertyType.LinkName;
            // For link names, null is passed where the element-type search passes the set.
            SelectElementTypeDialog selectElementTypeDialog = new SelectElementTypeDialog(this._sceneHandlerDotNET, linkNameType, null);
            selectElementTypeDialog.StartPosition = FormStartPosition.CenterParent;

            // The selection is read before Dispose. Only a confirmed, non-empty choice changes the
            // link filter.
            if (selectElementTypeDialog.ShowDialog() == DialogResult.OK && selectElementTypeDialog.hasSelectedText() == true)
            {
                hasSelectedText = true;
                selectedText = selectElementTypeDialog.getSelectedText();
            }
            selectElementTypeDialog.Dispose();

            // Both the text box and the set are updated here, because setting Text from code does
            // not trigger the Leave handler that normally stores it.
            if (hasSelectedText == true)
            {
                this.textBox_LinkNameReference.Text = selectedText;
                this._colorCodingSetDotNET.setLinkNameReferenceValue(selectedText);
            }
        }

        private void mnuItemSelect_Click(object sender, EventArgs e)
        {
            // A click without a recorded right-click target does nothing. The target is reset
            // after every use.
            if (this._rowForSearchContextMenu < 0)
            {
                return;
            }

            if (this._columnForSearchContextMenu == 1)  // handle propset, attribute lookup
            {
                


                // "Any" is used when the row has no object. That key must exist in _dataSource_XX
                // for the dialog lookup below.
                string currentElementType = "Any";
                ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(this._rowForSearchContextMenu);
                if (colorCodingObjectDotNET != null)
                {
                    currentElementType = colorCodingObjectDotNET.getElementType();
                }


                SelectPropertyDialog.PropertyType propertyType = SelectPropertyDialog.PropertyType.ElementType;
                // This lookup throws if the row's element type has no collection in
                // _dataSource_XX.
                SelectPropertyDialog selectPropertyDialog = new SelectPropertyDialog(this._sceneHandlerDotNET, propertyType, this._dataSource_XX[currentElementType]);
                selectPropertyDialog.StartPosition = FormStartPosition.CenterParent;

                if (selectPropertyDialog.ShowDialog() == DialogResult.OK && selectPropertyDialog.hasSelectedPropertyValue())
                {
                    // The dialog returns a position in the list it was given. Only values above -1
                    // are applied.
                    int propertyValue = selectPropertyDialog.getSelectedPropertyValue();

                    if (propertyValue > -1)
                    {
                        if (colorCodingObjectDotNET != null)
                        {
                            currentElementType = colorCodingObjectDotNET.getElementType();
                            int currentDataType = colorCodingObjectDotNET.getDataTypeAsInt();
                        }


                        // The index chosen in the search dialog is a position in the row's
                        // element-type list, the same numbering as PropSetDataSource.Value.
                        PropSetDataSource currentPropSetDataSource = this.getPropSetDataSourceAtPos(currentElementType, propertyValue);
                        if (currentPropSetDataSource != null)
                        {
                            // A null group is mapped back to the name "Any" for the object, the
                            // reverse of how setupAllDataSources stores "Any".
                            string propSetName = "Any";
                            if (currentPropSetDataSource.Group != null)
                            {
                                propSetName = currentPropSetDataSource.Group;
                            }
                            string propName = currentPropSetDataSource.Display;

                            colorCodingObjectDotNET.setPropSetName(propSetName);
                            colorCodingObjectDotNET.setPropName(propName);
                            colorCodingObjectDotNET.setDataTypeAsInt(currentPropSetDataSource.DataType);

                            // Position 0 is the "Any" entry and gets no tooltip. Any other
                            // position shows the type name of the chosen property, for example
                            // "Integer".
                            if (propertyValue != 0)
                            {
                                this.dataGridView1[1, this._rowForSearchContextMenu].ToolTipText = this._toolTipDataTypes[currentPropSetDataSource.DataType];
                            }
                        }


                        // Setting the cell value fires CellValueChanged. The object has already
                        // been updated above, so the handler's work repeats with the same data.
                        this.dataGridView1[1, this._rowForSearchContextMenu].Value = propertyValue;



                        // If the edited cell is left current, its editing control could write its
                        // own old value back over the one set above. Clearing the current cell
                        // avoids that.
                        if (this.dataGridView1.CurrentCell != null && this.dataGridView1.CurrentCell.ColumnIndex == 1 && this.dataGridView1.CurrentCell.RowIndex == this._rowForSearchContextMenu)
                        {
                            this.dataGridView1.CurrentCell.Selected = false;
                            this.dataGridView1.CurrentCell = null;
                        }


                        // update operator type too
                        this.updateOperatorCell(this._rowForSearchContextMenu);
                    }
                }
                selectPropertyDialog.Dispose();


                this._rowForSearchContextMenu = -1;
                this._columnForSearchContextMenu = -1;
            }
            else if (this._columnForSearchContextMenu == 0)     // handle element types
            {
                // The target row and column are copied before the modal dialog opens, so the
                // values used below are the ones from the right-click.
                int currentDataGridViewRow = this._rowForSearchContextMenu;
                int currentDataGridViewColumn = this._columnForSearchContextMenu;


                
                bool hasSelectedText = false;
                string selectedText = null;
                SelectElementTypeDialog.PropertyType elementType = SelectElementTypeDialog.PropertyType.ElementType;
                // The set is passed so that the dialog can list the set's element types.
                SelectElementTypeDialog selectElementTypeDialog = new SelectElementTypeDialog(this._sceneHandlerDotNET, elementType, this._colorCodingSetDotNET);
                selectElementTypeDialog.StartPosition = FormStartPosition.CenterParent;

                if (selectElementTypeDialog.ShowDialog() == DialogResult.OK && selectElementTypeDialog.hasSelectedText() == true)
                {
                    hasSelectedText = true;
                    selectedText = selectElementTypeDialog.getSelectedText();
                }

                if (hasSelectedText == true)
                {
                    // Writing the cell raises CellValueChanged. That handler acts only if this
                    // cell is the current one; otherwise it returns at once.
                    this.dataGridView1[currentDataGridViewColumn, currentDataGridViewRow].Value = selectedText;

                    // The new element type is stored before updatePropertyCell runs, because that
                    // method reads the element type back from the object to pick the property
                    // list.
                    this.setElementType(currentDataGridViewRow, selectedText);


                    // If the row's element-type or property cell is current, clearing it keeps an
                    // open editor from writing an older value back after the property list has
                    // been swapped.
                    if (this.dataGridView1.CurrentCell != null && this.dataGridView1.CurrentCell.ColumnIndex == 0 && this.dataGridView1.CurrentCell.RowIndex == this._rowForSearchContextMenu)
                    {
                        this.dataGridView1.CurrentCell.Selected = false;
                        this.dataGridView1.CurrentCell = null;
                    }
                    else if (this.dataGridView1.CurrentCell != null && this.dataGridView1.CurrentCell.ColumnIndex == 1 && this.dataGridView1.CurrentCell.RowIndex == this._rowForSearchContextMenu)
                    {
                        this.dataGridView1.CurrentCell.Selected = false;
                        this.dataGridView1.CurrentCell = null;
                    }

                    // updatePropertyCell binds the property cell to the new element type's list,
                    // keeps the old property if that list contains it, and then cascades to the
                    // operator and reference cells.
                    this.updatePropertyCell(this._rowForSearchContextMenu);
                }
                selectElementTypeDialog.Dispose();


                this._rowForSearchContextMenu = -1;
                this._columnForSearchContextMenu = -1;
            }

            // The search target is cleared on every path so that a later menu click without a new
            // right-click does nothing.
            this._rowForSearchContextMenu = -1;
            this._columnForSearchContextMenu = -1;
        }

        public void closeWithNoSave()
        {
            // The flag makes FormClosing skip storing the link text, saving and applying. The
            // manager dialog is still told that this form is gone.
            this._closeWithNoSave = true;
            this.Close();
        }

        public void closeWithSave()
        {
            // The flag makes FormClosing save and apply even when the close reason is not a user
            // close.
            this._closeWithSave = true;
            this.Close();
        }

        /// <summary>
        /// Dispose is called directly, so FormClosing does not run and nothing is saved.
        /// </summary>
        public void closeManually()
        {
            this.Dispose(true);
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            // All sets of the manager are applied to the view without saving any file. Edits are
            // already in the objects, so they become visible at once.
            this._colorCodingManagerDotNET.apply();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on the button and then calling Close leads to
            // ColorCodingSetDialog_FormClosing, which decides from the flags and the close reason
            // whether to save.
            this.button_OK.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // CurrentCell is checked before CurrentRow is used, so a grid with no current cell
            // shows a prompt instead of failing.
            if (this.dataGridView1.CurrentCell == null)
            {
                MessageBox.Show("Please select row!");
                return;
            }

            if (this._colorCodingSetDotNET == null)
            {
                return;
            }

            // The row that holds the current cell is the row deleted, whatever cell of it is
            // selected.
            int rowNumber = this.dataGridView1.CurrentRow.Index;
            if (rowNumber < 0)
            {
                return;
            }


            // Grid row i and set object i must stay at the same index. Every row change is made on
            // both sides, in the same direction.
            this.dataGridView1.Rows.RemoveAt(rowNumber);
            this._colorCodingSetDotNET.removeColorCodingObjectAt(rowNumber);
        }

        private void MoveUpButton_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.CurrentCell == null)
            {
                MessageBox.Show("Please select row!");
                return;
            }

            if (this._colorCodingSetDotNET == null)
            {
                return;
            }

            int rowNumber = this.dataGridView1.CurrentRow.Index;
            if (rowNumber < 0)
            {
                return;
            }

            // Row 0 cannot move higher, so nothing changes for either the grid or the set.
            if (rowNumber == 0)
            {
                return;
            }


            // Save current cell
            int theCurrentColumn = this.dataGridView1.CurrentCell.ColumnIndex;
            // The cell object is kept. After the row is inserted again, the same cell belongs to
            // the moved row, so the current cell follows it.
            DataGridViewCell theCurrentCell = this.dataGridView1.CurrentCell;

            DataGridViewRow theMovingRow = this.dataGridView1.Rows[rowNumber];
            // The row is removed and inserted one place higher. moveUp on the set is then called
            // with the old index so the objects keep the same order as the rows.
            this.dataGridView1.Rows.Remove(theMovingRow);
            this.dataGridView1.Rows.Insert(rowNumber - 1, theMovingRow);


            // Restore selected row and cell
            this.dataGridView1.ClearSelection();
            this.dataGridView1.CurrentCell = theCurrentCell;



            this._colorCodingSetDotNET.moveUp(rowNumber);
        }

        private void MoveDownButton_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.CurrentCell == null)
            {
                MessageBox.Show("Please select row!");
                return;
            }

            if (this._colorCodingSetDotNET == null)
            {
                return;
            }

            // The row count is read first so that the last row can be detected and left where it
            // is.
            int nrOfRows = this.dataGridView1.Rows.Count;

            int rowNumber = this.dataGridView1.CurrentRow.Index;
            if (rowNumber < 0)
            {
                return;
            }

            if (rowNumber == (nrOfRows - 1))
            {
                return;
            }


            // Save current cell
            int theCurrentColumn = this.dataGridView1.CurrentCell.ColumnIndex;
            DataGridViewCell theCurrentCell = this.dataGridView1.CurrentCell;

            DataGridViewRow theMovingRow = this.dataGridView1.Rows[rowNumber];
            // This mirrors MoveUp. The last row has already returned above, so rowNumber + 1 is
            // always a valid index.
            this.dataGridView1.Rows.Remove(theMovingRow);
            this.dataGridView1.Rows.Insert(rowNumber + 1, theMovingRow);


            // Restore selected row and cell
            this.dataGridView1.ClearSelection();
            // The saved cell moves with its row, so the same cell becomes current again one place
            // lower.
            this.dataGridView1.CurrentCell = theCurrentCell;



            this._colorCodingSetDotNET.moveDown(rowNumber);
        }


        private int getTransparencyLevelAsInt(string transLevelStr)
        {
            // Null or unknown text gives level 0. For example, "60 %" gives 3 and "85 %" gives 0.
            int retTransLevel = 0;

            if (transLevelStr == null) return retTransLevel;


            if (transLevelStr == "0 %")
            {
                retTransLevel = 0;
            }
            else if (transLevelStr == "20 %")
            {
                retTransLevel = 1;
            }
            else if (transLevelStr == "40 %")
            {
                retTransLevel = 2;
            }
            else if (transLevelStr == "60 %")
            {
                retTransLevel = 3;
            }
            else if (transLevelStr == "80 %")
            {
                retTransLevel = 4;
            }

            return retTransLevel;
        }

        private int getDataTypeAsInt(string dataTypeStr)
        {
            // Null or unknown text gives 0 (ANY). For example, "FLOAT" gives 3. The ids match the
            // positions in _dataTypes.
            int retDataType = 0;

            if (dataTypeStr == null) return retDataType;


            if (dataTypeStr == "ANY")
            {
                retDataType = 0;
            }
            else if (dataTypeStr == "BOOL")
            {
                retDataType = 1;
            }
            else if (dataTypeStr == "INT")
            {
                retDataType = 2;
            }
            else if (dataTypeStr == "FLOAT")
            {
                retDataType = 3;
            }
            else if (dataTypeStr == "STRING")
            {
                retDataType = 4;
            }

            return retDataType;
        }

        private int getOperatorTypeAsInt(string operatorTypeStr)
        {
            // Null or unknown names give 0 ("Is defined"). The match is exact and case-sensitive,
            // so the names must equal those in _operatorTypes and in the operator lists.
            int retOpType = 0;

            if (operatorTypeStr == null) return retOpType;


            if (operatorTypeStr == "Is defined")
            {
                retOpType = 0;
            }
            else if (operatorTypeStr == "Equal to")
            {
                retOpType = 1;
            }
            else if (operatorTypeStr == "Not equal to")
            {
                retOpType = 2;
            }
            else if (operatorTypeStr == "Less than")
            {
                retOpType = 3;
            }
            else if (operatorTypeStr == "Greater than")
            {
                retOpType = 4;
            }
            else if (operatorTypeStr == "Begins with")
            {
                retOpType = 5;
            }
            else if (operatorTypeStr == "Contains")
            {
                retOpType = 6;
            }

            return retOpType;
        }

        private int getActionTypeAsInt(string actionTypeStr)
        {
            // Null or unknown text gives 2, "Set color", unlike the other converters, which give
            // 0.
            int retActionType = 2;

            if (actionTypeStr == null) return retActionType;


            // The names and ids here follow the order of _actionTypes, so, for example, "Include"
            // gives 4.
            if (actionTypeStr == "Hide")
            {
                retActionType = 0;
            }
            else if (actionTypeStr == "Show")
            {
                retActionType = 1;
            }
            else if (actionTypeStr == "Set color")
            {
                retActionType = 2;
            }
            else if (actionTypeStr == "Set transparent")
            {
                retActionType = 3;
            }
            else if (actionTypeStr == "Include")
            {
                retActionType = 4;
            }
            else if (actionTypeStr == "Exclude")
            {
                retActionType = 5;
            }

            return retActionType;
        }

        private void setObjectColor(int objectNumber, float R, float G, float B, float A)
        {
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            // The level worked out below replaces the stored one. The colour dialog's alpha
            // therefore sets the transparency of "Set color" rows.
            int currTransparencyLevel = colorCodingObject.getTransparencyLevel();
            // This maps an alpha from 0 to 1 onto five transparency levels. The ranges touch at
            // 0.7 and 0.5, and the earlier test wins, so A = 0.7 gives level 1 and A = 0.5 gives
            // level 2. For example, A = 0.8 gives level 1, and level 1 is drawn back at alpha 0.8
            // in the colour cell.
            if (A > 0.98)
            {
                currTransparencyLevel = 0;
            }
            else if (A >= 0.7 && A <= 0.98)
            {
                currTransparencyLevel = 1;
            }
            else if (A >= 0.5 && A <= 0.7)
            {
                currTransparencyLevel = 2;
            }
            else if (A >= 0.3 && A <= 0.5)
            {
                currTransparencyLevel = 3;
            }
            else
            {
                currTransparencyLevel = 4;
            }

            // setMaterial sets colour, level and reflection together, so the current reflection
            // flag is read and passed back unchanged.
            bool useReflection = colorCodingObject.getUseReflection();
            colorCodingObject.setMaterial(R, G, B, currTransparencyLevel, useReflection);
        }

        private void setObjectTransparencyLevel(int objectNumber, int transparencyLevel)
        {
            // Only the level changes. The stored colour and reflection flag are read back and
            // passed through setMaterial again.
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            SimpleVec3DotNET simpleVec3DotNET = colorCodingObject.getColor();
            if (simpleVec3DotNET == null)
            {
                return;
            }

            bool useReflection = colorCodingObject.getUseReflection();
            colorCodingObject.setMaterial(simpleVec3DotNET._X, simpleVec3DotNET._Y, simpleVec3DotNET._Z, transparencyLevel, useReflection);
        }

        private void setElementType(int objectNumber, string elementTypeStr)
        {
            // A null name and a missing object are both ignored without any message. The setters
            // below follow the same pattern.
            if (elementTypeStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setElementType(elementTypeStr);
        }

        private void setPropSetName(int objectNumber, string propSetNameStr)
        {
            if (propSetNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setPropSetName(propSetNameStr);
        }

        private void setPropName(int objectNumber, string propNameStr)
        {
            if (propNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setPropName(propNameStr);
        }

        private void setDataType(int objectNumber, int dataType)
        {
            // An int argument cannot be null, so only a missing object is checked.
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setDataTypeAsInt(dataType);
        }

        private void setOperatorType(int objectNumber, int operatorType)
        {
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setOperatorTypeAsInt(operatorType);
        }

        private void setActionType(int objectNumber, int actionType)
        {
            // After storing the action, the colour cell's back colour is set again from the
            // object, so the button shows the row's colour when the action changes.
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setActionTypeAsInt(actionType);

            SimpleVec3DotNET colVec = colorCodingObject.getColor();

            this.dataGridView1[5, objectNumber].Style.BackColor = Color.White;
            // This sets the colour cell's back colour from the object's stored colour, scaled to
            // 0–255 as at row creation.
            this.dataGridView1[5, objectNumber].Style.BackColor = Color.FromArgb((int)(colVec._X * 255), (int)(colVec._Y * 255), (int)(colVec._Z * 255));
        }

        private void setReferenceValueString(int objectNumber, string refValueStr)
        {
            // Used for both ANY (0) and STRING (4) properties. dgv_CellParsing stores the edited
            // text here unchanged.
            if (refValueStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setReferenceValueString(refValueStr);
        }

        private void setReferenceValueBool(int objectNumber, bool refValue)
        {
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setReferenceValueBool(refValue);
        }

        /// <summary>
        /// Called only after int.TryParse succeeds in dgv_CellParsing, so only parsed values reach
        /// the object.
        /// </summary>
        private void setReferenceValueInt(int objectNumber, int refValue)
        {
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setReferenceValueInt(refValue);
        }

        /// <summary>
        /// Called only after float.TryParse succeeds in dgv_CellParsing.
        /// </summary>
        private void setReferenceValueFloat(int objectNumber, float refValue)
        {
            ColorCodingObjectDotNET colorCodingObject = this._colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (colorCodingObject == null)
            {
                return;
            }

            colorCodingObject.setReferenceValueFloat(refValue);
        }

        private void enableColorCodingSet(int setNumber, bool enable)
        {
            // getColorCodingSetAt is assumed to return a set for this index. There is no null
            // check before use.
            this._colorCodingManagerDotNET.getColorCodingSetAt(setNumber).setEnabled(enable);
        }

        private void activateColorCodingSet(int setNumber, bool activate)
        {
            this._colorCodingManagerDotNET.getColorCodingSetAt(setNumber).setActive(activate);
            // Changing the active state takes effect in the view straight away through apply.
            this._colorCodingManagerDotNET.apply();
        }

        private void setupOperatorLists()
        {
            // Each table is built only while it is null. Later calls keep the same list instances
            // that are already bound as DataSource of existing cells.
            if (this._trueFalseDataSource == null)
            {
                this._trueFalseDataSource = new List<string>();
                this._trueFalseDataSource.Add("True");
                this._trueFalseDataSource.Add("False");
            }

            if (this._operatorDataSourceByDataType == null)
            {
                this._operatorDataSourceByDataType = new Dictionary<int, List<string>>();

                // ANY
                List<string> listOperatorANY = new List<string>();
                // The list index for each data type follows _dataTypes: 0 ANY, 1 BOOL, 2 INT, 3
                // FLOAT, 4 STRING. The order of the names in each list is the order they appear in
                // the combo box.
                listOperatorANY.Add("Is defined");
                listOperatorANY.Add("Equal to");
                listOperatorANY.Add("Not equal to");
                listOperatorANY.Add("Less than");
                listOperatorANY.Add("Greater than");
                listOperatorANY.Add("Begins with");
                listOperatorANY.Add("Contains");

                this._operatorDataSourceByDataType.Add(0, listOperatorANY);


                // BOOL
                List<string> listOperatorBOOL = new List<string>();
                // BOOL allows only "Is defined" and "Equal to", so a bool row never offers
                // comparison or text operators.
                listOperatorBOOL.Add("Is defined");
                listOperatorBOOL.Add("Equal to");


                this._operatorDataSourceByDataType.Add(1, listOperatorBOOL);

                // INT
                List<string> listOperatorINT = new List<string>();
                // INT and FLOAT get the same five operators and leave out the two text operators,
                // "Begins with" and "Contains".
                listOperatorINT.Add("Is defined");
                listOperatorINT.Add("Equal to");
                listOperatorINT.Add("Not equal to");
                listOperatorINT.Add("Less than");
                listOperatorINT.Add("Greater than");

                this._operatorDataSourceByDataType.Add(2, listOperatorINT);

                // FLOAT
                List<string> listOperatorFloat = new List<string>();
                listOperatorFloat.Add("Is defined");
                listOperatorFloat.Add("Equal to");
                listOperatorFloat.Add("Not equal to");
                listOperatorFloat.Add("Less than");
                listOperatorFloat.Add("Greater than");

                this._operatorDataSourceByDataType.Add(3, listOperatorFloat);

                // STRING
                List<string> listOperatorSTR = new List<string>();
                // STRING leaves out "Less than" and "Greater than". Every list starts with "Is
                // defined", which getSuitableFutureOperatorName relies on as the fallback.
                listOperatorSTR.Add("Is defined");
                listOperatorSTR.Add("Equal to");
                listOperatorSTR.Add("Not equal to");
                listOperatorSTR.Add("Begins with");
                listOperatorSTR.Add("Contains");

                this._operatorDataSourceByDataType.Add(4, listOperatorSTR);
            }


            if (this._idForOperatorNameDic == null)
            {
                this._idForOperatorNameDic = new Dictionary<string, int>();
                // These ids must match the order of _operatorTypes, because other code indexes
                // that array directly with the stored operator id.
                this._idForOperatorNameDic.Add("Is defined", 0);
                this._idForOperatorNameDic.Add("Equal to", 1);
                this._idForOperatorNameDic.Add("Not equal to", 2);
                this._idForOperatorNameDic.Add("Less than", 3);
                this._idForOperatorNameDic.Add("Greater than", 4);
                this._idForOperatorNameDic.Add("Begins with", 5);
                this._idForOperatorNameDic.Add("Contains", 6);
            }


            if (this._operatorNameForIdDic == null)
            {
                this._operatorNameForIdDic = new Dictionary<int, string>();

                // This is the reverse of the name-to-id map above, and the two must be kept in
                // step.
                this._operatorNameForIdDic.Add(0, "Is defined");
                this._operatorNameForIdDic.Add(1, "Equal to");
                this._operatorNameForIdDic.Add(2, "Not equal to");
                this._operatorNameForIdDic.Add(3, "Less than");
                this._operatorNameForIdDic.Add(4, "Greater than");
                this._operatorNameForIdDic.Add(5, "Begins with");
                this._operatorNameForIdDic.Add(6, "Contains");
            }
        }

        /// <summary>
        /// This returns true only when the operator id has a name and that name is in the data
        /// type's allowed list. Unknown ids or types give false.
        /// </summary>
        private bool canUseOperatorDataTypePair(int dataType, int operatorType)
        {
            // For example, data type 4 with operator 3 gives "Less than", which the STRING list
            // does not contain, so the result is false. With data type 2 the result would be true.
            bool ret = false;

            if (this._operatorDataSourceByDataType != null)
            {
                string opName = null;
                if (this._operatorNameForIdDic != null)
                {
                    if (this._operatorNameForIdDic.ContainsKey(operatorType))
                    {
                        opName = this._operatorNameForIdDic[operatorType];
                    }
                }

                if (opName == null)
                {
                    return ret;
                }


                if (this._operatorDataSourceByDataType.ContainsKey(dataType) && this._operatorDataSourceByDataType[dataType].Contains(opName) == true)
                {
                    ret = true;
                }
            }

            return ret;
        }

        private string getSuitableFutureOperatorName(string oldOperatorName, int futureDataType)
        {
            // The old name is kept when the new data type allows it. Otherwise "Is defined" is
            // returned, which every list contains. For example, "Contains" on an INT property
            // gives "Is defined".
            string suitableName = "Is defined";
            if (this._operatorDataSourceByDataType != null)
            {
                if (this._operatorDataSourceByDataType.ContainsKey(futureDataType))
                {
                    List<string> tmpList = this._operatorDataSourceByDataType[futureDataType];
                    if (tmpList != null)
                    {
                        if (tmpList.Contains(oldOperatorName))
                        {
                            suitableName = oldOperatorName;
                        }
                    }
                }
            }

            return suitableName;
        }

        private int getCppIdForCsOperatorName(string opName)
        {
            // Names not in the map give 0, the id of "Is defined".
            int opId = 0;
            if (this._idForOperatorNameDic != null)
            {
                if (this._idForOperatorNameDic.ContainsKey(opName))
                {
                    opId = this._idForOperatorNameDic[opName];
                }
            }

            return opId;
        }

        private string getCsOperatorNameForCppId(int opId)
        {
            // Ids not in the map give "Is defined".
            string opName = "Is defined";
            if (this._operatorNameForIdDic != null)
            {
                if (this._operatorNameForIdDic.ContainsKey(opId))
                {
                    opName = this._operatorNameForIdDic[opId];
                }
            }

            return opName;
        }

        private PropSetDataSource getPropSetDataSource(string elementType, string groupName, string propName)
        {
            // "Any" or null become a null group, which is how setupAllDataSources stores "Any".
            // For example, group "Any" with name "Height" matches only an entry whose Group is
            // null and whose Display is "Height".
            string group = null;
            if (groupName != null)
            {
                if (groupName != "Any")
                {
                    group = groupName;
                }
            }

            PropSetDataSource retPropSetDataSource = null;
            if (this._dataSource_XX != null)
            {
                if (this._dataSource_XX.ContainsKey(elementType))
                {
                    List<PropSetDataSource> tmpPropSetDataSourceList = this._dataSource_XX[elementType];
                    if (tmpPropSetDataSourceList != null)
                    {
                        // The search is linear and stops at the first entry whose group and
                        // display name both match. It gives null when the element type or the pair
                        // is not found.
                        for (int i = 0; i < tmpPropSetDataSourceList.Count; i++)
                        {
                            PropSetDataSource tmpPropSetDataSource = tmpPropSetDataSourceList[i];
                            if (tmpPropSetDataSource != null)
                            {
                                if (tmpPropSetDataSource.Group == group)
                                {
                                    if (tmpPropSetDataSource.Display == propName)
                                    {
                                        retPropSetDataSource = tmpPropSetDataSource;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retPropSetDataSource;
        }

        private PropSetDataSource getPropSetDataSourceAtPos(string elementType, int pos)
        {
            // The position is used directly as a list index. This works because every entry's
            // Value equals its index.
            PropSetDataSource retPropSetDataSource = null;
            if (this._dataSource_XX != null)
            {
                if (this._dataSource_XX.ContainsKey(elementType))
                {
                    List<PropSetDataSource> tmpPropSetDataSourceList = this._dataSource_XX[elementType];
                    if (tmpPropSetDataSourceList != null)
                    {
                        // A position past the end of the list gives null and no exception.
                        // Negative positions are not checked.
                        if (pos < tmpPropSetDataSourceList.Count)
                        {
                            PropSetDataSource tmpPropSetDataSource = tmpPropSetDataSourceList[pos];
                            if (tmpPropSetDataSource != null)
                            {
                                retPropSetDataSource = tmpPropSetDataSource;
                            }
                        }
                    }
                }
            }

            return retPropSetDataSource;
        }

        private void setupAllDataSources()
        {
            // With no set there is nothing to list, so every table stays null.
            if (this._colorCodingSetDotNET == null)
            {
                return;
            }


            // The operator tables are needed before any row is built, because operator and
            // reference cells take their lists from them.
            if (this._operatorDataSourceByDataType == null)
            {
                this.setupOperatorLists();
            }


            if (this._allElementTypesList == null)
            {
                this._allElementTypesList = new List<string>();

                // Null names are skipped, so the column's item list may be shorter than the set's
                // name count.
                for (int i = 0; i < this._colorCodingSetDotNET.getNumberOfElementTypeNames(); i++)
                {
                    string elementType = this._colorCodingSetDotNET.getElementTypeNameAt(i);

                    if (elementType != null)
                    {
                        this._allElementTypesList.Add(elementType);
                    }
                }


                // The element-type column's designer items are replaced by the names the set
                // provides.
                Column_ElementType.Items.Clear(); Column_ElementType.Items.AddRange(this._allElementTypesList.ToArray());
            }


            if (this._dataSource_XX == null)
            {
                // Has to be set, since dynamically created at run-time (not designed).
                Column_Property.ValueMember = "Value";
                Column_Property.DisplayMember = "Display";
                Column_Property.GroupMember = "Group";

                this._dataSource_XX = new Dictionary<string, List<PropSetDataSource>>();
                string propSetName;

                // Each collection becomes one list keyed by its name. An element type with no
                // collection has no list, and rows of that type keep the column's default property
                // cell.
                for (int i = 0; i < this._colorCodingSetDotNET.getNumberOfPropSetDataObjectCollections(); i++)
                {
                    PropSetDataObjectCollectionDotNET propSetDataObjectCollectionDotNET = this._colorCodingSetDotNET.getPropSetDataObjectCollectionAt(i);

                    if (propSetDataObjectCollectionDotNET != null)
                    {
                        string elementTypeName = propSetDataObjectCollectionDotNET.getCollectionName();

                        // The key is added first and its list is filled in below. A duplicate
                        // collection name throws here.
                        this._dataSource_XX.Add(elementTypeName, null);

                        List<PropSetDataSource> currPropSetDataSourceList = new List<PropSetDataSource>();

                        // currPos goes up only for entries that are actually added. Null property
                        // objects are skipped without leaving a gap, so Value stays equal to the
                        // index in the list.
                        int currPos = 0;
                        for (int j = 0; j < propSetDataObjectCollectionDotNET.getNumberOfPropSetDataObjects(); j++)
                        {
                            PropSetDataObjectDotNET propSetDataObjectDotNET = propSetDataObjectCollectionDotNET.getPropSetDataObjectAt(j);
                            if (propSetDataObjectDotNET != null)
                            {
                                propSetName = propSetDataObjectDotNET.getPropSetName();
                                // A property-set name of "Any" is stored as a null group.
                                // getPropSetDataSource maps "Any" to null in the same way, so both
                                // sides must keep this rule.
                                if (propSetDataObjectDotNET.getPropSetName() == "Any")
                                {
                                    propSetName = null;
                                }

                                // All properties of all property sets in a collection go into one
                                // flat list, and the property-set name becomes the display group.
                                for (int k = 0; k < propSetDataObjectDotNET.getNumberOfPropDataObjects(); k++)
                                {
                                    PropDataObjectDotNET propDataObjectDotNET = propSetDataObjectDotNET.getPropDataObjectAt(k);
                                    if (propDataObjectDotNET != null)
                                    {
                                        string propName = propDataObjectDotNET.getPropertyName();
                                        int dataType = propDataObjectDotNET.getDataType();



                                        PropSetDataSource propSetDataSource = new PropSetDataSource();
                                        propSetDataSource.Group = propSetName;
                                        // Value is the item's position inside its own element-type
                                        // list and restarts at 0 for each collection. The grid
                                        // stores this position, not a name, so position 0 is the
                                        // "Any" entry that every "Is Any" check compares against.
                                        propSetDataSource.Value = currPos++;
                                        propSetDataSource.Display = propName;
                                        propSetDataSource.DataType = dataType;

                                        currPropSetDataSourceList.Add(propSetDataSource);
                                    }
                                }
                            }
                        }

                        // The null placeholder added above is replaced by the finished list.
                        this._dataSource_XX[elementTypeName] = currPropSetDataSourceList;
                    }
                }


                // The property column's default list is the "Any" collection. This assumes
                // setupAllDataSources found a collection named "Any"; without one, this indexer
                // throws.
                Column_Property.DataSource = new BindingSource(this._dataSource_XX["Any"], string.Empty);
            }
        }

        private void populateGridView()
        {
            if (this._colorCodingSetDotNET == null)
            {
                return;
            }


            // The lookup tables must exist before any row is built, because the property, operator
            // and reference cells read them.
            this.setupAllDataSources();



            // Add rows from XML-file
            for (int i = 0; i < this._colorCodingSetDotNET.getNumberOfColorCodingObjects(); i++)
            {
                ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(i);
                if (colorCodingObjectDotNET != null)
                {
                    SimpleVec3DotNET simpleVec3DotNET = colorCodingObjectDotNET.getColor();



                    // CreateCells makes cells from the column templates. Some of them are then
                    // replaced by other cell kinds with RemoveAt and Insert at the same position.
                    DataGridViewRow currentRow = new DataGridViewRow();
                    currentRow.CreateCells(this.dataGridView1);

                    // The flat button cell is made now, with the object's colour, and inserted as
                    // column 5 at the end.
                    DataGridViewButtonCell buttonCell = new DataGridViewButtonCell();
                    buttonCell.FlatStyle = FlatStyle.Flat;
                    // The cell's colour components run from 0 to 1 and are scaled to 0–255 and
                    // truncated. For example, _X = 0.5 gives 127.
                    buttonCell.Style.BackColor = Color.FromArgb((int) (simpleVec3DotNET._X * 255), (int) (simpleVec3DotNET._Y * 255), (int) (simpleVec3DotNET._Z * 255));

                    currentRow.Cells[0].Value = colorCodingObjectDotNET.getElementType();

                    bool foundItemB = false;
                    int currentPropValue = 0;

                    int dataTypeFromXml = colorCodingObjectDotNET.getDataTypeAsInt();
                    bool incorectDataType = false;

                    if (this._dataSource_XX != null)
                    {
                        if (this._dataSource_XX.ContainsKey(colorCodingObjectDotNET.getElementType()))
                        {
                            // Each row's property cell has its own BindingSource over the list for
                            // its element type, so rows with different element types offer
                            // different properties.
                            DropDownControls.GroupedComboBoxCell dataSourceCell = new DropDownControls.GroupedComboBoxCell();
                            dataSourceCell.DataSource = new BindingSource(this._dataSource_XX[colorCodingObjectDotNET.getElementType()], string.Empty);
                            currentRow.Cells.RemoveAt(1); currentRow.Cells.Insert(1, dataSourceCell);


                            // The property is found by the element type, group and name stored on
                            // the object, and the cell stores its position.
                            PropSetDataSource tmpPropSetDataSource = this.getPropSetDataSource(colorCodingObjectDotNET.getElementType(), colorCodingObjectDotNET.getPropSetName(), colorCodingObjectDotNET.getPropName());
                            if (tmpPropSetDataSource != null)
                            {
                                currentPropValue = tmpPropSetDataSource.Value;
                                // If the data type stored on the object differs from the one in
                                // the list, the operator cell gets no filtered combo below.
                                if (dataTypeFromXml != tmpPropSetDataSource.DataType)
                                {
                                    incorectDataType = true;
                                }
                            }

                            currentRow.Cells[1].Value = currentPropValue;
                            if (currentPropValue != 0)
                            {
                                // The tooltip uses the data type stored on the object, which can
                                // differ from the list entry's type when incorectDataType is set.
                                currentRow.Cells[1].ToolTipText = this._toolTipDataTypes[dataTypeFromXml];
                            }
                            foundItemB = true;
                        }
                    }

                    // When the element type has no list, the property cell stays the column
                    // default with value 0, and the row is then handled as "Any".
                    if (foundItemB == false)
                    {
                        currentRow.Cells[1].Value = 0;
                    }

                    int opTypeFromXml = colorCodingObjectDotNET.getOperatorTypeAsInt();
                    // Position 0 ("Any") has no operator or reference. Both cells are blanked and
                    // made read-only, and the fore colour matches the back colour so nothing is
                    // visible.
                    if (currentPropValue == 0)  // Is Any
                    {
                        DataGridViewTextBoxCell rocell = new DataGridViewTextBoxCell();
                        rocell.Style.BackColor = SystemColors.Control;
                        rocell.Style.ForeColor = SystemColors.Control;
                        rocell.Style.SelectionForeColor = SystemColors.Highlight;

                        currentRow.Cells.RemoveAt(2); currentRow.Cells.Insert(2, rocell);
                        currentRow.Cells[2].Value = "";
                        currentRow.Cells[2].ReadOnly = true;
                    }
                    else if (incorectDataType == true)
                    {
                        currentRow.Cells[2].Value = this._operatorTypes[opTypeFromXml];
                    }
                    else
                    {
                        // An operator that the data type's list does not contain is shown in the
                        // default column cell instead of a filtered combo box, so the invalid
                        // value is not rejected by the list.
                        if (this.canUseOperatorDataTypePair(dataTypeFromXml, opTypeFromXml) == true)
                        {
                            // The operator column's template is cloned for every combo box in the
                            // row, including the reference cells, so they all share one combo
                            // style.
                            DataGridViewComboBoxCell opCell = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                            opCell.DataSource = this._operatorDataSourceByDataType[dataTypeFromXml];
                            opCell.Value = this._operatorTypes[opTypeFromXml];

                            currentRow.Cells.RemoveAt(2); currentRow.Cells.Insert(2, opCell);
                        }
                        else
                        {
                            currentRow.Cells[2].Value = this._operatorTypes[opTypeFromXml];
                        }
                    }



                    if (currentPropValue == 0)  // Is Any
                    {
                        currentRow.Cells[3].Value = "";
                        currentRow.Cells[3].ReadOnly = true;
                        currentRow.Cells[3].Style.BackColor = SystemColors.Control;
                        currentRow.Cells[3].Style.ForeColor = SystemColors.Control;
                        currentRow.Cells[3].Style.SelectionForeColor = SystemColors.Highlight;
                    }
                    else if (opTypeFromXml == 0) // Is Defined
                    {
                        // "Is defined" shows a True/False combo bound to the object's is-defined
                        // flag, whatever the property's data type.
                        DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;  // bool
                        referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                        if (colorCodingObjectDotNET.getReferenceValueIsDefined() == true)
                        {
                            referenceValueBoolCellTmp.Value = "True";
                        }
                        else
                        {
                            referenceValueBoolCellTmp.Value = "False";
                        }

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueBoolCellTmp);
                    }
                    else
                    {
                        DataGridViewTextBoxCell referenceValueCellTmp;
                        // For a bool property the reference is a True/False combo, cloned from the
                        // operator template so that it looks like the other combo cells.
                        if (dataTypeFromXml == 1)  // bool
                        {
                            DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                            referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                            bool tmpBoolVal = true;
                            // A bool row with no stored value is shown as "True".
                            if (colorCodingObjectDotNET.hasReferenceValueAsBool() == true)
                            {
                                tmpBoolVal = colorCodingObjectDotNET.getReferenceValueBool();
                            }

                            if (tmpBoolVal == true)
                            {
                                referenceValueBoolCellTmp.Value = "True";
                            }
                            else
                            {
                                referenceValueBoolCellTmp.Value = "False";
                            }


                            currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueBoolCellTmp);
                        }
                        else
                        {
                            if (dataTypeFromXml == 0)
                            {
                                // Data type 0 (ANY) has no stored typed value, so its reference
                                // cell starts empty and the painter shows "[Enter a value]".
                                referenceValueCellTmp = Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                                referenceValueCellTmp.Value = null;

                                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                            }
                            else if (dataTypeFromXml == 2)
                            {
                                referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                                referenceValueCellTmp.Value = null;
                                if (colorCodingObjectDotNET.hasReferenceValueAsInt() == true)
                                {
                                    // Int reference values are shown as text. The cell is a text
                                    // cell and dgv_CellParsing parses the text again when it is
                                    // edited.
                                    referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueInt().ToString();
                                }

                                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                            }
                            else if (dataTypeFromXml == 3)
                            {
                                referenceValueCellTmp = Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                                referenceValueCellTmp.Value = null;
                                if (colorCodingObjectDotNET.hasReferenceValueAsFloat() == true)
                                {
                                    // float.ToString uses the current culture, the same culture
                                    // float.TryParse uses when the value is edited, so the shown
                                    // text parses back.
                                    referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueFloat().ToString();
                                }

                                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                            }
                            else if (dataTypeFromXml == 4)
                            {
                                referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                                referenceValueCellTmp.Value = null;
                                if (colorCodingObjectDotNET.hasReferenceValueAsString() == true)
                                {
                                    referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueString();
                                }

                                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                            }
                            else
                            {
                                // Unknown data type ids get an empty text cell, which the painter
                                // shows with the default prompt.
                                referenceValueCellTmp = Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                                referenceValueCellTmp.Value = null;

                                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                            }
                        }
                    }


                    // The action id is used directly as an index into _actionTypes.
                    int actTypeFromXml = colorCodingObjectDotNET.getActionTypeAsInt();

                    currentRow.Cells[4].Value = this._actionTypes[actTypeFromXml];
                    // The button cell with the object's colour replaces the template cell of
                    // column 5.
                    currentRow.Cells.RemoveAt(5); currentRow.Cells.Insert(5, buttonCell);


                    // The row is added only after all its cells are in place. The grid's handlers
                    // are already attached, so they check the current cell before they act.
                    this.dataGridView1.Rows.Add(currentRow);
                }
            }
        }

        
        private void createBrushesAndPattern()
        {
            if (this._brushTransparentPattern == null)
            {
                // This builds a 16×16 tile of four 8×8 squares, white and light grey alternating,
                // which the texture brush repeats across the cell.
                Bitmap bitmapPattern = new Bitmap(16, 16);
                // The Graphics object is used only to draw the four squares of the tile.
                Graphics g = Graphics.FromImage(bitmapPattern);

                g.FillRectangle(Brushes.White, 0, 0, 8, 8);
                g.FillRectangle(Brushes.LightGray, 8, 0, 8, 8);
                g.FillRectangle(Brushes.LightGray, 0, 8, 8, 8);
                g.FillRectangle(Brushes.White, 8, 8, 8, 8);


                Image theImage = (Image)bitmapPattern;
                // The brush keeps the bitmap as its texture and is reused for the whole life of
                // the form.
                this._brushTransparentPattern = new TextureBrush(theImage);
            }

            if (this._controlColorBrush == null)
            {
                // SystemColors.Control is read once, so the brush keeps the colour it had when
                // first made.
                this._controlColorBrush = new SolidBrush(SystemColors.Control);
            }
        }

        
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have a row or column index of -1 and are painted by the grid as usual.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == 3)
            {
                // An empty reference cell gets a grey prompt matching its data type instead of
                // blank text.
                if (e.Value == null || e.Value == DBNull.Value)
                {
                    // This prompt is used for data type 0 and for unknown types. The cases below
                    // replace it for BOOL, INT, FLOAT and STRING.
                    string strExt = "[Enter a value]";
                    ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                    if (colorCodingObjectDotNET != null)
                    {
                        int dataType = colorCodingObjectDotNET.getDataTypeAsInt();
                        if (dataType == 1)
                        {
                            strExt = "[Select True or False]";
                        }
                        else if (dataType == 2)
                        {
                            strExt = "[Enter a numerical value]";
                        }
                        else if (dataType == 3)
                        {
                            strExt = "[Enter a numerical value]";
                        }
                        else if (dataType == 4)
                        {
                            strExt = "[Enter text value]";
                        }
                    }

                    // Every part is painted except the content foreground, so the grey prompt
                    // takes the place of the empty value while borders, selection and focus still
                    // appear.
                    e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
                    var flags = TextFormatFlags.VerticalCenter;
                    TextRenderer.DrawText(e.Graphics, strExt, e.CellStyle.Font, e.CellBounds, SystemColors.GrayText, flags);
                    e.Handled = true;

                    return;
                }
            }
            else if (e.ColumnIndex == 5)
            {
                // The drawing follows the action and colour stored on the object, not the button
                // cell's back colour.
                ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                if (colorCodingObjectDotNET != null)
                {
                    int actionType = colorCodingObjectDotNET.getActionTypeAsInt();
                    int transparencyLevel = colorCodingObjectDotNET.getTransparencyLevel();

                    // Hide, Show, Include and Exclude carry no colour, so their colour cell is
                    // filled flat with the control colour.
                    if (actionType == 0)
                    {
                        if (this._controlColorBrush == null)
                        {
                            this.createBrushesAndPattern();
                        }

                        e.Graphics.FillRectangle(this._controlColorBrush, e.CellBounds);
                        e.Handled = true;

                        return;
                    }
                    else if (actionType == 1)
                    {
                        if (this._controlColorBrush == null)
                        {
                            this.createBrushesAndPattern();
                        }

                        e.Graphics.FillRectangle(this._controlColorBrush, e.CellBounds);
                        e.Handled = true;

                        return;
                    }
                    else if (actionType == 4 || actionType == 5)
                    {
                        if (this._controlColorBrush == null)
                        {
                            this.createBrushesAndPattern();
                        }

                        e.Graphics.FillRectangle(this._controlColorBrush, e.CellBounds);
                        e.Handled = true;

                        return;
                    }
                    else if (actionType == 2)
                    {
                        if (this._brushTransparentPattern == null)
                        {
                            this.createBrushesAndPattern();
                        }


                        SimpleVec3DotNET simpleVec3DotNET = colorCodingObjectDotNET.getColor();
                        // Level 0 and any unknown level are drawn fully opaque.
                        float alpha = 1.0f;
                        // Level n is drawn with alpha 1 − 0.2·n. For example, level 2 gives 0.6,
                        // which is 153 out of 255.
                        if (transparencyLevel == 1)
                        {
                            alpha = 0.8f;
                        }
                        else if (transparencyLevel == 2)
                        {
                            alpha = 0.6f;
                        }
                        else if (transparencyLevel == 3)
                        {
                            alpha = 0.4f;
                        }
                        else if (transparencyLevel == 4)
                        {
                            alpha = 0.2f;
                        }

                        // The checkerboard is painted first so that the translucent colour on top
                        // shows how transparent the row is.
                        e.Graphics.FillRectangle(this._brushTransparentPattern, e.CellBounds);
                        // The colour channels are scaled from 0–1 to 0–255 in the same way as the
                        // button cell. The brush is disposed after one fill.
                        using (Brush theBrush = new SolidBrush(Color.FromArgb((int) (alpha * 255), (int) (simpleVec3DotNET._X * 255), (int)(simpleVec3DotNET._Y * 255), (int)(simpleVec3DotNET._Z * 255))))
                        {
                            e.Graphics.FillRectangle(theBrush, e.CellBounds);
                        }
                        e.Handled = true;

                        return;
                    }
                    else if (actionType == 3)
                    {
                        if (this._brushTransparentPattern == null)
                        {
                            this.createBrushesAndPattern();
                        }

                        // "Set transparent" shows only the checkerboard, with no colour on top.
                        // For action ids outside 0–5 the grid paints the cell as usual.
                        e.Graphics.FillRectangle(this._brushTransparentPattern, e.CellBounds);
                        e.Handled = true;
                    }
                }
            }
        }

        private void updateReferenceCell(int row)
        {
            // Rebuilds the reference cell of one row from the object's property, operator and data
            // type. It is called at the end of updateOperatorCell and after an operator change.
            ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(row);
            if (colorCodingObjectDotNET == null)
            {
                return;
            }




            bool foundItemB = false;
            int currentPropValue = 0;
            int currentDataType = 0;
            if (this._dataSource_XX != null)
            {
                if (this._dataSource_XX.ContainsKey(colorCodingObjectDotNET.getElementType()))
                {
                    // The data type is taken from the property list entry, not from the object, so
                    // the kind of cell follows the chosen property.
                    PropSetDataSource currentPropSetDataSource = this.getPropSetDataSource(colorCodingObjectDotNET.getElementType(), colorCodingObjectDotNET.getPropSetName(), colorCodingObjectDotNET.getPropName());
                    if (currentPropSetDataSource != null)
                    {
                        currentPropValue = currentPropSetDataSource.Value;
                        currentDataType = currentPropSetDataSource.DataType;
                        foundItemB = true;
                    }
                }
            }

            // When the property is not found, the reference cell is left as it is.
            if (!foundItemB)
            {
                return;
            }



            int currentOperatorType = colorCodingObjectDotNET.getOperatorTypeAsInt();
            if (currentPropValue == 0)  // Is Any
            {
                // The cell is only replaced when it is not already the read-only placeholder, so
                // repeated calls leave it as it is.
                if (!this.dataGridView1[3, row].ReadOnly)
                {
                    DataGridViewTextBoxCell rocell = new DataGridViewTextBoxCell();
                    rocell.Style.BackColor = SystemColors.Control;
                    rocell.Style.ForeColor = SystemColors.Control;
                    rocell.Style.SelectionForeColor = SystemColors.Highlight;

                    // Setting a cell through the grid indexer replaces it. dropCellPushedAside
                    // then removes the cell that Mono pushes one place to the right instead.
                    this.dataGridView1[3, row] = rocell;
                    this.dropCellPushedAside(3, row);
                    this.dataGridView1[3, row].Value = "";
                    this.dataGridView1[3, row].ReadOnly = true;
                }
            }
            else
            {
                // "Is defined" always takes a True/False reference, whatever the property's data
                // type.
                if (colorCodingObjectDotNET.getOperatorTypeAsInt() == 0)
                {
                    DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                    referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                    if (colorCodingObjectDotNET.getReferenceValueIsDefined() == true)
                    {
                        referenceValueBoolCellTmp.Value = "True";
                    }
                    else
                    {
                        referenceValueBoolCellTmp.Value = "False";
                    }

                    this.dataGridView1[3, row] = referenceValueBoolCellTmp;
                    this.dropCellPushedAside(3, row);
                    // ReadOnly is set to false on purpose, because elsewhere a read-only reference
                    // or operator cell is taken to be the "Any" placeholder.
                    this.dataGridView1[3, row].ReadOnly = false;
                }
                else
                {
                    if (currentDataType == 1)  // bool
                    {
                        DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                        referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                        bool tmpBoolVal = true;
                        bool wasInitialised = false;

                        if (colorCodingObjectDotNET.hasReferenceValueAsBool() == true)
                        {
                            tmpBoolVal = colorCodingObjectDotNET.getReferenceValueBool();
                            wasInitialised = true;
                        }

                        if (wasInitialised == true)
                        {
                            if (tmpBoolVal == true)
                            {
                                referenceValueBoolCellTmp.Value = "True";
                            }
                            else
                            {
                                referenceValueBoolCellTmp.Value = "False";
                            }
                        }
                        else
                        {
                            // When no bool value has been stored yet, the cell is left empty so
                            // the painter shows a placeholder prompt instead of a default.
                            referenceValueBoolCellTmp.Value = null;
                        }


                        this.dataGridView1[3, row] = referenceValueBoolCellTmp;
                        this.dropCellPushedAside(3, row);
                        this.dataGridView1[3, row].ReadOnly = false;
                    }
                    else
                    {
                        DataGridViewTextBoxCell referenceValuestrCellTmp;
                        if (currentDataType == 0)
                        {
                            // Data type 0 (ANY) always starts empty, even if the object holds a
                            // string value from earlier.
                            referenceValuestrCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                            referenceValuestrCellTmp.Value = null;
                        }
                        else if (currentDataType == 2)
                        {
                            referenceValuestrCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                            referenceValuestrCellTmp.Value = null;
                            if (colorCodingObjectDotNET.hasReferenceValueAsInt() == true)
                            {
                                referenceValuestrCellTmp.Value = colorCodingObjectDotNET.getReferenceValueInt().ToString();
                            }
                        }
                        else if (currentDataType == 3)
                        {
                            referenceValuestrCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                            referenceValuestrCellTmp.Value = null;
                            if (colorCodingObjectDotNET.hasReferenceValueAsFloat() == true)
                            {
                                referenceValuestrCellTmp.Value = colorCodingObjectDotNET.getReferenceValueFloat().ToString();
                            }
                        }
                        else if (currentDataType == 4)
                        {
                            referenceValuestrCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                            referenceValuestrCellTmp.Value = null;
                            if (colorCodingObjectDotNET.hasReferenceValueAsString() == true)
                            {
                                referenceValuestrCellTmp.Value = colorCodingObjectDotNET.getReferenceValueString();
                            }
                        }
                        else
                        {
                            referenceValuestrCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                            referenceValuestrCellTmp.Value = null;
                        }


                        // Every non-bool reference becomes a new text cell, so any value typed
                        // earlier and not stored on the object is lost.
                        this.dataGridView1[3, row] = referenceValuestrCellTmp;
                        this.dropCellPushedAside(3, row);
                        this.dataGridView1[3, row].ReadOnly = false;
                    }
                }
            }
        }

        private void updatePropertyCell(int row)
        {
            // If this cell is not a GroupedComboBoxCell, propertyCell is null and is dereferenced
            // below.
            DropDownControls.GroupedComboBoxCell propertyCell = (this.dataGridView1[1, row] as DropDownControls.GroupedComboBoxCell);
            this.dataGridView1[1, row].ToolTipText = null;
            int selectedPropertyIndice = 0;
            if (propertyCell != null)
            {
                // The cell value is the position in the old list. It is a boxed int here because
                // cells only ever receive int positions.
                selectedPropertyIndice = (int)propertyCell.Value;
            }

            string currentElementType = "Any";
            string currentPropSetName_gridView = null;
            // These defaults are used when the row has no object, and they make the lookup fall
            // back to the "Any" entry.
            string currentPropSetName_cpp = "Any";
            string currentPropName_cpp = "Any";
            int currentDataType_cpp = 0;


            ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(row);
            if (colorCodingObjectDotNET != null)
            {
                currentElementType = colorCodingObjectDotNET.getElementType();

                currentPropSetName_cpp = colorCodingObjectDotNET.getPropSetName();
                currentPropName_cpp = colorCodingObjectDotNET.getPropName();
                currentDataType_cpp = colorCodingObjectDotNET.getDataTypeAsInt();


                // The property-set name is kept only when a specific property is set. Otherwise
                // the lookup uses a null group, which is how "Any" is stored.
                if (currentPropSetName_cpp != "Any" && currentPropName_cpp != "Any")
                {
                    currentPropSetName_gridView = currentPropSetName_cpp;
                }
            }

            int currentDataType_gridView = 0;

            // Try to get propSetName, PropName and dataType using current indice
            PropSetDataSource tmpPropSetDataSource = this.getPropSetDataSource(currentElementType, currentPropSetName_gridView, currentPropName_cpp);



            // The value is reset to 0 before the data source is swapped, so the cell never holds
            // an index from the previous element type's list, which could be out of range.
            propertyCell.Value = 0;
            // This indexer throws when the element type has no property list. Element types chosen
            // in the grid come from the set's names, which may differ from the collection names.
            propertyCell.DataSource = new BindingSource(this._dataSource_XX[currentElementType], string.Empty);

            // If the old property also exists for the new element type, it stays selected.
            // Otherwise the row falls back to "Any"/"Any" with data type 0.
            if (tmpPropSetDataSource != null)
            {
                propertyCell.Value = tmpPropSetDataSource.Value;

                selectedPropertyIndice = tmpPropSetDataSource.Value;
                // The names are written back so that the object matches the row. When the lookup
                // fails, the row becomes "Any"/"Any".
                colorCodingObjectDotNET.setPropSetName(currentPropSetName_cpp);
                colorCodingObjectDotNET.setPropName(currentPropName_cpp);
                currentDataType_gridView = tmpPropSetDataSource.DataType;
            }
            else
            {
                selectedPropertyIndice = 0;
                colorCodingObjectDotNET.setPropSetName("Any");
                colorCodingObjectDotNET.setPropName("Any");
            }


            // The data type follows the chosen entry, and becomes 0 after a fallback to "Any".
            // Only an actual change is written.
            if (currentDataType_gridView != currentDataType_cpp)
            {
                colorCodingObjectDotNET.setDataTypeAsInt(currentDataType_gridView);
            }


            if (selectedPropertyIndice != 0)
            {
                this.dataGridView1[1, row].ToolTipText = this._toolTipDataTypes[currentDataType_gridView];
            }


            // Make sure internal list is updated, of what we can choose, in next phase
            this.updateOperatorCell(row);
        }

        private void updateOperatorCell(int row)
        {
            // Makes the operator cell fit the row's current property and then rebuilds the
            // reference cell. It returns early, leaving both cells alone, if the property cannot
            // be found.
            ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(row);
            if (colorCodingObjectDotNET == null)
            {
                return;
            }


            bool foundItemB = false;
            int currentPropValue = 0;
            int currentDataType = 0;
            if (this._dataSource_XX != null)
            {
                if (this._dataSource_XX.ContainsKey(colorCodingObjectDotNET.getElementType()))
                {
                    // The property entry is looked up by the names on the object, so
                    // updatePropertyCell or a property edit must have stored them first.
                    PropSetDataSource currentPropSetDataSource = this.getPropSetDataSource(colorCodingObjectDotNET.getElementType(), colorCodingObjectDotNET.getPropSetName(), colorCodingObjectDotNET.getPropName());
                    if (currentPropSetDataSource != null)
                    {
                        currentPropValue = currentPropSetDataSource.Value;
                        currentDataType = currentPropSetDataSource.DataType;
                        foundItemB = true;
                    }
                }
            }

            if (!foundItemB)
            {
                return;
            }


            // For "Any" the operator cell becomes a read-only blank text cell. The cell is
            // replaced only once, and the ReadOnly flag records which kind of cell is in place.
            if (currentPropValue == 0)  // Is Any
            {
                if (!this.dataGridView1[2, row].ReadOnly)
                {
                    DataGridViewTextBoxCell rocell = new DataGridViewTextBoxCell();

                    rocell.Style.BackColor = SystemColors.Control;
                    rocell.Style.ForeColor = SystemColors.Control;
                    rocell.Style.SelectionForeColor = SystemColors.Highlight;
                    this.dataGridView1[2, row] = rocell;
                    this.dropCellPushedAside(2, row);
                    this.dataGridView1[2, row].Value = "";
                    this.dataGridView1[2, row].ReadOnly = true;
                }
            }
            else
            {
                int currentOperatorType = colorCodingObjectDotNET.getOperatorTypeAsInt();

                // A read-only cell here is the blank placeholder. It is swapped for a combo box;
                // otherwise the existing combo only gets a new list.
                if (this.dataGridView1[2, row].ReadOnly)
                {


                    DataGridViewComboBoxCell currentOperatorCell = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                    // The new combo gets the operator list for the property's data type. For
                    // example, an INT property offers five operators.
                    currentOperatorCell.DataSource = this._operatorDataSourceByDataType[currentDataType];

                    // Check if we can change to this type - if not use old operator type
                    string currentOperatorTypeStr_old = this._operatorTypes[currentOperatorType];

                    // An operator the new data type does not allow is replaced with "Is defined".
                    // For example, "Less than" on a STRING property becomes "Is defined", and the
                    // object is updated to match.
                    string currentOperatorTypeStr = this.getSuitableFutureOperatorName(currentOperatorTypeStr_old, currentDataType);
                    currentOperatorCell.Value = currentOperatorTypeStr;
                    
                    this.dataGridView1[2, row] = currentOperatorCell;
                    this.dropCellPushedAside(2, row);
                    this.dataGridView1[2, row].ReadOnly = false;


                    if (currentOperatorTypeStr_old != currentOperatorTypeStr)
                    {
                        // The object's operator is changed only when the old one had to be
                        // replaced. For example, "Less than" on a STRING property becomes id 0.
                        colorCodingObjectDotNET.setOperatorTypeAsInt(this.getCppIdForCsOperatorName(currentOperatorTypeStr));
                    }
                }
                else
                {
                    DataGridViewComboBoxCell currentOperatorCell = (this.dataGridView1[2, row] as DataGridViewComboBoxCell);
                    // An existing combo is kept and gets only a new DataSource and value. The
                    // value must be in the new list, which getSuitableFutureOperatorName ensures.
                    currentOperatorCell.DataSource = this._operatorDataSourceByDataType[currentDataType];

                    // Check if we can change to this type - if not use old operator type
                    string currentOperatorTypeStr_old = this._operatorTypes[currentOperatorType];
                    string currentOperatorTypeStr = this.getSuitableFutureOperatorName(currentOperatorTypeStr_old, currentDataType);

                    currentOperatorCell.Value = currentOperatorTypeStr;

                    if (currentOperatorTypeStr_old != currentOperatorTypeStr)
                    {
                        colorCodingObjectDotNET.setOperatorTypeAsInt(this.getCppIdForCsOperatorName(currentOperatorTypeStr));
                    }
                }
            }


            // The reference cell depends on both the operator and the data type, so it is rebuilt
            // last.
            this.updateReferenceCell(row);
        }

        private void AddRow_Button_Click(object sender, EventArgs e)
        {
            // Without a set there is nothing to add to, so no row is created.
            if (this._colorCodingSetDotNET == null)
            {
                return;
            }

            // The lookup tables are built here too, so a row can be added even when the set
            // started with no objects.
            this.setupAllDataSources();


            // A negative index means the set did not create a new object, and no row is added.
            int newRowNumber = this._colorCodingSetDotNET.createAndAddNewColorCodingObject();
            if (newRowNumber < 0)
            {
                return;
            }

            // The object is read back by the index the set returned. That index must equal the
            // grid's next row index for the rows to stay aligned.
            ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(newRowNumber);
            if (colorCodingObjectDotNET == null)
            {
                return;
            }





            SimpleVec3DotNET simpleVec3DotNET = colorCodingObjectDotNET.getColor();



            DataGridViewRow currentRow = new DataGridViewRow();
            currentRow.CreateCells(this.dataGridView1);

            DataGridViewButtonCell buttonCell = new DataGridViewButtonCell();
            buttonCell.FlatStyle = FlatStyle.Flat;
            // A new object's colour is scaled from 0–1 to 0–255 and truncated, as in
            // populateGridView.
            buttonCell.Style.BackColor = Color.FromArgb((int) (simpleVec3DotNET._X * 255), (int) (simpleVec3DotNET._Y * 255), (int) (simpleVec3DotNET._Z * 255));

            currentRow.Cells[0].Value = colorCodingObjectDotNET.getElementType();

            bool foundItemB = false;
            int currentPropValue = 0;

            // The new row is built with the same rules as populateGridView, so that a new row and
            // a loaded row look alike.
            int dataTypeFromXml = colorCodingObjectDotNET.getDataTypeAsInt();
            bool incorectDataType = false;
            if (this._dataSource_XX != null)
            {
                if (this._dataSource_XX.ContainsKey(colorCodingObjectDotNET.getElementType()))
                {
                    DropDownControls.GroupedComboBoxCell dataSourceCell = new DropDownControls.GroupedComboBoxCell();
                    dataSourceCell.DataSource = new BindingSource(this._dataSource_XX[colorCodingObjectDotNET.getElementType()], string.Empty);
                    currentRow.Cells.RemoveAt(1); currentRow.Cells.Insert(1, dataSourceCell);


                    PropSetDataSource tmpPropSetDataSource = this.getPropSetDataSource(colorCodingObjectDotNET.getElementType(), colorCodingObjectDotNET.getPropSetName(), colorCodingObjectDotNET.getPropName());
                    if (tmpPropSetDataSource != null)
                    {
                        currentPropValue = tmpPropSetDataSource.Value;
                        if (dataTypeFromXml != tmpPropSetDataSource.DataType)
                        {
                            incorectDataType = true;
                        }
                    }                        

                    currentRow.Cells[1].Value = currentPropValue;
                    if (currentPropValue != 0)
                    {
                        currentRow.Cells[1].ToolTipText = this._toolTipDataTypes[dataTypeFromXml];
                    }
                    foundItemB = true;
                }
            }

            if (foundItemB == false)
            {
                currentRow.Cells[1].Value = 0;
            }

            int opTypeFromXml = colorCodingObjectDotNET.getOperatorTypeAsInt();
            // A new object whose property resolves to position 0 gets the read-only blank operator
            // and reference cells of an "Any" row.
            if (currentPropValue == 0)  // Is Any
            {
                DataGridViewTextBoxCell rocell = new DataGridViewTextBoxCell();
                rocell.Style.BackColor = SystemColors.Control;
                rocell.Style.ForeColor = SystemColors.Control;
                rocell.Style.SelectionForeColor = SystemColors.Highlight;

                currentRow.Cells.RemoveAt(2); currentRow.Cells.Insert(2, rocell);

                currentRow.Cells[2].Value = "";
                currentRow.Cells[2].ReadOnly = true;
            }
            else if (incorectDataType == true)
            {
                currentRow.Cells[2].Value = this._operatorTypes[opTypeFromXml];
            }
            else
            {
                // A combo box filtered by data type is used only when the stored operator is
                // allowed for that type. Otherwise the default cell shows the name.
                if (this.canUseOperatorDataTypePair(dataTypeFromXml, opTypeFromXml) == true)
                {
                    DataGridViewComboBoxCell opCell = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                    opCell.DataSource = this._operatorDataSourceByDataType[dataTypeFromXml];
                    opCell.Value = this._operatorTypes[opTypeFromXml];

                    currentRow.Cells.RemoveAt(2); currentRow.Cells.Insert(2, opCell);
                }
                else
                {
                    currentRow.Cells[2].Value = this._operatorTypes[opTypeFromXml];
                }
            }



            if (currentPropValue == 0)  // Is Any
            {
                currentRow.Cells[3].Value = "";
                currentRow.Cells[3].ReadOnly = true;
                currentRow.Cells[3].Style.BackColor = SystemColors.Control;
                currentRow.Cells[3].Style.ForeColor = SystemColors.Control;
                currentRow.Cells[3].Style.SelectionForeColor = SystemColors.Highlight;
            }
            else if (opTypeFromXml == 0) // Is Defined
            {
                DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;  // bool
                referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                if (colorCodingObjectDotNET.getReferenceValueIsDefined() == true)
                {
                    referenceValueBoolCellTmp.Value = "True";
                }
                else
                {
                    referenceValueBoolCellTmp.Value = "False";
                }

                currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueBoolCellTmp);
            }
            else
            {
                DataGridViewTextBoxCell referenceValueCellTmp;
                // A bool reference with no stored value starts as "True", the same as in
                // populateGridView.
                if (dataTypeFromXml == 1)  // bool
                {
                    DataGridViewComboBoxCell referenceValueBoolCellTmp = this.Column_Operator.CellTemplate.Clone() as DataGridViewComboBoxCell;
                    referenceValueBoolCellTmp.DataSource = this._trueFalseDataSource;

                    bool tmpBoolVal = true;
                    if (colorCodingObjectDotNET.hasReferenceValueAsBool() == true)
                    {
                        tmpBoolVal = colorCodingObjectDotNET.getReferenceValueBool();
                    }

                    if (tmpBoolVal == true)
                    {
                        referenceValueBoolCellTmp.Value = "True";
                    }
                    else
                    {
                        referenceValueBoolCellTmp.Value = "False";
                    }


                    currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueBoolCellTmp);
                }
                else
                {
                    if (dataTypeFromXml == 0)
                    {
                        referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                        referenceValueCellTmp.Value = null;

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                    }
                    else if (dataTypeFromXml == 2)
                    {
                        referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                        referenceValueCellTmp.Value = null;
                        if (colorCodingObjectDotNET.hasReferenceValueAsInt() == true)
                        {
                            referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueInt().ToString();
                        }

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                    }
                    else if (dataTypeFromXml == 3)
                    {
                        referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                        referenceValueCellTmp.Value = null;
                        if (colorCodingObjectDotNET.hasReferenceValueAsFloat() == true)
                        {
                            referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueFloat().ToString();
                        }

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                    }
                    else if (dataTypeFromXml == 4)
                    {
                        referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                        referenceValueCellTmp.Value = null;
                        if (colorCodingObjectDotNET.hasReferenceValueAsString() == true)
                        {
                            referenceValueCellTmp.Value = colorCodingObjectDotNET.getReferenceValueString();
                        }

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                    }
                    else
                    {
                        referenceValueCellTmp = this.Column_Reference.CellTemplate.Clone() as DataGridViewTextBoxCell;
                        referenceValueCellTmp.Value = null;

                        currentRow.Cells.RemoveAt(3); currentRow.Cells.Insert(3, referenceValueCellTmp);
                    }
                }
            }


            int actTypeFromXml = colorCodingObjectDotNET.getActionTypeAsInt();

            // The action id read from the new object indexes _actionTypes directly.
            currentRow.Cells[4].Value = this._actionTypes[actTypeFromXml];
            currentRow.Cells.RemoveAt(5); currentRow.Cells.Insert(5, buttonCell);


            // The row goes to the end of the grid, the same position at which the set added its
            // new object.
            this.dataGridView1.Rows.Add(currentRow);
        }

        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            int col = 0;
            // The current cell raised the dirty state, so its position tells which column is being
            // edited.
            col = this.dataGridView1.CurrentCell.ColumnIndex;

            int row = 0;
            row = this.dataGridView1.CurrentCell.RowIndex;

            bool validCell = false;
            // Column 3 counts only when it holds a True/False combo. Text reference cells are
            // parsed in dgv_CellParsing instead.
            if (col == 3 && this.dataGridView1[col, row] is DataGridViewComboBoxCell)
            {
                validCell = true;
            }
            

            // update value instantly if we chose a ComboBox value (Element Type, Property, Operator or value in Value column)
            if (col == 0 || col == 1 || col == 2 || validCell == true || col == 4)
            {
                if (this.dataGridView1.IsCurrentCellDirty)
                {
                    // Committing on every dirty change makes combo-box choices reach
                    // CellValueChanged at once instead of when the cell loses focus. Text
                    // reference cells are left out so typed text is parsed only when the edit
                    // ends.
                    this.dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dataGridView1.CurrentCell == null)
            {
                return;
            }


            // The current cell is compared with the changed cell below to tell user edits apart
            // from changes made by code.
            int currCol = this.dataGridView1.CurrentCell.ColumnIndex;
            int currRow = this.dataGridView1.CurrentCell.RowIndex;
            // Only changes to the cell the user is editing are handled. The update methods below
            // replace or set values in other cells of the row, and this check keeps those writes
            // from re-entering the handler.
            if (e.ColumnIndex != currCol || e.RowIndex != currRow)
            {
                return;
            }


            bool validCell = false;
            // In column 3, only True/False combo cells are handled here. Numeric and text
            // reference edits go through dgv_CellParsing.
            if (currCol == 3 && this.dataGridView1[currCol, currRow] is DataGridViewComboBoxCell)
            {
                validCell = true;
            }


            if (currCol == 0 || currCol == 1 || currCol == 2 || validCell == true || currCol == 4)
            {
                DataGridView grid = (DataGridView)sender;
                bool currentCellStateIsChecked = true;

                if (e.ColumnIndex == 0 && e.RowIndex >= 0)  // Element Type
                {
                    string value = grid[0, e.RowIndex].EditedFormattedValue.ToString();
                    if (currentCellStateIsChecked)
                    {
                        // Value is used instead of the edited text because the dirty-state handler
                        // has already committed the combo choice.
                        value = grid[0, e.RowIndex].Value.ToString();
                    }

                    // The element type is stored before updatePropertyCell runs, because that
                    // method reads it back from the object.
                    this.setElementType(e.RowIndex, value);

                    this.updatePropertyCell(e.RowIndex);
                }
                else if (e.ColumnIndex == 1 && e.RowIndex >= 0)     // Property
                {
                    // Only a grouped combo cell has a property list to read. A row still holding
                    // the default cell is left alone.
                    if (this.dataGridView1[currCol, currRow] is DropDownControls.GroupedComboBoxCell)
                    {
                        DropDownControls.GroupedComboBoxCell propertyCell = (this.dataGridView1[currCol, currRow] as DropDownControls.GroupedComboBoxCell);
                        this.dataGridView1[currCol, currRow].ToolTipText = null;
                        // This is the position in the row's element-type list. Position 0 is the
                        // "Any" entry, which gets no data-type tooltip.
                        int selectedPropertyIndice = (int)propertyCell.Value;

                        string currentElementType = "Any";
                        ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(currRow);
                        if (colorCodingObjectDotNET != null)
                        {
                            currentElementType = colorCodingObjectDotNET.getElementType();
                            int currentDataType = colorCodingObjectDotNET.getDataTypeAsInt();
                        }


                        // The position chosen in the combo is turned back into an entry of the
                        // row's element-type list, which gives the group, the name and the data
                        // type.
                        PropSetDataSource currentPropSetDataSource = this.getPropSetDataSourceAtPos(currentElementType, selectedPropertyIndice);
                        if (currentPropSetDataSource != null)
                        {
                            string propSetName = "Any";
                            if (currentPropSetDataSource.Group != null)
                            {
                                propSetName = currentPropSetDataSource.Group;
                            }
                            string propName = currentPropSetDataSource.Display;



                            // Group, name and data type are stored together, so updateOperatorCell
                            // finds the same entry when it looks the property up by name.
                            colorCodingObjectDotNET.setPropSetName(propSetName);
                            colorCodingObjectDotNET.setPropName(propName);
                            colorCodingObjectDotNET.setDataTypeAsInt(currentPropSetDataSource.DataType);

                            if (selectedPropertyIndice != 0)
                            {
                                this.dataGridView1[currCol, currRow].ToolTipText = this._toolTipDataTypes[currentPropSetDataSource.DataType];
                            }
                        }

                        // update operator type too
                        this.updateOperatorCell(e.RowIndex);
                    }
                }
                else if (e.ColumnIndex == 2 && e.RowIndex >= 0) // Operator
                {
                    string value = grid[2, e.RowIndex].EditedFormattedValue.ToString();
                    if (currentCellStateIsChecked)
                    {
                        value = grid[2, e.RowIndex].Value.ToString();
                    }


                    // The combo value is an operator display name. Unknown text gives 0 ("Is
                    // defined").
                    int iVal = this.getOperatorTypeAsInt(value);
                    this.setOperatorType(e.RowIndex, iVal);

                    // The reference cell is rebuilt because "Is defined" and the other operators
                    // use different kinds of reference cell.
                    this.updateReferenceCell(e.RowIndex);
                }
                else if (e.ColumnIndex == 3 && e.RowIndex >= 0) // Reference value
                {
                    ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                    if (colorCodingObjectDotNET == null)
                    {
                        return;
                    }

                    // The data type and operator are read from the object to decide which
                    // reference value the True/False choice sets.
                    int currentDataType = colorCodingObjectDotNET.getDataTypeAsInt();
                    int currentOperatorType = colorCodingObjectDotNET.getOperatorTypeAsInt();

                    if (grid[3, e.RowIndex] is DataGridViewComboBoxCell)    // Bool
                    {

                        string value = grid[3, e.RowIndex].EditedFormattedValue.ToString();
                        if (currentCellStateIsChecked)
                        {
                            value = grid[3, e.RowIndex].EditedFormattedValue.ToString();
                        }

                        bool boolVal = true;
                        // Any text other than "False", including an empty choice, counts as true.
                        if (value == "False")
                        {
                            boolVal = false;
                        }


                        // With "Is defined" the choice sets the is-defined flag even for a bool
                        // property. Only other operators on bool properties set the bool value.
                        if (currentOperatorType == 0)    // Is Defined
                        {
                            colorCodingObjectDotNET.setReferenceValueIsDefined(boolVal);
                        }
                        else if (currentDataType == 1)      // Bool
                        {
                            colorCodingObjectDotNET.setReferenceValueBool(boolVal);
                        }
                    }
                }
                else if (e.ColumnIndex == 4 && e.RowIndex >= 0) // Action type
                {
                    string value = grid[4, e.RowIndex].EditedFormattedValue.ToString();
                    if (currentCellStateIsChecked)
                    {
                        value = grid[4, e.RowIndex].EditedFormattedValue.ToString();
                    }


                    // Unknown action text gives 2 ("Set color"). setActionType stores the id and
                    // refreshes the colour cell.
                    int iVal = this.getActionTypeAsInt(value);
                    this.setActionType(e.RowIndex, iVal);
                }
            }
        }

        // Mono's cell collection inserts where the grid's indexer sets a cell, which pushes the old cell one place
        // to the right; that one is dropped. .NET Framework replaces the cell, so the row never holds more.
        private void dropCellPushedAside(int col, int row)
        {
            // For example, with six columns a row that holds seven cells after column 3 was set
            // loses the cell now at 4, which is the old one pushed to the right.
            if (this.dataGridView1.Rows[row].Cells.Count > this.dataGridView1.ColumnCount)
            {
                this.dataGridView1.Rows[row].Cells.RemoveAt(col + 1);
            }
        }

        private void dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // This is the second half of the rejected-input handling started in dgv_CellParsing.
            // It restores the value that was in the cell before the invalid entry.
            if (this._weHaveErrorInCell == true)
            {
                this._weHaveErrorInCell = false;
                if (this._theErrorCell == null)
                {
                    this._theErrorCellOldValue = null;
                    return;
                }
                // The restored value is the cell's text from before the edit, which may be null
                // and then shows the prompt again.
                this._theErrorCell.Value = this._theErrorCellOldValue;
                this._theErrorCellOldValue = null;
                this._theErrorCell = null;
            }
        }

        private void dgv_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;

            // Only reference cells are parsed here. The other columns are combo boxes handled in
            // CellValueChanged.
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)    // value
            {
                ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                if (colorCodingObjectDotNET == null)
                {
                    return;
                }

                int currentDataType = colorCodingObjectDotNET.getDataTypeAsInt();
                int currentOperatorType = colorCodingObjectDotNET.getOperatorTypeAsInt();

                // True/False combo cells are stored by CellValueChanged, so parsing has nothing to
                // do for them.
                if (grid[3, e.RowIndex] is DataGridViewComboBoxCell)    // Bool
                {
                    return;
                }
                else
                {
                    // An empty entry cancels the edit and clears every stored reference value
                    // instead of parsing it.
                    if (grid[3, e.RowIndex].EditedFormattedValue.ToString() == "" || grid[3, e.RowIndex].EditedFormattedValue.ToString() == string.Empty)
                    {
                        grid.CancelEdit();
                        grid[3, e.RowIndex].Value = null;
                        colorCodingObjectDotNET.resetAllReferenceValues();
                        return;
                    }



                    // Data type 0 (ANY) stores the text as a string reference value, just as
                    // STRING does.
                    if (currentDataType == 0)    // Text
                    {
                        this.setReferenceValueString(e.RowIndex, grid[3, e.RowIndex].EditedFormattedValue.ToString());
                    }
                    else if (currentDataType == 2)     // Int
                    {
                        // The value from before the edit is kept so that it can be restored if the
                        // new text does not parse.
                        string oldValue = null;
                        if (grid[3, e.RowIndex].Value != null)
                        {
                            oldValue = grid[3, e.RowIndex].Value.ToString();
                        }

                        int intVal;
                        // A non-integer such as "3.5" fails here and is rejected.
                        if (!int.TryParse(grid[3, e.RowIndex].EditedFormattedValue.ToString(), out intVal))
                        {
                            System.Windows.Forms.MessageBox.Show("Must enter numeric value!");

                            // The failing cell and its previous text are remembered so that
                            // CellEndEdit or the next CellBeginEdit can put the old value back
                            // after the message box.
                            this._theErrorCell = grid[3, e.RowIndex];
                            this._weHaveErrorInCell = true;
                            this._theErrorCellOldValue = oldValue;

                            grid.CancelEdit();
                            return;
                        }

                        // A successful parse clears any earlier error mark. For example, "42" is
                        // stored as the int 42.
                        this._weHaveErrorInCell = false;
                        this.setReferenceValueInt(e.RowIndex, intVal);
                    }
                    else if (currentDataType == 3)    // Float
                    {
                        string oldValue = null;
                        if (grid[3, e.RowIndex].Value != null)
                        {
                            oldValue = grid[3, e.RowIndex].Value.ToString();
                        }

                        float floatVal;
                        // float.TryParse uses the current culture, so the decimal separator
                        // follows the user's locale.
                        if (!float.TryParse(grid[3, e.RowIndex].EditedFormattedValue.ToString(), out floatVal))
                        {
                            System.Windows.Forms.MessageBox.Show("Must enter numeric value!");

                            this._theErrorCell = grid[3, e.RowIndex];
                            this._weHaveErrorInCell = true;
                            this._theErrorCellOldValue = oldValue;

                            grid.CancelEdit();
                            return;
                        }

                        // For example, "2.5" parses to 2.5 in a culture whose decimal separator is
                        // a dot.
                        this._weHaveErrorInCell = false;
                        this.setReferenceValueFloat(e.RowIndex, floatVal);
                    }
                    else if (currentDataType == 4)     // Text
                    {
                        this.setReferenceValueString(e.RowIndex, grid[3, e.RowIndex].EditedFormattedValue.ToString());
                    }
                }
            }
        }

        private void CellBeginEditHandler(object sender, DataGridViewCellCancelEventArgs e)
        {
            // This does the same restore as dgv_CellEndEdit, in case editing of another cell
            // starts first.
            if (this._weHaveErrorInCell == true)
            {
                this._weHaveErrorInCell = false;
                if (this._theErrorCell == null)
                {
                    this._theErrorCellOldValue = null;
                    return;
                }
                this._theErrorCell.Value = this._theErrorCellOldValue;
                this._theErrorCellOldValue = null;
                this._theErrorCell = null;
            }
        }

        private void CellContentClick_Color(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;

            // Column 5 is the colour button column.
            int theColorCell = 5;

            if (e.ColumnIndex == theColorCell && e.RowIndex >= 0)   // color
            {
                ColorCodingObjectDotNET colorCodingObjectDotNET = this._colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                if (colorCodingObjectDotNET == null)
                {
                    return;
                }

                int currActionType = colorCodingObjectDotNET.getActionTypeAsInt();
                // Only "Set color" rows open the colour dialog. The other actions paint the cell
                // grey or as a pattern and carry no colour to edit.
                if (currActionType != 2)    // set color
                {
                    return;
                }



                AlphaColorDialog theColorPalette = new AlphaColorDialog();

                theColorPalette.AllowFullOpen = true;

                // The stored level is turned into an alpha for the dialog, in the same way as in
                // the cell painter.
                int currTransparencyLevel = colorCodingObjectDotNET.getTransparencyLevel();
                SimpleVec3DotNET simpleVec3DotNET = colorCodingObjectDotNET.getColor();
                float alpha = 1.0f;
                if (currTransparencyLevel == 1)
                {
                    alpha = 0.8f;
                }
                else if (currTransparencyLevel == 2)
                {
                    alpha = 0.6f;
                }
                else if (currTransparencyLevel == 3)
                {
                    alpha = 0.4f;
                }
                else if (currTransparencyLevel == 4)
                {
                    alpha = 0.2f;
                }
                theColorPalette.SolidColorOnly = false;
                // The dialog starts with the row's current colour and transparency as alpha. For
                // example, level 1 gives alpha 204.
                theColorPalette.Color = Color.FromArgb((int) (alpha * 255), (int) (simpleVec3DotNET._X * 255), (int) (simpleVec3DotNET._Y * 255), (int) (simpleVec3DotNET._Z * 255));
                DialogResult result = theColorPalette.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The button keeps the colour without alpha. The cell painter draws it with the
                    // transparency of the stored level.
                    Color colorInColorDialog = Color.FromArgb((int) theColorPalette.Color.R, (int) theColorPalette.Color.G, (int) theColorPalette.Color.B);
                    grid[theColorCell, e.RowIndex].Style.BackColor = colorInColorDialog;


                    // The channels are read as floats so that the division below gives fractions
                    // and not integer results.
                    float red = theColorPalette.Color.R;
                    float green = theColorPalette.Color.G;
                    float blue = theColorPalette.Color.B;
                    float alpha2 = theColorPalette.Color.A;


                    // The 0–255 channels are scaled to 0–1 for the object. For example, 255
                    // becomes 1.0, and an alpha of 204 becomes 0.8, which is stored as
                    // transparency level 1.
                    float fRed = red / 255;
                    float fGreen = green / 255;
                    float fBlue = blue / 255;
                    float fAlpha = alpha2 / 255;

                    // setObjectColor turns the 0–1 alpha into one of five transparency levels and
                    // stores it with the colour.
                    this.setObjectColor(e.RowIndex, fRed, fGreen, fBlue, fAlpha);
                }
                // The colour cell is deselected whether the dialog was confirmed or cancelled.
                grid[theColorCell, e.RowIndex].Selected = false;
            }
        }

        private void CellContentClick_Enable(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;

            // In this handler columns 0 and 1 are read as enable and activate checkboxes, and
            // e.RowIndex is passed as the set index to the manager.
            int theEnableCell = 0;
            int theActivateCell = 1;

            if (e.ColumnIndex == theEnableCell && e.RowIndex >= 0)
            {
                bool currValue = false;
                // A null checkbox value counts as unchecked.
                if (grid[theEnableCell, e.RowIndex].Value == null)
                {
                    grid[theEnableCell, e.RowIndex].Value = false;
                }
                else if ((bool)grid[theEnableCell, e.RowIndex].Value == true)
                {
                    currValue = true;
                }


                // The checkbox is toggled by code, and the new state decides the row colour and
                // the enabled state.
                grid[theEnableCell, e.RowIndex].Value = !currValue;

                bool currentCellStateIsChecked = !currValue;

                // Every cell of the row is given the enabled colour or light grey, and the set's
                // enabled state is set to match.
                for (int i = 0; i < this.dataGridView1.Columns.Count; i++)
                {
                    if (currentCellStateIsChecked)
                    {
                        grid[i, e.RowIndex].Style.BackColor = this._enabledColor;
                        this.enableColorCodingSet(e.RowIndex, true);
                    }
                    else
                    {
                        grid[i, e.RowIndex].Style.BackColor = Color.LightGray;
                        this.enableColorCodingSet(e.RowIndex, false);
                    }
                }


                if (!currentCellStateIsChecked)
                {
                    bool currValue2 = false;
                    if (grid[theActivateCell, e.RowIndex].Value != null)
                    {
                        if ((bool)grid[theActivateCell, e.RowIndex].Value == true)
                        {
                            currValue2 = true;
                        }
                    }



                    // Disabling a set also deactivates it, and the view is reapplied only when it
                    // was active before.
                    grid[theActivateCell, e.RowIndex].Value = false;

                    if (currValue2 == true)
                    {
                        this.activateColorCodingSet(e.RowIndex, false);
                    }
                }
            }
            else if (e.ColumnIndex == theActivateCell && e.RowIndex >= 0)
            {
                bool currValue = false;
                if (grid[theEnableCell, e.RowIndex].Value == null)
                {
                    grid[theEnableCell, e.RowIndex].Value = false;
                }
                else if ((bool)grid[theEnableCell, e.RowIndex].Value == true)
                {
                    currValue = true;
                }
                // A set that is not enabled cannot be activated.
                if (!currValue)
                {
                    return;
                }




                bool currValue2 = false;
                if (grid[theActivateCell, e.RowIndex].Value == null)
                {
                    grid[theActivateCell, e.RowIndex].Value = false;
                }
                else if ((bool)grid[theActivateCell, e.RowIndex].Value == true)
                {
                    currValue2 = true;
                }


                // The activate checkbox is toggled only while the set is enabled, and the manager
                // applies the change at once.
                grid[theActivateCell, e.RowIndex].Value = !currValue2;

                bool currentCellStateIsChecked = !currValue2;
                this.activateColorCodingSet(e.RowIndex, currentCellStateIsChecked);
            }
        }

        private void ColorCodingSetDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The set is saved and reapplied on close, unless closeWithNoSave was called. Closes
            // that are neither user-initiated nor requested through closeWithSave do not save.
            if (!this._closeWithNoSave)
            {
                // The link text is stored even when the text box never lost focus, so the last
                // typed text is kept.
                this._colorCodingSetDotNET.setLinkNameReferenceValue(this.textBox_LinkNameReference.Text);
                if (this._closeWithSave)
                {
                    // Saving writes the file of the set at _colorCodingSetIndex, and apply then
                    // shows it in the view.
                    this._colorCodingManagerDotNET.saveColorCodingSetFileAt(this._colorCodingSetIndex);
                    this._colorCodingManagerDotNET.apply();
                }
                else if (e.CloseReason == CloseReason.UserClosing)
                {
                    this._colorCodingManagerDotNET.saveColorCodingSetFileAt(this._colorCodingSetIndex);
                    this._colorCodingManagerDotNET.apply();
                }
            }

            // The manager dialog is told this dialog has gone so it will open a new one next time.
            this._colorCodingManagerDialog.setColorCodingSetDialogSimpleToNULL();


            // The flags are reset so they cannot affect a later close.
            this._closeWithNoSave = false;
            this._closeWithSave = false;
        }

        private Button button_AddRow;

        private Button button_DeleteRow;

        private Button button_MoveUp;

        private Button button_MoveDown;

        private Button button_OK;

        private Button button_Refresh;

        private Label label_LinkName;

        private ComboBox comboBox_LinkNameOperator;

        private TextBox textBox_LinkNameReference;



        /// <summary>
        /// The designer items of this column are replaced by the set's element-type names in
        /// setupAllDataSources.
        /// </summary>
        private DataGridViewComboBoxColumn Column_ElementType;

        /// <summary>
        /// Its Value, Display and Group members are set in setupAllDataSources, and each row's cell
        /// gets its own BindingSource.
        /// </summary>
        private DropDownControls.GroupedComboBoxColumn Column_Property;

        /// <summary>
        /// Its cell template is cloned for operator combos and also for the True/False reference
        /// combos.
        /// </summary>
        private DataGridViewComboBoxColumn Column_Operator;

        /// <summary>
        /// Its template is cloned for every text reference cell, so the prompt painting and parsing
        /// apply to all of them.
        /// </summary>
        private DataGridViewTextBoxColumn Column_Reference;

        /// <summary>
        /// Its cells hold action names, which getActionTypeAsInt maps back to ids.
        /// </summary>
        private DataGridViewComboBoxColumn Column_Action;

        /// <summary>
        /// Its cells are replaced by flat button cells whose back colour is the row's colour.
        /// </summary>
        private DataGridViewButtonColumn Column_Color;
    }
}
