/*
 * Runs the rematch window: on enable it reads roomId and matchMode from
 * OutGameDataContainer.LastRoomData, which a previous PreBattle saved, and shows them with the
 * player's profile. OnMatchButton checks the deck for maintenance cards and then starts either the
 * host flow or the guest flow, depending on the stored mode. Both flows connect with the same
 * room, register command callbacks and open a cancellable search dialog that StartConnection
 * disables. PreBattle saves the same room and mode again, so each rematch can lead to another one.
 */
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.ApiModels;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Window = LANLEDOR.TransitionSystem.Window;

/// <summary>
/// ルームマッチ向けの対戦待ち受けウィンドウのコントローラー
/// </summary>
public class MatchRoomRematchDataController : MatchRoom
{
    /// <summary>
    /// 部屋ID(ユーザの入力IDにならず、自動生成)
    /// </summary>
    private string　roomId;

    /// <summary>
    /// 選択された対戦方式受信
    /// </summary>
    private MatchRoomMode matchMode;

    /// <summary>
    /// 部屋ID
    /// </summary>
    [SerializeField]
    Text roomIdText;

    /// <summary>
    ///  ウィンドウヘッダー
    /// </summary>
    [SerializeField] private PrefabLoader windowHeader;

    /// <summary>
    /// プロフィール表示部
    /// </summary>
    [SerializeField] protected PrefabLoader userProfileLoader;

    /// <summary>
    /// ユーザのプロフィール情報表示コンテナ
    /// </summary>
    private UserProfilePlate UserProfile
    {
        // The first access loads the prefab and caches its UserProfilePlate; later accesses return
        // the cached instance.
        get
        {
            if (userProfile != null) {return userProfile;}

            userProfileLoader.PrefabLoad();
            userProfile = userProfileLoader.GetScript<UserProfilePlate>();
            return userProfile;
        }
    }
        
    /// <summary>
    /// ユーザのプロフィール情報表示コンテナ
    /// </summary>
    private UserProfilePlate userProfile;

    /// <summary>
    /// 処理中被せ用のダイアログ
    /// </summary>
    private SearchDialog dialog;

    /// <summary>
    /// The header's back action closes this window asynchronously.
    /// </summary>
    private void Start()
    {
        WindowHeaderManager headerManager = windowHeader.GetScript<WindowHeaderManager>();

        Window window = this.gameObject.GetComponent<Window>();
        headerManager.SetHeaderText("ルームマッチ", () => { window.asyncCloseWindow(); });
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        //唯一プレイヤー情報取得方法
        UserModel user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // LastRoomData must already be set, by a PreBattle in this controller or the host
        // controller, before the window is enabled; it is read again on each enable.
        roomId =  SingletonMonoBehaviour<OutGameDataContainer>.Instance.LastRoomData.RoomId;
        matchMode =  SingletonMonoBehaviour<OutGameDataContainer>.Instance.LastRoomData.MatchMode;
        
        // Refreshes the profile and room label each time the window is shown.
        UserProfile.SetUserData(user);
        roomIdText.text = roomId;
    }

    public void OnMatchButton()
    {
        //現在のデッキを取得
        var useDeck = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentDeck();
        // A deck with maintenance cards stops the rematch before either flow connects.
        if (useDeck.IsInMaintenanceCard())
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_3_2") , true);
            return;
        }

