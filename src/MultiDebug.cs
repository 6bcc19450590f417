/*
 * A debug launcher screen lets the user pick a controller side, a battle mode and a room id, then
 * builds battle data and moves to the battle scene. Start binds the dropdowns and the input field
 * to the serialized fields in both directions by polling every frame. Next fills a new
 * BattleDataContainer with decks and life points and pushes this scene's name onto
 * OutGameDataContainer. It then either changes scene at once or first connects to Photon and joins
 * a room through RoomConnectWait. If that fails, a dialog releases both containers and reloads
 * this scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using PhotonRx;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using System;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class MultiDebug : MonoBehaviour
{
	[SerializeField]
	 GameEngine.ControllerType Controller;

	[SerializeField]
	 BattleDataContainer.BattleModeEnum BattleMode;

	[SerializeField]
	 Dropdown _controller;

	[SerializeField]
	 Dropdown _battleMode;

	[SerializeField]
	 InputField _battleNodeRoomId;

	[SerializeField]
	 Button _nextButton;

	[SerializeField] string BattleNodeRoomId = "Sample";

	/// <summary>
	/// Set once by Next and never cleared here, so a second launch needs the scene reload.
	/// </summary>
	private bool IsMove;

	private void Start()
	{
		// Any GameEngine left from an earlier scene is released from its keep flag and destroyed
		// before this screen is set up.
		if (SingletonMonoBehaviour<GameEngine>.Instance != null) {
	        SingletonMonoBehaviour<GameEngine>.Instance.UnKeepDestory();
	        Destroy(SingletonMonoBehaviour<GameEngine>.Instance.gameObject);
		}
		// Option order must match the enum's integer values, because the selected index is cast
		// straight to ControllerType.
		this.SetupTexts(this._controller, new [] {
			GameEngine.ControllerType.PlayerOne.ToString(),
			GameEngine.ControllerType.PlayerTwo.ToString(),
		});
		this.SelectIndex(this._controller, (int) this.Controller);
		// Polls the dropdown every frame, and DistinctUntilChanged writes to the field only when
		// the selection changes.
		this.UpdateAsObservable()
			.Select(_ => this._controller.value)
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this.Controller = (GameEngine.ControllerType) x)
			.AddTo(this);

		// GetNames lists names in declaration order, so the index cast below assumes the enum
		// values run 0, 1, 2 and so on without gaps.
		this.SetupTexts(this._battleMode, System.Enum.GetNames(typeof(BattleDataContainer.BattleModeEnum)));
		this.SelectIndex(this._battleMode, (int) this.BattleMode);
		this.UpdateAsObservable()
			.Select(_ => this._battleMode.value)
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this.BattleMode = (BattleDataContainer.BattleModeEnum) x)
			.AddTo(this);

		this._battleNodeRoomId.text = this.BattleNodeRoomId;
		// The handler reads the field's text rather than x; both hold the same value.
		this._battleNodeRoomId.OnValueChangedAsObservable()
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this.BattleNodeRoomId = this._battleNodeRoomId.text)
			.AddTo(this);

		// This and the next two streams push field changes, such as Inspector edits, back into the
		// UI. DistinctUntilChanged on both sides stops the two-way binding from looping.
		this.UpdateAsObservable()
			.Select(_ => this.Controller)
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this.SelectIndex(this._controller, (int) this.Controller))
			.AddTo(this);

		this.UpdateAsObservable()
			.Select(_ => this.BattleMode)
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this.SelectIndex(this._battleMode, (int) this.BattleMode))
			.AddTo(this);

		this.UpdateAsObservable()
			.Select(_ => this.BattleNodeRoomId)
			.DistinctUntilChanged()
			.TakeUntilDisable(this)
			.Subscribe(x => this._battleNodeRoomId.text = this.BattleNodeRoomId)
			.AddTo(this);

		// Where plus Take(1) means only the first click that gets through calls Next.
		this._nextButton.OnClickAsObservable()
			.Where(_ => !IsMove)
	        .Take(1)
			.TakeUntilDisable(this)
			.Subscribe(_ => this.Next())
			.AddTo(this);
	}

	private void Next()
	{
		if (IsMove) {
			return;
		}
		IsMove = true;
		this._battleNodeRoomId.interactable = false;
		this._nextButton.interactable = false;
		// Used only by the random-deck branch.
		var cards = CardModel.GetAllModel(false);
		var nameObject = new GameObject("BattleDataContainer");
		var battleDataContenaer = nameObject.AddComponent<BattleDataContainer>();
		// Tutorial decks are fixed lists of 20 ids each, with the player forced to PlayerTwo and
		// 2000 life each.
		if (this.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial) {
			battleDataContenaer.Controller = GameEngine.ControllerType.PlayerTwo;

			var userCardList = new List<string> {
				"card_400001","card_400002","card_400003","card_400004","card_400005","card_400006","card_400007","card_400008","card_400009","card_400010","card_400011","card_400012","card_400013","card_400014","card_400015","card_400016","card_400017","card_400018","card_400019","card_400020"
			};
			var userDeckCardModelList = new List<CardModel>();
			foreach(var card in userCardList)
			{
				var cardModel = new CardModel();
				cardModel.Select(card.ToString());
				userDeckCardModelList.Add(cardModel);
			}
			battleDataContenaer.SetUserDeckCardList(userDeckCardModelList.ToList());


			var enemyCardList = new List<string>
			{
			"card_400101","card_400102","card_400103","card_400104","card_400105","card_400106","card_400107","card_400108","card_400109","card_400110","card_400111","card_400112","card_400113","card_400114","card_400115","card_400116","card_400117","card_400118","card_400119","card_400120",
			};
			var enemyDeckCardModelList = new List<CardModel>();
			foreach(var card in enemyCardList)
			{
				var cardModel = new CardModel();
				cardModel.Select(card.ToString());
				enemyDeckCardModelList.Add(cardModel);
			}
			battleDataContenaer.SetEnemyDeckCardList(enemyDeckCardModelList.ToList());


			battleDataContenaer.EnemyLifePoint = 2000;
			battleDataContenaer.PlayerLifePoint = 2000;

			var fieldData = new BattleFieldDataModel { Bgm = Assets.CRISoundPlayer.BgmTypeEnum.BGM_04.ToString(), Bg = "bg_011" };
			battleDataContenaer.SetBattleFieldData(fieldData);
		}
		else {
			List<string> deck = new List<string>();

			// The index i doubles as the card level and levels[i] as the pick count. Level 0 gets
			// 7 picks, level 1 gets 6, level 2 gets 4 and level 3 gets 3, which is at most 20.
			int[] levels = { 7, 6, 4, 3 };
			for (var i = 0; i < levels.Length; i++) {
				var level = i;
				var lvCards = cards.Where(x => x.ModelData.Level == level).ToList();
				if (lvCards.Count <= 0) {
					continue;
				}
				var maxCount = levels[i];
				for (var l = 0; l < maxCount; l++) {
					// Up to 100 random draws per pick, rejecting ids already in the deck three
					// times. For example, a level with one card yields 3 copies, and its 4th pick
					// gives up with no card added.
					for (var c = 0; c < 100; c++) {
						var id = lvCards[UnityEngine.Random.Range(0, lvCards.Count)].ModelData.CardId;
						if (deck.Count(y => y == id) >= 3) {
							continue;
						}
						deck.Add(id);
						break;
					}
				}
			}
			// Tops the deck up to 20 with the first cards in list order, without the three-copy
			// limit. This reads cards[i], so a short list can run out.
			for (var i = 0; i < 20; i++) {
				if (deck.Count >= 20) {
					break;
				}
				var id = cards[i].ModelData.CardId;
				deck.Add(id);
			}
			var userCards = new List<CardModel>();
			foreach (var card in deck) {
				var cardModel = new CardModel();
				cardModel.Select(card.ToString());
				userCards.Add(cardModel);
			}
			// Both decks come from one array. The enemy list is read after a second Mix call.
			var array1 = new ArrayMixer<CardModel>(userCards.ToArray());
			array1.Mix();
			battleDataContenaer.SetUserDeckCardList(array1.ToList());
			array1.Mix();
			battleDataContenaer.SetEnemyDeckCardList(array1.ToList());

			battleDataContenaer.Controller = this.Controller;

			battleDataContenaer.PlayerLifePoint = 8000;
			battleDataContenaer.EnemyLifePoint = 8000;
		}

		var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
		if (outGameData == null)
		{
			var outGameDataObject = new GameObject("OutGameDataContainer");
			outGameData = outGameDataObject.AddComponent<OutGameDataContainer>();
		}
		// Records MultiDebug on the container before moving to the battle scene.
		outGameData.PushNextSceneNameEnum(SceneNameEnum.MultiDebug);

		battleDataContenaer.BattleMode = this.BattleMode;
		// Both containers are marked to be kept; the error path undoes this before reloading.
		outGameData.KeepDestory();
		battleDataContenaer.KeepDestory();

		// The default mode and Tutorial skip networking and go straight to battle.
		if (this.BattleMode == default(BattleDataContainer.BattleModeEnum) || this.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial)
		{
			NextScene();
		}
		else
		{
			// Progress strings from the coroutine are only logged. Completion starts the battle,
			// and an error shows a dialog.
			Observable.FromCoroutine<string>(observer => this.RoomConnectWait(observer, this.BattleNodeRoomId))
				.Subscribe(
					x => {
						Debug.Log(x);
					}
					, (System.Exception ex) =>
					{
						TransitionSystem.closeDialog(false);

						var message = "エラーが発生しました。";
						if (ex != null)
						{
							// Appends the exception message on a second line when one is present.
							message = string.Format("エラーが発生しました。\n[{0}]", ex.Message);
						}
						TransitionSystem.openDialog("Dialog/SingleButtonDialog", message, false);
						// Confirming the dialog releases the kept containers and reloads this
						// screen to retry.
						TransitionSystem.bindDialogPositiveButton(() =>
						{
							battleDataContenaer.UnKeepDestory();
							outGameData.UnKeepDestory();
							ReloadScene();
						}, false);
					}
					, () =>
					{
						Debug.Log("Complete");
						NextScene();
					}
				);
		}
	}

	private void NextScene()
	{
		var sceneConfig = new SceneTransitionConfig
		{
			SceneName = SceneNameEnum.Battle.ToString(),
			inTransitionType = TransitionType.BlackFade,
			outTransitionType = TransitionType.BlackFade,
			waitTransitionType = TransitionWaitType.None,
			PreLoadSceneFunc = null,
			EndLoadSceneFunc = null,
			LoadingWait = true,
			Interval = 0.3f,
			AsyncLoad = true,
		};
		FadeSceneTransition.Instance.ChangeScene(sceneConfig);
	}

	/// <summary>
	/// Unlike NextScene, this loads synchronously with no loading wait.
	/// </summary>
	private void ReloadScene()
	{
		var sceneConfig = new SceneTransitionConfig
		{
			SceneName = "MultiDebug",
			inTransitionType = TransitionType.BlackFade,
			outTransitionType = TransitionType.BlackFade,
			waitTransitionType = TransitionWaitType.None,
			PreLoadSceneFunc = null,
			EndLoadSceneFunc = null,
			LoadingWait = false,
			Interval = 0.3f,
			AsyncLoad = false,
		};
		FadeSceneTransition.Instance.ChangeScene(sceneConfig);
	}

	public void SetupTexts(Dropdown dropdown, string[] text)
	{
		dropdown.ClearOptions();
		var typeList = text
			.Select(s => new Dropdown.OptionData {
				image = null,
				text = s,
			})
			.ToList();
		dropdown.AddOptions(typeList);
	}

	public void SelectIndex(Dropdown dropdown, int index) {
       dropdown.value = index;
	}

	/// <summary>
	/// Opens a connecting dialog without buttons, disconnects if needed, joins the lobby and then
	/// joins or creates the named room. Each failure ends with OnError and success ends with
	/// OnCompleted.
	/// </summary>
	IEnumerator RoomConnectWait(IObserver<string> observer, string roomName) {
        TransitionSystem.closeDialog(false);
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "接続中", false);

		observer.OnNext("Ready...");
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			PhotonNetwork.Disconnect();
		}
		observer.OnNext("ConnectToServer...");
		PhotonNetwork.autoJoinLobby = true;
		// The listener is connected before ConnectUsingSettings so a fast callback is not missed.
		var loginStream = this.CreateConnectLobbyObservable();
		loginStream.Connect();
		PhotonNetwork.ConnectUsingSettings("0.1");
		object result = null;
		// Errors are ignored here. result becomes Unit on lobby join or a DisconnectCause on
		// failure.
		yield return loginStream.StartAsCoroutine(x => result = x, ex => { });
		if (result is DisconnectCause)
		{
			observer.OnNext(((DisconnectCause)result).ToString());
			observer.OnNext("ConnectionFailed");
			observer.OnError(new System.Exception("ConnectionFailed"));
			yield break;
		}
		observer.OnNext("ConnectSuccess");
		var isJoined = false;
		var joinRandomRoomStream = this.CreateJoinRoomObservable();
		joinRandomRoomStream.Connect();
		observer.OnNext("JoinRoom...");
		// Rooms hold at most 2 players, so a third client using the same id fails to join.
		PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions{ MaxPlayers = 2 }, null);
		// FirstOrDefault yields false if the stream ends with no event, which counts as a failed
		// join.
		yield return joinRandomRoomStream.StartAsCoroutine(x => isJoined = x);
		if (!isJoined)
		{
			observer.OnNext("JoinRoomFailed");
			observer.OnError(new System.Exception("JoinRoomFailed"));
			yield break;
		}
		observer.OnCompleted();
    }

	/// <summary>
	/// Takes the first of joined-lobby or failed-to-connect. PublishLast replays that single value
	/// to a subscriber that arrives later.
	/// </summary>
	private IConnectableObservable<object> CreateConnectLobbyObservable() {
		return this.OnJoinedLobbyAsObservable()
			.Cast<Unit, object>()
			.Merge(
				this.OnFailedToConnectToPhotonAsObservable()
	                .Cast<DisconnectCause, object>()
	        )
			.FirstOrDefault()
			.PublishLast();
	}

	/// <summary>
	/// Any of the three failure callbacks maps to false and a joined room maps to true; only the
	/// first event counts.
	/// </summary>
	private IConnectableObservable<bool> CreateJoinRoomObservable() {
		return this.OnPhotonCreateRoomFailedAsObservable().Select(_ => false)
			.Merge(
	            this.OnPhotonRandomJoinFailedAsObservable().Select(_ => false),
	            this.OnPhotonJoinRoomFailedAsObservable().Select(_ => false),
	            this.OnJoinedRoomAsObservable().Select(_ => true)
	        )
			.FirstOrDefault()
			.PublishLast();
	}
}
