/*
 * Runs a background loop that simulates three remote players joining and moving. It feeds their
 * join, position and direction events into the scene handler's queue. The constructor stores the
 * handler and can start the loop thread, and endMultiUserSession stops that thread. The handler
 * and the thread are both static, so a second instance replaces what the first one set up.
 */
using daltaRio;

using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace ViewerGUIDotNet
{
    public class PhotonInterface
    {

        public static SceneHandlerDotNET _sceneHandlerDotNET;
        private static Thread _photonThread;

        private RemotePlayer P1;
        private RemotePlayer P2;
        private RemotePlayer P3;

        /// <summary>
        /// With createThread false, the constructor only stores the handler. With true, it spins
        /// until the new thread reports alive, so getPhotonThread returns a started thread once
        /// construction finishes.
        /// </summary>
        public PhotonInterface(SceneHandlerDotNET sh, bool createThread)
        {
            _sceneHandlerDotNET = sh;

            if (createThread)
            {
                // create a new thread
                _photonThread = new Thread(new ThreadStart(Beta_Test));
                _photonThread.Start();
                do
                {
                }
                while (!_photonThread.IsAlive) ;
            }
        }

        public Thread getPhotonThread()
        {
            return _photonThread;
        }

        public void endMultiUserSession()
        {
            if (_photonThread != null)
            {
                // Abort raises ThreadAbortException inside the endless loop of Beta_Test, which is
                // that loop's only way out. Join then waits for the thread to end, and clearing
                // the field makes any later call do nothing.
                _photonThread.Abort();
                _photonThread.Join();
                _photonThread = null;
            }
        }

        protected float _playerPosX = 0.0f;
        protected float _playerPosY = 0.0f;
        protected float _playerPosZ = 0.0f;

        object _playerPosLocker = new object();
        Random rnd = new Random();

        public void updateOurPlayerPos(float x, float y, float z)
        {
            // All three coordinates are written under one lock, so a reader that takes
            // _playerPosLocker sees them as one consistent set.
            lock (_playerPosLocker)
            {
                _playerPosX = x;
                _playerPosY = y;
                _playerPosZ = z;
            }
        }
        public void Beta()
        {
            SceneHandlerDotNET sh = _sceneHandlerDotNET;
            if (sh == null)
                return;
        }
        public void Beta_Test()
        {
            Stopwatch sw = new Stopwatch();
            double lastTime = 0.0;
            double totalTime = 0.0;

            SceneHandlerDotNET sh = _sceneHandlerDotNET;
            if (sh == null)
                return;

            // Each pass sleeps 20 ms and measures its own length in seconds. Players appear once
            // totalTime passes 2, 5 and 7 seconds, and the else-if chain adds at most one player
            // per pass.
            while (true)
            {
                sw.Start();

                if (P1 == null && totalTime > 2.0)
                {
                    P1 = new RemotePlayer(0, "First Player", 2.0, 15.0);
                    _sceneHandlerDotNET.addPhotonEventToQueue(0, P1.Id, P1.Name, true, 160);
                }

                else if (P2 == null && totalTime > 5.0)
                {
                    P2 = new RemotePlayer(1, "Second Player", 2.5, 15.0);
                    _sceneHandlerDotNET.addPhotonEventToQueue(0, P2.Id, P2.Name, true, 160);
                }

                else if (P3 == null && totalTime > 7.0)
                {
                    P3 = new RemotePlayer(2, "AZAX", 3.5, 15.0);
                    _sceneHandlerDotNET.addPhotonEventToQueue(0, P3.Id, P3.Name, false, 160);
                }


                // Simulate other players translating
                if (P1 != null)
                {
                    // lastTime is the previous pass's duration, so on the first pass a player
                    // moves by zero. P1 advances, but its queued position (0, 0, 1.8) and
                    // direction (0, 1, 0) are fixed values, not its own.
                    P1.updatePosition(lastTime);
                    _sceneHandlerDotNET.addPhotonEventToQueue(2, P1.Id, (float)0, (float)0, (float)1.8);
                    _sceneHandlerDotNET.addPhotonEventToQueue(3, P1.Id, 0.0f, 1.0f, 0.0f);


                }
                if (P2 != null)
                {
                    P2.updatePosition(lastTime);
                    _sceneHandlerDotNET.addPhotonEventToQueue(2, P2.Id, (float)P2.PosX, (float)P2.PosY, (float)P2.PosZ);
                    _sceneHandlerDotNET.addPhotonEventToQueue(3, P2.Id, (float)P2.DirX, (float)P2.DirY, (float)P2.DirZ);
                }
                if (P3 != null)
                {
                    P3.updatePosition(lastTime);
                    _sceneHandlerDotNET.addPhotonEventToQueue(2, P3.Id, (float)P3.PosX, (float)P3.PosY, (float)P3.PosZ);
                    _sceneHandlerDotNET.addPhotonEventToQueue(3, P3.Id, (float)P3.DirX, (float)P3.DirY, (float)P3.DirZ);
                }

                System.Threading.Thread.Sleep(20);

                sw.Stop();
                // ElapsedTicks divided by Frequency gives seconds; for example, 200,000 ticks at a
                // frequency of 10,000,000 is 0.02 s. Reset zeroes the watch so that the next Start
                // times a single pass.
                lastTime = ((double)sw.ElapsedTicks) / ((double)Stopwatch.Frequency);
                totalTime += lastTime;
                sw.Reset();
            }
        }
    }
}
