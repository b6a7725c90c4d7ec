/*
 * Wraps a native GeomObject pointer so managed code can count its renderables and fetch each one
 * as a RenderableDotNET. The pointer comes from the constructor or setNativeObject and is only
 * read afterwards. Each query checks it for null first and then falls back to zero or an unset
 * wrapper. Dispose frees nothing native, so the object's lifetime is handled elsewhere.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using grxCore;

namespace daltaRio
{
    public class GeomObjectDotNET : IDisposable
    {
        private unsafe GeomObject* _geomObject;

        public unsafe GeomObjectDotNET(GeomObject* geomObject)
        {
            _geomObject = geomObject;
        }

        public unsafe GeomObjectDotNET()
        {
            _geomObject = null;
        }

        public unsafe void setNativeObject(GeomObject* geomObject)
        {
            _geomObject = geomObject;
        }

        public unsafe GeomObject* getNativeObject()
        {
            return _geomObject;
        }

        public unsafe int getNumberOfRenderables()
        {
            int num = 0;
            if(_geomObject != null)
            {
                num = (int)IMPORT.RxGetNumRenderable(_geomObject);
            }

            return num;
        }

        /// <summary>
        /// Never returns null: with no geometry object, or when the native lookup returns null, the
        /// new wrapper is returned without setNativeObject being called on it.
        /// </summary>
        public unsafe RenderableDotNET getRenderableAt(int pos)
        {
            RenderableDotNET renderableDotNET = new RenderableDotNET();

            if (_geomObject != null)
            {
                Renderable* renderable = IMPORT.RxGetRenderableAt(_geomObject, (uint) pos);
                if(renderable != null)
                {
                    renderableDotNET.setNativeObject(renderable);
                }
            }

            return renderableDotNET;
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
