/*
 * Wraps a native four-float vector property for writing and naming only. setValue passes the
 * components straight to Module1.qd without caching them, and setName gives Module1.sd a temporary
 * ANSI copy of the name. Neither does any native work while no pointer is bound.
 */
using System;

namespace daltaRio
{
    public unsafe class PropertyVec4DotNET : IPropertyDotNET, System.IDisposable
    {
        /// <summary>
        /// Bound by setNativeObject; PropertySetDotNET.getPropertyAt binds kind 6 here.
        /// </summary>
        private grxCore.PropertyVec4* _propertyVec4 = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyVec4DotNET so)
        {
            // Same-object test; two unbound wrappers compare false.
            grxCore.PropertyVec4* mine = this._propertyVec4;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyVec4* other = so._propertyVec4;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyVec4* propertyVec4)
        {
            _propertyVec4 = propertyVec4;
        }
        public grxCore.PropertyVec4* getNativeObject()
        {
            return _propertyVec4;
        }

        public void setValue(Vec4DotNET value)
        {
            // Nothing is stored when unbound, since this wrapper keeps no cache; the components
            // are read from value in X, Y, Z, W order.
            if (this._propertyVec4 != null)
            {
                Module1.qd(_propertyVec4, value.getX(), value.getY(), value.getZ(), value.getW());
            }
        }

        public void setName(string name)
        {
            var native = this._propertyVec4;
            // The buffer is freed after the call, so the pointer is valid only during Module1.sd.
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            var nameChars = (sbyte*)nameBuffer.ToPointer();
            if (native != null)
            {
                Module1.sd((grxCore.IProperty*)native, nameChars);
            }

            System.IntPtr toFree = new System.IntPtr((void*)nameChars);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(toFree);
        }

        /// <summary>
        /// No native memory is released.
        /// </summary>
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
