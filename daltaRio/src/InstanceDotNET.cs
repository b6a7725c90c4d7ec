/*
 * Wraps a native grxCore.Instance pointer and answers questions about it through related native
 * objects. Its prototype provides the link and model checks, its ISpatial view provides visibility
 * and selection, and its content is either a group or a scene object. The same pointer also serves
 * as the IPropertyHolder for the IPropertyHolderDotNET side, and setNativeInstance keeps the two
 * in step. An unconnected wrapper returns false or null, and the content getters then return
 * unconnected wrappers.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

using grxCore;

namespace daltaRio {
public unsafe class InstanceDotNET : IPropertyHolderDotNET, IDisposable {
    private grxCore.Instance* _instance = null;

    /// <summary>
    /// This compares native addresses, so two separately made wrappers for the same native instance
    /// count as the same. An unconnected wrapper on either side gives false, even when both are
    /// unconnected. A null inst throws NullReferenceException only when this wrapper is connected.
    /// </summary>
    public unsafe bool isSameAs(InstanceDotNET inst) {
        Instance* instA = getNativeInstance();
        if (instA == null)
            return false;
        Instance* instB = inst.getNativeInstance();
        if (instB == null)
            return false;
        return instA == instB;
    }

    public unsafe void setNativeInstance(Instance* instance) {
        _instance = instance;

        // Als deze setter wordt aangeroepen staat de onderliggende c++ code al.
        // Dan ook de IPropertyHolderDotNET pointer updaten. Die kan niet meer NULL zijn in consuming C# code!
        _propertyHolder = (grxCore.IPropertyHolder*)instance;
    }

    public unsafe grxCore.Instance* getNativeInstance() {
        return _instance;
    }

    private void _placeholder_MANAGED_COPY() { }

    private void _placeholder_MANAGED_ASSIGN() { }

    public unsafe bool isLinkedInstance() {
        bool retVal = false;
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            // The check goes through the instance's prototype, so an instance without one counts
            // as not linked; isModelInstance works the same way.
            grxCore.Prototype* proto = dot_qmodelssharedprototypefunctions_cpp.getPrototype(instance);
            if (proto != null) {
                retVal = dot_qmodelssharedprototypefunctions_cpp.isLinkPrototype(proto);
            }
        }
        return retVal;
    }

    public unsafe bool isModelInstance() {
        bool retVal = false;
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            grxCore.Prototype* proto = dot_qmodelssharedprototypefunctions_cpp.getPrototype(instance);
            if (proto != null) {
                retVal = dot_qmodelssharedprototypefunctions_cpp.isModelPrototype(proto);
            }
        }
        return retVal;
    }

    public unsafe void setAsVisible(bool isVisible) {
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            // The C# pointer cast reuses the instance address as ISpatial* with no adjustment, so
            // the native Instance has to be usable as an ISpatial at that address.
            grxCore.dot_igrxspatialdeclaration_cpp.setAsVisible((grxCore.ISpatial*)instance, isVisible);
        }
    }

    public unsafe bool isVisible() {
        bool retVal = false;
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            retVal = grxCore.dot_igrxspatialdeclaration_cpp.isVisible((grxCore.ISpatial*)instance);
        }
        return retVal;
    }

    public unsafe void setAsSelected(bool isSelected) {
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            grxCore.dot_igrxspatialdeclaration_cpp.setAsSelected((grxCore.ISpatial*)instance, isSelected);
        }
    }

    public unsafe bool isSelected() {
        bool retVal = false;
        grxCore.Instance* instance = getNativeInstance();
        if (instance != null) {
            retVal = grxCore.dot_igrxspatialdeclaration_cpp.isSelected((grxCore.ISpatial*)instance);
        }
        return retVal;
    }

    /// <summary>
    /// The name the importer gave the instance; null when no native instance is set.
    /// </summary>
    public unsafe string getName() {
        grxCore.Instance* instance = getNativeInstance();
        return instance == null ? null : new string(grxCore.Module1.getHolderName((grxCore.IPropertyHolder*)instance));
    }

    /// <summary>
    /// Returns null when unset or when the instance has no prototype.
    /// </summary>
    public unsafe PrototypeDotNET getPrototype() {
        grxCore.Instance* instance = getNativeInstance();
        if (instance == null)
            return null;
        grxCore.Prototype* proto = dot_qmodelssharedprototypefunctions_cpp.getPrototype(instance);
        if (proto == null)
            return null;
        // Each call makes a new wrapper around the same native prototype, so compare results by
        // their native pointers rather than by reference.
        return new PrototypeDotNET(proto);
    }

    // What the instance shows: its prototype's group, or its prototype's scene object placed as
    // this instance.
    private unsafe grxCore.ISpatial* getInstanceContent() {
        grxCore.Instance* instance = getNativeInstance();
        if (instance == null)
            return null;
        return grxCore.Module1.getInstanceContent(instance);
    }

    public unsafe bool isInstanceGroup() {
        grxCore.ISpatial* content = getInstanceContent();
        // Kind 0 is the case that getInstanceAsGroup casts to Group*, and kind 1 is the case that
        // getInstanceAsSceneObject casts to SceneObject*.
        return content != null && grxCore.Module1.getSpatialKind(content) == 0;
    }

    public unsafe bool isInstanceSceneObject() {
        grxCore.ISpatial* content = getInstanceContent();
        return content != null && grxCore.Module1.getSpatialKind(content) == 1;
    }

    public unsafe GroupDotNET getInstanceAsGroup() {
        // The wrapper is returned even when the content is not a group, unconnected in that case.
        // getInstanceContent runs twice: once inside isInstanceGroup and once for the cast.
        GroupDotNET group = new GroupDotNET();
        if (isInstanceGroup())
            group.setNativeGroup((grxCore.Group*)getInstanceContent());
        return group;
    }

    public unsafe SceneObjectDotNET getInstanceAsSceneObject() {
        SceneObjectDotNET sceneObject = new SceneObjectDotNET();
        if (isInstanceSceneObject())
            sceneObject.setNativeSceneObject((grxCore.SceneObject*)getInstanceContent());
        return sceneObject;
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
