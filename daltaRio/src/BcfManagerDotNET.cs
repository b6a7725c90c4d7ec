using grxCore;
using System;

namespace daltaRio
{
    /**

    BcfManager

	The BcfManager handles the complete access to the stored data. 

	*/
    public class BcfManagerDotNET : System.IDisposable
    {
        // the native grxCore::BcfManager create from belmeVik.dll library
        // All daltaRio classes are wrapper classes and can have valid pointer to
        // native Core library only here.
        private unsafe grxCore.BcfManager* _manager;

        /// <summary>
        /// Stores the pointer as given, without copying or taking ownership; null makes every query
        /// return 0 or an empty wrapper and every removal do nothing.
        /// </summary>
        unsafe public BcfManagerDotNET(grxCore.BcfManager* manager)
        {
            _manager = manager;
        }

        unsafe public BcfManagerDotNET() : this(null)
        {
            // nothing to do
        }

        unsafe public void setNativeBcfManager(grxCore.BcfManager* manager)
        {
            _manager = manager;
        }

        unsafe public grxCore.BcfManager* getNativeBcfManager()
        {
            return _manager;
        }

        // ------------------------------------------- MEMBERS ------------------------------------------------
        /// <summary>
        /// gets number of sessions handled by the bcf manager
        /// </summary>
        /// <returns>the number of sessions</returns>
        unsafe public int getNumberOfSessions()
        {
            int numSessions = 0;
            if (_manager != null)
                numSessions = (int)Module1.pf(_manager);
            return numSessions;
        }
        /// <summary>
        /// gets the session at pos
        /// </summary>
        /// <param name="pos">the position in the list of sessions (starting with 0)</param>
        /// <returns>the session</returns>
        unsafe public BcfSessionDotNET getSessionAt(int pos)
        {
            BcfSessionDotNET retSession = new BcfSessionDotNET();
            {
                if (_manager != null)
                    retSession.setNativeBcfSession(Module1.pg(_manager, (uint)pos));
            }
            return retSession;
        }
        /// <summary>
        /// removes the session at pos
        /// </summary>
        /// <param name="pos">the position in the list of sessions (starting with 0)</param>
        unsafe public void removeAndDeleteSessionAt(int pos)
        {
            {
                if (_manager != null)
                    Module1.ph(_manager, (uint)pos);
            }
        }
        /// <summary>
        /// gets the current session, i.e. the session which has been set recently or otherwise the first one.
        /// Create a new session if no sessions at all are available.
        /// </summary>
        /// <returns>the session</returns>
        unsafe public BcfSessionDotNET getOrCreateCurrentSession()
        {
            // Without a manager nothing is created and an empty session wrapper comes back, so a
            // caller cannot count on getting a usable session.
            BcfSessionDotNET retSession = new BcfSessionDotNET();
            {
                if (_manager != null)
                    retSession.setNativeBcfSession(Module1.pe(_manager));
            }
            return retSession;
        }

        // viewpoints

        /// <summary>
        /// gets number of viewpoints handled by the bcf manager
        /// </summary>
        /// <returns>the number of viewpoints</returns>
        unsafe public int getNumberOfViewpoints()
        {
            int numViewpoints = 0;
            if (_manager != null)
                numViewpoints = (int)Module1.pj(_manager);
            return numViewpoints;
        }
        /// <summary>
        /// gets the viewpoint at pos
        /// </summary>
        /// <param name="pos">the position in the list of viewpoints (starting with 0)</param>
        /// <returns>the viewpoint</returns>
        unsafe public BcfViewpointDotNET getViewpointAt(int pos)
        {
            BcfViewpointDotNET viewpoint = new BcfViewpointDotNET();
            {
                if (_manager != null)
                    viewpoint.setNativeBcfViewpoint(Module1.pk(_manager, (uint)pos));
            }
            return viewpoint;
        }

        /// <summary>
        /// removes the viewpoint at pos
        /// </summary>
        /// <param name="pos">the position in the list of viewpoints (starting with 0)</param>
        unsafe public void removeAndDeleteViewpointAt(int pos)
        {
            {
                if (_manager != null)
                    Module1.pl(_manager, (uint)pos);
            }
        }

        /// <summary>
        /// Holds nothing to release, so disposing never frees the native manager.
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
