using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Takes a form to full screen, without border, over its screen or over all screens (the
    /// dual-screen VR mode), and back to the bounds and state it had before.
    /// </summary>
    public class FormState
    {
        private FormWindowState _windowState;
        private FormBorderStyle _borderStyle;
        private bool _topMost;
        private Rectangle _bounds;

        private bool _isMaximized = false;
        private bool _isMaximizedOculusDual = false;

        public bool IsMaximized
        {
            get { return _isMaximized; }
        }

        public bool IsMaximizedOculusDual
        {
            get { return _isMaximizedOculusDual; }
        }

        public void Maximize(Form targetForm)
        {
            if (_isMaximized)
            {
                return;
            }
            Save(targetForm);
            _isMaximized = true;
            Cover(targetForm, Screen.FromControl(targetForm).Bounds);
        }

        public void Restore(Form targetForm)
        {
            if (!_isMaximized)
            {
                return;
            }
            _isMaximized = false;
            Load(targetForm);
        }

        /// <summary>
        /// Covers the union of all screens, so the two halves of the stereo image reach both displays.
        /// </summary>
        public void MaximizeOculusDual(Form targetForm)
        {
            if (_isMaximizedOculusDual)
            {
                return;
            }
            Save(targetForm);
            _isMaximizedOculusDual = true;

            Rectangle allScreens = Rectangle.Empty;
            foreach (Screen screen in Screen.AllScreens)
            {
                allScreens = allScreens.IsEmpty ? screen.Bounds : Rectangle.Union(allScreens, screen.Bounds);
            }
            Cover(targetForm, allScreens);
        }

        public void RestoreOculusDual(Form targetForm)
        {
            if (!_isMaximizedOculusDual)
            {
                return;
            }
            _isMaximizedOculusDual = false;
            Load(targetForm);
        }

        private void Save(Form targetForm)
        {
            _windowState = targetForm.WindowState;
            _borderStyle = targetForm.FormBorderStyle;
            _topMost = targetForm.TopMost;
            _bounds = targetForm.Bounds;
        }

        private void Load(Form targetForm)
        {
            targetForm.WindowState = FormWindowState.Normal;
            targetForm.FormBorderStyle = _borderStyle;
            targetForm.TopMost = _topMost;
            targetForm.Bounds = _bounds;
            targetForm.WindowState = _windowState;
        }

        private void Cover(Form targetForm, Rectangle area)
        {
            // A maximized form keeps the task bar visible, so it is made normal before it is sized.
            targetForm.WindowState = FormWindowState.Normal;
            targetForm.FormBorderStyle = FormBorderStyle.None;
            targetForm.TopMost = true;
            targetForm.Bounds = area;
        }
    }
}
