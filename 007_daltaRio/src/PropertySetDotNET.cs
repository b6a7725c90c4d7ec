using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over a native property set; it only borrows the pointer and never releases
    /// it.
    /// </summary>
    public unsafe class PropertySetDotNET : IDisposable
    {
        private grxCore.PropertySet* _propertySet = null;

        public PropertySetDotNET(grxCore.PropertySet* propertySet)
        {
            _propertySet = propertySet;
        }
        public PropertySetDotNET()
        {
            _propertySet = null;
        }

        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertySetDotNET ps)
        {
            // Equality is native pointer identity; a null pointer on either side yields false.
            grxCore.PropertySet* mine = _propertySet;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertySet* other = ps._propertySet;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertySet* propertySet)
        {
            _propertySet = propertySet;
        }
        public grxCore.PropertySet* getNativeObject()
        {
            return _propertySet;
        }

        public int getNumberOfProperties()
        {
            int count = 0;
            var native = this._propertySet;
            if (native != null)
            {
                // The native count is cast to int; an unattached set reports zero.
                count = (int)Module1.sl(native);
            }

            return count;
        }

        public void setName(string name)
        {
            var native = this._propertySet;
            // The name is copied as ANSI into unmanaged memory for the native call.
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            var nameChars = (sbyte*)nameBuffer.ToPointer();
            if (native != null)
            {
                Module1.sj(native, nameChars);
            }

            // The copy is freed on every path, attached or not.
            System.IntPtr toFree = new System.IntPtr((void*)nameChars);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(toFree);
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize((object)this);
        }
    }
}
