/*
 * Runs the my-page top screen. If the purchase manager is not yet initialized, Start subscribes to
 * its state stream and then initializes it; a pending purchase sends its receipt to the server and
 * stores the returned stone balances. StartLoading loads the partner and background images in
 * coroutines, and IsComplete turns true once both callbacks have set their flags. Open fills
 * names, voice, badges and the deck leader thumbnail from the shared OutGameDataContainer, then
 * plays the "In" animation. OnVisibleToggleButtonTap switches between "In" and "Out", sharing
 * isVisibleButton and isButtonAnimation with Open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UniRx;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.IAP;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;

/// <summary>
/// マイページトップのデータ
/// </summary>
class MyPageTopDataController : MonoBehaviour
{
    [SerializeField]
    private Image partnerImage;
    [SerializeField]
    private Image bgImage;
    [SerializeField]
    private GameObject[] PerspectiveButtonObjects;
    /// <summary>
    /// 通知ボタン一覧
    /// </summary>
    [SerializeField]
    private GameObject[] NoticeButtonObjects;
    /// <summary>
    /// プレゼントボタン一覧
    /// </summary>
    [SerializeField]
    private GameObject[] PresentButtonObjects;
    /// <summary>
    /// パートナーグッズ通知ボタン一覧
    /// </summary>
    [SerializeField]
    private GameObject[] PartnerButtonObjects;

    /// <summary>
    /// チャーム数表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject MissionCountObject;

    [SerializeField]
    private GameObject SoloCountObject;
    [SerializeField]
    private GameObject MultiCountObject;
    /// <summary>
    /// お知らせ数表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject NoticeCountObject;
    /// <summary>
    /// プレゼント数表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject PresentCountObject;
    /// <summary>
    /// パートナーグッズ数表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject PartnerCountObject;
    /// <summary>
    /// ミッションチャームの下数表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject CountAreaObject;

    [SerializeField]
    private GameObject PartnerNameObject;
    [SerializeField]
    private GameObject DeckNameObject;

    [SerializeField]
    private GameObject DeckLeaderObject;

    /// <summary>
    /// ActiveCountObjects is declared here but never assigned or read in the methods shown.
    /// </summary>
    private List<GameObject> ActiveCountObjects;

    /// <summary>
    /// ボタンを表示しているかどうか
    /// </summary>
    private bool isVisibleButton;
    /// <summary>
    /// ボタンのアニメーション中かどうか
    /// </summary>
    private bool isButtonAnimation;

    /// <summary>
    /// パートナー画像の読み込み完了しているか
    /// </summary>
    private bool isPatnerComplete;

    /// <summary>
    /// 背景画像の読み込み完了しているか
    /// </summary>
    private bool isBgComplete;

    [SerializeField]
    private Animator MainButtonAnimation;

    /// <summary>
    /// 情報取得完了しているか
    /// </summary>
    public bool IsComplete {
        get {
            // Both flags must be set, so a caller polling this waits for the partner image and the
            // background image.
            return isPatnerComplete && isBgComplete;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        // All three subscriptions and Initialize are set up only when initialization has not
        // happened yet. If the manager is already initialized, Start does nothing.
        if (SingletonMonoBehaviour<IAPManager>.Instance.IsInitialized == false) {
            // Each subscription takes only the first matching state (First) and then completes.
            // AddTo disposes the subscription when this component's GameObject is destroyed.
            SingletonMonoBehaviour<IAPManager>.Instance.ChangePurchaseStateObservable
                .Where(x => x == global::Revolve.Utility.IAP.IAPManager.IAPStateType.InitializeFailed)
                .First()
                .Subscribe(_ =>
                {
                    Debug.Log("IAP Initialize Failed...");
                })
                .AddTo(this);
            SingletonMonoBehaviour<IAPManager>.Instance.ChangePurchaseStateObservable
                .Where(x => x == global::Revolve.Utility.IAP.IAPManager.IAPStateType.Initialized)
                .First()
                .Subscribe(_ =>
                {
                    Debug.Log("IAP Initialize Success!!!");
                })
                .AddTo(this);
            // Only the first PurchasePending state seen after Start is handled by this
            // subscription.
            SingletonMonoBehaviour<IAPManager>.Instance.ChangePurchaseStateObservable
                .Where(x => x == global::Revolve.Utility.IAP.IAPManager.IAPStateType.PurchasePending)
                .First()
                .Subscribe(_ =>
                {
                    /**
                        Purchase 時使うように実装
                     */
                    PurchaseEventArgs ev = SingletonMonoBehaviour<IAPManager>.Instance.GetPurchaseEvent();

                    // A null purchase event is ignored: no dialog opens and no request is sent.
                    if (ev != null)
                    {

                        // This buttonless dialog stays open while the server request runs. The
                        // success callback below closes it.
                        TransitionSystem.openDialog("Dialog/NoButtonDialog", R_M.Msg("3_1_1", string.Empty));

                        Dictionary<string, string> parameter = new Dictionary<string, string>();

                        // The receipt string is JSON. Its "Payload" field is itself a JSON string,
                        // so it is parsed a second time to read "signature" and "json".
                        LitJson.JsonData receipt = LitJson.JsonMapper.ToObject(ev.purchasedProduct.receipt);
                        /** Payload */
                        string Payload =  (string)receipt["Payload"];
                        LitJson.JsonData jPayload = LitJson.JsonMapper.ToObject(Payload);
                        string signature = (string)jPayload["signature"];
                        string json = (string)jPayload["json"];
                        
                        // The server request carries three parameters: the inner json, its
                        // signature and the store transaction id.
                        parameter.Add("receipt", json);
                        parameter.Add("signature", signature);
                        parameter.Add("transaction_id", ev.purchasedProduct.transactionID);
                
                        /** UserSessionのID */
                        SessionModel session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        
                        /** API通信 */
                        Singleton<JsonApiModel>.Instance
                            .GetRequest<ShopPurchaseResponse>("shop/purchase", parameter, session.GetHeaderData(), null)
                            .Subscribe(res => {
                                // 課金成功

                                // 購入したIDを取得
                                ShopModel shop = Revolve.Models.ShopModel.GetAll().Find(x => x.ModelData.purchaseId == ev.purchasedProduct.definition.storeSpecificId);

                                // Appsfyer計測
                                if(shop != null) {
                                    // A shop entry is matched by comparing purchaseId with the
                                    // product's storeSpecificId. If none matches, tracking and the
                                    // purchase total are skipped, but completion and the stone
                                    // update below still run.
                                    AppsFlyerHelper.SendPurchaseEvent(shop.ModelData.purchaseId, shop.ModelData.name, shop.ModelData.price.ToString(), "JPY");
                                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.SetTotalPurchase(shop.ModelData.price);
                                }
                
                                // The purchase is reported complete only inside the success
                                // callback, after the server has answered. It is reported by
                                // definition id, not by the store-specific id used for the lookup.
                                SingletonMonoBehaviour<IAPManager>.Instance.OnCompletePurchase(ev.purchasedProduct.definition.id);
                
                                // The server's free and paid stone counts replace the local
                                // values. ChangeUserModel is called after both are assigned.
                                SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StoneFree = res.StoneFree;
                                SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment = res.StonePayment;
                                SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
                
                                // The progress dialog is closed before the result dialog opens.
                                // The result dialog's positive button is bound to an empty
                                // delegate.
                                TransitionSystem.closeDialog();
                                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("3_1_2", string.Empty));
                                TransitionSystem.bindDialogPositiveButton(delegate () { }, false);
                            });

                    }


                })
                .AddTo(this);

            // Subscriptions are registered before Initialize, so state changes raised during
            // initialization reach them.
            SingletonMonoBehaviour<IAPManager>.Instance.Initialize();
        }
    }

    /// <summary>
    /// ロード開始
    /// </summary>
    public void StartLoading() {
        // Only the partner flag is reset, so IsComplete stays false until the new partner image
        // arrives.
        isPatnerComplete = false;

        UserPartnerModel partner = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentUserPartnerModel();
        // The texture becomes a sprite over its whole area with its pivot at the bottom-left. For
        // example, a 512x1024 texture gives Rect(0, 0, 512, 1024).
        StartCoroutine(AssetBundleHelper.Partner.LoadFullImage(partner.ModelData.PartnerId, partner.ModelData.CostumeId, (tex) => {
            partnerImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            isPatnerComplete = true;
        }));

        // Nothing in this class resets isBgComplete. After the first background load finishes,
        // later calls keep the existing sprite and skip loading.
        if (!isBgComplete)
        {
            StartCoroutine(AssetBundleHelper.Adv.LoadBg("bg_007", (tex) => {
                bgImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                isBgComplete = true;
            }));
        }
    }

    public void Close() {
        // Unloads the voice cue sheet that Open set up through the PlayVoiceHelper on the same
        // GameObject.
        gameObject.GetComponent<PlayVoiceHelper>().Close();

    }

    /// <summary>
    /// データ開く
    /// </summary>
    public void Open() {
        // Clearing the partner flag makes IsComplete false until the partner image callback in
        // StartLoading runs again.
        isPatnerComplete = false;

        // パートナー情報
        UserPartnerModel partner = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentUserPartnerModel();
        Revolve.Models.PartnerDataModel pMaster = partner.GetPartnerMasterModel();
        PartnerNameObject.GetComponent<Text>().text = pMaster.ModelData.Name;

        // Loads the partner's voice cue sheet under BattleVoiceName. Close releases it.
        gameObject.GetComponent<PlayVoiceHelper>().SetUp(pMaster.ModelData.BattleVoiceName);

        // デッキ情報
        DeckModel deck = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentDeck();
        DeckNameObject.GetComponent<Text>().text = deck.ModelData.Name;

        // 個数表記を非表示
        CountAreaObject.SetActive(false);

        // Every badge is hidden first, so only those recomputed below become visible again.
        MissionCountObject.SetActive(false);
        SoloCountObject.SetActive(false);
        MultiCountObject.SetActive(false);
        NoticeCountObject.SetActive(false);
        PresentCountObject.SetActive(false);
        PartnerCountObject.SetActive(false);

        /**--------------------------
        ミッション関連
        --------------------------*/
        int missionCount = 0;

        // イベントミッション
        missionCount += MissionManager.GetEventMissions().FindAll(x => x.Item1.State == UserMissionModel.MissionState.Succeed).Count;
        // ノーマルミッション
        missionCount += MissionManager.GetNormalMissions().FindAll(x => x.Item1.State == UserMissionModel.MissionState.Succeed).Count;
        // 実績ミッション
        missionCount += MissionManager.GetAchieveMissions().FindAll(x => x.Item1.State == UserMissionModel.MissionState.Succeed).Count;

        // The mission badge shows "!" rather than the number. For example, 2 succeeded event
        // missions, 0 normal and 1 achievement give 3, which shows "!". At 0 the badge stays
        // hidden.
        if (missionCount > 0) {
            // The true argument includes inactive children, which is needed because the badge
            // object was deactivated above.
            MissionCountObject.GetComponentInChildren<Text>(true).text = "!";
            MissionCountObject.SetActive(true);
        }

        /**--------------------------
        プレゼント関連
        --------------------------*/
        OutGameDataContainer outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        // Counts presents in the user's present map that are not yet received.
        int presentCount = outGameData.UserPresentMap.Values
                               .Where(x => x.IsNotYetReceived())
                               .Count();

        string presentTxt = String.Empty;
        string noticeTxt = string.Empty;
        string partnerTxt = string.Empty;

        // The present badge shows when the update flag is set, even if no unreceived presents are
        // counted.
        if (
            outGameData.IsUpdatePresent ||
            presentCount > 0
        ) {
            presentTxt = "!";
        }

        // Counts notices whose start time is strictly after the last read time. A notice starting
        // exactly at that time is not counted.
        DateTime lastReadDate = PlayerPrefsManager.InfoLastReadDate;
        int informationCount = outGameData.InformationMap.Values
                                   .Where(x => lastReadDate < x.StartAtDateTime)
                                   .Count();
        if (
            outGameData.IsUpdateInformation ||
            informationCount > 0
        ) {
            noticeTxt = "!";
        }

        if( CheckPartnerGoodsInfo() ) {
            partnerTxt = "!";
        }

        // An empty text selects the plain button variant and hides the count. "!" selects the
        // badge variant.
        SetButtonAndCount(noticeTxt, NoticeButtonObjects, NoticeCountObject);
        SetButtonAndCount(presentTxt, PresentButtonObjects, PresentCountObject);
        SetButtonAndCount(partnerTxt, PartnerButtonObjects, PartnerCountObject);

        // デッキカード情報
        var cardIconImage = DeckLeaderObject.gameObject.GetComponent<Image>();
        // The deck is looked up again by CurrentDeckId, and its leader card's large thumbnail
        // replaces the icon when the coroutine delivers it.
        DeckModel deckModel = outGameData.DeckList.FirstOrDefault(x => x.ModelData.DeckId == outGameData.CurrentDeckId);

        StartCoroutine(AssetBundleHelper.Card.LoadThumbLarge(deckModel.GetLeaderCard(), (s) => {
            cardIconImage.sprite = s;
        }));



        // While "In" plays, the buttons count as hidden and animating, so OnVisibleToggleButtonTap
        // ignores taps until the callback clears the flag.
        isVisibleButton = false;
        isButtonAnimation = true;
        PlayMainAnimationAsObservable("In")
            .Subscribe(_ =>
            {
                isVisibleButton = true;
                isButtonAnimation = false;

                // The count area appears only after "In" finishes, keeping the badges hidden
                // during the animation.
                CountAreaObject.SetActive(true);


                // The tutorial dialog starts only while the stored first-visit value is 0.
                if (PlayerPrefsManager.FirstMypageTransition == 0) {
                    StartCoroutine(StartFirstDialog());

                }

            });
    }


    /// <summary>
    /// ファーストダイアログ
    /// </summary>
    IEnumerator StartFirstDialog() {
        // Waits one second after the "In" animation before opening the tutorial.
        yield return new WaitForSeconds(1.0f);
        TextureDialog dialog = TransitionSystem.openDialog<TextureDialog>("Dialog/TextureDialog");
        // Six tutorial pages are loaded from Resources in display order.
        dialog.SetTextrue(new List<Sprite>() {
                            Resources.Load<Sprite>("Common/Tutorial/img_first_01"),
                            Resources.Load<Sprite>("Common/Tutorial/img_first_02"),
                            Resources.Load<Sprite>("Common/Tutorial/img_first_03"),
                            Resources.Load<Sprite>("Common/Tutorial/img_first_04"),
                            Resources.Load<Sprite>("Common/Tutorial/img_first_05"),
                            Resources.Load<Sprite>("Common/Tutorial/img_first_06"),
        });
        dialog.SetOnClose(() => {
            // The first-visit value becomes 1 only when the dialog closes. If it is never closed,
            // the tutorial shows again on the next Open.
            PlayerPrefsManager.FirstMypageTransition = 1;
        });

    }


    /// <summary>
    /// Returns true when the current partner has at least one active reward that has not yet been
    /// exchanged.
    /// </summary>
    private bool CheckPartnerGoodsInfo() {
        string partnerId = OutGameDataContainer.Instance.UserModel.ModelData.PartnerId;
        UserPartnerModel partner = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserPartner(partnerId);
        PartnerDataModel master = PartnerDataModel.GetPartner(partnerId);

        // A null StartAt or EndAt leaves that side open. StartAt is inclusive and EndAt exclusive,
        // both compared with local DateTime.Now.
        List<PartnerRewardModel> partnerRewardModelList = PartnerRewardModel.GetPartnerReward(master.ModelData.RewardGroup)
            .FindAll(x =>
                (x.ModelData.StartAt == null || x.ModelData.StartAt <= DateTime.Now)
                &&
                (x.ModelData.EndAt == null || DateTime.Now < x.ModelData.EndAt)
            );

        List<UserExchangeModel> userExchangeModelList = OutGameDataContainer.Instance.GetUserExchanges("partner");

        // An exchange counts as done only when its Count is above zero. Entries with Count 0 are
        // left out.
        List<string> exchangedIds = userExchangeModelList.FindAll(x => x.ModelData.Count > 0)
                                                .Select(x => x.ModelData.ExchangeId)
                                                .ToList();

        // For example, active rewards A, B and C with exchanges A (count 1) and B (count 0) give
        // exchangedIds [A]. FindIndex then stops at B, index 1, so the method returns true. If
        // every reward is exchanged or none is active, the index is -1 and the result is false.
        int num = partnerRewardModelList.FindIndex(x => exchangedIds.Contains(x.ModelData.ExchangeId) == false);

        return ( num >= 0 );
    }

    /// <summary>
    /// オブジェクトをノーマル/個数表記付きにする
    /// </summary>
    /// <param name="txt">通知用テキスト</param>
    /// <param name="buttons">個数表記付きボタン[0], ノーマルボタン[1]</param>
    /// <param name="count">個数表記オブジェクト</param>
    private void SetButtonAndCount(string txt, GameObject[] buttons, GameObject count) {
        // buttons must hold at least two entries: [0] is the badge variant and [1] is the plain
        // variant. Exactly one of them ends up active.
        if (string.IsNullOrEmpty(txt)) {
            /** ノーマル */
            buttons[0].SetActive(false);
            buttons[1].SetActive(true);

            count.SetActive(false);
        }
        else {
            /** 個数表記付き */
            buttons[0].SetActive(true);
            buttons[1].SetActive(false);

            // Inactive children are searched so the text can be set before the count object is
            // activated.
            count.GetComponentInChildren<Text>(true).text = txt;
            count.SetActive(true);
        }
    }

    void OnEnable() {
    }

    /// <summary>
    /// アニメーション
    /// </summary>
    /// <returns></returns>
    IEnumerator StartAnime() {
        // Hides the count area and all perspective buttons, then shows the buttons one at a time
        // every 0.125 s. With 4 buttons that is 0.125 + 4×0.125 + 0.5 = 1.125 s before the count
        // area returns.
        CountAreaObject.SetActive(false);

        foreach (GameObject obj in PerspectiveButtonObjects) {
            obj.SetActive(false);
        }
        yield return new WaitForSeconds(0.125f);
        foreach (GameObject obj in PerspectiveButtonObjects) {
            obj.SetActive(true);
            yield return new WaitForSeconds(0.125f);
        }
        yield return new WaitForSeconds(0.5f);

        CountAreaObject.SetActive(true);
        // The count area is active again but at alpha 0.
        CountAreaObject.GetComponent<AlphaController>().SetAlpha(0.0f);
    }

    /// <summary>
    ///   メインボタンのアニメーションを再生し、終了通知を行う Observableを取得する
    /// </summary>
    private IObservable<Unit> PlayMainAnimationAsObservable(string name)
    {
        // The coroutine starts only when the observable is subscribed, so each Subscribe plays the
        // animation.
        return Observable
            .FromCoroutine<Unit>((observer) => PlayMainAnimationCoroutine(observer, name));
    }

    /// <summary>
    ///   メインボタンのアニメーションを再生し、終了通知を行うコルーチン
    /// </summary>
    private IEnumerator PlayMainAnimationCoroutine(IObserver<Unit> observer, string name)
    {
        // The one-frame yield lets the animator enter the new state. Without it the state info
        // could still describe the previous state, which may already have reached 1.0 and end the
        // wait at once.
        MainButtonAnimation.Play(name);

        yield return null;

        while (true)
        {
            // If the Animator is destroyed while waiting, the coroutine ends without OnNext, and
            // subscriber callbacks do not run.
            if (MainButtonAnimation == null) yield break;
            // 「再生対象のアニメーション」が終了するのを待つ
            var currentAnimatorState = MainButtonAnimation.GetCurrentAnimatorStateInfo(0);
            // normalizedTime counts completed passes of the state. For example, 0.6 means 60%
            // through the first pass and keeps waiting, while 1.0 or more ends the loop.
            if (currentAnimatorState.normalizedTime < 1.0f)
            {
                // 規定時間が経るまでは毎フレーム繰り返し
                yield return null;
            }
            else
            {
                // 規定時間に達したら抜ける
                break;
            }
        }

        // 最後に終了通知を発行する
        observer.OnNext(Unit.Default);
        // OnNext fires before OnCompleted, so subscribers receive exactly one Unit.
        observer.OnCompleted();
    }

    /// <summary>
    ///   下にボタン表示切替のボタンが押された
    /// </summary>
    public void OnVisibleToggleButtonTap()
    {
        // Taps during any running animation are dropped, so "In" and "Out" never overlap.
        if (isButtonAnimation) return;

        if (isVisibleButton)
        {
            isButtonAnimation = true;
            // On "Out" the count area hides immediately, while on "In" it reappears only after the
            // animation completes.
            CountAreaObject.SetActive(false);
            PlayMainAnimationAsObservable("Out")
                .Subscribe(_ =>
                {
                    isVisibleButton = false;
                    isButtonAnimation = false;
                });
        }
        else
        {
            isButtonAnimation = true;
            PlayMainAnimationAsObservable("In")
                .Subscribe(_ =>
                {
                    isVisibleButton = true;
                    isButtonAnimation = false;
                    CountAreaObject.SetActive(true);
                });
        }
    }
}
