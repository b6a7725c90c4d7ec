using System;

namespace daltaRio
{
    /// <summary>
    /// Wraps a native scene object; visibility and selection calls do nothing or return false while
    /// unattached.
    /// </summary>
    public unsafe class SceneObjectDotNET : IPropertyHolderDotNET, IDisposable
    {
        private grxCore.SceneObject* _sceneObject = null;


        // Functions.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSameAs(SceneObjectDotNET so)
        {
            grxCore.SceneObject* mine = this._sceneObject;
            if (mine == null)
            {
                return false;
            }

            grxCore.SceneObject* other = so._sceneObject;
            if (other == null)
            {
                return false;
            }

            return other == mine;
        }
        /// <summary>
        /// Both pointers are set together so the property set calls in the base class reach the
        /// same native object.
        /// </summary>
        public void setNativeSceneObject(grxCore.SceneObject* sceneObject)
        {
            _sceneObject = sceneObject;
            _propertyHolder = (grxCore.IPropertyHolder*)sceneObject;
        }
        public grxCore.SceneObject* getNativeSceneObject()
        {
            return _sceneObject;
        }

        public void setAsVisible([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isVisible)
        {
            var native = this._sceneObject;
            if (native != null)
            {
                Module1.sf((grxCore.ISpatial*)native, isVisible);
            }
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isVisible()
        {
            var native = this._sceneObject;
            // False is also returned when unattached, which cannot be told apart from a hidden
            // object.
            bool result = false;
            if (native != null)
            {
                result = Module1.qk((grxCore.ISpatial*)native);
            }

            return result;
        }
        public void setAsSelected([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isSelected)
        {
            var native = this._sceneObject;
            if (native != null)
            {
                Module1.sg((grxCore.ISpatial*)native, isSelected);
            }
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isSelected()
        {
            var native = this._sceneObject;
            // False is also returned when unattached, which cannot be told apart from an
            // unselected object.
            bool result = false;
            if (native != null)
            {
                result = Module1.ql((grxCore.ISpatial*)native);
            }

            return result;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize((object)this);
        }
    }
}
