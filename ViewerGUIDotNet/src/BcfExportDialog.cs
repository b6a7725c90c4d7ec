/*
 * Lets the user pick one BCF session from a combo box, see the viewpoints of that session's
 * markups as owner-drawn tiles, and save the session as a .bcf file. The combo box lists sessions
 * newest first, so its index is reversed: _currentSessionIdx = _maxSessionIdx -
 * _currentSessionIdxRev. buildList reads only _currentSessionIdx, so that index must be set before
 * it runs. The constructor, SessionSelectionChanged and rebuildEverything all set the two indexes
 * and then fill the list. removeItemAt deletes a markup in the session and refills the list from
 * what remains, and the resize handlers re-add the same items so each tile is measured again for
 * the new width.
 */
using daltaRio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ViewerGUIDotNet;


namespace ViewerGUIDotNet
{
    public class BcfExportDialog : System.Windows.Forms.Form
    {
        private bool hasResizeBegin;
        private System.Windows.Forms.ComboBox comboBox_BcfSession;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_ExportSession;
        private SceneHandlerDotNET _sceneHandlerDotNET;
        private bool hasGotInitialSelection = false;
        private ViewpointBase currentlySelectedViewpoint;
        /// <summary>
        /// The yellow pen frames the tile under the mouse, and the Arial 16 font draws that tile's
        /// X in planetListBox_DrawItem; these objects live as long as the form.
        /// </summary>
        private Pen _yellowPen = new Pen(System.Drawing.Color.Yellow, 3.0f);
        private Pen _whitePen = new Pen(System.Drawing.Color.White, 5.0f);
        private Font _xFont = new Font("Arial", 16);
        /// <summary>
        /// Set by Form1_Resize for both the minimized and the maximized state, so the next return
        /// to Normal runs the TransparencyKey step once; Form1_ResizeEnd also clears it.
        /// </summary>
        private bool _isMinimized = false;
        private bool _MouseIsDown = false;
        private bool _SkipSelIndexChangedEvt = false;
        private bool _isManuallySettingIndex = false;
        private const int ItemHeight = 200;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox viewpointsListBox;

        private int _oldWidth = -1;
        private int _oldHeight = -1;
        private int _newWidth = -1;
        private int _newHeight = -1;

        /// <summary>
        /// Index of the tile under the mouse, or -1; planetListBox_DrawItem draws the yellow frame
        /// and the X only on the tile whose index equals it.
        /// </summary>
        private int _MouseIndex = -1;
        private int _MouseIndexOld = -1;

        /// <summary>
        /// Index of the tile whose X box the mouse is over, or -1; its box is filled dark red only
        /// when it also equals _MouseIndex.
        /// </summary>
        private int _HoverXIndex = -1;

        private int _ownSelIndex = -1;

        /// <summary>
        /// Both are reset to -1 by removeItemAt, rebuildEverything and clearEverything whenever the
        /// list contents are replaced.
        /// </summary>
        private int _indexOnDown = -1;
        private int _indexOnDownDelete = -1;

        private int _currentSessionIdx = -1;    // 0 -> oldest
        private int _currentSessionIdxRev = -1; // 0 -> newest
        /// <summary>
        /// Highest session index, that is the session count minus one, read when the combo box is
        /// filled; it is -1 after clearEverything or when the manager has no sessions.
        /// </summary>
        private int _maxSessionIdx = -1;

        #region BUILDER METHODS =========================================================

