/*
 * Wraps a native grxCore.PropSetDataObject pointer and gives its prop set name, the number of
 * PropDataObject entries and a wrapper for one entry by position, all read through
 * dot_qmodelsshared_propertypropertymanager_cpp and grxCore.Module1. An unconnected wrapper
 * returns 0, null or an unconnected child wrapper.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class PropSetDataObjectDotNET : IDisposable {
    private grxCore.PropSetDataObject* _propSetDataObject = null;

    // Create from native propsetdataobject
    public PropSetDataObjectDotNET(grxCore.PropSetDataObject* propSetDataObject) {
        _propSetDataObject = propSetDataObject;
    }

    // Create not yet connected to a native propsetdataobject
    public PropSetDataObjectDotNET() {
        _propSetDataObject = null;
    }

    public unsafe void setNativePropSetDataObject(grxCore.PropSetDataObject* propSetDataObject) {
        _propSetDataObject = propSetDataObject;
    }

    public unsafe grxCore.PropSetDataObject* getNativePropSetDataObject() {
        return _propSetDataObject;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe int getNumberOfPropDataObjects() {
        int retVal = 0;
        grxCore.PropSetDataObject* native = getNativePropSetDataObject();
        if (native != null) {
            // The native count is narrowed to int; it gives the exclusive upper bound for
            // getPropDataObjectAt.
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfPropDataObjects(native);
        }
        return retVal;
    }

    public unsafe PropDataObjectDotNET getPropDataObjectAt(int pos) {
        PropDataObjectDotNET propDataObject = new PropDataObjectDotNET();
        grxCore.PropSetDataObject* native = getNativePropSetDataObject();
        if (native != null) {
            // This uses the same unchecked uint cast as the other position getters. A null native
            // result leaves the returned wrapper unconnected, so callers test its pointer.
            grxCore.PropDataObject* pdo = dot_qmodelsshared_propertypropertymanager_cpp.getPropDataObjectAt(native, (uint)pos);
            if (pdo != null) {
                propDataObject.setNativePropDataObject(pdo);
            }
        }
        return propDataObject;
    }

    public unsafe string getPropSetName() {
        grxCore.PropSetDataObject* native = getNativePropSetDataObject();
        // new string copies the native characters at once, so the returned string does not depend
        // on the native buffer afterwards.
        return native == null ? null : new string(grxCore.Module1.getPropSetDataObjectName(native));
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
