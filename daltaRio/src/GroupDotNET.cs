/*
 * Wraps a native grxCore.Group pointer for managed callers and forwards visibility, selection,
 * child counting and child access to Module1 functions. setNativeGroup stores the pointer both
 * here and in the inherited _propertyHolder, so a single call also gives the property-set methods
 * of IPropertyHolderDotNET the same native object. Each method that reaches native code first
 * checks for a null pointer, and then either returns a fixed default (false, 0 or -1) or does
 * nothing. Child access takes two steps: a kind check through getChildKindAt, then a cast of the
 * child pointer into a new typed wrapper. Nothing in this class frees the native group.
 */
using System;

namespace daltaRio
{
    public unsafe class GroupDotNET : IPropertyHolderDotNET, IDisposable
    {
        /// <summary>
        /// Null until setNativeGroup runs, and every native call below is skipped while it stays
        /// null.
        /// </summary>
        private grxCore.Group* _group = null;


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(GroupDotNET grp)
        {
            // Two wrappers match only when both hold a native group, the values
            // getNumberOfChildren reads agree, and the ids getUniqueId reads are equal. Two
            // unbound wrappers compare false. grp itself must not be null, because its field is
            // read without a check.
            grxCore.Group* mine = this._group;
            if (mine == null)
            {
                return false;
            }

            grxCore.Group* other = grp._group;
            if (other == null)
            {
                return false;
            }

            // This is the same call getNumberOfChildren makes, and a mismatch ends the check
            // before the id comparison.
            if (Module1.um(other) != Module1.um(mine))
            {
                return false;
            }

            // The final test compares the values getUniqueId would return for each side. For
            // example, if both sides give 42 the result is true.
            return Module1.qj((grxCore.IPropertyHolder*)grp._group) == Module1.qj((grxCore.IPropertyHolder*)_group);
        }
        /// <summary>
        /// Both pointers must be assigned together: the group pointer serves this class, and the
        /// cast copy lets the inherited getNumberOfPropertySets and getPropertySetAt reach the same
        /// native object. Passing null unbinds both.
        /// </summary>
        public void setNativeGroup(grxCore.Group* group)
        {
            _group = group;
            _propertyHolder = (grxCore.IPropertyHolder*)group;
        }
        public grxCore.Group* getNativeGroup()
        {
            return _group;
        }

        /// <summary>
        /// Returns -1 while unbound; otherwise returns the Module1.qj value with the group viewed
        /// as a property holder.
        /// </summary>
        public int getUniqueId()
        {
            int id = -1;
            var native = this._group;
            if (native != null)
            {
                id = Module1.qj((grxCore.IPropertyHolder*)native);
            }

            return id;
        }
        /// <summary>
        /// Does nothing while unbound; otherwise passes the flag to Module1.sf with the group
        /// viewed as an ISpatial.
        /// </summary>
        public void setAsVisible([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isVisible)
        {
            var native = this._group;
            if (native != null)
            {
                Module1.sf((grxCore.ISpatial*)native, isVisible);
            }
        }
        /// <summary>
        /// Returns false while unbound, so an unbound wrapper looks the same as a bound one for
        /// which Module1.qk returns false.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isVisible()
        {
            var native = this._group;
            bool result = false;
            if (native != null)
            {
                result = Module1.qk((grxCore.ISpatial*)native);
            }

            return result;
        }
        /// <summary>
        /// Same shape as setAsVisible, but it calls Module1.sg; calls on an unbound wrapper are
        /// dropped.
        /// </summary>
        public void setAsSelected([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isSelected)
        {
            var native = this._group;
            if (native != null)
            {
                Module1.sg((grxCore.ISpatial*)native, isSelected);
            }
        }
        /// <summary>
        /// Returns false while unbound; otherwise returns Module1.ql for the group viewed as an
        /// ISpatial.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSelected()
        {
            var native = this._group;
            bool result = false;
            if (native != null)
            {
                result = Module1.ql((grxCore.ISpatial*)native);
            }

            return result;
        }
        /// <summary>
        /// Returns 0 while unbound; the native count is cast from an unsigned value to int.
        /// </summary>
        public int getNumberOfChildren()
        {
            int count = 0;
            var native = this._group;
            if (native != null)
            {
                count = (int)Module1.um(native);
            }

            return count;
        }

        // The child kind is read from the engine: 0 group, 1 scene object, 2 instance.
        private int getChildKindAt(int pos)
        {
            var native = this._group;
            // Casting pos to uint pushes negatives past any real count (for example -1 becomes
            // 4294967295), so one comparison rejects both negative and too-large positions. The
            // method then returns -1, and each isChild...At call yields false.
            if (native == null || (uint)pos >= Module1.um(native))
            {
                return -1;
            }
            return grxCore.Module1.getSpatialKind(grxCore.Module1.getChildAt(native, (uint)pos));
        }
        public bool isChildGroupAt(int pos)
        {
            return getChildKindAt(pos) == 0;
        }
        public bool isChildSceneObjectAt(int pos)
        {
            return getChildKindAt(pos) == 1;
        }
        public bool isChildInstanceAt(int pos)
        {
            return getChildKindAt(pos) == 2;
        }
        /// <summary>
        /// Always returns a new wrapper. If the child at pos is not a group, pos is out of range,
        /// or this wrapper is unbound, the wrapper's native pointer stays null, so check
        /// getNativeGroup() or isChildGroupAt before use. The child pointer is fetched a second
        /// time after the kind check.
        /// </summary>
        public GroupDotNET getChildAsGroupAt(int pos)
        {
            GroupDotNET group = new GroupDotNET();
            if (isChildGroupAt(pos))
            {
                group.setNativeGroup((grxCore.Group*)grxCore.Module1.getChildAt(_group, (uint)pos));
            }
            return group;
        }
        /// <summary>
        /// Works like getChildAsGroupAt: a new SceneObjectDotNET is returned even when the kind
        /// does not match, and in that case it has no native object.
        /// </summary>
        public SceneObjectDotNET getChildAsSceneObjectAt(int pos)
        {
            SceneObjectDotNET sceneObject = new SceneObjectDotNET();
            if (isChildSceneObjectAt(pos))
            {
                sceneObject.setNativeSceneObject((grxCore.SceneObject*)grxCore.Module1.getChildAt(_group, (uint)pos));
            }
            return sceneObject;
        }
        /// <summary>
        /// If the child is not an instance, the returned InstanceDotNET never had setNativeInstance
        /// called on it.
        /// </summary>
        public InstanceDotNET getChildAsInstanceAt(int pos)
        {
            InstanceDotNET instance = new InstanceDotNET();
            if (isChildInstanceAt(pos))
            {
                instance.setNativeInstance((grxCore.Instance*)grxCore.Module1.getChildAt(_group, (uint)pos));
            }
            return instance;
        }

        /// <summary>
        /// Empty: disposing releases no native memory, and the group pointer stays set.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Calls Dispose(true) and then SuppressFinalize, following the usual IDisposable pattern;
        /// this class declares no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize((object)this);
        }
    }
}
