/*
 * Wraps a native property set and gives access to its name, its property count, and each property
 * as a typed wrapper. getPropertyAt does the dispatch: it checks the position against Module1.sl,
 * asks for the property kind, and wraps the pointer in the matching typed wrapper, returned as the
 * IPropertyDotNET base. Instances come from IPropertyHolderDotNET.getPropertySetAt or from the
 * constructors, and, like the other wrappers, they free nothing.
 */
using System;

namespace daltaRio
{
    public unsafe class PropertySetDotNET : IDisposable
    {
        /// <summary>
        /// Null after the parameterless constructor; every method then returns 0, null or false, or
        /// does nothing.
        /// </summary>
        private grxCore.PropertySet* _propertySet = null;

        /// <summary>
        /// Stores the pointer as given; null is accepted and leaves the wrapper unbound.
        /// </summary>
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
            // Compares pointers: two wrappers built over one native set match, and an unbound
            // wrapper never does.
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

        /// <summary>
        /// Returns 0 while unbound; the same Module1.sl value bounds getPropertyAt.
        /// </summary>
        public int getNumberOfProperties()
        {
            int count = 0;
            var native = this._propertySet;
            if (native != null)
            {
                count = (int)Module1.sl(native);
            }

            return count;
        }

        public void setName(string name)
        {
            var native = this._propertySet;
            // The ANSI buffer lives only until the FreeHGlobal below, so the pointer handed to
            // Module1.sj is valid only for that call.
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            var nameChars = (sbyte*)nameBuffer.ToPointer();
            if (native != null)
            {
                Module1.sj(native, nameChars);
            }

            System.IntPtr toFree = new System.IntPtr((void*)nameChars);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(toFree);
        }

        public string getName()
        {
            var native = this._propertySet;
            // Returns null while unbound; otherwise returns a new managed string.
            return native == null ? null : new string(grxCore.Module1.getPropertySetName(native));
        }

        /// <summary>
        /// Returns the typed wrapper that matches the native property, or null when out of range.
        /// </summary>
        public IPropertyDotNET getPropertyAt(int pos)
        {
            var native = this._propertySet;
            // Also returns null for an unbound set; a negative pos wraps to a large uint and fails
            // the same test.
            if (native == null || (uint)pos >= Module1.sl(native))
            {
                return null;
            }
            grxCore.IProperty* property = grxCore.Module1.getPropertyAt(native, (uint)pos);
            // Each case casts the generic pointer to the native type for its kind; for example,
            // kind 3 gives a PropertyDoubleDotNET over a PropertyDouble*. Every call builds a new
            // wrapper.
            switch (grxCore.Module1.getPropertyKind(property))
            {
                case 0: { var wrapper = new PropertyBoolDotNET(); wrapper.setNativeObject((grxCore.PropertyBool*)property); return wrapper; }
                case 1: { var wrapper = new PropertyIntDotNET(); wrapper.setNativeObject((grxCore.PropertyInt*)property); return wrapper; }
                case 2: { var wrapper = new PropertyFloatDotNET(); wrapper.setNativeObject((grxCore.PropertyFloat*)property); return wrapper; }
                case 3: { var wrapper = new PropertyDoubleDotNET(); wrapper.setNativeObject((grxCore.PropertyDouble*)property); return wrapper; }
                case 4: { var wrapper = new PropertyStringDotNET(); wrapper.setNativeObject((grxCore.PropertyString*)property); return wrapper; }
                case 5: { var wrapper = new PropertyVec3DotNET(); wrapper.setNativeObject((grxCore.PropertyVec3*)property); return wrapper; }
                case 6: { var wrapper = new PropertyVec4DotNET(); wrapper.setNativeObject((grxCore.PropertyVec4*)property); return wrapper; }
                // Every kind outside 0 to 6, not just one value, lands here and is treated as an
                // int array.
                default: { var wrapper = new PropertyIntArrayDotNET(); wrapper.setNativeObject((grxCore.PropertyIntArray*)property); return wrapper; }
            }
        }

        /// <summary>
        /// Nothing is released.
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
