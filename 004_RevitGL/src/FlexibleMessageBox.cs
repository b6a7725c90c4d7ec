using System.Drawing;
using System.Windows.Forms;

namespace RevitGL
{
    /// <summary>
    /// A message box for long texts: the text scrolls in a box that grows with it up to two
    /// thirds of the screen.
    /// </summary>
    public class FlexibleMessageBox : Form
    {
        private TextBox _textBox;
        private Button _okButton;

        public static DialogResult Show(string text, string caption)
        {
            using (FlexibleMessageBox box = new FlexibleMessageBox(text, caption))
            {
                return box.ShowDialog();
            }
        }

        private FlexibleMessageBox(string text, string caption)
        {
            InitializeComponent();
            Text = caption;
            _textBox.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            Size needed = TextRenderer.MeasureText(_textBox.Text, _textBox.Font);
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            ClientSize = new Size(System.Math.Min(System.Math.Max(needed.Width + 40, 300), screen.Width * 2 / 3),
                                  System.Math.Min(needed.Height + 80, screen.Height * 2 / 3));
        }

        private void InitializeComponent()
        {
            _textBox = new TextBox();
            _okButton = new Button();
            SuspendLayout();
            _textBox.Multiline = true;
            _textBox.ReadOnly = true;
            _textBox.ScrollBars = ScrollBars.Both;
            _textBox.WordWrap = false;
            _textBox.Dock = DockStyle.Fill;
            _okButton.Text = "OK";
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Dock = DockStyle.Bottom;
            Controls.Add(_textBox);
            Controls.Add(_okButton);
            AcceptButton = _okButton;
            StartPosition = FormStartPosition.CenterScreen;
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
