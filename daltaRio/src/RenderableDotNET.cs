/*
 * Wraps a native renderable pointer that it neither allocates nor frees, and forwards each query
 * to the native imports. Every query first checks the pointer for null and falls back to an empty
 * mesh wrapper, false, -1 or a newly constructed color. Color and transparency go through
 * hasMaterial first, so those native material calls run only when a matching material exists.
 */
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

        public unsafe bool hasMesh()
        {
            // The mesh is fetched twice, and a mesh with zero vertices counts as no mesh, so this
            // can be false while getMesh still wraps a non-null mesh pointer.
            return _renderable != null && IMPORT.RxRenderableGetMesh(_renderable) != null && grxCore.Module1.getNumberOfVertices(IMPORT.RxRenderableGetMesh(_renderable)) > 0;
        }

        public unsafe int getMaterialId()
        {
            // -1 stands in for the id only when the pointer is null; otherwise the native id is
            // returned unchanged.
            return _renderable == null ? -1 : grxCore.Module1.getRenderableMaterialId(_renderable);
        }

        /// <summary>
        /// True when the scene has a material with the renderable's id.
        /// </summary>
        public unsafe bool hasMaterial()
        {
            return _renderable != null && grxCore.Module1.renderableHasMaterial(_renderable);
        }

        public unsafe SimpleVec3DotNET getMaterialColor()
        {
            SimpleVec3DotNET color = new SimpleVec3DotNET();
            if (hasMaterial())
            {
                // Reads the first three floats of the native array into X, Y and Z; without a
                // material the color keeps whatever the new SimpleVec3DotNET holds.
                float* diffuse = grxCore.Module1.getRenderableMaterialColor(_renderable);
                color._X = diffuse[0];
                color._Y = diffuse[1];
                color._Z = diffuse[2];
            }
            return color;
        }

        public unsafe bool isMaterialTransparent()
        {
            return hasMaterial() && grxCore.Module1.isRenderableMaterialTransparent(_renderable);
        }

        /// <summary>
        /// Left empty because the wrapper owns no native memory, so there is nothing to release on
        /// either path.
        /// </summary>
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
