/*
 * A Windows Forms control that hands mouse, keyboard, focus and window-lifetime events to a native
 * scene handler through a raw pointer and the Module1 functions. The owner must supply the
 * pointer, the scene-handler callback interface and the main-form interface through the setters
 * before input arrives, because the input handlers pass the pointer straight on. Vertical
 * coordinates are flipped before forwarding so that y counts up from the bottom edge. A
 * right-button release toggles a mode held in _middleIsDown that hides the cursor and blocks
 * forwarding of left and middle clicks. Losing focus or destroying the handle winds this state
 * down.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;


namespace daltaRio 
{
    /// <summary>
    /// Callbacks into the owner of the native scene. The control itself calls only
    /// shutDownSceneHandler, and only when its window handle is destroyed.
    /// </summary>
    public interface SceneHandlerInterfaceDotNET
    {
        void processEvents();
        void shutDownSceneHandler();
    }

    public partial class SceneHandlerControlDotNET : Control
    {
        // Use this to know if touch is being used.
        private bool                      _isTouching;
        // Disable activity on mouse move event.  Instead poll mouse x,y to move camera.
        private bool                      _useEventBasedMousePosTracking;
        /// <summary>
        /// These are updated only when event-based tracking is on, with Y stored from the bottom
        /// edge: with Height 600 and e.Y 100, _mouseY becomes 500.
        /// </summary>
        private int                       _mouseX;
        private int                       _mouseY;
        // Test to see if we can get relative mouse coordinates directly from DirectX.
        private bool                      _usingRawMouseInput;
        /// <summary>
        /// Both are reset to zero on each right-button release while raw input is enabled.
        /// </summary>
        private int                       _rawMouseX;
        private int                       _rawMouseY;

        /// <summary>
        /// Native handler that Module1 calls receive. It is null until setSceneHandler runs, and it
        /// is set back to null by dispose paths and on handle destruction.
        /// </summary>
        private unsafe grxCore.SceneHandler*   _sceneHandler;
        private bool                      _doRendering;
        private bool                      _leftIsDown;
        private bool                      _rightIsDown;
        private bool                      _middleIsDown;
        private bool                      _sendMouseMoveEvent;
        private bool                      _shiftIsDown;
        /// <summary>
        /// Window coordinates, unflipped, of the last right-button release; OnLostFocus flips Y and
        /// sends them when it leaves the hidden-cursor mode.
        /// </summary>
        private int                       _mouseXDown;
        private int                       _mouseYDown;
        /// <summary>
        /// One Size entry is appended on every size change, so the list grows with each resize.
        /// </summary>
        private ArrayList                 _resizeEvents;
        private IViewerGUIMainFormDotNET  _viewerGUIMainFormDotNET;
        private SceneHandlerInterfaceDotNET _sceneHandlerInterfaceDotNET;

#pragma warning disable 1591 // Should we bother with doc comments on ctor and Dispose?
        /// <summary>
        /// Only fields are initialised here; if anything throws, the base control is disposed
        /// before the exception is rethrown so a half-built control is not left alive.
        /// </summary>
        public unsafe SceneHandlerControlDotNET()
        {
            try
            {
                this._resizeEvents = new ArrayList();
                this._sceneHandler = null;
                this._sceneHandlerInterfaceDotNET = null;
                this._viewerGUIMainFormDotNET = null;
                this._doRendering = true;
                this._leftIsDown = false;
                this._rightIsDown = false;
                this._middleIsDown = false;
                this._shiftIsDown = false;
                this._isTouching = false;
                this._useEventBasedMousePosTracking = false;

                this._usingRawMouseInput = false;
                this._rawMouseX = 0;
                this._rawMouseY = 0;

                this._sendMouseMoveEvent = true;
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }
#pragma warning restore 1591

        /// <summary>
        /// Both destruct helpers only drop the reference; no native memory is released by them.
        /// </summary>
        private unsafe void destruct()
        {
            this._sceneHandler = null;
        }

        private unsafe void virtualDestruct()
        {
            this._sceneHandler = null;
        }

        /// <summary>
        /// Perform_Dispose only clears the native pointer; the Control itself is not disposed by
        /// this call.
        /// </summary>
        public void closeAndDelete()
        {
            this.Perform_Dispose(true);
        }

        /// <summary>
        /// Must be called before input events reach the control, since mouse-down and key-down
        /// handlers pass this pointer to Module1 without checking it.
        /// </summary>
        public unsafe void setSceneHandler(grxCore.SceneHandler* sceneHandler)
        {
            this._sceneHandler = sceneHandler;
        }

        public void setSceneHandlerInterface(SceneHandlerInterfaceDotNET sceneHandlerInterfaceDotNET)
        {
            this._sceneHandlerInterfaceDotNET = sceneHandlerInterfaceDotNET;
        }

        public void setViewerGUIMainForm(IViewerGUIMainFormDotNET viewerGUIMainFormDotNET)
        {
            this._viewerGUIMainFormDotNET = viewerGUIMainFormDotNET;
        }

        public void setDoRendering(bool doRendering)
        {
            this._doRendering = doRendering;
        }

        public void renderScene()
        {
            this.DoRenderScene();
        }

        protected unsafe void Perform_Dispose(bool b)
        {
            this._sceneHandler = null;
        }

        /// <summary>
        /// Keeps the low 16 bits: 0x12345678 gives 0x5678, and a negative input still yields a
        /// value in 0..65535.
        /// </summary>
        protected int LoWord(int number)
        {
            return (number & 0xffff);
        }

        // Shut down the scene handler when the control (window) is destroyed.
        protected override unsafe void OnHandleDestroyed(EventArgs e)
        {
            // The pointer is cleared only when an interface is set; without one,
            // shutDownSceneHandler is not called and the pointer is kept.
            if (this._sceneHandlerInterfaceDotNET != null)
            {
                this._sceneHandlerInterfaceDotNET.shutDownSceneHandler();
                this._sceneHandler = null;
            }
            base.OnHandleDestroyed(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (this._viewerGUIMainFormDotNET != null)
            {
                // The status bar is told the new client width and height before the size is
                // queued.
                this._viewerGUIMainFormDotNET.setScreenResolutionStatusBarPanel(this.Size.Width, this.Size.Height);
            }

            ArrayList hResizeEvents;
            Size hRenderSize = new Size(this.Size.Width, this.Size.Height);
            hResizeEvents = this._resizeEvents;
            if (hResizeEvents != null)
            {
                hResizeEvents.Add(hRenderSize);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Null method is in order to not have OnPaint called from StarViewer.
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Null method is in order to not have OnPaintBackground called from StarViewer.
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only when event-based tracking is on; otherwise the move still reaches base handlers
            // but nothing is stored.
            if (this._useEventBasedMousePosTracking)
            {
                this._mouseX = e.X;
                this._mouseY = this.Height - e.Y;
            }
            base.OnMouseMove(e);
        }

        protected override unsafe void OnMouseDown(MouseEventArgs e)
        {
            int y;
            bool ctrlDown;
            bool shiftDown;

            // Taking focus here is what lets the later key and focus-loss handlers fire for this
            // control.
            this.Focus();

            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        this._leftIsDown = true;
                        // While the hidden-cursor mode is on, left presses change only the flag
                        // and are not forwarded.
                        if (!this._middleIsDown)
                        {
                            ctrlDown = false;
                            // An exact comparison with Keys.Control means Ctrl alone counts;
                            // Ctrl+Shift leaves both ctrlDown and shiftDown false.
                            if (Control.ModifierKeys == Keys.Control)
                            {
                                ctrlDown = true;
                            }
                            shiftDown = false;
                            if (Control.ModifierKeys == Keys.Shift)
                            {
                                shiftDown = true;
                            }

                            // Flip to bottom-origin: Height 480 and e.Y 30 send y = 450.
                            y = this.Height - e.Y;
                            Module1.adp(this._sceneHandler, e.X, y, ctrlDown, shiftDown);
                        }
                        break;
                    }
                // A right press only records the state; all its work happens on release.
                case MouseButtons.Right:
                    {
                        this._rightIsDown = true;
                        break;
                    }
                case MouseButtons.Middle:
                    {
                        if (!this._middleIsDown)
                        {
                            y = this.Height - e.Y;
                            Module1.adr(this._sceneHandler, e.X, y);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            base.OnMouseDown(e);
        }

        protected override unsafe void OnMouseUp(MouseEventArgs e)
        {
            int y;
            bool ctrlDown;
            bool shiftDown;

            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        this._leftIsDown = false;
                        if (!this._middleIsDown)
                        {
                            ctrlDown = false;
                            if (Control.ModifierKeys == Keys.Control)
                            {
                                ctrlDown = true;
                            }
                            shiftDown = false;
                            if (Control.ModifierKeys == Keys.Shift)
                            {
                                shiftDown = true;
                            }

                            y = this.Height - e.Y;
                            Module1.ado(this._sceneHandler, e.X, y, ctrlDown, shiftDown);
                        }
                        break;
                    }
                case MouseButtons.Right:
                    {
                        this._rightIsDown = false;
                        // Each right release flips the mode: the first hides the cursor and sets
                        // _middleIsDown, the next shows it and clears the flag.
                        if (this._middleIsDown)
                        {
                            this._middleIsDown = false;
                            Cursor.Show();
                        }
                        else
                        {
                            this._middleIsDown = true;
                            Cursor.Hide();
                        }
                        // With raw input the scene gets origin 0,0 and the raw counters restart;
                        // otherwise it gets the release point with Y flipped. The unflipped point
                        // is kept in both cases.
                        if (this._usingRawMouseInput)
                        {
                            this._mouseXDown = e.X;
                            this._mouseYDown = e.Y;
                            this._rawMouseX = 0;
                            this._rawMouseY = 0;
                            Module1.adq(this._sceneHandler, 0, 0);
                        }
                        else 
                        {
                            this._mouseXDown = e.X;
                            this._mouseYDown = e.Y;
                            y = this.Height - e.Y;
                            Module1.adq(this._sceneHandler, e.X, y);
                        }
                        break;
                    }
                case MouseButtons.Middle:
                    {
                        // Like the left button, middle releases are ignored while the
                        // hidden-cursor mode is on.
                        if (!this._middleIsDown)
                        {
                            y = this.Height - e.Y;
                            Module1.ads(this._sceneHandler, e.X, y);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            base.OnMouseUp(e);
        }

        protected override unsafe void OnKeyDown(KeyEventArgs e)
        {
            // Every key press is forwarded as its raw KeyValue, with no modifier handling, before
            // base handlers run.
            int keyValue = e.KeyValue;
            Module1.adv(this._sceneHandler, keyValue);
            base.OnKeyDown(e);
        }

        protected override unsafe void OnKeyUp(KeyEventArgs e)
        {
            // Without both the main form and the native pointer, key-ups go only to base handlers.
            if (this._viewerGUIMainFormDotNET != null && this._sceneHandler != null)
            {
                // F8 toggles full screen and reports the resulting state to the scene; it is not
                // passed to adx or adw, and base.OnKeyUp is not called for it, so KeyUp
                // subscribers never see F8.
                if (e.KeyCode == Keys.F8)
                {
                    this._viewerGUIMainFormDotNET.toggleFullScreen();
                    if (this._viewerGUIMainFormDotNET.isFullScreen())
                    {
                        Module1.acz(this._sceneHandler, true);
                    }
                    else
                    {
                        Module1.acz(this._sceneHandler, false);
                    }
                }
                else
                {
                    int keyValue = e.KeyValue;
                    // Shift alone selects adx; no modifier or any other combination, such as
                    // Shift+Ctrl, selects adw.
                    if ((e.Modifiers) == Keys.Shift)
                    {
                        Module1.adx(this._sceneHandler, keyValue);
                    }
                    else
                    {
                        Module1.adw(this._sceneHandler, keyValue);
                    }
                    base.OnKeyUp(e);
                }
            }
            else
            {
                base.OnKeyUp(e);
            }
        }

        protected override unsafe void OnLostFocus(EventArgs e)
        {
            if (this._viewerGUIMainFormDotNET != null && this._sceneHandler != null)
            {
                bool isFullScreen = this._viewerGUIMainFormDotNET.isFullScreen();
                bool isOculusDualFullScreen = this._viewerGUIMainFormDotNET.isOculusDualFullScreen();
                // Focus loss ends the hidden-cursor mode the same way a second right release
                // would: the recorded release point is sent with Y flipped, then the cursor is
                // shown.
                if (this._middleIsDown)
                {
                    this._middleIsDown = false;
                    int y = this.Height - this._mouseYDown;
                    Module1.adq(this._sceneHandler, this._mouseXDown, y);
                    Cursor.Show();
                }
                // Both full-screen modes are left on focus loss; the state passed to acz is
                // queried again afterwards rather than reusing isFullScreen.
                if (isFullScreen)
                {
                    this._viewerGUIMainFormDotNET.toggleFullScreen();
                }
                if (isOculusDualFullScreen)
                {
                    this._viewerGUIMainFormDotNET.toggleOculusDualFullScreen();
                }
                if (this._viewerGUIMainFormDotNET.isFullScreen())
                {
                    Module1.acz(this._sceneHandler, true);
                }
                else
                {
                    Module1.acz(this._sceneHandler, false);
                }
                base.OnLostFocus(e);
            }
            else
            {
                base.OnLostFocus(e);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool A_0)
        {
            // The disposing path uses virtualDestruct and the finalizer path uses destruct. The
            // finally blocks make sure base disposal runs even if clearing the pointer throws.
            if (A_0)
            {
                try 
                { 
                    this.virtualDestruct(); 
                }
                finally 
                { 
                    base.Dispose(true); 
                }
            }
            else
            {
                try 
                { 
                    this.destruct(); 
                }
                finally 
                { 
                    base.Dispose(false); 
                }
            }
        }

    }
}
