// Stand-in for Photon Unity Networking (a relay service): the network API the battle's network engine, UI and
// matchmaking call, as a plain client of the game server stand-in's relay (stubs/GameServer/Relay.cs: a WebSocket at
// the master server address, url_photon of the version file, through the host map). The relay holds the lobbies and
// rooms with their custom properties and passes RPCs, player properties, joins, leaves and master-client changes
// between the clients of a room. Nothing blocks the frame loop: requests are sent in the background, and what comes
// back is taken in on the main thread during frames by a hidden "PhotonMono" object (as PUN's PhotonHandler does),
// held while isMessageQueueRunning is false, and reported through the callbacks' observables (PhotonRx) a frame or
// more after the request (the local player's own property change is told at once, as PUN does). An RPC goes to the
// object at the same path on the other clients, to its PhotonView (added when it has none yet: the scene holds the
// same view on every client); a value sent (properties, RPC arguments) is a string, number, bool, byte, an array of
// these or a Hashtable. No cloud: a region or best-server connect fails a frame later, as a failed connect.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ConnectionState
{
    Disconnected,
    Connected,
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    OthersBuffered,
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum LobbyType : byte
{
    Default = 0,
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
}

public enum ServerConnection
{
    MasterServer,
}

public enum PeerStateValue : byte
{
    Disconnected = 0,
    Connected = 3,
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    Exception,
}

public enum PhotonLogLevel
{
    ErrorsOnly,
}

public enum CloudRegionCode
{
    none = 4,
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name;
    public LobbyType Type;

    public TypedLobby()
    {
        Name = string.Empty;
    }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
    public int EmptyRoomTtl;
}

/// <summary>The connection settings asset (PhotonServerSettings in Resources).</summary>
public class ServerSettings : ScriptableObject
{
    public enum HostingOption
    {
        NotSet = 0,
        SelfHosted = 2,
        OfflineMode = 3,
        BestRegion = 4,
    }

    public HostingOption HostType = HostingOption.NotSet;
    public ExitGames.Client.Photon.ConnectionProtocol Protocol = ExitGames.Client.Photon.ConnectionProtocol.Udp;
    public int ServerPort = 5055;
    public CloudRegionCode PreferredRegion;
    public PhotonLogLevel PunLogging = PhotonLogLevel.ErrorsOnly;
    public ExitGames.Client.Photon.DebugLevel NetworkLogging = ExitGames.Client.Photon.DebugLevel.ERROR;
}


/// <summary>The client's connection to the Photon master server: a WebSocket to the relay, opened in the background.</summary>
public class NetworkingPeer
{
    public ServerConnection Server { get; private set; }
    public PeerStateValue PeerState { get; internal set; }
    public ExitGames.Client.Photon.DebugLevel DebugOut;
    public bool IsInitialConnect;
    public bool IsUsingNameServer;
    public string MasterServerAddress;

    internal RelayConnection Connection;

    public void SetApp(string appId, string gameVersion)
    {
    }

    /// <summary>Starts connecting to the relay at the address (http(s) or ws(s), through the host map); the outcome comes
    /// in a later frame as a connect to the master or a failed connect.</summary>
    public bool Connect(string serverAddress, ServerConnection type)
    {
        Server = type;
        PeerState = PeerStateValue.Disconnected;
        PhotonHandler.Ensure();
        Uri uri;
        var address = serverAddress == null ? null : UnityEngine.StandIn.HostMap.Rewrite(serverAddress);
        if (address == null || !Uri.TryCreate(address.Replace("https://", "wss://").Replace("http://", "ws://"), UriKind.Absolute, out uri) || (uri.Scheme != "ws" && uri.Scheme != "wss"))
        {
            PhotonNetwork.Incoming.Enqueue(new KeyValuePair<RelayConnection, JObject>(null, new JObject { { "ev", "connect_failed" } }));
            return false;
        }
        Connection = new RelayConnection(uri);
        return true;
    }

    /// <summary>No cloud to reach: fails a frame later.</summary>
    public bool ConnectToRegionMaster(CloudRegionCode region)
    {
        return Connect(null, ServerConnection.MasterServer);
    }
}

/// <summary>One WebSocket to the relay: sends in order in the background, and queues what it receives for the main thread.</summary>
internal class RelayConnection
{
    readonly ClientWebSocket socket = new ClientWebSocket();
    Task sent;
    bool closing;

    public RelayConnection(Uri uri)
    {
        sent = Task.Run(async () =>
        {
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None);
                Tell(new JObject { { "ev", "connected" } });
            }
            catch (Exception)
            {
                Tell(new JObject { { "ev", "connect_failed" } });
                return;
            }
            var __ = Task.Run(Receive);
        });
    }

    void Tell(JObject ev)
    {
        PhotonNetwork.Incoming.Enqueue(new KeyValuePair<RelayConnection, JObject>(this, ev));
    }

    async Task Receive()
    {
        var buffer = new byte[8192];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var text = new StringBuilder();
                WebSocketReceiveResult got;
                do
                {
                    got = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (got.MessageType == WebSocketMessageType.Close) break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, got.Count));
                } while (!got.EndOfMessage);
                if (got.MessageType == WebSocketMessageType.Close) break;
                Tell(JObject.Parse(text.ToString()));
            }
        }
        catch (Exception)
        {
        }
        if (!closing) Tell(new JObject { { "ev", "lost" } });
    }

    public void Send(JObject op)
    {
        var bytes = Encoding.UTF8.GetBytes(op.ToString(Formatting.None));
        sent = sent.ContinueWith(async _ =>
        {
            try { if (socket.State == WebSocketState.Open) await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { }
        }).Unwrap();
    }

    public void Close()
    {
        closing = true;
        sent = sent.ContinueWith(async _ =>
        {
            try { if (socket.State == WebSocketState.Open) await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
            catch (Exception) { }
        }).Unwrap();
    }
}

/// <summary>The hidden object that takes in the relay's messages during frames (PUN's PhotonHandler); kept across
/// scene loads. Destroyed (the engine reset), it ends the connection.</summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
    static PhotonHandler instance;

    internal static void Ensure()
    {
        if (instance != null)
        {
            return;
        }
        var go = new GameObject("PhotonMono");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<PhotonHandler>();
    }

    void Update()
    {
        PhotonNetwork.Dispatch();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            PhotonNetwork.Forget();
        }
    }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName;
    public bool IsLocal;
    public readonly Hashtable CustomProperties = new Hashtable();

    public PhotonPlayer(bool isLocal)
    {
        IsLocal = isLocal;
        ID = -1;
    }

    public bool IsMasterClient
    {
        get
        {
            var room = PhotonNetwork.room;
            return room == null ? IsLocal : room.MasterClientId == ID;
        }
    }

    /// <summary>Merges the given properties (a null value removes its key) and tells the local listeners; the local
    /// player's go to the other players of the room through the relay.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Merge(propertiesToSet);
        // Only the local player's change reaches the relay in this stub. PUN also sends a change
        // made to another player of the room.
        if (IsLocal && PhotonNetwork.networkingPeer.Connection != null && propertiesToSet.Count > 0)
        {
            PhotonNetwork.networkingPeer.Connection.Send(new JObject { { "op", "set_props" }, { "props", PhotonCodec.Props(propertiesToSet) } });
        }
        PhotonNetwork.PlayerPropertiesChanged.OnNext(new object[] { this, propertiesToSet });
    }

    internal void Merge(Hashtable propertiesToSet)
    {
        foreach (var key in propertiesToSet.Keys.ToList())
        {
            if (propertiesToSet[key] == null)
            {
                CustomProperties.Remove(key);
            }
            else
            {
                CustomProperties[key] = propertiesToSet[key];
            }
        }
    }
}

