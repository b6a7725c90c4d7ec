using grxCore;
using System;

namespace daltaRio
{
    /**

    @if (NATIVECPP_API)
    @brief Session information of BCF.
    @endif
    
    @if (API_DOTNET)
    @brief Session information of BCF.
    @endif
	
	@if (API_JAVA)
	@brief Session information of BCF.
	@endif

	*/
    public class BcfSessionDotNET : System.IDisposable
    {
        // the native grxCore::BcfSession create from belmeVik.dll library
        // All daltaRio classes are wrapper classes and can have valid pointer to
        // native Core library only here.
        private unsafe grxCore.BcfSession* _session;

        /// <summary>
        /// Stores the pointer as given, without copying or taking ownership; null makes every query
        /// return 0 or an empty wrapper and every removal do nothing.
        /// </summary>
        unsafe public BcfSessionDotNET(grxCore.BcfSession* session)
        {
            _session = session;
        }

        unsafe public BcfSessionDotNET() : this(null)
        {
            // nothing to do
        }

        unsafe public void setNativeBcfSession(grxCore.BcfSession* session)
        {
            _session = session;
        }

        unsafe public grxCore.BcfSession* getNativeBcfSession()
        {
            return _session;
        }

        // ------------------------------------------- MEMBERS ------------------------------------------------
        /// <summary>
        /// gets number of markups in the session
        /// </summary>
        /// <returns>the number of markups</returns>
        unsafe public int getNumberOfMarkups()
        {
            int numMarkups = 0;
            if (_session != null)
                numMarkups = (int)Module1.pa(_session);
            return numMarkups;
        }
        /// <summary>
        /// gets the markup at pos
        /// </summary>
        /// <param name="pos">the position in the list of markups (starting with 0)</param>
        /// <returns>the markup</returns>
        unsafe public BcfMarkupDotNET getMarkupAt(int pos)
        {
            // A wrapper is always returned, never null, so an empty result shows only as a null
            // native pointer.
            BcfMarkupDotNET retMarkup = new BcfMarkupDotNET();
            {
                if (_session != null)
                    retMarkup.setNativeBcfMarkup(Module1.pb(_session, (uint)pos));
            }
            return retMarkup;
        }

        /// <summary>
        /// removes the markup at pos
        /// </summary>
        /// <param name="pos">the position in the list of markups (starting with 0)</param>
        unsafe public void removeAndDeleteMarkupAt(int pos)
        {
            {
                if (_session != null)
                    Module1.pc(_session, (uint)pos);
            }
            return;
        }

        /// <summary>
        /// When the session was started, as text.
        /// </summary>
        unsafe public string getSessionStartDateTime()
        {
            return _session == null ? null : new string(grxCore.Module1.getSessionStartDateTime(_session));
        }

        /// <summary>
        /// Writes the session's markups as a .bcfzip file.
        /// </summary>
        unsafe public void saveSessionAsBcfZip(string fileName)
        {
            if (_session != null)
            {
                System.IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
                grxCore.Module1.saveSessionAsBcfZip(_session, (sbyte*)fileNamePtr.ToPointer());
                System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNamePtr);
            }
        }

        /// <summary>
        /// Holds nothing to release, so disposing leaves the native session untouched.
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
