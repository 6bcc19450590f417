// Stand-in for Photon Unity Networking (a relay service): the network API the battle's network engine, UI and
// matchmaking call. There is no Photon server to reach: connecting fails (reported a frame later as a failed connect),
// so the client stays disconnected, outside any lobby and room, and lobby/room requests are refused. Custom properties
// live on the local player, and an RPC reaches the local object's [PunRPC] methods when it targets the local client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

/// <summary>The client's connection to the Photon servers; with no server, every connect attempt fails.</summary>
public class NetworkingPeer
{
    public ServerConnection Server { get; private set; }
    public PeerStateValue PeerState { get; private set; }
    public ExitGames.Client.Photon.DebugLevel DebugOut;
    public bool IsInitialConnect;
    public bool IsUsingNameServer;
    public string MasterServerAddress;

    public void SetApp(string appId, string gameVersion)
    {
    }

    public bool Connect(string serverAddress, ServerConnection type)
    {
        Server = type;
        PeerState = PeerStateValue.Disconnected;
        Observable.NextFrame().Subscribe(_ => PhotonNetwork.FailedToConnectToPhoton.OnNext(DisconnectCause.ExceptionOnConnect));
        return false;
    }

    public bool ConnectToRegionMaster(CloudRegionCode region)
    {
        return Connect(null, ServerConnection.MasterServer);
    }
}

public class PhotonPlayer
{
    static int lastId;

    public readonly int ID = ++lastId;
    public string NickName;
    public bool IsLocal;
    public readonly Hashtable CustomProperties = new Hashtable();

    public PhotonPlayer(bool isLocal)
    {
        IsLocal = isLocal;
    }

    public bool IsMasterClient
    {
        get
        {
            var room = PhotonNetwork.room;
            return room == null ? IsLocal : room.Players.FirstOrDefault() == this;
        }
    }

    /// <summary>Merges the given properties (a null value removes its key) and tells the room's listeners.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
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
        PhotonNetwork.PlayerPropertiesChanged.OnNext(new object[] { this, propertiesToSet });
    }
}

/// <summary>A room as listed in a lobby.</summary>
public class RoomInfo
{
    public string Name;
    public bool IsOpen;
    public bool IsVisible;
    public readonly Hashtable CustomProperties = new Hashtable();
}

public class Room
{
    public string Name;
    public int MaxPlayers = 2;
    public bool IsOpen = true;
    public readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();

    public int PlayerCount { get { return Players.Count; } }
}

public class PhotonMessageInfo
{
}

public class PhotonStream
{
}

public class PhotonView : MonoBehaviour
{
    public List<Component> ObservedComponents;

    /// <summary>Calls the named [PunRPC] method on this object's components when the target includes the local
    /// client; with no other client in the room, Others and MasterClient (when not master) reach nobody.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        var local = PhotonNetwork.player;
        var toLocal = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
            && (target != PhotonTargets.MasterClient || local.IsMasterClient);
        if (!toLocal)
        {
            return;
        }
        var info = new PhotonMessageInfo();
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
}

public static class PhotonNetwork
{
    static PhotonPlayer localPlayer;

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
    public static bool offlineMode;
    public static bool autoJoinLobby = true;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    /// <summary>The settings asset from Resources; null when the game ships none.</summary>
    public static ServerSettings PhotonServerSettings { get { return Resources.Load<ServerSettings>("PhotonServerSettings"); } }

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

    /// <summary>The rooms listed in the current lobby; outside a lobby there are none.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return new RoomInfo[0];
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        return networkingPeer.Connect(networkingPeer.MasterServerAddress, ServerConnection.MasterServer);
    }

    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.Players.ToArray(); } }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected)
        {
            return false;
        }
        lobby = typedLobby;
        JoinedLobby.OnNext(Unit.Default);
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        return false;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return false;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return false;
    }

    /// <summary>Only the master client in a room makes scene objects; outside a room none is made.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return null;
    }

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
        room = null;
        LeftRoom.OnNext(Unit.Default);
        return true;
    }

    public static bool LeaveLobby()
    {
        if (lobby == null)
        {
            return false;
        }
        lobby = null;
        LeftLobby.OnNext(Unit.Default);
        return true;
    }

    public static void Disconnect()
    {
        room = null;
        lobby = null;
        var wasConnected = connectionState != ConnectionState.Disconnected;
        connectionState = ConnectionState.Disconnected;
        if (wasConnected)
        {
            DisconnectedFromPhoton.OnNext(Unit.Default);
        }
    }
}
