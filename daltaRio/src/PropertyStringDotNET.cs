/*
 * Wraps a native string property. Values and names go to native code as temporary ANSI buffers,
 * and reads come back as new managed strings. StringValue routes both directions through getValue
 * and setValue and keeps the last value in _value. Without a bound pointer, writes are dropped and
 * reads return null.
 */
using System;

namespace daltaRio
{
    public unsafe partial class PropertyStringDotNET : IPropertyDotNET, System.IDisposable
    {
        private string _value;
        /// <summary>
        /// PropertySetDotNET.getPropertyAt binds this pointer for kind 4.
        /// </summary>
        private grxCore.PropertyString* _propertyString = null;
        private string _className;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyStringDotNET so)
        {
            // True only for one shared native object; equal text in two properties gives false.
            grxCore.PropertyString* mine = this._propertyString;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyString* other = so._propertyString;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public void setNativeObject(grxCore.PropertyString* propertyString)
        {
            _propertyString = propertyString;
        }
        public grxCore.PropertyString* getNativeObject()
        {
            return _propertyString;
        }

        public void setValue(string value)
        {
            var native = this._propertyString;
            // The value is converted to ANSI in unmanaged memory and freed once Module1.si
            // returns, so the pointer is valid only during that call. A null value becomes a null
            // pointer.
            var valueBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            var valueChars = (sbyte*)valueBuffer.ToPointer();
            if (native != null)
            {
                Module1.si(native, valueChars);
            }

            System.IntPtr toFree = new System.IntPtr((void*)valueChars);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(toFree);
        }
        public string StringValue
        {
            get
            {
                // Reading refreshes the cache from native code; the getter never returns the
                // cached string, so an unbound wrapper reads null.
                string current = this.getValue();
                _value = current;
                return current;
            }
            set
            {
                // Updates the cache first, then writes to native code; setValue skips the native
                // write when unbound.
                _value = value;
                setValue(value);
            }            
        }

        public void setName(string name)
        {
            var native = this._propertyString;
            // Follows the same temporary-buffer rule as setValue, with Module1.sd receiving the
            // pointer.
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
            var native = this._propertyString;
            // The engine keeps the NUL-terminated name for the property.
            return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
        }

        public string getValue()
        {
            // Makes a new managed copy each time; returns null while unbound.
            var native = this._propertyString;
            return native == null ? null : new string(grxCore.Module1.getPropertyStringValue(native));
        }

        /// <summary>
        /// No native memory is freed.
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
