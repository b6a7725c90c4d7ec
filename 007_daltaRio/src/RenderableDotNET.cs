using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using grxCore;

namespace daltaRio
{
    /// <summary>
    /// Non-owning view of one drawable part of a geometry object.
    /// </summary>
    public class RenderableDotNET : IDisposable
    {
        private unsafe Renderable* _renderable;

        public unsafe RenderableDotNET(Renderable* renderable)
        {
            _renderable = renderable;
        }

        public unsafe RenderableDotNET()
        {
            _renderable = null;
        }

        public unsafe void setNativeObject(Renderable* renderable)
        {
            _renderable = renderable;
        }

        public unsafe Renderable* getNativeObject()
        {
            return _renderable;
        }

        /// <summary>
        /// Always returns a wrapper; its native pointer stays null when there is no renderable or
        /// no mesh, so callers check getNativeObject.
        /// </summary>
        public unsafe TriangularMeshDotNET getMesh()
        {
            TriangularMeshDotNET triangularMeshDotNET = new TriangularMeshDotNET();

            if (_renderable != null)
            {
                TriangularMesh* triMesh = IMPORT.RxRenderableGetMesh(_renderable);
                if (triMesh != null)
                {
                    triangularMeshDotNET.setNativeObject(triMesh);
                }
            }

            return triangularMeshDotNET;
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
