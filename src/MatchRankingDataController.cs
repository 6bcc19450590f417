/*
 * Runs the rank match window. On enable it reads the active rank match schedule, then the player's
 * rank points and current rank, from OutGameDataContainer, and fills in the rank name, the
 * progress bar, the win counters and the profile card. If no schedule exists, it sends the player
 * back to MultiTopWindow instead. Pressing match tries a room in the player's own rank group, then
 * the next group, and finally creates a room in the own group; MatchModeAction then registers host
 * or guest command callbacks for the mode it is given. When the battle-change command arrives,
 * PreBattleHost or PreBattleGuest records the scenes and windows to show after the battle, and the
 * scene fades to the next recorded scene. OnEnable must have run before OnMatchButton, because the
 * group lookups use the nowRank it sets.
 */
using System;
using System.Linq;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.uGui;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// マルチランキングマッチページのコントローラー。
/// </summary>
public class MatchRankingDataController : MatchRoom
{
	/// <summary>
	/// Timeout passed to every room connect and create call made from OnMatchButton.
	/// </summary>
	const int DefaultTimeOut = 15;

	/// <summary>
	/// ウィンドウヘッダー.
	/// </summary>
	[SerializeField]
	protected Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;

	[SerializeField]
	PopDownController RankMatchPopDown;

	/// <summary>
	/// Shows RankWinCount followed by the 勝 suffix; set in OnEnable.
	/// </summary>
	[SerializeField]
	Text Win;

	/// <summary>
	/// Shows the current win streak (RankSuccession) with the 勝 suffix.
	/// </summary>
	[SerializeField]
	Text Consecutive;

	/// <summary>
	/// Shows HighestRankSuccession with the 勝 suffix.
	/// </summary>
	[SerializeField]
	Text Best;

	/// <summary>
	/// Shows the RankName of the current rank found in OnEnable.
	/// </summary>
	[SerializeField]
	Text RankName;

	/// <summary>
	/// ユーザーページのプロフィールカード
	/// </summary>
	[SerializeField]
	protected Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader userProfileLoader;

	/// <summary>
	/// Cache behind UserProfile; null until the first access loads the prefab.
	/// </summary>
	UserProfilePlate userProfile = null;

	/// <summary>
	/// ユーザーページのプロフィールカードのゲッター
	/// </summary>
	/// <value>The user profile.</value> 
	UserProfilePlate UserProfile {
		// The first access instantiates the profile prefab through PrefabLoad and caches its
		// UserProfilePlate. Later accesses return the cached script, so the prefab is not loaded a
		// second time.
		get {
			if( userProfile != null ) {
				return userProfile;
			}
			userProfileLoader.PrefabLoad();
			userProfile = userProfileLoader.GetScript<UserProfilePlate>();
			return userProfile;
		}
	}

	/// <summary>
	/// Shows the rank points still needed for the next rank, or "MAX".
	/// </summary>
	[SerializeField]
	Text NextRpText = null;

	/// <summary>
	/// Progress through the current rank band, on a 0 to 100 scale.
	/// </summary>
	[SerializeField]
	SimpleBar RpBar = null;

	/// <summary>
	/// Sets the header title and a back action that closes this window. The Window component is
	/// captured here so the closure can use it later.
	/// </summary>
	void Start()
	{
		WindowHeaderManager wm = windowHeader.GetScript<WindowHeaderManager>();
		var window = gameObject.GetComponent<Window>();

		wm.SetHeaderText(
			"ランクマッチ",
			() =>
			{
				window.asyncCloseWindow(string.Empty);
			}
		);
	}

	/// <summary>
	/// Raised only by the host-side timeout callback. OnMatchButton's fallback tries the group
	/// retryCount + 1 steps up, and FindNextRank compares it with its try count.
	/// </summary>
	int retryCount = 0;

	/// <summary>
	/// マスターランクマッチスケジュールモデル
	/// </summary>
	MasterRankMatchScheduleModel rankMatchScheduleModel = null;

	/// <summary>
	/// マスター戦闘ランクモデル
	/// </summary>
	MasterBattleRankModel nowRank = null;