/// <summary>A room as listed in a lobby.</summary>
public class RoomInfo
{
    public string Name;
    public bool IsOpen;
    public bool IsVisible;
    public int PlayerCount;
    public int MaxPlayers;
    public readonly Hashtable CustomProperties = new Hashtable();
}

public class Room
{
    bool isOpen = true;

    public string Name;
    public int MaxPlayers = 2;
    public readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    public readonly Hashtable CustomProperties = new Hashtable();
    internal int MasterClientId;

    public int PlayerCount { get { return Players.Count; } }

    /// <summary>Whether others may join; set by a player in the room, the relay takes it.</summary>
    public bool IsOpen
    {
        get { return isOpen; }
        set
        {
            isOpen = value;
            if (PhotonNetwork.room == this && PhotonNetwork.networkingPeer.Connection != null)
            {
                PhotonNetwork.networkingPeer.Connection.Send(new JObject { { "op", "room_open" }, { "open", value } });
            }
        }
    }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonStream
{
}

public class PhotonView : MonoBehaviour
{
    /// <summary>
    /// Nothing in this stub reads this list and OnPhotonSerializeView is never called. PUN calls it
    /// on the observed components to stream their state.
    /// </summary>
    public List<Component> ObservedComponents;

    /// <summary>Calls the named [PunRPC] method on this object's components on the targeted clients: the local one at
    /// once for All (and MasterClient when local is master), the others through the relay.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        var local = PhotonNetwork.player;
        var toLocal = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
            && (target != PhotonTargets.MasterClient || local.IsMasterClient);
        var toOthers = target != PhotonTargets.MasterClient || !local.IsMasterClient;
        if (toOthers && PhotonNetwork.inRoom && PhotonNetwork.networkingPeer.Connection != null)
        {
            PhotonNetwork.networkingPeer.Connection.Send(new JObject
            {
                { "op", "rpc" }, { "view", Path(transform) }, { "method", methodName }, { "target", target.ToString() },
                { "args", new JArray(parameters.Select(PhotonCodec.Encode)) },
            });
        }
        if (toLocal)
        {
            InvokeRpc(methodName, parameters, local);
        }
    }