        // Only eHost goes to the host flow; every other mode is treated as guest.
        if (matchMode == MatchRoomMode.eHost)
        {
            OnHostMatchButton();
        }
        else
        {
            OnGuestMuchButton();
        }
    }
	
    public void OnHostMatchButton()
    {
        var user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // Reconnects as host to the same roomId, with 15 as the last argument, as in the host
        // controller.
        ConnectRoom(user.ModelData.Uid.ToString(), roomId, MatchRoomMode.eHost, 15);

        AddCmdCallback(CmdGuestLeave, () =>
        {
            Debug.Log(CmdGuestLeave);
        });
        AddCmdCallback(CmdChangeButtle, () =>
        {
            // PreBattle fills the shared container before the dialog closes and the scene changes
            // to Battle.
            PreBattle();
            Debug.Log(CmdChangeButtle);
            TransitionSystem.closeDialog();

            PreChangeScene();

            SceneTransitionConfig config;
            config = new SceneTransitionConfig()
            {
                SceneName = SceneNameEnum.Battle.ToString(),
                inTransitionType = TransitionType.BlackFade,
                outTransitionType = TransitionType.BlackFade,
                waitTransitionType = TransitionWaitType.Tips,
                PreLoadSceneFunc = null,
                EndLoadSceneFunc = null,
                LoadingWait = true,
                Interval = 0.3f,
                AsyncLoad = true

            };

            FadeSceneTransition.Instance.ChangeScene(config);
        });
        
        // dialog is cleared during the open and captured again at the end, so StartConnection
        // affects only this attempt's dialog.
        dialog = null;
        TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("1_5_1"));
        Text posBtnText = TransitionSystem.GetDialogPositiveButtonText(system: false);
        if (posBtnText != null)
        {
            posBtnText.text = "キャンセル";
        }

        //キャンセル時の対処
        TransitionSystem.bindDialogPositiveButton(
            () =>
            {
                // Cancel ends the room, disconnects and blocks the UI until the matching
                // controller reports IsReady.
                EndRoom();
                Disconnect();
                
                //ブロックしていたダイアログ削除まで待つ
                FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
            });
        
        dialog = TransitionSystem.GetDialogObject().GetComponent<SearchDialog>();
    }

    public override void StartConnection()
    {
        // After the base connection starts, the search dialog is made non-interactive.
        base.StartConnection();    
        if (dialog != null)
        {
            dialog.SetInteractable(false);
        }
    }
    
    
    public void OnGuestMuchButton()
    {
        var user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // Joins the stored room as guest instead of host; 15 is passed as the last argument.
        ConnectRoom(user.ModelData.Uid.ToString(), roomId, MatchRoomMode.eGuest, 15);

        AddCmdCallback(CmdGuestJoinTimeOut, () =>
        {
            EndRoom();
            // Unlike the host controller's timeout handling, the notice opens right away, without
            // waiting for a disconnect or blocking the UI.
            TransitionSystem.closeDialog();
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_2"));
        });

        // Host-closed and host-full commands are only logged here.
        AddCmdCallback(CmdHostClose, () =>
        {
            Debug.Log(CmdHostClose);
        });
        AddCmdCallback(CmdHostFullMember, () =>
        {
            Debug.Log(CmdHostFullMember);
        });
        
        AddCmdCallback(CmdChangeButtle, () =>
        {
            // Same order as the host flow: state is prepared, the dialog closed, PreChangeScene
            // run, then the fade to Battle.
            PreBattle();

            TransitionSystem.closeDialog();

            PreChangeScene();

            SceneTransitionConfig config;
            config = new SceneTransitionConfig()
            {
                SceneName = SceneNameEnum.Battle.ToString(),
                inTransitionType = TransitionType.BlackFade,
                outTransitionType = TransitionType.BlackFade,
                waitTransitionType = TransitionWaitType.Tips,
                PreLoadSceneFunc = null,
                EndLoadSceneFunc = null,
                LoadingWait = true,
                Interval = 0.3f,
                AsyncLoad = true

            };

            FadeSceneTransition.Instance.ChangeScene(config);
        });
        
        dialog = null;
        // The guest search dialog uses a different message key from the host flow.
        TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("8_1_3"));
        Text posBtnText = TransitionSystem.GetDialogPositiveButtonText(system: false);
        if (posBtnText != null)
        {
            posBtnText.text = "キャンセル";
        }

        //キャンセル時の対処
        TransitionSystem.bindDialogPositiveButton(
            () =>
            {
                EndRoom();
                Disconnect();
                
                //ブロックしていたダイアログ削除まで待つ
                FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
            });

        dialog = TransitionSystem.GetDialogObject().GetComponent<SearchDialog>();
    }
    
    public void OnClose()
    {
        // Closing the window only disconnects; EndRoom is not called here.
        Disconnect();
    }

    public void OnPartnerButton()
    {
        // After a partner change the profile plate is refreshed from the current UserModel.
        PartnerActionUtility.OpenPartnerChangeWindow(this, () =>
        {
            UserModel user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
            UserProfile.SetUserData(user);
        }, false);
    }
    
    private void PreBattle()
    {
        OutGameDataContainer outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        //ゲーム終了時の遷移ウィンドウを指定
        outGameData.ClearNextSceneAndWindow();
        outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
        // Before the battle the return window is the rematch window; the lose action below
        // switches it to MultiTopWindow.
        outGameData.SetOpenWindowName("MatchRoomRematchWindow");
        
        //対戦で利用するデッキ情報を取得、ゲームのデータコンテナに保存
        DeckModel deckData = outGameData.DeckList.FirstOrDefault(x => x.ModelData.DeckId == outGameData.CurrentDeckId);

        //もう一回続ける際に情報を取得できるよう保存
        outGameData.SetLastRoomData(new RoomMatchData(roomId, matchMode));
        
        //バトルへの移行時の共通オプションを設定
        outGameData.SetCreateOnRoomActionAsObservable(() =>
        {
            // battleKey is read only when the container calls this lambda, not when PreBattle
            // runs.
            return RoomObservableCreate(battleKey);
        });

        outGameData.SetLoseAction(() =>
        {
            outGameData.ClearNextSceneAndWindow();
            outGameData.SetOpenWindowName("MultiTopWindow");
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
        });

        //対戦前に必要な情報を設定(1P or 2Pを判断して情報を設定する)
        var myType = GameEngine.ControllerType.PlayerOne;
        // PlaySecond gives PlayerTwo; any other value of preceding gives PlayerOne.
        if (preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond)
        {
            myType = GameEngine.ControllerType.PlayerTwo;
        }

        PreBattleAction.PreBattleRoom
            (outGameData.UserModel.ModelData.Uid, myType,  deckData.ToCardList());
    }
}