        public BcfExportDialog(SceneHandlerDotNET theSceneHandler)
        {
            _sceneHandlerDotNET = theSceneHandler;
            InitializeComponent();
            SuspendLayout();

            // Called before getNumberOfSessions, so the count is taken after it; the returned
            // session itself is not used here.
            BcfManagerDotNET theBcfManager = _sceneHandlerDotNET.getBcfManager();
            BcfSessionDotNET theCurrentlyActiveSession = theBcfManager.getOrCreateCurrentSession();

            _maxSessionIdx = theBcfManager.getNumberOfSessions() - 1;

            comboBox_BcfSession.Items.Clear();

            // Walks from the highest index down to 0, so combo entry 0 is session _maxSessionIdx
            // and is the one labelled active. With 3 sessions, entry 0 is session 2 (active),
            // entry 1 is session 1 and entry 2 is session 0.
            for (int i = _maxSessionIdx; i > -1; i--)
            {
                if (i == _maxSessionIdx)
                {
                    // Active session:
                    comboBox_BcfSession.Items.Add(theBcfManager.getSessionAt(i).getSessionStartDateTime() + " (active)");
                }
                else
                {
                    // 'Inactive' sessions (sessions that have been created in the past, but not in the current application instance):
                    comboBox_BcfSession.Items.Add(theBcfManager.getSessionAt(i).getSessionStartDateTime());
                }
            }

            _currentSessionIdxRev = 0; // When creating the dialog, default to showing current session (which is 'Active')
            comboBox_BcfSession.SelectedIndex = _currentSessionIdxRev; // The event handler is not attached yet, so the list is built below

            // Turns the reversed combo index back into a session index: with three sessions, 2 - 0
            // = 2.
            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;

            ResumeLayout(false);
            PerformLayout();

            buildList();

            // Attached only after the first fill, so every later choice by the user rebuilds the
            // list through SessionSelectionChanged.
            comboBox_BcfSession.SelectedIndexChanged += new EventHandler(this.SessionSelectionChanged);
            button_ExportSession.Click += new EventHandler(this.ExportSessionButton_Click);

            this.ResizeBegin += new EventHandler(this.Form1_ResizeBegin);
            this.ResizeEnd += new EventHandler(this.Form1_ResizeEnd);
            this.Resize += new EventHandler(this.Form1_Resize);

        } // -- end of BcfExportDialog()
        #endregion BUILDER METHODS ======================================================
        public void onEngineEvent(string eventTypeStr)
        {
        } // -- end of onEngineEvent()

        protected override CreateParams CreateParams // Turns on composited (double buffered) painting for the whole form
        {
            get
            {
                CreateParams cp = base.CreateParams;

                cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED // This will / or at least should turn DOUBLEBUFFERED on on all levels
                cp.ExStyle &= ~0x00000020; // Make sure WS_EX_TRANSPARENT flag is turned off

                return cp;
            }
        }

