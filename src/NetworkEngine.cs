/*
 * Relays battle commands between the local game engine, reached through a Communicator, and the
 * other player over Photon RPC. Connect creates the communicator and runs RoomConnectWait, which
 * waits for the second player, closes the room and publishes each side's shuffled deck and profile
 * through player custom properties. It then copies both sides' data into the battle data, starts
 * the outgoing message pump and the incoming subscription, and tells the engine to continue. Each
 * Update reads a local command and decides whether to forward it, sends at most one queued
 * message, and passes received commands to the engine in sequence order, holding turn-bound ones
 * while TurnWait is set. A disconnect watcher sets a flag that ends the game once the receive
 * queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon;
using UniRx;
using System;
using UniRx.Triggers;
using Core.Command.Communication;
using LitJson;
using Newtonsoft.Json;
using LANLEDOR.TransitionSystem;
using Core.Data;
using PhotonRx;
using Revolve.Models;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Utility.Network;

// CommandをUnityの中で行うグローバルなクラス
public class NetworkEngine : PhotonSingleton<NetworkEngine>
{
	/// <summary>
	/// Stays null until Connect runs, which is why Update checks it before reading commands.
	/// </summary>
	private Communicator communicator;
	/// <summary>
	/// One player's data as read back from Photon custom properties: the user id as text and the
	/// deck as the card ids joined with commas.
	/// </summary>
	private class BattlePlayerData
	{
		public string UserId;
		public string Deck;
		public PartnerDataModel PartnerData;
		public string Costume;
		public string UserName;
	}

	/// <summary>
	/// While true, received messages whose wait flag is set are held back; a local "State" Turn or
	/// "SelectWait" command clears it, and forwarding any received command sets it again.
	/// </summary>
	private bool TurnWait = false;

	private bool FirstCommunication = false;

	/// <summary>
	/// Snapshot of one player's counts, attached to some sent commands so the receiver can compare
	/// them with its own state before applying the command.
	/// </summary>
	public class PlayerData
	{
		public GameEngine.ControllerType Player;
		public int Life;
		public int Material;
		public int Deck;
		public int Hand;
		public int Anima;
		public int Gimmick;
	}

	public enum MessageType
	{
		System,
		Command,
		DataMismatch,
	}

	/// <summary>
	/// Envelope carried inside every RPC payload; the player snapshot is nested as a JSON string,
	/// so a receiver parses it separately from the outer dictionary.
	/// </summary>
	public class MessageData
	{
		public MessageType Type;
		public string Message;
		public List<PlayerData> PlayerData;

		public MessageData()
		{
		}
		/// <summary>
		/// Reading "Type" throws if the key is missing, and Enum.Parse throws for a name that is
		/// not a MessageType. "Encrypt" is accepted as text; when it is absent or does not parse as
		/// a bool, the message is read as plain text.
		/// </summary>
		public MessageData(Dictionary<string, object> jsonObject, string password)
		{
			this.Type = (MessageType)System.Enum.Parse(typeof(MessageType), jsonObject["Type"] as string);
			var isEncrypt = false;

			if (jsonObject.ContainsKey("Encrypt")) {
				bool result;
				if (bool.TryParse(jsonObject["Encrypt"] as string, out result)) {
					isEncrypt = result;
				}
			}

			if (isEncrypt) {
				this.Message = Encrypt.DecryptString(jsonObject["Message"] as string, password);
				if (jsonObject.ContainsKey("PlayerData")) {
					var playerData = jsonObject["PlayerData"] as string;
					// ToObject serializes a null list as the text "null", which is not empty and
					// deserializes back to a null list, so a message sent without a snapshot
					// arrives with PlayerData null.
					if (!string.IsNullOrEmpty(playerData)) {
						this.PlayerData = JsonConvert.DeserializeObject<List<PlayerData>>(Encrypt.DecryptString(playerData, password));
					}
				}
			} else {
				this.Message = jsonObject["Message"] as string;
				if (jsonObject.ContainsKey("PlayerData")) {
					var playerData = jsonObject["PlayerData"] as string;
					if (!string.IsNullOrEmpty(playerData)) {
						this.PlayerData = JsonConvert.DeserializeObject<List<PlayerData>>(playerData);
					}
				}
			}
		}

		/// <summary>
		/// Always writes Encrypt as "False", so messages built here take the plain branch of the
		/// parsing constructor.
		/// </summary>
		public Dictionary<string, object> ToObject(string password)
		{
			return new Dictionary<string, object>()
			{
				{ "Type", this.Type.ToString() },
				{ "Encrypt", false.ToString() },
				{ "Message", this.Message },
				{ "PlayerData", JsonConvert.SerializeObject(this.PlayerData) },
			};
		}
	}

	/// <summary>
	/// The unit sent for each forwarded command: the command text, an optional snapshot, whether it
	/// is bound to the turn, and a sequence index; it is serialized with LitJson.
	/// </summary>
	public class SendMessageData
	{
		public string command;
		public List<PlayerData> playerData;
		public bool wait;
		public int Index;

		public SendMessageData()
		{
		}
		public SendMessageData(string com, List<PlayerData> playerdata, bool wait, int index)
		{
			this.command = com;
			this.playerData = playerdata;
			this.wait = wait;
			this.Index = index;
		}
	}

	public class ReceiveMessageData
	{
		public SendMessageData data;
		public ReceiveMessageData(SendMessageData sendMessage)
		{
			this.data = sendMessage;
		}
	}


	/// <summary>
	/// Keyed by controller type, so repeated property updates for the same player overwrite rather
	/// than add entries.
	/// </summary>
	private Dictionary<GameEngine.ControllerType, BattlePlayerData> ConnectUsers = new Dictionary<GameEngine.ControllerType, BattlePlayerData>();
	/// <summary>
	/// Filled by SendCommand and drained by Update, at most one message per frame.
	/// </summary>
	private Queue<SendMessageData> SendMessages = new Queue<SendMessageData>();
	/// <summary>
	/// Filled by ToMessage; Update takes messages out only in consecutive Index order.
	/// </summary>
	private Queue<ReceiveMessageData> ReceiveMessages = new Queue<ReceiveMessageData>();
	/// <summary>
	/// Grows by one entry for each message Update sends.
	/// </summary>
	private List<SendMessageData> SendhistoryData = new List<SendMessageData>();

	void Awake()
	{
		// Keeps Connect's one-time setup from being skipped on a reused component.
		this.isInit = false;
	}

	/// <summary>
	/// True from the moment a message is dequeued until the send observer runs, so only one send is
	/// in progress at a time.
	/// </summary>
	bool sendWait = false;
	bool isInit = false;
	/// <summary>
	/// The received message currently waiting to be handed to the engine, usually because TurnWait
	/// is set; while it is non-null no further message is dequeued.
	/// </summary>
	ReceiveMessageData reciveMessageData;

	[SerializeField]
	private ResultController resultController;
	/// <summary>
	/// Set by the disconnect watchers; Update acts on it only after every received message has been
	/// applied.
	/// </summary>
	private bool disconnectFlag = false;
	private System.IDisposable disconnectCheckDisposable;

	/// <summary>
	/// Runs three stages each frame: handle one local command, send one queued message, and take or
	/// apply one received message.
	/// </summary>
	void Update()
	{
		// The body of Observable.Create runs when it is subscribed, so the command handling
		// happens within this Update call; the subscriber itself does nothing.
		Observable.Create<Unit>(observer =>
		{
			// 1フレームにコマンドを1つだけしか受け取らない仕様のため、1フレームに複数のコマンドの受取は不要
			// The communicator exists only once Connect has run (online battles).
			if (this.communicator != null && this.communicator.HasCommand)
			{
				var command = this.communicator.GetCommand();
				var json = new JSONCommunicateObject();
				json.ConvertFromJson(command);
				// The "PreGimmick" check below compares against this value, read from the data
				// manager's "Game" object.
				var status = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game").GetValue ("BattleGameStatus").ToString();
				switch (json.name)
				{
				// ユーザが操作したコマンドなのでコマンドを送る
				case "Set":
				// Set and PreSet are forwarded only when UIController.CheckUser accepts them as
				// the local user's; they travel without a snapshot but still as turn-bound
				// messages.
				case "PreSet":
					this.TurnWait = true;
					if(Assets.Revolve.Scripts.Battle.View.UIController.Instance.CheckUser(json)) {
						this.SendCommand (command, false, true);
					}
					break;
				case "UseGimmick":
					this.TurnWait = true;
					// Only manual gimmick use is forwarded; the comparison is against the exact
					// text "False", so any other IsAuto value is kept local.
					if(Assets.Revolve.Scripts.Battle.View.UIController.Instance.CheckUser(json) && json.GetValue("IsAuto") == "False") {
						this.SendCommand (command, false, true);
					}
					break;
				case "Attack":
				// These commands carry a player snapshot, so the receiver checks life, card counts
				// and gimmicks before applying them.
				case "SendMaterial":
				case "ForceWin":
				case "Giveup":
				case "SetLockGimmick":
					this.TurnWait = true;
					this.SendCommand (command, true, true);
					break;
				// CancelGimmick is not sent: each side answers the gimmick check itself (GimmickWaitController), as with an
				// automatic UseGimmick; the other's engine would take it at once wherever it stands (counts of another point
				// of the turn, and a stray command that cuts a draw short)
				case "shuffle":
				case "Cancel":
					// During the PreGimmick phase these are kept local; at any other time they are
					// forwarded.
					if(status != "PreGimmick") {
						this.SendCommand (command, false, true);
					}
					break;
				// ユーザが操作したコマンドなのでコマンドを送る
				case "Select":
					if(Assets.Revolve.Scripts.Battle.View.UIController.Instance.CheckUser(json) && status != "PreGimmick") {
						this.SendCommand (command, false, true);
					}
					break;
				// ターン終了のイベントのコマンド
				case "End":
					// When another command is already waiting, nothing is sent: End and the
					// following command are handed back to the communicator in their original
					// order and TurnWait is left unchanged.
					if (this.communicator.HasCommand)
					{
						var command2 = this.communicator.GetCommand();
						this.communicator.Recieve(command);
						this.communicator.Recieve(command2);
					}
					else
					{
						this.TurnWait = true;
						this.SendCommand (command, false, true);
					}
					break;
				// ターンを行うときにLocal・Enemyのそれぞれでアイドル状態になる
				// その最後にアイドル状態でEnemy側のUIController.IsTurnWaitがisTurn待ちのFalseに移行するTurnの信号が
				// Sateコマンドで実行される。最後にStateTurnコマンドを開くため、そこでコマンドを再開する
				case "State":
					// Only a Target/Shuffle state raised by the local user is forwarded.
					if (Assets.Revolve.Scripts.Battle.View.UIController.Instance.CheckUser(json) && json.GetValue ("Name") == "Target" && json.GetValue ("Type") == "Shuffle") {
						this.SendCommand (command, false, true);
					}
					
					// The Turn state is what releases turn-bound received messages.
					if (json.GetValue ("Name") == "Turn") {
						this.TurnWait = false;
						Debug.Log ("TurnWait == false");
					}
					// Tells the peer that setup is finished through a System message rather than a
					// command.
					if (json.GetValue ("Name") == "Setup") {
						this.SendSetupCommand ();
					}
					break;
				case "SelectWait":
					this.TurnWait = false;
					Debug.Log ("TurnWait == false");
					break;
				}
			}
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
			return Disposable.Empty;
		})
		.ObserveOnMainThread()
		.Subscribe(_ =>
		{
		});


		// A new message leaves only when the previous send has been acknowledged through sendWait.
		if (this.sendWait == false && this.SendMessages.Count > 0) {
			var SendMesData = this.SendMessages.Dequeue ();
			this.sendWait = true;
			Observable.Create<Unit>(observer =>
			{
				// The message is recorded before it is emitted.
				this.SendhistoryData.Add(SendMesData);

				var message = new MessageData ();

				message.Type = MessageType.Command;
				message.PlayerData = SendMesData.playerData;
				// The whole SendMessageData, snapshot included, goes into Message; the receiver
				// rebuilds it from Message and ignores the envelope's own PlayerData.
				message.Message = JsonMapper.ToJson(SendMesData);
				// EmitMessage only queues the text; the RPC itself is made by the pump started in
				// RoomConnectWait.
				this.EmitMessage(message);
				SendMesData = null;
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
				return Disposable.Empty;
			})
			.ObserveOnMainThread()
				.Subscribe(_ =>
				{
					this.sendWait = false;
				});
		}

		// TurnWaitの中にしてしまうとTurnがWaitするので、Receive
		if (this.reciveMessageData == null)
		{
			// Enforces sequence order: LastIndex starts at -1, so the first accepted Index is 0.
			// Example: with LastIndex 1 and the queue holding 3 then 2, message 3 goes back to the
			// end, 2 is accepted on the next frame, and 3 after it.
			if (this.ReceiveMessages.Count > 0) {
				this.reciveMessageData = this.ReceiveMessages.Dequeue();
				// A message without data is dropped.
				if (this.reciveMessageData.data == null) {
					this.reciveMessageData = null;
				} else {
					if (this.LastIndex + 1 != this.reciveMessageData.data.Index) {
						this.ReceiveMessages.Enqueue(this.reciveMessageData);
						this.reciveMessageData = null;
					} else {
						this.LastIndex = this.reciveMessageData.data.Index;
						Debug.Log ("Dequeue["+this.reciveMessageData.data.Index+"]:"+this.reciveMessageData.data.command);
					}
				}
			} else {
				// With nothing left to apply and a disconnect flagged before any result, the game
				// ends: still being in the room means the other player left, so this side wins;
				// otherwise it loses.
				if (this.disconnectFlag && SingletonMonoBehaviour<GameEngine>.Instance.GameResult == GameEngine.GameResultEnum.None) {
					var result = PhotonNetwork.inRoom;
					Debug.LogFormat ("RoomStatus:{0}", result);
					var gameResultEnum = result ? GameEngine.GameResultEnum.Win: GameEngine.GameResultEnum.Lose;
					SingletonMonoBehaviour<GameEngine>.Instance.SetGameResult (gameResultEnum);
					SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.Disconnect;
					TransitionSystem.openDialog("Dialog/SingleButtonDialog", "切断されました。");
					// Only the dialog button shows the result and removes this component.
					TransitionSystem.bindDialogPositiveButton(() => {
						this.resultController.Setup (SingletonMonoBehaviour<GameEngine>.Instance.GameReady);
						Destroy(this);
					});
				}
			}
		}

		if (this.reciveMessageData != null)
		{
			// Equivalent to "not turn-bound, or TurnWait is clear": free messages pass at once,
			// turn-bound ones wait for the local Turn state.
			if ((this.reciveMessageData.data.wait && !this.TurnWait) || !this.reciveMessageData.data.wait)
			{
				var recText = this.reciveMessageData.data;
				// The check is skipped for messages without a snapshot and once a result is set.
				if (recText.playerData != null && SingletonMonoBehaviour<GameEngine>.Instance.GameResult == GameEngine.GameResultEnum.None)
				{
					var temp = true;
					var errorlist = new List<string>();
					var bd = this.GetPlayerData();
					// Both lists come from GetPlayerData in PlayerOne, PlayerTwo order, so equal
					// indexes describe the same player. Example: a local Life of 20 against a
					// received 18 adds "Life:20=18".
					for (int playerIndex = 0; playerIndex < 2; playerIndex++)
					{
						var player = bd[playerIndex];
						var rec_player = recText.playerData[playerIndex];

						if (player.Player != rec_player.Player)
						{
							Debug.Log("DataError: Player");
							errorlist.Add(string.Format("ControllerType:{0}={1}", player.Player, rec_player.Player));
							temp = false;
						}
						if (player.Life != rec_player.Life)
						{
							Debug.Log("DataError: Life");
							errorlist.Add(string.Format("Life:{0}={1}", player.Life, rec_player.Life));
							temp = false;
						}
						if (player.Material != rec_player.Material)
						{
							Debug.Log("DataError: Material");
							errorlist.Add(string.Format("Material:{0}={1}", player.Material, rec_player.Material));
							temp = false;
						}
						if (player.Deck != rec_player.Deck)
						{
							Debug.Log("DataError: Deck");
							errorlist.Add(string.Format("Deck:{0}={1}", player.Deck, rec_player.Deck));
							temp = false;
						}
						if (player.Hand != rec_player.Hand)
						{
							Debug.Log("DataError: Hand");
							errorlist.Add(string.Format("Hand:{0}={1}", player.Hand, rec_player.Hand));
							temp = false;
						}
						if (player.Anima != rec_player.Anima)
						{
							Debug.Log("DataError: Anima");
							errorlist.Add(string.Format("Anima:{0}={1}", player.Anima, rec_player.Anima));
							temp = false;
						}
						if (player.Gimmick != rec_player.Gimmick)
						{
							Debug.Log("DataError: Gimmick");
							errorlist.Add(string.Format("Gimmick:{0}={1}", player.Gimmick, rec_player.Gimmick));
							temp = false;
						}
					}
					// On any mismatch the peer is told, the dialog is shown, and the current and
					// all queued received messages are dropped without reaching the engine.
					if (!temp)
					{
						this.DataMismatchError(string.Join("\n", errorlist.ToArray()));
						Debug.LogError(this.reciveMessageData.data.command);
						this.reciveMessageData = null;
						this.ReceiveMessages.Clear();
						return;
					}
				}

				// Set before forwarding so the next turn-bound message waits until the engine
				// reports a new turn.
				this.TurnWait = true;
				Debug.Log ("TurnWait == true");
				Debug.Log (string.Format ("CommunicatorSend {0}", recText.command));
				this.communicator.Send (recText.command);
				this.reciveMessageData = null;
			}
		}
	}

	/// <summary>
	/// Commandの送信を行う
	/// </summary>
	/// <param name="command">Command</param>
	/// <param name="checkData">データ送信するか</param>
	/// <param name="wait">ターン交換を行うか</param>
	private void SendCommand(string command, bool checkData, bool wait)
	{
		this.SendMessages.Enqueue(new SendMessageData(command, checkData ? this.GetPlayerData() : null, wait, this.GetSendIndex()));
	}

	/// <summary>
	/// ユーザIDの照合を行う
	/// </summary>
	/// <param name="command">Command</param>
	/// <returns>処理することが可能ならTrue for JsonCommand.</returns>
	private bool CheckUser(JSONCommunicateObject command)
	{
		var host =	command.GetValue("Host");
		return SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(host);
	}

	/// <summary>
	/// ユーザのターンであることを教えるメソッド
	/// </summary>
	private void SendTurnCommand()
	{
		var message = new MessageData();
		message.Type = MessageType.System;
		message.PlayerData = null;
		message.Message = "Turn";
		this.EmitMessage(message);
	}

	/// <summary>
	/// セットアップ完了を教えるメソッド
	/// </summary>
	private void SendSetupCommand()
	{
		var message = new MessageData();
		message.Type = MessageType.System;
		message.PlayerData = null;
		message.Message = "Setup";
		this.EmitMessage(message);
	}

	/// <summary>
	/// ユーザ間のデータ不整合を教えるメソッド
	/// </summary>
	private void DataMismatchError(string errorType)
	{
		var message = new MessageData();
		message.Type = MessageType.DataMismatch;
		message.PlayerData = null;
		message.Message = errorType;
		this.EmitMessage(message);
		this.ShowDataMismatch(errorType);
	}

	/// <summary>
	/// ユーザ間のデータ不整合を表示するメソッド
	/// </summary>
	private void ShowDataMismatch(string errorType)
	{
		if (SingletonMonoBehaviour<GameEngine>.Instance.GameResult != GameEngine.GameResultEnum.None)
		{
			return;
		}
		TransitionSystem.closeDialog(false);
		Debug.LogError("[Data Mismatch] " + errorType);
		TransitionSystem.openDialog("Dialog/SingleButtonDialog", "エラーが発生しました。");
		TransitionSystem.bindDialogPositiveButton(() => {
			SingletonMonoBehaviour<GameEngine>.Instance.SetGameResult (GameEngine.GameResultEnum.Lose);
			SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.DataMissMatch;
			this.resultController.Setup (false);
		});
	}

	/// <summary>
	/// プレイヤーデータを取得するメソッド
	/// </summary>
	private List<PlayerData> GetPlayerData()
	{
		var controllerType = new List<PlayerData>();
		for (var playerIndex = 0; playerIndex < 2; playerIndex++)
		{
			var playerData = new PlayerData();

			var user = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("" + ((GameEngine.ControllerType)playerIndex).ToString());
			playerData.Player = (GameEngine.ControllerType)playerIndex;
			playerData.Life = user.GetValue("Life").ValueToInteger();
			playerData.Material = user.GetObject("Grave").ObjectCount;
			playerData.Deck = user.GetObject("Library").ObjectCount;
			playerData.Hand = user.GetObject("Hand").ObjectCount;
			playerData.Anima = user.GetObject("Anima").ObjectCount;
			playerData.Gimmick = user.GetObject("Gimmick").ObjectCount;
			controllerType.Add(playerData);
		}
		return controllerType;

	}

	/// <summary>
	/// メッセージを受けた時の処理
	/// </summary>
	private void ToMessage(UserMessage message)
	{
		if (message.message.Type == MessageType.DataMismatch) {
			this.ShowDataMismatch(message.message.Message);
			this.ReceiveMessages.Clear ();
			return;
		}
		// The sender name is the Photon nickname written by EmitMessage; it is compared with the
		// text of the local controller type, so only a message whose nickname matches that text is
		// skipped.
		if (message.name != $"{SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine")}")
		{
			if (message.message.Type == MessageType.Command) {
				// The command is rebuilt from the Message text with LitJson, matching how Update
				// serialized it.
				var data = new ReceiveMessageData(JsonMapper.ToObject<SendMessageData>(message.message.Message));
				this.ReceiveMessages.Enqueue (data);
				Debug.Log ("Enqueue["+data.data.Index+"]:"+data.data.command);
			}

			if (message.message.Type == MessageType.System)
			{
				if (message.message.Message == "Setup") {
					this.FirstCommunication = true;
				}
			}
		}
	}

	/// <summary>
	/// メッセージを送る
	/// </summary>
	public void EmitMessage(MessageData message)
	{
		Dictionary<string, object> emitMessage = message.ToObject(string.Empty);
		string result = JsonConvert.SerializeObject(emitMessage, Formatting.None);
		Dictionary<string, object> send = new Dictionary<string, object>()
		{
			{ "message", result },
			{ "name", string.Format("{0}", PhotonNetwork.player.NickName) },
		};
		string data = JsonConvert.SerializeObject(send, Formatting.None);
		if (this.messageQueue == null) {
			this.messageQueue = new Queue<string> ();
		}
		this.messageQueue.Enqueue(data);
	}

	/// <summary>
	/// Photon通信の開始
	/// </summary>
	public void Connect()
	{
		if (!this.isInit) {
			this.communicator = Communicator.CreateLocalCommunicator();
			this.communicator.Connect("UI-Engine");

			Observable.FromCoroutine<string>(observer => this.RoomConnectWait(observer))
				.Timeout(System.TimeSpan.FromSeconds(60))
				.TakeUntilDestroy(this.gameObject)
				.Subscribe(x => { Debug.Log(x); },
					ex =>
						{
							TransitionSystem.closeDialog(false);
						var errorMessage = "エラーが発生しました。";
						if (ex != null) {
							errorMessage = string.Format("エラーが発生しました。\n[{0}]", ex.Message);
						}
							TransitionSystem.openDialog("Dialog/SingleButtonDialog", errorMessage);
							TransitionSystem.bindDialogPositiveButton(() => {
								SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.Disconnect;
								SingletonMonoBehaviour<GameEngine>.Instance.SetGameResult (GameEngine.GameResultEnum.Lose);
								this.resultController.Setup (true);
								Destroy(this);
							});
						}, () => { Debug.Log("Complete"); });
			this.isInit = true;
		}
	}

	/// <summary>
	/// Reports each step's name to the observer. The order matters: stale properties are cleared
	/// before new ones are set, and the message pump starts only after both players' data is
	/// stored.
	/// </summary>
	IEnumerator RoomConnectWait(IObserver<string> observer)
	{

		/*
			1. プレイヤーの接続	[Local, remote] => [Local, remote]

			2. カスタムプロパティを削除	[Local, remote] => [Local, remote]	// 古い値を破棄
			3. プレイヤー待ち	[Local, remote] => [Local, remote]

			4. ルームを閉じる	[Local, remote] => [Local]
			5. readyを送る	[Local] => [Local, remote]

			6. カスタムプロパティをセット	[Local] => [Local]
			7. Propertyの更新を検知	[Local] => [Local, remote]
		*/
		PhotonNetwork.isMessageQueueRunning = true;

		observer.OnNext("isMessageQueueRunning");


		// カスタムプロパティを削除
		if (PhotonNetwork.player != null) {
			// Clearing first keeps values from an earlier match from being read as this match's
			// data.
			var customProperties = PhotonNetwork.player.CustomProperties;
			customProperties.Clear();
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
		observer.OnNext("Propertyデータを削除");


		// ルーム情報取得
		var room = PhotonNetwork.room;

		observer.OnNext("WaitPlayer");

		// プレイヤー待ち
		if (room.PlayerCount < room.MaxPlayers)
		{
			PhotonPlayer _remote = null;
			yield return this.OnPhotonPlayerConnectedAsObservable().FirstOrDefault().StartAsCoroutine(x => _remote = x);
		}

		// ルーム入室
		if (PhotonNetwork.player.IsMasterClient)
		{
			// The master client closes the room so no one else can join.
			PhotonNetwork.room.IsOpen = false;
		}

		observer.OnNext("CloseRoom");
		

		// Replaces any previous watcher; Amb keeps whichever of the local disconnect and the other
		// player leaving fires first, and Take(1) flags only that first event.
		this.disconnectCheckDisposable?.Dispose();
		this.disconnectCheckDisposable = this.OnDisconnectedFromPhotonAsObservable()
			.Amb(this.OnPhotonPlayerDisconnectedAsObservable().Select(_ => Unit.Default))
			.TakeUntilDestroy(this.gameObject)
			.Take(1)
			.Subscribe(__ =>
			{
				this.disconnectFlag = true;
			});

		var self = this;

		// ready送信 -> プロパティセット
		observer.OnNext("SendReady");

		// Messageを受け取る
		var receiveMessageAsObservable = self.OnMessageAsObservable();

		// データ
		var battlePlayerData = new string[] { };

		var battleUserData = default(BattleUserDataModel);
		var battlePartnerData = default(PartnerDataModel);

		// Hostがカードをシャッフルしてデータを送信
		switch (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller)
		{
		case GameEngine.ControllerType.PlayerOne:
				battlePlayerData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserDeckCardList.Select(x => x.ToCommonCardData().Id).ToArray();
			if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData != null)
			{
				battleUserData = new BattleUserDataModel
				{
					UserId = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserId,
					PartnerCostumeId = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.PartnerCostumeId,
					UserName = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserName,
				};
				battlePartnerData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.PartnerData;
			}
			else
			{
				battleUserData = new BattleUserDataModel
				{
					UserId = 1,
					PartnerCostumeId = "001",
				};
			}
			break;
		case GameEngine.ControllerType.PlayerTwo:
				battlePlayerData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyDeckCardList.Select(x => x.ToCommonCardData().Id).ToArray();
			if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData != null)
			{
				battleUserData = new BattleUserDataModel
				{
					UserId = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData.UserId,
					PartnerCostumeId = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData.PartnerCostumeId,
					UserName = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData.UserName,
				};
				battlePartnerData = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyPartnerData;
			}
			else
			{
				battleUserData = new BattleUserDataModel
				{
					UserId = 2,
					PartnerCostumeId = "001",
				};
			}
			break;
		}

		// シャッフル
		var mixer = new Core.Utility.ArrayMixer<string>(battlePlayerData);
			mixer.Mix();

		// カスタムプロパティを送信
		var customProperties2 = PhotonNetwork.player.CustomProperties;
		// PlayerId holds the controller type's name, which setPlayerPrivatedata parses back with
		// Enum.Parse.
		customProperties2["PlayerId"] = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.Controller.ToString();
		customProperties2["Uid"] = battleUserData.UserId;
		customProperties2["Costume"] = battleUserData.PartnerCostumeId;
		customProperties2["UserName"] = battleUserData.UserName;
			customProperties2["Deck"] = string.Join(",", mixer.ToArray());
		if (battlePartnerData != null)
		{
			customProperties2["PartnerDataModel"] = JsonConvert.SerializeObject(battlePartnerData);
		}
		PhotonNetwork.player.SetCustomProperties(customProperties2);

		observer.OnNext("SetCustomProperties");

		// プロパティ共有のチェック
		System.Action setPlayerPrivatedata = () =>
		{
			var useTarget = PhotonNetwork.playerList.Select(x => x.CustomProperties).Where(x =>
			{
				return x.ContainsKey("PlayerId") && x.ContainsKey("Uid") && x.ContainsKey("Deck");
			}).ToList();

			foreach (var usetarget in useTarget)
			{
				var type = (GameEngine.ControllerType)System.Enum.Parse(typeof(GameEngine.ControllerType), (string)usetarget["PlayerId"]);
				var userID = (int)usetarget["Uid"];
				var deck = usetarget["Deck"] as string;
				var partnerDataJson = usetarget["PartnerDataModel"] as string;
				var costume = usetarget["Costume"] as string;
				var userName = usetarget["UserName"] as string;

				var PartnerData = default(PartnerDataModel);

				if (!string.IsNullOrEmpty(partnerDataJson))
				{
					PartnerData = JsonConvert.DeserializeObject<PartnerDataModel>(partnerDataJson);
				}

				var battleUserData1 = new BattlePlayerData
				{
					UserId = userID.ToString(),
					Deck = deck,
					PartnerData = PartnerData,
					Costume = costume,
					UserName = userName,
				};
				if (self.ConnectUsers.ContainsKey(type))
				{
					self.ConnectUsers[type] = battleUserData1;
				}
				else
				{
					self.ConnectUsers.Add(type, battleUserData1);
				}
			}
		};
		// Subscribing before the direct call below catches both properties already present and
		// ones that arrive later.
		var propertiesChangedDisposable = self.OnPhotonPlayerPropertiesChangedAsObservable()
					  .TakeUntilDisable(self)
					  .Subscribe(_ =>
					  {
						  setPlayerPrivatedata();
					  })
					  .AddTo(self);
		setPlayerPrivatedata();


		// Wait all player set data
		while (self.ConnectUsers.Count(x => !string.IsNullOrEmpty(x.Value.UserId)) < 2)
		{
			yield return null;
		}

		// プロパティ共有のチェック停止
		propertiesChangedDisposable.Dispose();

		observer.OnNext("SetUserDatas");
		foreach (var playerd in self.ConnectUsers)
		{
			// Uid was published as an int and kept here as text, so parsing it back restores the
			// same number.
			var Uid = int.Parse(playerd.Value.UserId);
			var deck = playerd.Value.Deck.Split(',');
			var partner = playerd.Value.PartnerData;
			var costumeId = playerd.Value.Costume;
			var userName = playerd.Value.UserName;

			var deckCards = new List<CardModel>();
			foreach (var card in deck)
			{
				var cm = new CardModel();
				cm.Select(card);
				deckCards.Add(cm);
			}

			// Slots are filled by controller type, not by local side, so both clients write
			// PlayerOne into the User fields and PlayerTwo into the Enemy fields.
			switch (playerd.Key)
			{
			case GameEngine.ControllerType.PlayerOne:
				{
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetUserDeckCardList(deckCards);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetUserData(Uid);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetPartnerData(partner);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.PartnerCostumeId = costumeId;
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.UserData.UserName = userName;
				}
				break;
			case GameEngine.ControllerType.PlayerTwo:
				{
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetEnemyDeckCardList(deckCards);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetEnemyData(Uid);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SetEnemyPartnerData(partner);
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData.PartnerCostumeId = costumeId;
					SingletonMonoBehaviour<GameEngine>.Instance.BattleData.EnemyData.UserName = userName;
				}
				break;
			}
		}

		// 送られてきたMessageの処理
		if (this.messageQueue == null) {
			this.messageQueue = new Queue<string>();
		} else {
			this.messageQueue.Clear();
		}

		// Sends one queued string per frame to the other clients only.
		self.UpdateAsObservable()
			.Where(_ => self.messageQueue.Count > 0)
			.Select(_ => self.messageQueue.Dequeue())
			.TakeUntilDisable(self)
			.Subscribe(x =>
			{
				Debug.Log("Send:" + x);
				self.photonView.RPC("ReceiveRPC", PhotonTargets.Others, new object[] { x });
			});
		// Each payload's inner message is parsed into MessageData and handled on the main thread
		// by ToMessage.
		receiveMessageAsObservable
			.Select(x =>
			{
				var res = new UserMessage();
				res.name = x["name"] as string;
				var message = x["message"] as string;
				res.message = new MessageData(JsonConvert.DeserializeObject<Dictionary<string, object>>(message), string.Empty);
				return res;
			})
			.ObserveOnMainThread()
			.TakeUntilDisable(self)
			.Subscribe(x =>
			{
				self.ToMessage(x);
			});


		// The Continue command lets the engine start the battle; TurnWait is set so the first
		// turn-bound message waits for a Turn state.
		var json = new JSONCommunicateObject();
		json.SetName("Continue");
		self.communicator.Send (json.ConvertToJson());

		// unknown loop freeze
		self.TurnWait = true;
		self.FirstCommunication = true;

		observer.OnNext("GameStart");

		observer.OnCompleted();
	}


	/// <summary>
	/// Receives the message as observable.
	/// </summary>
	/// <returns>The message as observable.</returns>
	IObservable<Dictionary<string, object>> OnMessageAsObservable()
	{
		if (this.messageSubjet == null)
		{
			this.messageSubjet = new Subject<Dictionary<string, object>>();
		}
		return this.messageSubjet.AsObservable();
	}

	/// <summary>
	/// Receives the RP.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	[PunRPC]
	void ReceiveRPC(string data, PhotonMessageInfo info)
	{
		Debug.Log("ReceiveRPC:" + data);
		if (this.messageSubjet != null)
		{
			this.messageSubjet.OnNext(JsonConvert.DeserializeObject<Dictionary<string, object>>(data));
		}
	}

	/// <summary>
	/// Sends the emotion RP.
	/// </summary>
	/// <param name="player"></param>
	/// <param name="sendId"></param>
	public void SendEmotionRPC(string player, int sendId)
	{
		Dictionary<string, object> message = new Dictionary<string, object>()
		{
			{ "Player", player },
			{ "SendId", sendId.ToString() },
		};
		var data = JsonConvert.SerializeObject(message, Formatting.None);
		this.photonView.RPC("EmotionRpc", PhotonTargets.All, new object[] { data });
	}

	/// <summary>
	/// Sends the battle result.
	/// </summary>
	/// <param name="gameResultEnum"></param>
	public void SendBattleResult(GameEngine.GameResultEnum gameResultEnum)
	{
		Dictionary<string, object> message = new Dictionary<string, object>()
		{
			{ "BattleResult", gameResultEnum.ToString() },
		};
		var data = JsonConvert.SerializeObject(message, Formatting.None);
		this.photonView.RPC("BattleResultRpc", PhotonTargets.All, new object[] { data });
	}

	/// <summary>
	/// Receives the RP.
	/// </summary>
	/// <param name="data"></param>
	/// <param name="info"></param>
	[PunRPC]
	void EmotionRpc(string data, PhotonMessageInfo info)
	{
		Debug.Log("EmotionRpc:" + data);
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
		var player = json["Player"] as string;
		var sendId = json["SendId"] as string;
		int id;
		if (int.TryParse(sendId, out id))
		{
			Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendEmotion(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(player), id);
		}
	}

	/// <summary>
	/// Receives the RP.
	/// </summary>
	/// <param name="data"></param>
	/// <param name="info"></param>
	[PunRPC]
	void BattleResultRpc(string data, PhotonMessageInfo info)
	{
		Debug.Log("BattleResultRpc:" + data);
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
		// 終了発言した場合は切断表示抑止チェックを行う
		this.disconnectCheckDisposable?.Dispose();
		this.disconnectCheckDisposable = null;
		this.OnDisconnectedFromPhotonAsObservable()
			.Take(1)
			.TakeUntilDestroy(this.gameObject)
			.Subscribe(_ =>
			{
				this.disconnectFlag = true;
			});
	}

	/// <summary>
	/// Sends the giveup.
	/// </summary>
	/// <param name="player"></param>
	public void SendGiveup(string player)
	{
		Dictionary<string, object> message = new Dictionary<string, object>()
		{
			{ "Player", player },
		};
		var data = JsonConvert.SerializeObject(message, Formatting.None);
		this.photonView.RPC("UserGiveup", PhotonTargets.All, new object[] { data });
	}

	/// <summary>
	/// Receives the RP.
	/// </summary>
	/// <param name="data"></param>
	/// <param name="info"></param>
	[PunRPC]
	void UserGiveup(string data, PhotonMessageInfo info)
	{
		Debug.Log("UserGiveup:" + data);
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
		var player = json["Player"] as string;
		if (string.IsNullOrEmpty(SingletonMonoBehaviour<GameEngine>.Instance.GiveupControllerType)) {
			SingletonMonoBehaviour<GameEngine>.Instance.GiveupControllerType = player;
			if (Assets.Revolve.Scripts.Battle.View.UIController.Instance.IsTurnWait) {
				Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue ();
			}
		} else {
			Debug.LogFormat ("GiveupError: Now {0} {1}", SingletonMonoBehaviour<GameEngine>.Instance.GiveupControllerType, player);
		}
	}

	/// <summary>
	/// Destroying the component also triggers OnDisable, which leaves the room and disconnects.
	/// </summary>
	public void Destory()
	{
		Destroy(this);
	}

	/// <summary>
	/// sendIndex starting at 0 and LastIndex starting at -1 let the first message match the
	/// receiver's expected next index.
	/// </summary>
	private int sendIndex = 0;
	private int LastIndex = -1;

	private int GetSendIndex()
	{
		// Post-increment: the first call returns 0, and the counter is never reset.
		return this.sendIndex++;
	}


	// 別にdestroyしなくていい
	void OnDisable()
	{
		if (PhotonNetwork.player != null) {
			var customProperties = PhotonNetwork.player.CustomProperties;
			customProperties.Clear();
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
		if (PhotonNetwork.room != null) {
			PhotonNetwork.LeaveRoom();
		}
		// フレンドリスト並べている最中などのケースも考慮してLeaveLobbyする
		if (PhotonNetwork.lobby != null) {
			PhotonNetwork.LeaveLobby();
		}
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
			PhotonNetwork.Disconnect();
		}
		if (this.messageQueue != null) {
			this.messageQueue.Clear ();
			this.messageQueue = null;
		}
	}

	/// <summary>
	/// Gets the photon view.
	/// </summary>
	/// <value>The photon view.</value>
	public PhotonView photonView
	{
		get
		{
			if (this._photonView == null)
			{
				this._photonView = GetComponent<PhotonView>() ? GetComponent<PhotonView>() : gameObject.AddComponent<PhotonView>();
			}

			if (this._photonView.ObservedComponents == null)
			{
				this._photonView.ObservedComponents = new List<Component>();
			}

			if (!this._photonView.ObservedComponents.Exists(x => x == this))
			{
				this._photonView.ObservedComponents.Add(this);
			}

			return this._photonView;
		}
	}
	private PhotonView _photonView = null;

	private Subject<Dictionary<string, object>> messageSubjet;
	private Queue<string> messageQueue = new Queue<string>();

	/// <summary>
	/// Has an empty body; no state passes through the observed stream.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}

	/// <summary>
	/// One decoded incoming message together with its sender's name.
	/// </summary>
	public struct UserMessage
	{
		public string name;
		public NetworkEngine.MessageData message;
	}
}
