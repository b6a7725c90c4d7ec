namespace ViewerGUIDotNet
{
    /// <summary>
    /// The SketchUp options of opening or adding a file: as SkpOptionsDialog, with the second
    /// option duplicating two-sided faces instead of appending the file as a link.
    /// </summary>
    public class SkpOptionsDialog_New : SkpOptionsDialog
    {
        public SkpOptionsDialog_New()
        {
            this.checkBox_AppendAsLink.Name = "checkBox_DuplicateTwoSided";
            this.checkBox_AppendAsLink.Text = "Duplicate two-sided faces";
            this.Name = "SkpOptionsDialog_New";
        }

        public bool duplicateTwoSided()
        {
            return appendAsLink();
        }
    }
}
