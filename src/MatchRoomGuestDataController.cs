/*
 * Runs the room match window, where a guest joins a room by typing its 5-character id. Update
 * enables the match button only while the input holds exactly 5 characters, and OnMuchButton
 * checks this again before connecting in guest mode, registering command callbacks and opening a
 * cancellable search dialog. When the battle-change command arrives, PreBattle stores the room id,
 * mode and a room-recreating factory for a rematch, and the scene fades straight to Battle.
 */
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
/// マルチガチバトルページのコントローラー。
/// </summary>
public class MatchRoomGuestDataController : MatchRoom{
	//ルームIDの文字列長さ
	public const int RoomIdLength = 5;	// 部屋が暗証番号で特定の人しか入れないように
	/// <summary>
	/// ダブルタップボタン
	/// </summary>
	[SerializeField]
	Button matchButton;

	[SerializeField]
	Text roomMessageText;

	/// <summary>
	/// ユーザーページのプロフィールカード
	/// </summary>
	[SerializeField]
	protected Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader userProfileLoader;

	SearchDialog dialog = null;

	UserProfilePlate userProfile = null;

	/// <summary>
	/// ユーザーページのプロフィールカードのゲッター
	/// </summary>
	/// <value>The user profile.</value>
	UserProfilePlate UserProfile
	{
		get
		{
			if (userProfile != null)
			{
				return userProfile;
			}
			userProfileLoader.PrefabLoad();
			userProfile = userProfileLoader.GetScript<UserProfilePlate>();
			return userProfile;
		}
	}

	/// <summary>
	/// ウィンドウヘッダー.
	/// </summary>
	[SerializeField]
	Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;

	/// <summary>
	/// Room id typed by the player; it is read every frame by Update and on press.
	/// </summary>
	[SerializeField]
	InputField roomIdInput;

	/// <summary>
	/// Copied from the input at press time, then stored in RoomMatchData for a rematch.
	/// </summary>
	string roomId = string.Empty;

	// 入力された部屋のID

	MatchRoomMode matchMode = MatchRoomMode.eGuest;

	void Start()
	{
		var wm = windowHeader.GetScript<WindowHeaderManager>();
		var window = gameObject.GetComponent<Window>();

		wm.SetHeaderText(
			"ルームマッチ",
			() =>
			{
				window.asyncCloseWindow(string.Empty);
			}
		);
		roomMessageText.text = R_M.Msg("1_5_4");
	}

	void OnEnable()
	{
		// The button starts disabled on each activation until Update sees a 5-character id.
		matchButton.interactable = false;

		// ユーザーデータ取得
		var userModel = OutGameDataContainer.Instance.UserModel;
		UserProfile.SetUserData(userModel);
	}

	/// <summary>
	/// Checks every frame against a literal 5, the same value as RoomIdLength, so the button tracks
	/// each edit to the input.
	/// </summary>
	void Update()
	{
		//5文字入力されたら
		if (roomIdInput.text.Length == 5)
		{
			matchButton.interactable = true;
		}
		else
		{
			matchButton.interactable = false;
		}
	}

	public void OnMuchButton()
	{
		// Checks both the button state and the id length again, so a press that arrives while
		// either condition fails does nothing.
		if (!matchButton.IsInteractable())
		{
			return;
		}
		//文字数５文字？
		if (roomIdInput.text.Length != 5)
		{
			return;
		}

		// デッキのデータの取得
		var deckData = OutGameDataContainer.Instance.GetCurrentDeck();

		if(deckData.IsInMaintenanceCard()) {
			string message = R_M.Msg("2_1_3_2");
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", message, true);
			return;
		}

		// ユーザーのデータ
		var userModel = OutGameDataContainer.Instance.UserModel;

		roomId = roomIdInput.text;

		//サーバーに入る処理。
		ConnectRoom(userModel.ModelData.Uid.ToString(), roomId, matchMode, 15);

		// Unlike the rank window, a timeout here shows the error dialog at once, without waiting
		// for a disconnect or blocking the UI.
		AddCmdCallback(
			CmdGuestJoinTimeOut,
			() =>
			{
				EndRoom();
				TransitionSystem.closeDialog(false);
				TransitionSystem.openDialog("Dialog/SingleButtonDialog",R_M.Msg("1_5_2"));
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
		AddCmdCallback(
			CmdChangeButtle,
			() =>
			{
				// The battle-change handler skips EndRoom and always loads the Battle scene by
				// name.
				PreBattle();

				TransitionSystem.closeDialog(false);
				PreChangeScene();
				var trasitionName = SceneNameEnum.Battle.ToString();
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

		// dialog is cleared while the search dialog opens and set once it exists, for
		// StartConnection.
		dialog = null;
		TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("1_5_1"), false);
		var buttonText = TransitionSystem.GetDialogPositiveButtonText(false);
		if( buttonText != null) {
			buttonText.text = "キャンセル";
		}

		TransitionSystem.bindDialogPositiveButton(
			() =>
			{
				EndRoom();
				Disconnect();
				FrontWindowEffecter.BlockingUi(this, () =>
				{
					return PhotonMatchingController.Instance.IsReady;
				});
			}, false
		);

		dialog = TransitionSystem.GetDialogObject(false).GetComponent<SearchDialog>();

	}

	/// <summary>
	/// Once the connection starts, the open search dialog is made non-interactable, if there is
	/// one.
	/// </summary>
	public override void StartConnection()
	{
		base.StartConnection();
		if( dialog != null) {
			dialog.SetInteractable(false);
		}
	}

	/// <summary>
	/// バリューが変化した場合。
	/// </summary>
	public void OnValueChange()
	{
	}

	public void OnClose()
	{
		Disconnect();
	}

	public void OnPartnerButton()
	{
		PartnerActionUtility.OpenPartnerChangeWindow( this, () => {
			// ユーザーデータ取得
			var userModel = OutGameDataContainer.Instance.UserModel;
			UserProfile.SetUserData(userModel);
		});
	}

	/// <summary>
	/// After a win, the flow returns to Mypage with MatchRoomRematchWindow, keeping the room id,
	/// the mode and a factory that rebuilds the room observable from battleKey. After a loss, it
	/// returns to MultiTopWindow instead.
	/// </summary>
	void PreBattle()
	{
		var outGameData = OutGameDataContainer.Instance;
		outGameData.ClearNextSceneAndWindow();
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetOpenWindowName("MatchRoomRematchWindow");
		var deckModel = outGameData.DeckList.FirstOrDefault(x => x.ModelData.DeckId == outGameData.CurrentDeckId);
		outGameData.SetLastRoomData(new RoomMatchData(roomId, matchMode));
		outGameData.SetCreateOnRoomActionAsObservable(() => RoomObservableCreate(battleKey));
		outGameData.SetLoseAction(() =>
		{
			outGameData.ClearNextSceneAndWindow();
			outGameData.SetOpenWindowName("MultiTopWindow");
			outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		});

		GameEngine.ControllerType controller = GameEngine.ControllerType.PlayerOne;
		// PlaySecond makes this player PlayerTwo; otherwise the player is PlayerOne.
		if( preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond ) {
			controller = GameEngine.ControllerType.PlayerTwo;
		}
		PreBattleAction.PreBattleRoom(outGameData.UserModel.ModelData.Uid, controller, deckModel.ToCardList());
	}
}