	/// <summary>
	/// Runs on every activation, so the displayed rank, points and counters reflect the container's
	/// state each time the window opens.
	/// </summary>
	void OnEnable()
	{
		rankMatchScheduleModel = MasterRankMatchScheduleModel.GetDefaultMasterRankMatchScheduleModel();

		// With no active schedule, a dialog is shown whose positive button replaces this window
		// with MultiTopWindow. The early return leaves the labels and nowRank as they were.
		if( rankMatchScheduleModel == null ) {
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_5"), false);
			TransitionSystem.bindDialogPositiveButton(
				() =>
				{
					var window = gameObject.GetComponent<Window>();
					window.asyncForceReplaceWindow("MultiTopWindow");
				});
			return;
		}

		// The same rank match id keys both the rank point lookup and the current rank lookup.
		var rankMatchId = rankMatchScheduleModel.ModelData.RankMatchId;
		//現在のRpを取得
		var rp = OutGameDataContainer.Instance.Multi.GetRankMatchPoint( rankMatchId ) ;
		// 現在のランクを取得
		nowRank = OutGameDataContainer.Instance.Multi.GetMasterBattleRankModel(rankMatchId);
		// 次のランクを取得
		var nextRankModel = nowRank.GetNextRankModel();

		// The bar branch depends on the next rank: if it is at or above GetMaxRank, the bar is
		// full and the text shows MAX.
		RankName.text = nowRank.ModelData.RankName;

		// 次が最大rpの場合
		if (MasterBattleRankModel.GetMaxRank() <= nextRankModel.ModelData.Rank) {
			// Otherwise, the text shows the next NeedPoint minus rp, and the bar shows (rp −
			// current NeedPoint) / (next NeedPoint − current NeedPoint) × 100, with the float cast
			// keeping the division from truncating. For example, with a current NeedPoint of 100,
			// a next NeedPoint of 300 and rp of 250, the text is 50 and the bar is 75.
			NextRpText.text = "MAX";
			RpBar.Value = 100;
		}

		else {

			// 次のランクまでのrp
			NextRpText.text = (nextRankModel.ModelData.NeedPoint - rp).ToString();
			// バーの設定
			RpBar.Value = ((float)(rp - nowRank.ModelData.NeedPoint)) / (nextRankModel.ModelData.NeedPoint - nowRank.ModelData.NeedPoint) * 100;
		}

		// 勝ち数を設定

		Win.text = OutGameDataContainer.Instance.Mission.UserActionData.RankWinCount + "勝";
		// 連勝数を設定
		Consecutive.text = OutGameDataContainer.Instance.Mission.UserActionData.RankSuccession + "勝";
		// 最高連勝数を設定
		Best.text = OutGameDataContainer.Instance.Mission.UserActionData.HighestRankSuccession + "勝";

		// Fills the profile card from the current UserModel; the UserProfile getter loads the
		// prefab on first use.
		var userModel = OutGameDataContainer.Instance.UserModel;
		UserProfile.SetUserData(userModel);
	}

	void Update()
	{
	}

	/// <summary>
	/// マッチング情報を初期化
	/// </summary>
	void MatchHost()
	{
		// ClearCallback runs before the host handlers are registered, so this set replaces
		// whatever was registered before.
		var userModel = OutGameDataContainer.Instance.UserModel;
		ClearCallback();
		// On host timeout, the room is ended and the search dialog closed. The error dialog opens
		// only after the disconnect observable emits, the UI stays blocked until the matching
		// controller reports IsReady, and retryCount rises so a later fallback aims one group
		// higher.
		AddCmdCallback(
			CmdGuestJoinTimeOut,
			() =>
			{
				EndRoom();
				TransitionSystem.closeDialog(false);
				PhotonMatchingController.Instance.DisConnectAsObservable().Subscribe(
					_ =>
					{
						TransitionSystem.openDialog("Dialog/SingleButtonDialog",R_M.Msg("1_5_2"));
					}
				);
				FrontWindowEffecter.BlockingUi(this, ()=> {
					return PhotonMatchingController.Instance.IsReady;
				});
				retryCount++;
			}
		);
		AddCmdCallback(
			CmdGuestLeave,
			() =>
			{
				Debug.Log(CmdGuestLeave);
			}
		);
		// When the battle starts, the room is ended first and PreBattleHost records the
		// post-battle flow. The scene to load is then read back from the container rather than
		// fixed.
		AddCmdCallback(
			CmdChangeButtle,
			() =>
			{
				EndRoom();

				PreBattleHost();

				Debug.Log(CmdGuestReady);
				TransitionSystem.closeDialog(false);
				PreChangeScene();
				var outGameData = OutGameDataContainer.Instance;
				var nextSceneNameEnum = outGameData.GetNextSceneNameEnum();
				var trasitionName = nextSceneNameEnum.ToString();
				// Black fade in and out, a Tips wait screen, and an async load with a 0.3
				// interval.
				var sceneTransitionConfig = new SceneTransitionConfig
				{
					SceneName = trasitionName,
					inTransitionType = TransitionType.BlackFade,
					outTransitionType = TransitionType.BlackFade,
					waitTransitionType = TransitionWaitType.Tips,
					PreLoadSceneFunc = null,
					EndLoadSceneFunc = null,
					LoadingWait = true,
					Interval = 0.3f,
					AsyncLoad = true,
				};
				FadeSceneTransition.Instance.ChangeScene(sceneTransitionConfig);
			}
		);
	}

