/*
 * Wraps a native TriangularMesh pointer and copies mesh data out of it: counts of vertices,
 * normals and indices, single indices, single vertices as SimpleVec3DotNET, and the view starts of
 * the vertex and normal arrays. Each getter checks the pointer first and returns 0, or a vector
 * left at its defaults, when no mesh is set. Dispose frees nothing, so the native mesh must
 * outlive every call made on this wrapper.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using grxCore;

namespace daltaRio
{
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

        public unsafe int getNumberOfNormals()
        {
            int num = 0;
            // The normal set is fetched twice, first to check it is not null and then for its
            // count, so a mesh without normals reports 0.
            if (_triMesh != null && IMPORT.RxGetNormalSet(_triMesh) != null)
            {
                num = (int)IMPORT.RxGetNumberOfNormals(IMPORT.RxGetNormalSet(_triMesh));
            }

            return num;
        }

        public unsafe int getNormalArrayViewStart()
        {
            int viewStart = 0;
            if (_triMesh != null)
            {
                viewStart = (int)IMPORT.RxGetNormalArrayViewStart(IMPORT.RxGetNormalSet(_triMesh));
            }

            return viewStart;
        }

        public unsafe int getIndexAt(int index)
        {
            int val = 0;
            if (_triMesh != null)
            {
                // RxGetIndexAt returns a pointer to the stored entry, which is read as an int.
                // Callers keep index in 0..getNumberOfIndices()-1.
                val = *(int*)IMPORT.RxGetIndexAt(IMPORT.RxGetIndexArray(_triMesh), (uint)index);
            }

            return val;
        }

        public unsafe int getNumberOfVertices()
        {
            return _triMesh == null ? 0 : grxCore.Module1.getNumberOfVertices(_triMesh);
        }

        /// <summary>
        /// Where this mesh's vertices start in the shared array its indices point into.
        /// </summary>
        public unsafe int getVertexArrayViewStart()
        {
            return _triMesh == null ? 0 : grxCore.Module1.getVertexArrayViewStart(_triMesh);
        }

        public unsafe SimpleVec3DotNET getVertexAt(int index)
        {
            SimpleVec3DotNET vertex = new SimpleVec3DotNET();
            // Negative and too-large indices are filtered out before the uint cast. So
            // getVertexAt(-1) or getVertexAt(count) returns a default vector without reading
            // native memory. The vertex count is queried again on each call.
            if (_triMesh != null && index >= 0 && index < getNumberOfVertices())
            {
                // The native call yields a pointer to three consecutive floats, which are copied
                // into X, Y and Z in that order.
                float* xyz = grxCore.Module1.getVertexAt(_triMesh, (uint)index);
                vertex._X = xyz[0];
                vertex._Y = xyz[1];
                vertex._Z = xyz[2];
            }
            return vertex;
        }

        public unsafe int getNumberOfIndices()
        {
            return _triMesh == null ? 0 : grxCore.Module1.getNumberOfIndices(_triMesh);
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
