using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over the native event manager; it only borrows the pointer.
    /// </summary>
    public unsafe class EventManagerDotNET : IDisposable
    {
        private grxCore.EventManager* _eventManager = null;

        public void setNativeEventManager(grxCore.EventManager* eventManager)
        {
            _eventManager = eventManager;
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize((object)this);
        }
    }
}
