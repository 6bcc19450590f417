/*
 * Runs the host side of a room match: on enable it shows the player's profile and makes sure a
 * MatchRoomDataContainer exists and has KeepDestory called on it. SetRoomIdText must run before
 * matching, because OnMatchButton and PreBattle both read roomId. OnMatchButton refuses a deck
 * that contains maintenance cards. Otherwise it connects as host, registers command callbacks and
 * opens a cancellable search dialog, which StartConnection later disables. When the battle command
 * arrives, PreBattle stores the after-battle routing, the rematch room data and the seat in
 * OutGameDataContainer, and then the scene fades to Battle.
 */
using System;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.ApiModels;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Window = LANLEDOR.TransitionSystem.Window;

/// <summary>
/// ルームマッチ向けの対戦待ち受けウィンドウのコントローラー
/// </summary>
public class MatchRoomHostDataController : MatchRoom
{
    /// <summary>
    /// ホストとして対戦相手を待つ
    /// </summary>
    private const MatchRoomMode matchMode = MatchRoomMode.eHost;

    /// <summary>
    /// 部屋ID(ユーザの入力IDにならず、自動生成)
    /// </summary>
    private string roomId;

    /// <summary>
    /// 部屋ID
    /// </summary>
    [SerializeField]
    private Text roomIdText;

    /// <summary>
    /// メッセージ用テキスト
    /// </summary>
    [SerializeField]
    private Text roomMessageText;
    
    /// <summary>
    /// プロフィール表示部
    /// </summary>
    [SerializeField] protected PrefabLoader userProfileLoader;

