/*
 * Drives the login loading screen. Start runs the Login coroutine when OutGameDataContainer holds
 * no session and ReLogin when it does, wrapping it as a UniRx observable and passing each reported
 * float to FadeSceneTransition as gauge progress. SetUp stores the session and turns the main/main
 * profile response into models kept by OutGameDataContainer. ReLogin ends by setting isCompleate,
 * which Update polls so that ChangeNext runs once and either starts the tutorial quest or fades to
 * the Mypage scene. Failures end the loading display and open a dialog whose button leads back to
 * Title through EndScene.
 */
#region using statements
using Assets;
using Assets.Revolve.Scripts.Utility.Assets;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using System.Collections.Generic;
using System.Linq;
#endregion

public partial class LoginLogic : MonoBehaviour
{
	// プログレスゲージの設定
	private const float PRLogin = 0.01f;           // ログイン進捗割合
	/// <summary>
	/// With PRLogin, these six shares add up to 1.0 (0.01 + 0.01 + 0.08 + 0.7 + 0.1 + 0.1), the
	/// same 0 to 1 span that ReLogin reports from 0.0 to 1.0.
	/// </summary>
	private const float PRMasterAPI = 0.01f;       // マスターAPI進捗割合
	private const float PRMasterInsert = 0.08f;    // マスターデータのインサート進捗割合
	private const float PRAssetDownload = 0.7f;    // アセットダウンロード進捗割合
	private const float PRAdvDownload = 0.1f;      // アドベンチャーデータダウンロードかかる割合
	private const float PRSoundDownload = 0.1f;    // サウンドデータダウンロード割合

	/// <summary>
	/// Set at the end of ReLogin; Update reads it every frame to learn that loading has finished.
	/// </summary>
	private bool isCompleate = false;
	/// <summary>
	/// Keeps ChangeNext from starting more than once: Update sets it just before starting the
	/// coroutine, and Start resets it.
	/// </summary>
	private bool isSend = false;
	Revolve.Utility.SceneNameEnum Next = SceneNameEnum.Mypage;

	void Start()
	{
        // The device stays awake during loading; Update restores the system setting once loading
        // completes.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        isSend = false;
		// The container is made to survive scene loads only on the first pass; EndScene undoes
		// this with UnKeepDestory before returning to Title.
		if (!OutGameDataContainer.Instance.IsInit)
		{
			OutGameDataContainer.Instance.KeepDestory();
			OutGameDataContainer.Instance.SetIsInit(true);
		}

        // A session already held by the container selects ReLogin; without one, the Login
        // coroutine runs.
        SessionModel session = OutGameDataContainer.Instance.SessionModel;
        if (session == null)
        {
            Observable.FromCoroutine<float>(observer => Login(observer))
                .Subscribe(_ =>
                {
                    FadeSceneTransition.Instance.UpdateProgress(_);
                }, exception =>
                {
                    FadeSceneTransition.Instance.EndSceneLoading();
                    // An empty message marks an error whose dialog was already shown, as SetUp
                    // arranges for ApiException, so no second dialog opens.
                    if (!string.IsNullOrEmpty(exception.Message))
                    {
                        // ダイアログ表示
                        ShowErrorDialog(exception);
                    }
                });
        }
        else
        {
            Observable.FromCoroutine<float>(observer => ReLogin(observer))
                .Subscribe(_ =>
                {
                    FadeSceneTransition.Instance.UpdateProgress(_);
                }, exception =>
                {
                    FadeSceneTransition.Instance.EndSceneLoading();
                    if (!string.IsNullOrEmpty(exception.Message))
                    {
                        // ダイアログ表示
                        ShowErrorDialog(exception);
                    }
                });
        }
	}

