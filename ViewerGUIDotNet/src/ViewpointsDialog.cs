/*
 * Keeps an owner-drawn ListBox in step with the BCF manager's viewpoints by rebuilding every item
 * through buildList after each add, remove, resize or matching engine event. Because a list
 * position equals a manager index, positions go straight to the manager's remove and go-to calls.
 * MouseMove records the hovered item and whether the pointer is on its X square, and DrawItem
 * reads those two fields to paint the overlay. MouseDown stores where a press began, MouseUp acts
 * only if the release lands on the same target, and buildList and MouseLeave drop any pending
 * press.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// The saved viewpoints as an owner-drawn list of snapshots, drawn like the BCF issue list:
    /// clicking an item moves the camera there, its X removes it, "Add Viewpoint" saves the
    /// current view.
    /// </summary>
    public class ViewpointsDialog : Form
    {
        // Item under the mouse, and whether the mouse is over its X
        private int _MouseIndex = -1;
        /// <summary>
        /// Equals _MouseIndex while the pointer is on that item's X square, otherwise -1.
        /// </summary>
        private int _HoverXIndex = -1;

        // Item (and X) pressed, so that a release on the same item runs its action
        private int _indexOnDown = -1;
        /// <summary>
        /// Index of the item whose X square was pressed, or -1 when the press was on an item body
        /// or on no item.
        /// </summary>
        private int _indexOnDownDelete = -1;

        /// <summary>
        /// The pen and font are created once and reused on every paint.
        /// </summary>
        private Pen _yellowPen;
        private Font _xFont;

        private daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
        private System.Windows.Forms.ListBox viewpointsListBox;
        private Button button_AddViewpoint;

        public ViewpointsDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
        {
            _yellowPen = new Pen(Color.Yellow, (float)3.0);
            _xFont = new Font("Arial", (float)16);

            _sceneHandlerDotNET = theSceneHandler;

            // Must run before buildList, which fills viewpointsListBox.
            InitializeComponent();

            buildList();

            button_AddViewpoint.Click += new System.EventHandler(AddViewpointButton_Click);
            ResizeEnd += new System.EventHandler(ViewpointsDialog_ResizeEnd);
            // Without this handler, closing the window would dispose the form and it could not be
            // shown again.
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ViewpointsDialog_FormClosing);
        }

        /// <summary>
        /// ViewpointsDialog::onEngineEvent(/string/)
        /// 
        /// Engine events:
        /// - BCF_MANAGER_CLEARED
        /// - SCENE_CHANGED
        /// </summary>
        public void onEngineEvent(string eventTypeStr)
        {
            // Any other event string is ignored, so the list keeps its current items.
            if ((eventTypeStr == "BCF_MANAGER_CLEARED") || (eventTypeStr == "SCENE_CHANGED"))
            {
                buildList();
            }
        }

        /// <summary>
        /// Fills the list with the viewpoints of the BCF manager, in their stored order, so that a
        /// list position is the viewpoint index.
        /// </summary>
        private void buildList()
        {
            // BeginUpdate holds off repainting until EndUpdate, so the list is not redrawn once
            // for each item that is added.
            viewpointsListBox.BeginUpdate();
            viewpointsListBox.Items.Clear();
            // The stored press positions may no longer exist after a rebuild, so a release cannot
            // act on a stale index.
            _indexOnDown = -1;
            _indexOnDownDelete = -1;

            // With no manager the list stays empty.
            daltaRio.BcfManagerDotNET bcfMgr = _sceneHandlerDotNET.getBcfManager();
            if (bcfMgr != null)
            {
                for (int i = 0; i < bcfMgr.getNumberOfViewpoints(); i++)
                {
                    ViewpointBase vp = new ViewpointBase();
                    // A null viewpoint still gets an item, which ViewpointBase draws as a gray
                    // frame.
                    vp.setViewpoint(bcfMgr.getViewpointAt(i));
                    viewpointsListBox.Items.Add(vp);
                }
            }

            viewpointsListBox.EndUpdate();
        }

        private void AddViewpointButton_Click(object sender, EventArgs e)
        {
            // The snapshot is added on the engine side, and the rebuild then shows it as the last
            // item.
            _sceneHandlerDotNET.takeVpSnapshot();
            buildList();
        }

        private void removeItemAt(int pos)
        {
            // Callers pass only indexes of at least 0 from IndexFromPoint, so only the upper end
            // is checked here.
            if (pos >= viewpointsListBox.Items.Count)
            {
                return;
            }
            // The list position is used directly as the manager index. The rebuild then re-reads
            // every viewpoint, so later items move up one place.
            _sceneHandlerDotNET.getBcfManager().removeAndDeleteViewpointAt(pos);
            buildList();
        }

        /// <summary>
        /// Items are re-added after a resize so that MeasureItem runs again for the new width.
        /// </summary>
        private void ViewpointsDialog_ResizeEnd(object sender, EventArgs e)
        {
            buildList();
        }

        /// <summary>
        /// A user close only hides the dialog, so it can be shown again.
        /// </summary>
        private void ViewpointsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// The 25x25 square 5 pixels inside the item's corner is the X that removes it.
        /// </summary>
        private Rectangle getXRectangle(int index)
        {
            // GetItemRectangle returns the item in list client coordinates, the same coordinates
            // as the mouse event locations.
            Rectangle xRect = viewpointsListBox.GetItemRectangle(index);
            xRect.X += 5;
            xRect.Y += 5;
            xRect.Width = 25;
            xRect.Height = 25;
            return xRect;
        }

        private void viewpointsListBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // 4:3 thumbnails, at most 255 high
            int preHeight = (int)((float)viewpointsListBox.ClientSize.Width / (1.33f));
            if (preHeight > 255)
            {
                preHeight = 255;
            }
            e.ItemHeight = preHeight;
        }

        private void viewpointsListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is painted before the index check, so a call with index -1 still
            // clears its area.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= viewpointsListBox.Items.Count)
            {
                return;
            }

            ViewpointBase item = viewpointsListBox.Items[e.Index] as ViewpointBase;
            Rectangle itemDrawRect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
            // Uses the full client width instead of the event bounds, so the thumbnail and the
            // yellow frame span the whole list.
            itemDrawRect.Width = viewpointsListBox.ClientSize.Width;
            item.DrawItem(e.Graphics, itemDrawRect);

            // Only the hovered item gets the frame and the X. The red fill appears only when the
            // pointer is on that X as well.
            if (e.Index == _MouseIndex)
            {
                if (e.Index == _HoverXIndex)
                {
                    // The same 25x25 square that getXRectangle computes, built here from e.Bounds.
                    Rectangle xRect = new Rectangle(e.Bounds.X + 5, e.Bounds.Y + 5, 25, 25);
                    e.Graphics.FillRectangle(new SolidBrush(Color.DarkRed), xRect);
                }
                e.Graphics.DrawRectangle(_yellowPen, itemDrawRect);
                e.Graphics.DrawString("X", _xFont, new SolidBrush(Color.Black), new PointF(e.Bounds.X + 4, (float)(e.Bounds.Y + 2)));
            }
        }

        private void viewpointsListBox_MouseDown(object sender, MouseEventArgs e)
        {
            // IndexFromPoint gives -1 when no item is under the press, which also leaves
            // _indexOnDown at -1.
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            _indexOnDown = curIdx;
            _indexOnDownDelete = -1;
            if (curIdx > -1 && getXRectangle(curIdx).Contains(e.Location))
            {
                _indexOnDownDelete = curIdx;
            }
        }

        /// <summary>
        /// An action runs only when the mouse is released on the item, or the X, it was pressed on.
        /// </summary>
        private void viewpointsListBox_MouseUp(object sender, MouseEventArgs e)
        {
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            if (curIdx > -1)
            {
                // A release on an X square never navigates. It deletes only if the press began on
                // that same X.
                if (getXRectangle(curIdx).Contains(e.Location))
                {
                    if (_indexOnDownDelete == curIdx)
                    {
                        // The selection is cleared before the item is removed. The early return
                        // skips the resets below, because buildList in removeItemAt has already
                        // cleared the press state.
                        viewpointsListBox.SelectedIndex = -1;
                        removeItemAt(curIdx);
                        return;
                    }
                }
                else if (_indexOnDown == curIdx)
                {
                    _sceneHandlerDotNET.goToBcfViewpointAt(curIdx);
                }
            }
            _indexOnDown = -1;
            _indexOnDownDelete = -1;
        }

        private void viewpointsListBox_MouseMove(object sender, MouseEventArgs e)
        {
            int curIdx = viewpointsListBox.IndexFromPoint(e.Location);
            int xIdx = -1;
            if (curIdx > -1 && getXRectangle(curIdx).Contains(e.Location))
            {
                xIdx = curIdx;
            }
            // The list is repainted only when the hovered item or the X state changes, not on
            // every mouse move.
            if (curIdx != _MouseIndex || xIdx != _HoverXIndex)
            {
                _MouseIndex = curIdx;
                _HoverXIndex = xIdx;
                viewpointsListBox.Invalidate();
            }
        }

        private void viewpointsListBox_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the list clears the hover overlay and cancels any pending press.
            _MouseIndex = -1;
            _HoverXIndex = -1;
            _indexOnDown = -1;
            _indexOnDownDelete = -1;
            viewpointsListBox.Invalidate();
        }

        /// <summary>
        /// OwnerDrawVariable makes the ListBox call MeasureItem for each added item and DrawItem to
        /// paint it. The list's mouse handlers are wired here, and the remaining handlers are wired
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            viewpointsListBox = new ListBox();
            button_AddViewpoint = new Button();
            SuspendLayout();
            // 
            // viewpointsListBox
            // 
            viewpointsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            viewpointsListBox.DrawMode = DrawMode.OwnerDrawVariable;
            viewpointsListBox.FormattingEnabled = true;
            viewpointsListBox.Location = new Point(13, 44);
            viewpointsListBox.Name = "viewpointsListBox";
            viewpointsListBox.Size = new Size(346, 441);
            viewpointsListBox.TabIndex = 0;
            viewpointsListBox.DrawItem += new DrawItemEventHandler(viewpointsListBox_DrawItem);
            viewpointsListBox.MeasureItem += new MeasureItemEventHandler(viewpointsListBox_MeasureItem);
            viewpointsListBox.MouseDown += new MouseEventHandler(viewpointsListBox_MouseDown);
            viewpointsListBox.MouseLeave += new EventHandler(viewpointsListBox_MouseLeave);
            viewpointsListBox.MouseMove += new MouseEventHandler(viewpointsListBox_MouseMove);
            viewpointsListBox.MouseUp += new MouseEventHandler(viewpointsListBox_MouseUp);
            // 
            // button_AddViewpoint
            // 
            button_AddViewpoint.Location = new Point(13, 12);
            button_AddViewpoint.Name = "button_AddViewpoint";
            button_AddViewpoint.Size = new Size(120, 23);
            button_AddViewpoint.TabIndex = 1;
            button_AddViewpoint.Text = "Add Viewpoint";
            button_AddViewpoint.UseVisualStyleBackColor = true;
            // 
            // ViewpointsDialog
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(371, 497);
            Controls.Add(button_AddViewpoint);
            Controls.Add(viewpointsListBox);
            Name = "ViewpointsDialog";
            Text = "Viewpoints";
            ResumeLayout(false);
        }
    }
}
