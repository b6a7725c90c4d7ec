using System.Windows.Forms;
using ViewerGUIDotNet;

namespace RevitGL
{
    /// <summary>
    /// A message box for long texts: the viewer's DescriptionDialog, where the text scrolls.
    /// </summary>
    public static class FlexibleMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            using (DescriptionDialog box = new DescriptionDialog())
            {
                box.Text = caption;
                box.setTheDescription(text);
                return box.ShowDialog();
            }
        }
    }
}
