/*
 * Wraps a native scene object pointer so managed code can toggle its visibility and selection,
 * read its name and geometry, and read its axes, position and axis lengths from the native
 * transform matrix. setNativeSceneObject must run first, because it fills both this class's
 * pointer and the base class's property holder pointer. Until then every call does nothing or
 * returns a default such as null, false or a zero vector. The vector and geometry getters build a
 * new wrapper on each call rather than caching one.
 */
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
            // Identity is pointer equality, unlike GroupDotNET.isSameAs, which compares child
            // counts and unique ids; an unattached wrapper on either side is never the same as
            // anything.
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

        /// <summary>
        /// Visibility and selection both go through the ISpatial view of the native object; while
        /// unattached the request is dropped without error.
        /// </summary>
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

        public string getName()
        {
            var native = this._sceneObject;
            // Null rather than an empty string signals an unattached wrapper; otherwise the holder
            // name is copied up to its terminating NUL into a new managed string.
            return native == null ? null : new string(grxCore.Module1.getHolderName((grxCore.IPropertyHolder*)native));
        }
        public GeomObjectDotNET getGeomObject()
        {
            // A wrapper is returned even when unattached, so callers get an empty GeomObjectDotNET
            // instead of null.
            GeomObjectDotNET geomObject = new GeomObjectDotNET();
            var native = this._sceneObject;
            if (native != null)
            {
                geomObject.setNativeObject(grxCore.Module1.getGeomObject(native));
            }
            return geomObject;
        }

        // Rows 0 to 2 of the object's matrix are its x, y and z axes, row 3 its position.
        private SimpleVec3DotNET getMatrixRow(int row)
        {
            SimpleVec3DotNET vec = new SimpleVec3DotNET();
            var native = this._sceneObject;
            if (native != null)
            {
                // Each row is four floats wide and only the first three are copied; for row 3 this
                // reads indices 12, 13 and 14.
                float* matrix = grxCore.Module1.getSpatialMatrix((grxCore.ISpatial*)native);
                vec._X = matrix[row * 4];
                vec._Y = matrix[row * 4 + 1];
                vec._Z = matrix[row * 4 + 2];
            }
            return vec;
        }
        public SimpleVec3DotNET getPosition()
        {
            return getMatrixRow(3);
        }
        public SimpleVec3DotNET getXDir()
        {
            return getMatrixRow(0);
        }
        public SimpleVec3DotNET getYDir()
        {
            return getMatrixRow(1);
        }
        public SimpleVec3DotNET getZDir()
        {
            return getMatrixRow(2);
        }
        /// <summary>
        /// The lengths of the three axes.
        /// </summary>
        public SimpleVec3DotNET getScaleAlt()
        {
            // Each axis row is fetched separately, so the native matrix is read three times. An x
            // axis of (3, 4, 0) gives a scale X of 5, and an unattached object gives zero lengths.
            SimpleVec3DotNET x = getXDir(), y = getYDir(), z = getZDir();
            SimpleVec3DotNET scale = new SimpleVec3DotNET();
            scale._X = (float)Math.Sqrt(x._X * x._X + x._Y * x._Y + x._Z * x._Z);
            scale._Y = (float)Math.Sqrt(y._X * y._X + y._Y * y._Y + y._Z * y._Z);
            scale._Z = (float)Math.Sqrt(z._X * z._X + z._Y * z._Y + z._Z * z._Z);
            return scale;
        }

        /// <summary>
        /// No native resource is freed and the pointer stays set, so the wrapper keeps working
        /// after Dispose.
        /// </summary>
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
