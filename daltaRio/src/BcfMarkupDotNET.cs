using grxCore;
using System;

namespace daltaRio
{
    /**

    @if (NATIVECPP_API)
    @brief Markup information.
    @endif
    
    @if (API_DOTNET)
    @brief Markup
    @endif
	
	@if (API_JAVA)
	@brief Markup
	@endif

	Contains a viewpoint.

	*/
    public class BcfMarkupDotNET : System.IDisposable
    {
        // the native grxCore::BcfMarkup create from belmeVik.dll library
        // All daltaRio classes are wrapper classes and can have valid pointer to
        // native Core library only here.
        private unsafe grxCore.BcfMarkup* _markup;

        /// <summary>
        /// Stores the pointer as given, without copying or taking ownership; null makes
        /// getViewpoint return an empty viewpoint wrapper.
        /// </summary>
        unsafe public BcfMarkupDotNET(grxCore.BcfMarkup* markup)
        {
            _markup = markup;
        }

        unsafe public BcfMarkupDotNET() : this(null)
        {
            // nothing to do
        }

        unsafe public void setNativeBcfMarkup(grxCore.BcfMarkup* markup)
        {
            _markup = markup;
        }

        unsafe public grxCore.BcfMarkup* getNativeBcfMarkup()
        {
            return _markup;
        }

        // ------------------------------------------- MEMBERS ------------------------------------------------
        /// <summary>
        /// gets the BCF viewpoint
        /// </summary>
        /// <returns>the BCF viewpoint object</returns>
        unsafe public BcfViewpointDotNET getViewpoint()
        {
            // A wrapper is always returned, never null; without a markup its viewpoint pointer
            // stays null and its image is empty.
            BcfViewpointDotNET retViewpoint = new BcfViewpointDotNET();
            {
                if (_markup != null)
                    retViewpoint.setNativeBcfViewpoint(Module1.pq(_markup));
            }
            return retViewpoint;
        }

        /// <summary>
        /// Holds nothing to release, so disposing leaves the native markup untouched.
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
