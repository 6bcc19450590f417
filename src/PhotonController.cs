/*
 * Connects a client to Photon and gets it into a room, exposing each step as a UniRx observable.
 * Every public connect method first runs the lobby coroutine, then chains a room coroutine through
 * SelectMany, and wraps the whole chain in one timeout. Each coroutine sends a Photon request and
 * subscribes to the matching callback streams. It then waits on local flags until a success
 * callback fires, and disposes the subscriptions afterwards. After a room is reached, the shared
 * MessageRPCView is told to push incoming messages into a reactive property that callers observe.
 */
using UniRx;
using System.Threading;
using PhotonRx;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Scene-level singleton holding the Photon connection state, the cached local player and the RPC
/// view for one client.
/// </summary>
[Obsolete]
public class PhotonController : Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonController>
{
    /// <summary>
    /// Failure reported through the observables' OnError; the category says whether the lobby step,
    /// the room step or the overall timeout failed.
    /// </summary>
    public class ConnectFaildException : Exception
    {
        public enum ConnectFaildType
        {
            LobbyFaild,
            ConnectFaild,
            ConnectTimeOut
        }

        private ConnectFaildType faildType;

        public ConnectFaildException(ConnectFaildType type)
        {
            faildType = type;
        }

        public ConnectFaildType FaildType { get { return faildType; } }

