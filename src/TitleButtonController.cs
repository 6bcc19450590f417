/*
 * Runs the title screen. On start it loads the initialization file for the app version and, on
 * error, opens the dialog matching the error type. A tap is accepted only after initialization and
 * before any fade; it hides the buttons, fetches the tips list into the local SQLite table and
 * hands a callback to FrontWindowEffecter.BlockingUi that decides, from two flags set by the
 * request, whether to restore the buttons or fade to Login. Other handlers hide the buttons and
 * fade straight to debug or tool scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

using Revolve.Utility;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using UniRx;

using Revolve.Utility.Resource;
using Revolve.ApiModels;
using Revolve.DataContainer;
using AccessTypes = Revolve.ApiModels.UriMapper.AccessTypes;
using Assets;
using LANLEDOR.TransitionSystem;

using SQLiteTool;

public class TitleButtonController : MonoBehaviour
{
    [SerializeField]
    public GameObject[] CloseObjects;

    [SerializeField]
    private GameObject AccessDialog;

    /// <summary>
    /// Target of NextScene; GoBattle overrides it before calling.
    /// </summary>
    SceneNameEnum Next = SceneNameEnum.Login;

    /// <summary>
    /// Set once NextScene starts a fade, so later taps are ignored.
    /// </summary>
    private bool toFade = false;

    void Start()
    {
        this.StartCoroutine(this.LoadInitializeFile());
    }

    //! @brief 初期化json取得処理
    private IEnumerator LoadInitializeFile()
    {
        var initData = SingletonMonoBehaviour<InitializeDataContainer>.Instance;

        //このデータが破棄することがないようにする。
        initData.KeepDestory();

        // ErrorInfo is read only after this load coroutine has finished.
        yield return initData.LoadInitializeFile(Application.version);

        var errorType = initData.ErrorInfo;
        switch (errorType)
        {
            //バージョンが古いです
            case InitializeDataContainer.ErrorType.OldVersionApp:
                // 新しいバージョンがあります
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "新しいバージョンのアプリケーションがあります。");
                // The dialog's button opens the store URL held by the container.
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    Application.OpenURL(SingletonMonoBehaviour<InitializeDataContainer>.Instance.storeURL);
                }, false);
                break;
            // 鯖メンテナンスです
            case InitializeDataContainer.ErrorType.NotFoundInitializeFile:
                // ただいまメンテナンスのため一時サービスを停止しております。大変ご不便をおかけいたしますが、今しばらくお待ちください。
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ただいまメンテナンスのため一時サービスを停止しております。大変ご不便をおかけいたしますが、今しばらくお待ちください。");
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                        // Releases the keep set at the start of the load, then reloads the first
                        // scene in the build list.
                        SingletonMonoBehaviour<InitializeDataContainer>.Instance.UnKeepDestory();
                        SceneManager.LoadScene(0);
                }, false);
                break;
            case InitializeDataContainer.ErrorType.NotFoundVersionFile:
                // Debug builds let the tester pick a server type in the access dialog instead of
                // seeing the maintenance message.
                if (Debug.isDebugBuild)
                {
                    AccessDialog.SetActive(true);
                    var AccessDialogController = AccessDialog.GetComponent<TitleAccessDialogController>();
                    AccessDialogController.CallBack = (type) =>
                    {
                        // The chosen type is stored globally in UriMapper.AccessType, then the
                        // dialog hides.
                        UriMapper.AccessType = type;
                        AccessDialog.SetActive(false);

                        switch (UriMapper.AccessType)
                        {
                            case AccessTypes.Develop:
                            case AccessTypes.Stable:
                                break;
                        }
                    };
                }
                else
                {
                    // ただいまメンテナンスのため一時サービスを停止しております。大変ご不便をおかけいたしますが、今しばらくお待ちください。
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ただいまメンテナンスのため一時サービスを停止しております。大変ご不便をおかけいたしますが、今しばらくお待ちください。");
                    TransitionSystem.bindDialogPositiveButton(() =>
                    {
                            // アップデートの為、シーケンスハンドラに戻る
                            SingletonMonoBehaviour<InitializeDataContainer>.Instance.UnKeepDestory();
                            SceneManager.LoadScene(0);
                    }, false);
                }
                break;
        }
    }

    //! @brief タップ時の終了処理
    public void OnTap()
    {
        // Taps before initialization has finished are ignored.
        if (!SingletonMonoBehaviour<InitializeDataContainer>.Instance.isInit)
        {
            return;
        }

        if (this.toFade)
        {
            return;
        }
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_01);

        CloseButton();

        bool isComplete = false;
        bool isFailed = false;
        // The database is set up before the request so the insert in the callback has a table to
        // write to.
        SQLiteStartUp.SetUpDb();

        //「あそびかた」APIのリクエスト
        Singleton<JsonApiModel>.Instance.GetRequestUrl<List<Dictionary<string, string>>>(
                  "tips.json"
                  , null
                  , null
                  , null
                )
                .ObserveOn(Scheduler.ThreadPool)
                .Subscribe((res) =>
                {
                    // Because of ObserveOn this runs on the thread pool; the response rows go into
                    // the tips table before the flag is set.
                    SQLiteTool.Utility.Insert("tips", res);
                    isComplete = true;
                }, (ex) =>
                {
                    // An error only sets the flag; the blocking callback reacts to it.
                    isFailed = true;
                });

        // The callback returns false while the request is pending, and true once it has either
        // restored the buttons or started the scene change.
        FrontWindowEffecter.BlockingUi(this, () =>
        {
            // On failure the buttons come back so the player can tap again and retry.
            if (isFailed)
            {
                foreach (var ob in CloseObjects)
                {
                    ob.SetActive(true);
                }
                return true;
            }
            if (isComplete)
            {
                var stc = new SceneTransitionConfig();
                stc.SceneName = SceneNameEnum.Login.ToString();
                stc.inTransitionType = TransitionType.BlackFade;
                stc.outTransitionType = TransitionType.BlackFade;
                // The wait between fades shows tips progress.
                stc.waitTransitionType = TransitionWaitType.TipsProgress;
                stc.PreLoadSceneFunc = null;
                stc.EndLoadSceneFunc = null;
                stc.LoadingWait = true;
                stc.Interval = 0.3f;
                stc.AsyncLoad = true;

                FadeSceneTransition.Instance.ChangeScene(stc);

                return true;
            }
            return false;
        });
    }

    private void NextScene()
    {
        CloseButton();
        FadeSceneTransition.Instance.FadeChangeScene(Next);
        // The flag is set after the fade starts, and blocks OnTap from then on.
        this.toFade = true;
    }

    //! @brief  シーン遷移前に、ボタンを非表示化し、誤タップによるイベント発生を防ぐ
    private void CloseButton()
    {
        // Hiding every close object stops stray taps during a transition.
        foreach (var ob in CloseObjects)
        {
            ob.SetActive(false);
        }
    }

    //! @brief ボタン押下時にWebToolScene に行く処理を記述
    public void WebTool()
    {
        CloseButton();
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.WebTool);
    }

    //! @brief ボタン押下時に引き継ぎシーンに行く処理を記述
    public void Transfer()
    {
        // The transfer dialog is handled by TransferAction, with this component passed in.
        TransferAction.OpenTransferDialog(this);
    }

    //! @brief ボタン押下時のADVテストシーンへ移行する処理を記述
    public void AdvDebug()
    {
        CloseButton();
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.AdvDebug);
    }

    //! @brief ボタン押下時のSocketIOテストシーンへ移行する処理を記述
    public void SocketIODebug()
    {
        CloseButton();
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.SocketIODebug);
    }

    public void GoBattle()
    {
        // Sets the target to MultiDebug before the shared fade.
        Next = SceneNameEnum.MultiDebug;
        NextScene();
    }
}
