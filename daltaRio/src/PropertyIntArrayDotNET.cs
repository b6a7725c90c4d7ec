/*
 * Wraps a native PropertyIntArray pointer as an IPropertyDotNET. It copies the property's name and
 * its values out into managed strings, and writes a new name back through a native call. Wrappers
 * are compared by pointer identity. Each getter returns null when no native object is set.
 */
using System;
using System.Runtime.InteropServices;
using grxCore;

namespace daltaRio
{
    public class PropertyIntArrayDotNET : IPropertyDotNET, IDisposable
    {
        private unsafe PropertyIntArray* _propertyIntArray;

        private string _className;

        public override string getClassName()
        {
            return _className;
        }

        /// <summary>
        /// Returns true only when both wrappers hold the same non-null pointer, so an unset wrapper
        /// matches nothing, not even itself.
        /// </summary>
        public unsafe bool isSameAs(PropertyIntArrayDotNET so)
        {
            if (_propertyIntArray == null) return false;

            PropertyIntArray* s = so._propertyIntArray;
            if (s == null) return false;

            if (s == _propertyIntArray) return true;
            return false;
        }

        public unsafe void setNativeObject(PropertyIntArray* propertyIntArray)
        {
            _propertyIntArray = propertyIntArray;
        }

        public unsafe PropertyIntArray* getNativeObject()
        {
            return _propertyIntArray;
        }

        public unsafe void setName(string name)
        {
            // The name is copied into unmanaged ANSI memory only for the native call and is freed
            // straight after it, even when no native object is set. The native side therefore
            // cannot keep this pointer past the call.
            sbyte* cname = (sbyte*)Marshal.StringToHGlobalAnsi(name).ToPointer();
            if (_propertyIntArray != null)
            { IMPORT.RxSetName(_propertyIntArray, cname); }

            IntPtr ptr = new IntPtr((void*)cname);
            Marshal.FreeHGlobal(ptr);
        }

        public unsafe string getName()
        {
            // The pointer is reinterpreted as IProperty* for the shared name getter, and new
            // string copies the returned characters up to the first zero byte.
            return _propertyIntArray == null ? null : new string(grxCore.Module1.getPropertyName((grxCore.IProperty*)_propertyIntArray));
        }

        /// <summary>
        /// The values separated by commas.
        /// </summary>
        public unsafe string getValueAsString()
        {
            return _propertyIntArray == null ? null : new string(grxCore.Module1.getPropertyIntArrayValueAsString(_propertyIntArray));
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