    /// <summary>
    /// ユーザのプロフィール情報表示コンテナ
    /// </summary>
    private UserProfilePlate UserProfile
    {
        get
        {
            // Lazy getter: the first access loads the prefab and caches its UserProfilePlate, so
            // later calls reuse the same instance instead of loading again.
            if (userProfile != null) {return userProfile;}

            // The prefab is loaded before GetScript reads the component from it, and the result is
            // kept in userProfile.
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
    ///  ウィンドウヘッダー
    /// </summary>
    [SerializeField] private PrefabLoader windowHeader;

    private void Start()
    {
        WindowHeaderManager headerManager = windowHeader.GetScript<WindowHeaderManager>();

        Window window = this.gameObject.GetComponent<Window>();
        // The header's back action closes this window asynchronously through the Window component
        // found on the same GameObject.
        headerManager.SetHeaderText("ルームマッチ", () => { window.asyncCloseWindow(); });

        roomMessageText.text = R_M.Msg("1_5_3");
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        //唯一プレイヤー情報取得方法
        UserModel user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // OnEnable runs each time the window is enabled, so the profile is refreshed from
        // OutGameDataContainer every time; the first call also triggers the lazy prefab load.
        UserProfile.SetUserData(user);
        
        //ボス共有用データコンテナの初期化
        MatchRoomDataContainer matchRoomDataContainer = SingletonMonoBehaviour<MatchRoomDataContainer>.Instance;
        // If no singleton instance exists, a bare GameObject is created to carry a new container,
        // so KeepDestory is always called on some instance.
        if (matchRoomDataContainer == null)
        {
            GameObject prefab = new GameObject();
            matchRoomDataContainer = prefab.AddComponent<MatchRoomDataContainer>();
        }
        matchRoomDataContainer.KeepDestory();
    }

    /// <summary>
    /// ルームIDをテキストに代入する
    /// </summary>
    /// <param name="roomId"></param>
    public void SetRoomIdText(string roomId)
    {
        // The ID is kept both for the label and for ConnectRoom and PreBattle, which read the
        // field rather than the text.
        this.roomId = roomId;
        roomIdText.text = roomId;
    }

    public void OnCopyButton()
    {
    }

    public void OnMatchButton()
    {
        //現在のデッキを取得
        var useDeck = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentDeck();
        // The check runs before any connection is made, so a rejected deck returns with no room
        // joined and no callbacks added.
        if (useDeck.IsInMaintenanceCard())
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_3_2") , true);
            return;
        }

        var user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // Joins as host using the player's Uid as a string and the stored roomId; 15 is passed as
        // the last argument.
        ConnectRoom(user.ModelData.Uid.ToString(), roomId, MatchRoomMode.eHost, 15);

        AddCmdCallback(CmdGuestLeave, () =>
        {
            Debug.Log(CmdGuestLeave);
        });
        // Order matters: PreBattle fills OutGameDataContainer before the search dialog closes and
        // the scene changes, so the Battle scene finds the deck, seat and return routing already
        // set.
        AddCmdCallback(CmdChangeButtle, () =>
        {
            PreBattle();
            Debug.Log(CmdChangeButtle);
            TransitionSystem.closeDialog();

            PreChangeScene();

            SceneTransitionConfig config;
            // Black fade in and out, tips shown while waiting, asynchronous load and a 0.3
            // interval.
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

        // On a join timeout the room is ended and the search dialog closed. The notice dialog
        // waits until the disconnect observable emits, and the UI stays blocked until
        // PhotonMatchingController reports IsReady.
        AddCmdCallback(CmdGuestJoinTimeOut, () =>
        {
            EndRoom();
            TransitionSystem.closeDialog();
            
            //切断後に確認ダイアログを表示する
            PhotonMatchingController.Instance.DisConnectAsObservable()
                .Subscribe(_ =>
                    {
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_5_2"));
                    }
                );
                
            //ブロックしていたダイアログ削除まで待つ
            FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
                

        });

        // dialog is cleared while the new search dialog opens and captured again at the end of
        // this method, so StartConnection only acts on the dialog from this attempt.
        dialog = null;
        TransitionSystem.openDialog("Dialog/SearchDialog", R_M.Msg("8_1_2"));
        // The positive button text may be null; it is relabelled only when present.
        Text posBtnText = TransitionSystem.GetDialogPositiveButtonText(system: false);
        if (posBtnText != null)
        {
            posBtnText.text = "キャンセル";
        }

        //キャンセル時の対処
        TransitionSystem.bindDialogPositiveButton(
            () =>
            {
                // Cancel ends the room before disconnecting, then blocks the UI until the matching
                // controller is ready again.
                EndRoom();
                Disconnect();
                
                //ブロックしていたダイアログ削除まで待つ
                FrontWindowEffecter.BlockingUi(this, () => PhotonMatchingController.Instance.IsReady);
            });

        dialog = TransitionSystem.GetDialogObject().GetComponent<SearchDialog>();
    }

    public override void StartConnection()
    {
        // The base connection logic runs first, then the search dialog is made non-interactive so
        // it cannot be cancelled once the connection starts.
        base.StartConnection();    
        if (dialog != null)
        {
            dialog.SetInteractable(false);
        }
    }

    public void OnClose()
    {
        Disconnect();
    }

    public void OnPartnerButton()
    {
        // After the partner change window finishes, the profile is reloaded from the current
        // UserModel so the new partner shows.
        PartnerActionUtility.OpenPartnerChangeWindow(this, () =>
        {
            UserModel user = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
            UserProfile.SetUserData(user);
        }, false);
    }

    /// <summary>
    /// Prepares shared state for the battle scene: the post-battle destination (Mypage with the
    /// rematch window), the room data for a rematch, a lose action and the seat derived from
    /// preceding.
    /// </summary>
    private void PreBattle()
    {
        OutGameDataContainer outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        //ゲーム終了時の遷移ウィンドウを指定
        outGameData.ClearNextSceneAndWindow();
        outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
        // The window is set before the battle, so a win or draw returns to the rematch window.
        // SetLoseAction below replaces this with MultiTopWindow on a loss.
        outGameData.SetOpenWindowName("MatchRoomRematchWindow");
        
        //対戦で利用するデッキ情報を取得、ゲームのデータコンテナに保存
        DeckModel deckData = outGameData.DeckList.FirstOrDefault(x => x.ModelData.DeckId == outGameData.CurrentDeckId);

        //もう一回続ける際に情報を取得できるよう保存
        outGameData.SetLastRoomData(new RoomMatchData(roomId, matchMode));
        
        //バトルへの移行時の共通オプションを設定
        outGameData.SetCreateOnRoomActionAsObservable(() =>
        {
            // The lambda defers RoomObservableCreate until the container calls it, so battleKey is
            // read at that moment, not now.
            return RoomObservableCreate(battleKey);
        });

        outGameData.SetLoseAction(() =>
        {
            // The routing is cleared first, so the window set in PreBattle does not survive a
            // loss.
            outGameData.ClearNextSceneAndWindow();
            outGameData.SetOpenWindowName("MultiTopWindow");
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
        });

        //対戦前に必要な情報を設定(1P or 2Pを判断して情報を設定する)
        var myType = GameEngine.ControllerType.PlayerOne;
        // Only PlaySecond makes this player PlayerTwo; any other value of preceding keeps
        // PlayerOne.
        if (preceding == Revolve.ApiResponseData.RoomStartResponse.PlaySecond)
        {
            myType = GameEngine.ControllerType.PlayerTwo;
        }
        
        PreBattleAction.PreBattleRoom
            (outGameData.UserModel.ModelData.Uid, myType,  deckData.ToCardList());
    }
}
