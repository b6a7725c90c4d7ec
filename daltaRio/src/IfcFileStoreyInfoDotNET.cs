/*
 * Gives managed read access to one native storey list set through setNativeStoreyInfo. Until that
 * call, or after a null pointer is set, the getters answer as if the list were empty: null name,
 * zero storeys, null for any position. Dispose frees nothing, since the pointer is borrowed.
 */
using System;

namespace daltaRio
{
    /// <summary>
    /// The storeys of one imported IFC file, in the order the import added them. The pointer is
    /// borrowed.
    /// </summary>
    public unsafe class IfcFileStoreyInfoDotNET : IDisposable
    {
        private grxCore.StoreyInfo* _storeyInfo = null;

        internal void setNativeStoreyInfo(grxCore.StoreyInfo* storeyInfo)
        {
            _storeyInfo = storeyInfo;
        }

        public string getFileName()
        {
            var native = this._storeyInfo;
            return native == null ? null : new string(grxCore.Module1.getStoreyInfoFileName(native));
        }
        public int getNumStoreys()
        {
            var native = this._storeyInfo;
            return native == null ? 0 : (int)grxCore.Module1.getStoreyInfoNumberOfStoreys(native);
        }
        public string getStoreyNameAt(int pos)
        {
            var native = this._storeyInfo;
            // The uint cast turns a negative pos into a huge value, so one comparison rejects both
            // pos < 0 and pos >= count; for example, pos -1 becomes 4294967295 and gives null.
            if (native == null || (uint)pos >= grxCore.Module1.getStoreyInfoNumberOfStoreys(native))
            {
                return null;
            }
            return new string(grxCore.Module1.getStoreyInfoNameAt(native, (uint)pos));
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize((object)this);
        }
    }
}
