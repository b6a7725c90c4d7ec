/*
 * Wraps a native grxCore.PropertyManager pointer, the top of the property tree, which hands out
 * PropSetDataObjectCollectionDotNET wrappers by position. It reports counts for four name lists
 * and reads their entries through the private getNameAt, which the four public name getters call
 * with a fixed list index. When no pointer is set, counts come back as 0 and names as null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class PropertyManagerDotNET : IDisposable {
    private grxCore.PropertyManager* _propertyManager = null;

    // Create from native propertymanager
    public PropertyManagerDotNET(grxCore.PropertyManager* propertyManager) {
        _propertyManager = propertyManager;
    }

    // Create not yet connected to a native propertymanager
    public PropertyManagerDotNET() {
        _propertyManager = null;
    }

    public unsafe void setNativePropertyManager(grxCore.PropertyManager* propertyManager) {
        _propertyManager = propertyManager;
    }

    public unsafe grxCore.PropertyManager* getNativePropertyManager() {
        return _propertyManager;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }


    public unsafe int getNumberOfPropSetDataObjectCollections() {
        int retVal = 0;
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfPropSetDataObjectCollections(native);
        }
        return retVal;
    }

    public unsafe PropSetDataObjectCollectionDotNET getPropSetDataObjectCollectionAt(int pos) {
        PropSetDataObjectCollectionDotNET propSetDataObjectCollection = new PropSetDataObjectCollectionDotNET();
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            // pos is cast to uint without a check; a null result leaves the returned collection
            // wrapper unconnected.
            grxCore.PropSetDataObjectCollection* psdoc = dot_qmodelsshared_propertypropertymanager_cpp.getPropSetDataObjectCollectionAt(native, (uint)pos);
            if (psdoc != null) {
                propSetDataObjectCollection.setNativePropSetDataObjectCollection(psdoc);
            }
        }
        return propSetDataObjectCollection;
    }

    public unsafe int getNumberOfElementTypeNames() {
        int retVal = 0;
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfElementTypeNames(native);
        }
        return retVal;
    }

    public unsafe int getNumberOfPropertySetNames() {
        int retVal = 0;
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfPropertySetNames(native);
        }
        return retVal;
    }

    public unsafe int getNumberOfPropertyNames() {
        int retVal = 0;
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfPropertyNames(native);
        }
        return retVal;
    }

    public unsafe int getNumberOfLinkNames() {
        int retVal = 0;
        grxCore.PropertyManager* native = getNativePropertyManager();
        if (native != null) {
            retVal = (int)dot_qmodelsshared_propertypropertymanager_cpp.getNumberOfLinkNames(native);
        }
        return retVal;
    }

    // The lists are 0 element types, 1 property sets, 2 properties, 3 link names; null when out of range.
    private unsafe string getNameAt(int list, int pos) {
        grxCore.PropertyManager* native = getNativePropertyManager();
        // Negative positions are rejected before the uint cast so they never reach native code.
        // For example, getPropertyNameAt(-1) returns null, while getPropertyNameAt(5) is forwarded
        // and yields null only if the native call gives a null pointer.
        if (native == null || pos < 0)
            return null;
        sbyte* name = grxCore.Module1.getPropertyManagerNameAt(native, list, (uint)pos);
        // A null native pointer becomes null instead of being passed to new string.
        return name == null ? null : new string(name);
    }

    public string getElementTypeNameAt(int pos) {
        // The public getters differ only in the list index they pass; the matching getNumberOf
        // method gives the count to loop up to.
        return getNameAt(0, pos);
    }

    public string getPropertySetNameAt(int pos) {
        return getNameAt(1, pos);
    }

    public string getPropertyNameAt(int pos) {
        return getNameAt(2, pos);
    }

    public string getLinkNameAt(int pos) {
        return getNameAt(3, pos);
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
