namespace ViewerGUIDotNet
{
    /// <summary>
    /// The mode the main form is started in. It decides the title and which menu items are
    /// enabled: the meeting viewer cannot open or save files, trial and node-locked runs have no
    /// collaboration, and only the developer mode creates the PLY item.
    /// </summary>
    public enum BIMXPLORER_APPLICATION_MODE
    {
        BIMX_DEVELOPER,
        BIMX_MEETING_VIEWER,
        BIMX_TRIAL,
        BIMX_NODELOCKED,
        BIMX_FLOATING
    }
}
