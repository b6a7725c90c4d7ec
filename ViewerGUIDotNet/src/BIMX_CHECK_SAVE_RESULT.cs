namespace ViewerGUIDotNet
{
    /// <summary>
    /// What the user chose in the save prompt before the scene is closed or replaced.
    /// </summary>
    public enum BIMX_CHECK_SAVE_RESULT
    {
        USER_CANCELED,
        USER_PRESSED_NO,
        USER_SAVED,
        USER_SAVED_AS
    }
}
