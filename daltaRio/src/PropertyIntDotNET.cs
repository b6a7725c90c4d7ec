/*
 * Wraps a native int property. Module1.px reads the value and Module1.pw writes it, IntValue keeps
 * the last value in _value, and setName passes a temporary ANSI name to Module1.sd. While unbound,
 * writes do nothing and reads return -1 or null.
 */
using System;

namespace daltaRio
{
    public unsafe class PropertyIntDotNET : IPropertyDotNET, System.IDisposable
    {
        private int _value;
        /// <summary>
        /// PropertySetDotNET.getPropertyAt binds kind 1 here through setNativeObject.
        /// </summary>
        private grxCore.PropertyInt* _propertyInt = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyIntDotNET so)
        {
            // True only when both wrappers share one native object; two unbound wrappers give
            // false.
            grxCore.PropertyInt* mine = this._propertyInt;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyInt* other = so._propertyInt;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyInt* propertyInt)
        {
            _propertyInt = propertyInt;
        }
        public grxCore.PropertyInt* getNativeObject()
        {
            return _propertyInt;
        }

        public void setValue(int value)
        {
            var native = this._propertyInt;
            if (native != null)
            {
                Module1.pw(native, value);
            }
        }
        public int getValue()
        {
            // The unbound default is -1, not 0, so a stored -1 and an unbound wrapper read the
            // same.
            int result = -1;
            var native = this._propertyInt;
            if (native != null)
            {
                result = Module1.px(native);
            }

            return result;
        }

        public int IntValue
        {
            get
            {
                // Reads from native code through getValue and refreshes _value, so the getter
                // returns -1 when unbound even after a set.
                int current = getValue();
                _value = current;
                return current;
            }
            set
            {
                // _value changes before the bound check; the native write happens only when bound.
                _value = value;
                var native = this._propertyInt;
                if (native != null)
                {
                    Module1.pw(native, value);
                }
            }
        }

        public void setName(string name)
        {
            var native = this._propertyInt;
            // Freed right after Module1.sd, so the ANSI pointer is valid only for that call.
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
            // Returns null while unbound; each call makes a new string.
            var native = this._propertyInt;
            // The engine keeps the NUL-terminated name for the property.
            return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
        }

        /// <summary>
        /// Disposing leaves the native property untouched.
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
