/*
 * Connects to Photon Realtime, joins the default lobby and caches the open rooms it reports. Once
 * in a room, it streams the local player's pose, controller state and queued scene edits to the
 * other players. Other threads write pose values through the updateOur* setters and queue edits
 * with AddGeneralEvent. Update, driven by the background thread from Start or by the host,
 * dispatches, sends and pushes local state on its own timers. OnEvent reads each custom event's
 * byte-keyed Hashtable with the keys SendGeneralEvents writes and passes the result to the static
 * scene handler. Connection, lobby and room callbacks report to the GUI through OnUpdateBimxGui.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using daltaRio;
using ViewerGUIDotNet;

namespace ExitGames.Client.DemoBasisCode
{
    /// <summary>For details about this class, please review the Realtime API for .Net (Turnbased).</summary>
    /// <example>https://doc.photonengine.com/en-us/realtime/current/reference/matchmaking-and-lobby#join_a_random_game_and_create_it_if_nothing_found</example>
    public class DemoClient : LoadBalancingClient, IConnectionCallbacks, ILobbyCallbacks, IInRoomCallbacks, IMatchmakingCallbacks
    {
        //{get; set;} is for breaking off access to these values via separate threads.  Since we want the graphics to be parsing these updates
        //on a different thread we need a way to prompt that. This is how that is done
        //The overall paradigm we are running the network off a separate thread then using a system of proxy data manipulated by the
        //update functions here called from your different engine on the graphics thread is the cleanest and lowest headache way to do this.
        //It also avoid many of the graphics problems that some of the other approaches can cause.  We recommend this approach,
        //which you could disagree with, but follow this line of reason back and figure out, other implementations have problems.

        //Although this sample does not run on a separate thread, having an asynchronous design does make it more helpful.

        //TL;DR why we have these fancy getters and setters

        public Action OnUpdate { get; set; }             //basically register a callback to call when your preparing your for the scene update- this gets called from your custom thread

        /// <summary>
        /// GUI notification hook, called with one PhotonGuiEventType value from the connection,
        /// lobby and matchmaking callbacks and from Start when connecting cannot begin. Every call
        /// site checks for null first, so leaving it unset just silences the notifications.
        /// Handlers run on whichever thread is executing the Photon callbacks, which is the update
        /// thread when Start created one.
        /// </summary>
        public Action<PhotonGuiEventType> OnUpdateBimxGui { get; set; }

        /// <summary>
        /// Room name to latest RoomInfo, kept up to date by OnRoomListUpdate and emptied by
        /// OnJoinedRoom. It is only created in Start, so a room-list callback arriving before Start
        /// would find it null.
        /// </summary>
        public Dictionary<string, RoomInfo> CachedRoomList { get; set; }

        /// <summary>
        /// Stays null unless Start is called with createGameLoopThread true; endUpdateThread sets
        /// it back to null after stopping the thread.
        /// </summary>
        private Thread updateThread;        //managed code thread that the photon peer will run on (vs it running in your games game loop)

        /// <summary>
        /// Scene edits waiting to be sent. Any thread may add through AddGeneralEvent while
        /// SendGeneralEvents drains it on the update path, and the concurrent queue keeps first-in,
        /// first-out order, so remote players get the edits in the order they were queued.
        /// </summary>
        private ConcurrentQueue<GeneralEventObject> _generalEventQueue;
        #region Player Position, Direction, Controller Information

        /// <summary>
        /// Latest local head position, written under _playerPosLocker by updateOurPlayerPos and
        /// copied out by SendPosition on each move tick.
        /// </summary>
        protected float _playerPosX;
        protected float _playerPosY;
        protected float _playerPosZ;
        protected float _playerDirX;
        /// <summary>
        /// The direction starts as (0, 1, 0) rather than all zeros, so a player that never calls
        /// updateOurPlayerDir still sends a non-zero direction vector.
        /// </summary>
        protected float _playerDirY = 1f;
        protected float _playerDirZ;

        /// <summary>
        /// Left and right controller positions and directions, written under _controllerLocker and
        /// sent together by SendControllers, which only runs while _isInVRMode is true.
        /// </summary>
        protected float _leftPosX;
        protected float _leftPosY;
        protected float _leftPosZ;
        protected float _rightPosX;
        protected float _rightPosY;
        protected float _rightPosZ;
        protected float _leftDirX;
        protected float _leftDirY;
        protected float _leftDirZ;
        protected float _rightDirX;
        protected float _rightDirY;
        protected float _rightDirZ;
        /// <summary>
        /// Length of the right controller's ray; shares _controllerLocker with the other controller
        /// fields and goes out with the same controller event.
        /// </summary>
        protected float _rightRayLength;
        #endregion

        #region Lockers
        /// <summary>
        /// One lock per group of fields, so setting the head position does not wait on a controller
        /// update. The setters take these locks when they write.
        /// </summary>
        private object _playerPosLocker = new object();
        private object _playerDirLocker = new object();
        private object _controllerLocker = new object();
        #endregion
        
        /*************************************************************************************************************************************************************
        /                                           BIMX
        *************************************************************************************************************************************************************/
        //BIMX Scene Handler
        public static SceneHandlerDotNET _sceneHandlerDotNET;

        /// <summary>
        /// Set true at the end of OnConnectedToMaster and false in OnDisconnected. Leaving a room
        /// makes the client return to the master server, so the flag goes true again at that point.
        /// </summary>
        public bool _isConnectedToMasterServer; //connected to the master server, just got back the authorization data from there

        /// <summary>
        /// Static, like _sceneHandlerDotNET, so every DemoClient instance shares it and the last
        /// constructor call wins. Start copies it into AppId before connecting.
        /// </summary>
        private static string _finalToken;      //for when you pass a config value, not a token, that you want to set when the

        /// <summary>
        /// Decides whether Update sends controller events and is stamped onto the local DemoPlayer
        /// before each player-info broadcast, so peers learn this client's mode.
        /// </summary>
        public bool _isInVRMode = true;

        /// <summary>
        /// Each member matches one callback below that reports it, except OnCouldNotConnect, which
        /// only Start raises when neither connect path could begin.
        /// </summary>
        public enum PhotonGuiEventType
        {
            OnConnected,
            OnConnectedToMaster,
            OnDisconnected,
            OnCouldNotConnect,
            OnJoinedLobby,
            OnLeftLobby,
            OnCreatedRoom,
            OnCreateRoomFailed,
            OnJoinedRoom,
            OnJoinedRoomFailed,
            OnLeftRoom,

        }

        // SOME VARIABLES TO TEST THE PING PONG EVENTS

        public int ReceivedCountMeEvents
        {
            // Incremented for each PlayerStatus event received in OnEvent and reset to zero when
            // OnStatusChanged sees a Disconnect status, so it counts only events from the current
            // connection.
            get; set;
        }

        /// <summary>
        /// Timing helper; SendCountMe resets and starts it, so Elapsed measures from the most
        /// recent call.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();


        /// <summary>
        /// Only stores its arguments and makes the send queue; it does not connect. Start must be
        /// called afterwards to register types, set AppId from finalToken and begin connecting.
        /// </summary>
        public DemoClient(SceneHandlerDotNET sh, string nickname, bool isInVRMode, string finalToken) : base() 
        {
            OnUpdate = null;

            // The scene handler is a static field, so building a second client switches every
            // instance's event output to the new handler.
            _sceneHandlerDotNET = sh;

            _finalToken = finalToken;      //always have this valid string, even if it just says its a playfab token

            this.NickName = nickname;

            _isInVRMode = isInVRMode;

            // Created here rather than in Start so AddGeneralEvent works even before connecting.
            // Anything queued then waits until a room is joined, because SendGeneralEvents returns
            // before dequeuing while there is no numbered local player.
            _generalEventQueue = new ConcurrentQueue<GeneralEventObject>(); 
        }

        /// <summary>
        /// Callable from any thread. The lock keeps x, y and z written as one group against other
        /// calls to this setter; the values are sent on the next move tick while in a room.
        /// </summary>
        public void updateOurPlayerPos(float x, float y, float z)
        {
            lock (_playerPosLocker)
            {
                this._playerPosX = x;
                this._playerPosY = y;
                this._playerPosZ = z;
            }
        }

        /// <summary>
        /// Same pattern as updateOurPlayerPos, using the direction lock; the stored vector is sent
        /// by SendDirection on the next move tick.
        /// </summary>
        public void updateOurPlayerDir(float x, float y, float z)
        {
            lock (_playerDirLocker)
            {
                this._playerDirX = x;
                this._playerDirY = y;
                this._playerDirZ = z;
            }
        }

        /// <summary>
        /// Stores one controller's position. Only 0 selects the left controller; any other value,
        /// such as 1 or 5, writes the right one.
        /// </summary>
        public void updateOurControllerPos(int controller, float x, float y, float z)       //0=left, 1=right, vec
        {
            lock (_controllerLocker)
            {
                // Example: updateOurControllerPos(0, 0.2f, 1.1f, 0.3f) fills the three left fields
                // and leaves the right ones as they were.
                if (controller == 0)
                {
                    this._leftPosX = x;
                    this._leftPosY = y;
                    this._leftPosZ = z;
                }
                else
                {
                    this._rightPosX = x;
                    this._rightPosY = y;
                    this._rightPosZ = z;
                }
            }
        }

        /// <summary>
        /// Mirror of updateOurControllerPos for direction vectors. It uses the same controller
        /// lock, so a position write and a direction write never overlap.
        /// </summary>
        public void updateOurControllerDir(int controller, float x, float y, float z)
        {
            lock (_controllerLocker)
            {
                if (controller == 0)   //0=left, 1=right, vec
                {
                    this._leftDirX = x;
                    this._leftDirY = y;
                    this._leftDirZ = z;
                }
                else
                {
                    this._rightDirX = x;
                    this._rightDirY = y;
                    this._rightDirZ = z;
                }
            }
        }

        /// <summary>
        /// Only the right controller has a ray length; it travels with the controller event, so it
        /// reaches peers only in VR mode.
        /// </summary>
        public void updateOurControllerRightRayLength(float length)
        {
            lock(_controllerLocker)
            {
                this._rightRayLength = length;
            }
        }

        /// <summary>
        /// Connects the client. The steps run in order: create the room cache, register custom
        /// serializable types, start the update thread if asked, set a player property and the
        /// connection settings, register for callbacks, then connect. With createGameLoopThread
        /// false, the caller has to call Update repeatedly itself, or no commands are dispatched or
        /// sent.
        /// </summary>
        public void Start(bool createGameLoopThread)
        {
            // A fresh dictionary on every Start, so calling Start again throws away rooms cached
            // earlier.
            CachedRoomList = new Dictionary<string, RoomInfo>();

            /******************************************************************************
            /         Register the BIMX Custom Events                                                        
            ******************************************************************************/
            //Register canned data types first.  It may be possible to flip through pre-registered types within the protocol itself
            //but at this time for purposes of having it work we have defined known types and are registering them.
            PhotonPeer.RegisterType(typeof(SectionInfoDotNET), (byte)0, SectionInfoDotNET.Serialize, SectionInfoDotNET.Deserialize);
            // Each custom type gets its own byte code, 0 to 8 here. Every client in the room must
            // register the same type under the same code, or payloads carrying these objects
            // cannot be read at the other end.
            PhotonPeer.RegisterType(typeof(DistLabelInfoDotNET), (byte)1, DistLabelInfoDotNET.Serialize, DistLabelInfoDotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(Markup3DDotNET), (byte)2, Markup3DDotNET.Serialize, Markup3DDotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(MiniModelInfoDotNET), (byte)3, MiniModelInfoDotNET.Serialize, MiniModelInfoDotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(IdListDotNET), (byte)4, IdListDotNET.Serialize, IdListDotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(MatrixDotNET), (byte)5, MatrixDotNET.Serialize, MatrixDotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(Vec3ArrayDotNET), (byte)6, Vec3ArrayDotNET.Serialize, Vec3ArrayDotNET.Deserialize);  
            PhotonPeer.RegisterType(typeof(Vec3DotNET), (byte)7, Vec3DotNET.Serialize, Vec3DotNET.Deserialize);
            PhotonPeer.RegisterType(typeof(Vec4DotNET), (byte)8, Vec4DotNET.Serialize, Vec4DotNET.Deserialize);

            #region Start a Game Loop, Creates a Thread for Handling Photon Updates From Other Players

            // The background flag means this thread does not keep the process alive on exit;
            // endUpdateThread is the explicit way to stop it.
            if (createGameLoopThread)
            {
                //This starts a new thread for you that will let you connect do create a game even after its created so you can have a nice online experience.
                this.updateThread = new Thread(this.UpdateLoop) { IsBackground = true };
                updateThread.Start();
            }
            #endregion

            #region Default Username is Unpredictably Randomly Named
            // Next() never returns a negative number, so the suffix runs from 0 to 98. Example:
            // 1234 % 99 = 46 gives "tank46". This is set before connecting, so it goes out with
            // the local player's properties when a room is joined.
            LocalPlayer.SetCustomProperties(new Hashtable { { "class", "tank" + (SupportClass.ThreadSafeRandom.Next() % 99) } }, null);
            #endregion

            #region Setup Initial Connection Data (Server Name, etc)
            // The constructor's finalToken becomes the Photon AppId, and the name server host and
            // app version sit beside it. Clients only find each other's rooms when they share
            // these values.
            this.AppId = _finalToken;
            this.NameServerHost = "ns.exitgames.com";
            this.AppVersion = "1.0";
            #endregion

            //make sure watch for callbacks, so we can integrate and make game level decisions based on their resulting data.
            AddCallbackTarget(this);

            //Bool to tell use if we were able to successfully start the connection process
            bool isMasterCloudConnectionStarted = false;

            //We started this project so we can work on UWB stuff but this is a general purpose class
            //and should also be able to leverage the cloud resources on photon to work in general purpose
            //environments.
            if (!string.IsNullOrEmpty(MasterServerAddress))
            {
                // use MasterServerAddress from inspector, ignore region settings
                isMasterCloudConnectionStarted = this.Connect();
            }
            else
            {
                // select "best ping" region by overriding default "best region" logic
                isMasterCloudConnectionStarted = this.ConnectToRegionMaster("eu");
            }

            //If we aren't even able to start the connection lets at least tell our Gui
            if (!isMasterCloudConnectionStarted)
            {
                // Connect and ConnectToRegionMaster return false when the connection attempt
                // cannot even begin. Only then does the GUI get OnCouldNotConnect; a later failure
                // arrives through OnDisconnected instead.
                if (OnUpdateBimxGui != null)
                {
                    OnUpdateBimxGui(PhotonGuiEventType.OnCouldNotConnect);
                }
            }
        }

        /// <summary>
        /// Stops the update thread if one exists. Calling it twice or without a thread does
        /// nothing, because the field is cleared after the first stop.
        /// </summary>
        public void endUpdateThread()
        {
            if (updateThread != null)
            {
                // Abort raises an exception inside UpdateLoop, and Join then waits for the thread
                // to end, so no Update call is still running once this method returns.
                updateThread.Abort();
                updateThread.Join();
                updateThread = null;
            }
        }

        //This is basically nothing but an optimization where if we already have player data we just keep the one that's already made.
        protected override Player CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            // Override used by LoadBalancingClient whenever it needs a Player object. If the
            // current room already holds a player with this actor number, that same object is
            // returned and actorProperties are not applied to it. Otherwise a new DemoPlayer is
            // made and stored. This is why every player can be cast to DemoPlayer elsewhere in the
            // class.
            DemoPlayer dpr = null;
            if(this.CurrentRoom != null)
                dpr = (DemoPlayer)this.CurrentRoom.GetPlayer(actorNumber);
            // Example: actor 3 is already in the room, so the same DemoPlayer comes back. Actor 7
            // is new, so a DemoPlayer is built and stored when a room exists, or just returned
            // when there is none.
            if (dpr == null)
            {
                dpr = new DemoPlayer(actorName, actorNumber, isLocal, actorProperties);
                if (this.CurrentRoom != null)
                {
                    // in case the current room is the one we are getting, let's store the player there
                    this.CurrentRoom.StorePlayer(dpr);
                }
            }
            return dpr;
        }

        /// <summary>
        /// Body of the background thread: calls Update, then sleeps 10 ms, forever. It never
        /// returns on its own, so it ends only through endUpdateThread or process exit. An
        /// exception in one pass is reported and the loop keeps going.
        /// </summary>
        public void UpdateLoop()
        {
            while (true)
            {
                //In addition to updateThread.IsBackground being true, we try also and do the same:
                //If Start() or UpdateLoop() are called in your "Main Thread", make sure you Abort() this thread before returning (see endUpdateThread())

                try
                {
                    // Exceptions thrown by Photon callbacks, such as OnEvent unboxing a missing
                    // payload key, come out of this call when the loop drives dispatch.
                    Update();
                }
                catch (Exception e)
                {
                    // Each exception is reported as a sequence of CatchException entries: a begin
                    // marker, the full exception text, null notes for LocalPlayer and CurrentRoom
                    // where they apply, and an end marker. The markers let the reader group the
                    // lines of one failure.
                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "BEGIN - Catch Exception");

                    string debugMsg = "Exception in Photon client: " + e;
                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, debugMsg);

                    // Records which basic client state was missing when the exception happened,
                    // since most send and receive paths depend on these two.
                    if(this.LocalPlayer == null)
                    {
                        _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "this.LocalPlayer == null");
                    }

                    if (this.CurrentRoom == null)
                    {
                        _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "this.CurrentRoom == null");
                    }

                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "END - Catch Exception");
                }

                //This can all vary quiet a bit based on what your clock sample rate is.
                Thread.Sleep(10);
            }

        }

        
        /// <summary>
        /// Timer state for Update. Each interval is in milliseconds and each last* value is an
        /// Environment.TickCount reading, starting at construction time.
        /// </summary>
        internal int intervalDispatch = 10;
        internal int lastDispatch = Environment.TickCount;

        /// <summary>
        /// Outgoing commands are flushed about every 50 ms, while moves are queued about every 10
        /// ms, so several pose updates can go out in one send.
        /// </summary>
        internal int intervalSend = 50;
        internal int lastSend = Environment.TickCount;

        /// <summary>
        /// How often the local pose and queued edits are handed to the peer while joined.
        /// </summary>
        internal int intervalMove = 10;
        internal int lastMove = Environment.TickCount;

        /// <summary>
        /// The OnUpdate hook fires about once a second from Update, besides the calls made after
        /// each event and status change.
        /// </summary>
        internal int lastUiUpdate = Environment.TickCount;
        int intervalUiUpdate = 1000;

        /// <summary>
        /// One pass of the client: dispatch incoming, send outgoing, push local state, notify the
        /// UI, each on its own timer. Every check needs strictly more than its interval to have
        /// passed. Example: with lastSend = 1000 and TickCount = 1050, 50 &gt; 50 is false, so
        /// sending waits until TickCount reaches 1051.
        /// </summary>
        public virtual void Update()
        {
            // Int subtraction keeps working when Environment.TickCount wraps around to negative
            // values, because the default unchecked arithmetic wraps the difference back to the
            // true elapsed time.
            if (Environment.TickCount - this.lastDispatch > this.intervalDispatch)
            {
                this.lastDispatch = Environment.TickCount;
                // DispatchIncomingCommands handles one command per call and returns true while
                // more remain, so the empty loop drains everything received. All OnEvent and
                // callback work runs inside this call.
                while (this.LoadBalancingPeer.DispatchIncomingCommands()) { }
            }

            if (Environment.TickCount - this.lastSend > this.intervalSend)
            {
                this.lastSend = Environment.TickCount;
                // Sends everything queued since the last flush, including the OpRaiseEvent calls
                // made by SendGeneralEvents.
                this.LoadBalancingPeer.SendOutgoingCommands();
            }

            if (Environment.TickCount - this.lastMove > this.intervalMove)
            {
                this.lastMove = Environment.TickCount;
                // Pose and edits go out only in the Joined state. Outside a room, values set
                // through the setters keep overwriting the fields and edits stay queued.
                if (this.State == ClientState.Joined)       
                {
                    //If we are in a room, then send your most current stuff
                    this.SendPosition();
                    this.SendDirection();
                    // Controller data only goes out in VR mode, so non-VR peers never send
                    // PlayerControllers events.
                    if(_isInVRMode == true)
                    {
                        this.SendControllers();
                    }
                    // Runs last in the move tick, after the pose events, so queued edits follow
                    // the position and direction update of the same tick.
                    this.SendGeneralEvents();
                }
            }


            //This updates our ui display, but in many apps , other than debugging, you won't need this.  It's just a quick way to get what remote real-time data you have, so you can use it.
            if (Environment.TickCount - this.lastUiUpdate > this.intervalUiUpdate)
            {
                // The timestamp is taken before the callback, so a slow OnUpdate handler does not
                // push the next UI tick further out.
                this.lastUiUpdate = Environment.TickCount;
                if (OnUpdate != null)
                {
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// Copies the stored position into the local DemoPlayer and sends a move event through the
        /// peer; it is called every move tick while joined, whether or not the position changed.
        /// </summary>
        public void SendPosition()
        {
            // Actor number 0 means the server has not yet given the local player a number, so
            // nothing is sent before the room join completes.
            if (LocalPlayer == null || this.LocalPlayer.ActorNumber == 0) return;

            float x = _playerPosX;
            float y = _playerPosY;
            float z = _playerPosZ;

            ((DemoPlayer)this.LocalPlayer).SetBimxPosition(x, y, z);
            ((DemoPlayer)this.LocalPlayer).SendEvMove(this.LoadBalancingPeer);
        }

        /// <summary>
        /// Same flow as SendPosition for the direction vector, using the DemoPlayer rotate event.
        /// </summary>
        public void SendDirection()
        {
            if (LocalPlayer == null || this.LocalPlayer.ActorNumber == 0) return;

            float x = _playerDirX;
            float y = _playerDirY;
            float z = _playerDirZ;

            ((DemoPlayer)this.LocalPlayer).SetBimxDirection(x, y, z);
            ((DemoPlayer)this.LocalPlayer).SendEvRotate(this.LoadBalancingPeer);
        }

        /// <summary>
        /// Loads both controller positions, both directions and the right ray length into the local
        /// DemoPlayer, then sends them as one controller event. On the receiving side this becomes
        /// three scene-handler entries.
        /// </summary>
        public void SendControllers()
        {
            if (LocalPlayer == null || this.LocalPlayer.ActorNumber == 0) return;

            float leftX = _leftPosX;
            float leftY = _leftPosY;
            float leftZ = _leftPosZ;
            float rightX = _rightPosX;
            float rightY = _rightPosY;
            float rightZ = _rightPosZ;

            ((DemoPlayer)this.LocalPlayer).SetBimxLeftRightPos(leftX, leftY, leftZ, rightX, rightY, rightZ);

            float leftDirX = _leftDirX;
            float leftDirY = _leftDirY;
            float leftDirZ = _leftDirZ;
            float rightDirX = _rightDirX;
            float rightDirY = _rightDirY;
            float rightDirZ = _rightDirZ;

            ((DemoPlayer)this.LocalPlayer).SetBimxLeftRightDir(leftDirX, leftDirY, leftDirZ, rightDirX, rightDirY, rightDirZ);

            // The ray length is set on the player just before the send, so the one controller
            // event carries it with the vectors.
            float rayLength = _rightRayLength;
            ((DemoPlayer)this.LocalPlayer).SetBimxRightRayLength(rayLength);
 
            ((DemoPlayer)this.LocalPlayer).SendEvControllers(this.LoadBalancingPeer);
        }

        /// <summary>
        /// Stamps the VR flag and the BIMX version number onto the local DemoPlayer before sending,
        /// so the info event carries current values. OnEvent does the same on every Join event.
        /// </summary>
        public void SendPlayerInfo()
        {
            if (LocalPlayer == null || this.LocalPlayer.ActorNumber == 0) return;

            ((DemoPlayer)this.LocalPlayer)._isInVRMode = _isInVRMode;
            ((DemoPlayer)this.LocalPlayer)._bimxVersion = BIMXGlobalsDotNet.BIMX_VERSION_INT;
            ((DemoPlayer)this.LocalPlayer).SendPlayerInfo(this.LoadBalancingPeer);
        }


        #region Plugin Compatible Event and OpResponese

        /// <summary>
        /// Callable from any thread. The event is only sent by a later SendGeneralEvents pass on
        /// the update path, not here.
        /// </summary>
        public void AddGeneralEvent(GeneralEventObject evtObj)
        {
            _generalEventQueue.Enqueue(evtObj);
        }

        /// <summary>
        /// Drains the whole queue in one call, sending each event with its type's payload layout.
        /// The byte keys written here must match the keys OnEvent reads for the same code. An event
        /// whose required fields are null, or whose type has no branch below, is dequeued and
        /// dropped without being sent.
        /// </summary>
        public void SendGeneralEvents()
        {
            // Returning before any dequeue keeps the events queued until the local player has an
            // actor number.
            if (LocalPlayer == null || this.LocalPlayer.ActorNumber == 0) return;

            GeneralEventObject evtObj = null;

            // TryDequeue returns false once the queue is empty. Items added by other threads
            // during this loop are also picked up in the same pass.
            while(_generalEventQueue.TryDequeue(out evtObj))
            {
                if(evtObj != null)
                {
                    // Unlike the other types, the mini-model mode goes through DemoPlayer's own
                    // setter and send method instead of a Hashtable built here.
                    if(evtObj.EventType == DemoPlayer.DemoEventCode.PlayerChangeMiniModelMode)
                    {
                        bool isInMiniModelMode = evtObj.BoolValue;
   
                        ((DemoPlayer)this.LocalPlayer).SetBimxMiniModelMode(isInMiniModelMode);
                        ((DemoPlayer)this.LocalPlayer).SendMiniModelMode(this.LoadBalancingPeer);
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerSetSectionPlane)
                    {
                        // Most payloads follow this shape: the main value under key 22, a second
                        // value under 23, then 25 onward. The same keys are read back in OnEvent.
                        if (this.LoadBalancingPeer != null && evtObj.SectionInfoValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.SectionInfoValue);

                            // AddToRoomCache makes the server keep the event and replay it to
                            // players who join later, so a newcomer rebuilds the section plane.
                            // Others means the sender does not receive its own event.
                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerSetSectionPlane, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }

                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerResetSectionPlane)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // BoolValue is a value, so this branch has no null check and always
                            // sends once a peer exists.
                            evInfo.Add((byte)22, evtObj.BoolValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerResetSectionPlane, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerSetSectionPlaneRealtime)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.SectionInfoValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.SectionInfoValue);

                            // The realtime variant is neither cached nor reliable: the server
                            // keeps no copy for late joiners, and a lost update is not resent. A
                            // later update replaces it, and the cached PlayerSetSectionPlane holds
                            // the lasting state.
                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerSetSectionPlaneRealtime, evInfo, raiseEventOptions, new SendOptions { DeliveryMode = DeliveryMode.Unreliable });  
                        }

                    }

                    else if(evtObj.EventType == DemoPlayer.DemoEventCode.PlayerCalledGather)
                    {
                        if(this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Gather is sent reliably but not cached, so only players already in
                            // the room receive it.
                            evInfo.Add((byte)22, evtObj.IntValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerCalledGather, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerCreateDimension)
                    {
                        // The dimension goes under key 22 and its numeric id under 23;
                        // PlayerDeleteDimension later refers to the same id under key 22.
                        if(this.LoadBalancingPeer != null && evtObj.DistLabelInfoValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.DistLabelInfoValue);
                            evInfo.Add((byte)23, evtObj.UniqueIdValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerCreateDimension, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerDeleteDimension)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Deletes are cached too, so a late joiner receives both the create
                            // and the delete in order and ends with the item gone.
                            evInfo.Add((byte)22, evtObj.UniqueIdValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerDeleteDimension, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerCreateMarkup)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.Markup3DValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.Markup3DValue);
                            evInfo.Add((byte)23, evtObj.UniqueIdValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerCreateMarkup, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerDeleteMarkup)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.UniqueIdValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerDeleteMarkup, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerMoveMiniModel)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // This payload uses keys 0, 1 and 2 for the three coordinates instead
                            // of the 22-based layout; the PlayerMoveMiniModel case in OnEvent
                            // reads the same keys as floats.
                            evInfo.Add((byte)0, evtObj.X);
                            evInfo.Add((byte)1, evtObj.Y);
                            evInfo.Add((byte)2, evtObj.Z);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerMoveMiniModel, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerShowSubmodel)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Show and hide share one layout, an int submodel id under key 22, and
                            // both are cached, so a late joiner replays the whole sequence.
                            evInfo.Add((byte)22, evtObj.IntValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerShowSubmodel, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerHideSubmodel)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.IntValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerHideSubmodel, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerChangeMiniModel)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.MiniModelInfoValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.MiniModelInfoValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerChangeMiniModel, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerTmpHideObjects)
                    {
                        // A list of ids is sent as one object; it relies on IdListDotNET being
                        // registered in Start so the peer can serialize it.
                        if (this.LoadBalancingPeer != null && evtObj.IdListValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.IdListValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerTmpHideObjects, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }

                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerUndoTmpHide)
                    {
                        if (this.LoadBalancingPeer != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // IntValue under key 22 is read on arrival as the id of the temporary
                            // hide to undo.
                            evInfo.Add((byte)22, evtObj.IntValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerUndoTmpHide, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerMoveObject)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.MatrixValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Matrix under 22 and object id under 23, matching the
                            // PlayerMoveObject case in OnEvent.
                            evInfo.Add((byte)22, evtObj.MatrixValue);
                            evInfo.Add((byte)23, evtObj.UniqueIdValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerMoveObject, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerAddPrefab)
                    {
                        // All three reference fields must be set. StringValue goes under 22,
                        // MatrixValue under 23 and StringValue2 under 25, which the receiver reads
                        // as file path, matrix and a second string.
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null && evtObj.MatrixValue != null && evtObj.StringValue2 != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.StringValue);
                            evInfo.Add((byte)23, evtObj.MatrixValue);
                            evInfo.Add((byte)25, evtObj.StringValue2);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerAddPrefab, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerMovePrefab)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.MatrixValue != null && evtObj.StringValue != null)
                        {
                            // The key order is the reverse of PlayerAddPrefab: the matrix under 22
                            // and the string under 23. The receiving case reads it that way.
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.MatrixValue);
                            evInfo.Add((byte)23, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerMovePrefab, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerDeletePrefab)
                    {


                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerDeletePrefab, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerTmpHidePrefab)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerTmpHidePrefab, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerAddPrefab2)
                    {
                        // A separate code from PlayerAddPrefab with its own layout: two strings
                        // under 22 and 23, the matrix moved to 25 and a third string under 26.
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null &&
                            evtObj.MatrixValue != null && evtObj.StringValue2 != null &&
                            evtObj.StringValue3 != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            evInfo.Add((byte)22, evtObj.StringValue);
                            evInfo.Add((byte)23, evtObj.StringValue2);
                            evInfo.Add((byte)25, evtObj.MatrixValue);
                            evInfo.Add((byte)26, evtObj.StringValue3);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerAddPrefab2, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerCreateMarkup2)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null
                            && evtObj.MatrixValue != null && evtObj.Vec4Value != null
                            && evtObj.Vec3ArrayValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // BoolValue and FloatValue are sent even though only the reference
                            // fields are checked. On receipt, key 22 is unboxed as bool and key 25
                            // as float, so the sent types must be exactly these.
                            evInfo.Add((byte)22, evtObj.BoolValue);
                            evInfo.Add((byte)23, evtObj.MatrixValue);
                            evInfo.Add((byte)25, evtObj.FloatValue);
                            evInfo.Add((byte)26, evtObj.Vec4Value);
                            evInfo.Add((byte)27, evtObj.Vec3ArrayValue);
                            evInfo.Add((byte)28, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerCreateMarkup2, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerAddSegmentsToMarkup2)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null
                            && evtObj.Vec3ArrayValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Appends segments to an existing markup. The string under key 23
                            // names the target, the same string given at creation under key 28.
                            evInfo.Add((byte)22, evtObj.Vec3ArrayValue);
                            evInfo.Add((byte)23, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerAddSegmentsToMarkup2, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerDeleteMarkup2)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // The deleted markup is named by its string alone under key 22.
                            evInfo.Add((byte)22, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerDeleteMarkup2, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }

                    else if (evtObj.EventType == DemoPlayer.DemoEventCode.PlayerEditMarkup2)
                    {
                        if (this.LoadBalancingPeer != null && evtObj.StringValue != null
                            && evtObj.MatrixValue != null && evtObj.Vec4Value != null)
                        {
                            Hashtable evInfo = new Hashtable();
                            // Same layout as PlayerCreateMarkup2 without the segment array, so the
                            // label moves from key 28 to key 27.
                            evInfo.Add((byte)22, evtObj.BoolValue);
                            evInfo.Add((byte)23, evtObj.MatrixValue);
                            evInfo.Add((byte)25, evtObj.FloatValue);
                            evInfo.Add((byte)26, evtObj.Vec4Value);
                            evInfo.Add((byte)27, evtObj.StringValue);

                            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache, Receivers = ReceiverGroup.Others };
                            this.LoadBalancingPeer.OpRaiseEvent((byte)DemoPlayer.DemoEventCode.PlayerEditMarkup2, evInfo, raiseEventOptions, SendOptions.SendReliable);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Restarts the stopwatch that timing depends on. The table built here stays local to the
        /// method.
        /// </summary>
        public void SendCountMe()
        {
            Hashtable eventContent = new Hashtable();

            eventContent[(byte)10] = "my data";

            // This command only tests how long it takes to get back a response from the server. 
            // One Room Data point is nearly free.  So this counts back and forth 
            this.stopwatch.Reset();
            // Reset clears the elapsed time and Start begins counting, so Elapsed reads from this
            // call onward.
            this.stopwatch.Start();
        }
        #endregion
        #region IConnectionCallbacks

        /// <summary>
        /// Runs for every peer status change; OnUpdate follows every change, not only disconnects.
        /// </summary>
        public override void OnStatusChanged(StatusCode statusCode)
        {
            // The base class is called first so its own connection handling, and the callbacks it
            // triggers, happen before the counter reset and the UI hook.
            base.OnStatusChanged(statusCode);

            // Only StatusCode.Disconnect resets the counter; other status codes leave it as it is.
            if (statusCode == StatusCode.Disconnect) //the connection dropped, so start counting from scratch next time
            {
                this.ReceivedCountMeEvents = 0; //reset the receive counter
            }

            // Null check because OnUpdate is set to null in the constructor until a host assigns
            // it.
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }


        /// <summary>
        /// Entry point for every event the peer dispatches. Custom codes from
        /// DemoPlayer.DemoEventCode are handled here first, then base.OnEvent handles the built-in
        /// ones, then OnUpdate fires. A payload missing a key, or holding a different type, throws
        /// while unboxing or casting, which skips base.OnEvent and OnUpdate for that event.
        /// </summary>
        public override void OnEvent(EventData photonEvent)
        {
            // A null event is the only case that returns early. It is reported, and neither
            // base.OnEvent nor OnUpdate runs.
            if (photonEvent == null)
            {
                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: photonEvent is null!");  
                return;
            }

            // A null room is reported but processing continues: each custom case checks the room
            // again, and base.OnEvent still runs.
            if (this.CurrentRoom == null)
            {
                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: CurrentRoom is null!"); 
            }

            // Shared by all cases. Each case sets playerId to the sender's actor number and looks
            // the sender up in the current room.
            int playerId = -1;
            DemoPlayer player = null;

            //your data switched here to the appropriate custom event we registered for (BIMX Data)
            switch (photonEvent.Code)
            {
                // When the sender is not in CurrentRoom, this case and the ones below ignore the
                // event without reporting it. Only a null room is reported.
                case (byte)DemoPlayer.DemoEventCode.PlayerInfo: //lets you know other players are in the server  and are playing nice with the same application data
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                // The received info is stored on the remote DemoPlayer first, so
                                // the two entries that follow read its updated nickname, VR flag,
                                // version and mini-model mode.
                                player.SetInfo((Hashtable)photonEvent.CustomData);
                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerJoined, playerId, player.NickName, player._isInVRMode, player._bimxVersion);
                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.MiniModelModeChanged, playerId, player._isInMiniModelMode);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerInfo: CurrentRoom is null!"); 
                        }
                        break;
                    }

                // The remote player's position is stored on its DemoPlayer, then the stored values
                // are read back and queued as a position update for the scene.
                case (byte)DemoPlayer.DemoEventCode.PlayerMove: //when another remote player is encountered, lets set their position data
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                // Reading back through the getters means the scene gets whatever
                                // SetPosition stored from the payload.
                                player.SetPosition((Hashtable)photonEvent.CustomData);
                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.UpdatePlayerPosition, playerId, player.GetBimxPositionX(), player.GetBimxPositionY(), player.GetBimxPositionZ());
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerMove: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerRotate: //when another remote player is encountered, lets set their direction data
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                player.SetDirection((Hashtable)photonEvent.CustomData);
                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.UpdatePlayerDirection, playerId, player.GetBimxDirectionX(), player.GetBimxDirectionY(), player.GetBimxDirectionZ());
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerRotate: CurrentRoom is null!");
                        }
                        break;
                    }

               // One controller event becomes three scene entries: positions, directions, then
               // right ray length, all read from the sender's DemoPlayer after SetControllers.
               case (byte)DemoPlayer.DemoEventCode.PlayerControllers: 
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                // The controller payload is unpacked into the remote player's
                                // public fields, which the three calls below read.
                                player.SetControllers((Hashtable)photonEvent.CustomData);

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.UpdateControllerPosition, 
                                                                          playerId, 
                                                                          player.leftPosX, player.leftPosY, player.leftPosZ,
                                                                          player.rightPosX, player.rightPosY, player.rightPosZ);

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.UpdateControllerDirection,
                                                                          playerId,
                                                                          player.leftDirX, player.leftDirY, player.leftDirZ,
                                                                          player.rightDirX, player.rightDirY, player.rightDirZ);

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.UpdateRightRayLength,
                                                                          playerId, player.rightRayLength);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerControllers: CurrentRoom is null!");
                        }
                        break;
                    } 

                //This event changes the Mini Model Mode boolean inside of the DemoPlayer instance class.  However, whether or not the Scene Handler takes
                //decides to change the variable based on whether or not the mode is possible is up to the scene handler.
                case (byte)DemoPlayer.DemoEventCode.PlayerChangeMiniModelMode: 
                    {
                        // The mode is stored on the sender's DemoPlayer and the stored value is
                        // forwarded. PlayerInfo also forwards this same field.
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                player.SetMiniModelMode((Hashtable)photonEvent.CustomData);
                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.MiniModelModeChanged, playerId, player._isInMiniModelMode);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerChangeMiniModelMode: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerSetSectionPlane:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // A missing key gives null here, and the cast passes null through,
                                // so the null check below quietly skips a payload without a
                                // section.
                                SectionInfoDotNET secInfo = (SectionInfoDotNET)evInfo[(byte)22];

                                if (secInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerSetSectionPlane, playerId, secInfo);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerSetSectionPlane: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerResetSectionPlane:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // Unboxing requires a boxed bool under key 22; a missing key or
                                // another type throws here.
                                bool resetSectionPlane = (bool)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerResetSectionPlane, playerId, resetSectionPlane);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerResetSectionPlane: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerSetSectionPlaneRealtime:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // Unpacked like PlayerSetSectionPlane but queued under its own
                                // event code, so the scene can tell transient updates from cached
                                // ones.
                                SectionInfoDotNET secInfo = (SectionInfoDotNET)evInfo[(byte)22];

                                if (secInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerSetSectionPlaneRealtime, playerId, secInfo);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerSetSectionPlane: CurrentRoom is null!");
                        }
                        break;
                    }



                case (byte)DemoPlayer.DemoEventCode.PlayerCalledGather:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // The int under key 22 must be present for the unboxing to
                                // succeed; the entry queued for the scene carries only the
                                // sender's id.
                                int localPlayerId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerCalledGather, playerId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerCalledGather: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerCreateDimension:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // The dimension may be null and is then skipped, but the id under
                                // key 23 is unboxed first, so a missing id throws even when the
                                // dimension is absent.
                                DistLabelInfoDotNET distLabelInfo = (DistLabelInfoDotNET)evInfo[(byte)22];
                                int uniqueId = (int)evInfo[(byte)23];

                                if (distLabelInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerCreateDimension, playerId, distLabelInfo, uniqueId);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerCreateDimension: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerDeleteDimension:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // The id must match the one sent with PlayerCreateDimension for
                                // the scene to find the dimension to remove.
                                int uniqueId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerDeleteDimension, playerId, uniqueId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerDeleteDimension: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerCreateMarkup:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // Same pattern as PlayerCreateDimension: the object under 22 may
                                // be null and skipped, while the int under 23 must be present.
                                Markup3DDotNET markupInfo = (Markup3DDotNET)evInfo[(byte)22];
                                int uniqueId = (int)evInfo[(byte)23];

                                if (markupInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerCreateMarkup, playerId, markupInfo, uniqueId);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerCreateMarkup: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerDeleteMarkup:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                int uniqueId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerDeleteMarkup, playerId, uniqueId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerDeleteMarkup: CurrentRoom is null!");
                        }
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerMoveObject:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // The object's transform under 22 and its numeric id under 23, as
                                // written by the PlayerMoveObject branch of SendGeneralEvents.
                                MatrixDotNET matrixInfo = (MatrixDotNET)evInfo[(byte)22];
                                int uniqueId = (int)evInfo[(byte)23];

                                if (matrixInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerMoveObject, playerId, matrixInfo, uniqueId);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerCreateMarkup: CurrentRoom is null!");
                        }
                        break;
                    }

                // The prefab cases have no branch for a null room, so such events are dropped
                // without a report.
                case (byte)DemoPlayer.DemoEventCode.PlayerAddPrefab:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // Keys read as sent: file path under 22, matrix under 23, second
                                // string under 25. All three must be non-null for the scene to get
                                // the event.
                                string filePath = (string)evInfo[(byte)22];
                                MatrixDotNET prefabMatrix = (MatrixDotNET)evInfo[(byte)23];
                                string tmpHide = (string)evInfo[(byte)25];

                                if (filePath != null && prefabMatrix != null && tmpHide != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerAddPrefab, playerId, filePath, prefabMatrix, tmpHide);
                                }
                            }
                        }
                        //Don't worry about catch exception cause the same prefab might get ADDED twice with the same name... also we may have a remote client add a prefab while we are still cleaning up
                        break;
                    }

                    
                case (byte)DemoPlayer.DemoEventCode.PlayerMovePrefab:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                // Matrix first, path second, the reverse of PlayerAddPrefab,
                                // matching the order SendGeneralEvents writes for this code.
                                MatrixDotNET prefabMatrix = (MatrixDotNET)evInfo[(byte)22];
                                string filePath = (string)evInfo[(byte)23];

                                if (prefabMatrix != null && filePath != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerMovePrefab, playerId, prefabMatrix, filePath);
                                }
                            }
                        }
                        //Don't worry about catchExceptions cause the same prefab might get MOVED a bunch of times
                        break;
                    }


                case (byte)DemoPlayer.DemoEventCode.PlayerDeletePrefab:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                string filePath = (string)evInfo[(byte)22];

                                if (filePath != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerDeletePrefab, playerId, filePath);
                                }
                            }
                        }
                        //Don't worry about catchExceptions cause the same prefab might get DELETED a bunch of times
                        break;
                    }

                case (byte)DemoPlayer.DemoEventCode.PlayerTmpHidePrefab:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                string filePath = (string)evInfo[(byte)22];

                                if (filePath != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerTmpHidePrefab, playerId, filePath);
                                }
                            }
                        }
                        //Don't worry about catchExceptions cause the same prefab might get MOVED a bunch of times
                        break;
                    }

                // Four values: file path, prefab name, matrix under 25 and a string under 26. Any
                // null drops the event.
                case (byte)DemoPlayer.DemoEventCode.PlayerAddPrefab2:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                string filePath = (string)evInfo[(byte)22];
                                string prefabName = (string)evInfo[(byte)23];
                                MatrixDotNET prefabMatrix = (MatrixDotNET)evInfo[(byte)25];
                                string tmpHide = (string)evInfo[(byte)26];

                                if (filePath != null && prefabName != null && prefabMatrix != null && tmpHide != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerAddPrefab2, playerId, filePath, prefabName, prefabMatrix, tmpHide);
                                }
                            }
                        }
                    }
                    //Don't worry about catch exception cause the same prefab might get ADDED twice with the same name... also we may have a remote client add a prefab while we are still cleaning up
                    break;

                // The markup2 cases build a PhotonEventDotNET object and fill it through setters,
                // instead of passing the values as arguments, then queue it as one entry.
                case (byte)DemoPlayer.DemoEventCode.PlayerCreateMarkup2:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                bool isBeingUpdated = (bool)evInfo[(byte)22];
                                MatrixDotNET transform = (MatrixDotNET)evInfo[(byte)23];
                                float segmentRadius = (float)evInfo[(byte)25];
                                Vec4DotNET colour = (Vec4DotNET)evInfo[(byte)26];
                                Vec3ArrayDotNET segments = (Vec3ArrayDotNET)evInfo[(byte)27];
                                string label = (string)evInfo[(byte)28];

                                if (transform != null && colour != null && segments != null && label != null)
                                {
                                    // The object is made with the scene code and sender id, and
                                    // each field is set from the unpacked payload before queueing.
                                    PhotonEventDotNET pEvent = new PhotonEventDotNET((int)SceneHandlerDotNET.PhotonEvents.PlayerCreateMarkup2, playerId);
                                    pEvent.setBoolValue(isBeingUpdated);
                                    pEvent.setMatrix(transform);
                                    pEvent.setFloatValue(segmentRadius);
                                    pEvent.setVec4Value(colour);
                                    pEvent.setVec3Array(segments);
                                    pEvent.setStringValue(label);
                                    _sceneHandlerDotNET.addPhotonEventToQueue(pEvent);
                                }
                            }
                        }
                    }
                    break;
                // Appends segments to the markup named by the string under key 23; both the array
                // and the name must be present.
                case (byte)DemoPlayer.DemoEventCode.PlayerAddSegmentsToMarkup2:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;
                                Vec3ArrayDotNET segments = (Vec3ArrayDotNET)evInfo[(byte)22];
                                string label = (string)evInfo[(byte)23];

                                if (segments != null && label != null)
                                {
                                    PhotonEventDotNET pEvent = new PhotonEventDotNET((int)SceneHandlerDotNET.PhotonEvents.PlayerAddSegmentsToMarkup2, playerId);
                                    pEvent.setVec3Array(segments);
                                    pEvent.setStringValue(label);
                                    _sceneHandlerDotNET.addPhotonEventToQueue(pEvent);
                                }
                            }
                        }
                    }
                    break;
                // Only the markup's string id travels, under key 22.
                case (byte)DemoPlayer.DemoEventCode.PlayerDeleteMarkup2:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                string label = (string)evInfo[(byte)22];

                                if (label != null)
                                {
                                    PhotonEventDotNET pEvent = new PhotonEventDotNET((int)SceneHandlerDotNET.PhotonEvents.PlayerDeleteMarkup2, playerId);
                                    pEvent.setStringValue(label);
                                    _sceneHandlerDotNET.addPhotonEventToQueue(pEvent);
                                }
                            }
                        }
                    }
                    break;
                // Same fields as PlayerCreateMarkup2 except the segment array, with the label read
                // from key 27.
                case (byte)DemoPlayer.DemoEventCode.PlayerEditMarkup2:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                bool isBeingUpdated = (bool)evInfo[(byte)22];
                                MatrixDotNET transform = (MatrixDotNET)evInfo[(byte)23];
                                float segmentRadius = (float)evInfo[(byte)25];
                                Vec4DotNET colour = (Vec4DotNET)evInfo[(byte)26];
                                string label = (string)evInfo[(byte)27];

                                if (transform != null && colour != null && label != null)
                                {
                                    PhotonEventDotNET pEvent = new PhotonEventDotNET((int)SceneHandlerDotNET.PhotonEvents.PlayerEditMarkup2, playerId);
                                    pEvent.setBoolValue(isBeingUpdated);
                                    pEvent.setMatrix(transform);
                                    pEvent.setFloatValue(segmentRadius);
                                    pEvent.setVec4Value(colour);
                                    pEvent.setStringValue(label);
                                    _sceneHandlerDotNET.addPhotonEventToQueue(pEvent);
                                }
                            }
                        }
                    }
                    break;
                
                // Keys 0 to 2 must hold boxed floats; a double or a missing key throws while
                // unboxing.
                case (byte)DemoPlayer.DemoEventCode.PlayerMoveMiniModel:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                float miniModelX = (float)evInfo[(byte)0];
                                float miniModelY = (float)evInfo[(byte)1];
                                float miniModelZ = (float)evInfo[(byte)2];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerMoveMiniModel, playerId, miniModelX, miniModelY, miniModelZ);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerMoveMiniModel: CurrentRoom is null!");
                        }
                        break;
                    }

                // The submodel id under key 22 is forwarded with the sender as a ShowSubmodel
                // entry.
                case (byte)DemoPlayer.DemoEventCode.PlayerShowSubmodel:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                int submodelId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.ShowSubmodel, playerId, submodelId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerShowSubmodel: CurrentRoom is null!");
                        }
                        break;
                    }

                // Mirror of PlayerShowSubmodel, queued under the HideSubmodel code.
                case (byte)DemoPlayer.DemoEventCode.PlayerHideSubmodel:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                int submodelId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.HideSubmodel, playerId, submodelId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerShowSubmodel: CurrentRoom is null!");
                        }
                        break;
                    }

                // A null info object is skipped; otherwise it is queued with the sender.
                case (byte)DemoPlayer.DemoEventCode.PlayerChangeMiniModel:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                MiniModelInfoDotNET miniModelInfo = (MiniModelInfoDotNET)evInfo[(byte)22];

                                if (miniModelInfo != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerChangeMiniModel, playerId, miniModelInfo);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerChangeMiniModel: CurrentRoom is null!");
                        }
                        break;
                    }

                // The id list is queued as one object, so the scene receives every id of one hide
                // action together.
                case (byte)DemoPlayer.DemoEventCode.PlayerTmpHideObjects:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                IdListDotNET uniqueIdList = (IdListDotNET)evInfo[(byte)22];

                                if (uniqueIdList != null)
                                {
                                    _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerTmpHideObjects, playerId, uniqueIdList);
                                }
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerTmpHideObjects: CurrentRoom is null!");
                        }
                        break;
                    }

                // The int under key 22 names which temporary hide to remove.
                case (byte)DemoPlayer.DemoEventCode.PlayerUndoTmpHide:
                    {
                        if (this.CurrentRoom != null)
                        {
                            playerId = photonEvent.Sender;
                            player = (DemoPlayer)this.CurrentRoom.GetPlayer(playerId);
                            if (player != null)
                            {
                                Hashtable evInfo = (Hashtable)photonEvent.CustomData;

                                int removeTmpHideId = (int)evInfo[(byte)22];

                                _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.PlayerUndoTmpHide, playerId, removeTmpHideId);
                            }
                        }
                        else
                        {
                            _sceneHandlerDotNET.addPhotonEventToQueue((int)daltaRio.SceneHandlerDotNET.PhotonEvents.CatchException, "OnEvent: case PlayerUndoTmpHide: CurrentRoom is null!");
                        }
                        break;
                    }
                

                //Not a player event, just a debugging one ping pong to make sure the server is on and working
                case (byte)DemoPlayer.DemoEventCode.PlayerStatus:
                    {
                        // Counts replies only; no room or sender lookup is done, so it runs even
                        // outside a room.
                        this.ReceivedCountMeEvents += 1; //kind of a ping pong, so if you send it a command it responds, let's you know you still have a link to the server and return it valid data

                        break;
                    }

                //Someone joined the room, so tell everyone about our local player
                case EventCode.Join:
                    {
                        // Every client in the room handles the join, so each existing member
                        // resends its own player info and the newcomer learns about all of them.
                        // The null check is the only guard here; actor number 0 is not tested as
                        // it is in SendPlayerInfo.
                        if (this.LocalPlayer != null)
                        {
                            ((DemoPlayer)this.LocalPlayer)._isInVRMode = _isInVRMode;
                            ((DemoPlayer)this.LocalPlayer)._bimxVersion = BIMXGlobalsDotNet.BIMX_VERSION_INT;
                            ((DemoPlayer)this.LocalPlayer).SendPlayerInfo(this.LoadBalancingPeer);
                        }
                        break;
                    }

                // Unknown codes fall through to the base class below, which handles the built-in
                // Photon events.
                default:
                    {
                        break;
                    }

            }

            //The OnEvent method from the base class LoadBalancingClient checks for basic events and will trigger the corresponding callbacks, which are implemented below.
            base.OnEvent(photonEvent);

            //Then we invoke OnUpdate so that others using this sample know to use the new data.
            //Engine side (non c#) wise, c# asynchronous tasks are pretty good for using this sample because you can code what you want then during your engine update call a check on your c# result for stuff to pop up.
            //For any synchronous C++ devs you could also invoke the callback again yourself since it's registered if you're considering CPP devs.
            //You could also use c++ locking mechanics.  This sample doesn't scope these elements out, but they really would be app specific.
            if (OnUpdate != null)
            {
                // Runs after every non-null event, custom or built-in, on the thread that
                // dispatched it.
                OnUpdate();
            }
        }

        #endregion
        #region IConnectionCallbacks

        /// <summary>
        /// Writes the message to standard output.
        /// </summary>
        private void DebugReturn(string debugStr)
        {
            System.Console.Out.WriteLine(debugStr);
        }

        /// <summary>
        /// Fired when the transport connection is up, before authentication with the master server;
        /// the GUI only gets notified.
        /// </summary>
        public void OnConnected()
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnConnected);
            }
        }

        /// <summary>
        /// Reaching the master server triggers the GUI notice, then an immediate join of the
        /// default lobby, so OnJoinedLobby and room-list updates follow without any call from the
        /// host.
        /// </summary>
        public void OnConnectedToMaster()
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnConnectedToMaster);
            }

            //We are connected to the master context, so lets move down that chain by requestion the list of data on the server, so we can join it, or create our own
            OpJoinLobby(null);
            // The flag is set after the lobby request is issued, so code that polls it may see it
            // go true with the lobby join already under way.
            _isConnectedToMasterServer = true;
        }

        /// <summary>
        /// Any disconnect cause is reported the same way; the cause is not passed on.
        /// </summary>
        public void OnDisconnected(DisconnectCause cause)
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnDisconnected);
            }

            _isConnectedToMasterServer = false;
        }

        public void OnRegionListReceived(RegionHandler regionHandler)
        {
            //This will return a list of Regions that you can connect to to get a shorter ping; we connect to a fixed region instead.
        }


        /// <summary>
        /// Empty because no custom authentication path is used here; the callback interface still
        /// requires both methods.
        /// </summary>
        public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {

        }

        public void OnCustomAuthenticationFailed(string debugMessage)
        {

        }

        #endregion IConnectionCallbacks

        #region ILobbyCallbacks

        /// <summary>Called when the client enters a lobby.</summary>
        /// When you call OpJoinLobby() the server will readily accept you and put you into a lobby.
        /// The Lobby Info should let you know which lobby, you are entering and information on it, then this callback is called.
        public void OnJoinedLobby()//Entered a Lobby
        {
            // After this, the lobby sends the room list and OnRoomListUpdate starts filling the
            // cache.
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnJoinedLobby);
            }
        }

        /// <summary> Called when the client leaves a lobby.</summary>
        public void OnLeftLobby()
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnLeftLobby);
            }
        }

        /// <summary>
        /// Called after updates of the roomlist are available.
        /// When you first enter a lobby you are send a list of RoomInfos, updates are sent when there are changes to that list.
        /// This list is filtered by the game version, from the clientAppSettings.
        ///
        /// In this sample we put out this.CachedRoomList = roomList; into the LoadBalancingClient, we need to build a proxy for any UI system.
        /// </summary>
        /// <param name="roomList"></param>
        public void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            // Each update is merged into the cache: a room that is closed, hidden or flagged as
            // removed is dropped, and any other room is inserted or overwritten by name. Rooms
            // absent from the update keep their earlier entry.
            foreach (RoomInfo info in roomList)   //Why cached rooms ..iteration.  every time you this end up add stuff
            {
                //these are the maintenace options you would expect for data that changes with your loved one and changes with the cloud/server/program
                if (info.IsOpen == false || info.IsVisible == false || info.RemovedFromList == true)
                {//just removes it from the Room List Cache because it sees it's IsOpen = false is no longer valid because another player made it false, but your cache has it old data
                    // Example: room "A" arrives with IsOpen false; if cached it is removed, and if
                    // not cached nothing happens.
                    if (CachedRoomList.ContainsKey(info.Name))
                    {
                        CachedRoomList.Remove(info.Name);
                    }
                }
                else
                {
                    //is there a matching room in the cache?
                    if (CachedRoomList.ContainsKey(info.Name))
                    {
                        // Replacing the whole RoomInfo keeps player counts and properties current
                        // instead of merging field by field.
                        CachedRoomList[info.Name] = info;//record the room info- this is how we generate a cache off the server live
                    }
                    else
                    {
                        CachedRoomList.Add(info.Name, info);
                    }
                }
            }

        }
        /// <summary>
        /// Empty: lobby statistics are not used.
        /// </summary>
        public void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
        {
        }

        #endregion ILobbyCallbacks

        #region IInRoomCallbacks
        /// <summary>
        /// Empty here; remote players announce themselves through the PlayerInfo event that the
        /// Join handling in OnEvent triggers.
        /// </summary>
        public void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        /// <summary>
        /// Called by the base class while it processes a leave event. The leaving actor's number
        /// goes to the scene so its avatar can be removed.
        /// </summary>
        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            //Lets see if the player is valid...
            if(otherPlayer != null)
            {
                // Only the actor number is forwarded; no DemoPlayer state is read.
                _sceneHandlerDotNET.addPhotonEventToQueue((int)SceneHandlerDotNET.PhotonEvents.PlayerLeft, otherPlayer.ActorNumber);
            }
        }
        

        /// <summary>
        /// Empty: room and player property changes are not forwarded.
        /// </summary>
        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        public void OnMasterClientSwitched(Player newMasterClient)
        {
        }


        #endregion

        #region IMatchmakingCallbacks
        public void OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        /// <summary>
        /// Room creation success goes to the GUI; OnJoinedRoom follows separately.
        /// </summary>
        public void OnCreatedRoom()  //will call this when the player tells it to create a room, will call OnJoinedRoom() after if that happens automatically
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnCreatedRoom);
            }
        }

        public void OnCreateRoomFailed(short returnCode, string message)
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnCreateRoomFailed);
            }
        }

        /// <summary>
        /// Runs after any way of entering a room, including one this client created.
        /// </summary>
        public void OnJoinedRoom()  //This is called when the player actually physically joins the room after connecting, via any  means CREATE ROOMS, JOIN ROOMS (Naming A Room Not Random), JOIN RANDOM ROOMS
        {
            // Emptied on entering a room. Leaving sends the client back to the master server,
            // where OnConnectedToMaster rejoins the lobby and fresh updates rebuild the list.
            this.CachedRoomList.Clear();  //clear it when we join a room
           
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnJoinedRoom);
            }
        }

        /// <summary>
        /// The return code and message are not passed on; the GUI only learns that the join failed.
        /// </summary>
        public void OnJoinRoomFailed(short returnCode, string message)
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnJoinedRoomFailed);
            }
            //This implies that we either don't have permission to join/not possible or we tried joining a room
            //with a name that isn't valid.  It's better to show a list of room names.
        }

        /// <summary>
        /// Empty: a failed random join is not reported to the GUI.
        /// </summary>
        public void OnJoinRandomFailed(short returnCode, string message)
        {
            //If you have joined a lobby... it wouldn't fail.  There is no need to implement this unless you are planning on using this for very strange reasons.
        }

        /// <summary>
        /// Only the GUI is told. The room cache stays empty until the lobby is rejoined after the
        /// return to the master server.
        /// </summary>
        public void OnLeftRoom()
        {
            if (OnUpdateBimxGui != null)
            {
                OnUpdateBimxGui(PhotonGuiEventType.OnLeftRoom);
            }
            //We don't have to proactively close the room, you can do the same from the dashboard or make the room timeout
        }

        #endregion IMatchmakingCallbacks
    }

}
