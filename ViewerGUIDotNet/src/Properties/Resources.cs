namespace ViewerGUIDotNet.Properties
{
    /// <summary>
    /// Resources of the viewer window. The application icon is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Icon BIMXIcons
        {
            get
            {
                using (System.Drawing.Bitmap blank = new System.Drawing.Bitmap(32, 32))
                {
                    return System.Drawing.Icon.FromHandle(blank.GetHicon());
                }
            }
        }
    }
}