	/// <summary>
	/// ゲストの場合
	/// </summary>
	void MatchGuest()
	{
		// ユーザーのデータベース取得
		var userModel = OutGameDataContainer.Instance.UserModel;
		// Guest handlers replace any earlier ones. The guest timeout matches the host's except
		// that retryCount is left unchanged, and host-close and full-member commands are only
		// logged.
		ClearCallback();



		// ゲスト側もタイマー用意？
		AddCmdCallback(
			CmdGuestJoinTimeOut,
			() =>
			{
				//カウントリセット
				EndRoom();
				TransitionSystem.closeDialog(false);
				PhotonMatchingController.Instance.DisConnectAsObservable().Subscribe(
					_ =>
					{
						TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_2"));
					}
				);

				FrontWindowEffecter.BlockingUi(this, ()=> {
					return PhotonMatchingController.Instance.IsReady;
				});
			}
		);
		AddCmdCallback(
			CmdHostClose,
			() =>
			{
				Debug.Log(CmdHostClose);
			}
		);
		AddCmdCallback(
			CmdHostFullMember,
			() =>
			{
				Debug.Log(CmdHostFullMember);
			}
		);
		// Same battle transition as the host, with PreBattleGuest recording the post-battle flow.
		AddCmdCallback(
			CmdChangeButtle,
			() =>
			{
				EndRoom();

				PreBattleGuest();

				TransitionSystem.closeDialog(false);
				PreChangeScene();
				var outGameData = OutGameDataContainer.Instance;
				var nextSceneNameEnum = outGameData.GetNextSceneNameEnum();
				var trasitionName = nextSceneNameEnum.ToString();

				var sceneTransitionConfig = new SceneTransitionConfig
				{
					SceneName = trasitionName,
					inTransitionType = TransitionType.BlackFade,
					outTransitionType = TransitionType.BlackFade,
					waitTransitionType = TransitionWaitType.Tips,
					PreLoadSceneFunc = null,
					EndLoadSceneFunc = null,
					LoadingWait = true,
					Interval = 0.3f,
					AsyncLoad = true,
				};
				FadeSceneTransition.Instance.ChangeScene(sceneTransitionConfig);
			}
		);
	}