    internal void InvokeRpc(string methodName, object[] parameters, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo { sender = sender };
        foreach (var component in GetComponents<MonoBehaviour>())
        {
            var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || method.GetCustomAttributes(typeof(PunRPC), true).Length == 0)
            {
                continue;
            }
            var args = parameters.ToList();
            if (method.GetParameters().Length == args.Count + 1)
            {
                args.Add(info);
            }
            method.Invoke(component, args.ToArray());
        }
    }

    /// <summary>
    /// RPCs find their view by this hierarchy path in this stub, whereas PUN matches views by view
    /// ID.
    /// </summary>
    internal static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}

/// <summary>Values as the relay carries them: [type, value].</summary>
internal static class PhotonCodec
{
    public static JToken Encode(object value)
    {
        if (value == null) return JValue.CreateNull();
        if (value is string) return new JArray("s", value);
        if (value is int) return new JArray("i", value);
        if (value is long) return new JArray("l", value);
        if (value is bool) return new JArray("b", value);
        if (value is byte) return new JArray("y", value);
        if (value is float) return new JArray("f", value);
        if (value is double) return new JArray("d", value);
        if (value is string[]) return new JArray("sa", new JArray((string[])value));
        if (value is int[]) return new JArray("ia", new JArray((int[])value));
        if (value is object[]) return new JArray("a", new JArray(((object[])value).Select(Encode)));
        if (value is Hashtable) return new JArray("h", Props((Hashtable)value));
        throw new ArgumentException("Photon cannot send a value of type " + value.GetType());
    }

    public static object Decode(JToken token)
    {
        if (token == null || token.Type == JTokenType.Null) return null;
        var v = token[1];
        switch ((string)token[0])
        {
            case "s": return (string)v;
            case "i": return (int)v;
            case "l": return (long)v;
            case "b": return (bool)v;
            case "y": return (byte)v;
            case "f": return (float)v;
            case "d": return (double)v;
            case "sa": return v.ToObject<string[]>();
            case "ia": return v.ToObject<int[]>();
            case "a": return v.Select(Decode).ToArray();
            case "h": return Table((JObject)v);
        }
        return null;
    }

    public static JObject Props(Hashtable table)
    {
        var result = new JObject();
        if (table != null)
        {
            foreach (var kv in table) result[kv.Key.ToString()] = Encode(kv.Value);
        }
        return result;
    }

    public static Hashtable Table(JObject props)
    {
        var result = new Hashtable();
        if (props != null)
        {
            foreach (var p in props.Properties()) result[p.Name] = Decode(p.Value);
        }
        return result;
    }
}

public static class PhotonNetwork
{
    static PhotonPlayer localPlayer;
    static TypedLobby joiningLobby;
    static bool creating;
    static RoomInfo[] roomList = new RoomInfo[0];

    internal static readonly ConcurrentQueue<KeyValuePair<RelayConnection, JObject>> Incoming = new ConcurrentQueue<KeyValuePair<RelayConnection, JObject>>();

