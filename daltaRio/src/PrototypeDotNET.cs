/*
 * Wraps a native grxCore.Prototype pointer and exposes its link and model checks, layer id, name,
 * unique id and the instances that reference it, through dot_qmodelssharedprototypefunctions_cpp
 * and grxCore.Module1. InstanceDotNET.getPrototype creates these wrappers and
 * getInstanceReferenceAt goes the other way, so code can walk between an instance and its
 * prototype. Unconnected wrappers return false, 0, -1, null or an unconnected InstanceDotNET.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class PrototypeDotNET : IDisposable {
    private grxCore.Prototype* _prototype = null;

    // Create from native prototype
    public PrototypeDotNET(grxCore.Prototype* prototype) {
        _prototype = prototype;
    }

    // Create not yet connected to a native prototype
    public PrototypeDotNET() {
        _prototype = null;
    }

    public unsafe void setNativePrototype(grxCore.Prototype* prototype) {
        _prototype = prototype;
    }

    public unsafe grxCore.Prototype* getNativePrototype() {
        return _prototype;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe bool isLinkPrototype() {
        bool retVal = false;
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            retVal = dot_qmodelssharedprototypefunctions_cpp.isLinkPrototype(native);
        }
        return retVal;
    }

    public unsafe bool isModelPrototype() {
        bool retVal = false;
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            retVal = dot_qmodelssharedprototypefunctions_cpp.isModelPrototype(native);
        }
        return retVal;
    }

    public unsafe int getNumberOfInstanceReferences() {
        int retVal = 0;
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            // The count gives the exclusive upper bound for getInstanceReferenceAt.
            retVal = (int)dot_qmodelssharedprototypefunctions_cpp.getNumberOfInstanceReferences(native);
        }
        return retVal;
    }

    public unsafe InstanceDotNET getInstanceReferenceAt(int pos) {
        InstanceDotNET instance = new InstanceDotNET();
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            // The native result goes straight to setNativeInstance without a null check, so a
            // missing reference gives an InstanceDotNET whose instance and property-holder
            // pointers are both null. pos is cast to uint as elsewhere.
            instance.setNativeInstance(dot_qmodelssharedprototypefunctions_cpp.getInstanceReferenceAt(native, (uint)pos));
        }
        return instance;
    }

    public unsafe int getLayerId() {
        // The result is -1 when unconnected, unlike the 0 that the count getters return.
        int retVal = -1;
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            retVal = dot_qmodelssharedprototypefunctions_cpp.getLayerId(native);
        }
        return retVal;
    }

    public unsafe void setLayerId(int layerId) {
        grxCore.Prototype* native = getNativePrototype();
        if (native != null) {
            // layerId is forwarded with no range check on this side.
            dot_qmodelssharedprototypefunctions_cpp.setLayerId(native, layerId);
        }
    }

    public unsafe string getName() {
        grxCore.Prototype* native = getNativePrototype();
        return native == null ? null : new string(grxCore.Module1.getPrototypeName(native));
    }

    /// <summary>
    /// The engine's id of the prototype, unique in the scene; -1 when unset.
    /// </summary>
    public unsafe int getUniqueId() {
        grxCore.Prototype* native = getNativePrototype();
        return native == null ? -1 : grxCore.Module1.getPrototypeUniqueId(native);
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
