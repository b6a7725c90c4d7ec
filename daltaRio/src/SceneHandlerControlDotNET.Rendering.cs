using System.Drawing;

namespace daltaRio
{
    public partial class SceneHandlerControlDotNET
    {
        /// <summary>
        /// The last size queued by OnSizeChanged becomes the engine's viewport; the owner then
        /// hands the engine's events on. Drawing itself is the renderer's part.
        /// </summary>
        private unsafe void DoRenderScene()
        {
            if (!this._doRendering || this._sceneHandler == null)
            {
                return;
            }
            if (this._resizeEvents != null && this._resizeEvents.Count > 0)
            {
                Size lastSize = (Size)this._resizeEvents[this._resizeEvents.Count - 1];
                this._resizeEvents.Clear();
                grxCore.Module1.wo(this._sceneHandler, lastSize.Width, lastSize.Height);
            }
            if (this._sceneHandlerInterfaceDotNET != null)
            {
                this._sceneHandlerInterfaceDotNET.processEvents();
            }
        }
    }
}