        /// <summary>
        /// Puts the failure category in front of the base exception text, so logs show e.g.
        /// "ConnectTimeOut" followed by the default exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                return faildType.ToString() + base.Message;
            }
        }
    }

    /// <summary>
    /// Timeout used by the connect methods when a caller passes 0, and the fixed timeout of
    /// ConnectRoomAsObservable.
    /// </summary>
    public const int TimeOutSeconds = 15;
    private const string RankLobbyName = "RankLobby";
    /// <summary>
    /// Custom room property key that holds the rank string; rank rooms are created and matched on
    /// this key.
    /// </summary>
    private const string RankRoomPropertie = "Rank";

    private const string FreeLobbyName = "FreeLobby";
    /// <summary>
    /// Used as both the key and the value of the free-room property, so free rooms carry the entry
    /// "Free" = "Free".
    /// </summary>
    private const string FreeRoomPropertie = "Free";

    /// <summary>
    /// Maximum players per room for every room this class creates or joins.
    /// </summary>
    private const int DefaultPlayerNum = 2;

    /// <summary>
    /// Component that sends and receives text RPCs; its callback is rebound each time a room is
    /// entered.
    /// </summary>
    [SerializeField]
    private MessageRPCView view;

    /// <summary>
    /// Cached local player, set after a fresh lobby join and cleared by DisConnectAll.
    /// </summary>
    private PhotonPlayer photonPlayer;

    public bool IsJoinLobby
    {
        get
        {
            return PhotonNetwork.isMasterClient;
        }
    }

    public bool IsJoinRoom
    {
        get
        {
            return PhotonNetwork.inRoom;
        }
    }

    /// <summary>
    /// Latest RPC message received in the current room, written by the callback given to the view.
    /// </summary>
    private ReactiveProperty<MessageRPCView.RpcMessage> messageRPC = new ReactiveProperty<MessageRPCView.RpcMessage>();
    public ReadOnlyReactiveProperty<MessageRPCView.RpcMessage> MessageRPCAsObservable
    {
        get
        {
            // Each access builds a new read-only wrapper over messageRPC rather than returning a
            // shared instance.
            return messageRPC.ToReadOnlyReactiveProperty();
        }
    }

    public PhotonPlayer PhotonPlayer { get { return photonPlayer; } }

    /// <summary>
    /// Runs the lobby coroutine as an observable that emits one Unit and completes once the client
    /// sits in the named lobby; lobby failures arrive as ConnectFaildException.
    /// </summary>
    public IObservable<Unit> ConnectLobbyAsObservable(string lobbyName = "")
    {
        return Observable.FromCoroutine<Unit>((observer) => ConnectLobbyCoroutine(observer, lobbyName))
            .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }
    private IEnumerator ConnectLobbyCoroutine(IObserver<Unit> observer, string lobbyName = "")
    {
        List<IDisposable> disposeList = new List<IDisposable>();

        // Already in a lobby: either it is the requested one, or the client must leave it before
        // joining the new one.
        if (PhotonNetwork.insideLobby)
        {
            // Same lobby name means nothing to do, so the stream completes at once without
            // touching the network.
            if (PhotonNetwork.lobby.Name == lobbyName)
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                yield break;
            }

            bool isLeaveLobby = false;
            bool isJoinLobby = false;


            // Leave first and only join the new lobby from the left-lobby callback, because Photon
            // allows one lobby at a time. Each TakeWhile lets the first event through, and its
            // handler then sets the flag, so a later event ends the subscription.
            PhotonNetwork.LeaveLobby();
            //ロビー退室
            IDisposable leaveDisp = this.OnLeftLobbyAsObservable().
                TakeWhile(_ => !isLeaveLobby).
                Subscribe(_ =>
                {
                    isLeaveLobby = true;
                    PhotonNetwork.JoinLobby(new TypedLobby() { Name = lobbyName });
                });
            //ロビー参加
            IDisposable joinDisp = this.OnJoinedLobbyAsObservable().
                TakeWhile(_ => !isJoinLobby).
                Subscribe(_ =>
                {
                    isJoinLobby = true;
                });


            disposeList.Add(leaveDisp);
            disposeList.Add(joinDisp);

            // Both steps must finish in order: the join request is only issued after the leave has
            // been confirmed.
            yield return new WaitUntil(() => isLeaveLobby);
            yield return new WaitUntil(() => isJoinLobby);

            // Dropping the subscriptions here keeps later lobby events from reaching handlers that
            // belong to this finished call.
            disposeList.ForEach(x => x.Dispose());
            disposeList.Clear();

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }

        bool isComplete = false;

        // A connected client can request the lobby directly; otherwise it connects with the
        // project settings and asks for the lobby once the master server reports in.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.JoinLobby(new TypedLobby() { Name = lobbyName });
        }
        else
        {
            // The string argument is the game version; Photon only matches clients that use the
            // same value.
            PhotonNetwork.ConnectUsingSettings("0.1");

            IDisposable connectDisp = this.OnConnectedToMasterAsObservable().
            TakeWhile(_ => !isComplete).
            Subscribe(_ =>
            {
                PhotonNetwork.JoinLobby(new TypedLobby() { Name = lobbyName });
            });

            disposeList.Add(connectDisp);
        }

        IDisposable lobyDisp = this.OnJoinedLobbyAsObservable().
            TakeWhile(_ => !isComplete).
            Subscribe(_ =>
            {
                isComplete = true;
            });
        // Both connection-failure callbacks report the LobbyFaild category; they stay active only
        // until the lobby join is confirmed.
        IDisposable connectFaildDisp = this.OnConnectionFailAsObservable().
            TakeWhile(_ => !isComplete).
            Subscribe(_ =>
            {
                observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.LobbyFaild));
            });

        IDisposable connectFaildDisp2 = this.OnFailedToConnectToPhotonAsObservable().
            TakeWhile(_ => !isComplete).
            Subscribe(_ =>
            {
                observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.LobbyFaild));
            });

        disposeList.Add(lobyDisp);
        disposeList.Add(connectFaildDisp);
        disposeList.Add(connectFaildDisp2);

        // The coroutine stays suspended here until the joined-lobby callback sets isComplete.
        yield return new WaitUntil(() => isComplete);

        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();

        UnityEngine.Debug.Log("**Connected To Photon**");

        // PhotonPlayer is set only on this path, not when an existing lobby is switched above.
        photonPlayer = PhotonNetwork.player;
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    public IObservable<Unit> ConnectRoomAsObservable(string roomName)
    {
        // Default lobby first, then join or create the named room. The 15-second timeout covers
        // both steps together, and a timeout is reported as ConnectFaildException with
        // ConnectTimeOut.
        return ConnectLobbyAsObservable().
             SelectMany(Observable.FromCoroutine<Unit>((observer, cancelToken) => ConnectRoomCoroutine(roomName, observer, cancelToken)))
             .Timeout(TimeSpan.FromSeconds(TimeOutSeconds))
             .Catch<Unit, TimeoutException>(error => { throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut); })
             .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }

    public IObservable<Unit> ConnectRankRoomAsObservable(string rank, int timeOutSecond = 0)
    {
        // Zero selects the default, so 0 gives 15 seconds and 30 stays 30.
        timeOutSecond = timeOutSecond == 0 ? TimeOutSeconds : timeOutSecond;

        return ConnectLobbyAsObservable(RankLobbyName).
             SelectMany(Observable.FromCoroutine<Unit>((observer, cancelToken) => ConnectRankCoroutine(rank, observer, cancelToken)))
             .Timeout(TimeSpan.FromSeconds(timeOutSecond))
             .Catch<Unit, TimeoutException>(error => { throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut); })
             .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }

    private IEnumerator ConnectRankCoroutine(string rank, IObserver<Unit> observer, CancellationToken cancelToken)
    {
        List<IDisposable> disposeList = new List<IDisposable>();

        bool isComplete = false;
        bool isCancel = false;

        // Expected room properties: only rooms whose lobby-visible "Rank" entry equals this rank
        // string can be matched.
        Hashtable customRoomProperties = new Hashtable() {
            { RankRoomPropertie, rank},
        };

        TypedLobby lobyPropertie = new TypedLobby();
        lobyPropertie.Name = RankLobbyName;
        lobyPropertie.Type = LobbyType.Default;

        UnityEngine.Debug.Log("try join :" + rank);

        // Random match filtered by rank, 2 players max, filling the fullest room first, in the
        // rank lobby, with no SQL filter and no expected users.
        PhotonNetwork.JoinRandomRoom(customRoomProperties, 2, MatchmakingMode.FillRoom, lobyPropertie, string.Empty, null);

        // Each subscription below passes events only while isComplete is false, so the first
        // successful join ends them all.
        IDisposable disp = this.OnJoinedRoomAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            isComplete = true;
        });

        IDisposable disconnectedSubscription = this.OnDisconnectedFromPhotonAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log("OnDisconnectedFromPhoton");
        });

        IDisposable leftRoomSubscription = this.OnLeftRoomAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log("OnLeftRoom");
        });

        // No matching room exists: the current room list is logged for diagnosis, the coroutine is
        // flagged to stop, and the caller receives ConnectFaild.
        IDisposable randomJoinFailedSubscription = this.OnPhotonRandomJoinFailedAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log(PhotonNetwork.GetRoomList().Length);

            foreach (RoomInfo roominfo in PhotonNetwork.GetRoomList())
            {
                UnityEngine.Debug.Log(roominfo.Name);
                UnityEngine.Debug.Log(roominfo.IsOpen);
                UnityEngine.Debug.Log(roominfo.IsVisible);
                object temp;

                roominfo.CustomProperties.TryGetValue(RankRoomPropertie, out temp);
                UnityEngine.Debug.Log(temp.ToString());
            }

            // isCancel separates this failure from a real join, since both release the WaitUntil
            // below by setting isComplete.
            isCancel = true;
            isComplete = true;

            observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectFaild));
        });

        disposeList.Add(disp);
        disposeList.Add(disconnectedSubscription);
        disposeList.Add(leftRoomSubscription);
        disposeList.Add(randomJoinFailedSubscription);

        yield return new WaitUntil(() => isComplete);

        // On failure the observer has already had OnError, so the success steps must not run.
        if (isCancel)
        {
            yield break;
        }

        UnityEngine.Debug.Log("**Connected To Room**");
        UnityEngine.Debug.Log(string.Format("**Rank Room Connect:{0}**", PhotonNetwork.room.Name));

        // Routes RPC messages of the joined room into messageRPC, where MessageRPCAsObservable
        // subscribers see them.
        view.SetRPCCallback(message => messageRPC.Value = message);

        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();

        yield return null;
    }
    public IObservable<Unit> CreateRankRoomAsObservable(string name, string rank, int timeOutSecond = 0)
    {
        timeOutSecond = timeOutSecond == 0 ? TimeOutSeconds : timeOutSecond;

        // Same chain as the rank join, but the second step creates a named room carrying the rank
        // instead of searching for one.
        return ConnectLobbyAsObservable(RankLobbyName).
            SelectMany(Observable.FromCoroutine<Unit>((observer, canselToken) => CreateRankCoroutine(name, rank, observer, canselToken)))
            .Timeout(TimeSpan.FromSeconds(timeOutSecond))
             .Catch<Unit, TimeoutException>(error => { throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut); })
            .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }

    private IEnumerator CreateRankCoroutine(string name, string rank, IObserver<Unit> observer, CancellationToken cancellToken)
    {
        List<IDisposable> disposeList = new List<IDisposable>();

        Hashtable customRoomProperties = new Hashtable() {
            { RankRoomPropertie, rank},
        };

        RoomOptions roomOption = new RoomOptions();
        roomOption.IsVisible = true;
        roomOption.IsOpen = true;
        // A time-to-live of 0 removes the room from the server as soon as its last player leaves.
        roomOption.EmptyRoomTtl = 0;
        roomOption.MaxPlayers = DefaultPlayerNum;
        roomOption.CustomRoomProperties = customRoomProperties;
        // Exposes "Rank" in lobby listings; JoinRandomRoom can only filter on properties listed
        // here, which lets ConnectRankRoomAsObservable find this room.
        roomOption.CustomRoomPropertiesForLobby = new string[] { RankRoomPropertie };

        bool isComplete = false;

        TypedLobby lobyPropertie = new TypedLobby();
        lobyPropertie.Name = RankLobbyName;
        lobyPropertie.Type = LobbyType.Default;

        // A failed create is only logged; isComplete stays false, so the outer Timeout ends the
        // wait with ConnectTimeOut.
        IDisposable disp = this.OnPhotonCreateRoomFailedAsObservable().
            TakeWhile(_ => !isComplete || cancellToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                UnityEngine.Debug.Log("create faild!!");
            });


        PhotonNetwork.CreateRoom(name, roomOption, lobyPropertie);

        IDisposable createdRoomSubscription = this.OnCreatedRoomAsObservable().
            TakeWhile(_ => !isComplete || cancellToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                isComplete = true;
            });

        disposeList.Add(disp);
        disposeList.Add(createdRoomSubscription);

        // Released only by the created-room callback.
        yield return new WaitUntil(() => isComplete);

        UnityEngine.Debug.Log("**Created To Room**");
        UnityEngine.Debug.Log(string.Format("**Rank Room Create:{0}**", rank));

        view.SetRPCCallback(message => messageRPC.Value = message);

        // Logs the rooms currently listed in the lobby together with their rank property, for
        // diagnosis.
        UnityEngine.Debug.Log(PhotonNetwork.GetRoomList().Length);

        foreach (RoomInfo roominfo in PhotonNetwork.GetRoomList())
        {
            UnityEngine.Debug.Log(roominfo.Name);
            UnityEngine.Debug.Log(roominfo.IsOpen);
            UnityEngine.Debug.Log(roominfo.IsVisible);
            object temp;

            roominfo.CustomProperties.TryGetValue(RankRoomPropertie, out temp);
            UnityEngine.Debug.Log(temp.ToString());
        }
        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();

        yield return null;
    }

    public IObservable<Unit> ConnectFreeRoomAsObservable(int timeOutSecond = 0)
    {
        timeOutSecond = timeOutSecond == 0 ? TimeOutSeconds : timeOutSecond;

        // Lobby step, then a random join filtered on the free-room property, under the same
        // timeout rules as the rank methods.
        return ConnectLobbyAsObservable(RankLobbyName).
             SelectMany(Observable.FromCoroutine<Unit>((observer, cancelToken) => ConnectFreeCoroutine(observer, cancelToken)))
             .Timeout(TimeSpan.FromSeconds(timeOutSecond))
             .Catch<Unit, TimeoutException>(error => { throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut); })
             .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }

    private IEnumerator ConnectFreeCoroutine(IObserver<Unit> observer, CancellationToken cancelToken)
    {
        List<IDisposable> disposeList = new List<IDisposable>();

        bool isComplete = false;
        bool isCancel = false;

        // The free-room entry used as the match filter; it must equal what
        // CreateFreeRoomAsObservable puts on its rooms.
        Hashtable customRoomProperties = new Hashtable() {
            { FreeRoomPropertie, FreeRoomPropertie},
        };

        TypedLobby lobyPropertie = new TypedLobby();
        lobyPropertie.Name = FreeLobbyName;
        lobyPropertie.Type = LobbyType.Default;

        UnityEngine.Debug.Log("try join :Free");

        // JoinRandomRoom takes the player count as a byte, so the constant is cast.
        PhotonNetwork.JoinRandomRoom(customRoomProperties, (byte)DefaultPlayerNum, MatchmakingMode.FillRoom, lobyPropertie, string.Empty, null);

        IDisposable disp = this.OnJoinedRoomAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            isComplete = true;
        });

        IDisposable disconnectedSubscription = this.OnDisconnectedFromPhotonAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log("OnDisconnectedFromPhoton");
        });

        IDisposable leftRoomSubscription = this.OnLeftRoomAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log("OnLeftRoom");
        });

        // No free room matched: logs the room list, flags the failure so the success path is
        // skipped, and reports ConnectFaild.
        IDisposable randomJoinFailedSubscription = this.OnPhotonRandomJoinFailedAsObservable().
        TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
        Subscribe(_ =>
        {
            UnityEngine.Debug.Log(PhotonNetwork.GetRoomList().Length);

            foreach (RoomInfo roominfo in PhotonNetwork.GetRoomList())
            {
                UnityEngine.Debug.Log(roominfo.Name);
                UnityEngine.Debug.Log(roominfo.IsOpen);
                UnityEngine.Debug.Log(roominfo.IsVisible);
                object temp;

                roominfo.CustomProperties.TryGetValue(RankRoomPropertie, out temp);
                UnityEngine.Debug.Log(temp.ToString());
            }

            isCancel = true;
            isComplete = true;

            observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectFaild));
        });

        disposeList.Add(disp);
        disposeList.Add(disconnectedSubscription);
        disposeList.Add(leftRoomSubscription);
        disposeList.Add(randomJoinFailedSubscription);

        yield return new WaitUntil(() => isComplete);

        if (isCancel)
        {
            yield break;
        }

        UnityEngine.Debug.Log("**Connected To Room**");
        UnityEngine.Debug.Log(string.Format("**Free Room Connect:{0}**", PhotonNetwork.room.Name));

        view.SetRPCCallback(message => messageRPC.Value = message);

        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();

        yield return null;
    }

    public IObservable<Unit> CreateFreeRoomAsObservable(string name, int timeOutSecond = 0)
    {
        timeOutSecond = timeOutSecond == 0 ? TimeOutSeconds : timeOutSecond;

        return ConnectLobbyAsObservable(RankLobbyName).
            SelectMany(Observable.FromCoroutine<Unit>((observer, canselToken) => CreateFreeCoroutine(name, observer, canselToken)))
            .Timeout(TimeSpan.FromSeconds(timeOutSecond))
             .Catch<Unit, TimeoutException>(error => { throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut); })
            .Catch<Unit, ConnectFaildException>(ex => Observable.Throw<Unit>(ex));
    }

    private IEnumerator CreateFreeCoroutine(string name, IObserver<Unit> observer, CancellationToken cancellToken)
    {
        List<IDisposable> disposeList = new List<IDisposable>();

        Hashtable customRoomProperties = new Hashtable() {
            { FreeRoomPropertie, FreeRoomPropertie},
        };

        // Room options mirror the rank room: visible, open, 2 players, removed when empty, with
        // the free property shown in the lobby so random joins can match it.
        RoomOptions roomOption = new RoomOptions();
        roomOption.IsVisible = true;
        roomOption.IsOpen = true;
        roomOption.EmptyRoomTtl = 0;
        roomOption.MaxPlayers = DefaultPlayerNum;
        roomOption.CustomRoomProperties = customRoomProperties;
        roomOption.CustomRoomPropertiesForLobby = new string[] { FreeRoomPropertie };

        bool isComplete = false;

        TypedLobby lobyPropertie = new TypedLobby();
        lobyPropertie.Name = FreeLobbyName;
        lobyPropertie.Type = LobbyType.Default;

        IDisposable disp = this.OnPhotonCreateRoomFailedAsObservable().
            TakeWhile(_ => !isComplete || cancellToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                UnityEngine.Debug.Log("create faild!!");
            });


        // The named room is created in the free lobby; completion is detected by the created-room
        // callback subscribed just below.
        PhotonNetwork.CreateRoom(name, roomOption, lobyPropertie);

        IDisposable createdRoomSubscription = this.OnCreatedRoomAsObservable().
            TakeWhile(_ => !isComplete || cancellToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                isComplete = true;
            });

        disposeList.Add(disp);
        disposeList.Add(createdRoomSubscription);

        yield return new WaitUntil(() => isComplete);

        UnityEngine.Debug.Log("**Created To Room**");
        UnityEngine.Debug.Log(string.Format("**Free Room Create:{0}**", PhotonNetwork.room.Name));

        view.SetRPCCallback(message => messageRPC.Value = message);

        UnityEngine.Debug.Log(PhotonNetwork.GetRoomList().Length);

        foreach (RoomInfo roominfo in PhotonNetwork.GetRoomList())
        {
            UnityEngine.Debug.Log(roominfo.Name);
            UnityEngine.Debug.Log(roominfo.IsOpen);
            UnityEngine.Debug.Log(roominfo.IsVisible);
            object temp;

            roominfo.CustomProperties.TryGetValue(RankRoomPropertie, out temp);
            UnityEngine.Debug.Log(temp.ToString());
        }
        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();

        yield return null;
    }

    private IEnumerator ConnectRoomCoroutine(string roomName, IObserver<Unit> observer, CancellationToken cancelToken)
    {
        List<IDisposable> disposeList = new List<IDisposable>();
        bool isComplete = false;

        // Joins the named room, or creates it with 2 players and no empty-room lifetime, in the
        // default lobby; this lets two clients meet on an agreed name.
        PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions() { MaxPlayers = DefaultPlayerNum, EmptyRoomTtl = 0 }, TypedLobby.Default);

        // A join failure reports ConnectFaild; success sets isComplete and releases the wait
        // below.
        IDisposable disp = this.OnPhotonJoinRoomFailedAsObservable().
            TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectFaild));
            });

        IDisposable joinedRoomSubscription = this.OnJoinedRoomAsObservable().
            TakeWhile(_ => !isComplete || cancelToken.IsCancellationRequested).
            Subscribe(_ =>
            {
                isComplete = true;
            });

        disposeList.Add(disp);
        disposeList.Add(joinedRoomSubscription);

        yield return new WaitUntil(() => isComplete);

        UnityEngine.Debug.Log("**Connected To Room**");
        UnityEngine.Debug.Log(string.Format("RoomName:{0}", roomName));

        view.SetRPCCallback(message => messageRPC.Value = message);

        disposeList.ForEach(x => x.Dispose());
        disposeList.Clear();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Leaves only the room; the lobby and the server connection stay open.
    /// </summary>
    public void DisConnectRoom()
    {
        if (IsJoinRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    /// <summary>
    /// Tears the connection down in order: room, then lobby, then the server connection.
    /// </summary>
    public void DisConnectAll()
    {
        if (IsJoinRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        if (IsJoinLobby)
        {
            PhotonNetwork.LeaveLobby();
        }

        PhotonNetwork.Disconnect();
        // Clears the cached player so PhotonPlayer does not return the player of a closed session.
        photonPlayer = null;
    }

    /// <summary>
    /// Built lazily and cached, so each call returns the same stream of joining players; it
    /// completes when this component is disabled.
    /// </summary>
    private IObservable<PhotonPlayer> _onJoinObservable;
    public IObservable<PhotonPlayer> OnJoinPlayerAsObservable()
    {
        if (_onJoinObservable != null)
        {
            return _onJoinObservable;
        }

        _onJoinObservable = this.OnPhotonPlayerConnectedAsObservable()
            .TakeUntilDisable(this);

        return _onJoinObservable;
    }

    private IObservable<PhotonPlayer> _onLeaveObservable;
    /// <summary>
    /// Same lazy caching as the join stream, for players leaving the room.
    /// </summary>
    public IObservable<PhotonPlayer> OnLeavePlayerAsObservable()
    {
        if (_onLeaveObservable != null)
        {
            return _onLeaveObservable;
        }

        _onLeaveObservable = this.OnPhotonPlayerDisconnectedAsObservable()
            .TakeUntilDisable(this);

        return _onLeaveObservable;
    }

    /// <summary>
    /// Sends only while in a room; outside a room the call does nothing, and a missing view logs
    /// the text and an error instead.
    /// </summary>
    public void SendMessageRPC(string text)
    {
        if (IsJoinRoom)
        {
            if (view == null)
            {
                UnityEngine.Debug.Log(text);
                UnityEngine.Debug.LogError("view is null");
                return;
            }

            view.SendMessageRPC(text);
        }
    }
    /// <summary>
    /// Gets a MessageRPCView and binds its callback to messageRPC, creating the view on the master
    /// client or searching for one on the others.
    /// </summary>
    private IEnumerator GetViewCoroutine()
    {
        if (view == null)
        {
            // The master spawns the view as a room-owned scene object and parents it under this
            // controller.
            if (PhotonNetwork.isMasterClient)
            {
                GameObject obj = PhotonNetwork.InstantiateSceneObject("TransitionSystem/Window/Photon/SimplePhotonView", Vector3.zero, Quaternion.identity, 0, null);
                obj.transform.SetParent(transform);

                view = obj.GetComponent<MessageRPCView>();
            }
            else
            {
                MessageRPCView temp = null;
                temp = MessageRPCView.FindObjectOfType<MessageRPCView>();


                // Non-master clients poll for the view. Each round waits until the WaitUntil
                // predicate has run ten times, which is about ten frames, and the search stops
                // after at most ten rounds.
                int maxCount = 10;
                int count = 0;

                while (temp == null)
                {
                    count = 0;
                    // count is reset before each round and raised on each evaluation, so the wait
                    // ends when count reaches 10.
                    yield return new WaitUntil(() =>
                    {
                        count++;
                        return 10 <= count;
                    });

                    temp = MessageRPCView.FindObjectOfType<MessageRPCView>();
                    maxCount--;

                    // When the rounds run out the coroutine ends, leaving view unchanged and the
                    // callback unbound.
                    if (maxCount <= 0)
                    {
                        yield break;
                    }
                }

                view = temp;
            }
        }

        // Binding the callback here makes received messages appear on MessageRPCAsObservable.
        view.SetRPCCallback(message => messageRPC.Value = message);
    }
}