    internal static readonly Subject<object[]> PlayerPropertiesChanged = new Subject<object[]>();
    internal static readonly Subject<PhotonPlayer> PlayerConnected = new Subject<PhotonPlayer>();
    internal static readonly Subject<PhotonPlayer> PlayerDisconnected = new Subject<PhotonPlayer>();
    internal static readonly Subject<Unit> DisconnectedFromPhoton = new Subject<Unit>();
    internal static readonly Subject<Unit> JoinedRoom = new Subject<Unit>();
    internal static readonly Subject<Unit> CreatedRoom = new Subject<Unit>();
    internal static readonly Subject<Unit> LeftRoom = new Subject<Unit>();
    internal static readonly Subject<Unit> LeftLobby = new Subject<Unit>();
    internal static readonly Subject<object[]> RandomJoinFailed = new Subject<object[]>();
    internal static readonly Subject<object[]> CreateRoomFailed = new Subject<object[]>();
    internal static readonly Subject<object[]> JoinRoomFailed = new Subject<object[]>();
    internal static readonly Subject<Unit> JoinedLobby = new Subject<Unit>();
    internal static readonly Subject<Unit> ConnectedToMaster = new Subject<Unit>();
    internal static readonly Subject<DisconnectCause> FailedToConnectToPhoton = new Subject<DisconnectCause>();
    internal static readonly Subject<DisconnectCause> ConnectionFail = new Subject<DisconnectCause>();

    public static bool isMessageQueueRunning = true;
    /// <summary>
    /// A plain flag that nothing here reads. In PUN, setting it to true simulates the connection
    /// and rooms locally.
    /// </summary>
    public static bool offlineMode;
    /// <summary>
    /// Nothing here reads it: after connecting, the stub always reports ConnectedToMaster and never
    /// joins a lobby by itself. PUN, with this set to true, joins the default lobby and reports
    /// OnJoinedLobby instead.
    /// </summary>
    public static bool autoJoinLobby = true;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    /// <summary>The settings asset from Resources (PhotonServerSettings: its fields as JSON, as the asset holds them);
    /// null when the game ships none.</summary>
    public static ServerSettings PhotonServerSettings
    {
        get
        {
            // In this stub the settings are read as a JSON TextAsset and built anew on every get.
            // PUN loads the ServerSettings asset itself.
            var asset = Resources.Load<TextAsset>("PhotonServerSettings");
            if (asset == null)
            {
                return null;
            }
            var settings = (ServerSettings)ScriptableObject.CreateInstance(typeof(ServerSettings));
            JsonConvert.PopulateObject(asset.text, settings);
            return settings;
        }
    }

    public static bool connected { get { return connectionState == ConnectionState.Connected; } }

    public static bool connectedAndReady { get { return connected && networkingPeer.PeerState == PeerStateValue.Connected; } }

    public static bool insideLobby { get { return lobby != null; } }

    public static ConnectionState connectionState { get; private set; }

    public static Room room { get; private set; }

    public static TypedLobby lobby { get; private set; }

    public static PhotonPlayer player
    {
        get
        {
            if (localPlayer == null)
            {
                localPlayer = new PhotonPlayer(true);
            }
            return localPlayer;
        }
    }

    public static bool inRoom { get { return room != null; } }

    public static bool isMasterClient { get { return player.IsMasterClient; } }

