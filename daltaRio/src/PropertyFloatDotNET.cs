/*
 * Wraps a native float property. Reads go through Module1.pz and writes through Module1.py,
 * FloatValue keeps the last value in _value, and names are handed over as temporary ANSI buffers.
 * Without a bound pointer, nothing reaches native code and reads return 0.0F or null.
 */
using System;

namespace daltaRio
{
    public unsafe class PropertyFloatDotNET : IPropertyDotNET, System.IDisposable
    {
        private float _value;
        /// <summary>
        /// Set by setNativeObject; PropertySetDotNET.getPropertyAt binds kind 2 here.
        /// </summary>
        private grxCore.PropertyFloat* _propertyFloat = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyFloatDotNET so)
        {
            // Pointer identity test: two wrappers over one native float match, equal values in
            // separate properties do not, and an unbound side gives false.
            grxCore.PropertyFloat* mine = this._propertyFloat;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyFloat* other = so._propertyFloat;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyFloat* propertyFloat)
        {
            _propertyFloat = propertyFloat;
        }
        public grxCore.PropertyFloat* getNativeObject()
        {
            return _propertyFloat;
        }

        public void setValue(float value)
        {
            var native = this._propertyFloat;
            if (native != null)
            {
                Module1.py(native, value);
            }
        }
        public float getValue()
        {
            var native = this._propertyFloat;
            // Returns 0.0F while unbound, the same as a stored zero.
            float result = 0.0F;
            if (native != null)
            {
                result = Module1.pz(native);
            }

            return result;
        }

        public float FloatValue
        {
            get
            {
                // Always reads from native code and only stores the result in _value; the cache is
                // never returned.
                float current = getValue();
                _value = current;
                return current;
            }
            set
            {
                // The cache is written first, so it changes even when no native pointer is bound.
                _value = value;
                var native = this._propertyFloat;
                if (native != null)
                {
                    Module1.py(native, value);
                }
            }
        }

        public void setName(string name)
        {
            var native = this._propertyFloat;
            // The ANSI buffer is freed once Module1.sd returns, so the pointer is valid only
            // during that call.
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
            // Returns null while unbound; otherwise returns a fresh managed string on each call.
            var native = this._propertyFloat;
            // The engine keeps the NUL-terminated name for the property.
            return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
        }

        /// <summary>
        /// Nothing is released, and the pointer stays bound.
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
