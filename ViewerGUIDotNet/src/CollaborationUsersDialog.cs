/*
 * Edits one color-coding set: a grid of rules in which row i stands for the set's color-coding
 * object at index i, plus a link-name filter made of an operator and a reference text. The
 * constructor loads the set's link-name values into the controls, wires all handlers and fills the
 * grid from the set's objects. Changes are written to the set as they happen. Committed cell edits
 * are turned from display strings into integer codes by the getXAsInt helpers, then handed to
 * per-field setters that look up the object by row index. Add, delete and move change the grid and
 * the set together so row and object indices stay equal. OK and a user close save the set's file
 * at the stored index and apply; Refresh only applies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using daltaRio;

namespace ViewerGUIDotNet
{
    public partial class CollaborationUsersDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Position of this set inside the manager, passed to saveColorCodingSetFileAt on OK and on
        /// user close; the constructor always overwrites the -1 default.
        /// </summary>
        private int _colorCodingSetIndex = -1;

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button_AddRow;

        /// <summary>
        /// Back color given to every cell of a row by CellContentClick_Enable when that row becomes
        /// enabled.
        /// </summary>
        private Color _enabledColor;
        bool _hasEnabledColor;

        /// <summary>
        /// Error state shared by CellEndEditDone and CellBeginEditHandler. When an INT or FLOAT
        /// reference fails to parse, the cell and its text from before the edit are stored here,
        /// and the next edit start writes that text back into the cell.
        /// </summary>
        bool _weHaveErrorInCell;
        DataGridViewCell _theErrorCell;
        private string _theErrorCellOldValue;

        private SceneHandlerDotNET _sceneHandlerDotNET;
        private ColorCodingManagerDotNET _colorCodingManagerDotNET;
        private ColorCodingSetDotNET _colorCodingSetDotNET;

        /// <summary>
        /// Menu given to the grid's editing control for columns 0 to 2. It offers a pick-list for
        /// the element type, property set or property.
        /// </summary>
        private ContextMenu _mnuContextMenu;
        /// <summary>
        /// Menu with no items, given to editing controls of the other columns so they do not keep
        /// the pick-list menu from an earlier cell.
        /// </summary>
        private ContextMenu _mnuContextMenuEmpty;
        /// <summary>
        /// Pick-list menu attached to the link-name reference text box.
        /// </summary>
        private ContextMenu _mnuContextMenuLinkNames;

        /// <summary>
        /// Each string's position in these arrays is the integer code exchanged with the set's
        /// objects, so the order must match the getXAsInt helpers and the designer's combo items.
        /// For example, "FLOAT" sits at position 3 and getDataTypeAsInt("FLOAT") returns 3.
        /// populateGridView indexes these arrays with the object's code.
        /// </summary>
        private String[] _dataTypes = new String[] {
            "ANY", "BOOL", "INT", "FLOAT", "STRING"
        };
        private String[] _operatorTypes = new String[] {
            "ANY", "EQUAL_TO", "NOT_EQUAL_TO", "LESS_THAN", "GREATER_THAN", "BEGINS_WITH", "CONTAINS"
        };
        private String[] _actionTypes = new String[] {
            "HIDE", "SHOW", "SET_COLOR", "SET_TRANSPARENT"
        };
        /// <summary>
        /// Same order as the designer's link-name operator combo items; the combo's SelectedIndex
        /// is what goes to and from the set as the link operator code.
        /// </summary>
        private String[] _linkOperatorTypes = new String[] {
            "ANY", "EQUAL_TO", "NOT_EQUAL_TO", "BEGINS_WITH", "CONTAINS"
        };
        /// <summary>
        /// Index 0 to 4 stands for 0 % to 80 % in 20 % steps. getTransparencyLevelAsInt maps a
        /// string back to its index, so "60 %" gives 3.
        /// </summary>
        private String[] _transparencyLevels = new String[] {
            "0 %", "20 %", "40 %", "60 %", "80 %"
        };

        private System.Windows.Forms.Button button_DeleteRow;
        private System.Windows.Forms.Button button_MoveUp;
        private System.Windows.Forms.Button button_MoveDown;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Refresh;
        private System.Windows.Forms.Label label_LinkName;
        private System.Windows.Forms.ComboBox comboBox_LinkNameOperator;
        private System.Windows.Forms.TextBox textBox_LinkNameReference;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_ElementType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_PropertySet;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Property;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_DataType;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_Operator;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Reference;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_Action;
        private System.Windows.Forms.DataGridViewButtonColumn Column_Color;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_Transparency;

        public CollaborationUsersDialog(SceneHandlerDotNET theSceneHandler,
            ColorCodingManagerDotNET theColorCodingManager, ColorCodingSetDotNET theColorCodingSet,
            int colorCodingSetIndex)
        {
            // The references are stored before InitializeComponent, and the set is dereferenced
            // right after it, so theColorCodingSet must not be null here even though later
            // handlers check for null.
            _sceneHandlerDotNET = theSceneHandler;
            _colorCodingManagerDotNET = theColorCodingManager;
            _colorCodingSetDotNET = theColorCodingSet;
            _colorCodingSetIndex = colorCodingSetIndex;

            // Creates every control; no control may be touched before this call.
            InitializeComponent();

            String titleStr = "Color Coding Set: ";
            titleStr += _colorCodingSetDotNET.getName();
            this.Text = titleStr;

            // The link operator code is used directly as the combo index. Setting SelectedIndex to
            // a value outside -1 to 4 throws ArgumentOutOfRangeException. This runs before
            // OnLinkNameOperatorComboBoxChanged is attached, so loading does not write the value
            // back to the set.
            int linkNameOpit = _colorCodingSetDotNET.getLinkNameOperatorTypeAsInt();
            comboBox_LinkNameOperator.SelectedIndex = linkNameOpit;

            textBox_LinkNameReference.Text = _colorCodingSetDotNET.getLinkNameReferenceValue();
            // Code 0 is ANY, which needs no reference text, so the box is disabled, just as
            // OnLinkNameOperatorComboBoxChanged does later.
            if (linkNameOpit == 0)// == "ANY")
            {
                textBox_LinkNameReference.Enabled = false;
            }

            // The menus must exist before the editing-control handler and the text box assignment
            // at the end of the constructor use them.
            AddContextMenuAndItems();

            FormClosing += new System.Windows.Forms.FormClosingEventHandler(ColorCodingSetDialog_FormClosing);
            button_AddRow.Click += new System.EventHandler(AddRow_Button_Click);

            // With EditOnEnter, a cell enters edit mode as soon as it becomes current, so a combo
            // cell can be changed with one click.
            dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            // CellParsing fires when an edited value is committed. CellEndEditDone uses that
            // moment to copy the new value into the matching color-coding object.
            dataGridView1.CellParsing +=
                new DataGridViewCellParsingEventHandler(CellEndEditDone);
            // Commits combo-column selections at once, so CellParsing fires without the user
            // leaving the cell.
            dataGridView1.CurrentCellDirtyStateChanged +=
                new EventHandler(dataGridView1_CurrentCellDirtyStateChanged);
            dataGridView1.CellContentClick +=
                new System.Windows.Forms.DataGridViewCellEventHandler(CellContentClick_Color);
            dataGridView1.CellBeginEdit +=
                    new System.Windows.Forms.DataGridViewCellCancelEventHandler(CellBeginEditHandler);

            button_OK.Click +=
                new EventHandler(OKButton_Click);
            button_DeleteRow.Click +=
                new EventHandler(DeleteButton_Click);
            button_MoveUp.Click +=
                new EventHandler(MoveUpButton_Click);
            button_MoveDown.Click +=
                new EventHandler(MoveDownButton_Click);
            button_Refresh.Click +=
                new EventHandler(RefreshButton_Click);

            // The reference text reaches the set only when the box loses focus. The FormClosing
            // handler copies it again in case the dialog is closed while the box still has focus.
            textBox_LinkNameReference.Leave +=
                new EventHandler(textBox_LinkNameReference_Leave);
            comboBox_LinkNameOperator.SelectedIndexChanged +=
                new EventHandler(OnLinkNameOperatorComboBoxChanged);

            // Rows added in code do not raise CellParsing, so filling the grid does not write
            // values back into the set.
            populateGridView();

            dataGridView1.EditingControlShowing +=
                new DataGridViewEditingControlShowingEventHandler(dataGridView1_EditingControlShowing);

            textBox_LinkNameReference.ContextMenu = _mnuContextMenuLinkNames;
        }

        /// <summary>
        /// Writes the selected index straight into the set as the link operator code. The reference
        /// box is enabled for every operator except index 0 (ANY).
        /// </summary>
        void OnLinkNameOperatorComboBoxChanged(Object sender, EventArgs e)
        {
            int iType = comboBox_LinkNameOperator.SelectedIndex;
            _colorCodingSetDotNET.setLinkNameOperatorTypeWithInt(iType);

            if (iType == 0)// == "ANY")
            {
                textBox_LinkNameReference.Enabled = false;
            }
            else
            {
                textBox_LinkNameReference.Enabled = true;
            }
        }

        void textBox_LinkNameReference_Leave(Object sender, EventArgs e)
        {
            String refStr = textBox_LinkNameReference.Text;
            _colorCodingSetDotNET.setLinkNameReferenceValue(refStr);
        }

        /// <summary>
        /// The grid reuses its editing controls across cells, so the context menu is set again each
        /// time one is shown. Columns 0 to 2 get the pick-list menu and all others get the empty
        /// menu. CurrentCell is the cell being edited while this event runs.
        /// </summary>
        void dataGridView1_EditingControlShowing(object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            int theCol = dataGridView1.CurrentCell.ColumnIndex;

            if (theCol == 0 || theCol == 1 || theCol == 2)
            {
                e.Control.ContextMenu = _mnuContextMenu;
            }
            else
            {
                e.Control.ContextMenu = _mnuContextMenuEmpty;
            }
        }

        /// <summary>
        /// Builds the three context menus. The cell and link-name menus each hold one item that
        /// opens the selection dialog, with separate click handlers because they write to different
        /// targets.
        /// </summary>
        void AddContextMenuAndItems()
        {
            _mnuContextMenuEmpty = new ContextMenu();

            _mnuContextMenu = new ContextMenu();

            MenuItem itemSelect = new MenuItem();
            itemSelect.Text = "&Select from list...";
            _mnuContextMenu.MenuItems.Add(itemSelect);
            itemSelect.Click += new EventHandler(mnuItemSelect_Click);

            _mnuContextMenuLinkNames = new ContextMenu();

            MenuItem itemSelectLinkNames = new MenuItem();
            itemSelectLinkNames.Text = "&Select from list...";
            _mnuContextMenuLinkNames.MenuItems.Add(itemSelectLinkNames);
            itemSelectLinkNames.Click += new EventHandler(mnuItemSelectLinkNames_Click);
        }

        /// <summary>
        /// Opens the selection dialog in LinkName mode. The text box and the set change only when
        /// the dialog returns OK and has selected text. The text is read before the dialog is
        /// disposed.
        /// </summary>
        void mnuItemSelectLinkNames_Click(Object sender, EventArgs e)
        {
            bool selected = false;
            String selectedText = null;

            SelectElementTypeDialog.PropertyType propType = SelectElementTypeDialog.PropertyType.LinkName;
            SelectElementTypeDialog selectElementTypeDialog =
                new SelectElementTypeDialog(_sceneHandlerDotNET, propType, null);
            selectElementTypeDialog.StartPosition = FormStartPosition.CenterParent;
            if (selectElementTypeDialog.ShowDialog() == DialogResult.OK)
            {
                if (selectElementTypeDialog.hasSelectedText())
                {
                    selected = true;
                    selectedText = selectElementTypeDialog.getSelectedText();
                }
            }
            selectElementTypeDialog.Dispose();

            if (selected)
            {
                textBox_LinkNameReference.Text = selectedText;
                _colorCodingSetDotNET.setLinkNameReferenceValue(selectedText);
            }
        }

        /// <summary>
        /// Opens the selection dialog for the current cell, choosing the property type from the
        /// column: 0 element type, 1 property set, 2 property. Other columns return at once.
        /// </summary>
        void mnuItemSelect_Click(Object sender, EventArgs e)
        {
            int theRow = dataGridView1.CurrentRow.Index;
            int theCol = dataGridView1.CurrentCell.ColumnIndex; ;
            if (theCol > 2)
            {
                return;
            }

            bool selected = false;
            String selectedText = null;

            // Only an initial value; columns 0 to 2 each set it again below, and any other column
            // has already returned.
            SelectElementTypeDialog.PropertyType propType = SelectElementTypeDialog.PropertyType.ElementType;

            if (theCol == 0)
            {
                propType = SelectElementTypeDialog.PropertyType.ElementType;
            }
            else if (theCol == 1)
            {
                propType = SelectElementTypeDialog.PropertyType.PropertySet;
            }
            else if (theCol == 2)
            {
                propType = SelectElementTypeDialog.PropertyType.Property;
            }

            SelectElementTypeDialog selectElementTypeDialog =
                new SelectElementTypeDialog(_sceneHandlerDotNET, propType, null);
            selectElementTypeDialog.StartPosition = FormStartPosition.CenterParent;
            if (selectElementTypeDialog.ShowDialog() == DialogResult.OK)
            {
                if (selectElementTypeDialog.hasSelectedText())
                {
                    selected = true;
                    selectedText = selectElementTypeDialog.getSelectedText();
                }
            }
            selectElementTypeDialog.Dispose();

            if (selected)
            {
                // Setting Value in code does not raise CellParsing. RefreshEdit loads the new
                // value into the open editing control so a later commit does not write the old
                // text back. The object is then updated directly through the matching setter.
                dataGridView1[theCol, theRow].Value = selectedText;
                dataGridView1.RefreshEdit();

                if (theCol == 0)
                {
                    setElementType(theRow, selectedText);
                }
                else if (theCol == 1)
                {
                    setPropSetName(theRow, selectedText);
                }
                else if (theCol == 2)
                {
                    setPropName(theRow, selectedText);
                }
            }
        }

        /// <summary>
        /// Disposes the form without calling Close, so FormClosing does not run and nothing is
        /// saved or applied.
        /// </summary>
        public void closeManually()
        {
            Dispose(true);
        }

        /// <summary>
        /// Applies the manager's current in-memory state to the scene without saving any file.
        /// </summary>
        void RefreshButton_Click(System.Object sender, System.EventArgs e)
        {
            _colorCodingManagerDotNET.apply();
        }

        /// <summary>
        /// Saves this set's file, applies, then closes. Close raises FormClosing with
        /// CloseReason.UserClosing, and that handler copies the reference text, saves and applies
        /// again.
        /// </summary>
        void OKButton_Click(System.Object sender, System.EventArgs e)
        {
            button_OK.DialogResult = DialogResult.OK;
            _colorCodingManagerDotNET.saveColorCodingSetFileAt(_colorCodingSetIndex);
            _colorCodingManagerDotNET.apply();
            Close();
        }

        /// <summary>
        /// Removes the current row from the grid and the object at the same index from the set,
        /// keeping row and object indices aligned. With no current row, nothing changes.
        /// </summary>
        void DeleteButton_Click(System.Object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int theRow = dataGridView1.CurrentRow == null ? -1 : dataGridView1.CurrentRow.Index;
            if (theRow < 0)
            {
                return;
            }

            dataGridView1.Rows.RemoveAt(theRow);
            _colorCodingSetDotNET.removeColorCodingObjectAt(theRow);
        }

        /// <summary>
        /// Moves the current row up one place. Row 0 cannot move. The row is removed and inserted
        /// again one index lower, for example row 2 becomes row 1. The current cell is restored
        /// because the cell object travels with its row. set.moveUp(theRow) then gives the objects
        /// the same order.
        /// </summary>
        void MoveUpButton_Click(System.Object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int theRow = dataGridView1.CurrentRow == null ? -1 : dataGridView1.CurrentRow.Index;
            if (theRow < 0)
            {
                return;
            }

            if (theRow == 0)
            {
                return;
            }

            int theColumn = dataGridView1.CurrentCell.ColumnIndex;

            DataGridViewCell oldCell = dataGridView1.CurrentCell;
            DataGridViewRow row = dataGridView1.Rows[theRow];
            dataGridView1.Rows.Remove(row);
            dataGridView1.Rows.Insert(theRow - 1, row);
            dataGridView1.ClearSelection();
            dataGridView1.CurrentCell = oldCell;

            _colorCodingSetDotNET.moveUp(theRow);
        }

        /// <summary>
        /// Mirror of MoveUpButton_Click. The last row, at numRows - 1, cannot move. With 3 rows,
        /// row 1 goes to index 2 and set.moveDown(1) swaps the objects to match.
        /// </summary>
        void MoveDownButton_Click(System.Object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int numRows = dataGridView1.Rows.Count;
            int theRow = dataGridView1.CurrentRow == null ? -1 : dataGridView1.CurrentRow.Index;
            if (theRow < 0)
            {
                return;
            }

            if (theRow == numRows - 1)
            {
                return;
            }

            int theColumn = dataGridView1.CurrentCell.ColumnIndex;

            DataGridViewCell oldCell = dataGridView1.CurrentCell;
            DataGridViewRow row = dataGridView1.Rows[theRow];
            dataGridView1.Rows.Remove(row);
            dataGridView1.Rows.Insert(theRow + 1, row);
            dataGridView1.ClearSelection();
            dataGridView1.CurrentCell = oldCell;

            _colorCodingSetDotNET.moveDown(theRow);
        }

        /// <summary>
        /// Exact string match against the combo texts, including the space before '%'. A null or
        /// unmatched string gives 0, so "40 %" gives 2 while "40%" gives 0.
        /// </summary>
        int getTransparencyLevelAsInt(String transLevelStr)
        {
            int theTransLevel = 0;
            if (transLevelStr == null)
            {
                return theTransLevel;
            }

            if (transLevelStr == "0 %")
            {
                theTransLevel = 0;
            }
            else if (transLevelStr == "20 %")
            {
                theTransLevel = 1;
            }
            else if (transLevelStr == "40 %")
            {
                theTransLevel = 2;
            }
            else if (transLevelStr == "60 %")
            {
                theTransLevel = 3;
            }
            else if (transLevelStr == "80 %")
            {
                theTransLevel = 4;
            }

            return theTransLevel;
        }

        /// <summary>
        /// Turns a data type string into its code by position in _dataTypes. A null or unknown
        /// string gives 0 (ANY); for example "INT" gives 2.
        /// </summary>
        int getDataTypeAsInt(String dataTypeStr)
        {
            int theDataType = 0;
            if (dataTypeStr == null)
            {
                return theDataType;
            }

            if (dataTypeStr == "ANY")
            {
                theDataType = 0;
            }
            else if (dataTypeStr == "BOOL")
            {
                theDataType = 1;
            }
            else if (dataTypeStr == "INT")
            {
                theDataType = 2;
            }
            else if (dataTypeStr == "FLOAT")
            {
                theDataType = 3;
            }
            else if (dataTypeStr == "STRING")
            {
                theDataType = 4;
            }

            return theDataType;
        }

        /// <summary>
        /// Turns an operator string into its code by position in _operatorTypes. A null or unknown
        /// string gives 0 (ANY); for example "BEGINS_WITH" gives 5.
        /// </summary>
        int getOperatorTypeAsInt(String operatorTypeStr)
        {
            int theOperatorType = 0;
            if (operatorTypeStr == null)
            {
                return theOperatorType;
            }

            if (operatorTypeStr == "ANY")
            {
                theOperatorType = 0;
            }
            else if (operatorTypeStr == "EQUAL_TO")
            {
                theOperatorType = 1;
            }
            else if (operatorTypeStr == "NOT_EQUAL_TO")
            {
                theOperatorType = 2;
            }
            else if (operatorTypeStr == "LESS_THAN")
            {
                theOperatorType = 3;
            }
            else if (operatorTypeStr == "GREATER_THAN")
            {
                theOperatorType = 4;
            }
            else if (operatorTypeStr == "BEGINS_WITH")
            {
                theOperatorType = 5;
            }
            else if (operatorTypeStr == "CONTAINS")
            {
                theOperatorType = 6;
            }

            return theOperatorType;
        }

        /// <summary>
        /// Unlike the other converters, the fallback for a null or unknown string is 2 (SET_COLOR),
        /// not 0. For example "SHOW" gives 1.
        /// </summary>
        int getActionTypeAsInt(String actionTypeStr)
        {
            int theActionType = 2;
            if (actionTypeStr == null)
            {
                return theActionType;
            }

            if (actionTypeStr == "HIDE")
            {
                theActionType = 0;
            }
            else if (actionTypeStr == "SHOW")
            {
                theActionType = 1;
            }
            else if (actionTypeStr == "SET_COLOR")
            {
                theActionType = 2;
            }
            else if (actionTypeStr == "SET_TRANSPARENT")
            {
                theActionType = 3;
            }

            return theActionType;
        }

        /// <summary>
        /// setMaterial takes every material value at once, so the object's current transparency
        /// level and reflection flag are read back and passed unchanged; only R, G and B change. A
        /// missing object is ignored.
        /// </summary>
        void setObjectColor(int objectNumber, float R, float G, float B)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            int theTransparencyLevel = theColorCodingObject.getTransparencyLevel();
            bool useReflection = theColorCodingObject.getUseReflection();
            theColorCodingObject.setMaterial(R, G, B, theTransparencyLevel, useReflection);
        }

        /// <summary>
        /// Counterpart of setObjectColor: keeps the RGB from getColor, whose _X, _Y and _Z are used
        /// as R, G and B, plus the reflection flag, and changes only the transparency level. If
        /// there is no object or no color, nothing changes.
        /// </summary>
        void setObjectTransparencyLevel(int objectNumber, int transparencyLevel)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            SimpleVec3DotNET theColor = theColorCodingObject.getColor();
            if (theColor == null)
            {
                return;
            }

            bool useReflection = theColorCodingObject.getUseReflection();

            float R = theColor._X;
            float G = theColor._Y;
            float B = theColor._Z;
            theColorCodingObject.setMaterial(R, G, B, transparencyLevel, useReflection);
        }

        /// <summary>
        /// This and the other field setters use the row index as the object index. A null string or
        /// missing object makes them return without change.
        /// </summary>
        void setElementType(int objectNumber, String elementTypeStr)
        {
            if (elementTypeStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setElementType(elementTypeStr);
        }

        void setPropSetName(int objectNumber, String propSetNameStr)
        {
            if (propSetNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setPropSetName(propSetNameStr);
        }

        void setPropName(int objectNumber, String propNameStr)
        {
            if (propNameStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setPropName(propNameStr);
        }

        /// <summary>
        /// The integer code is passed on unchecked; callers get it from the getXAsInt helpers,
        /// which only return codes in range.
        /// </summary>
        void setDataType(int objectNumber, int dataType)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setDataTypeAsInt(dataType);
        }

        void setOperatorType(int objectNumber, int operatorType)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setOperatorTypeAsInt(operatorType);
        }

        void setActionType(int objectNumber, int actionType)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setActionTypeAsInt(actionType);
        }

        void setReferenceValueString(int objectNumber, String refValueStr)
        {
            if (refValueStr == null)
            {
                return;
            }

            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setReferenceValueString(refValueStr);
        }

        void setReferenceValueBool(int objectNumber, bool refValue)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setReferenceValueBool(refValue);
        }

        void setReferenceValueInt(int objectNumber, int refValue)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setReferenceValueInt(refValue);
        }

        void setReferenceValueFloat(int objectNumber, float refValue)
        {
            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            theColorCodingObject.setReferenceValueFloat(refValue);
        }

        /// <summary>
        /// Acts on the manager's set at setNumber, not on this dialog's set.
        /// </summary>
        void enableColorCodingSet(int setNumber, bool enable)
        {
            _colorCodingManagerDotNET.getColorCodingSetAt(setNumber).setEnabled(enable);
        }

        /// <summary>
        /// Unlike enableColorCodingSet, this also applies the manager so the scene updates at once.
        /// </summary>
        void activateColorCodingSet(int setNumber, bool activate)
        {
            _colorCodingManagerDotNET.getColorCodingSetAt(setNumber).setActive(activate);
            _colorCodingManagerDotNET.apply();
        }

        /// <summary>
        /// Builds one grid row per object, in object order. Each row's codes are turned back into
        /// display strings by indexing the arrays above, so any code outside an array's bounds
        /// throws IndexOutOfRangeException.
        /// </summary>
        void populateGridView()
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int numColorCodingObjects = _colorCodingSetDotNET.getNumberOfColorCodingObjects();
            for (int ii = 0; ii < numColorCodingObjects; ii++)
            {
                ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(ii);
                if (theColorCodingObject == null)
                {
                    continue;
                }

                SimpleVec3DotNET theColor = theColorCodingObject.getColor();

                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dataGridView1);

                // A fresh flat-style button cell replaces the column's default cell, because with
                // flat style the cell's BackColor is what is drawn. It shows the object's color.
                DataGridViewButtonCell buttonColorCell = new DataGridViewButtonCell();
                buttonColorCell.FlatStyle = FlatStyle.Flat;
                // Color components run from 0 to 1 and are scaled to bytes with truncation, so
                // (1.0, 0.5, 0.0) gives (255, 127, 0). A component above 1 gives a value over 255,
                // and Color.FromArgb then throws ArgumentException.
                buttonColorCell.Style.BackColor = Color.FromArgb(
                    (int)(theColor._X * 255), (int)(theColor._Y * 255), (int)(theColor._Z * 255));

                row.Cells[0].Value = theColorCodingObject.getElementType();
                row.Cells[1].Value = theColorCodingObject.getPropSetName();
                row.Cells[2].Value = theColorCodingObject.getPropName();

                int dataTypeInt = theColorCodingObject.getDataTypeAsInt();
                row.Cells[3].Value = _dataTypes[theColorCodingObject.getDataTypeAsInt()];

                int operatorTypeInt = theColorCodingObject.getOperatorTypeAsInt();
                row.Cells[4].Value = _operatorTypes[operatorTypeInt];

                // The reference cell's text depends on the data type: BOOL shows lowercase "true"
                // or "false", INT and FLOAT use ToString under the current culture, and ANY and
                // STRING show the string value.
                if (dataTypeInt == 0)// "ANY")
                {
                    row.Cells[5].Value = theColorCodingObject.getReferenceValueString();
                }
                else if (dataTypeInt == 1)//"BOOL")
                {
                    bool boolVal = theColorCodingObject.getReferenceValueBool();
                    if (boolVal)
                    {
                        row.Cells[5].Value = "true";
                    }
                    else
                    {
                        row.Cells[5].Value = "false";
                    }
                }
                else if (dataTypeInt == 2)//"INT")
                {
                    int iVal = theColorCodingObject.getReferenceValueInt();
                    row.Cells[5].Value = iVal.ToString();
                }
                else if (dataTypeInt == 3)//"FLOAT")
                {
                    float fVal = theColorCodingObject.getReferenceValueFloat();
                    row.Cells[5].Value = fVal.ToString();
                }
                else if (dataTypeInt == 4)//"STRING")
                {
                    row.Cells[5].Value = theColorCodingObject.getReferenceValueString();
                }
                else
                {
                    row.Cells[5].Value = "UNKNOWN";
                }

                int actionTypeInt = theColorCodingObject.getActionTypeAsInt();
                row.Cells[6].Value = _actionTypes[actionTypeInt];

                // The whole cell is replaced, not just its value, so the flat button style and
                // color from above take effect.
                row.Cells[7] = buttonColorCell;

                row.Cells[8].Value = _transparencyLevels[theColorCodingObject.getTransparencyLevel()];

                dataGridView1.Rows.Add(row);
            }
        }

        /// <summary>
        /// Asks the set to create an object, which returns its index or a negative number on
        /// failure, then appends a row built the same way as in populateGridView. The row is
        /// appended at the end, so it lines up only when the returned index equals the current row
        /// count.
        /// </summary>
        void AddRow_Button_Click(System.Object sender, System.EventArgs e)
        {
            if (_colorCodingSetDotNET == null)
            {
                return;
            }

            int objectNumber = _colorCodingSetDotNET.createAndAddNewColorCodingObject();
            if (objectNumber < 0)
            {
                return;
            }

            ColorCodingObjectDotNET theColorCodingObject = _colorCodingSetDotNET.getColorCodingObjectAt(objectNumber);
            if (theColorCodingObject == null)
            {
                return;
            }

            SimpleVec3DotNET theColor = theColorCodingObject.getColor();

            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(dataGridView1);

            DataGridViewButtonCell buttonColorCell = new DataGridViewButtonCell();
            buttonColorCell.FlatStyle = FlatStyle.Flat;
            buttonColorCell.Style.BackColor = Color.FromArgb(
                (int)(theColor._X * 255), (int)(theColor._Y * 255), (int)(theColor._Z * 255));

            row.Cells[0].Value = theColorCodingObject.getElementType();
            row.Cells[1].Value = theColorCodingObject.getPropSetName();
            row.Cells[2].Value = theColorCodingObject.getPropName();

            int dataTypeInt = theColorCodingObject.getDataTypeAsInt();
            row.Cells[3].Value = _dataTypes[theColorCodingObject.getDataTypeAsInt()];

            int operatorTypeInt = theColorCodingObject.getOperatorTypeAsInt();
            row.Cells[4].Value = _operatorTypes[operatorTypeInt];

            if (dataTypeInt == 0)// "ANY")
            {
                row.Cells[5].Value = theColorCodingObject.getReferenceValueString();
            }
            else if (dataTypeInt == 1)//"BOOL")
            {
                bool boolVal = theColorCodingObject.getReferenceValueBool();
                if (boolVal)
                {
                    row.Cells[5].Value = "true";
                }
                else
                {
                    row.Cells[5].Value = "false";
                }
            }
            else if (dataTypeInt == 2)//"INT")
            {
                int iVal = theColorCodingObject.getReferenceValueInt();
                row.Cells[5].Value = iVal.ToString();
            }
            else if (dataTypeInt == 3)//"FLOAT")
            {
                float fVal = theColorCodingObject.getReferenceValueFloat();
                row.Cells[5].Value = fVal.ToString();
            }
            else if (dataTypeInt == 4)//"STRING")
            {
                row.Cells[5].Value = theColorCodingObject.getReferenceValueString();
            }
            else
            {
                row.Cells[5].Value = "UNKNOWN";
            }

            int actionTypeInt = theColorCodingObject.getActionTypeAsInt();
            row.Cells[6].Value = _actionTypes[actionTypeInt];

            row.Cells[7] = buttonColorCell;

            row.Cells[8].Value = _transparencyLevels[theColorCodingObject.getTransparencyLevel()];

            dataGridView1.Rows.Add(row);
        }

        /// <summary>
        /// For the combo columns 3, 4, 6 and 8 (data type, operator, action, transparency), a
        /// choice is committed right away, so CellParsing updates the object while the cell is
        /// still current. Text columns commit only when editing ends.
        /// </summary>
        void dataGridView1_CurrentCellDirtyStateChanged(
            System.Object sender, System.EventArgs e)
        {
            int col = 0;
            col = dataGridView1.CurrentCell.ColumnIndex;
            if (col == 3 || col == 4 || col == 6 || col == 8)
            {
                if (dataGridView1.IsCurrentCellDirty)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        void CellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Called on each committed edit. It reads EditedFormattedValue, the text in the editor,
        /// since the cell's Value is not yet updated. e.Value is never changed, so the grid keeps
        /// the text as typed. Column 7, the color button, is handled by CellContentClick_Color
        /// instead.
        /// </summary>
        void CellEndEditDone(object sender, DataGridViewCellParsingEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;

            if ((e.ColumnIndex == 0) && (e.RowIndex >= 0)) //element type
            {
                setElementType(e.RowIndex, gridView[0, e.RowIndex].EditedFormattedValue.ToString());
            }
            else if ((e.ColumnIndex == 1) && (e.RowIndex >= 0)) //prop. set
            {
                setPropSetName(e.RowIndex, gridView[1, e.RowIndex].EditedFormattedValue.ToString());
            }
            else if ((e.ColumnIndex == 2) && (e.RowIndex >= 0)) //prop.
            {
                setPropName(e.RowIndex, gridView[2, e.RowIndex].EditedFormattedValue.ToString());
            }
            else if ((e.ColumnIndex == 3) && (e.RowIndex >= 0)) //datatype
            {
                String dataTypeStr = gridView[3, e.RowIndex].EditedFormattedValue.ToString();
                int dataTypeInt = getDataTypeAsInt(dataTypeStr);

                setDataType(e.RowIndex, dataTypeInt);
            }
            else if ((e.ColumnIndex == 4) && (e.RowIndex >= 0)) //operator
            {
                String operatorTypeStr = gridView[4, e.RowIndex].EditedFormattedValue.ToString();
                int operatorTypeInt = getOperatorTypeAsInt(operatorTypeStr);

                setOperatorType(e.RowIndex, operatorTypeInt);
            }
            else if ((e.ColumnIndex == 5) && (e.RowIndex >= 0)) //reference
            {
                // The reference text is read as the object's current data type, not the grid's
                // data type text. The two stay in step because data type changes are committed at
                // once.
                ColorCodingObjectDotNET theCCObj = _colorCodingSetDotNET.getColorCodingObjectAt(e.RowIndex);
                if (theCCObj == null)
                {
                    return;
                }

                int dataTypeInt = theCCObj.getDataTypeAsInt();

                if (dataTypeInt == 0)// "ANY")
                {
                    setReferenceValueString(e.RowIndex, gridView[5, e.RowIndex].EditedFormattedValue.ToString());
                }
                else if (dataTypeInt == 1)//"BOOL")
                {
                    // Only these spellings are accepted. Any other text, such as "yes", leaves the
                    // object's value unchanged while the grid still shows the typed text.
                    String valStr = gridView[5, e.RowIndex].EditedFormattedValue.ToString();
                    if (valStr == "true" ||
                        valStr == "True"  ||
                        valStr == "1" ||
                        valStr == "T" ||
                        valStr == "t")
                    {
                        setReferenceValueBool(e.RowIndex, true);
                    }
                    else if (valStr == "false" ||
                        valStr == "False" ||
                        valStr == "0" ||
                        valStr == "F" ||
                        valStr == "f")
                    {
                        setReferenceValueBool(e.RowIndex, false);
                    }
                }
                else if (dataTypeInt == 2)//"INT")
                {
                    // The text from before the edit comes from Value, which has not changed yet.
                    // Value.ToString() needs a non-null cell value.
                    String oldRefValue =
                        gridView[5, e.RowIndex].Value.ToString();
                    int valInt;
                    if (!Int32.TryParse(gridView[5, e.RowIndex].EditedFormattedValue.ToString(),
                                        out valInt))
                    {
                        // On a parse failure the cell and its old text are stored, and CancelEdit
                        // drops the editor's text. The stored text is written back when the next
                        // edit begins, in CellBeginEditHandler.
                        MessageBox.Show("Must enter numeric value!");
                        _theErrorCell = gridView[5, e.RowIndex];
                        _weHaveErrorInCell = true;
                        _theErrorCellOldValue = oldRefValue;
                        gridView.CancelEdit();
                    }
                    else
                    {
                        _weHaveErrorInCell = false;
                        setReferenceValueInt(e.RowIndex, valInt);
                    }
                }
                else if (dataTypeInt == 3)//"FLOAT")
                {
                    String oldRefValue =
                        gridView[5, e.RowIndex].Value.ToString();
                    float valFloat;
                    // float.TryParse uses the current culture, so in a culture with a comma
                    // decimal separator "1,5" is read as 1.5. populateGridView formats with the
                    // same culture, so its text parses back.
                    if (!float.TryParse(gridView[5, e.RowIndex].EditedFormattedValue.ToString(),
                                        out valFloat))
                    {
                        MessageBox.Show("Must enter numeric value!");
                        _theErrorCell = gridView[5, e.RowIndex];
                        _weHaveErrorInCell = true;
                        _theErrorCellOldValue = oldRefValue;
                        gridView.CancelEdit();
                    }
                    else
                    {
                        _weHaveErrorInCell = false;
                        setReferenceValueFloat(e.RowIndex, valFloat);
                    }
                }
                else if (dataTypeInt == 4)//"STRING")
                {
                    setReferenceValueString(e.RowIndex, gridView[5, e.RowIndex].EditedFormattedValue.ToString());
                }
            }
            else if ((e.ColumnIndex == 6) && (e.RowIndex >= 0)) //action
            {
                String actiontypeStr = gridView[6, e.RowIndex].EditedFormattedValue.ToString();
                int actiontypeInt = getActionTypeAsInt(actiontypeStr);

                setActionType(e.RowIndex, actiontypeInt);
            }
            else if ((e.ColumnIndex == 8) && (e.RowIndex >= 0)) //transparency
            {
                // "80 %" becomes 4, which replaces only the transparency level and keeps the
                // color.
                String transparencyLevelStr = gridView[8, e.RowIndex].EditedFormattedValue.ToString();
                int transparencyLevelInt = getTransparencyLevelAsInt(transparencyLevelStr);

                setObjectTransparencyLevel(e.RowIndex, transparencyLevelInt);
            }
        }

        /// <summary>
        /// If the last numeric reference edit failed, writes the stored old text back into that
        /// cell when any edit begins, then clears the stored state. The flag is cleared first, so
        /// each failure is restored at most once.
        /// </summary>
        void CellBeginEditHandler(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (_weHaveErrorInCell)
            {
                _weHaveErrorInCell = false;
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

                _theErrorCellOldValue = null;
                _theErrorCell = null;
            }
        }

        /// <summary>
        /// For a click in the color button column, opens a ColorDialog. On OK the button's back
        /// color is set and the byte components are scaled to 0 to 1 for the object; for example R
        /// = 128 becomes about 0.502. Cancel changes nothing.
        /// </summary>
        void CellContentClick_Color(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;

            int buttonColumnIndex = 7;
            if ((e.ColumnIndex == buttonColumnIndex) && (e.RowIndex >= 0))
            {
                ColorDialog colorDialog = new ColorDialog();
                colorDialog.AllowFullOpen = true;
                DialogResult result = colorDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    gridView[buttonColumnIndex, e.RowIndex].Style.BackColor = colorDialog.Color;

                    float fR = colorDialog.Color.R;
                    float fG = colorDialog.Color.G;
                    float fB = colorDialog.Color.B;
                    float R = fR / 255.0f;
                    float G = fG / 255.0f;
                    float B = fB / 255.0f;

                    setObjectColor(e.RowIndex, R, G, B);
                }
            }
        }

        /// <summary>
        /// Treats columns 0 and 1 of a row as the enabled and active flags of the manager's set at
        /// that row index. A null flag counts as false and is stored as false. Disabling greys the
        /// row and clears active, calling activateColorCodingSet(false) only if active was true.
        /// Changing active does nothing while the row is disabled.
        /// </summary>
        void CellContentClick_Enable(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;

            int buttonColumnIndexEnabled = 0;
            int buttonColumnIndexActive = 1;

            if ((e.ColumnIndex == buttonColumnIndexEnabled) && (e.RowIndex >= 0))
            {
                bool currentValue = false;
                if (gridView[buttonColumnIndexEnabled, e.RowIndex].Value == null)
                {
                    gridView[buttonColumnIndexEnabled, e.RowIndex].Value = false;
                }
                else
                {
                    if ((bool)gridView[buttonColumnIndexEnabled, e.RowIndex].Value == true)
                    {
                        currentValue = true;
                    }
                }
                gridView[buttonColumnIndexEnabled, e.RowIndex].Value = !currentValue;
                bool thisValueEnabled = !currentValue;

                for (int ii = 0; ii < dataGridView1.Columns.Count; ii++)
                {
                    if (thisValueEnabled)
                    {
                        gridView[ii, e.RowIndex].Style.BackColor = _enabledColor;
                        enableColorCodingSet(e.RowIndex, true);
                    }
                    else
                    {
                        gridView[ii, e.RowIndex].Style.BackColor = Color.LightGray;
                        enableColorCodingSet(e.RowIndex, false);
                    }
                }

                if (thisValueEnabled == false)
                {
                    bool lastState = false;
                    if (gridView[buttonColumnIndexActive, e.RowIndex].Value != null)
                    {
                        if ((bool)gridView[buttonColumnIndexActive, e.RowIndex].Value)
                        {
                            lastState = true;
                        }
                    }
                    gridView[buttonColumnIndexActive, e.RowIndex].Value = false;
                    if (lastState)
                    {
                        activateColorCodingSet(e.RowIndex, false);
                    }
                }
            }
            else if ((e.ColumnIndex == buttonColumnIndexActive) && (e.RowIndex >= 0))
            {
                bool currentValueEnabled = false;
                if (gridView[buttonColumnIndexEnabled, e.RowIndex].Value == null)
                {
                    gridView[buttonColumnIndexEnabled, e.RowIndex].Value = false;
                }
                else
                {
                    if ((bool)gridView[buttonColumnIndexEnabled, e.RowIndex].Value == true)
                    {
                        currentValueEnabled = true;
                    }
                }
                if (currentValueEnabled == false)
                {
                    return;
                }

                bool currentValueActive = false;
                if (gridView[buttonColumnIndexActive, e.RowIndex].Value == null)
                {
                    gridView[buttonColumnIndexActive, e.RowIndex].Value = false;
                }
                else
                {
                    if ((bool)gridView[buttonColumnIndexActive, e.RowIndex].Value == true)
                    {
                        currentValueActive = true;
                    }
                }

                gridView[buttonColumnIndexActive, e.RowIndex].Value = !currentValueActive;

                bool thisValue = !currentValueActive;

                activateColorCodingSet(e.RowIndex, thisValue);
            }
        }

        /// <summary>
        /// A title-bar close and a call to Close both report UserClosing. They copy the reference
        /// text, since the box's Leave may not have fired, then save this set's file and apply.
        /// Other close reasons skip saving.
        /// </summary>
        private void ColorCodingSetDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _colorCodingSetDotNET.setLinkNameReferenceValue(textBox_LinkNameReference.Text);
                _colorCodingManagerDotNET.saveColorCodingSetFileAt(_colorCodingSetIndex);
                _colorCodingManagerDotNET.apply();
            }
        }
    }
}
