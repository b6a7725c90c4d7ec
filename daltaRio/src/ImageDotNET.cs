using grxCore;
using System;

namespace daltaRio {
    /// <summary>
    /// The Image class is a container for image data
    /// </summary>
    public class ImageDotNET : System.IDisposable
    {
        // the native grxCore::Image create from belmeVik.dll library
        // All daltaRio classes are wrapper classes and can have valid pointer to
        // native Core library only here.
        private unsafe grxCore.Image* _image;

        /// <summary>
        /// Stores the pointer as given, without copying or taking ownership; null is allowed and
        /// makes every getter return its empty value.
        /// </summary>
        unsafe public ImageDotNET(grxCore.Image* image)
        {
            _image = image;
        }

        unsafe public ImageDotNET() : this(null)
        {
            // nothing to do
        }

        unsafe public void setNativeImage(grxCore.Image* image)
        {
            _image = image;
        }

        unsafe public grxCore.Image* getNativeImage()
        {
            return _image;
        }
        
        /// <summary>
        /// gets the width of the image
        /// </summary>
        /// <returns>the with of the image in pixels</returns>
        unsafe public int getWidth()
        {
            // Stays 0 when no native image is set, so callers cannot tell an unset wrapper from a
            // zero-width image.
            int widthImg = 0;
            if (_image != null)
                widthImg = Module1.pm(_image);
            return widthImg;
        }
        /// <summary>
        /// gets the height of the image
        /// </summary>
        /// <returns>the height of the image in pixels</returns>
        unsafe public int getHeight()
        {
            int heightImg = 0;
            if (_image != null)
                heightImg = Module1.pn(_image);
            return heightImg;
        }

        /// <summary>
        /// gets the number of the color channels of the image
        /// </summary>
        /// <returns>number of channels</returns>
        unsafe public int getNumberOfChannels()
        {
            int numChannels = 0;
            if (_image != null)
                numChannels = Module1.po(_image);
            return numChannels;
        }
        unsafe public IntPtr getData()
        {
            IntPtr data = IntPtr.Zero;
            // Points straight into the native image's buffer, so it is only usable while that
            // image lives; with no image set this stays IntPtr.Zero.
            if (_image != null)
                data = new IntPtr((void*)Module1.pp(_image));
            return data;
        }

        /// <summary>
        /// Holds no managed or native resources, so disposing never frees the native image.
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
