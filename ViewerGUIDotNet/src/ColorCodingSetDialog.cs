/*
 * Edits one color coding set in a grid dialog, where each grid row shows the color coding object
 * at the same index in the set. Every edit is written straight into that object through the set's
 * accessors. The constructor fills the link-name controls and the grid from the set, then wires
 * the handlers. Cell edits reach the object through CellParsing; combo columns commit on each
 * change, and a failed numeric parse is rolled back when the next edit starts. Add, delete and
 * move change grid and set together so indices stay aligned, and OK or user closing saves the
 * set's file and reapplies coding through the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Form for one set. It keeps the scene handler for the selection dialogs, the manager for
    /// saving and applying, and the set being edited.
    /// </summary>
    public class ColorCodingSetDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Nine columns in a fixed order whose indices 0–8 are hard-coded in every handler: element
        /// type, property set, property, data type, operator, reference, action, color,
        /// transparency.
        /// </summary>
        private DataGridView dataGridView1;
        private Button button_AddRow;

        /// <summary>
        /// Back color painted over a row's cells when CellContentClick_Enable marks the row active;
        /// inactive rows get LightGray instead.
        /// </summary>
        Color _enabledColor;
        bool _hasEnabledColor = false;

        // for error handling
        bool _weHaveErrorInCell = false;
        /// <summary>
        /// Set together with the flag and the old value when a numeric reference fails to parse.
        /// CellBeginEditHandler writes the old value back into this cell and then clears all three.
        /// </summary>
        DataGridViewCell _theErrorCell = null;
        string _theErrorCellOldValue = null;


        /// <summary>
        /// Position of this set inside the manager, passed to saveColorCodingSetFileAt on OK and on
        /// user closing.
        /// </summary>
        int _colorCodingSetIndex = -1;
        /// <summary>
        /// Only handed on to SelectElementTypeDialog, which fills its pick lists from it.
        /// </summary>
        SceneHandlerDotNET _sceneHandlerDotNET;
        ColorCodingManagerDotNET _colorCodingManagerDotNET;
        /// <summary>
        /// The set whose objects the grid rows show, matched by index; the row-changing handlers
        /// return early when it is null.
        /// </summary>
        ColorCodingSetDotNET _colorCodingSetDotNET = null;

        /// <summary>
        /// Each array position is the integer code used by the object accessors, e.g. data type 3
        /// shows as _dataTypes[3] = "FLOAT". The order must match the combo column items in
        /// InitializeComponent and the getXAsInt converters, or stored codes and shown text drift
        /// apart.
        /// </summary>
        string[] _dataTypes = {"ANY", "BOOL", "INT", "FLOAT", "STRING"};                                                  
        string[] _operatorTypes = {"ANY", "EQUAL_TO", "NOT_EQUAL_TO", "LESS_THAN", "GREATER_THAN", "BEGINS_WITH", "CONTAINS"};
        /// <summary>
        /// Action codes 0–3; getActionTypeAsInt falls back to 2, SET_COLOR, for null or unknown
        /// text.
        /// </summary>
        string[] _actionTypes = { "HIDE", "SHOW", "SET_COLOR", "SET_TRANSPARENT" };
        /// <summary>
        /// Same order as the comboBox_LinkNameOperator items, whose SelectedIndex goes to the set
        /// as the link name operator code.
        /// </summary>
        string[] _linkOperatorTypes = {"ANY", "EQUAL_TO", "NOT_EQUAL_TO", "BEGINS_WITH", "CONTAINS"};
        /// <summary>
        /// Transparency level codes 0–4 index this array in steps of 20 percent.
        /// </summary>
        string[] _transparencyLevels = {"0 %", "20 %", "40 %", "60 %", "80 %"};
    
        /// <summary>
        /// Holds the single "Select from list..." item and is shown on the editing control of
        /// columns 0–2.
        /// </summary>
        private ContextMenu _mnuContextMenu;
        /// <summary>
        /// Menu without items, given to the editing controls of all other columns so they do not
        /// keep the select menu from a name column.
        /// </summary>
        private ContextMenu _mnuContextMenuEmpty;
        /// <summary>
        /// Select menu for the link name reference text box, attached at the end of the
        /// constructor.
        /// </summary>
        private ContextMenu _mnuContextMenuLinkNames;

        private Button button_DeleteRow;
        private Button button_MoveUp;
        private Button button_MoveDown;
        private Button button_OK;
        private Button button_Refresh;
        private Label label_LinkName;
        private ComboBox comboBox_LinkNameOperator;
        private TextBox textBox_LinkNameReference;
        private DataGridViewTextBoxColumn Column_ElementType;
        private DataGridViewTextBoxColumn Column_PropertySet;
        private DataGridViewTextBoxColumn Column_Property;
        private DataGridViewComboBoxColumn Column_DataType;
        private DataGridViewComboBoxColumn Column_Operator;
        private DataGridViewTextBoxColumn Column_Reference;
        private DataGridViewComboBoxColumn Column_Action;
        private DataGridViewButtonColumn Column_Color;
        private DataGridViewComboBoxColumn Column_Transparency;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The set must not be null, because its name and link-name fields are read here before any
        /// null check. InitializeComponent has to run before any control is touched, since it
        /// creates them.
        /// </summary>
        public ColorCodingSetDialog(SceneHandlerDotNET theSceneHandler,
                                    ColorCodingManagerDotNET theColorCodingManager,
                                    ColorCodingSetDotNET theColorCodingSet,
                                    int colorCodingSetIndex)
        {
            _sceneHandlerDotNET = theSceneHandler;
            _colorCodingManagerDotNET = theColorCodingManager;
            _colorCodingSetDotNET = theColorCodingSet;
            _colorCodingSetIndex = colorCodingSetIndex;

            InitializeComponent();

            String dlgText = "Color Coding Set: ";
            dlgText += _colorCodingSetDotNET.getName();
            this.Text = dlgText;

            // link name
            int tmpLinkNameOperator = _colorCodingSetDotNET.getLinkNameOperatorTypeAsInt();
            // Set before SelectedIndexChanged is hooked, so loading the stored code does not write
            // it back to the set; the stored int is used directly as the combo index.
            comboBox_LinkNameOperator.SelectedIndex = tmpLinkNameOperator;
            textBox_LinkNameReference.Text = _colorCodingSetDotNET.getLinkNameReferenceValue();

            if (tmpLinkNameOperator == 0) // operator = ANY
            {
                // ANY needs no reference text, so the box starts disabled.
                textBox_LinkNameReference.Enabled = false;
            }

            // Add context menus etc.
            AddContextMenuAndItems();

            // Add event handlers
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(ColorCodingSetDialog_FormClosing);
            button_AddRow.Click += new System.EventHandler(AddRow_Button_Click);
            // EditOnEnter puts a cell into edit mode as soon as it becomes current, so the editing
            // control with its context menu is available without an extra click or key.
            dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            // CellParsing runs when an edited value is committed; CellEndEditDone uses it to copy
            // the new value into the object for that row.
            dataGridView1.CellParsing += new DataGridViewCellParsingEventHandler(this.CellEndEditDone);
            // Lets combo cells commit right after an item is picked (see
            // dataGridView1_CurrentCellDirtyStateChanged).
            dataGridView1.CurrentCellDirtyStateChanged += new EventHandler(dataGridView1_CurrentCellDirtyStateChanged);
            // Clicks on the button cells of column 7 open the color picker.
            dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.CellContentClick_Color);
            // CellBeginEdit is where a reference value rejected by a failed numeric parse gets
            // restored.
            dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.CellBeginEditHandler);
            button_OK.Click += new EventHandler(this.OKButton_Click);
            button_DeleteRow.Click += new EventHandler(DeleteButton_Click);
            button_MoveUp.Click += new EventHandler(MoveUpButton_Click);
            button_MoveDown.Click += new EventHandler(MoveDownButton_Click);
            button_Refresh.Click += new EventHandler(this.RefreshButton_Click);
            textBox_LinkNameReference.Leave += new EventHandler(textBox_LinkNameReference_Leave);
            comboBox_LinkNameOperator.SelectedIndexChanged += new EventHandler(OnLinkNameOperatorComboBoxChanged);

            // Rows are filled before EditingControlShowing is hooked and before any edit can
            // start; the grid stays empty if the set is null.
            populateGridView();
            dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridView1_EditingControlShowing);

            textBox_LinkNameReference.ContextMenu = _mnuContextMenuLinkNames;
        }

        /// <summary>
        /// Writes the combo index straight to the set as the link name operator code. It enables
        /// the reference box for any operator except ANY (index 0); the reference text is kept,
        /// only disabled.
        /// </summary>
        private void OnLinkNameOperatorComboBoxChanged(object sender, EventArgs e)
        {
            int index = comboBox_LinkNameOperator.SelectedIndex;
            _colorCodingSetDotNET.setLinkNameOperatorTypeWithInt(index);

            if (index == 0) // operator = ANY
            {
                textBox_LinkNameReference.Enabled = false;
            }
            else
            {
                textBox_LinkNameReference.Enabled = true;
            }
        }

        /// <summary>
        /// Copies the reference text into the set when focus leaves the box. FormClosing copies it
        /// once more on user closing.
        /// </summary>
        private void textBox_LinkNameReference_Leave(object sender, EventArgs e)
        {
            String referenceStr = textBox_LinkNameReference.Text;
            _colorCodingSetDotNET.setLinkNameReferenceValue(referenceStr);
        }

        /// <summary>
        /// The grid reuses one editing control for cells of the same kind, so the menu is
        /// reassigned each time a control is shown. Columns 0–2 get the select menu and all others
        /// the empty one. Without this reset, a reference cell (column 5) edited after a property
        /// cell would keep the select menu.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            int columnIndex = dataGridView1.CurrentCell.ColumnIndex;
            if (columnIndex == 0 || columnIndex == 1 || columnIndex == 2)
            {
                e.Control.ContextMenu = _mnuContextMenu;
            }
            else
            {
                e.Control.ContextMenu = _mnuContextMenuEmpty;
            }
        }

        /// <summary>
        /// Builds the three context menus and hooks each select item's click handler. It must run
        /// before the constructor and EditingControlShowing hand the menus to controls.
        /// </summary>
        private void AddContextMenuAndItems()
        {

            _mnuContextMenuEmpty = new ContextMenu();

            // For Element type, Prop set name, Prop name
            _mnuContextMenu = new ContextMenu();
            MenuItem mnuItem = new MenuItem();
            mnuItem.Text = "&Select from list...";
            _mnuContextMenu.MenuItems.Add(mnuItem);
            mnuItem.Click += new System.EventHandler(mnuItemSelect_Click);

            // For Link name reference
            _mnuContextMenuLinkNames = new ContextMenu();
            MenuItem linkNameMenuItem = new MenuItem();
            linkNameMenuItem.Text = "&Select from list...";
            _mnuContextMenuLinkNames.MenuItems.Add(linkNameMenuItem);
            linkNameMenuItem.Click += new System.EventHandler(mnuItemSelectLinkNames_Click);
        }

        /// <summary>
        /// Opens SelectElementTypeDialog in LinkName mode. Only when it closes with OK and has a
        /// selection does the text go into the box and into the set, at once, rather than waiting
        /// for the Leave event. The dialog is disposed after its result has been read.
        /// </summary>
        private void mnuItemSelectLinkNames_Click(object sender, System.EventArgs e)
        {
            bool gotText = false;
            String selectedText = null;

            SelectElementTypeDialog.PropertyType theType = SelectElementTypeDialog.PropertyType.LinkName;

            SelectElementTypeDialog frm = new SelectElementTypeDialog(_sceneHandlerDotNET, theType, null);
            // Change the location of the form 
            frm.StartPosition = FormStartPosition.CenterParent;

            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (frm.hasSelectedText())
                {
                    gotText = true;
                    selectedText = frm.getSelectedText();
                }
            }
            frm.Dispose();

            if (gotText)
            {
                // set the text in textBox
                textBox_LinkNameReference.Text = selectedText;

                // update the color coding set
                _colorCodingSetDotNET.setLinkNameReferenceValue(selectedText);
            }
        }

        /// <summary>
        /// Fills column 0, 1 or 2 of the current row from SelectElementTypeDialog, which lists
        /// element types, property sets or properties to match. The row index is read before the
        /// dialog opens and is used afterwards for both the cell and the object.
        /// </summary>
        private void mnuItemSelect_Click(object sender, System.EventArgs e)
        {
            // The menu is only reachable from an open editing control, so a current row and cell
            // exist here.
            int selectedRowNumber = dataGridView1.CurrentRow.Index;
            int columnIndex = dataGridView1.CurrentCell.ColumnIndex;
            // Only the three name columns have a list to pick from.
            if (columnIndex > 2)  // more than that does not make sense
            {
                return;
            }

            bool gotText = false;
            String selectedText = null;

            SelectElementTypeDialog.PropertyType theType = SelectElementTypeDialog.PropertyType.ElementType;

            if (columnIndex == 0) // element type
            {
                theType = SelectElementTypeDialog.PropertyType.ElementType;
            }
            else if (columnIndex == 1) // prop set
            {
                theType = SelectElementTypeDialog.PropertyType.PropertySet;
            }
            else if (columnIndex == 2) // prop
            {
                theType = SelectElementTypeDialog.PropertyType.Property;
            }

            SelectElementTypeDialog frm = new SelectElementTypeDialog(_sceneHandlerDotNET, theType, null);
            // Change the location of the form 
            frm.StartPosition = FormStartPosition.CenterParent;

            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (frm.hasSelectedText())
                {
                    gotText = true;
                    selectedText = frm.getSelectedText();
                }
            }
            frm.Dispose();

            if (gotText)
            {
                // Assigning Value does not go through CellParsing, so the object is updated
                // explicitly below; RefreshEdit makes the open editing control show the new text.
                dataGridView1[columnIndex, selectedRowNumber].Value = selectedText;
                dataGridView1.RefreshEdit();

                if (columnIndex == 0)
                {
                    setElementType(selectedRowNumber, selectedText);
                }
                else if (columnIndex == 1)
                {
                    setPropSetName(selectedRowNumber, selectedText);
                }
                else if (columnIndex == 2)
                {
                    setPropName(selectedRowNumber, selectedText);
                }
            }
        }

        /// <summary>
        /// Releases the form and its components through Dispose(true) directly instead of calling
        /// Close.
        /// </summary>
        public void closeManually()
        {
            Dispose(true);
        }

        /// <summary>
        /// Reapplies all color coding through the manager without saving the file, so edits can be
        /// seen in the scene first.
        /// </summary>
        private void RefreshButton_Click(object sender, System.EventArgs e)
        {
            _colorCodingManagerDotNET.apply();
        }

        /// <summary>
        /// Saves this set's file at its manager index, reapplies color coding, then closes the
        /// form.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            button_OK.DialogResult = DialogResult.OK;
            _colorCodingManagerDotNET.saveColorCodingSetFileAt(_colorCodingSetIndex);
            _colorCodingManagerDotNET.apply();
            Close();
        }

        /// <summary>
        /// Removes the current row from the grid and the object at the same index from the set.
        /// Both must go so the remaining rows still match their objects by index. With no current
        /// row nothing happens.
        /// </summary>
        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            if (dataGridView1.CurrentRow == null)
            {
                return;
            }

            int selectedRow = dataGridView1.CurrentRow.Index;
            if (selectedRow < 0)
            {
                return;
            }

            // remove row from grid
            dataGridView1.Rows.RemoveAt(selectedRow);

            // remove color coding object
            _colorCodingSetDotNET.removeColorCodingObjectAt(selectedRow);
        }

        /// <summary>
        /// Moves the current row one place up in both grid and set; row 0 cannot move. Example:
        /// current row 3 is taken out and reinserted at index 2, the saved current cell is selected
        /// again, and moveUp(3) is called on the set with the old index.
        /// </summary>
        private void MoveUpButton_Click(object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }
            if (dataGridView1.CurrentRow == null)
            {
                return;
            }
            int selectedRow = dataGridView1.CurrentRow.Index;
            if (selectedRow < 0)
            {
                return;
            }

            if (selectedRow == 0)
            {
                return;
            }

            int columnIndex = dataGridView1.CurrentCell.ColumnIndex;

            // Swapping rows is 'complicated', do as follows:

            // 1. Save current cell
            DataGridViewCell savedCell = dataGridView1.CurrentCell;

            // 2. Remove selected row
            DataGridViewRow selectedRowInstance = dataGridView1.Rows[selectedRow];
            // The DataGridViewRow object itself is removed and reinserted, so its cells, values
            // and button color travel with it.
            dataGridView1.Rows.Remove(selectedRowInstance);
            
            // 3. Insert row above
            dataGridView1.Rows.Insert(selectedRow - 1, selectedRowInstance);

            // 4. Clear all selection
            dataGridView1.ClearSelection();

            // 5. Select removed row
            dataGridView1.CurrentCell = savedCell;

            // update underlying data structure
            _colorCodingSetDotNET.moveUp(selectedRow);
        }

        /// <summary>
        /// Counterpart of MoveUpButton_Click. The last row (index Rows.Count - 1) cannot move;
        /// otherwise the row is reinserted at selectedRow + 1 and moveDown is called with the old
        /// index.
        /// </summary>
        private void MoveDownButton_Click(object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            if (dataGridView1.CurrentRow == null)
            {
                return;
            }

            int rowCount = dataGridView1.Rows.Count;
            int selectedRow = dataGridView1.CurrentRow.Index;
            if (selectedRow < 0)
            {
                return;
            }

            if (selectedRow == (rowCount - 1))
            {
                return;
            }

            int columnIndex = dataGridView1.CurrentCell.ColumnIndex;

            // Swapping rows is 'complicated', do as follows:

            // 1. Save current cell
            DataGridViewCell savedCell = dataGridView1.CurrentCell;

            // 2. Remove selected row
            DataGridViewRow selectedRowInstance = dataGridView1.Rows[selectedRow];
            dataGridView1.Rows.Remove(selectedRowInstance);

            // 3. Insert row below
            dataGridView1.Rows.Insert(selectedRow + 1, selectedRowInstance);

            // 4. Clear all selection
            dataGridView1.ClearSelection();

            // 5. Select removed row
            dataGridView1.CurrentCell = savedCell;

            // update underlying data structure
            _colorCodingSetDotNET.moveDown(selectedRow);
        }

        /// <summary>
        /// Maps the shown transparency text to its level code, e.g. "60 %" gives 3. Null or text
        /// outside the list gives 0, the same as "0 %".
        /// </summary>
        private int getTransparencyLevelAsInt(string transLevelStr)
        {
            int returnInt = 0;
            if (transLevelStr == null)
            {
                return returnInt;
            }

            if (transLevelStr == "0 %")
            {
                returnInt = 0;
            }
            else if (transLevelStr == "20 %")
            {
                returnInt = 1;
            }
            else if (transLevelStr == "40 %")
            {
                returnInt = 2;
            }
            else if (transLevelStr == "60 %")
            {
                returnInt = 3;
            }
            else if (transLevelStr == "80 %")
            {
                returnInt = 4;
            }

            return returnInt;
        }

        /// <summary>
        /// Maps data type text to its code, e.g. "INT" gives 2; null or unknown text gives 0, ANY.
        /// </summary>
        private int getDataTypeAsInt(string dataTypeStr)
        {
            int returnInt = 0;
            if (dataTypeStr == null)
            {
                return returnInt;
            }

            if (dataTypeStr == "ANY")
            {
                returnInt = 0;
            }
            else if (dataTypeStr == "BOOL")
            {
                returnInt = 1;
            }
            else if (dataTypeStr == "INT")
            {
                returnInt = 2;
            }
            else if (dataTypeStr == "FLOAT")
            {
                returnInt = 3;
            }
            else if (dataTypeStr == "STRING")
            {
                returnInt = 4;
            }

            return returnInt;
        }

        /// <summary>
        /// Maps operator text to its code, e.g. "BEGINS_WITH" gives 5; null or unknown text gives
        /// 0, ANY. These codes follow the grid's operator list, not the shorter link name list.
        /// </summary>
        private int getOperatorTypeAsInt(string operatorTypeStr)
        {
            int returnInt = 0;
            if (operatorTypeStr == null)
            {
                return returnInt;
            }

            if (operatorTypeStr == "ANY")
            {
                returnInt = 0;
            }
            else if (operatorTypeStr == "EQUAL_TO")
            {
                returnInt = 1;
            }
            else if (operatorTypeStr == "NOT_EQUAL_TO")
            {
                returnInt = 2;
            }
            else if (operatorTypeStr == "LESS_THAN")
            {
                returnInt = 3;
            }
            else if (operatorTypeStr == "GREATER_THAN")
            {
                returnInt = 4;
            }
            else if (operatorTypeStr == "BEGINS_WITH")
            {
                returnInt = 5;
            }
            else if (operatorTypeStr == "CONTAINS")
            {
                returnInt = 6;
            }

            return returnInt;
        }

        /// <summary>
        /// Maps action text to its code. Unlike the other converters, null or unknown text gives 2,
        /// SET_COLOR, rather than 0.
        /// </summary>
        private int getActionTypeAsInt(string actionTypeStr)
        {
            int returnInt = 2; // set color
            if (actionTypeStr == null)
            {
                return returnInt;
            }

            if (actionTypeStr == "HIDE")
            {
                returnInt = 0;
            }
            else if (actionTypeStr == "SHOW")
            {
                returnInt = 1;
            }
            else if (actionTypeStr == "SET_COLOR")
            {
                returnInt = 2;
            }
            else if (actionTypeStr == "SET_TRANSPARENT")
            {
                returnInt = 3;
            }

            return returnInt;
        }

        /// <summary>
        /// Changes only the color. Because setMaterial takes all five values, the material is
        /// rebuilt from the new RGB (each 0 to 1) plus the object's current transparency level and
        /// reflection flag. A row index with no object is ignored.
        /// </summary>
        private void setObjectColor(int objectNumber, float R, float G, float B)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }

            int tmpTransparencyLevel = tmpColorCodingObject.getTransparencyLevel();
            bool reflection = tmpColorCodingObject.getUseReflection();
            tmpColorCodingObject.setMaterial(R, G, B, tmpTransparencyLevel, reflection);              
        }

        /// <summary>
        /// Changes only the transparency level, rebuilding the material from the stored color and
        /// reflection flag. Nothing happens when the object or its color is null.
        /// </summary>
        private void setObjectTransparencyLevel(int objectNumber, int transparencyLevel)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }

            SimpleVec3DotNET tmpColor = tmpColorCodingObject.getColor();

            if (tmpColor == null)
            {
                return;
            }

            bool reflection = tmpColorCodingObject.getUseReflection();
            tmpColorCodingObject.setMaterial(tmpColor._X, tmpColor._Y, tmpColor._Z, transparencyLevel, reflection);
        }

        /// <summary>
        /// Writes the element type of the object at the row index; null text or a missing object is
        /// ignored. The property set and property setters below follow the same pattern.
        /// </summary>
        private void setElementType(int objectNumber, string elementTypeStr)
        {
            if (elementTypeStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setElementType(elementTypeStr);
        }

        private void setPropSetName(int objectNumber, string propSetNameStr)
        {            
            if (propSetNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setPropSetName(propSetNameStr);
        }

        private void setPropName(int objectNumber, string propNameStr)
        {            
            if (propNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setPropName(propNameStr); 
        }

        /// <summary>
        /// Stores an integer code from the getXAsInt converters on the object at the row index; a
        /// missing object is ignored. The operator and action setters work the same way.
        /// </summary>
        private void setDataType(int objectNumber, int dataType)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;                            
            }
            tmpColorCodingObject.setDataTypeAsInt(dataType);
        }

        private void setOperatorType(int objectNumber, int operatorType)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setOperatorTypeAsInt(operatorType);
        }

        private void setActionType(int objectNumber, int actionType)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setActionTypeAsInt(actionType);
        }

        /// <summary>
        /// Typed reference setters. CellEndEditDone picks one by the object's data type code.
        /// </summary>
        private void setReferenceValueString(int objectNumber, string refValueStr)
        {
            if (refValueStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setReferenceValueString(refValueStr);
        }
        private void setReferenceValueBool(int objectNumber, bool refValue)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setReferenceValueBool(refValue);
        }
        private void setReferenceValueInt(int objectNumber, int refValue)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setReferenceValueInt(refValue);
        }
        private void setReferenceValueFloat(int objectNumber, float refValue)
        {
            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }
            tmpColorCodingObject.setReferenceValueFloat(refValue);
        }

        /// <summary>
        /// Both look up a set in the manager by position, which is not the set this dialog edits.
        /// Activating also reapplies color coding right away.
        /// </summary>
        private void enableColorCodingSet(int setNumber, bool enable)
        {
            ColorCodingSetDotNET tmpColorCodingSet = _colorCodingManagerDotNET.getColorCodingSetAt(setNumber);
            tmpColorCodingSet.setEnabled(enable);
        }

        private void activateColorCodingSet(int setNumber, bool activate)
        {
            ColorCodingSetDotNET tmpColorCodingSet = _colorCodingManagerDotNET.getColorCodingSetAt(setNumber);
            tmpColorCodingSet.setActive(activate);
            _colorCodingManagerDotNET.apply();
        }

        /// <summary>
        /// Builds one grid row per color coding object in set order, so row i shows object i. Each
        /// row's cells are created from the grid's columns. Column 7 is then replaced by a new flat
        /// button cell whose back color is the object's color; the flat style lets that color show.
        /// </summary>
        private void populateGridView()
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int noOfObjects = _colorCodingSetDotNET.getNumberOfColorCodingObjects();
            for (int c = 0; c < noOfObjects; c++)
            {
                ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(c);
                if (tmpColorCodingObject == null)
                {
                    continue;
                }

                SimpleVec3DotNET colorVec = tmpColorCodingObject.getColor();

                DataGridViewRow newGridRow = new DataGridViewRow();
                newGridRow.CreateCells(dataGridView1);

                DataGridViewButtonCell colorButton = new DataGridViewButtonCell();
                colorButton.FlatStyle = FlatStyle.Flat;
                // Float components in 0–1 are scaled to bytes and truncated: 0.5 * 255 = 127.5
                // gives 127. Color.FromArgb throws if a result falls outside 0–255.
                colorButton.Style.BackColor = Color.FromArgb((Int32)(colorVec._X * 255), (Int32)(colorVec._Y * 255), (Int32)(colorVec._Z * 255));

                newGridRow.Cells[0].Value = tmpColorCodingObject.getElementType();
                newGridRow.Cells[1].Value = tmpColorCodingObject.getPropSetName();
                newGridRow.Cells[2].Value = tmpColorCodingObject.getPropName();

                int dataTypeInt = tmpColorCodingObject.getDataTypeAsInt();
                // Codes index the display arrays directly, so they must stay within data type 0–4,
                // operator 0–6, action 0–3 and transparency 0–4.
                newGridRow.Cells[3].Value = _dataTypes[tmpColorCodingObject.getDataTypeAsInt()];

                int operatorInt = tmpColorCodingObject.getOperatorTypeAsInt();
                newGridRow.Cells[4].Value = _operatorTypes[operatorInt];

                // reference
                if (dataTypeInt == 0) // ANY
                {
                    // ANY and STRING show the string reference, and BOOL shows "true" or "false".
                    // INT and FLOAT use ToString, and for a float that follows the current
                    // culture's decimal separator.
                    newGridRow.Cells[5].Value = tmpColorCodingObject.getReferenceValueString();
                }
                else if (dataTypeInt == 1) // BOOL
                {
                    if (tmpColorCodingObject.getReferenceValueBool())
                    {
                        newGridRow.Cells[5].Value = "true";
                    }
                    else
                    {
                        newGridRow.Cells[5].Value = "false";
                    }
                    
                }
                else if (dataTypeInt == 2) // INT
                {
                    int referenceValueInt = tmpColorCodingObject.getReferenceValueInt();
                    newGridRow.Cells[5].Value = referenceValueInt.ToString();
                }
                else if (dataTypeInt == 3) // FLOAT
                {
                    float referenceValueFloat = tmpColorCodingObject.getReferenceValueFloat();
                    newGridRow.Cells[5].Value = referenceValueFloat.ToString();       
                }
                else if (dataTypeInt == 4) // STRING
                {
                    newGridRow.Cells[5].Value = tmpColorCodingObject.getReferenceValueString();                       
                }
                else
                {
                    // A data type code above 4 shows the placeholder text UNKNOWN.
                    newGridRow.Cells[5].Value = "UNKNOWN";
                }

                int action = tmpColorCodingObject.getActionTypeAsInt();
                newGridRow.Cells[6].Value = _actionTypes[action];

                newGridRow.Cells[7] = colorButton;

                newGridRow.Cells[8].Value = _transparencyLevels[tmpColorCodingObject.getTransparencyLevel()];

                dataGridView1.Rows.Add(newGridRow);
            }
        }
      
        /// <summary>
        /// Asks the set to create and add a default object, and returns early when the returned
        /// index is negative or has no object. The row is built the same way as in populateGridView
        /// and appended as the last row, so any change to the row layout has to be made in both
        /// places.
        /// </summary>
        private void AddRow_Button_Click(object sender, System.EventArgs e)
        {
            if(_colorCodingSetDotNET == null)
            {
                return;
            }

            int tmpObjectNumber = _colorCodingSetDotNET.createAndAddNewColorCodingObject();
            if (tmpObjectNumber < 0)
            {
                return;
            }

            ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(tmpObjectNumber);
            if (tmpColorCodingObject == null)
            {
                return;
            }

            SimpleVec3DotNET colorVec = tmpColorCodingObject.getColor();

            DataGridViewRow newGridRow = new DataGridViewRow();
            newGridRow.CreateCells(dataGridView1);

            DataGridViewButtonCell colorButton = new DataGridViewButtonCell();
            colorButton.FlatStyle = FlatStyle.Flat;
            colorButton.Style.BackColor = Color.FromArgb((Int32)(colorVec._X * 255), (Int32)(colorVec._Y * 255), (Int32)(colorVec._Z * 255));

            newGridRow.Cells[0].Value = tmpColorCodingObject.getElementType();
            newGridRow.Cells[1].Value = tmpColorCodingObject.getPropSetName();
            newGridRow.Cells[2].Value = tmpColorCodingObject.getPropName();

            int dataTypeInt = tmpColorCodingObject.getDataTypeAsInt();
            newGridRow.Cells[3].Value = _dataTypes[tmpColorCodingObject.getDataTypeAsInt()];

            int operatorInt = tmpColorCodingObject.getOperatorTypeAsInt();
            newGridRow.Cells[4].Value = _operatorTypes[operatorInt];

            // reference
            if (dataTypeInt == 0) // ANY
            {
                newGridRow.Cells[5].Value = tmpColorCodingObject.getReferenceValueString();
            }
            else if (dataTypeInt == 1) // BOOL
            {
                if (tmpColorCodingObject.getReferenceValueBool())
                {
                    newGridRow.Cells[5].Value = "true";
                }
                else
                {
                    newGridRow.Cells[5].Value = "false";
                }
                    
            }
            else if (dataTypeInt == 2) // INT
            {
                int referenceValueInt = tmpColorCodingObject.getReferenceValueInt();
                newGridRow.Cells[5].Value = referenceValueInt.ToString();
            }
            else if (dataTypeInt == 3) // FLOAT
            {
                float referenceValueFloat = tmpColorCodingObject.getReferenceValueFloat();
                newGridRow.Cells[5].Value = referenceValueFloat.ToString();       
            }
            else if (dataTypeInt == 4) // STRING
            {
                newGridRow.Cells[5].Value = tmpColorCodingObject.getReferenceValueString();                       
            }
            else
            {
                newGridRow.Cells[5].Value = "UNKNOWN";
            }

            int action = tmpColorCodingObject.getActionTypeAsInt();
            newGridRow.Cells[6].Value = _actionTypes[action];

            newGridRow.Cells[7] = colorButton;

            newGridRow.Cells[8].Value = _transparencyLevels[tmpColorCodingObject.getTransparencyLevel()];

            dataGridView1.Rows.Add(newGridRow);
        }

        /// <summary>
        /// For the combo columns (data type, operator, action, transparency), picking an item only
        /// marks the cell dirty. Committing here raises CellParsing at once, so the object is
        /// updated without leaving the cell. Text columns commit when editing ends.
        /// </summary>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            int columnIndex = 0;

            columnIndex = dataGridView1.CurrentCell.ColumnIndex;
            if (columnIndex == 3 || columnIndex == 4 || columnIndex == 6 || columnIndex == 8)
            {

                if (dataGridView1.IsCurrentCellDirty)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        private void CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Runs as each edited value is parsed and copies the cell's EditedFormattedValue into the
        /// object at the same row index, chosen by column. It leaves the event's parsed value
        /// alone, so the grid stores the typed text as usual. Column 7 is handled by the click
        /// handler, not here.
        /// </summary>
        private void CellEndEditDone(object sender, DataGridViewCellParsingEventArgs e)
        {
            System.Windows.Forms.DataGridView senderGrid = (System.Windows.Forms.DataGridView)sender;

            // Element Type
            if ((e.ColumnIndex == 0) && e.RowIndex >= 0)
            {
                string elementTypeStr = senderGrid[0, e.RowIndex].EditedFormattedValue.ToString();
                setElementType(e.RowIndex, elementTypeStr);
            }

            // Property set
            else if ((e.ColumnIndex == 1) && e.RowIndex >= 0)
            {
                string propSetNameStr = senderGrid[1, e.RowIndex].EditedFormattedValue.ToString();
                setPropSetName(e.RowIndex, propSetNameStr);
            }

            // Property
            else if ((e.ColumnIndex == 2) && e.RowIndex >= 0)
            {
                string propNameStr = senderGrid[2, e.RowIndex].EditedFormattedValue.ToString();
                setPropName(e.RowIndex, propNameStr);
            }

            // Data type
            else if ((e.ColumnIndex == 3) && e.RowIndex >= 0)
            {
                string dataTypeStr = senderGrid[3, e.RowIndex].EditedFormattedValue.ToString();
                int tmpInt = getDataTypeAsInt(dataTypeStr);
                setDataType(e.RowIndex, tmpInt);
            }

            // Operator type
            else if ((e.ColumnIndex == 4) && e.RowIndex >= 0)
            {
                String operatorTypeStr = senderGrid[4, e.RowIndex].EditedFormattedValue.ToString();
                int tmpInt = getOperatorTypeAsInt(operatorTypeStr);
                setOperatorType(e.RowIndex, tmpInt);
            }

            // Reference value     
            else if ((e.ColumnIndex == 5) && e.RowIndex >= 0)
            {
                // The reference is read by the object's stored data type, not by the grid's column
                // 3 text; the two match once column 3 edits have committed.
                ColorCodingObjectDotNET tmpColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                if (tmpColorCodingObject == null)
                {
                    return;
                }

                int refValueType = tmpColorCodingObject.getDataTypeAsInt();
                if (refValueType == 0)
                {
                    string refValueStr = senderGrid[5, e.RowIndex].EditedFormattedValue.ToString();
                    setReferenceValueString(e.RowIndex, refValueStr);
                }
                else if (refValueType == 1)
                {
                    string refValueStr = senderGrid[5, e.RowIndex].EditedFormattedValue.ToString();
                    // BOOL accepts true/True/1/T/t and false/False/0/F/f. Any other text, such as
                    // "yes", leaves the stored value unchanged while the grid still shows what was
                    // typed.
                    if (refValueStr == "true" || refValueStr == "True" || refValueStr == "1" || refValueStr == "T" || refValueStr == "t")
                    {
                        setReferenceValueBool(e.RowIndex, true);
                    }
                    else if (refValueStr == "false" || refValueStr == "False" || refValueStr == "0" || refValueStr == "F" || refValueStr == "f")
                    {
                        setReferenceValueBool(e.RowIndex, false);
                    }
                }
                else if (refValueType == 2)
                {
                    // get the old value while we are at it
                    string oldRefValueStr = senderGrid[5, e.RowIndex].Value.ToString(); 
                    int refValueInt;
                    // INT: "42" stores 42, while "4.2" or "abc" fails TryParse. On failure the
                    // cell and its previous Value are remembered and CancelEdit drops the typed
                    // text; CellBeginEditHandler restores the old value when the next edit starts.
                    bool success = Int32.TryParse(senderGrid[5, e.RowIndex].EditedFormattedValue.ToString(), out refValueInt);
                    if (success == false)
                    {
                        MessageBox.Show("Must enter numeric value!");

                        _theErrorCell = senderGrid[5, e.RowIndex];
                        _weHaveErrorInCell = true;
                        _theErrorCellOldValue = oldRefValueStr;

                        senderGrid.CancelEdit();
                        return;
                    }
                    else
                    {
                        _weHaveErrorInCell = false;
                    }

                    setReferenceValueInt(e.RowIndex, refValueInt);
                }
                else if (refValueType == 3)
                {
                    // get the old value while we are at it
                    string oldRefValueStr = senderGrid[5, e.RowIndex].Value.ToString();
                    float refValueFloat;
                    // FLOAT uses float.TryParse with the current culture, so whether "1,5" or
                    // "1.5" parses depends on the locale. A failure is handled as for INT.
                    bool success = float.TryParse(senderGrid[5, e.RowIndex].EditedFormattedValue.ToString(), out refValueFloat);
                    if (success == false)
                    {
                        MessageBox.Show("Must enter numeric value!");

                        _theErrorCell = senderGrid[5, e.RowIndex];
                        _weHaveErrorInCell = true;
                        _theErrorCellOldValue = oldRefValueStr;

                        senderGrid.CancelEdit();
                        return;
                    }
                    else
                    {
                        _weHaveErrorInCell = false;
                    }

                    setReferenceValueFloat(e.RowIndex, refValueFloat);               
                }
                else if (refValueType == 4)
                {
                    string refValueStr = senderGrid[5, e.RowIndex].EditedFormattedValue.ToString();
                    setReferenceValueString(e.RowIndex, refValueStr);
                }
            }

            // Action
            else if ((e.ColumnIndex == 6) && e.RowIndex >= 0)
            {
                String actionStr = senderGrid[6, e.RowIndex].EditedFormattedValue.ToString();
                // Unknown action text is stored as SET_COLOR, the converter's fallback.
                int tmpInt = getActionTypeAsInt(actionStr);
                setActionType(e.RowIndex, tmpInt);
            }

            // Transparency Level
            else if ((e.ColumnIndex == 8) && e.RowIndex >= 0)
            {
                String levelStr = senderGrid[8, e.RowIndex].EditedFormattedValue.ToString();
                // Transparency text such as "40 %" becomes level 2 before the material is rebuilt.
                int tmpInt = getTransparencyLevelAsInt(levelStr);
                setObjectTransparencyLevel(e.RowIndex, tmpInt);
            }
        }

        /// <summary>
        /// If the last reference parse failed, writes the remembered old value back into that cell
        /// before the new edit starts, then clears the error state. If either remembered item is
        /// null, only the state is cleared. The edit that triggered this is not cancelled.
        /// </summary>
        private void CellBeginEditHandler(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (_weHaveErrorInCell == true)
            {
                _weHaveErrorInCell = false;

                // Put back the old value
                if (_theErrorCell == null)
                {
                    _theErrorCellOldValue = null;
                    return;
                }

                if (_theErrorCellOldValue == null)
                {
                    _theErrorCell = null;
                    return;
                }

                _theErrorCell.Value = _theErrorCellOldValue;

                // clear variables
                _theErrorCellOldValue = null;
                _theErrorCell = null;
            }
        }

        /// <summary>
        /// A click on a column 7 button opens a ColorDialog. On OK the button shows the chosen
        /// color and the object gets it as 0–1 floats, e.g. R = 128 becomes 128 / 255 ≈ 0.502.
        /// Cancelling changes nothing.
        /// </summary>
        private void CellContentClick_Color(object sender, DataGridViewCellEventArgs e)
        {
            System.Windows.Forms.DataGridView senderGrid = (System.Windows.Forms.DataGridView)sender;

            int ColorColNumber = 7;

            // column index 7 ("Color" button)
            if (e.ColumnIndex == ColorColNumber && e.RowIndex >= 0)
            {
                ColorDialog colorDialog = new ColorDialog();
                colorDialog.AllowFullOpen = true;

                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    senderGrid[ColorColNumber, e.RowIndex].Style.BackColor = colorDialog.Color;
                    float R = colorDialog.Color.R;
                    float G = colorDialog.Color.G;
                    float B = colorDialog.Color.B;
                    float newR = R / 255f;
                    float newG = G / 255f;
                    float newB = B / 255f;
                    setObjectColor(e.RowIndex, newR, newG, newB);
                } 
            }
        }

        /// <summary>
        /// Toggles bool values in columns 0 and 1 of a row and uses the row index as a set position
        /// in the manager; a null value counts as false. Column 0 flips the active value, recolors
        /// every cell of the row and enables or disables that set. Turning it off also clears
        /// column 1 and, if column 1 was on, deactivates the set. Column 1 flips only while column
        /// 0 is true, and activates or deactivates the set.
        /// </summary>
        private void CellContentClick_Enable(object sender, DataGridViewCellEventArgs e)
        {
            System.Windows.Forms.DataGridView senderGrid = (System.Windows.Forms.DataGridView)sender;

            int columnIndexActive = 0;
            int columnIndexEnable = 1;

            // column index 0 ("Active" checkbox)
            if (e.ColumnIndex == columnIndexActive && e.RowIndex >= 0)
            {
                bool valueFalse = false;
                if (senderGrid[columnIndexActive, e.RowIndex].Value == null)
                {
                    senderGrid[columnIndexActive, e.RowIndex].Value = false;
                }
                else
                {
                    if ((bool)senderGrid[columnIndexActive, e.RowIndex].Value == true)
                    {
                        valueFalse = true;
                    }
                }

                senderGrid[columnIndexActive, e.RowIndex].Value = !valueFalse;

                bool activeEnabledSet = !valueFalse;

                int colCount = dataGridView1.Columns.Count;
                for (int c = 0; c < colCount; c++)
                {
                    if (activeEnabledSet == true)
                    {
                        senderGrid[c, e.RowIndex].Style.BackColor = _enabledColor;
                        enableColorCodingSet(e.RowIndex, true);
                    }
                    else
                    {
                        senderGrid[c, e.RowIndex].Style.BackColor = Color.LightGray;
                        enableColorCodingSet(e.RowIndex, false);
                    }
                }
                
                if (activeEnabledSet == false)
                {
                    bool enablevalueFalse = false;
                    if (senderGrid[columnIndexEnable, e.RowIndex].Value != null)
                    {
                        if ((bool)senderGrid[columnIndexEnable, e.RowIndex].Value == true)
                        {
                            enablevalueFalse = true;
                        }
                    }
                    senderGrid[columnIndexEnable, e.RowIndex].Value = false;

                    if (enablevalueFalse == true)
                    {
                        activateColorCodingSet(e.RowIndex, false);
                    }
                }
            }

            // column index 1 ("Enable" checkbox)
            else if (e.ColumnIndex == columnIndexEnable && e.RowIndex >= 0)
            {
                bool activeValueTrue = false;
                if (senderGrid[columnIndexActive, e.RowIndex].Value == null)
                {
                    senderGrid[columnIndexActive, e.RowIndex].Value = false;
                }
                else
                {
                    if ((bool)senderGrid[columnIndexActive, e.RowIndex].Value == true)
                    {
                        activeValueTrue = true;
                    }
                }

                // If 'Active' is not set or NULL
                if (activeValueTrue == false)
                {
                    return;
                }

                bool enableValueTrue = false;
                if (senderGrid[columnIndexEnable, e.RowIndex].Value == null)
                {
                    senderGrid[columnIndexEnable, e.RowIndex].Value = false;
                } 
                else
                {
                    if ((bool)senderGrid[columnIndexEnable, e.RowIndex].Value == true)
                    {
                        enableValueTrue = true;
                    }
                }

                senderGrid[columnIndexEnable, e.RowIndex].Value = !enableValueTrue;

                bool tmpActivate = !enableValueTrue;
                activateColorCodingSet(e.RowIndex, tmpActivate);
            }
        }

        /// <summary>
        /// Saves only when the user closes the form. The link name text is copied into the set
        /// first, so text not yet committed through Leave is included; then the file is saved and
        /// coding reapplied.
        /// </summary>
        private void ColorCodingSetDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // save color coding set
                _colorCodingSetDotNET.setLinkNameReferenceValue(textBox_LinkNameReference.Text);
                _colorCodingManagerDotNET.saveColorCodingSetFileAt(_colorCodingSetIndex);
                _colorCodingManagerDotNET.apply();
            }
        }

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid columns in the fixed order 0–8 used by every handler and fills each
        /// combo column with the same strings as the display arrays. It also lays out the buttons
        /// and link-name controls. AllowUserToAddRows is false, so rows come only from
        /// populateGridView and Add row, keeping row and object indices aligned.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_ElementType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_PropertySet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_DataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Operator = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Reference = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Action = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column_Color = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Column_Transparency = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.button_AddRow = new System.Windows.Forms.Button();
            this.button_DeleteRow = new System.Windows.Forms.Button();
            this.button_MoveUp = new System.Windows.Forms.Button();
            this.button_MoveDown = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Refresh = new System.Windows.Forms.Button();
            this.label_LinkName = new System.Windows.Forms.Label();
            this.comboBox_LinkNameOperator = new System.Windows.Forms.ComboBox();
            this.textBox_LinkNameReference = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.Column_ElementType, this.Column_PropertySet, this.Column_Property, this.Column_DataType, this.Column_Operator, this.Column_Reference, this.Column_Action, this.Column_Color, this.Column_Transparency});
            this.dataGridView1.Location = new System.Drawing.Point(12, 36);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(885, 184);
            this.dataGridView1.TabIndex = 0;
            // 
            // Column_ElementType
            // 
            this.Column_ElementType.FillWeight = 40F;
            this.Column_ElementType.HeaderText = "Element Type";
            this.Column_ElementType.Name = "Column_ElementType";
            this.Column_ElementType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_PropertySet
            // 
            this.Column_PropertySet.FillWeight = 50F;
            this.Column_PropertySet.HeaderText = "Property Set";
            this.Column_PropertySet.Name = "Column_PropertySet";
            this.Column_PropertySet.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_Property
            // 
            this.Column_Property.FillWeight = 50F;
            this.Column_Property.HeaderText = "Property";
            this.Column_Property.Name = "Column_Property";
            this.Column_Property.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_DataType
            // 
            this.Column_DataType.FillWeight = 30F;
            this.Column_DataType.HeaderText = "DataType";
            this.Column_DataType.Items.AddRange(new object[] {"ANY", "BOOL", "INT", "FLOAT", "STRING"});
            this.Column_DataType.Name = "Column_DataType";
            // 
            // Column_Operator
            // 
            this.Column_Operator.FillWeight = 40F;
            this.Column_Operator.HeaderText = "Operator";
            this.Column_Operator.Items.AddRange(new object[] {"ANY", "EQUAL_TO", "NOT_EQUAL_TO", "LESS_THAN", "GREATER_THAN", "BEGINS_WITH", "CONTAINS"});
            this.Column_Operator.Name = "Column_Operator";
            // 
            // Column_Reference
            // 
            this.Column_Reference.FillWeight = 50F;
            this.Column_Reference.HeaderText = "Reference";
            this.Column_Reference.Name = "Column_Reference";
            this.Column_Reference.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column_Action
            // 
            this.Column_Action.FillWeight = 45F;
            this.Column_Action.HeaderText = "Action";
            this.Column_Action.Items.AddRange(new object[] {"HIDE", "SHOW", "SET_COLOR", "SET_TRANSPARENT"});
            this.Column_Action.Name = "Column_Action";
            // 
            // Column_Color
            // 
            this.Column_Color.FillWeight = 20F;
            this.Column_Color.HeaderText = "Color";
            this.Column_Color.Name = "Column_Color";
            // 
            // Column_Transparency
            // 
            this.Column_Transparency.FillWeight = 20F;
            this.Column_Transparency.HeaderText = "Transp.";
            this.Column_Transparency.Items.AddRange(new object[] {"0 %", "20 %", "40 %", "60 %", "80 %"});
            this.Column_Transparency.Name = "Column_Transparency";
            // 
            // button_AddRow
            // 
            this.button_AddRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_AddRow.Location = new System.Drawing.Point(12, 226);
            this.button_AddRow.Name = "button_AddRow";
            this.button_AddRow.Size = new System.Drawing.Size(100, 27);
            this.button_AddRow.TabIndex = 1;
            this.button_AddRow.Text = "Add row";
            this.button_AddRow.UseVisualStyleBackColor = true;
            // 
            // button_DeleteRow
            // 
            this.button_DeleteRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_DeleteRow.Location = new System.Drawing.Point(118, 226);
            this.button_DeleteRow.Name = "button_DeleteRow";
            this.button_DeleteRow.Size = new System.Drawing.Size(100, 27);
            this.button_DeleteRow.TabIndex = 2;
            this.button_DeleteRow.Text = "Delete row";
            this.button_DeleteRow.UseVisualStyleBackColor = true;
            // 
            // button_MoveUp
            // 
            this.button_MoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_MoveUp.Location = new System.Drawing.Point(224, 226);
            this.button_MoveUp.Name = "button_MoveUp";
            this.button_MoveUp.Size = new System.Drawing.Size(100, 27);
            this.button_MoveUp.TabIndex = 3;
            this.button_MoveUp.Text = "Move up";
            this.button_MoveUp.UseVisualStyleBackColor = true;
            // 
            // button_MoveDown
            // 
            this.button_MoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_MoveDown.Location = new System.Drawing.Point(330, 226);
            this.button_MoveDown.Name = "button_MoveDown";
            this.button_MoveDown.Size = new System.Drawing.Size(100, 27);
            this.button_MoveDown.TabIndex = 4;
            this.button_MoveDown.Text = "Move down";
            this.button_MoveDown.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(822, 226);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 27);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // button_Refresh
            // 
            this.button_Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Refresh.Location = new System.Drawing.Point(741, 226);
            this.button_Refresh.Name = "button_Refresh";
            this.button_Refresh.Size = new System.Drawing.Size(75, 27);
            this.button_Refresh.TabIndex = 6;
            this.button_Refresh.Text = "Refresh";
            this.button_Refresh.UseVisualStyleBackColor = true;
            // 
            // label_LinkName
            // 
            this.label_LinkName.AutoSize = true;
            this.label_LinkName.Location = new System.Drawing.Point(12, 9);
            this.label_LinkName.Name = "label_LinkName";
            this.label_LinkName.Size = new System.Drawing.Size(157, 17);
            this.label_LinkName.TabIndex = 7;
            this.label_LinkName.Text = "Link name (sub-model):";
            // 
            // comboBox_LinkNameOperator
            // 
            this.comboBox_LinkNameOperator.FormattingEnabled = true;
            this.comboBox_LinkNameOperator.Items.AddRange(new object[] {"ANY", "EQUAL_TO", "NOT_EQUAL_TO", "BEGINS_WITH", "CONTAINS"});
            this.comboBox_LinkNameOperator.Location = new System.Drawing.Point(175, 6);
            this.comboBox_LinkNameOperator.Name = "comboBox_LinkNameOperator";
            this.comboBox_LinkNameOperator.Size = new System.Drawing.Size(140, 24);
            this.comboBox_LinkNameOperator.TabIndex = 8;
            // 
            // textBox_LinkNameReference
            // 
            this.textBox_LinkNameReference.Location = new System.Drawing.Point(321, 6);
            this.textBox_LinkNameReference.Name = "textBox_LinkNameReference";
            this.textBox_LinkNameReference.Size = new System.Drawing.Size(250, 22);
            this.textBox_LinkNameReference.TabIndex = 9;
            // 
            // ColorCodingSetDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(909, 265);
            this.Controls.Add(this.textBox_LinkNameReference);
            this.Controls.Add(this.comboBox_LinkNameOperator);
            this.Controls.Add(this.label_LinkName);
            this.Controls.Add(this.button_Refresh);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_MoveDown);
            this.Controls.Add(this.button_MoveUp);
            this.Controls.Add(this.button_DeleteRow);
            this.Controls.Add(this.button_AddRow);
            this.Controls.Add(this.dataGridView1);
            this.Name = "ColorCodingSetDialog";
            this.Text = "Color Coding Set";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
