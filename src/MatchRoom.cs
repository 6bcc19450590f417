/*
 * Runs a two-player room match over a Photon matching controller and a small command protocol sent
 * as RPC messages. The Connect and Create methods join or create a room. A joining guest calls
 * StartConnection and broadcasts g_join. The host answers with h_accept_member, and the guest
 * replies g_ready. The host then gets a battle key from room/host_start and sends it in h_ready;
 * the guest posts it to room/guest_start and emits change_buttle. Every incoming RPC passes
 * through the one subscription made in RegistRpc into DispachMessage, which updates
 * currentMemberList and fires the callbacks registered with AddCmdCallback. Timers and connection
 * streams share the CompositeDisposable that EndRoom and StartConnection clear.
 */
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.DataFormatter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

using static GameEngine;

public class MatchRoom : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Command strings carried in the "cmd" field of each RPC body; DispachMessage switches on them
    /// and CheckCmdCallBack uses them as callback keys, so both peers must use identical values.
    /// </summary>
    public const string CmdInit = "init";
    /// <summary>
    /// Not sent by any shown method; it is raised locally by wait timers, connection timeouts and
    /// the API request callbacks, so one registered callback covers every give-up-waiting path.
    /// </summary>
    public const string CmdGuestJoinTimeOut = "g_time_out";
    public const string CmdGuestJoin = "g_join";
    public const string CmdGuestLeave = "g_leave";
    public const string CmdGuestReady = "g_ready";
    public const string CmdHostReady = "h_ready";
    /// <summary>
    /// Last step of the handshake: the guest sends it after room/guest_start answers and also
    /// raises its own callback for it, while the host just passes it through DispachMessage to its
    /// callback.
    /// </summary>
    public const string CmdChangeButtle = "change_buttle";
    public const string CmdHostFullMember = "h_full_member";
    public const string CmdHostAcceptMember = "h_accept_member";
    public const string CmdHostClose = "h_close";

    public const string NodeIdMessage = "node_id";
    /// <summary>
    /// Body keys: BattleUserMessage names the guest the host accepted, NetPlayerId carries the
    /// sender's Photon player ID, and BattleKey carries the server-issued key.
    /// </summary>
    public const string BattleUserMessage = "battle_user";
    public const string NetPlayerId = "net_player_id";
    public const string BattleKey = "battle_key";


    /// <summary>
    /// Callback key raised locally when a connect stream fails after StartConnection had already
    /// set isConnection.
    /// </summary>
    public const string ConnectionError = "connection_error";

    public enum MatchRoomMode { eHost, eGuest }

    /// <summary>
    /// Capacity passed to every create and connect call; DispachMessage also compares the member
    /// count and the ready count against it.
    /// </summary>
    private const int RoomMaxMember = 2;

    /// <summary>
    /// 指定ルームマッチで入室できない時に設定される時間
    /// </summary>
    private const float ReConnectionTime = 5f;

    /// <summary>
    /// 指定ルームマッチで入室できない時に再度入室処理を行う時間
    /// </summary>
    private const float ReConnectionWaitTime = 1f;

    /// <summary>
    /// ルームIDのタイムアウト
    /// </summary>
    private const int DefaultConnectionTimeOut = 15;

    /// <summary>
    /// Chooses the battle_type value ("room", "free" or "rank") sent by RequestBattleKey and
    /// SendBattleKey; ConnectRoom, ConnectRankRoom and ConnectFreeRoom set it, and the Create
    /// methods leave whatever value is already there.
    /// </summary>
    public enum RoomMatchType { Room, Free, Rank }

    /// <summary>
    /// Pairs a room ID with the role to take in that room.
    /// </summary>
    public class RoomMatchData
    {
        public MatchRoomMode MatchMode;
        public string RoomId = string.Empty;

        public RoomMatchData(string roomId, MatchRoomMode matchMode)
        {
            RoomId = roomId;
            MatchMode = matchMode;
        }
    }

    /// <summary>
    /// Entry in currentMemberList; the host sets IsReady on g_ready and counts ready entries to
    /// decide when to request the battle key.
    /// </summary>
    public class PlayerData
    {
        public string UserId;
        public bool IsReady;
    }

    /// <summary>
    /// Role of this side: ConnectRoom sets it from its mode argument, successful Connect streams
    /// set eGuest and successful Create streams set eHost; DispachMessage uses it to ignore
    /// commands meant for the other role.
    /// </summary>
    private MatchRoomMode matchMode;
    /// <summary>
    /// Holds this player's name from InitRoom and encodes and decodes every RPC payload; its Name
    /// is compared with battle_user in h_accept_member.
    /// </summary>
    private RoomAsyncData roomData = new RoomAsyncData();
    /// <summary>
    /// Keyed by Photon player ID. The host fills it from g_join and the guest fills it from
    /// h_accept_member, and Photon leave events remove entries. Its user IDs become battle_user_id
    /// in the start requests, and EndRoom and the Connect methods empty it.
    /// </summary>
    private Dictionary<int, PlayerData> currentMemberList = new Dictionary<int, PlayerData>();

    /// <summary>
    /// Set only by the guest deadline timer in ConnectRoom; ConnectRoomId and its error handler
    /// check it so no retry starts after the deadline.
    /// </summary>
    private bool isRoomIdTimeOut;
    private float workTime;
    private float workWaitTime;
    private bool isRoomJoin;
    /// <summary>
    /// Set by Disconnect and reset by each Connect method; StartConnection and the ConnectFaild
    /// handlers check it so a cancelled session neither resumes nor retries.
    /// </summary>
    private bool isCancel;
    /// <summary>
    /// True from StartConnection until EndRoom; error handlers read it before calling EndRoom so
    /// they can tell a drop after connecting (ConnectionError) from a plain failure to connect.
    /// </summary>
    private bool isConnection;
    /// <summary>
    /// Guest deadline timer for room-ID joins; it is disposed after a successful join, after it
    /// fires, and by Disconnect.
    /// </summary>
    private IDisposable timeOutDisp;
    /// <summary>
    /// The single RPC subscription. It is kept outside diposable so that the Clear calls in EndRoom
    /// and StartConnection never stop incoming messages; only Disconnect disposes it and resets it
    /// to null.
    /// </summary>
    private IDisposable rpcSingleDisposable;
    private Coroutine joinCoroutine;

    /// <summary>
    /// MatchRoomの時に設定される、対戦タイプの情報。
    /// </summary>
    private RoomMatchType roomType;

    /// <summary>
    /// ランクマッチの時のみ設定されるランクマッチID
    /// </summary>
    private string rankMatchId = string.Empty;

    /// <summary>
    /// Parameterless callback registered per command key.
    /// </summary>
    public delegate void OnCmdCallBack();

    /// <summary>
    /// One callback per key; AddCmdCallback overwrites an existing entry and ClearCallback empties
    /// the dictionary.
    /// </summary>
    private Dictionary<string, OnCmdCallBack> onCallback = new Dictionary<string, OnCmdCallBack>();

    /// <summary>
    /// The host fills it from the room/host_start response and the guest from the h_ready body;
    /// SendBattleKey posts it.
    /// </summary>
    protected string battleKey = string.Empty;
    /// <summary>
    /// Overwritten by the Preceding field of whichever start response arrives on this side.
    /// </summary>
    protected int preceding = 1;

    /// <summary>
    /// Shared bag of connect streams, timers and Photon event subscriptions; Clear disposes
    /// everything added so far but leaves the bag usable for later Add calls.
    /// </summary>
    private CompositeDisposable diposable = new CompositeDisposable();
    /// <summary>
    /// As host this creates a room under roomId and waits timeOutSecond for a guest; as guest it
    /// starts an overall deadline and tries to join that room, retrying until the deadline passes
    /// or the session is cancelled.
    /// </summary>
    public void ConnectRoom(string name, string roomId, MatchRoomMode mode, int timeOutSecond = DefaultConnectionTimeOut)
    {
        roomType = RoomMatchType.Room;

        isRoomJoin = false;
        isCancel = false;
        isConnection = false;

        // roomData must be initialised before any RPC is encoded or decoded, because
        // EmitCommandMessage and DispachMessage both go through it.
        var attribute = this.roomData.InitRoom(name, roomId, Revolve.Utility.MonoBehaviour.Singleton<Json>.Instance);

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        // Drops members from any earlier session so the capacity check and the battle_user_id list
        // start empty.
        currentMemberList.Clear();

        matchMode = mode;

        if (mode == MatchRoomMode.eHost)
        {
            //本部屋
            diposable.Add(
                matching.CreateRoomAsObservable(roomId, timeOutSecond, PhotonMatchingController.MatchingLobbyType.RoomIdLobby, "v0.1", RoomMaxMember)
                .Subscribe(_ =>
                {
                    //ゲスト参加待ち
                    matchMode = MatchRoomMode.eHost;
                    isRoomJoin = true;

                    // Raises g_time_out once after timeOutSecond unless disposed first; it lives
                    // in diposable, so the StartConnection call that follows an incoming g_join
                    // clears it, and TakeUntilDisable ends it if the component is disabled.
                    this.diposable.Add(Observable.Timer(TimeSpan.FromSeconds(timeOutSecond)).TakeUntilDisable(this).Take(1)
                        .Subscribe(__ =>
                        {
                            this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                        }));
                },
                (error) =>
                {
                    // Clears timers, listeners and members before the failure is reported, so a
                    // failed create leaves nothing running in diposable.
                    EndRoom();
                    //途中接続失敗
                    var exception = error as PhotonMatchingController.ConnectFaildException;
                    if (exception != null)
                    {
                        //接続がタイムアウト
                        if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                        {
                            // A create that times out is reported through the same g_time_out
                            // callback as an expired guest wait.
                            this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                        }
                        else 
                        {
                            if (this.isConnection)
                            {
                                Debug.LogError("is call cancell");
                            }

                            Debug.Log(exception.Message);
                        }
                    }
                }));

            // RegistRpc subscribes only when rpcSingleDisposable is null, so calling it from every
            // connect path never duplicates message handling.
            RegistRpc();
        }
        else
        {
            //指定部屋に接続
            this.isRoomIdTimeOut = false;

            // Deadline for the whole join, retries included. When it fires it sets
            // isRoomIdTimeOut, raises g_time_out and disposes itself. It is held in timeOutDisp
            // rather than diposable, so the EndRoom call after a failed attempt does not cancel
            // it.
            this.timeOutDisp = Observable.Timer(TimeSpan.FromSeconds(timeOutSecond)).TakeUntilDisable(this).Take(1).Subscribe(__ =>
            {
                this.isRoomIdTimeOut = true;

                this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                this.timeOutDisp.Dispose();
            });

            ConnectRoomId(roomId, timeOutSecond);
        }
    }

    /// <summary>
    /// Waits ReConnectionWaitTime (1 s) and tries again; because ConnectRoomId checks
    /// isRoomIdTimeOut on entry, a retry that wakes after the deadline does nothing, so attempts
    /// that fail fast repeat about once a second until the timer fires.
    /// </summary>
    private IEnumerator StartRetryConnect(string roomId, int timeOutSecond)
    {
        yield return new WaitForSeconds(ReConnectionWaitTime);
        ConnectRoomId(roomId, timeOutSecond);
    }

    /// <summary>
    /// One join attempt on the room-ID lobby; on success this side becomes a connected guest and
    /// announces itself.
    /// </summary>
    private void ConnectRoomId(string roomId, int timeOutSecond)
    {
        if (this.isRoomIdTimeOut) return;//タイムアウトしたら処理を止める

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;

        diposable.Add(
            matching.ConnectRoomAsObservable(roomId, timeOutSecond, PhotonMatchingController.MatchingLobbyType.RoomIdLobby, "v0.1", RoomMaxMember)
              .Subscribe(_ =>
              {
                  isRoomJoin = true;

                  // StartConnection clears diposable, which also disposes this connect stream,
                  // then sets up the listeners; EmmitJoin sends g_join with this client's Photon
                  // ID, and the deadline timer is cancelled last.
                  this.StartConnection();
                  this.EmmitJoin();

                  this.timeOutDisp.Dispose();
              },
              (error) =>
              {
                  // Read before EndRoom resets isConnection to false.
                  bool wasConnection = this.isConnection;
                  EndRoom();
                  //途中接続失敗                 
                  var exception = error as PhotonMatchingController.ConnectFaildException;

                  if (exception != null)
                  {
                      // A ConnectFaild failure schedules a retry unless the user cancelled or the
                      // deadline passed; those two returns also skip the ConnectionError check and
                      // the log below.
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectFaild)
                      {
                          if (this.isCancel) return;
                          if (this.isRoomIdTimeOut) return;

                          this.StartCoroutine(StartRetryConnect(roomId, timeOutSecond));
                      }

                      // A timeout is not retried; it goes straight to the g_time_out callback.
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }

                      if (wasConnection)
                      {
                          this.CheckCmdCallBack(ConnectionError);
                      }

                      Debug.Log(exception.Message);
                  }
              }));

        RegistRpc();
    }

    /// <summary>
    /// Joins an existing room in the rank lobby under the rank key, passing rankMatchId where the
    /// other paths pass "v0.1"; it never retries, and on ConnectFaild it hands the next step to
    /// faildCallback.
    /// </summary>
    public void ConnectRankRoom(string name, string rank, string rankMatchId, int timeOutSecond = DefaultConnectionTimeOut, Action<MatchRoomMode> connectCallBack = null, Action faildCallback = null)
    {
        roomType = RoomMatchType.Rank;
        // Sent as rank_match_id by both start requests, where an empty value becomes "0".
        this.rankMatchId = rankMatchId;

        isRoomJoin = false;
        isCancel = false;
        isConnection = false;

        var attribute = this.roomData.InitRoom(name, rank, Revolve.Utility.MonoBehaviour.Singleton<Json>.Instance);

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;

        currentMemberList.Clear();

        diposable.Add(
            matching.ConnectRoomAsObservable(rank, timeOutSecond, PhotonMatchingController.MatchingLobbyType.RankLobby, rankMatchId, RoomMaxMember)
              .Subscribe(_ =>
              {
                  matchMode = MatchRoomMode.eGuest;

                  isRoomJoin = true;

                  // The caller learns its role (eGuest) before StartConnection and g_join run.
                  if (connectCallBack != null) connectCallBack(matchMode);

                  this.StartConnection();
                  this.EmmitJoin();
              },
              (error) =>
              {
                  bool wasConnection = this.isConnection;
                  EndRoom();
                  //途中接続失敗
                  var exception = error as PhotonMatchingController.ConnectFaildException;
                  if (exception != null)
                  {
                      //接続ができないでタイムアウト
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectFaild)
                      {
                          // A cancelled session gets no failure callback, and the return also
                          // skips the timeout and ConnectionError checks.
                          if (this.isCancel) return;
                          if (faildCallback != null) faildCallback();
                      }
                      //マッチングがタイムアウトした
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }

                      if (wasConnection)
                      {
                          this.CheckCmdCallBack(ConnectionError);
                      }
                      Debug.Log(exception.Message);
                  }
              }));

        RegistRpc();
    }

    /// <summary>
    /// マッチング部屋を作る
    /// </summary>
    /// <param name="name">Name.</param>
    public void CreateRankRoom(string name, string rank, string rankMatchId, int timeOutSecond = DefaultConnectionTimeOut, Action<MatchRoomMode> connectCallBack = null)
    {
        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;

        // On success this side becomes host and waits timeOutSecond for a guest; the wait is
        // cancelled when an incoming g_join runs StartConnection. This method sets no flags,
        // roomType or rankMatchId and does not clear members, so RequestBattleKey later uses
        // whatever an earlier Connect call left.
        diposable.Add(
            matching.CreateRoomAsObservable(rank, timeOutSecond, PhotonMatchingController.MatchingLobbyType.RankLobby, rankMatchId, RoomMaxMember)
              .Subscribe((_) =>
              {
                  //マッチング成功
                  matchMode = MatchRoomMode.eHost;
                  isRoomJoin = true;//一人目接続完了

                  // The callback gets eHost before any guest arrives.
                  if (connectCallBack != null) connectCallBack(matchMode);

                  //ゲスト参加待ち
                  this.diposable.Add(Observable.Timer(TimeSpan.FromSeconds(timeOutSecond)).TakeUntilDisable(this).Take(1)
                      .Subscribe(__ =>
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }));
              },
              (error) =>
              {
                  EndRoom();
                  //途中接続失敗
                  var exception = error as PhotonMatchingController.ConnectFaildException;
                  if (exception != null)
                  {

                      //接続がタイムアウト
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }
                      else
                      {
                          if (this.isConnection)
                          {
                              Debug.LogError("is call cancell");
                          }
                          Debug.Log(exception.Message);
                      }
                  }
              }));

        RegistRpc();
    }

    /// <summary>
    /// Same flow as ConnectRankRoom, but in the free lobby with the fixed key "Free" and "v0.1",
    /// and with roomType Free so the server receives battle_type "free".
    /// </summary>
    public void ConnectFreeRoom(string name, int timeOutSecond = DefaultConnectionTimeOut, Action<MatchRoomMode> connectCallBack = null, Action faildCallback = null)
    {
        roomType = RoomMatchType.Free;

        isRoomJoin = false;
        isCancel = false;
        isConnection = false;

        var attribute = this.roomData.InitRoom(name, "Free", Revolve.Utility.MonoBehaviour.Singleton<Json>.Instance);

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        currentMemberList.Clear();

        diposable.Add(
        matching.ConnectRoomAsObservable("Free", timeOutSecond, PhotonMatchingController.MatchingLobbyType.FreeLobby, "v0.1", RoomMaxMember)
          .Subscribe(_ =>
          {
              matchMode = MatchRoomMode.eGuest;

              isRoomJoin = true;
              if (connectCallBack != null) connectCallBack(matchMode);

              this.StartConnection();
              this.EmmitJoin();
          },
          (error) =>
          {
              bool wasConnection = this.isConnection;
              EndRoom();
              //途中接続失敗
              var exception = error as PhotonMatchingController.ConnectFaildException;
              if (exception != null)
              {
                  //接続ができないでタイムアウト
                  if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectFaild)
                  {
                      if (this.isCancel) return;
                      // Only ConnectFaild reaches faildCallback; a timeout raises g_time_out
                      // instead.
                      if (faildCallback != null) faildCallback();
                  }
                  //マッチングがタイムアウトした
                  if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                  {
                      this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                  }
                  if (wasConnection)
                  {
                      this.CheckCmdCallBack(ConnectionError);
                  }
                  Debug.Log(exception.Message);
              }
          }));

        RegistRpc();
    }

    /// <summary>
    /// マッチング部屋を作る
    /// </summary>
    /// <param name="name">Name.</param>
    public void CreateFreeRoom(string name, int timeOutSecond = DefaultConnectionTimeOut, Action<MatchRoomMode> connectCallBack = null)
    {
        // Free-lobby counterpart of CreateRankRoom: it becomes host under "Free" and waits
        // timeOutSecond for a guest, without touching roomType, flags or members.
        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        diposable.Add(
            matching.CreateRoomAsObservable("Free", timeOutSecond, PhotonMatchingController.MatchingLobbyType.FreeLobby, "v0.1", RoomMaxMember)
              .Subscribe((_) =>
              {
                  //マッチング成功
                  matchMode = MatchRoomMode.eHost;
                  isRoomJoin = true;//一人目接続完了

                  if (connectCallBack != null) connectCallBack(matchMode);

                  //ゲスト参加待ち
                  this.diposable.Add(Observable.Timer(TimeSpan.FromSeconds(timeOutSecond)).TakeUntilDisable(this).Take(1)
                      .Subscribe(__ =>
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }));
              },
              (error) =>
              {
                  EndRoom();
                  //途中接続失敗
                  var exception = error as PhotonMatchingController.ConnectFaildException;
                  if (exception != null)
                  {
                      //接続がタイムアウト
                      if (exception.FaildType == PhotonMatchingController.ConnectFaildException.ConnectFaildType.ConnectTimeOut)
                      {
                          this.CheckCmdCallBack(CmdGuestJoinTimeOut);
                      }
                      else
                      {
                          if (this.isConnection)
                          {
                              Debug.LogError("is call cancell");
                          }

                          Debug.Log(exception.Message);
                      }
                  }
              }));

        RegistRpc();
    }

    /// <summary>
    /// Called by a guest right after joining and by any side that receives g_join. Because it
    /// clears diposable first, each call replaces the earlier backup timer and listeners instead of
    /// stacking them, and it drops any pending create or connect stream and guest-wait timer.
    /// </summary>
    public virtual void StartConnection()
    {
        // After Disconnect this does nothing, so a late join cannot restart a cancelled session.
        if (this.isCancel) return;

        isConnection = true;

        this.diposable.Clear();

        RegistRpc();

        //15秒予備のタイムアウト
        //隠しタイムアウト、CmdGuestJoinTimeOutのみ拾う
        this.diposable.Add(Observable.Timer(TimeSpan.FromSeconds(DefaultConnectionTimeOut)).TakeUntilDisable(this).Take(1)
            .Subscribe(__ =>
            {
                this.CheckCmdCallBack(CmdGuestJoinTimeOut);
            }));

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        this.diposable.Add(
            matching.OnJoinPlayerAsObservable().TakeUntilDisable(this)
            .Subscribe(player =>
            {
                Debug.Log("player join :" + player.NickName);

            }));

        this.diposable.Add(
            matching.OnLeavePlayerAsObservable().TakeUntilDisable(this)
            .Subscribe(player =>
            {
                // Removes a departed player by Photon ID so the capacity check, ready count and
                // battle_user_id list only cover current occupants.
                if (currentMemberList.ContainsKey(player.ID))
                {
                    currentMemberList.Remove(player.ID);
                }
            }));
    }

    /// <summary>
    /// Sets isCancel first so that later ConnectFaild errors neither retry nor call faildCallback.
    /// It then disposes the deadline timer and the RPC subscription, resetting the latter to null
    /// so a later RegistRpc can subscribe again, and starts the Photon disconnect. diposable and
    /// the callbacks are left in place.
    /// </summary>
    public void Disconnect()
    {
        this.isCancel = true;

        if (this.timeOutDisp != null) this.timeOutDisp.Dispose();

        if (this.rpcSingleDisposable != null)
        {
            this.rpcSingleDisposable.Dispose();
            this.rpcSingleDisposable = null;
        }

        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        matching.DisConnectAsObservable().Subscribe();
    }

    private void RegistRpc()
    {
        //シングルストリームで動かす
        if (this.rpcSingleDisposable == null)
        {
            var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;

            // Skip(1) discards the first value the stream yields and nulls are filtered out; each
            // message's text is decoded into the outer dictionary, whose "message" entry
            // DispachMessage decodes again.
            this.rpcSingleDisposable = matching.MessageRPCAsObservable
                .Skip(1)
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    string data = x.text;
                    DispachMessage(roomData.DecodeMessage(data));
                });
        }
    }

    /// <summary>
    /// Only resets diposable, the members and isConnection; the RPC subscription, timeOutDisp,
    /// isCancel and the callbacks survive, so incoming messages are still dispatched afterwards.
    /// </summary>
    public void EndRoom()
    {
        diposable.Clear();
        currentMemberList.Clear();
        isConnection = false;
    }

    /// <summary>
    /// Lets the matching controller prepare for the scene change, then registers a no-contest
    /// action that empties the queued scenes before routing back to Mypage with MultiTopWindow and
    /// the global navigation.
    /// </summary>
    public void PreChangeScene()
    {
        var matching = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance;
        matching.PreChangeScene();

        var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        outGameData.SetNoContestAction(() =>
        {
            outGameData.ClearNextSceneAndWindow();
            outGameData.SetOpenWindowName("MultiTopWindow");

            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
            outGameData.IsCreateGlobalNavi = true;

            outGameData.SetCreateOnRoomActionAsObservable(null);
        });
    }

    /// <summary>
    /// RPCメッセージからコマンドで分ける
    /// </summary>
    private void DispachMessage(Dictionary<string, object> data)
    {
        // Messages come in two layers: the outer dictionary gives the sender's user ID under
        // "name" and a "message" string that decodes to the body holding "cmd" and its arguments.
        // Any message without "message" is dropped.
        if (!data.ContainsKey("message"))
        {
            return;
        }

        //JSON
        string s = data["message"].ToString();
        var body = roomData.DecodeMessage(s);

        // A body without "cmd" throws here; a non-string or empty value returns below without any
        // callback.
        string command = body["cmd"] as string;

        if (string.IsNullOrEmpty(command))
        {
            return;
        }

        Debug.Log("Racieved:" + command);

        switch (command)
        {
            //自分がホストの時に受信して反応
            case CmdGuestJoin:
                // Every receiver of g_join runs StartConnection before the role check, which
                // restarts its backup timer and, on a host, cancels the guest-wait timer.
                this.StartConnection();
                if (matchMode == MatchRoomMode.eGuest)
                {
                    //ゲストだったら返事しない
                    return;
                }

                //メンバーが上限を超えてるかチェックする
                if (RoomMaxMember < this.currentMemberList.Count + 1)
                {
                    //超えてる場合はメンバー満員通知
                    this.EmitCommandMessage(CmdHostFullMember);
                    return;
                }

                //メンバーをカウントアップ
                if (data.ContainsKey("name"))
                {
                    string userId = data["name"] as string;
                    // Defaults to key 0 when NetPlayerId is not IConvertible; a body without
                    // NetPlayerId throws on the lookup.
                    int playerId = 0;
                    if (body[NetPlayerId] is IConvertible)
                    {
                        playerId = (body[NetPlayerId] as IConvertible).ToInt32(null);
                    }

                    PlayerData p = this.currentMemberList.Values.FirstOrDefault(x => x.UserId == userId);

                    // A repeated g_join from the same Photon ID or the same user ID adds nothing
                    // and sends no second accept, but the g_join callback still fires after the
                    // switch.
                    if (this.currentMemberList.ContainsKey(playerId) == false && p == null)
                    {
                        PlayerData player = new PlayerData();
                        player.UserId = userId;
                        this.currentMemberList.Add(playerId, player);

                        Dictionary<string, object> args = new Dictionary<string, object>();
                        args[BattleUserMessage] = userId;
                        // The accept carries the host's own Photon ID, which the guest uses as its
                        // member key, while BattleUserMessage names the guest being accepted.
                        args[NetPlayerId] = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance.PhotonPlayer.ID;

                        this.EmitCommandMessage(CmdHostAcceptMember, args);
                    }
                }

                break;
            //退出処理
            case CmdGuestLeave:
                break;
            //ゲスト
            case CmdHostAcceptMember:
                if (matchMode == MatchRoomMode.eHost)
                {
                    //ホストだったら戻る（休みな）
                    return;
                }
                if (data.ContainsKey("name"))
                {
                    string userId = data["name"] as string;
                    int playerId = 0;
                    if (body[NetPlayerId] is IConvertible)
                    {
                        playerId = (body[NetPlayerId] as IConvertible).ToInt32(null);
                    }

                    // The guest records the sender (the host) under the host's Photon ID; a
                    // repeated accept adds no second entry.
                    if (!this.currentMemberList.ContainsKey(playerId))
                    {
                        PlayerData player = new PlayerData();
                        player.UserId = userId;
                        this.currentMemberList.Add(playerId, player);
                    }
                }

                this.isRoomJoin = true;

                string battleUser = body[BattleUserMessage] as string;
                // Only the guest whose roomData.Name matches battle_user replies g_ready; any
                // other receiver has its command rewritten, so CheckCmdCallBack below raises
                // h_full_member instead of h_accept_member.
                if (battleUser == this.roomData.Name)
                {
                    this.EmitCommandMessage(CmdGuestReady);//OK
                }
                else
                {
                    command = CmdHostFullMember;
                    //自分じゃない
                }
                break;
            //ホストが受対して反応
            case CmdGuestReady:
                if (matchMode == MatchRoomMode.eGuest)
                {
                    //ゲストだったら戻る（休みな）
                    return;
                }
                //ゲスト準備完了
                if (data.ContainsKey("name"))
                {
                    string userId = data["name"] as string;
                    PlayerData p = this.currentMemberList.Values.FirstOrDefault(x => x.UserId == userId);
                    if (p != null)
                    {
                        //ゲストが準備完了
                        p.IsReady = true;
                    }

                    // Counts ready entries only; the host is not in its own list, hence the + 1.
                    // For example, one guest marked ready gives 1 + 1 == 2, so the key is
                    // requested. A repeated g_ready from a guest that is already ready gives the
                    // same count and requests again.
                    int count = this.currentMemberList.Values.Count(x => x.IsReady == true);

                    //ホスト＋ゲストの数が部屋の数の場合
                    if (count + 1 == RoomMaxMember)
                    {
                        Debug.Log("RequestBattleKey");
                        //全員が準備完了
                        this.RequestBattleKey()
                            .Subscribe(x =>
                            {
                                battleKey = x.BattleKey;
                                preceding = x.Preceding;

                                Dictionary<string, object> args = new Dictionary<string, object>();
                                args[BattleKey] = x.BattleKey;

                                //ゲストに通知する
                                this.EmitCommandMessage(CmdHostReady, args);
                            });
                    }
                }
                break;
            //バトル開始準備出来たから戻ってきてね
            case CmdHostReady:
                if (matchMode == MatchRoomMode.eHost)
                {
                    //ホストだったら休みなよ
                    return;
                }
                //バトルキー情報を共有
                if (body[BattleKey] is IConvertible)
                {
                    // If the value is not IConvertible, battleKey keeps its earlier value; a body
                    // without the key throws.
                    battleKey = (body[BattleKey] as IConvertible).ToString(null);
                }

                // The h_ready callback after the switch fires before this request returns;
                // change_buttle goes to the host and to the local callback only after
                // room/guest_start answers.
                this.SendBattleKey()
                    .Subscribe(x=> 
                    {
                        preceding = x.Preceding;

                        //通知
                        this.EmitCommandMessage(CmdChangeButtle);
                        this.CheckCmdCallBack(CmdChangeButtle);
                    });
                break;
            case CmdChangeButtle:
                break;
        }

        CheckCmdCallBack(command);
    }

    /// <summary>
    /// Wraps the command as {"cmd": command}, lets roomData convert and encode it, and broadcasts
    /// the result via SendMessageRPC.
    /// </summary>
    public void EmitCommandMessage(string command)
    {
        Debug.Log("CMD::" + command);
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("cmd", command);

        string s = roomData.EncodeMessage(this.roomData.ConvertCommandMessage(dic));

        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance.SendMessageRPC(s);
    }

    public void EmitCommandMessage(string command, Dictionary<string, object> args)
    {
        Debug.Log("CMD::" + command);

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("cmd", command);
        // Arguments are copied after "cmd", so an args entry keyed "cmd" would replace the
        // command; null args throws.
        foreach (string key in args.Keys)
        {
            dic[key] = args[key];
        }

        string s = roomData.EncodeMessage(this.roomData.ConvertCommandMessage(dic));
        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance.SendMessageRPC(s);
    }

    public void AddCmdCallback(string key, OnCmdCallBack callback)
    {
        // Replaces any earlier callback for the key; keys must match the command constants or the
        // ConnectionError constant exactly.
        this.onCallback[key] = callback;
    }

    private void CheckCmdCallBack(string key)
    {
        // A key with no callback is ignored; a registered callback runs synchronously inside the
        // handler or timer that raised it.
        if (!this.onCallback.ContainsKey(key)) return;
        this.onCallback[key]();
    }

    void EmmitJoin()
    {
        // The host stores the guest under this Photon ID, and duplicate checks in DispachMessage
        // rely on it.
        int id = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<PhotonMatchingController>.Instance.PhotonPlayer.ID;

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add(NetPlayerId, id);

        this.EmitCommandMessage(CmdGuestJoin, args);
    }

    /// <summary>
    /// ホストがサーバーにバトルキー払い出してもらう
    /// </summary>
    private IObservable<RoomStartResponse> RequestBattleKey()
    {
        // Room, and any value outside the enum, map to "room".
        string battleTypeString = string.Empty;

        switch (this.roomType)
        {
            case RoomMatchType.Free:
                battleTypeString = "free";
                break;
            case RoomMatchType.Rank:
                battleTypeString = "rank";
                break;
            case RoomMatchType.Room:
            default:
                battleTypeString = "room";
                break;
        }

        //ホストがサーバーにバトルキー払い出してもらう
        var api = Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance;
        var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        SessionModel session = outGameData.SessionModel;

        //対戦相手のユーザーIDと対戦タイプ(free, rank, room), パートナー
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        //ユーザーID配列(カンマ区切り)
        string[] ids = this.currentMemberList.Values.Select(x => x.UserId).ToArray();
        string battleUserId = string.Join(",", ids);
        //デッキ
        int deckId = outGameData.CurrentDeckId;
        //パートナー
        string partnerId = outGameData.GetCurrentUserPartnerModel().ModelData.PartnerId;

        // Room and free matches usually leave rankMatchId empty, so the server gets "0".
        string rankId = string.IsNullOrEmpty(rankMatchId) ? "0" : rankMatchId;


        postParams.Add("battle_user_id", battleUserId);
        postParams.Add("deck_id", deckId.ToString());
        postParams.Add("battle_type", battleTypeString);
        postParams.Add("partner_id", partnerId);
        postParams.Add("rank_match_id", rankId);


        // The callback argument raises g_time_out, reusing the same exit path as a join timeout.
        return api.PostRequest<RoomStartResponse>("room/host_start", postParams, session.GetHeaderData(), () =>
        {
            //接続切れたらCmdGuestJoinTimeOutで戻るにしておいて
            CheckCmdCallBack(CmdGuestJoinTimeOut);
        }, null);
    }

    /// <summary>
    /// ゲストがサーバーにバトルキー送信
    /// </summary>
    private IObservable<RoomStartResponse> SendBattleKey()
    {
        // Same parameters as RequestBattleKey plus the battle key; the guest's battle_user_id
        // comes from the host entry stored on h_accept_member.
        string battleTypeString = string.Empty;

        switch (this.roomType)
        {
            case RoomMatchType.Free:
                battleTypeString = "free";
                break;
            case RoomMatchType.Rank:
                battleTypeString = "rank";
                break;
            case RoomMatchType.Room:
            default:
                battleTypeString = "room";
                break;
        }

        //ゲストがサーバーにバトルキー送信
        var api = Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance;
        var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        SessionModel session = outGameData.SessionModel;

        //対戦相手のユーザーIDとバトルキーと対戦タイプ(free, rank, room), パートナー
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        //ユーザーID配列(カンマ区切り)
        string[] ids = this.currentMemberList.Values.Select(x => x.UserId).ToArray();
        string battleUserId = string.Join(",", ids);
        //デッキ
        int deckId = outGameData.CurrentDeckId;
        //パートナー
        string partnerId = outGameData.GetCurrentUserPartnerModel().ModelData.PartnerId;

        string rankId = string.IsNullOrEmpty(rankMatchId) ? "0" : rankMatchId;

        // Posts this.battleKey, which the h_ready handler sets just before calling this method.
        postParams.Add("battle_user_id", battleUserId);
        postParams.Add(BattleKey, this.battleKey);
        postParams.Add("deck_id", deckId.ToString());
        postParams.Add("battle_type", battleTypeString);
        postParams.Add("partner_id", partnerId);
        postParams.Add("rank_match_id", rankId);

        return api.PostRequest<RoomStartResponse>("room/guest_start", postParams, session.GetHeaderData(), () =>
        {
            //接続切れたら、CmdGuestJoinTimeOutで戻るにしておいて
            CheckCmdCallBack(CmdGuestJoinTimeOut);
        }, null);
    }

    /// <summary>
    /// Builds the battle result post: the opponent's user ID from ResultDataContainer, result "1"
    /// for a win and "0" for any other result, the turn count, the end type as an integer, and an
    /// empty client log. The battleKey parameter is posted, not the field.
    /// </summary>
    protected IObservable<Unit> RoomObservableCreate(string battleKey)
    {
        //バトル終了

        var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        var resultData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ResultDataContainer>.Instance;

        bool isWin = resultData.BattleResult == GameResultEnum.Win;

        SessionModel session = outGameData.SessionModel;

        Dictionary<string, string> postParams = new Dictionary<string, string>();
        int deckId = outGameData.CurrentDeckId;

        BattleUserDataModel enemyDataModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData;
        string partnerId = outGameData.GetCurrentUserPartnerModel().ModelData.PartnerId;

        postParams.Add("battle_user_id", enemyDataModel.UserId.ToString());
        postParams.Add(BattleKey, battleKey);
        postParams.Add("result", isWin ? "1" : "0");
        postParams.Add("elapsed_turn", resultData.BattleTurn.ToString());
        postParams.Add("reason", ((int)Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ResultDataContainer>.Instance.BattlEndType).ToString());
        postParams.Add("client_battle_log", string.Empty);


        // postParams is fully built before resultData.UnKeepDestory is called.
        resultData.UnKeepDestory();
        // FromCoroutine starts the coroutine on subscription, so nothing is posted until the
        // caller subscribes, and each subscription posts again.
        return Observable.FromCoroutine<Unit>(observar => SendRoomEndAPi(observar, postParams, session));

    }

    /// <summary>
    /// Waits until the post either succeeds or errors, then emits one Unit and completes, so the
    /// caller continues even after a failed post; if neither arrives, WaitUntil keeps waiting.
    /// </summary>
    private IEnumerator SendRoomEndAPi(IObserver<Unit> obserber, Dictionary<string, string> postParams, SessionModel session)
    {
        var jsonApi = Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance;

        bool isComplete = false;
        jsonApi
            .PostRequest<RoomEndResponse>("room/multi_result", postParams, session.GetHeaderData(), null, null)
            .Subscribe(_ =>
            {
                isComplete = true;
            }, _ => isComplete = true);

        yield return new WaitUntil(() => isComplete);

        obserber.OnNext(Unit.Default);
        obserber.OnCompleted();
    }

    /// <summary>
    /// Timers and subscriptions keep running; any key they raise later finds no callback and does
    /// nothing.
    /// </summary>
    public void ClearCallback()
    {
        this.onCallback.Clear();
    }

}
