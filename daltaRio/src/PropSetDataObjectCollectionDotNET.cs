/*
 * Wraps a native grxCore.PropSetDataObjectCollection pointer. This is the middle level of the
 * property tree that runs from PropertyManagerDotNET or ColorCodingSetDotNET down through
 * PropSetDataObjectDotNET to PropDataObjectDotNET. It gives the number of prop set data objects, a
 * wrapper for one by position, and the collection name. When no pointer is set, these come back as
 * 0, an unconnected wrapper or null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class PropSetDataObjectCollectionDotNET : IDisposable {
    /// <summary>
    /// Borrowed pointer: the collection belongs to the native manager or set it came from, and
    /// nothing here frees it.
    /// </summary>
    private grxCore.PropSetDataObjectCollection* _propSetDataObjectCollection = null;

    // Create from native instance
    public PropSetDataObjectCollectionDotNET(grxCore.PropSetDataObjectCollection* propSetDataObjectCollection) {
        _propSetDataObjectCollection = propSetDataObjectCollection;
    }

    // Create not yet connected to a native instance
    public PropSetDataObjectCollectionDotNET() {
        _propSetDataObjectCollection = null;
    }

    public unsafe void setNativePropSetDataObjectCollection(grxCore.PropSetDataObjectCollection* propSetDataObjectCollection) {
        _propSetDataObjectCollection = propSetDataObjectCollection;
    }

    public unsafe grxCore.PropSetDataObjectCollection* getNativePropSetDataObjectCollection() {
        return _propSetDataObjectCollection;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe int getNumberOfPropSetDataObjects() {
        int retVal = 0;
        grxCore.PropSetDataObjectCollection* native = getNativePropSetDataObjectCollection();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfPropSetDataObjects(native);
        }
        return retVal;
    }

    public unsafe PropSetDataObjectDotNET getPropSetDataObjectAt(int pos) {
        PropSetDataObjectDotNET propSetDataObject = new PropSetDataObjectDotNET();
        grxCore.PropSetDataObjectCollection* native = getNativePropSetDataObjectCollection();
        if (native != null) {
            // pos goes to native code cast to uint with no bounds check, so -1 becomes 4294967295.
            // Iterate from 0 to getNumberOfPropSetDataObjects() - 1; a null result leaves the
            // returned wrapper unconnected.
            grxCore.PropSetDataObject* psdo = dot_qmodelsshared_propertypropertymanager_cpp.getPropSetDataObjectAt(native, (uint)pos);
            if (psdo != null) {
                propSetDataObject.setNativePropSetDataObject(psdo);
            }
        }
        return propSetDataObject;
    }

    /// <summary>
    /// The element type the collection is for.
    /// </summary>
    public unsafe string getCollectionName() {
        grxCore.PropSetDataObjectCollection* native = getNativePropSetDataObjectCollection();
        // Returns null only when unconnected; otherwise the native characters are copied into a
        // new managed string.
        return native == null ? null : new string(grxCore.Module1.getCollectionName(native));
    }

    #region IDisposable
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing) {
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

}
