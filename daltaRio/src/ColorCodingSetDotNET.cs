/*
 * Wraps a native grxCore.ColorCodingSet pointer and forwards calls to
 * dot_qmodelsshared_colorcoding_cpp and grxCore.Module1. When the pointer is null, setters do
 * nothing and getters return defaults or null. Besides its own enabled and active flags, name and
 * link-name reference value, the set gives access to an ordered list of color coding objects,
 * which can be created, removed and moved by position. It also gives access to prop set data
 * object collections. Both child accessors return a new wrapper that stays unconnected when the
 * set or the native lookup gives no pointer, so callers check the child's native pointer rather
 * than testing for null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {

/// <summary>
/// Holds the pointer without owning it; nothing in the class frees the native set.
/// </summary>
public unsafe class ColorCodingSetDotNET : IDisposable {
    private grxCore.ColorCodingSet* _colorCodingSet = null;

    // Create from native color coding set
    public ColorCodingSetDotNET(grxCore.ColorCodingSet* colorCodingSet) {
        _colorCodingSet = colorCodingSet;
    }

    // Create not yet connected to a native instance
    public ColorCodingSetDotNET() {
        _colorCodingSet = null;
    }

    public unsafe void setNativeColorCodingSet(grxCore.ColorCodingSet* colorCodingSet) {
        _colorCodingSet = colorCodingSet;
    }

    public unsafe grxCore.ColorCodingSet* getNativeColorCodingSet() {
        return _colorCodingSet;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe int getNumberOfPropSetDataObjectCollections() {
        int retVal = 0;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            // The cast narrows the native count to int, the type that callers use for positions.
            retVal = (int)dot_qmodelsshared_colorcoding_cpp.getNumberOfPropSetDataObjectCollections(native);
        }
        return retVal;
    }

    public unsafe PropSetDataObjectCollectionDotNET getPropSetDataObjectCollectionAt(int pos) {
        PropSetDataObjectCollectionDotNET propSetDataObjectCollection = new PropSetDataObjectCollectionDotNET();
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            // pos is cast to uint with no check, so -1 arrives as 4294967295. A null native result
            // leaves the returned wrapper unconnected.
            grxCore.PropSetDataObjectCollection* psdoc = dot_qmodelsshared_colorcoding_cpp.getPropSetDataObjectCollectionAt(native, (uint)pos);
            if (psdoc != null) {
                propSetDataObjectCollection.setNativePropSetDataObjectCollection(psdoc);
            }
        }
        return propSetDataObjectCollection;
    }

    public unsafe int getLinkNameOperatorTypeAsInt() {
        int retVal = 0;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.getLinkNameOperatorTypeAsInt(native);
        }
        return retVal;
    }

    public unsafe void setLinkNameOperatorTypeWithInt(int operatorType) {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setLinkNameOperatorTypeWithInt(native, operatorType);
        }
    }

    public unsafe void setLinkNameReferenceValue(string refValue) {
        sbyte* refAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(refValue);
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setLinkNameReferenceValue(native, refAsSByte);
        }
        IntPtr ptr = new IntPtr(refAsSByte);
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe int getNumberOfElementTypeNames() {
        int retVal = 0;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_colorcoding_cpp.getNumberOfElementTypeNames(native);
        }
        return retVal;
    }

    public unsafe void setEnabled(bool state) {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setEnabled(native, state);
        }
    }

    public unsafe bool isEnabled() {
        bool retVal = false;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.isEnabled(native);
        }
        return retVal;
    }

    public unsafe void setActive(bool state) {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setActive(native, state);
        }
    }

    public unsafe bool isActive() {
        bool retVal = false;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.isActive(native);
        }
        return retVal;
    }

    public unsafe void setName(string name) {
        sbyte* nameAsSByte = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            dot_qmodelsshared_colorcoding_cpp.setName(native, nameAsSByte);
        }
        IntPtr ptr = new IntPtr(nameAsSByte);
        Marshal.FreeHGlobal(ptr);
    }

    public unsafe int createAndAddNewColorCodingObject() {
        // The result is -1 when unconnected; otherwise the value from
        // createAndAddNewColorCodingObject is returned unchanged.
        int retVal = -1;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = dot_qmodelsshared_colorcoding_cpp.createAndAddNewColorCodingObject(native);
        }
        return retVal;
    }

    
    public unsafe int getNumberOfColorCodingObjects() {
        int retVal = 0;
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_colorcoding_cpp.getNumberOfColorCodingObjects(native);
        }
        return retVal;
    }

    public unsafe void removeColorCodingObjectAt(int pos) {
        // Negative positions are ignored, so no negative int reaches the uint cast; the upper
        // bound is not checked here.
        if (pos >= 0) {
            grxCore.ColorCodingSet* native = getNativeColorCodingSet();
            if (native != null) {
                dot_qmodelsshared_colorcoding_cpp.removeColorCodingObjectAt(native, (uint)pos);
            }
        }
    }


    public unsafe void moveUp(int pos) {
        // The condition equals pos >= 1. For example, moveUp(0) and moveUp(-2) make no native
        // call, while moveUp(3) forwards 3.
        if ((pos >= 0) && (pos != 0)) {
            grxCore.ColorCodingSet* native = getNativeColorCodingSet();
            if (native != null) {
                dot_qmodelsshared_colorcoding_cpp.moveUp(native, (uint)pos);
            }
        }
    }

    public unsafe void moveDown(int pos) {
        // Only negative positions are filtered out, so unlike moveUp, position 0 is forwarded; the
        // last position is not screened here.
        if (pos >= 0) {
            grxCore.ColorCodingSet* native = getNativeColorCodingSet();
            if (native != null) {
                dot_qmodelsshared_colorcoding_cpp.moveDown(native, (uint)pos);
            }
        }
    }

    public unsafe ColorCodingObjectDotNET getColorCodingObjectAt(int pos) {
        // The wrapper is created before the lookup and returned even if the lookup fails, so
        // callers get an unconnected object rather than null.
        ColorCodingObjectDotNET colorCodingObject = new ColorCodingObjectDotNET();
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        if (native != null) {
            // This uses the same unchecked uint cast as getPropSetDataObjectCollectionAt; loop
            // from 0 to getNumberOfColorCodingObjects() - 1.
            grxCore.ColorCodingObject* cco = dot_qmodelsshared_colorcoding_cpp.getColorCodingObjectAt(native, (uint)pos);
            if (cco != null) {
                colorCodingObject.setNativeColorCodingObject(cco);
            }
        }
        return colorCodingObject;
    }

    public unsafe string getName() {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        return native == null ? null : new string(grxCore.Module1.getColorCodingSetName(native));
    }

    public unsafe string getLinkNameReferenceValue() {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        return native == null ? null : new string(grxCore.Module1.getColorCodingSetLinkNameReferenceValue(native));
    }

    /// <summary>
    /// Returns null when unset or out of range.
    /// </summary>
    public unsafe string getElementTypeNameAt(int pos) {
        grxCore.ColorCodingSet* native = getNativeColorCodingSet();
        // The bound comes from getNumberOfElementTypeNames. With 3 names, positions 0 to 2 reach
        // native code, while 3 or -1 return null before any cast.
        if (native == null || pos < 0 || pos >= getNumberOfElementTypeNames())
            return null;
        return new string(grxCore.Module1.getColorCodingSetElementTypeNameAt(native, (uint)pos));
    }

    #region IDisposable
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing) {
    }

    public void Dispose() {
        // The empty Dispose(bool) means this only suppresses finalization; the native set is
        // untouched.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

}
