using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over the native file-IO info: the current file name and whether the scene
    /// changed since it was loaded or saved. The pointer is borrowed.
    /// </summary>
    public unsafe class FileIOInfoManagerDotNET : IDisposable
    {
        private grxCore.FileIOInfoManager* _fileIOInfoManager = null;

        public void setNativeFileIOInfoManager(grxCore.FileIOInfoManager* fileIOInfoManager)
        {
            _fileIOInfoManager = fileIOInfoManager;
        }

        public bool hasAnyChanges()
        {
            var native = this._fileIOInfoManager;
            return native != null && grxCore.Module1.hasAnyChanges(native);
        }
        public bool hasGeometryChanges()
        {
            var native = this._fileIOInfoManager;
            return native != null && grxCore.Module1.hasGeometryChanges(native);
        }
        public bool hasFileNameGrz()
        {
            var native = this._fileIOInfoManager;
            return native != null && grxCore.Module1.hasFileNameGrz(native);
        }
        public string getFileNameGrz()
        {
            var native = this._fileIOInfoManager;
            if (native == null)
            {
                return null;
            }
            // The engine keeps the NUL-terminated name for the object.
            return new string(grxCore.Module1.getFileNameGrz(native));
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize((object)this);
        }
    }
}
