/*
 * Wraps a pointer to a native grxCore.ColorCodingObject and forwards each get and set call to
 * functions in dot_qmodelsshared_colorcoding_cpp or grxCore.Module1, with that pointer as the
 * first argument. Each forwarding member reads the pointer through getNativeColorCodingObject and
 * skips the native call when it is null. In that case setters do nothing, scalar getters return a
 * fixed default, and the string and vector getters return null. The pointer can be passed to the
 * constructor or set later through setNativeColorCodingObject, so an instance made with the
 * parameterless constructor does nothing until it is connected. Strings go to native code as
 * temporary ANSI copies that are freed right after the call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {

/// <summary>
/// The wrapper does not own the native object. Nothing here frees it and Dispose leaves it
/// untouched, so the native object has to stay alive for as long as this wrapper is used.
/// </summary>
public unsafe class ColorCodingObjectDotNET : IDisposable {
    /// <summary>
    /// Null means not connected, and this is the one piece of state every forwarding member checks
    /// before it calls native code.
    /// </summary>
    private grxCore.ColorCodingObject* _colorCodingObject = null;

    // Create from native color coding object
    public ColorCodingObjectDotNET(grxCore.ColorCodingObject* colorCodingObject) {
        _colorCodingObject = colorCodingObject;
    }

    // Create not yet connected to a native instance
    public ColorCodingObjectDotNET() {
        _colorCodingObject = null;
    }

    /// <summary>
    /// Replaces the pointer without touching the native object it held before; passing null
    /// disconnects the wrapper.
    /// </summary>
    public unsafe void setNativeColorCodingObject(grxCore.ColorCodingObject* colorCodingObject) {
        _colorCodingObject = colorCodingObject;
    }

    /// <summary>
    /// Each forwarding member reads the pointer through this getter once per call, so a later
    /// setNativeColorCodingObject affects only the calls that follow it.
    /// </summary>
    public unsafe grxCore.ColorCodingObject* getNativeColorCodingObject() {
        return _colorCodingObject;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    /// <summary>
    /// r, g, b and transparencyLevel are passed on unchanged, with no range check on this side.
    /// </summary>
    public unsafe void setMaterial(float r, float g, float b, int transparencyLevel, bool useReflection) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setMaterial(native, r, g, b, transparencyLevel, useReflection);
        }
    }

    /// <summary>
    /// Reads four consecutive ints from the returned buffer: 16 bytes read as r, g, b, a in that
    /// order. All four are 0 when no native object is set.
    /// </summary>
    public unsafe void getColorRaw(out int r, out int g, out int b, out int a) {
        // Zeroing first gives the out parameters a value on the early return, which C# requires of
        // every out argument.
        r = g = b = a = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native == null) {
            return;
        }
        // The returned pointer is read as four 4-byte ints at byte offsets 0, 4, 8 and 12. For
        // example, b is *((int*)rgb + 2), the int that starts at byte 8.
        byte* rgb = dot_qmodelsshared_colorcoding_cpp.getColorRaw(native);
        r = (int)*((int*)(&(rgb[0])) + 0);
        g = (int)*((int*)(&(rgb[0])) + 1);
        b = (int)*((int*)(&(rgb[0])) + 2);
        a = (int)*((int*)(&(rgb[0])) + 3);
    }

    public unsafe void getColor(out float r, out float g, out float b, out float a) {
        r = g = b = a = 0.0f;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native == null) {
            return;
        }
        // This reads the same buffer that getColorRaw reads as ints, but as four floats at byte
        // offsets 0, 4, 8 and 12, so both methods see the same 16 bytes through different types.
        byte* rgb = dot_qmodelsshared_colorcoding_cpp.getColorRaw(native);
        r = *((float*)(&(rgb[0])) + 0);
        g = *((float*)(&(rgb[0])) + 1);
        b = *((float*)(&(rgb[0])) + 2);
        a = *((float*)(&(rgb[0])) + 3);
    }

    public unsafe float getColorR() {
        // Unlike the other getters, the unconnected default here is 1.0f rather than 0.
        float retVal = 1.0f;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            // The native call returns a pointer that is dereferenced as a float, so the value is
            // copied out at once and the pointer is not kept.
            retVal = *((float*)dot_qmodelsshared_colorcoding_cpp.getColorR(native));
        }
        return retVal;
    }

    public unsafe int getTransparencyLevel() {
        // An unconnected wrapper returns 0, the same value as a native 0, so the result alone does
        // not show whether a native object is set.
        int retVal = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getTransparencyLevel(native);
        }
        return retVal;
    }

    public unsafe bool getUseReflection() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getUseReflection(native);
        }
        return retVal;
    }

    public unsafe int getDataTypeAsInt() {
        int retVal = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getDataTypeAsInt(native);
        }
        return retVal;
    }

    public unsafe void setDataTypeAsInt(int dataType) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            // The int is forwarded as is; no check of the value happens on this side.
            dot_qmodelsshared_colorcoding_cpp.setDataTypeWithInt(native, dataType);
        }
    }

    public unsafe int getOperatorTypeAsInt() {
        int retVal = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getOperatorTypeAsInt(native);
        }
        return retVal;
    }

    public unsafe void setOperatorTypeAsInt(int operatorType) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setOperatorTypeWithInt(native, operatorType);
        }
    }

    public unsafe int getActionTypeAsInt() {
        int retVal = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getActionTypeAsInt(native);
        }
        return retVal;
    }

    public unsafe void setActionTypeAsInt(int actionType) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setActionTypeWithInt(native, actionType);
        }
    }

    public unsafe void setElementType(string elementType) {
        // StringToHGlobalAnsi allocates an unmanaged ANSI copy before the connection check, so the
        // buffer is made and freed even when no native object is set.
        sbyte* elementTypeAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(elementType);
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setElementType(native, elementTypeAsSByte);
        }
        IntPtr ptr = new IntPtr(elementTypeAsSByte);
        // The buffer is freed as soon as the native setter returns, so the native side can use the
        // pointer only during the call and has to copy the text to keep it.
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe void setPropSetName(string propSetName) {
        sbyte* propSetAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setPropSet(native, propSetAsSByte);
        }
        IntPtr ptr = new IntPtr(propSetAsSByte);
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe void setPropName(string propName) {
        sbyte* propAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setProp(native, propAsSByte);
        }
        IntPtr ptr = new IntPtr(propAsSByte);
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe void setReferenceValueString(string refValue) {
        // A null refValue becomes a null pointer from StringToHGlobalAnsi, and FreeHGlobal then
        // does nothing with it.
        sbyte* refAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(refValue);
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setReferenceValueString(native, refAsSByte);
        }
        IntPtr ptr = new IntPtr(refAsSByte);
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe void setReferenceValueBool(bool refValue) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            // No conversion happens here: bool, int, float and string values each go to their own
            // native setter.
            dot_qmodelsshared_colorcoding_cpp.setReferenceValueBool(native, refValue);
        }
    }
    public unsafe void setReferenceValueIsDefined(bool refValue) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setReferenceValueIsDefined(native, refValue);
        }
    }

    public unsafe void setReferenceValueInt(int refValue) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setReferenceValueInt(native, refValue);
        }
    }

    public unsafe void setReferenceValueFloat(float refValue) {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setReferenceValueFloat(native, refValue);
        }
    }

    public unsafe bool getReferenceValueBool() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getReferenceValueBool(native);
        }
        return retVal;
    }

    public unsafe bool hasReferenceValueAsBool() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            // All hasReferenceValueAs* getters return false when unconnected, and the typed
            // getReferenceValue* getters then return false, 0 or 0.0f.
            retVal = dot_qmodelsshared_colorcoding_cpp.hasReferenceValueAsBool(native);
        }
        return retVal;
    }

    public unsafe bool hasReferenceValueAsInt() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.hasReferenceValueAsInt(native);
        }
        return retVal;
    }

    public unsafe bool hasReferenceValueAsFloat() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.hasReferenceValueAsFloat(native);
        }
        return retVal;
    }

    public unsafe bool hasReferenceValueAsString() {
        bool retVal = false;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.hasReferenceValueAsString(native);
        }
        return retVal;
    }

    public unsafe bool getReferenceValueIsDefined() {
        // The unconnected default is true, the opposite of the hasReferenceValueAs* getters, which
        // default to false.
        bool retVal = true;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getReferenceValueIsDefined(native);
        }
        return retVal;
    }

    public unsafe void resetAllReferenceValues() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            // The wrapper keeps no reference value of its own, so there is nothing on the managed
            // side to reset alongside the native call.
            dot_qmodelsshared_colorcoding_cpp.resetAllReferences(native);
        }
    }

    public unsafe int getReferenceValueInt() {
        int retVal = 0;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getReferenceValueInt(native);
        }
        return retVal;
    }

    public unsafe float getReferenceValueFloat() {
        float retVal = 0.0f;
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getReferenceValueFloat(native);
        }
        return retVal;
    }

    /// <summary>
    /// The colour as X, Y, Z = r, g, b; null when no native object is set.
    /// </summary>
    public unsafe SimpleVec3DotNET getColor() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        // This is checked first so that an unconnected wrapper yields null rather than the vector
        // of zeros the getColor(out ...) overload would give.
        if (native == null)
            return null;
        float r, g, b, a;
        // The overload reads the native buffer again; alpha is read but dropped, since the vector
        // has only three components.
        getColor(out r, out g, out b, out a);
        SimpleVec3DotNET color = new SimpleVec3DotNET();
        color._X = r;
        color._Y = g;
        color._Z = b;
        return color;
    }

    public unsafe string getElementType() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        // The index picks which text getColorCodingObjectText returns; the four text getters use 0
        // to 3. new string(sbyte*) copies the native characters up to the first zero byte.
        return native == null ? null : new string(grxCore.Module1.getColorCodingObjectText(native, 0));
    }

    public unsafe string getPropSetName() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        return native == null ? null : new string(grxCore.Module1.getColorCodingObjectText(native, 1));
    }

    public unsafe string getPropName() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        return native == null ? null : new string(grxCore.Module1.getColorCodingObjectText(native, 2));
    }

    public unsafe string getReferenceValueString() {
        grxCore.ColorCodingObject* native = getNativeColorCodingObject();
        return native == null ? null : new string(grxCore.Module1.getColorCodingObjectText(native, 3));
    }

    #region IDisposable
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing) {
    }

    public void Dispose() {
        // Dispose(bool) has an empty body, so disposing only suppresses finalization and leaves
        // the native pointer as it is.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

}
