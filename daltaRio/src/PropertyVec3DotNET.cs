/*
 * Wraps a native three-float vector property and exposes its components for editing;
 * ExpandableObjectConverter lets a property grid show X, Y and Z as sub-properties. The wrapper
 * keeps its own copy of the components in _x, _y and _z, and each write sends all three to
 * Module1.qb, so the cache must match the native value for a single-component write to leave the
 * other two unchanged. Only X reads back from native code; Y and Z are write-only here.
 */
using System;
using System.ComponentModel;

namespace daltaRio
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public unsafe class PropertyVec3DotNET : IPropertyDotNET, System.IDisposable
    {
        private grxCore.PropertyVec3* _propertyVec3 = null;
        private string _className;
        /// <summary>
        /// Component cache. All three start at zero and are filled by setValue or the setters; the
        /// X getter fills _x only.
        /// </summary>
        private float _x;
        private float _y;
        private float _z;

        public override string getClassName()
        {
            return _className;
        }


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(PropertyVec3DotNET so)
        {
            // Compares the native pointers; matching components in two separate properties do not
            // count.
            grxCore.PropertyVec3* mine = this._propertyVec3;
            if (mine == null)
            {
                return false;
            }

            grxCore.PropertyVec3* other = so._propertyVec3;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        public grxCore.PropertyVec3* getNativeObject()
        {
            return _propertyVec3;
        }

        public void setValue(Vec3DotNET value)
        {
            // The cache is filled even when unbound, so a later single-component write starts from
            // these values.
            _x = value.getX();
            _y = value.getY();
            float z = value.getZ();
            _z = z;
            var native = this._propertyVec3;
            if (native != null)
            {
                Module1.qb(native, _x, _y, z);
            }
        }

        public float X
        {
            get
            {
                var native = _propertyVec3;
                if (native != null)
                {
                    // Reads the float at the address Module1.qc returns and refreshes only _x; _y
                    // and _z are left as they are.
                    float x = *(float*)Module1.qc(native);
                    _x = x;
                }

                // An unbound wrapper returns the cached _x.
                return _x;
            }
            set
            {
                // All three components go to native code, the other two taken from the cache. For
                // example, with the native vector at (1, 2, 3) and a fresh cache, setting X to 5
                // writes (5, 0, 0).
                _x = value;
                var native = this._propertyVec3;
                if (native != null)
                {
                    Module1.qb(native, value, _y, _z);
                }
            }
        }
        public float Y
        {
            set
            {
                // Y has no getter; the write sends the cached _x and _z along with the new Y.
                _y = value;
                var native = this._propertyVec3;
                if (native != null)
                {
                    Module1.qb(native, _x, value, _z);
                }
            }
        }
        public float Z
        {
            set
            {
                // Sends the cached _x and _y with the new Z.
                _z = value;
                var native = this._propertyVec3;
                if (native != null)
                {
                    Module1.qb(native, _x, _y, value);
                }
            }
        }

        public void setName(string name)
        {
            var native = this._propertyVec3;
            // The ANSI copy is freed after Module1.sd returns, so it is valid only during that
            // call.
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
        /// Binding does not load the native components into the cache.
        /// </summary>
        public void setNativeObject(grxCore.PropertyVec3* propertyVec3)
        {
            _propertyVec3 = propertyVec3;
        }

            public string getName()
            {
                // Returns null while unbound; otherwise returns a new string on each call.
                var native = this._propertyVec3;
                // The engine keeps the NUL-terminated name for the property.
                return native == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)native));
            }

        /// <summary>
        /// Frees nothing.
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