    /// <summary>The rooms listed in the current lobby (open and visible ones, with their lobby properties), as the
    /// relay last sent them.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? roomList : new RoomInfo[0];
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // The game version and the settings asset are both ignored here, and the stub always dials
        // MasterServerAddress. PUN picks its server from the settings' hosting option.
        return networkingPeer.Connect(networkingPeer.MasterServerAddress, ServerConnection.MasterServer);
    }

    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.Players.ToArray(); } }

    static bool Send(JObject op)
    {
        if (!connected || networkingPeer.Connection == null)
        {
            return false;
        }
        networkingPeer.Connection.Send(op);
        return true;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        joiningLobby = typedLobby ?? TypedLobby.Default;
        return Send(new JObject { { "op", "join_lobby" }, { "lobby", joiningLobby.Name } });
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        // The matching mode, SQL filter and expected users are not sent in this stub. PUN passes
        // them to the server.
        return Send(new JObject
        {
            { "op", "join_random" }, { "lobby", (typedLobby ?? lobby ?? TypedLobby.Default).Name }, { "props", PhotonCodec.Props(expectedCustomRoomProperties) },
            { "max", (int)expectedMaxPlayers }, { "player_props", PhotonCodec.Props(player.CustomProperties) },
        });
    }

    static JObject RoomOp(string op, string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var options = roomOptions ?? new RoomOptions();
        // EmptyRoomTtl is not sent here, unlike in PUN. A null name becomes a GUID made by the
        // client, whereas PUN lets the server name the room.
        return new JObject
        {
            { "op", op }, { "name", roomName ?? Guid.NewGuid().ToString() }, { "lobby", (typedLobby ?? lobby ?? TypedLobby.Default).Name },
            { "max", (int)options.MaxPlayers }, { "open", options.IsOpen }, { "visible", options.IsVisible },
            { "props", PhotonCodec.Props(options.CustomRoomProperties) }, { "lobby_props", new JArray(options.CustomRoomPropertiesForLobby ?? new string[0]) },
            { "player_props", PhotonCodec.Props(player.CustomProperties) },
        };
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Send(RoomOp("create", roomName, roomOptions, typedLobby));
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Send(RoomOp("join_or_create", roomName, roomOptions, typedLobby));
    }

    /// <summary>Network-instantiated objects are not carried by the relay: none is made.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        // In PUN, the master client instantiates the prefab from Resources on every client and
        // returns it.
        return null;
    }

    /// <summary>
    /// This is empty here. PUN switches the transport protocol for the next connect.
    /// </summary>
    public static void SwitchToProtocol(ExitGames.Client.Photon.ConnectionProtocol protocol)
    {
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        return networkingPeer.ConnectToRegionMaster(CloudRegionCode.none);
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            return false;
        }
        return Send(new JObject { { "op", "leave" } });
    }

    public static bool LeaveLobby()
    {
        if (lobby == null)
        {
            return false;
        }
        return Send(new JObject { { "op", "leave_lobby" } });
    }

    /// <summary>Closes the connection (the relay takes the player out of its room); reported a frame later.</summary>
    public static void Disconnect()
    {
        room = null;
        lobby = null;
        var wasConnected = connectionState != ConnectionState.Disconnected || networkingPeer.Connection != null;
        if (networkingPeer.Connection != null)
        {
            networkingPeer.Connection.Close();
            networkingPeer.Connection = null;
        }
        connectionState = ConnectionState.Disconnected;
        networkingPeer.PeerState = PeerStateValue.Disconnected;
        if (wasConnected)
        {
            Incoming.Enqueue(new KeyValuePair<RelayConnection, JObject>(null, new JObject { { "ev", "disconnected" } }));
        }
    }

    /// <summary>The engine's reset: the connection is dropped and nothing of it is kept.</summary>
    internal static void Forget()
    {
        if (networkingPeer.Connection != null)
        {
            networkingPeer.Connection.Close();
            networkingPeer.Connection = null;
        }
        connectionState = ConnectionState.Disconnected;
        networkingPeer.PeerState = PeerStateValue.Disconnected;
        room = null;
        lobby = null;
        localPlayer = null;
        roomList = new RoomInfo[0];
        isMessageQueueRunning = true;
        KeyValuePair<RelayConnection, JObject> ignored;
        while (Incoming.TryDequeue(out ignored))
        {
        }
    }

    /// <summary>Takes in what came from the relay (main thread, each frame), unless the message queue is paused.</summary>
    internal static void Dispatch()
    {
        KeyValuePair<RelayConnection, JObject> next;
        while (isMessageQueueRunning && Incoming.TryDequeue(out next))
        {
            // What an older connection still sends is dropped.
            if (next.Key != null && next.Key != networkingPeer.Connection)
            {
                continue;
            }
            Handle(next.Value);
        }
    }

    static PhotonPlayer Player(int actor)
    {
        return room == null ? null : room.Players.FirstOrDefault(p => p.ID == actor);
    }

    static void Handle(JObject ev)
    {
        switch ((string)ev["ev"])
        {
            case "connected":
                connectionState = ConnectionState.Connected;
                networkingPeer.PeerState = PeerStateValue.Connected;
                ConnectedToMaster.OnNext(Unit.Default);
                break;
            case "connect_failed":
                networkingPeer.Connection = null;
                FailedToConnectToPhoton.OnNext(DisconnectCause.ExceptionOnConnect);
                break;
            case "lost":
                networkingPeer.Connection = null;
                room = null;
                lobby = null;
                connectionState = ConnectionState.Disconnected;
                networkingPeer.PeerState = PeerStateValue.Disconnected;
                ConnectionFail.OnNext(DisconnectCause.Exception);
                DisconnectedFromPhoton.OnNext(Unit.Default);
                break;
            case "disconnected":
                DisconnectedFromPhoton.OnNext(Unit.Default);
                break;
            case "joined_lobby":
                lobby = joiningLobby ?? TypedLobby.Default;
                JoinedLobby.OnNext(Unit.Default);
                break;
            case "left_lobby":
                lobby = null;
                LeftLobby.OnNext(Unit.Default);
                break;
            case "room_list":
                roomList = ev["rooms"].Select(r =>
                {
                    var info = new RoomInfo { Name = (string)r["name"], IsOpen = (bool)r["open"], IsVisible = true, PlayerCount = (int)r["players"], MaxPlayers = (int)r["max"] };
                    foreach (var kv in PhotonCodec.Table((JObject)r["props"])) info.CustomProperties[kv.Key] = kv.Value;
                    return info;
                }).ToArray();
                break;
            case "created":
                creating = true;
                break;
            case "joined":
                {
                    lobby = null;
                    var joined = new Room { Name = (string)ev["name"], MaxPlayers = (int)ev["max"], MasterClientId = (int)ev["master"] };
                    joined.IsOpen = (bool)ev["open"];
                    foreach (var kv in PhotonCodec.Table((JObject)ev["props"])) joined.CustomProperties[kv.Key] = kv.Value;
                    player.ID = (int)ev["actor"];
                    foreach (var p in ev["players"])
                    {
                        var member = (int)p["actor"] == player.ID ? player : new PhotonPlayer(false) { ID = (int)p["actor"] };
                        if (!member.IsLocal) member.Merge(PhotonCodec.Table((JObject)p["props"]));
                        joined.Players.Add(member);
                    }
                    room = joined;
                    if (creating)
                    {
                        creating = false;
                        CreatedRoom.OnNext(Unit.Default);
                    }
                    JoinedRoom.OnNext(Unit.Default);
                }
                break;
            case "player_joined":
                if (room != null)
                {
                    var other = new PhotonPlayer(false) { ID = (int)ev["actor"] };
                    other.Merge(PhotonCodec.Table((JObject)ev["props"]));
                    room.Players.Add(other);
                    PlayerConnected.OnNext(other);
                }
                break;
            case "player_left":
                {
                    var gone = Player((int)ev["actor"]);
                    if (gone != null)
                    {
                        room.Players.Remove(gone);
                        room.MasterClientId = (int)ev["master"];
                        PlayerDisconnected.OnNext(gone);
                    }
                }
                break;
            case "left_room":
                room = null;
                player.ID = -1;
                LeftRoom.OnNext(Unit.Default);
                break;
            case "props":
                {
                    var who = Player((int)ev["actor"]);
                    if (who != null)
                    {
                        var changed = PhotonCodec.Table((JObject)ev["props"]);
                        who.Merge(changed);
                        PlayerPropertiesChanged.OnNext(new object[] { who, changed });
                    }
                }
                break;
            case "rpc":
                {
                    var path = (string)ev["view"];
                    var target = UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Select(b => b.gameObject).FirstOrDefault(g => PhotonView.Path(g.transform) == path);
                    var view = target == null ? null : target.GetComponent<PhotonView>() ?? target.AddComponent<PhotonView>();
                    if (view == null)
                    {
                        Debug.LogWarning("Received RPC \"" + ev["method"] + "\" for view " + path + " but this PhotonView does not exist.");
                        break;
                    }
                    view.InvokeRpc((string)ev["method"], ev["args"].Select(PhotonCodec.Decode).ToArray(), Player((int)ev["actor"]));
                }
                break;
            case "random_failed":
                RandomJoinFailed.OnNext(new object[] { (short)(int)ev["code"], (string)ev["message"] });
                break;
            case "create_failed":
                CreateRoomFailed.OnNext(new object[] { (short)(int)ev["code"], (string)ev["message"] });
                break;
            case "join_failed":
                JoinRoomFailed.OnNext(new object[] { (short)(int)ev["code"], (string)ev["message"] });
                break;
        }
    }
}