        /// <summary>
        /// Treats minimized and maximized alike. Either one sets the flag, so a later return to
        /// Normal toggles TransparencyKey once and clears the flag.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized
                || this.WindowState == FormWindowState.Maximized)
            {
                this._isMinimized = true;
            }
            else if (this.WindowState == FormWindowState.Normal && this._isMinimized)
            {
                // Restored:
                this.TransparencyKey = Color.White;
                // The key ends at Empty, so no color stays transparent after the toggle;
                // Form1_ResizeEnd uses the same pair.
                this.TransparencyKey = Color.Empty;

                this._isMinimized = false;
            }
        }

        void Form1_ResizeBegin(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs when a user drag-resize ends. It toggles TransparencyKey, then re-adds the items so
        /// the list measures every tile again for its new width.
        /// </summary>
        void Form1_ResizeEnd(object sender, EventArgs e)
        {
            // Workaround for refresh reaction:
            TransparencyKey = Color.White;
            TransparencyKey = Color.Empty;

            rebuildListAfterResize();

            this._isMinimized = false;
        }

        /// <summary>
        /// Disposes the form directly instead of calling Close; Dispose below also releases the
        /// components container.
        /// </summary>
        public void closeManually() // Used when dialog is called from main window (main window's Close X-button is used)
        {
            Dispose(true);
        }

        #region ViewpointBase list UPDATE METHODS ========================
        /// <summary>
        /// Deletes the markup at pos from the selected session and refills the list from the
        /// markups that remain. It returns without any change when pos is past the end of the list,
        /// when the session index is out of range, or when the session is null.
        /// </summary>
        private void removeItemAt(int pos)
        {
            if (pos >= viewpointsListBox.Items.Count)
            {
                return;
            }

            BcfManagerDotNET theBcfManager = _sceneHandlerDotNET.getBcfManager();

            if (_currentSessionIdx < 0 || (_currentSessionIdx >= theBcfManager.getNumberOfSessions()))
            {
                return;
            }

            BcfSessionDotNET theCurrentBcfSession = theBcfManager.getSessionAt(_currentSessionIdx);
            if (theCurrentBcfSession == null)
            {
                return;
            }

            viewpointsListBox.BeginUpdate();
            // The list is cleared before the deletion, so no tile for the removed markup stays in
            // the list while the session changes.
            viewpointsListBox.Items.Clear();

            _indexOnDownDelete = -1;
            _indexOnDown = -1;

            theCurrentBcfSession.removeAndDeleteMarkupAt(pos);

            for (int i = 0; i < theCurrentBcfSession.getNumberOfMarkups(); i++) // Update the list in the dialog to match the current (new) state of the session's markups
            {
                BcfMarkupDotNET theMarkup = theCurrentBcfSession.getMarkupAt(i);

                if (theMarkup != null)
                {
                    ViewpointBase ni = new ViewpointBase();
                    ni.setViewpoint(theMarkup.getViewpoint());
                    viewpointsListBox.Items.Add(ni);
                }
            }

            viewpointsListBox.EndUpdate();
        }

        /// <summary>
        /// Copies every item out, clears the list and adds the same objects back in the same order.
        /// With DrawMode OwnerDrawVariable each add raises MeasureItem again, so the tile heights
        /// follow the new width.
        /// </summary>
        private void rebuildListAfterResize()
        {
            // Workaround for layout loading wrong icon when item is selected on resize...
            viewpointsListBox.BeginUpdate();

            // A separate copy is needed because Items is cleared before the objects are added
            // back.
            ICollection<object> itemArray = new System.Collections.ObjectModel.Collection<object>();

            foreach (object obj in viewpointsListBox.Items)
            {
                itemArray.Add(obj);
            }

            viewpointsListBox.Items.Clear();

            foreach (object obj2 in itemArray)
            {
                viewpointsListBox.Items.Add(obj2);
            }

            itemArray.Clear();

            viewpointsListBox.EndUpdate();
        }

        /// <summary>
        /// Exports the session picked in the combo box. With zero markups it only shows a message.
        /// Otherwise a save dialog asks for a path, and saveSessionAsBcfZip runs only when the user
        /// confirms with OK.
        /// </summary>
        private void ExportSessionButton_Click(object sender, EventArgs e)
        {
            BcfSessionDotNET theBcfSession = _sceneHandlerDotNET.getBcfManager().getSessionAt(_currentSessionIdx);
            if (theBcfSession.getNumberOfMarkups() < 1)
            {
                MessageBox.Show("No issues/markups has been created in this session!");
                return;
            }

            bool hasGotName = false;

            string destPath;
            // This value is never passed on, because the save call only runs when hasGotName is
            // true.
            destPath = "NOTHING";

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "BCF files (*.bcf)|*.bcf";
            saveFileDialog1.AddExtension = true; // will add .bcf to end of filename, if it does not exist

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                hasGotName = true;
                destPath = saveFileDialog1.FileName;
            }

            if (hasGotName == true)
            {
                theBcfSession.saveSessionAsBcfZip(destPath);
            }

        }

        /// <summary>
        /// Maps the chosen combo entry to a session index and rebuilds the list. With 4 sessions,
        /// entry 3 (the oldest) gives 3 - 3 = 0.
        /// </summary>
        private void SessionSelectionChanged(object sender, EventArgs e)
        {
            _currentSessionIdxRev = this.comboBox_BcfSession.SelectedIndex;
            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;

            buildList();
        }

        /// <summary>
        /// Resets every index to -1, then refills the combo box and the list from the manager's
        /// current sessions with the newest selected, in the same order as the constructor.
        /// </summary>
        private void rebuildEverything()
        {
            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            viewpointsListBox.EndUpdate();

            _ownSelIndex = -1;
            _indexOnDown = -1;
            _indexOnDownDelete = -1;

            _currentSessionIdx = -1;    // 0 -> oldest
            _currentSessionIdxRev = -1; // 0 -> newest
            _maxSessionIdx = -1;

            comboBox_BcfSession.BeginUpdate();
            comboBox_BcfSession.Items.Clear();

            BcfManagerDotNET theBcfManager = _sceneHandlerDotNET.getBcfManager();
            BcfSessionDotNET theCurrentlyActiveSession = theBcfManager.getOrCreateCurrentSession();

            _maxSessionIdx = theBcfManager.getNumberOfSessions() - 1;

            for (int i = _maxSessionIdx; i > -1; i--)
            {
                if (i == _maxSessionIdx)
                {
                    // Active session:
                    comboBox_BcfSession.Items.Add(theBcfManager.getSessionAt(i).getSessionStartDateTime() + " (active)");
                }
                else
                {
                    // 'Inactive' sessions (sessions that have been created in the past, but not in the current application instance):
                    comboBox_BcfSession.Items.Add(theBcfManager.getSessionAt(i).getSessionStartDateTime());
                }
            }

            _currentSessionIdxRev = 0; // Default to showing current session (which is 'Active')
            comboBox_BcfSession.SelectedIndex = _currentSessionIdxRev; // This will cause the list to be recreated (see the event handler)

            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;

            comboBox_BcfSession.EndUpdate();

            buildList();
        }

        /// <summary>
        /// Empties both controls and sets every index to -1 without reading the manager. Until the
        /// indexes are set again, buildList stops at its range check and leaves the list empty.
        /// </summary>
        private void clearEverything()
        {
            comboBox_BcfSession.Items.Clear();

            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            viewpointsListBox.EndUpdate();

            _ownSelIndex = -1;
            _indexOnDown = -1;
            _indexOnDownDelete = -1;

            _currentSessionIdx = -1;    // 0 -> oldest
            _currentSessionIdxRev = -1; // 0 -> newest
            _maxSessionIdx = -1;
        }

        /// <summary>
        /// Fills the list with one ViewpointBase tile per non-null markup of session
        /// _currentSessionIdx, in markup order. Each early return still calls EndUpdate to balance
        /// the BeginUpdate, and the list is already cleared by then. So a null manager, an index
        /// out of range or a null session all leave the list empty.
        /// </summary>
        private void buildList()
        {
            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();

            _sceneHandlerDotNET.getDatabase();

            BcfManagerDotNET theBcfManager = _sceneHandlerDotNET.getBcfManager();
            if (theBcfManager == null)
            {
                _sceneHandlerDotNET.printConsoleStr("buildList(): theBcfManager == null");
                
                viewpointsListBox.EndUpdate();
                return;
            }

            if (_currentSessionIdx < 0 || (_currentSessionIdx >= theBcfManager.getNumberOfSessions()))
            {
                viewpointsListBox.EndUpdate();
                return; // Takes care of the dialog being created without any session selected in the combobox
            }

            BcfSessionDotNET theCurrentBcfSession = theBcfManager.getSessionAt(_currentSessionIdx);
            if (theCurrentBcfSession == null)
            {
                viewpointsListBox.EndUpdate();
                return;
            }

            for (int i = 0; i < theCurrentBcfSession.getNumberOfMarkups(); i++)
            {
                BcfMarkupDotNET theMarkup = theCurrentBcfSession.getMarkupAt(i);

                // Null markups get no tile, so after a skipped markup, tile index i and markup
                // index i differ.
                if (theMarkup != null)
                {
                    ViewpointBase ni = new ViewpointBase();
                    ni.setViewpoint(theMarkup.getViewpoint());
                    viewpointsListBox.Items.Add(ni);
                }
            }

            viewpointsListBox.EndUpdate();
        }

        #region EVENT HANDLER METHODS ===================================================

        /// <summary>
        /// Gives every tile the same height, about three quarters of the list's client width,
        /// capped at 255. For example, width 300 gives 300 / 1.33 = 225.6, which is truncated to
        /// 225; width 346 gives 260, which is cut to 255.
        /// </summary>
        private void planetListBox_MeasureItem(Object sender, MeasureItemEventArgs e)
        {
            int itemHeight = (int)((float)viewpointsListBox.ClientSize.Width / 1.33f);

            if (itemHeight > 255) // Item heights are limited to 255
            {
                itemHeight = 255;
            }

            e.ItemHeight = itemHeight;
        }

        /// <summary>
        /// Draws one tile in three steps: first the background, then the ViewpointBase's own
        /// drawing stretched to the list's full client width, and last, for the tile under the
        /// mouse, a yellow frame plus an X box in the top-left corner.
        /// </summary>
        private void planetListBox_DrawItem(Object sender, DrawItemEventArgs e)
        {
            ListBox theList = sender as ListBox;
            int items = theList.Items.Count;

            if(e.Index<0 || e.Index>=items) // Only draw background in empty areas, or if data is for some reason incorrect
            {
                e.DrawBackground();

                return;
            }

            // The as-cast gives null for any item that is not a ViewpointBase; this class only
            // adds ViewpointBase objects.
            ViewpointBase rs = theList.Items[e.Index] as ViewpointBase;

            e.DrawBackground();

            Rectangle theRect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
            // The width comes from the list's client width, not from e.Bounds, so the drawing and
            // the frame span the visible list area.
            theRect.Width = viewpointsListBox.ClientSize.Width;

            rs.DrawItem(e.Graphics, theRect);

            if (e.Index == _MouseIndex) // Add highlight around current element on mouse over
            {
                // The X box is 25 by 25 pixels, set 5 pixels in from the tile's top-left corner;
                // the X text is drawn at offset (4, 2).
                Rectangle theRectX = new Rectangle(e.Bounds.Location, e.Bounds.Size);
                theRectX.X = theRectX.X + 5;
                theRectX.Y = theRectX.Y + 5;
                theRectX.Width = 25;
                theRectX.Height = 25;

                if (e.Index == _HoverXIndex)
                {
                    e.Graphics.FillRectangle(new SolidBrush(Color.DarkRed), theRectX); // Add highlight color on the X if the mouse is over it
                }

                e.Graphics.DrawRectangle(_yellowPen, theRect);
                e.Graphics.DrawString("X", _xFont, new SolidBrush(Color.Black), new PointF(e.Bounds.X+4, e.Bounds.Y+2));
            }
        }

        private void planetListBox_MouseHover(object sender, EventArgs e)
        {
        }

        #region VIEWPOINTLISTBOX METHODS --------------------------------------------------

        private void viewpointsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_SkipSelIndexChangedEvt)
            {
                // Workaround for layout loading wrong icon when item is selected on resize...
                return;
            }
        }

        private void viewpointsListBox_MouseUp(object sender, MouseEventArgs e)
        {
        }

        private void viewpointsListBox_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void viewpointsListBox_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void viewpointsListBox_MouseLeave(object sender, EventArgs e)
        {
        }

        #endregion VIEWPOINTLISTBOX METHODS -----------------------------------------------
        #endregion EVENT HANDLER METHODS ================================================
        #endregion ViewpointBase list UPDATE METHODS ===================================

        /// <summary>
        /// Releases the designer components container when disposing, then the form itself;
        /// closeManually reaches here with disposing true.
        /// </summary>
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
        /// Creates the four controls and wires the list box's draw, measure and mouse events; the
        /// combo box and the export button get their handlers in the constructor after the first
        /// fill. OwnerDrawVariable makes MeasureItem run for each item, and SelectionMode None
        /// means no tile can be selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.viewpointsListBox = new System.Windows.Forms.ListBox();
            this.comboBox_BcfSession = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_ExportSession = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // viewpointsListBox
            // 
            this.viewpointsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.viewpointsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.viewpointsListBox.FormattingEnabled = true;
            this.viewpointsListBox.Location = new System.Drawing.Point(13, 104);
            this.viewpointsListBox.Name = "viewpointsListBox";
            this.viewpointsListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.viewpointsListBox.Size = new System.Drawing.Size(346, 381);
            this.viewpointsListBox.TabIndex = 0;
            this.viewpointsListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.planetListBox_DrawItem);
            this.viewpointsListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.planetListBox_MeasureItem);
            this.viewpointsListBox.SelectedIndexChanged += new System.EventHandler(this.viewpointsListBox_SelectedIndexChanged);
            this.viewpointsListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.viewpointsListBox_MouseDown);
            this.viewpointsListBox.MouseLeave += new System.EventHandler(this.viewpointsListBox_MouseLeave);
            this.viewpointsListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.viewpointsListBox_MouseMove);
            this.viewpointsListBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewpointsListBox_MouseUp);
            // 
            // comboBox_BcfSession
            // 
            this.comboBox_BcfSession.FormattingEnabled = true;
            this.comboBox_BcfSession.Location = new System.Drawing.Point(12, 34);
            this.comboBox_BcfSession.Name = "comboBox_BcfSession";
            this.comboBox_BcfSession.Size = new System.Drawing.Size(346, 24);
            this.comboBox_BcfSession.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "BCF Session:";
            // 
            // button_ExportSession
            // 
            this.button_ExportSession.Location = new System.Drawing.Point(15, 64);
            this.button_ExportSession.Name = "button_ExportSession";
            this.button_ExportSession.Size = new System.Drawing.Size(343, 34);
            this.button_ExportSession.TabIndex = 6;
            this.button_ExportSession.Text = "Export Session As BCF";
            this.button_ExportSession.UseVisualStyleBackColor = true;
            // 
            // BcfExportDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 497);
            this.Controls.Add(this.button_ExportSession);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_BcfSession);
            this.Controls.Add(this.viewpointsListBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BcfExportDialog";
            this.Text = "Export BCF";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
