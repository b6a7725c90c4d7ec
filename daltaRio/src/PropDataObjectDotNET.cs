/*
 * Wraps a native grxCore.PropDataObject pointer, as handed out by
 * PropSetDataObjectDotNET.getPropDataObjectAt. It exposes the data type code and property name
 * through dot_qmodelsshared_propertypropertymanager_cpp and grxCore.Module1, returning 0 or null
 * when no pointer is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class PropDataObjectDotNET : IDisposable {
    private grxCore.PropDataObject* _propDataObject = null;

    // Create from native propdataobject
    public PropDataObjectDotNET(grxCore.PropDataObject* propDataObject) {
        _propDataObject = propDataObject;
    }

    // Create not yet connected to a native propdataobject
    public PropDataObjectDotNET() {
        _propDataObject = null;
    }

    public unsafe void setNativePropDataObject(grxCore.PropDataObject* propDataObject) {
        _propDataObject = propDataObject;
    }

    /// <summary>
    /// Returns the PropDataObject pointer, which every member below reads.
    /// </summary>
    public unsafe grxCore.PropDataObject* getNativePropertyManager() {
        return _propDataObject;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe int getDataType() {
        // 0 is returned when unconnected, the same value as a native 0.
        int retVal = 0;
        grxCore.PropDataObject* native = getNativePropertyManager();
        if (native != null) {
            retVal = dot_qmodelsshared_propertypropertymanager_cpp.getDataType(native);
        }
        return retVal;
    }

    public unsafe string getPropertyName() {
        grxCore.PropDataObject* native = getNativePropertyManager();
        // new string copies the native text at once, so the result does not depend on the native
        // buffer afterwards.
        return native == null ? null : new string(grxCore.Module1.getPropDataObjectName(native));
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
