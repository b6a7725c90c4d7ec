/*
 * Declares the abstract IPropertyDotNET base, which the typed property wrappers share through
 * getClassName, and the wrapper for a native boolean property. The wrapper reads the value through
 * Module1.pv and writes it through Module1.pu, keeps the last value seen in _value, and sets or
 * reads the property name through ANSI strings. All native calls are skipped while no pointer is
 * bound; reads then return false or null.
 */
using System;

namespace daltaRio
{
    public unsafe abstract class IPropertyDotNET
    {
        public abstract string getClassName();
    }

    public unsafe class PropertyBoolDotNET : IPropertyDotNET, System.IDisposable
    {
        private bool _value;
        /// <summary>
        /// PropertySetDotNET.getPropertyAt binds this pointer for kind 0; this class never frees
        /// it.
        /// </summary>
        private grxCore.PropertyBool* _propertyBool = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyBoolDotNET so)
        {
            // Compares the native pointers, not the values. Two wrappers over one native property
            // match; two separate properties that both hold true do not. If either side is unbound
            // the result is false. so must not be null.
            grxCore.PropertyBool* mine = this._propertyBool;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyBool* other = so._propertyBool;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyBool* propertyBool)
        {
            _propertyBool = propertyBool;
        }
        public grxCore.PropertyBool* getNativeObject()
        {
            return _propertyBool;
        }

        public void setValue([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
        {
            var native = this._propertyBool;
            if (native != null)
            {
                Module1.pu(native, value);
            }
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool getValue()
        {
            var native = this._propertyBool;
            bool result = false;
            if (native != null)
            {
                result = Module1.pv(native);
            }

            return result;
        }

        public bool BooleanValue
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // The getter always reads from native code and only refreshes _value; the cached
                // value is never returned, so an unbound wrapper reads false even after a set.
                bool current = getValue();
                _value = current;
                return current;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                // _value is updated even when unbound; the native write happens only when a
                // pointer is bound.
                _value = value;
                var native = this._propertyBool;
                if (native != null)
                {
                    Module1.pu(native, value);
                }
            }
        }

        public void setName(string name)
        {
            var native = this._propertyBool;
            // The name is copied into unmanaged ANSI memory and freed right after Module1.sd
            // returns, so the pointer handed to native code is valid only during that call. The
            // buffer is allocated even when unbound.
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            var nameChars = (sbyte*)nameBuffer.ToPointer();
            if (native != null)
            {
                Module1.sd((grxCore.IProperty*)native, nameChars);
            }

            System.IntPtr toFree = new System.IntPtr((void*)nameChars);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(toFree);
        }

        public string getName()
        {
            // Returns null while unbound; otherwise builds a new managed string from the native
            // characters on each call.
            var native = this._propertyBool;
            // The engine keeps the NUL-terminated name for the property.
            return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
        }

        /// <summary>
        /// Disposing frees nothing and leaves the native pointer bound.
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
