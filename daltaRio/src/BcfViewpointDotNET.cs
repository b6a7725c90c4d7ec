using grxCore;
using System;

namespace daltaRio
{
    /**

    @if (NATIVECPP_API)
    @brief Viewpoint information.
    @endif
    
    @if (API_DOTNET)
    @brief Viewpoint
    @endif
	
	@if (API_JAVA)
	@brief Viewpoint
	@endif

	Contains an image.

	*/
    public class BcfViewpointDotNET : System.IDisposable
    {
        // the native grxCore::BcfViewpoint create from belmeVik.dll library
        // All daltaRio classes are wrapper classes and can have valid pointer to
        // native Core library only here.
        private unsafe grxCore.BcfViewpoint* _viewpoint;

        /// <summary>
        /// Stores the pointer as given, without copying or taking ownership; null makes getImage
        /// return an empty image wrapper.
        /// </summary>
        unsafe public BcfViewpointDotNET(grxCore.BcfViewpoint* viewpoint)
        {
            _viewpoint = viewpoint;
        }

        unsafe public BcfViewpointDotNET() : this(null)
        {
            // nothing to do
        }

        unsafe public void setNativeBcfViewpoint(grxCore.BcfViewpoint* viewpoint)
        {
            _viewpoint = viewpoint;
        }

        unsafe public grxCore.BcfViewpoint* getNativeBcfViewpoint()
        {
            return _viewpoint;
        }

        // ------------------------------------------- MEMBERS ------------------------------------------------
        /// <summary>
        /// gets the image
        /// </summary>
        /// <returns>the image object</returns>
        unsafe public ImageDotNET getImage()
        {
            // A wrapper is always returned, never null; without a viewpoint its image pointer
            // stays null and its width, height and data are empty.
            ImageDotNET retImage = new ImageDotNET();
            {
                if (_viewpoint != null)
                    retImage.setNativeImage(Module1.oz(_viewpoint));
            }
            return retImage;
        }

        /// <summary>
        /// Holds nothing to release, so disposing leaves the native viewpoint untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
} 
