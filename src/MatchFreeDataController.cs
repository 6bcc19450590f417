using System.Linq;
using Revolve.DataContainer;
using Revolve.Utility;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

/// <summary>
/// フリーマッチページのコントローラー。ランクマッチと同じく部屋を探し、なければ作って待つ。
/// </summary>
public class MatchFreeDataController : MatchRoom
{
	/// <summary>
	/// The unit of this value depends on ConnectFreeRoom and CreateFreeRoom, which both receive it.
	/// </summary>
	const int DefaultTimeOut = 15;

	/// <summary>
	/// マッチボタンを押したらサーバーに接続してマッチングを行う
	/// </summary>
	public void OnMatchButton()
	{
		string name = OutGameDataContainer.Instance.UserModel.ModelData.Uid.ToString();
		ClearCallback();
		AddCmdCallback(CmdGuestJoinTimeOut, () =>
		{
			EndRoom();
			TransitionSystem.closeDialog(false);
			// The error dialog opens only once the disconnect observable emits, not when the
			// timeout arrives.
			PhotonMatchingController.Instance.DisConnectAsObservable().Subscribe(_ => TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_2")));
			FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
		});
		AddCmdCallback(CmdChangeButtle, () =>
		{
			EndRoom();
			PreBattle();
			TransitionSystem.closeDialog(false);
			// PreBattle runs first because it refills the next-scene queue that
			// GetNextSceneNameEnum reads on the following line.
			PreChangeScene();
			FadeSceneTransition.Instance.ChangeScene(new SceneTransitionConfig
			{
				SceneName = OutGameDataContainer.Instance.GetNextSceneNameEnum().ToString(),
				inTransitionType = TransitionType.BlackFade,
				outTransitionType = TransitionType.BlackFade,
				waitTransitionType = TransitionWaitType.Tips,
				LoadingWait = true,
				Interval = 0.3f,
				AsyncLoad = true,
			});
		});
		// 部屋が見つからなければ部屋を作って待機する
		ConnectFreeRoom(name, DefaultTimeOut, null, () => CreateFreeRoom(name, DefaultTimeOut));
		TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("1_5_1"), false);
		// The search dialog's button cancels the match: it ends the room, disconnects, and blocks
		// the UI until the controller is ready again.
		TransitionSystem.bindDialogPositiveButton(() =>
		{
			EndRoom();
			Disconnect();
			FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
		}, false);
	}

	public void OnClose()
	{
		Disconnect();
	}

	void PreBattle()
	{
		var outGameData = OutGameDataContainer.Instance;
		// Clears anything already queued, then queues Battle and Mypage twice, with each window
		// name set right after its push.
		outGameData.ClearNextSceneAndWindow();
		outGameData.IsCreateGlobalNavi = false;
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Battle);
		outGameData.SetOpenWindowName("ResultWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetOpenWindowName("MultiTopWindow");
		outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
		outGameData.SetLastBattleKey(battleKey);
		var deckModel = outGameData.DeckList.FirstOrDefault(x => x.ModelData.DeckId == outGameData.CurrentDeckId);
		// PlaySecond maps to PlayerTwo; any other value maps to PlayerOne.
		PreBattleAction.PreBattleFree(outGameData.UserModel.ModelData.Uid, preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond ? GameEngine.ControllerType.PlayerTwo : GameEngine.ControllerType.PlayerOne, deckModel.ToCardList());
	}
}
