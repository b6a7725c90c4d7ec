// Stand-in for the Photon.Realtime library, which is not served here: an in-process relay with only the members the viewer calls; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        JoinedLobby,
        Joined,
        Disconnected
    }

    public enum DisconnectCause
    {
        DisconnectByClientLogic
    }

    public enum ReceiverGroup
    {
        Others,
        All
    }

    public enum EventCaching
    {
        DoNotCache,
        AddToRoomCache
    }

    public static class EventCode
    {
        /// <summary>Sent to everyone in a room, the joiner included, when a player joins; Sender is the joiner.</summary>
        public const byte Join = 255;

        /// <summary>Sent to the others when a player leaves; Sender is the one who left.</summary>
        public const byte Leave = 254;
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers { get; set; }

        /// <summary>AddToRoomCache keeps the event in the room and hands it to every later joiner.</summary>
        public EventCaching CachingOption { get; set; }
    }

    public class RoomOptions
    {
        /// <summary>0 means no limit.</summary>
        public int MaxPlayers { get; set; }
    }

    public class EnterRoomParams
    {
        public string RoomName { get; set; }

        public RoomOptions RoomOptions { get; set; }
    }

    public class TypedLobby
    {
    }

    public class TypedLobbyInfo
    {
    }

    public class FriendInfo
    {
    }

    public class RegionHandler
    {
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public class Player
    {
        protected internal Player(string nickName, int actorNumber, bool isLocal)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            CustomProperties = new Hashtable();
        }

        public string NickName { get; set; }

        /// <summary>0 until the player has joined a room.</summary>
        public int ActorNumber { get; internal set; }

        public string UserId { get; internal set; }

        public Hashtable CustomProperties { get; private set; }

        protected internal void InternalCacheProperties(Hashtable properties)
        {
            if (properties == null)
                return;
            foreach (KeyValuePair<object, object> property in properties)
                CustomProperties[property.Key] = property.Value;
        }

        /// <summary>What the other clients learn of this player.</summary>
        internal Player CopyForOthers()
        {
            Player copy = new Player(NickName, ActorNumber, false);
            copy.InternalCacheProperties((Hashtable)PhotonPeer.Deserialize(PhotonPeer.Serialize(CustomProperties)));
            return copy;
        }

        /// <summary>A null value removes the key. With expectedValues, nothing is set unless every expected value is the current one.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
        {
            if (propertiesToSet == null)
                return false;
            if (expectedValues != null && expectedValues.Any(expected => !Equals(CustomProperties[expected.Key], expected.Value)))
                return false;
            foreach (KeyValuePair<object, object> property in propertiesToSet)
            {
                if (property.Value == null)
                    CustomProperties.Remove(property.Key);
                else
                    CustomProperties[property.Key] = property.Value;
            }
            return true;
        }
    }

    public class RoomInfo
    {
        internal RoomInfo(string name)
        {
            Name = name;
            IsOpen = true;
            IsVisible = true;
        }

        public string Name { get; private set; }

        public bool IsOpen { get; private set; }

        public bool IsVisible { get; private set; }

        public bool RemovedFromList { get; private set; }
    }

    /// <summary>A client's view of the room it is in: the players it knows, by actor number.</summary>
    public class Room : RoomInfo
    {
        private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

        internal Room(string name) : base(name)
        {
        }

        public Player GetPlayer(int id)
        {
            Player player;
            _players.TryGetValue(id, out player);
            return player;
        }

        public void StorePlayer(Player player)
        {
            _players[player.ActorNumber] = player;
        }

        internal void RemovePlayer(Player player)
        {
            _players.Remove(player.ActorNumber);
        }
    }

    /// <summary>
    /// The relay's side of a room, in a table shared by every client of the process: its members,
    /// the next actor number and the cached events.
    /// </summary>
    internal class RelayRoom
    {
        internal static readonly Dictionary<string, RelayRoom> Rooms = new Dictionary<string, RelayRoom>();

        internal string Key;
        internal int MaxPlayers;
        internal int LastActorNumber;
        internal readonly List<LoadBalancingClient> Members = new List<LoadBalancingClient>();
        internal readonly List<EventData> Cache = new List<EventData>();
    }

    /// <summary>
    /// The client's connection. Operations and events that reach the client wait in its incoming
    /// queue until it dispatches them; raised events wait in the outgoing queue until it sends.
    /// </summary>
    public class LoadBalancingPeer : PhotonPeer
    {
        private readonly LoadBalancingClient _client;
        private readonly Queue<Action> _incoming = new Queue<Action>();
        private readonly List<KeyValuePair<EventData, RaiseEventOptions>> _outgoing = new List<KeyValuePair<EventData, RaiseEventOptions>>();

        internal LoadBalancingPeer(LoadBalancingClient client)
        {
            _client = client;
        }

        internal void Receive(Action command)
        {
            lock (_incoming)
            {
                _incoming.Enqueue(command);
            }
        }

        internal void Receive(EventData photonEvent)
        {
            EventData copy = new EventData { Code = photonEvent.Code, Sender = photonEvent.Sender, CustomData = Deserialize(photonEvent.CustomData) };
            Receive(() => _client.OnEvent(copy));
        }

        /// <summary>Runs one received command; true while more are waiting.</summary>
        public bool DispatchIncomingCommands()
        {
            Action command;
            lock (_incoming)
            {
                if (_incoming.Count == 0)
                    return false;
                command = _incoming.Dequeue();
            }
            command();
            lock (_incoming)
            {
                return _incoming.Count > 0;
            }
        }

        /// <summary>False when the client is not in a room.</summary>
        public bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (_client.Relay == null)
                return false;
            EventData photonEvent = new EventData { Code = eventCode, Sender = _client.LocalPlayer.ActorNumber, CustomData = Serialize(customEventContent) };
            lock (_outgoing)
            {
                _outgoing.Add(new KeyValuePair<EventData, RaiseEventOptions>(photonEvent, raiseEventOptions ?? new RaiseEventOptions()));
            }
            return true;
        }

        /// <summary>Hands the raised events to their receivers in the room.</summary>
        public bool SendOutgoingCommands()
        {
            lock (RelayRoom.Rooms)
            {
                List<KeyValuePair<EventData, RaiseEventOptions>> sending;
                lock (_outgoing)
                {
                    sending = _outgoing.ToList();
                    _outgoing.Clear();
                }
                RelayRoom room = _client.Relay;
                if (room == null)
                    return false;
                foreach (KeyValuePair<EventData, RaiseEventOptions> raised in sending)
                {
                    if (raised.Value.CachingOption == EventCaching.AddToRoomCache)
                        room.Cache.Add(raised.Key);
                    foreach (LoadBalancingClient member in room.Members)
                    {
                        if (member != _client || raised.Value.Receivers == ReceiverGroup.All)
                            member.LoadBalancingPeer.Receive(raised.Key);
                    }
                }
            }
            return false;
        }

        internal void DropOutgoing()
        {
            lock (_outgoing)
            {
                _outgoing.Clear();
            }
        }
    }

    /// <summary>
    /// A client of the in-process relay. Connecting reaches no server: the name server and the
    /// master server are never contacted, and rooms live in a table shared by the clients of this
    /// process (by AppId, AppVersion and room name). Callbacks run when the client dispatches.
    /// </summary>
    public class LoadBalancingClient
    {
        private readonly List<object> _callbackTargets = new List<object>();
        private DisconnectCause _disconnectCause;

        public LoadBalancingClient()
        {
            LoadBalancingPeer = new LoadBalancingPeer(this);
            State = ClientState.PeerCreated;
            LocalPlayer = CreatePlayer(string.Empty, 0, true, null);
        }

        public string AppId { get; set; }

        public string AppVersion { get; set; }

        public string NameServerHost { get; set; }

        public string MasterServerAddress { get; set; }

        public LoadBalancingPeer LoadBalancingPeer { get; private set; }

        public ClientState State { get; private set; }

        public Player LocalPlayer { get; private set; }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public Room CurrentRoom { get; private set; }

        /// <summary>The relay room this client is a member of.</summary>
        internal RelayRoom Relay { get; private set; }

        public void AddCallbackTarget(object target)
        {
            _callbackTargets.Add(target);
        }

        private void Callback<T>(Action<T> call)
        {
            foreach (T target in _callbackTargets.OfType<T>().ToList())
                call(target);
        }

        protected virtual Player CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            Player player = new Player(actorName, actorNumber, isLocal);
            player.InternalCacheProperties(actorProperties);
            return player;
        }

        public bool Connect()
        {
            if (State != ClientState.PeerCreated && State != ClientState.Disconnected)
                return false;
            State = ClientState.ConnectingToMasterServer;
            if (LocalPlayer.UserId == null)
                LocalPlayer.UserId = Guid.NewGuid().ToString();
            LoadBalancingPeer.Receive(() =>
            {
                if (State == ClientState.ConnectingToMasterServer)
                    OnStatusChanged(StatusCode.Connect);
            });
            return true;
        }

        /// <summary>All regions are this process.</summary>
        public bool ConnectToRegionMaster(string region)
        {
            return Connect();
        }

        public void Disconnect(DisconnectCause cause = DisconnectCause.DisconnectByClientLogic)
        {
            if (State == ClientState.PeerCreated || State == ClientState.Disconnected)
                return;
            LeaveRelayRoom();
            State = ClientState.Disconnected;
            LoadBalancingPeer.Receive(() =>
            {
                CurrentRoom = null;
                _disconnectCause = cause;
                OnStatusChanged(StatusCode.Disconnect);
            });
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            if (statusCode == StatusCode.Connect)
            {
                State = ClientState.ConnectedToMasterServer;
                Callback<IConnectionCallbacks>(c => c.OnConnected());
                Callback<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            }
            else if (statusCode == StatusCode.Disconnect)
            {
                State = ClientState.Disconnected;
                Callback<IConnectionCallbacks>(c => c.OnDisconnected(_disconnectCause));
            }
        }

        /// <summary>Keeps the room's player list: a joining player is created and stored, a leaving one removed.</summary>
        public virtual void OnEvent(EventData photonEvent)
        {
            if (CurrentRoom == null)
                return;
            if (photonEvent.Code == EventCode.Join && CurrentRoom.GetPlayer(photonEvent.Sender) == null)
            {
                Player joiner = (Player)photonEvent.CustomData;
                Player player = CreatePlayer(joiner.NickName, joiner.ActorNumber, false, joiner.CustomProperties);
                CurrentRoom.StorePlayer(player);
                Callback<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(player));
            }
            else if (photonEvent.Code == EventCode.Leave)
            {
                Player player = CurrentRoom.GetPlayer(photonEvent.Sender);
                if (player != null)
                {
                    CurrentRoom.RemovePlayer(player);
                    Callback<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(player));
                }
            }
        }

        public bool OpJoinLobby(TypedLobby lobby)
        {
            if (State != ClientState.ConnectedToMasterServer)
                return false;
            State = ClientState.JoinedLobby;
            LoadBalancingPeer.Receive(() => Callback<ILobbyCallbacks>(c => c.OnJoinedLobby()));
            return true;
        }

        /// <summary>
        /// Joins the named room, or creates it when nobody is in it. The joiner learns the players
        /// already there, then gets the Join event and the room's cached events; the others get
        /// the Join event.
        /// </summary>
        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (State != ClientState.ConnectedToMasterServer && State != ClientState.JoinedLobby)
                return false;
            string roomName = enterRoomParams.RoomName;
            lock (RelayRoom.Rooms)
            {
                string key = AppId + "/" + AppVersion + "/" + roomName;
                RelayRoom room;
                bool created = !RelayRoom.Rooms.TryGetValue(key, out room);
                if (created)
                {
                    room = new RelayRoom { Key = key, MaxPlayers = enterRoomParams.RoomOptions != null ? enterRoomParams.RoomOptions.MaxPlayers : 0 };
                    RelayRoom.Rooms.Add(key, room);
                }
                else if (room.MaxPlayers > 0 && room.Members.Count >= room.MaxPlayers)
                {
                    LoadBalancingPeer.Receive(() => Callback<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(32765, "Game full")));
                    return true;
                }

                LocalPlayer.ActorNumber = ++room.LastActorNumber;
                Player[] others = room.Members.Select(m => m.LocalPlayer.CopyForOthers()).ToArray();
                room.Members.Add(this);
                Relay = room;
                State = ClientState.Joined;

                LoadBalancingPeer.Receive(() =>
                {
                    CurrentRoom = new Room(roomName);
                    CurrentRoom.StorePlayer(LocalPlayer);
                    foreach (Player other in others)
                        CurrentRoom.StorePlayer(CreatePlayer(other.NickName, other.ActorNumber, false, other.CustomProperties));
                    if (created)
                        Callback<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
                    Callback<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
                });
                Player joiner = LocalPlayer.CopyForOthers();
                foreach (LoadBalancingClient member in room.Members)
                {
                    LoadBalancingClient receiver = member;
                    receiver.LoadBalancingPeer.Receive(() => receiver.OnEvent(new EventData { Code = EventCode.Join, Sender = joiner.ActorNumber, CustomData = joiner }));
                }
                foreach (EventData cached in room.Cache)
                    LoadBalancingPeer.Receive(cached);
            }
            return true;
        }

        /// <summary>Back on the master server; the client stays connected.</summary>
        public bool OpLeaveRoom(bool becomeInactive, bool sendAuthCookie = false)
        {
            if (State != ClientState.Joined)
                return false;
            LeaveRelayRoom();
            State = ClientState.ConnectedToMasterServer;
            LoadBalancingPeer.Receive(() =>
            {
                CurrentRoom = null;
                Callback<IMatchmakingCallbacks>(c => c.OnLeftRoom());
            });
            return true;
        }

        /// <summary>The others get the Leave event, the leaver's cached events go, and an empty room is closed.</summary>
        private void LeaveRelayRoom()
        {
            lock (RelayRoom.Rooms)
            {
                RelayRoom room = Relay;
                if (room == null)
                    return;
                Relay = null;
                LoadBalancingPeer.DropOutgoing();
                int actorNumber = LocalPlayer.ActorNumber;
                room.Members.Remove(this);
                room.Cache.RemoveAll(e => e.Sender == actorNumber);
                foreach (LoadBalancingClient member in room.Members)
                    member.LoadBalancingPeer.Receive(new EventData { Code = EventCode.Leave, Sender = actorNumber });
                if (room.Members.Count == 0)
                    RelayRoom.Rooms.Remove(room.Key);
            }
        }
    }
}
