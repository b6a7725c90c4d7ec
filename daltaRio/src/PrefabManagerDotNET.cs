/*
 * Wraps a native PrefabManager pointer, set through the constructor or setNativePrefabManager, and
 * exposes its root group as a GroupDotNET and its instance count. Both queries check the pointer
 * for null and then return an unset group or zero rather than calling native code. Dispose frees
 * nothing, so the native manager is owned outside this wrapper.
 */
using System;

using grxCore;

namespace daltaRio
{
    public class PrefabManagerDotNET : IDisposable
    {
        private unsafe PrefabManager* _prefabManager;

        public unsafe PrefabManagerDotNET(PrefabManager* prefabManager)
        {
            _prefabManager = prefabManager;
        }

        public unsafe PrefabManagerDotNET()
        {
            _prefabManager = null;
        }

        public unsafe void setNativePrefabManager(PrefabManager* prefabManager)
        {
            _prefabManager = prefabManager;
        }

        public unsafe PrefabManager* getNativePrefabManager()
        {
            return _prefabManager;
        }

        /// <summary>
        /// Builds a new GroupDotNET on each call and never returns null; with no manager,
        /// setNativeGroup is never called on it.
        /// </summary>
        public unsafe GroupDotNET getRootGroup()
        {
            GroupDotNET groupDotNET = new GroupDotNET();
            if (_prefabManager != null)
            {
                groupDotNET.setNativeGroup(IMPORT.RxGetPrefabManagerRootGroup(_prefabManager));
            }

            return groupDotNET;
        }

        public unsafe int getNumInstances()
        {
            int num = 0;
            if (_prefabManager != null)
            {
                num = IMPORT.RxGetPrefabManagerNumInstance(_prefabManager);
            }

            return num;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
