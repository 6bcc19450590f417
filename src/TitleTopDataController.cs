/*
 * Drives the title screen: it plays the title music, checks connectivity, loads the initialization
 * data and shows the app version and player id. LoadInitializeFile turns the container's ErrorInfo
 * into a dialog for an outdated app or for maintenance. In debug builds without a version file, it
 * shows a chooser for the server environment instead. OnTap proceeds only once the container
 * reports isInit. It then prepares the local database, downloads tips into it and, while the UI is
 * blocked, opens the first-launch window when no login id is stored, or moves to the Login scene
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Assets;
using Revolve.ApiModels;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトルトップ：初期化ファイルの読み込みとログインへの遷移
/// </summary>
public class TitleTopDataController : MonoBehaviour
{
    /// <summary>
    /// Environment chooser, hidden at start and shown only in debug builds when the version file is
    /// missing.
    /// </summary>
    [SerializeField]
    private GameObject AccessDialog;
    [SerializeField]
    private Text versionText;
    /// <summary>
    /// Hidden as a whole when there is no player id; otherwise playerIdText receives the id.
    /// </summary>
    [SerializeField]
    private GameObject playerIdObj;
    [SerializeField]
    private Text playerIdText;

    private void Start()
    {
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(CRISoundPlayer.BgmTypeEnum.BGM_01, true, "Title");
        AccessDialog.SetActive(false);

        // Without a network the initialization file is never loaded, so the only way on is the
        // dialog's return to the Init scene.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", "通信エラーが発生しました。\n電波のよい場所で再度お試しください。", false);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
            }, false);
        }
        else
        {
            StartCoroutine(LoadInitializeFile());
        }

        versionText.gameObject.SetActive(false);
        playerIdText.gameObject.SetActive(false);
        // Runs whether or not the network check passed, so the version and id are shown behind any
        // error dialog.
        SetPlayerInfo();
    }

    /// <summary>
    /// 初期化ファイルを読み込み、バージョン・メンテナンス状態を確認する
    /// </summary>
    private IEnumerator LoadInitializeFile()
    {
        // KeepDestory is called before loading; the maintenance branches below call UnKeepDestory
        // before leaving for Init.
        SingletonMonoBehaviour<InitializeDataContainer>.Instance.KeepDestory();
        // Waits for the container's load to finish before reading ErrorInfo, which reflects that
        // load.
        yield return SingletonMonoBehaviour<InitializeDataContainer>.Instance.LoadInitializeFile(Application.version);

        InitializeDataContainer initData = SingletonMonoBehaviour<InitializeDataContainer>.Instance;
        InitializeDataContainer.ErrorType errorInfo = initData.ErrorInfo;
        switch (errorInfo)
        {
            case InitializeDataContainer.ErrorType.OldVersionApp:
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "新しいバージョンの\nアプリケーションがあります。", false);
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    // Opens the store page and restarts from Init in the same tap.
                    Application.OpenURL(initData.storeURL);
                    FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
                }, false);
                break;

            case InitializeDataContainer.ErrorType.NotFoundInitializeFile:
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ただいまメンテナンスのため\n一時サービスを停止しております。", false);
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    initData.UnKeepDestory();
                    FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
                }, false);
                break;

            case InitializeDataContainer.ErrorType.NotFoundVersionFile:
                // With no version file, the server's maintenance flag and message take precedence
                // over the environment chooser.
                if (initData.maintenanceFlag)
                {
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", initData.maintenanceMessage, false);
                    TransitionSystem.bindDialogPositiveButton(() =>
                    {
                        initData.UnKeepDestory();
                        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
                    }, false);
                }
                else if (Debug.isDebugBuild)
                {
                    // 接続先を選択する
                    AccessDialog.SetActive(true);
                    // The chooser's callback records the selected environment in UriMapper, hides
                    // the chooser and loads that environment's file by its short key. The switch
                    // has no default, so an unlisted type loads nothing.
                    TitleAccessDialogController AccessDialogController = AccessDialog.GetComponent<TitleAccessDialogController>();
                    AccessDialogController.CallBack = type =>
                    {
                        UriMapper.AccessType = type;
                        AccessDialog.SetActive(false);
                        switch (UriMapper.AccessType)
                        {
                            case UriMapper.AccessTypes.Develop:
                                StartCoroutine(initData.LoadEnvironmentFile("dev"));
                                break;
                            case UriMapper.AccessTypes.Stable:
                                StartCoroutine(initData.LoadEnvironmentFile("stab"));
                                break;
                            case UriMapper.AccessTypes.Staging:
                                StartCoroutine(initData.LoadEnvironmentFile("stg"));
                                break;
                            case UriMapper.AccessTypes.Review:
                                StartCoroutine(initData.LoadEnvironmentFile("rev"));
                                break;
                            case UriMapper.AccessTypes.Release:
                                StartCoroutine(initData.LoadEnvironmentFile("prd"));
                                break;
                        }
                    };
                }
                else
                {
                    // Non-debug builds have no chooser and treat a missing version file as
                    // maintenance.
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ただいまメンテナンスのため\n一時サービスを停止しております。", false);
                    TransitionSystem.bindDialogPositiveButton(() =>
                    {
                        initData.UnKeepDestory();
                        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
                    }, false);
                }
                break;

            default:
                // Any other ErrorInfo value stops the flow only when the maintenance flag is set;
                // otherwise no dialog is shown and the screen waits for a tap.
                if (initData.maintenanceFlag)
                {
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", initData.maintenanceMessage, false);
                    TransitionSystem.bindDialogPositiveButton(() =>
                    {
                        initData.UnKeepDestory();
                        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.3f);
                    }, false);
                }
                break;
        }
    }

    /// <summary>
    /// バージョンとプレイヤーIDを表示する
    /// </summary>
    private void SetPlayerInfo()
    {
        versionText.gameObject.SetActive(true);
        playerIdText.gameObject.SetActive(true);

        string[] versions = Application.version.Split('.');
        if (3 <= versions.Length)
        {
            versionText.text = string.Format("{0}.{1}.{2}", versions[0], versions[1], versions[2]);
        }
        else
        {
            versionText.text = "-.-.-";
        }

        string playerId = PlayerPrefsManager.PlayerId;
        if (string.IsNullOrEmpty(playerId))
        {
            // Hides the whole container, label included, instead of showing an empty id.
            playerIdObj.SetActive(false);
        }
        else
        {
            playerIdText.text = playerId;
        }
    }

    /// <summary>
    /// タップでTipsを取得し、初回起動画面またはログインへ進む
    /// </summary>
    public void OnTap()
    {
        // Taps before the initialization data is ready are ignored.
        if (!SingletonMonoBehaviour<InitializeDataContainer>.Instance.isInit)
        {
            return;
        }

        bool isComplete = false;
        bool isFailed = false;
        // The database is set up before the tips request so that the insert in its callback has a
        // target.
        SQLiteStartUp.SetUpDb();
        // The response is a list of string dictionaries, inserted as rows of the tips table.
        Singleton<JsonApiModel>.Instance.GetRequestUrl<List<Dictionary<string, string>>>(UriMapper.ResourceUriToUrl("tips.json"), null, null, null).Subscribe(res =>
        {
            SQLiteTool.Utility.Insert("tips", res);
            isComplete = true;
        }, ex => isFailed = true);

        // The predicate reports completion to BlockingUi. It navigates and returns true once the
        // tips are stored, returns true without navigating on a failed request, and returns false
        // while the request is pending.
        FrontWindowEffecter.BlockingUi(this, () =>
        {
            if (isComplete)
            {
                int loginId = PlayerPrefsManager.LoginId;
                // A negative login id means no account is stored locally, so the first-launch
                // window opens instead of Login.
                if (loginId < 0)
                {
                    gameObject.GetComponent<Window>().asyncOpenWindow("TitleFirstWakeUpWindow");
                }
                else
                {
                    SceneTransitionConfig config = new SceneTransitionConfig();
                    config.SceneName = SceneNameEnum.Login.ToString();
                    config.inTransitionType = TransitionType.BlackFade;
                    config.outTransitionType = TransitionType.BlackFade;
                    config.waitTransitionType = TransitionWaitType.TipsProgress;
                    config.PreLoadSceneFunc = null;
                    config.EndLoadSceneFunc = null;
                    config.LoadingWait = true;
                    config.Interval = 0.3f;
                    config.AsyncLoad = true;
                    FadeSceneTransition.Instance.ChangeScene(config);
                }
                return true;
            }
            // On failure nothing opens and isInit stays set, so the title screen stays up and a
            // later tap runs the request again.
            return isFailed;
        });
    }
}