	/// <summary>
	/// マッチボタンを押したらサーバーに接続してマッチングを行う
	/// </summary>
	public void OnMatchButton()
	{
		// The schedule is read again on press, so a schedule that ended while the window was open
		// is caught here.
		rankMatchScheduleModel = MasterRankMatchScheduleModel.GetDefaultMasterRankMatchScheduleModel();

		// 現在開催中のランクマッチがない
		if( rankMatchScheduleModel == null ) {
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_5"), false);
			TransitionSystem.bindDialogPositiveButton(
				() =>
				{
					var window = gameObject.GetComponent<Window>();
					window.asyncForceReplaceWindow("MultiTopWindow");
				});
			return;
		}

		// デッキのデータの取得
		var deckData = OutGameDataContainer.Instance.GetCurrentDeck();

		// A deck holding a maintenance card stops matching with a message dialog.
		if( deckData.IsInMaintenanceCard()) {
			string message = R_M.Msg("2_1_3_2");
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", message, true);
			return;
		}

		// ユーザーのデータ
		var outGameData = OutGameDataContainer.Instance;
		// The user's Uid, as a string, is used as the player name for the room calls.
		string name = outGameData.UserModel.ModelData.Uid.ToString();

		// ランクマッチの場合、ランクにあった部屋に入る。

		var rank = nowRank.ModelData.RankGroup.ToString();

		// タイムアウト関数
		AddCmdCallback(
			CmdGuestJoinTimeOut,
			() =>
			{
				//カウントリセット
				EndRoom();
				TransitionSystem.closeDialog(false);
				PhotonMatchingController.Instance.DisConnectAsObservable().Subscribe(
					_ =>
					{
						TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_2"));
					}
				);
				FrontWindowEffecter.BlockingUi(this, ()=> {
					return PhotonMatchingController.Instance.IsReady;
				});
			}
		);

		// The fallback chain first tries the player's own group, then
		// GetNextGroupRankModel(retryCount + 1), and finally creates a room in the own group to
		// wait there. For example, with retryCount 0 the second try is 1 group up; after one host
		// timeout, it is 2 groups up.
		var rankMatchId = rankMatchScheduleModel.ModelData.RankMatchId;
		ConnectRankRoom (
			name, 
			rank,
			rankMatchId,
			DefaultTimeOut, 
			MatchModeAction, 
			() => {

				// 自分のランクのグループが見つからなかったため次のグループに行く

				var nextRankModel = nowRank.GetNextGroupRankModel(retryCount + 1);

				var nextRank = nextRankModel.ModelData.RankGroup.ToString();

				ConnectRankRoom(name, nextRank, rankMatchId, DefaultTimeOut, MatchModeAction, 
					() => {

						//  次のランクグループも見つからなかったため自分のランクで部屋を待機させる。
						CreateRankRoom (name,  rank,  rankMatchId,DefaultTimeOut, MatchModeAction);
					}
				);
			}
		);
		// dialog is cleared before the search dialog opens and set again once that dialog exists,
		// so StartConnection only ever touches the dialog of the current search.
		dialog = null;
		TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("1_5_1"), false);
		var buttonText = TransitionSystem.GetDialogPositiveButtonText(false);
		if( buttonText != null ) {
			// The search dialog's positive button is relabelled as cancel.
			buttonText.text = "キャンセル";
		}

