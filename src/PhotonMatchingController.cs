/*
 * Drives the Photon (PUN) connection for matchmaking. It connects with the app id and address from
 * InitializeDataContainer, moves into a named lobby, joins a random matching room or creates one,
 * and tears everything down again. The public observables wrap coroutines. Connect and create
 * first run ChangeLobby through InitializeAsObservable when the peer is not ready on the master
 * server, then subscribe to the Photon room callbacks before sending the request. The isReady flag
 * is cleared when a connect or create is requested and set again only after a full disconnect.
 * Incoming RPC messages from the MessageRPCView are republished through a reactive property.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using ExitGames.Client.Photon;
using PhotonRx;
using System.Linq;
using UniRx;
using System.Threading;
using System;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonMatchingController : SingletonMonoBehaviour<PhotonMatchingController>
{
	#region CONST_FIELD
	/// <summary>
	/// Custom room property keys. The key chosen for a lobby type is set on rooms that are created
	/// and is also used as the filter for random joins, so a join finds only rooms whose value
	/// under that key equals its roomParam.
	/// </summary>
	const string RankRoomPropertie = "Rank";//ランキング用
	const string FreeRoomPropertie = "Free";//フリー
	const string RoomIdRoomPropertie = "RoomId";//RoomId
	public const string FreeRoomPropertieValue = "Free";
	#endregion //CONST_FIELD

    /// <summary>
    /// Each member's name, through ToString(), is the Photon lobby name that ChangeLobby joins; for
    /// example, RankLobby joins the lobby named "RankLobby".
    /// </summary>
    public enum MatchingLobbyType
    {
        RoomIdLobby,//RoomIdのロビー
        RankLobby,//ランキング用ロビー
        FreeLobby,//Free対戦用ロビー
    }

	/// <summary>
	/// Error raised through the connect and create observables; FaildType tells a timeout, a
	/// cancellation and a join or create failure apart.
	/// </summary>
	public class ConnectFaildException :System.Exception
	{
		public enum ConnectFaildType
		{
			LobbyFaild,
			ConnectFaild,
			Cancell,
			ConnectTimeOut
		}
		ConnectFaildType faildType;

		public ConnectFaildType FaildType 
		{
			get 
			{
				return faildType;
			}
		}

		/// <summary>
		/// Puts the type name in front of the base message with no separator, for example
		/// ConnectTimeOut followed by the default Exception text, because the constructor passes no
		/// message to the base.
		/// </summary>
		public override string Message 
		{
			get 
			{
				return faildType.ToString() + base.Message;
			}
		}

		public ConnectFaildException(ConnectFaildType type)
		{
			faildType = type;
		}
	}

    #region SERIALIZE_FIELD
    [SerializeField]
    private MessageRPCView view;
    #endregion //SERIALIZE_FIELD

    #region PRIVATE_FIELD
    /// <summary>
    /// Holds the latest RPC message. ChangeLobby points the view's callback at it, and
    /// MessageRPCAsObservable exposes it read-only.
    /// </summary>
    private ReactiveProperty<MessageRPCView.RpcMessage> messageRPC = new ReactiveProperty<MessageRPCView.RpcMessage>();

	/// <summary>
	/// Cleared by ConnectRoomAsObservable and CreateRoomAsObservable at call time, and set true
	/// only at the end of DisConnectCoroutine.
	/// </summary>
	private bool isReady;

	// The last join or create attempt's callbacks. One that timed out or was cancelled keeps
	// them until its result comes; the next attempt ends them, so that they do not take its join.
	private CompositeDisposable roomAttemptDisposable;
	#endregion //PRIVATE_FIELD

	#region PROPERTY
	public PhotonPlayer PhotonPlayer
	{
		get
		{
			return PhotonNetwork.player;
		}
	}

	public bool IsReady
	{
		get
		{
			return isReady;
		}
	}
	#endregion// PROPERTY

	#region PUBLIC_METHOD
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>Observable</returns>
	public IObservable<Unit> InitializeAsObservable(MatchingLobbyType lobby = MatchingLobbyType.RoomIdLobby , string matchingParam = "v0.1")
    {
        // Nothing runs until something subscribes; the coroutine then emits one Unit and completes
        // once the lobby has been joined.
        return Observable
            .FromCoroutine<Unit>((observer) => InitializeCoroutine(observer, lobby, matchingParam));
    }

    private IEnumerator InitializeCoroutine(IObserver<Unit> observer, MatchingLobbyType lobby = MatchingLobbyType.RoomIdLobby , string matchingParam = "v0.1")
    {
        //ロビーに切り替え
        yield return ChangeLobby(lobby , matchingParam);

        //処理開始
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }


	#region OBSERVABLE
	private IObservable<PhotonPlayer> _onJoinObservable;
    /// <summary>
    /// Builds the player-connected stream once and caches it. Each call wraps the cached source in
    /// a fresh Publish().RefCount(), so subscribers of one returned observable share one underlying
    /// subscription. The source ends when this component is disabled.
    /// </summary>
    public IObservable<PhotonPlayer> OnJoinPlayerAsObservable()
    {
        if (_onJoinObservable != null)
        {
            return _onJoinObservable.Publish().RefCount();
        }

        _onJoinObservable = this.OnPhotonPlayerConnectedAsObservable().TakeUntilDisable(this);
        return _onJoinObservable.Publish().RefCount();
    }

    private IObservable<PhotonPlayer> _onLeaveObservable;
    /// <summary>
    /// Uses the same caching as OnJoinPlayerAsObservable, for players who leave.
    /// </summary>
    public IObservable<PhotonPlayer> OnLeavePlayerAsObservable()
    {
        if (_onLeaveObservable != null)
        {
            return _onLeaveObservable.Publish().RefCount();
        }

        _onLeaveObservable = this.OnPhotonPlayerDisconnectedAsObservable().TakeUntilDisable(this);
        return _onLeaveObservable.Publish().RefCount();
    }
	#endregion //OBSERVABLE

	/// <summary>
	/// RPCのCallBackを受け取るObservable
	/// </summary>
	public ReadOnlyReactiveProperty<MessageRPCView.RpcMessage> MessageRPCAsObservable
    {
        get
        {
            // Each access creates a new read-only wrapper over the same messageRPC, and each
            // wrapper subscribes to it separately.
            return messageRPC.ToReadOnlyReactiveProperty();
        }
    }

    /// <summary>
    /// 指定したlobbyに切り替える
    /// </summary>
    /// <param name="lobby">Lobby.</param>
    public IEnumerator ChangeLobby(MatchingLobbyType lobby , string matchingParam = "v0.1")
    {
        // PreChangeScene pauses the queue. Resuming it here lets the lobby and connection
        // callbacks awaited below arrive.
        if (!PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = true;
        }

		if (PhotonNetwork.insideLobby)//ロビーに入っていたら
		{
			//すでに目的のロビーにいたらreturn
			if(PhotonNetwork.lobby.Name == lobby.ToString())
			{
				Debug.Log("**Already Connected To Photon**");
				yield break;
			}
			else
			{
				//目的のロビーではない場合一度退出してから再接続
				PhotonNetwork.LeaveLobby();

				// Waits until the leave has been processed before joining the target lobby.
				yield return new WaitUntil(() => !PhotonNetwork.insideLobby);

				PhotonNetwork.JoinLobby(new TypedLobby(lobby.ToString(), LobbyType.Default));
			}
		}

		if (PhotonNetwork.connected)//Photonに繋がっていたら
		{
			// JoinLobby is refused on a game server, so a room is left first and the master server
			// awaited.
			if (PhotonNetwork.inRoom)
			{
				PhotonNetwork.LeaveRoom();

				// Leaving a room sends the client back to the master server; connectedAndReady
				// keeps JoinLobby from being sent while that reconnect is still under way.
				yield return new WaitUntil(() => PhotonNetwork.networkingPeer.Server == ServerConnection.MasterServer && PhotonNetwork.connectedAndReady);
			}

			//指定のロビーに再接続
			PhotonNetwork.JoinLobby(new TypedLobby(lobby.ToString(), LobbyType.Default));
		}
		else
		{
			//Photonに接続して指定のLobbyに入る
            ConnectUsingSettings(matchingParam);

			// Waits until the connection started by ConnectUsingSettings reaches a state where
			// operations can be sent.
			yield return new WaitUntil(() => PhotonNetwork.connectedAndReady);

			PhotonNetwork.JoinLobby(new TypedLobby(lobby.ToString(), LobbyType.Default));
		}

		// Every branch ends here, so the coroutine finishes only once a lobby has been joined; it
		// has no timeout of its own.
		yield return new WaitUntil(() => PhotonNetwork.insideLobby);

		Debug.Log("**Connected To Photon**");

        //default以外のなぜか一番最初のNextに2回以上rpc受信が行われているためすべてのLobby切替時に行っておく
        view.SetRPCCallback((message) =>
        {
            messageRPC.Value = message;
        });
    }

	#region CONNECT
    /// <summary>
    /// Roomに接続する
    /// </summary>
    /// <param name="roomParam">Room検索用のParam</param>
	/// <param name="timeOutSeconds">接続試行時間</param>
    public IObservable<Unit> ConnectRoomAsObservable(string roomParam, int timeOutSeconds, MatchingLobbyType lobbyType, string matchingParam = "v0.1" , int playerNum=2)
    {
		// Cleared at call time, before anything subscribes. The result is shared through
		// Publish().RefCount(), so the coroutine starts with the first subscriber. A timeout after
		// timeOutSeconds is rethrown as a ConnectFaildException of type ConnectTimeOut, and other
		// ConnectFaildExceptions pass through unchanged.
		isReady = false;

		return Observable.FromCoroutine<Unit>((observer, cancellToken) => ConnectRoomCoroutine(observer, cancellToken, roomParam, lobbyType, matchingParam , playerNum))
						 .Timeout(System.TimeSpan.FromSeconds(timeOutSeconds))
						 .Catch((System.TimeoutException error) =>
							{
								throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut);
							})
				  		 .Catch((ConnectFaildException ex) =>
							{
								return Observable.Throw<Unit>(ex);
							})
						 .Publish()
						 .RefCount();
    }

    /// <summary>
    /// Roomに接続する
    /// </summary>
    /// <param name="roomParam">Room検索用のParam</param>
    private IEnumerator ConnectRoomCoroutine(IObserver<Unit> observer, CancellationToken cancellToken, string roomParam, MatchingLobbyType lobbyType, string matchingParam, int playerNum = 2)
    {
		// Being off the master server or not ready, which includes sitting in a room on a game
		// server, triggers a full lobby switch and room leave before matching starts.
		if(IsDisconnectPhoton())
		{
			yield return this.InitializeAsObservable(lobbyType , matchingParam).StartAsCoroutine();
		}

		if (roomAttemptDisposable != null) roomAttemptDisposable.Dispose();
		CompositeDisposable disposable = roomAttemptDisposable = new CompositeDisposable();
		// Set only by a join that succeeds without cancellation; the wait at the end of the
		// coroutine holds until then.
		bool isComplete = false;
		//room参加受信ストリーム
		disposable.Add(
			this.OnJoinedRoomAsObservable().Subscribe((_) =>
            {
				// A join that arrives after the subscriber cancelled is undone: the room is left,
				// and the Cancell error is raised only after OnLeftRoom, so the client is already
				// out of the room when the error is seen.
				if(cancellToken.IsCancellationRequested)
				{
					PhotonNetwork.LeaveRoom();

					this.OnLeftRoomAsObservable()
						.Take(1)
						.Subscribe((__) =>
						{
							observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.Cancell));

							disposable.Dispose();
						});
				}
				else
				{
					isComplete = true;
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					Debug.Log("**Connected To Rank Room**");

					disposable.Dispose();
				}

			}));

		//room接続失敗受信ストリーム
		disposable.Add(
			this.OnPhotonRandomJoinFailedAsObservable().Subscribe((_) =>
            {
                // A failed random join ends the attempt with ConnectFaild.
                observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectFaild));

				disposable.Dispose();
			}));

		//ランダムマッチングで接続開始
        ConnectRoom(lobbyType, roomParam, playerNum);

		// Resumes only after the join callback has emitted. The disposal after it repeats the one
		// done in the callback, and disposing a CompositeDisposable twice has no further effect.
		yield return new WaitUntil(() => isComplete);

		disposable.Dispose();
    }

    /// <summary>
    /// ロビー毎にRoomに接続する
    /// </summary>
    /// <param name="roomParam">Room検索用のParam</param>
    public void ConnectRoom(MatchingLobbyType type, string roomParam, int playerNum = 2)
    {
		// Builds a one-entry filter from the lobby type's key and roomParam; for example,
		// RankLobby with "A" matches only rooms whose Rank property is "A".
		string prop = GetRoomPropertie(type);
        Hashtable customProp = new Hashtable
            {
				{prop, roomParam}
            };
        
		// The lobby sent with the request is named after RankLobby whatever type is given.
		// CreateRoom registers rooms in that same lobby, so joins and creations meet there.
		TypedLobby typedLobby = new TypedLobby();
        typedLobby.Name = MatchingLobbyType.RankLobby.ToString();
        typedLobby.Type = LobbyType.Default;

        Debug.Log("try join :" + roomParam);
		// FillRoom fills existing rooms first. playerNum, cast to byte, must equal a room's
		// MaxPlayers for the room to match, and values above 255 wrap when cast.
		PhotonNetwork.JoinRandomRoom(customProp, (byte)playerNum, MatchmakingMode.FillRoom, typedLobby, string.Empty);
    }
	#endregion //CONNECT

	#region ReserveRoom
	/// <summary>
	/// Roomを作成する
	/// </summary>
	/// <param name="roomParam">Room検索用のParam</param>
	/// <param name="timeOutSeconds">接続試行時間</param>
	public IObservable<Unit> CreateRoomAsObservable(string roomParam, int timeOutSeconds, MatchingLobbyType lobbyType, string matchingParam = "v0.1" , int playerNum=2)
	{
		// Has the same shape as ConnectRoomAsObservable: the flag is cleared, the coroutine is
		// shared, and a timeout is mapped to ConnectTimeOut.
		isReady = false;

		return Observable.FromCoroutine<Unit>((observer, cancellToken) => CreateRoomCoroutine(observer, cancellToken, roomParam, lobbyType, matchingParam , playerNum))
			.Timeout(System.TimeSpan.FromSeconds(timeOutSeconds))
			.Catch((System.TimeoutException error) =>
				{
					throw new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectTimeOut);
				})
			.Catch((ConnectFaildException ex) =>
				{
					return Observable.Throw<Unit>(ex);
				})
			.Publish()
			.RefCount();
	}

	/// <summary>
	/// Roomを作成する
	/// </summary>
	/// <param name="roomParam">Room検索用のParam</param>
	public IEnumerator CreateRoomCoroutine(IObserver<Unit> observer, CancellationToken cancellToken, string roomParam, MatchingLobbyType lobbyType, string matchingParam, int playerNum = 2)
	{
		if(IsDisconnectPhoton())
		{
			yield return this.InitializeAsObservable(lobbyType, matchingParam).StartAsCoroutine();
		}

		if (roomAttemptDisposable != null) roomAttemptDisposable.Dispose();
		CompositeDisposable disposable = roomAttemptDisposable = new CompositeDisposable();
		bool isComplete = false;
		//room作成受信ストリーム
		disposable.Add(
			this.OnCreatedRoomAsObservable().Subscribe((_) =>
				{
					// A room created after cancellation is left again, and Cancell is reported
					// once the leave completes.
					if (cancellToken.IsCancellationRequested)
					{
						PhotonNetwork.LeaveRoom();

						this.OnLeftRoomAsObservable()
							.Take(1)
							.Subscribe((__) =>
								{
									observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.Cancell));

									disposable.Dispose();
								});
					}
					else
					{
						isComplete = true;
						observer.OnNext(Unit.Default);
						observer.OnCompleted();
						Debug.Log("**Created To Rank Room**");

						disposable.Dispose();
					}

				}));

		//room作成失敗受信ストリーム
		disposable.Add(
			this.OnPhotonCreateRoomFailedAsObservable().Subscribe((_) =>
				{
					// Creation fails, for example, when the room name is already in use; the
					// attempt then ends with ConnectFaild.
					observer.OnError(new ConnectFaildException(ConnectFaildException.ConnectFaildType.ConnectFaild));

					disposable.Dispose();
				}));

		//接続開始
		CreateRoom(lobbyType, roomParam, playerNum);

		yield return new WaitUntil(() => isComplete);

		disposable.Dispose();
	}



	/// <summary>
	/// ロビー毎にRoomを作成する
	/// </summary>
	/// <param name="lobbyType">対戦ロビーの種類</param>
	/// <param name="roomParm">Room情報param</param>
	/// <param name="playerNum"> 部屋に参加できる人数 </param>
	private void CreateRoom(MatchingLobbyType lobbyType, string roomParm, int playerNum = 2)
	{
		var prop = GetRoomPropertie(lobbyType);

		Hashtable customProp = new Hashtable
		{
			{prop, roomParm}
		};

		// The room name is this GameObject's name followed by the local time as a 14-digit
		// yyyyMMddHHmmss stamp.
		var roomName = this.name + System.DateTime.Now.ToString("yyyyMMddHHmmss");
		// EmptyRoomTtl 0 closes the room as soon as it is empty. Listing the key in
		// CustomRoomPropertiesForLobby makes it visible to lobby matchmaking, which is what lets
		// the JoinRandomRoom filter find this room.
		var roomOptions = new RoomOptions
		{
			IsVisible = true,
			IsOpen = true,
			EmptyRoomTtl = 0,
			MaxPlayers = (byte)playerNum,
			CustomRoomProperties = customProp,
			CustomRoomPropertiesForLobby = new[] { prop }
		};

		var typedLobby = new TypedLobby();
		typedLobby.Name = MatchingLobbyType.RankLobby.ToString();
		typedLobby.Type = LobbyType.Default;

		PhotonNetwork.CreateRoom(roomName, roomOptions, typedLobby);
	}

	//中央管理するかどうか
	private string GetRoomPropertie(MatchingLobbyType type)
	{
		// Maps each lobby type to its property key; a value outside the enum falls through to
		// string.Empty.
		switch (type)
		{
			case MatchingLobbyType.RankLobby:
				return RankRoomPropertie;
			case MatchingLobbyType.FreeLobby:
				return FreeRoomPropertie;
			case MatchingLobbyType.RoomIdLobby:
				return RoomIdRoomPropertie;
		}

		return string.Empty;
	}
	#endregion //ReserveRoom

	/// <summary>
	/// Photonから切断する
	/// </summary>
	public IObservable<Unit> DisConnectAsObservable()
    {
        // Shared through Publish().RefCount(). It has no timeout, so it ends only when every
        // needed leave or disconnect callback has arrived.
        return Observable
            .FromCoroutine<Unit>(DisConnectCoroutine)
            .Publish()
            .RefCount();
    }

    /// <summary>
    /// 切断のコルーチン
    /// </summary>
    /// <returns>The connect coroutine.</returns>
    private IEnumerator DisConnectCoroutine(IObserver<Unit> observer)
    {
		Debug.Log("DisConnectCoroutine");

        // Steps run in order: room, lobby, then connection. Each waits for its Photon callback, so
        // a later step never starts while an earlier one is in flight, and states already left are
        // skipped.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();

            yield return this.OnLeftRoomAsObservable().Take(1).StartAsCoroutine(); //Leaveが完了するまで待つ

        }

		if (PhotonNetwork.insideLobby)
        {
            PhotonNetwork.LeaveLobby();

            yield return this.OnLeftLobbyAsObservable().Take(1).StartAsCoroutine(); //Leaveが完了するまで待つ
        }

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();

            yield return this.OnDisconnectedFromPhotonAsObservable().Take(1).StartAsCoroutine(); //Leaveが完了するまで待つ
        }

		yield return new WaitForSeconds(0.5f);

		// This is the only place isReady becomes true, so true means a disconnect has finished
		// since the last connect or create request.
		isReady = true;

        observer.OnNext(Unit.Default);
		
        observer.OnCompleted();
    }

    /// <summary>
    /// メッセージPRCを送信する
    /// </summary>
    /// <param name="text">Text.</param>
    public void SendMessageRPC(string text)
    {
		// Outside a room the text is dropped without any log.
		if (PhotonNetwork.inRoom)
		{
			if (view == null)
			{
				Debug.Log(text);
				Debug.LogError("view is null");
				return;
			}
			view.SendMessageRPC(text);
		}
	}

	/// <summary>
	/// ConnectされていないかどうかLobbyにも入っていないか
	/// </summary>
	/// <returns>The connect and insede lobby.</returns>
	private bool IsDisconnectPhoton()
    {
        // True when the peer is on a game or name server, or on the master server but not yet
        // ready for operations.
        if (PhotonNetwork.networkingPeer.Server != ServerConnection.MasterServer || !PhotonNetwork.connectedAndReady)
        {
            return true;
        }

        return false;
    }

    #endregion //PUBLIC_METHOD

    public void PreChangeScene()
    {
        // Stops dispatching incoming messages during a scene change; ChangeLobby and
        // ConnectUsingSettings turn it back on.
        PhotonNetwork.isMessageQueueRunning = false;
    }

    public bool ConnectUsingSettings(string matchingParam)
    {
        // Returns false without connecting unless the peer is fully disconnected, the settings are
        // loaded and a hosting type is chosen.
        if (PhotonNetwork.networkingPeer.PeerState != PeerStateValue.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + PhotonNetwork.networkingPeer.PeerState);
            return false;
        }

        if (PhotonNetwork.PhotonServerSettings == null)
        {
            Debug.LogError("Can't connect: Loading settings failed. ServerSettings asset must be in any 'Resources' folder as: PhotonServerSettings");
            return false;
        }

        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.NotSet)
        {
            Debug.LogError("You did not select a Hosting Type in your PhotonServerSettings. Please set it up or don't use ConnectUsingSettings().");
            return false;
        }
        
        PhotonNetwork.logLevel = PhotonNetwork.PhotonServerSettings.PunLogging;
        PhotonNetwork.networkingPeer.DebugOut = PhotonNetwork.PhotonServerSettings.NetworkLogging;

        PhotonNetwork.SwitchToProtocol(PhotonNetwork.PhotonServerSettings.Protocol);
        // The app id comes from InitializeDataContainer rather than the settings asset, and
        // matchingParam is passed as the game version, so only clients with the same matchingParam
        // see each other's rooms.
        string appId = InitializeDataContainer.Instance.photonAppId;
        PhotonNetwork.networkingPeer.SetApp(appId, matchingParam);

        // Offline mode returns true without any network connection.
        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.OfflineMode)
        {
            PhotonNetwork.offlineMode = true;
            return true;
        }

        if (PhotonNetwork.offlineMode)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.networkingPeer.IsInitialConnect = true;

        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.SelfHosted)
        {
            PhotonNetwork.networkingPeer.IsUsingNameServer = false;
            string _urlPhoton = InitializeDataContainer.Instance.urlPhoton;
            // With port 0 the URL is used as it is; otherwise the port is appended, so port 5055
            // gives the URL followed by ":5055".
            PhotonNetwork.networkingPeer.MasterServerAddress = PhotonNetwork.PhotonServerSettings.ServerPort==0 ? _urlPhoton : _urlPhoton+":"+PhotonNetwork.PhotonServerSettings.ServerPort;

            return PhotonNetwork.networkingPeer.Connect(PhotonNetwork.networkingPeer.MasterServerAddress, ServerConnection.MasterServer);
        }

        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.BestRegion)
        {
            return PhotonNetwork.ConnectToBestCloudServer(appId);
        }

        // Any other hosting type connects to the master server of the preferred region.
        return PhotonNetwork.networkingPeer.ConnectToRegionMaster(PhotonNetwork.PhotonServerSettings.PreferredRegion);
    }
}
