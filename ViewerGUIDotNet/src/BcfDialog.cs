/*
 * Shows the BCF issue markups of one session from the scene handler's BCF manager, and lets the
 * user add, open, delete and export them. The session combo box lists sessions newest first, so
 * its position is a reverse index; the manager index is always recomputed as _maxSessionIdx minus
 * that position. The owner-drawn list box holds one ViewpointBase per markup, with a yellow hover
 * border and an X box in the corner of each row. A click is a matching mouse-down and mouse-up on
 * the same row: on the X box it deletes the markup, elsewhere it moves the scene to that markup's
 * viewpoint. Engine events from outside refill or reset the dialog, and closing by the user only
 * hides it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    public class BcfDialog : Form
    {
        #region Privata variabler

        private bool hasResizeBegin;

        // Gammal, ska vara -1
        private int _oldWidth = -1;

        // Gammal, ska vara -1
        private int _oldHeight = -1;

        // Aktuell, ska vara -1
        private int _newWidth = -1;

        // Aktuell, ska vara -1
        private int _newHeight = -1;

        // För inteckning av muspositionens förändring i listan
        private int _MouseIndex = -1;

        // För inteckning gamla muspositionens förändring i listan
        private int _MouseIndexOld = -1;

        // För intammning av X eller resten av elementet
        private int _HoverXIndex = -1;

        // För inteckning gamla valet som SKA intecknas med en muclick
        private int _ownSelIndex = -1;

        //För intecknande av index på DOWN-event
        private int _indexOnDown = -1;

        //För intecknande av index på DOWN-event på X-knappen
        private int _indexOnDownDelete = -1;

        /// <summary>
        /// Manager index of the shown session, its position in the newest-first combo box, and the
        /// highest manager index. For example, with 4 sessions the max is 3, and combo position 1
        /// maps to session 3 - 1 = 2; -1 in all three means no session is loaded.
        /// </summary>
        private int _currentSessionIdx = -1;
        private int _currentSessionIdxRev = -1;
        private int _maxSessionIdx = -1;

        /// <summary>
        /// Used in DrawItem for the 3-pixel border around the row under the mouse.
        /// </summary>
        private Pen _yellowPen;

        private Pen _whitePen;

        /// <summary>
        /// Used in DrawItem for the "X" glyph drawn in each hovered row.
        /// </summary>
        private Font _xFont;

        // Anger att vi har gjort minst ett förändrings-val i listan
        private bool hasGotInitialSelection = false;

        // Håller reda på om applikationen är i Fullscreen-läge
        private bool _isMinimized = true;

        // Håller reda på aktuell musposition...
        private bool _MouseIsDown = false;

        // Flagga för att undvika multipla skickningar av 'onChangeSelection()'
        private bool _SkipSelIndexChangedEvt = false;

        private bool _isManuallySettingIndex = false;
        private ViewpointBase currentlySelectedViewpoint;

        #endregion privata variabler

        #region Fält

        /// <summary>
        /// Source of the BCF manager, and the target of snapshot and go-to-viewpoint requests;
        /// every handler reads sessions through it rather than caching them.
        /// </summary>
        private daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox viewpointsListBox;
        private const int ItemHeight = 200;
        private ComboBox comboBox_BcfSession;
        private Label label1;
        private Button button_AddIssue;
        private Button button_RemoveSession;
        private Button button_ImportSession;
        private Button button_ExportSession;

        #endregion  fält

        #region parameterlösa konstruktorn

        /// <summary>
        /// The session combo box is filled and given SelectedIndex 0 before SessionSelectionChanged
        /// is subscribed, so that first selection fires no handler, and buildList is called
        /// directly instead.
        /// </summary>
        public BcfDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
        { 
            _yellowPen = new Pen(Color.Yellow, (float)3.0);
            _whitePen = new Pen(Color.White, (float)5.0);
            _xFont = new Font("Arial", (float)16);


            _sceneHandlerDotNET = theSceneHandler;

            InitializeComponent();

            SuspendLayout();

            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();

            // Makes sure a current session exists
            bcfMgr.getOrCreateCurrentSession();

            // The count is converted to int so that an empty manager gives -1, which leaves the
            // fill loop below with nothing to do.
            _maxSessionIdx = (int) bcfMgr.getNumberOfSessions()- 1;

            comboBox_BcfSession.Items.Clear();
            // Fills the combo box from the highest manager index down, so position 0 is the newest
            // session, the one marked "(active)".
            for(int i = _maxSessionIdx; i > -1; i--)
            {
                if(i == _maxSessionIdx)
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime() + " (active)");
                }
                else
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime());
                }
            }
            _currentSessionIdxRev = 0;
            comboBox_BcfSession.SelectedIndex = 0;

            // With position 0 selected this works out to _maxSessionIdx, the newest session.
            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;

            ResumeLayout(false);

            PerformLayout();

            buildList();

            // ---------------------------------------------------------------
            // Eventhandler för comboBox "BCF Session" 
            comboBox_BcfSession.SelectedIndexChanged += new System.EventHandler(SessionSelectionChanged);

            // ---------------------------------------------------------------
            // Eventhandler för button "Add Issue"
            button_AddIssue.Click += new System.EventHandler(AddIssueButton_Click);

            // ---------------------------------------------------------------
            // Eventhandler för button "Remove Issues"
            button_RemoveSession.Click += new System.EventHandler(RemoveIssueButton_Click);

            // ---------------------------------------------------------------
            // Eventhandler för button "Export Session"
            button_ExportSession.Click += new System.EventHandler(ExportSessionButton_Click);

            // Disabling Import Session button for now
            button_ImportSession.Enabled = false;

            // ---------------------------------------------------------------
            // Funktioner(Events) som behövs optimering av Fullscreen-läge...
            ResizeBegin += new System.EventHandler(Form1_ResizeBegin);
            ResizeEnd += new System.EventHandler(Form1_ResizeEnd);
            Resize += new System.EventHandler(Form1_Resize);

            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ViewpointsDialog_FormClosing);
        }
        #endregion parameterlösa konstruktorn

        /// <summary>
        /// BcfDialog::onEngineEvent(/string/)
        /// 
        /// Engine events:
        /// - ISSUE_ADDED
        /// - ISSUE_REMOVED
        /// - BCF_MANAGER_CLEARED
        /// - SCENE_CHANGED
        /// 
        /// </summary>
        /// <param name="eventTypeStr"></param>
        public void onEngineEvent(string eventTypeStr)
        {
            // Matches are exact and case-sensitive, and strings not listed here are ignored.
            // Adding or removing an issue refills only the list for the shown session and leaves
            // the session combo box as it is.
            if (eventTypeStr == "ISSUE_ADDED")
            {
                buildList();
                return;
            }
            if (eventTypeStr == "ISSUE_REMOVED")
            {
                buildList();
                return;
            }
            if (eventTypeStr == "BCF_MANAGER_CLEARED")
            {
                clearEverything();
                return;
            }
            if (eventTypeStr == "SCENE_CHANGED")
            {
                rebuildEverything();
                return;
            }
        }


        /// <summary>
        /// BcfDialog::CreateParams()
        /// 
        /// Turns on double buffering for the dialog
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_COMPOSITED makes the window paint itself and its child controls
                // double-buffered, which keeps the owner-drawn rows from flickering while the
                // mouse moves over them.
                CreateParams myCp = base.CreateParams;
                myCp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED
                myCp.ExStyle &= ~0x20;           // Turn off WS_EX_TRANSPARENT 
                return myCp;
            }
        }

        #region Event-Funktioner optimering...
        /// <summary>
        /// BcfDialog::Form1_Resize(/object/, /EventArgs/)
        /// 
        /// Eventhandler for dialog resize
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            // _isMinimized is set for Maximized as well as Minimized. It marks any state from
            // which the return to Normal needs the forced repaint below, and because it starts as
            // true, the first resize into Normal also gets the repaint.
            if ((WindowState == FormWindowState.Minimized) ||
                (WindowState == FormWindowState.Maximized))
            {
                _isMinimized = true;
            }
            else
            {
                if ((WindowState == FormWindowState.Normal) && _isMinimized)
                {
                    // hack to get window to repaint when resized from
                    // fullscreen to small window
                    TransparencyKey = Color.White;
                    // Setting the transparency key and clearing it again right away makes the form
                    // repaint, and it stays opaque. The flag is then cleared so the repaint
                    // happens only once per return to Normal.
                    TransparencyKey = Color.Empty;
                    _isMinimized = false;
                }
            }
        }

        /// <summary>
        /// BcfDialog::Form1_ResizeBegin(/object/, /EventArgs/)
        /// 
        /// Eventhandler for Clientwindow resize Begin
        /// </summary>
        private void Form1_ResizeBegin(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// BcfDialog::Form1_ResizeEnd(object, EventArgs)
        /// 
        /// Eventhandler for Clientwindow resize End
        /// </summary>
        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
            // hack to get window to repaint when resized from
            // fullscreen to small window

            TransparencyKey = Color.White;
            TransparencyKey = Color.Empty;
            // Items are re-added after every drag-resize so that their row heights, which follow
            // the list width, are measured again.
            rebuildListAfterResize();
            _isMinimized = false;
        }
        #endregion Event-Funktioner optimering...

        #region Funktioner...

        /// <summary>
        /// Disposes the form directly, so the hide-on-close path in ViewpointsDialog_FormClosing is
        /// not used.
        /// </summary>
        public void closeManually()
        {
            Dispose(true);
        }

        /// <summary>
        /// BcfDialog::removeItemAt(/int/)
        /// 
        /// Removes the markup at the given position and rebuilds the list
        /// </summary>
        private void removeItemAt(int pos)
        {
            // Positions past the list are ignored. The only caller passes a row index taken from
            // IndexFromPoint, which is never negative.
            if (pos >= viewpointsListBox.Items.Count)
            {
                return;
            }

            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();

            // Nothing is cleared or deleted unless the shown session index is valid in the
            // manager, so a dialog that has been reset by clearEverything leaves everything
            // unchanged.
            if(_currentSessionIdx <= -1 || _currentSessionIdx >= bcfMgr.getNumberOfSessions())
            {
                return;
            }

            daltaRio.BcfSessionDotNET bcfSession = bcfMgr.getSessionAt(_currentSessionIdx);
            if(bcfSession == null)
            {
                return;
            }

            viewpointsListBox.BeginUpdate(); 
            viewpointsListBox.Items.Clear();

            // Resetting the special special indices
            _indexOnDownDelete = -1;
            // The stored mouse-down rows are cleared so that they cannot match a row in the new
            // list on the next mouse-up.
            _indexOnDown = -1;

            // The markup is deleted in the manager first, and the list is then refilled from the
            // session the same way buildList does. List rows match markup positions only while
            // every markup is non-null, because null markups are skipped.
            bcfSession.removeAndDeleteMarkupAt(pos);

            for(int i = 0; i < bcfSession.getNumberOfMarkups(); i++)
            {
                daltaRio.BcfMarkupDotNET bcfMarkup = bcfSession.getMarkupAt(i);

                if(bcfMarkup != null)
                {
                    ViewpointBase vp = new ViewpointBase();
                    vp.setViewpoint(bcfMarkup.getViewpoint());

                    viewpointsListBox.Items.Add(vp);
                }
            }

            viewpointsListBox.EndUpdate();
        }

        /// <summary>
        /// BcfDialog::rebuildListAfterResize()
        /// 
        /// Eventhandler for list rebuild after resize
        /// </summary>
        private void rebuildListAfterResize()
        {
            viewpointsListBox.BeginUpdate();
            // Copying the items out, clearing the list and adding them back makes the list box
            // raise MeasureItem again for each item, so row heights follow the new client width.
            // The ViewpointBase objects themselves are reused and not rebuilt.
            System.Collections.Generic.ICollection<object> tmp = new System.Collections.ObjectModel.Collection<object>();

            foreach (object item in viewpointsListBox.Items)
            {
                tmp.Add(item);
            }

            viewpointsListBox.Items.Clear();
            foreach (object i in tmp)
            {
                viewpointsListBox.Items.Add(i);
            }

            tmp.Clear();

            viewpointsListBox.EndUpdate();
        }
        private void AddIssueButton_Click(object sender, EventArgs e)
        {
            // Passes the shown manager index. The list is not refilled here; that happens in
            // onEngineEvent when ISSUE_ADDED arrives.
            _sceneHandlerDotNET.takeBcfSnapshot(_currentSessionIdx);
        }

        private void ExportSessionButton_Click(object sender, EventArgs e)
        {
            daltaRio.BcfSessionDotNET bcfSession = _sceneHandlerDotNET.getBcfManager().getSessionAt(_currentSessionIdx);

            // An empty session is reported to the user and no file dialog is opened.
            if(bcfSession.getNumberOfMarkups() < 1)
            {
                MessageBox.Show("No issues/markups has been created in this session!");
                return;
            }

            bool someModelLoaded = false;
            string validPath = "NOTHING";
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "BCF files (*.bcf)|*.bcf";
                saveFileDialog.AddExtension = true;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The save happens only on OK. The "NOTHING" path is never used, because the
                    // flag stays false whenever the dialog is cancelled.
                    someModelLoaded = true;
                    validPath = saveFileDialog.FileName;
                }
            }

            if (someModelLoaded)
            {
                bcfSession.saveSessionAsBcfZip(validPath);
            }
        }

        private void RemoveIssueButton_Click(object sender, EventArgs e)
        {
            // Although the button says "Remove", it deletes the whole shown session. The newest
            // session, which is at combo position 0, can never be removed.
            if(_maxSessionIdx == _currentSessionIdx)
            {
                MessageBox.Show("Cannot remove current session!");
                return;
            }

            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();

            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            viewpointsListBox.EndUpdate();

            // Resetting the special special indices
            _indexOnDownDelete = -1;
            _indexOnDown = -1;

            // After the removal, selecting one position higher shows the session that was listed
            // just above the removed one. For example, with sessions 0 to 3 and position 2
            // (session 1) shown, session 1 is removed; the new max is 2, and position 1 maps to
            // index 1, which is the former session 2.
            int tempReverseIdx = _currentSessionIdxRev - 1;
            if(tempReverseIdx < 0)
            {
                tempReverseIdx = 0;
            }

            comboBox_BcfSession.BeginUpdate();
            comboBox_BcfSession.Items.Clear();

            bcfMgr.removeAndDeleteSessionAt(_currentSessionIdx);
            // The max has to be updated before SelectedIndex is set below. That assignment fires
            // SessionSelectionChanged, which reads _maxSessionIdx to work out the manager index
            // and refill the list.
            _maxSessionIdx = (int)bcfMgr.getNumberOfSessions() - 1;
            for (int i = _maxSessionIdx; i > -1; i--)
            {
                if (i == _maxSessionIdx)
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime() + " (active)");
                }
                else
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime());
                }
            }
            _currentSessionIdxRev = tempReverseIdx;
            comboBox_BcfSession.SelectedIndex = tempReverseIdx;
            // These two lines repeat what SessionSelectionChanged has just computed, and buildList
            // then refills the list a second time with the same result.
            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;
            comboBox_BcfSession.EndUpdate();
            buildList();
        }
        private void SessionSelectionChanged(object sender, EventArgs e)
        {
            // Turns the newest-first combo position into a manager index. For example, position 0
            // with max 4 gives session 4.
            _currentSessionIdxRev = comboBox_BcfSession.SelectedIndex;
            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;
            buildList();
        }

        /// <summary>
        /// BcfDialog::rebuildEverything()
        /// 
        /// Rebuilds the entire Dialog. Typically called upon/after a SCENE_CHANGED event
        /// </summary>
        private void rebuildEverything()
        {
            // Throws away all list, session and mouse state, makes sure a session exists, and then
            // repeats the constructor's fill, selecting the newest session.
            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            viewpointsListBox.EndUpdate();

            // Flush allt!
            _ownSelIndex = -1;
            _indexOnDown = -1;
            _indexOnDownDelete = -1;

            _currentSessionIdx = -1;
            _currentSessionIdxRev = -1;
            _maxSessionIdx = -1;

            comboBox_BcfSession.BeginUpdate();
            comboBox_BcfSession.Items.Clear();

            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();

            // Makes sure a current session exists
            bcfMgr.getOrCreateCurrentSession();

            _maxSessionIdx = (int)bcfMgr.getNumberOfSessions() - 1;

            for (int i = _maxSessionIdx; i > -1; i--)
            {
                if (i == _maxSessionIdx)
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime() + " (active)");
                }
                else
                {
                    comboBox_BcfSession.Items.Add(bcfMgr.getSessionAt(i).getSessionStartDateTime());
                }
            }
            _currentSessionIdxRev = 0;
            // Unlike in the constructor, the handler is attached at this point, so this assignment
            // also runs SessionSelectionChanged and buildList before the explicit buildList below.
            comboBox_BcfSession.SelectedIndex = 0;

            _currentSessionIdx = _maxSessionIdx - _currentSessionIdxRev;

            comboBox_BcfSession.EndUpdate();

            buildList();
        }

        /// <summary>
        /// BcfDialog::clearEverything()
        /// 
        /// Clears the Dialog. Called upon a BCF_MANAGER_CLEARED event
        /// </summary>
        private void clearEverything()
        {
            // Leaves the combo box empty and every index at -1. Until rebuildEverything runs,
            // buildList and removeItemAt return early because of the -1 session index.
            comboBox_BcfSession.Items.Clear();

            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            viewpointsListBox.EndUpdate();

            // Flush allt!
            _ownSelIndex = -1;
            _indexOnDown = -1;
            _indexOnDownDelete = -1;

            _currentSessionIdx = -1;
            _currentSessionIdxRev = -1;
            _maxSessionIdx = -1;
        }

        /// <summary>
        /// BcfDialog::buildList()
        /// 
        /// Fills the list with the markups of the current session
        /// </summary>
        private void buildList()
        {
            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();

            // The return value is not used.
            _sceneHandlerDotNET.getDatabase();

            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();

            // Each early return calls EndUpdate to balance the BeginUpdate above, so the list box
            // does not stay frozen for painting.
            if(bcfMgr == null)
            {
                _sceneHandlerDotNET.printConsoleStr("buildList(): theBcfManager == null");
                viewpointsListBox.EndUpdate();
                return;
            }

            if (_currentSessionIdx <= -1 || _currentSessionIdx >= bcfMgr.getNumberOfSessions())
            {
                viewpointsListBox.EndUpdate();
                return;
            }

            daltaRio.BcfSessionDotNET bcfSession = bcfMgr.getSessionAt(_currentSessionIdx);
            if(bcfSession == null)
            {
                viewpointsListBox.EndUpdate();
                return;
            }

            // Each non-null markup is wrapped in a ViewpointBase built from its viewpoint, and
            // added in markup order.
            for (int i = 0; i < bcfSession.getNumberOfMarkups(); i++)
            {
                daltaRio.BcfMarkupDotNET bcfMarkup = bcfSession.getMarkupAt(i);

                if(bcfMarkup != null)
                {
                    ViewpointBase vp = new ViewpointBase();
                    vp.setViewpoint(bcfMarkup.getViewpoint());

                    viewpointsListBox.Items.Add(vp);
                }
            }

            viewpointsListBox.EndUpdate();
        }

        /// <summary>
        /// BcfDialog::ViewpointsDialog_FormClosing(/object/, /FormClosingEventArgs/)
        /// 
        /// Eventhandler for dialog closing, hides the dialog instead
        /// </summary>
        private void ViewpointsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user is cancelled and turned into a hide, so the same
            // instance and its selected session can be shown again. Other close reasons let the
            // form close normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Visible = false;
                Hide();
            }
        }

        #endregion funktioner

        #region Event-funktioner (mest ritningskod)
        /// <summary>
        /// BcfDialog::
        /// 
        /// Eventhandler for planetListBox_MeasureItem
        /// </summary>
        private void planetListBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // The row height is the list width divided by 1.33, capped at 255. For example, a
            // width of 346 gives 260, which is capped to 255, and a width of 200 gives 150.
            int preHeight = (int)((float)viewpointsListBox.ClientSize.Width / (1.33f));
            if (preHeight > 255)
            {
                preHeight = 255;
            }
            e.ItemHeight = preHeight;
        }

        /// <summary>
        /// BcfDialog::
        ///
        /// Eventhandler for planetListBox_DrawItem
        /// </summary>
        private void planetListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;
            // This prevents crashes when items are removed from List while it is being drawn
            int noItems = lb.Items.Count;
            // The index is checked against the current count, because a repaint can ask for a row
            // that has just been removed. Out-of-range rows only get their background drawn.
            if (e.Index > -1 && e.Index < noItems)
            {
                ViewpointBase item = lb.Items[e.Index] as ViewpointBase;


                e.DrawBackground();

                Rectangle itemDrawRect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
                itemDrawRect.Width = viewpointsListBox.ClientSize.Width;
                // The item is drawn across the full client width rather than e.Bounds.
                item.DrawItem(e.Graphics, itemDrawRect);

                if (e.Index == _MouseIndex)
                {

                    // This 25x25 box at offset (5,5) from the row corner is the X button.
                    // MouseDown, MouseUp and MouseMove hit-test the same rectangle, so all four
                    // places must be changed together.
                    Rectangle tmp = new Rectangle(e.Bounds.Location, e.Bounds.Size);
                    tmp.X += 5;
                    tmp.Y += 5;
                    tmp.Width = 25;
                    tmp.Height = 25;

                    // Ritar en mörkröd box bakom X-knappen
                    if (e.Index == _HoverXIndex)
                    {
                        // The dark-red fill appears only while the pointer is over this row's X
                        // box, as tracked by _HoverXIndex in MouseMove.
                        e.Graphics.FillRectangle(new SolidBrush(Color.DarkRed), tmp);
                    }

                    e.Graphics.DrawRectangle(_yellowPen, itemDrawRect);

                    e.Graphics.DrawString("X", _xFont, new SolidBrush(Color.Black), new PointF(e.Bounds.X + 4, (float)(e.Bounds.Y + 2)));
                }
            }
            else
            {
                e.DrawBackground();
            }

        }

        /// <summary>
        /// BcfDialog::
        /// 
        /// Eventhandler for planetListBox_MouseHover
        /// </summary>
        private void planetListBox_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// BcfDialog::
        /// 
        /// Eventhandler for viewpointsListBox_SelectedIndexChanged
        /// </summary>
        private void viewpointsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// BcfDialog::viewpointsListBox_MouseUp(/object/, /MouseEventArgs/)
        /// 
        /// Eventhandler for mouse up
        /// </summary>
        private void viewpointsListBox_MouseUp(object sender, MouseEventArgs e)
        {
            int numItems = viewpointsListBox.Items.Count;
            if (numItems < 1)
            {
                _indexOnDownDelete = -1;
                _indexOnDown = -1;
                return;
            }

            // IndexFromPoint returns -1 when the pointer is not over an item; in that case the
            // stored mouse-down rows are cleared below.
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            if (curIdx > -1)
            {
                Rectangle upRect = viewpointsListBox.GetItemRectangle(curIdx);
                Rectangle xUpRect = new Rectangle(upRect.Location, upRect.Size);
                xUpRect.X += 5;
                xUpRect.Y += 5;
                xUpRect.Width = 25;
                xUpRect.Height = 25;

                Rectangle cur = new Rectangle(e.X, e.Y, 1, 1);

                // A release on the X box deletes the row only if the press also started on this
                // row's X box. A release elsewhere on the same row opens the viewpoint, even when
                // the press started on the X.
                if (xUpRect.IntersectsWith(cur))
                {
                    if (_indexOnDownDelete == curIdx)
                    {
                        int indexToDelete = curIdx;
                        // The selection is cleared before the row is removed, so it does not point
                        // at a row that is about to disappear.
                        viewpointsListBox.SelectedIndex = -1;

                        removeItemAt(indexToDelete);
                        return;
                    }
                }
                else
                {
                    if (_indexOnDown == curIdx)
                    {
                        // Moves the scene to the markup at this row in the shown session. The row
                        // index is passed as the markup position.
                        _sceneHandlerDotNET.goToBcfMarkupViewpointAt(_currentSessionIdx, curIdx);
                        return;
                    }

                }
            }
            else
            {
                _indexOnDownDelete = -1;
                _indexOnDown = -1;
            }
        }

        /// <summary>
        /// BcfDialog::viewpointsListBox_MouseDown(/object/, /MouseEventArgs/)
        /// 
        /// Eventhandler for mouse down
        /// </summary>
        private void viewpointsListBox_MouseDown(object sender, MouseEventArgs e)
        {
            _MouseIsDown = true;
            // The X-box press is cleared on every press, so only a press that actually lands on an
            // X box can arm a delete.
            _indexOnDownDelete = -1;

            
            int numItems = viewpointsListBox.Items.Count;
            if (numItems < 1)
            {
                return;
            }

            // Account for the right-mouseclick issue
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            // A right-click does not select a row by itself, so the row under the pointer is
            // selected here by hand.
            if(e.Button == MouseButtons.Right)
            {
                _SkipSelIndexChangedEvt = true;
                viewpointsListBox.SelectedIndex = curIdx;
                _SkipSelIndexChangedEvt = false;
            }

            if (curIdx > -1)
            {
                Rectangle upRect = viewpointsListBox.GetItemRectangle(curIdx);
                Rectangle xUpRect = new Rectangle(upRect.Location, upRect.Size);
                xUpRect.X += 5;
                xUpRect.Y += 5;
                xUpRect.Width = 25;
                xUpRect.Height = 25;

                Rectangle cur = new Rectangle(e.X, e.Y, 1, 1);

                if (xUpRect.IntersectsWith(cur))
                {
                    _indexOnDownDelete = curIdx;
                }
            }

            // The pressed row is recorded even when it is -1, so a press on empty space cannot
            // later match a row on mouse-up.
            _indexOnDown = curIdx;
        }

        /// <summary>
        /// BcfDialog::viewpointsListBox_MouseMove(/object/, /MouseEventArgs/)
        /// 
        /// Eventhandler for mouse movements
        /// </summary>
        private void viewpointsListBox_MouseMove(object sender, MouseEventArgs e)
        {
            int noItems = viewpointsListBox.Items.Count;

            
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            // When the hovered row changes, both the old and the new row rectangles are
            // invalidated, so DrawItem removes the border from one and draws it on the other.
            if (curIdx != _MouseIndex)
            {
                _MouseIndexOld = _MouseIndex;
                _MouseIndex = curIdx;
                if (_MouseIndexOld > -1 && _MouseIndexOld < noItems)
                {
                    // Erase the border of the previous item...
                    viewpointsListBox.Invalidate(viewpointsListBox.GetItemRectangle(_MouseIndexOld));
                }
                if (_MouseIndex > -1 && _MouseIndex < noItems)
                {
                    // Draw the border of the current item...
                    viewpointsListBox.Invalidate(viewpointsListBox.GetItemRectangle(_MouseIndex));
                }
            }

            // X-rectangle functions
            if (curIdx > -1 && curIdx < noItems)
            {
                Rectangle upRect = viewpointsListBox.GetItemRectangle(curIdx);
                Rectangle xUpRect = new Rectangle(upRect.Location, upRect.Size);
                xUpRect.X += 5;
                xUpRect.Y += 5;
                xUpRect.Width = 25;
                xUpRect.Height = 25;

                Rectangle cur = new Rectangle(e.X, e.Y, 1, 1);

                int tmpIdx = -1;

                if (xUpRect.IntersectsWith(cur))
                {
                    tmpIdx = curIdx;
                }
                // Only the current row is repainted, and only when the pointer crosses into or out
                // of its X box, so moving within one area causes no redraw.
                if (tmpIdx != _HoverXIndex)
                {
                    _HoverXIndex = tmpIdx;
                    viewpointsListBox.Invalidate(upRect);
                }
            }
        }

        /// <summary>
        /// BcfDialog::viewpointsListBox_MouseLeave(/object/, /EventArgs/)
        /// 
        /// Eventhandler for mouse leave
        /// </summary>
        private void viewpointsListBox_MouseLeave(object sender, EventArgs e)
        {
            int noItems = viewpointsListBox.Items.Count;

            // Clears hover state and repaints the row that last had the border, so no yellow
            // border stays behind once the pointer leaves the list.
            if (_MouseIndex > -1)
            {
                // Remove yellow border...
                _MouseIndexOld = _MouseIndex;
                _MouseIndex = -1;
                _HoverXIndex = -1;
                if (_MouseIndexOld > -1 && _MouseIndexOld < noItems)
                {
                    viewpointsListBox.Invalidate(viewpointsListBox.GetItemRectangle(_MouseIndexOld));
                }
                if (_MouseIndex > -1 & _MouseIndex < noItems)
                {
                    
                    viewpointsListBox.Invalidate(viewpointsListBox.GetItemRectangle(_MouseIndex));
                }
            }
            _HoverXIndex = -1;

            _MouseIsDown = false;
            // Clearing the pressed rows means a press that leaves the list and comes back is not
            // treated as a click on release.
            _indexOnDown = -1;
            _indexOnDownDelete = -1;
            return;
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base Form release
        /// the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the list box, the session combo box, the label and the four
        /// buttons, and adds them to the form. Only the list box handlers are attached here; the
        /// combo box and button handlers are attached in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            viewpointsListBox = new ListBox();
            comboBox_BcfSession = new ComboBox();
            label1 = new Label();
            button_AddIssue = new Button();
            button_RemoveSession = new Button();
            button_ImportSession = new Button();
            button_ExportSession = new Button();
            SuspendLayout();
            // 
            // viewpointsListBox
            // 
            viewpointsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            viewpointsListBox.DrawMode = DrawMode.OwnerDrawVariable;
            viewpointsListBox.FormattingEnabled = true;
            viewpointsListBox.Location = new Point(13, 104);
            viewpointsListBox.Name = "viewpointsListBox";
            viewpointsListBox.Size = new Size(346, 381);
            viewpointsListBox.TabIndex = 0;
            viewpointsListBox.DrawItem += new DrawItemEventHandler(planetListBox_DrawItem);
            viewpointsListBox.MeasureItem += new MeasureItemEventHandler(planetListBox_MeasureItem);
            viewpointsListBox.SelectedIndexChanged += new EventHandler(viewpointsListBox_SelectedIndexChanged);
            viewpointsListBox.MouseDown += new MouseEventHandler(viewpointsListBox_MouseDown);
            viewpointsListBox.MouseLeave += new EventHandler(viewpointsListBox_MouseLeave);
            viewpointsListBox.MouseMove += new MouseEventHandler(viewpointsListBox_MouseMove);
            viewpointsListBox.MouseUp += new MouseEventHandler(viewpointsListBox_MouseUp);
            // 
            // comboBox_BcfSession
            // 
            comboBox_BcfSession.FormattingEnabled = true;
            comboBox_BcfSession.Location = new Point(12, 34);
            comboBox_BcfSession.Name = "comboBox_BcfSession";
            comboBox_BcfSession.Size = new Size(346, 24);
            comboBox_BcfSession.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(92, 17);
            label1.TabIndex = 2;
            label1.Text = "BCF Session:";
            // 
            // button_AddIssue
            // 
            button_AddIssue.Location = new Point(15, 70);
            button_AddIssue.Name = "button_AddIssue";
            button_AddIssue.Size = new Size(100, 23);
            button_AddIssue.TabIndex = 3;
            button_AddIssue.Text = "Add Issue";
            button_AddIssue.UseVisualStyleBackColor = true;
            // 
            // button_RemoveSession
            // 
            button_RemoveSession.Location = new Point(105, 5);
            button_RemoveSession.Name = "button_RemoveSession";
            button_RemoveSession.Size = new Size(80, 23);
            button_RemoveSession.TabIndex = 4;
            button_RemoveSession.Text = "Remove";
            button_RemoveSession.UseVisualStyleBackColor = true;
            // 
            // button_ImportSession
            // 
            button_ImportSession.Location = new Point(191, 5);
            button_ImportSession.Name = "button_ImportSession";
            button_ImportSession.Size = new Size(80, 23);
            button_ImportSession.TabIndex = 5;
            button_ImportSession.Text = "Import";
            button_ImportSession.UseVisualStyleBackColor = true;
            // 
            // button_ExportSession
            // 
            button_ExportSession.Location = new Point(277, 5);
            button_ExportSession.Name = "button_ExportSession";
            button_ExportSession.Size = new Size(80, 23);
            button_ExportSession.TabIndex = 6;
            button_ExportSession.Text = "Export";
            button_ExportSession.UseVisualStyleBackColor = true;
            // 
            // BcfDialog
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(371, 497);
            Controls.Add(button_ExportSession);
            Controls.Add(button_ImportSession);
            Controls.Add(button_RemoveSession);
            Controls.Add(button_AddIssue);
            Controls.Add(label1);
            Controls.Add(comboBox_BcfSession);
            Controls.Add(viewpointsListBox);
            Name = "BcfDialog";
            Text = "BCF Issues";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion event-funktioner
    }
}