		// Cancelling ends the room, disconnects, and blocks the UI until the matching controller
		// is ready again.
		TransitionSystem.bindDialogPositiveButton(
			() =>
			{
				EndRoom();
				Disconnect();
				FrontWindowEffecter.BlockingUi(this, ()=> {
					return PhotonMatchingController.Instance.IsReady;
				});
			}, false
		);
		dialog = TransitionSystem.GetDialogObject(false).GetComponent<SearchDialog>();
	}

	SearchDialog dialog = null;

	/// <summary>
	/// Once the connection starts, the open search dialog is made non-interactable, if there is
	/// one.
	/// </summary>
	public override void StartConnection()
	{
		base.StartConnection();
		if( dialog != null ) {
			dialog.SetInteractable(false);
		}
	}

	/// <summary>
	/// バリューが変化した場合。
	/// </summary>
	public void OnValueChange()
	{
	}

	/// <summary>
	/// Closing the window disconnects from matching.
	/// </summary>
	public void OnClose()
	{
		Disconnect();
	}

	/// <summary>
	/// After the partner is changed, the profile card is refreshed from the updated UserModel.
	/// </summary>
	public void OnPartnerButton()
	{
		PartnerActionUtility.OpenPartnerChangeWindow( this, () => {
			// ユーザーデータ取得
			var userModel = OutGameDataContainer.Instance.UserModel;
			UserProfile.SetUserData(userModel);
		});
	}

	/// <summary>
	/// Records the rank match id and battle key, then rebuilds the scene and window sequence:
	/// Battle, then Mypage with ResultWindow, then Mypage with MultiTopWindow. The lose action
	/// rebuilds the same sequence without the Battle entry. It expects DeckList to hold a deck
	/// whose id is CurrentDeckId.
	/// </summary>
	void PreBattleHost()
	{
		var sessionModel = OutGameDataContainer.Instance.SessionModel;

		var outGameData = OutGameDataContainer.Instance;
		outGameData.LastBattleRankMatchId = rankMatchScheduleModel.ModelData.RankMatchId;
		outGameData.ClearNextSceneAndWindow();
		outGameData.IsCreateGlobalNavi = false;
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Battle);
		outGameData.SetOpenWindowName("ResultWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetOpenWindowName("MultiTopWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetLastBattleKey(battleKey);
		outGameData.SetLoseAction(() =>
		{
			outGameData.ClearNextSceneAndWindow();
			outGameData.IsCreateGlobalNavi = false;
			outGameData.SetOpenWindowName("ResultWindow");
			outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
			outGameData.SetOpenWindowName("MultiTopWindow");
			outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		});
		var deckModel = OutGameDataContainer.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == OutGameDataContainer.Instance.CurrentDeckId);

		GameEngine.ControllerType controller = GameEngine.ControllerType.PlayerOne;
		// PlaySecond makes this player PlayerTwo; any other value keeps PlayerOne.
		if( preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond ) {
			controller = GameEngine.ControllerType.PlayerTwo;
		}
		PreBattleAction.PreBattleRank(OutGameDataContainer.Instance.UserModel.ModelData.Uid, controller, deckModel.ToCardList());
	}

	/// <summary>
	/// シーンので移動する前に
	/// </summary>
	/// <param name="matchMode">マッチモード</param>
	void MatchModeAction(MatchRoom.MatchRoomMode matchMode)
	{
		// Only eGuest installs the guest handlers; every other mode installs the host handlers.
		if( matchMode == MatchRoom.MatchRoomMode.eGuest ) {
			// 通常のマッチングの場合
			MatchGuest();
		} else  {
			MatchHost();
		}
	}

	/// <summary>
	/// 特定のランクグループに部屋が存在するか
	/// </summary>
	/// <param name="name">My name.</param>
	/// <param name="rankMatchId">Rank match identifier. RankMatchGroupRank</param>
	/// <param name="timeOutSecond">Time out second.</param>
	/// <param name="connectCallBack">Connect call back.</param>
	/// <param name="tryCount">現在の試行回数</param>
	void FindNextRank(string name, string rankMatchId, int timeOutSecond, Action<MatchRoomMode> connectCallBack = null, int tryCount = 1)
	{
		// Looks up the current rank for rankMatchId and moves tryCount groups up. It connects to
		// that group only while retryCount is below tryCount, with no fallback after that;
		// otherwise it does nothing.
		var count = tryCount;
		var rankModel = OutGameDataContainer.Instance.Multi.GetMasterBattleRankModel(rankMatchId);

		// 部屋を見つける場合はグループを上げて再接続
		rankModel = rankModel.GetNextGroupRankModel(count );

		var rank = rankModel.ModelData.RankGroup.ToString();

		// 試行回数制御
		if (retryCount < tryCount) {

			ConnectRankRoom(name, rank, rankMatchId, timeOutSecond, MatchModeAction, null);
		}

		else {

		}
	}

	/// <summary>
	/// ゲストの場合の処理
	/// </summary>
	void PreBattleGuest()
	{
		// Same recording steps as PreBattleHost, so the host and guest end up with the same
		// post-battle flow.
		var sessionModel = OutGameDataContainer.Instance.SessionModel;

		var outGameData = OutGameDataContainer.Instance;
		outGameData.LastBattleRankMatchId = rankMatchScheduleModel.ModelData.RankMatchId;
		outGameData.ClearNextSceneAndWindow();
		outGameData.IsCreateGlobalNavi = false;
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Battle);
		outGameData.SetOpenWindowName("ResultWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetOpenWindowName("MultiTopWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetLastBattleKey(battleKey);
		outGameData.SetLoseAction(() =>
		{
			outGameData.ClearNextSceneAndWindow();
			outGameData.IsCreateGlobalNavi = false;
			outGameData.SetOpenWindowName("ResultWindow");
			outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
			outGameData.SetOpenWindowName("MultiTopWindow");
			outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		});
		var deckModel = OutGameDataContainer.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == OutGameDataContainer.Instance.CurrentDeckId);

		GameEngine.ControllerType controller = GameEngine.ControllerType.PlayerOne;
		if( preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond ) {
			controller = GameEngine.ControllerType.PlayerTwo;
		}
		PreBattleAction.PreBattleRank(OutGameDataContainer.Instance.UserModel.ModelData.Uid, controller, deckModel.ToCardList());

	}
}
