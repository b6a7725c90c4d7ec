using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using grxCore;

namespace daltaRio
{
    /// <summary>
    /// Non-owning view of a native triangular mesh; Dispose does not release the pointer.
    /// </summary>
    public class TriangularMeshDotNET : IDisposable
    {
        private unsafe TriangularMesh* _triMesh;

        public unsafe TriangularMeshDotNET(TriangularMesh* triMesh)
        {    
            _triMesh = triMesh;
        }

        public unsafe TriangularMeshDotNET()
        {
            _triMesh = null;
        }

        public unsafe void setNativeObject(TriangularMesh* triMesh)
        {
            _triMesh = triMesh;
        }

        public unsafe TriangularMesh* getNativeObject()
        {
            return _triMesh;
        }

        /// <summary>
        /// Yields 0 when there is no mesh or no normal set rather than failing.
        /// </summary>
        public unsafe int getNumberOfNormals()
        {
            int num = 0;
            if (_triMesh != null && IMPORT.RxGetNormalSet(_triMesh) != null)
            {
                num = (int)IMPORT.RxGetNumberOfNormals(IMPORT.RxGetNormalSet(_triMesh));
            }

            return num;
        }

        /// <summary>
        /// Unlike the count above, the normal set is not checked for null before it is passed on.
        /// </summary>
        public unsafe int getNormalArrayViewStart()
        {
            int viewStart = 0;
            if (_triMesh != null)
            {
                viewStart = (int)IMPORT.RxGetNormalArrayViewStart(IMPORT.RxGetNormalSet(_triMesh));
            }

            return viewStart;
        }

        /// <summary>
        /// Reads the index as a raw int through the returned pointer; the index is not
        /// bounds-checked here and negatives wrap when cast to uint.
        /// </summary>
        public unsafe int getIndexAt(int index)
        {
            int val = 0;
            if (_triMesh != null)
            {
                val = *(int*)IMPORT.RxGetIndexAt(IMPORT.RxGetIndexArray(_triMesh), (uint)index);
            }

            return val;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
