using System;

namespace daltaRio
{
    /// <summary>
    /// Implemented by the main form. The scene handler and its control call back into the form
    /// through it.
    /// </summary>
    public interface IViewerGUIMainFormDotNET
    {
        bool isFullScreen();
        bool isOculusDualFullScreen();
        void toggleFullScreen();
        void toggleOculusDualFullScreen();
        void setScreenResolutionStatusBarPanel(int width, int height);
        void onEngineEvent(String eventTypeStr, int sender);
    }
}
