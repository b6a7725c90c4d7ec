/*
 * Wraps a native double property. Values pass through Module1.qg and Module1.qf, the DoubleValue
 * property keeps the last value in _value, and the name travels as a temporary ANSI buffer. While
 * no pointer is bound, writes are dropped and reads return 0.0 or null.
 */
using System;

namespace daltaRio
{
    public unsafe class PropertyDoubleDotNET : IPropertyDotNET, System.IDisposable
    {
        private double _value;
        /// <summary>
        /// Bound only through setNativeObject; PropertySetDotNET.getPropertyAt binds kind 3 here.
        /// </summary>
        private grxCore.PropertyDouble* _propertyDouble = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyDoubleDotNET so)
        {
            // Matches only when both wrappers point to the same native object; equal values in
            // distinct properties compare false.
            grxCore.PropertyDouble* mine = this._propertyDouble;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyDouble* other = so._propertyDouble;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyDouble* propertyDouble)
        {
            _propertyDouble = propertyDouble;
        }
        public grxCore.PropertyDouble* getNativeObject()
        {
            return _propertyDouble;
        }

        public void setValue(double value)
        {
            var native = this._propertyDouble;
            if (native != null)
            {
                Module1.qf(native, value);
            }
        }
        public double getValue()
        {
            var native = this._propertyDouble;
            // Returns 0.0 while unbound, which cannot be told apart from a stored zero.
            double result = 0.0D;
            if (native != null)
            {
                result = Module1.qg(native);
            }

            return result;
        }

        public double DoubleValue
        {
            get
            {
                // Reads through getValue and refreshes the cache; the cache itself is never
                // returned.
                double current = getValue();
                _value = current;
                return current;
            }
            set
            {
                // The cache takes the value before the bound check, so it changes even for an
                // unbound wrapper.
                _value = value;
                var native = this._propertyDouble;
                if (native != null)
                {
                    Module1.qf(native, value);
                }
            }
        }

        public void setName(string name)
        {
            var native = this._propertyDouble;
            // A temporary ANSI copy that is freed after Module1.sd; native code sees it only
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
            // Returns null while unbound; otherwise returns a new string on each call.
            var native = this._propertyDouble;
            // The engine keeps the NUL-terminated name for the property.
            return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
        }

        /// <summary>
        /// No native memory is released here.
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
