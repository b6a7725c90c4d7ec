/*
 * Wraps one native selection set through setNativeSelection and hands it out as a scene object,
 * instance or group wrapper. None of the getters checks getSelectionType, so choosing the matching
 * getter is up to the caller.
 */
using System;

namespace daltaRio
{
    /// <summary>
    /// One selected object: its type ("SCENEOBJECT", "INSTANCE" or "GROUP") and the object as the
    /// matching wrapper. The pointer is borrowed.
    /// </summary>
    public unsafe class SelectionDotNET : IDisposable
    {
        private grxCore.Selection* _selection = null;

        public void setNativeSelection(grxCore.Selection* selection)
        {
            _selection = selection;
        }

        public string getSelectionType()
        {
            var native = this._selection;
            return native == null ? null : new string(grxCore.Module1.getSelectionType(native));
        }
        public SceneObjectDotNET getSelectionAsSceneObject()
        {
            // Never null: without a native selection this returns a wrapper whose native pointer
            // was never set, so callers cannot test the result for null. The instance and group
            // getters below behave the same way.
            SceneObjectDotNET sceneObject = new SceneObjectDotNET();
            if (_selection != null)
            {
                sceneObject.setNativeSceneObject(grxCore.Module1.getSelectionAsSceneObject(_selection));
            }
            return sceneObject;
        }
        public InstanceDotNET getSelectionAsInstance()
        {
            InstanceDotNET instance = new InstanceDotNET();
            if (_selection != null)
            {
                instance.setNativeInstance(grxCore.Module1.getSelectionAsInstance(_selection));
            }
            return instance;
        }
        public GroupDotNET getSelectionAsGroup()
        {
            GroupDotNET group = new GroupDotNET();
            if (_selection != null)
            {
                group.setNativeGroup(grxCore.Module1.getSelectionAsGroup(_selection));
            }
            return group;
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize((object)this);
        }
    }
}