	/// <summary>
	/// Returns to Title after an error: the loading display ends, the scene change waits until the
	/// fade stops, and then the stored next scene and window are cleared and the container no
	/// longer survives scene loads.
	/// </summary>
	IEnumerator EndScene()
	{
		FadeSceneTransition.Instance.EndSceneLoading();
		while (FadeSceneTransition.Instance.IsFading.Value)
		{
			yield return 0;
		}
        OutGameDataContainer.Instance.ClearNextSceneAndWindow();
        OutGameDataContainer.Instance.UnKeepDestory();
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Title, 0.3f);
		yield return 0;
	}
    /// <summary>
    /// 再ログイン処理
    /// </summary>
    /// <param name="observer"></param>
    /// <returns></returns>
    IEnumerator ReLogin(System.IObserver<float> observer)
	{
        observer.OnNext(0.0f);
        yield return 0;

		// ReLogin does not call SetUp; it reloads assets and sound and relies on the user data the
		// container already holds.
		yield return LoadAssetBundles(0, 1.0f, observer);

        // The Common/CRI resource is instantiated when no sound player exists, before
        // CRISoundPlayer.Instance is used below.
        if (CRISoundPlayer.Instance == null)
        {
            yield return this.ResourcesAsyncLoadAsObservable<GameObject>("Common/CRI", null).StartAsCoroutine(
                o => Instantiate(o));
        }

        //BGM,SEを開放含めた再読み込み
        CRISoundPlayer.Instance.BGMStop("Title");
		// The Title and SE cue sheets are released before Bgm and SE load, so the SE sheet is
		// loaded again and the Title sheet is dropped.
		CRISoundPlayer.Instance.UnloadCueSeet("Title");
		CRISoundPlayer.Instance.UnloadCueSeet("SE");
		CRISoundPlayer.Instance.LoadFile("Bgm");
		CRISoundPlayer.Instance.LoadFile("SE");

		// ボリュームセッティング
		CRISoundPlayer.Instance.UpdateVolume();

		// Progress 1.0 is sent before isCompleate is set; Update then starts ChangeNext on its
		// next frame.
		observer.OnNext(1.0f);
        isCompleate = true;
	}

	class JsonData
	{
		public string FileName;
		public string Hash;
	}

	/// <summary>
	/// Stores the session, requests main/main with that session's headers, and copies the user,
	/// decks, cards, titles, presents, information and other profile parts into
	/// OutGameDataContainer.
	/// </summary>
	IEnumerator SetUp(SessionModel session)
	{
		yield return 0;
		OutGameDataContainer.Instance.SetSessionModel(session);

		HTTP.Headers header = session.GetHeaderData();

		UserProfileResponse userProfileRes = null;
		Exception profileError = null;
		// The request is awaited as a coroutine. Success fills userProfileRes and failure fills
		// profileError; a null response with no error falls through to the generic message below.
		yield return Singleton<JsonApiModel>.Instance.GetRequest<UserProfileResponse>(
			"main/main",
			header,
			null)
			.StartAsCoroutine(response => userProfileRes = response,
				exception => profileError = exception);

		// JsonApiModel has already shown the dialog for an ApiException, so that one ends with an
		// empty message; any other failure is rethrown, so Start's handler shows a dialog for it.
		if (userProfileRes == null)
		{
			throw profileError is ApiException ? new Exception(string.Empty) : profileError ?? new Exception("UserProfileResponse is null");
		}

		// The player id is written to PlayerPrefs before any conversion, so it stays saved even if
		// a later step throws.
		PlayerPrefsManager.SetPlayerId(userProfileRes.user.PlayerId);
		UserModel user = userProfileRes.user.ToModel<UserModel, UserModelData>();

		List<DeckModel> deckList = new List<DeckModel>();
		foreach (var deck in userProfileRes.deckList)
		{
			deckList.Add(deck.ToModel<DeckModel, DeckModelData>());
		}

		List<UserCardModel> userCardList = new List<UserCardModel>();
		foreach (var userCard in userProfileRes.userCardList)
		{
			userCardList.Add(userCard.ToModel<UserCardModel, UserCardModelData>());
		}

		List<string> userTitleIdList = new List<string>();
		foreach (var title in userProfileRes.titleIdList)
		{
			// Only each entry's title_id value is kept.
			userTitleIdList.Add(title["title_id"]);
		}

		Dictionary<string, UserPresentModel> presntMap = new Dictionary<string, UserPresentModel>();
		foreach (var presentData in userProfileRes.PresentDataList)
		{
			// Presents are keyed by PresentId. A repeated id makes Dictionary.Add throw, which
			// ends SetUp before any of the container setters below run.
			presntMap.Add(presentData.PresentId, presentData.ToModel<UserPresentModel, UserPresentModelData>());
		}

		Dictionary<string, MasterInformationModel> informationMap = new Dictionary<string, MasterInformationModel>();
		foreach (var infoData in userProfileRes.InformationDataList)
		{
			// As with presents, a repeated InformationId throws and stops SetUp here.
			informationMap.Add(infoData.InformationId, infoData.ToModel<MasterInformationModel, MasterInformationModelData>());
		}

		//保持データセット
		OutGameDataContainer.Instance.SetUserModel(user);
		OutGameDataContainer.Instance.SetDeckList(deckList);
		// Cards pass through UserCardModel.Sort with option eNone before they are stored.
		OutGameDataContainer.Instance.SetCardList(UserCardModel.Sort(userCardList, CardModel.SortOption.eNone));
		OutGameDataContainer.Instance.SetUserTitleIdList(userTitleIdList);
		OutGameDataContainer.Instance.SetUserPartners(userProfileRes.userPartnerList);
		OutGameDataContainer.Instance.SetUserExchanges(userProfileRes.userExchangeList);
		OutGameDataContainer.Instance.SetUserItems(userProfileRes.userItems.Item);
		OutGameDataContainer.Instance.SetUserCostumeItems(userProfileRes.userItems.CostumeItem);
		OutGameDataContainer.Instance.SetManagementMap(userProfileRes.ManagementPackList);
		// Achievement missions and event missions go into the same received list, one after the
		// other.
		OutGameDataContainer.Instance.Mission.InsertReceivedList(userProfileRes.AchieveMission);
		OutGameDataContainer.Instance.Mission.InsertReceivedList(userProfileRes.EventMission);
		OutGameDataContainer.Instance.Multi.SetRankMatchData(userProfileRes.RankMatchData);
		OutGameDataContainer.Instance.Quests.SetUserQuests(userProfileRes.userQuests);

		OutGameDataContainer.Instance.IsCreateGlobalNavi = true;

		OutGameDataContainer.Instance.SetPresentMap(presntMap);
        OutGameDataContainer.Instance.SetInformationMap(informationMap);
		// Only the first stocked quest's quest_id is kept; with an empty list, stockExQuestId
		// keeps whatever value it had.
		if (0 < userProfileRes.StockQuestIdlist.Count)
        {
			OutGameDataContainer.Instance.Quests.stockExQuestId = userProfileRes.StockQuestIdlist[0]["quest_id"];
        }
		//トータル課金金額
		OutGameDataContainer.Instance.InitTotalPurchase(userProfileRes.MonthlyPaymentData.MonthlyPayment, userProfileRes.MonthlyPaymentData.MonthlyAt.Value);

		yield return 0;
	}

	/// <summary>
	/// Polls for the end of loading. The first frame that finds isCompleate set restores the sleep
	/// timeout, sets isSend and starts ChangeNext; later frames do nothing.
	/// </summary>
	void Update()
	{
		if (isCompleate == true && isSend == false)
		{
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            isSend = true;
			StartCoroutine(ChangeNext());
		}
	}

	/// <summary>
	/// Error callback shared by the requests in ChangeNext; only errors that are not ApiException
	/// reach the dialog.
	/// </summary>
	private void OnRequestError(Exception exception)
	{
		// JsonApiModel has already shown the dialog for an ApiException.
		if (exception is ApiException)
			return;
		ShowErrorDialog(exception);
	}

	/// <summary>
	/// Closes any open dialog, then shows a single-button dialog with the exception message.
	/// Pressing the button closes it and starts EndScene, which returns the player to Title.
	/// </summary>
	private void ShowErrorDialog(Exception exception)
	{
		TransitionSystem.closeDialog(true);
		TransitionSystem.openDialog("Dialog/SingleButtonDialog", string.Format("エラーが発生しました。\nMessage:{0}", exception.Message), true);
		TransitionSystem.bindDialogPositiveButton(delegate ()
		{
			TransitionSystem.closeDialog(true);
			StartCoroutine(this.EndScene());
		}, true);
	}

	/// <summary>
	/// Decides where to go after loading, once the fade ends. A tutorial state below
	/// TutorialStateBattleEnd reports the data-load state and starts the tutorial quest. A state at
	/// or past BattleEnd that is not TutorialStateFinish records Finish and reports it before
	/// fading to Next. TutorialStateFinish fades to Next directly.
	/// </summary>
	IEnumerator ChangeNext()
	{
		FadeSceneTransition.Instance.EndSceneLoading();
		// No request or scene change starts until the loading fade has stopped.
		yield return new WaitUntil(() => !FadeSceneTransition.Instance.IsFading.Value);

		if(FadeSceneTransition.Instance != null)
        {
            int tutorial_state = PlayerPrefsManager.TutorialState;
            // チュートリアルゼロ
            if (tutorial_state < Revolve.Config.Config.TutorialStateBattleEnd)
            {
                // The query is ?tutorial_state= followed by TutorialStateTutorialDataLoad; the
                // quest start request is sent only after the server accepts it.
                string getParam = "?tutorial_state=" + Revolve.Config.Config.TutorialStateTutorialDataLoad;

                SessionModel session = OutGameDataContainer.Instance.SessionModel;
                JsonApiModel jsonApi = Singleton<JsonApiModel>.Instance;
                jsonApi.GetRequest<SuccessResponse>(
                    "account/tutorial_state" + getParam,
                    session.GetHeaderData(), null)
                    .Subscribe(_ =>
                    {
                        StoryQuestModel tutorialQuestModel = StoryQuestModel.GetQuest(Revolve.Config.Config.TutorialQuestId);
                        QuestCommonData tutorialQuestData = tutorialQuestModel.ToCommonData();

                        var deck = OutGameDataContainer.Instance.GetCurrentDeck();
                        HTTP.Headers header = OutGameDataContainer.Instance.SessionModel.GetHeaderData();
                        var partenerId = OutGameDataContainer.Instance.UserModel.ModelData.PartnerId;
                        // The quest always uses deck 1 with the current deck's leader card, for
                        // example ?quest_id=Q&deck_id=1&main_card_id=C&partner_id=P.
                        string param = "?quest_id=" + tutorialQuestData.QuestId
                                        + "&deck_id=1"
                                        + "&main_card_id=" + deck.GetLeaderCard().ModelData.CardId
                                        + "&partner_id=" + partenerId;

                        jsonApi.GetRequest<QuestStartResponse>(
                            "quest/quest_start" + param,
                            header, null)
                            .Subscribe(res =>
                            {
                                MatchQuestDataController.EnterQuest(res, tutorialQuestData);
                            }, OnRequestError);
                    }, OnRequestError);
            }
            // その後
            else if (tutorial_state >= Revolve.Config.Config.TutorialStateBattleEnd && tutorial_state != Revolve.Config.Config.TutorialStateFinish)
            {
                // The local state becomes Finish before the request, so it stays Finish even if
                // the request fails and the error dialog appears.
                PlayerPrefsManager.SetTutorialState(Revolve.Config.Config.TutorialStateFinish);
                string getParam = "?tutorial_state=" + Revolve.Config.Config.TutorialStateFinish;

                SessionModel session = OutGameDataContainer.Instance.SessionModel;
                JsonApiModel jsonApi = Singleton<JsonApiModel>.Instance;
                jsonApi.GetRequest<SuccessResponse>(
                    "account/tutorial_state" + getParam,
                    session.GetHeaderData(), null)
                    .Subscribe(res =>
                    {
                        // The scene change waits for the server to accept Finish; on failure
                        // OnRequestError runs instead and no transition starts.
                        var changeConfig = new SceneTransitionConfig
                        {
                            SceneName = Next.ToString(),

                            // トランジション設定
                            inTransitionType = TransitionType.BlackFade,
                            outTransitionType = TransitionType.BlackFade,
                            waitTransitionType = TransitionWaitType.None,

                            // ローディング終了前に呼ばれる処理
                            PreLoadSceneFunc = null,

                            // ローディング終了後に呼ばれる処理
                            EndLoadSceneFunc = null,

                            // ローディングを表示するかどうか
                            LoadingWait = true,

                            // シーン遷移後の待ち時間
                            Interval = 0.3f,

                            // シーン読み込みの有無
                            AsyncLoad = true
                        };

                        FadeSceneTransition.Instance.ChangeScene(changeConfig);
                    }, OnRequestError);
            }
            else
            {
                // Tutorial already finished, so no request is made and the transition starts at
                // once.
                var changeConfig = new SceneTransitionConfig
                {
                    SceneName = Next.ToString(),

                    // トランジション設定
                    inTransitionType = TransitionType.BlackFade,
                    outTransitionType = TransitionType.BlackFade,
                    waitTransitionType = TransitionWaitType.None,

                    // ローディング終了前に呼ばれる処理
                    PreLoadSceneFunc = null,

                    // ローディング終了後に呼ばれる処理
                    EndLoadSceneFunc = null,

                    // ローディングを表示するかどうか
                    LoadingWait = true,

                    // シーン遷移後の待ち時間
                    Interval = 0.3f,

                    // シーン読み込みの有無
                    AsyncLoad = true
                };

                FadeSceneTransition.Instance.ChangeScene(changeConfig);
            }
		}
		else
        {
			// Without a FadeSceneTransition instance, the scene loads directly, with no tutorial
			// check and no transition.
			SceneManager.LoadSceneAsync(Next.ToString());
        }
	}
}
