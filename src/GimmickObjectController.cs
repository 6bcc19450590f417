/*
 * Runs one gimmick slot on the battle board. It binds a card's data to the slot, plays the
 * placement and activation animations as coroutines wrapped in observables, and rewires click
 * handling each time the UI reports a state change. Per-frame observables watch the public flags
 * AutomaticGimick, IsActive and LockState, so assigning those fields is enough to redraw the lock
 * icon. On "Turn" events the result of CheckUser decides whether a click toggles the lock, opens
 * the gimmick card or previews the monster. Other events, or the start of summoning, dispose those
 * click subscriptions. Remove puts the slot back to its empty look.
 */
using System;
using SPFX;
using UnityEngine;
using System.Collections;
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data.Value;
using UniRx;
using Core.Data;
using Revolve.Utility.MonoBehaviour;
using UniRx.Triggers;

public class GimmickObjectController : ObjectControllerBase
{
    /// <summary>
    /// Flag for target-selection mode, changed through SetTapMode. Its change handler in
    /// OnStartAction resets the tap overlay and, while the flag is true, installs a click that
    /// toggles the overlay.
    /// </summary>
    private readonly BoolReactiveProperty _tapMode = new BoolReactiveProperty(false);
    [HideInInspector]
    public CardController Card;
    [SerializeField]
    private MeshRenderer CardImage;
    [SerializeField]
    private GameObject NoObject;
    [SerializeField]
    private SpriteRenderer Cost;
    [SerializeField]
    private MeshRenderer LockImage;
    public Texture2D BaseTexture;
    public Texture2D MonsterTexture;
    /// <summary>
    /// Set once a card occupies the slot, by setGimmickAnim or SetDebug, and cleared by Remove.
    /// Most stream filters below require it.
    /// </summary>
    public bool IsActive = false;
    /// <summary>
    /// Loaded from "IsAutoGimmick" in UpdateData. When true, a click on an accepted turn toggles
    /// LockState instead of opening the card.
    /// </summary>
    public bool AutomaticGimick = false;
    /// <summary>
    /// Resynced from "IsLockGimmick" by UpdateData and on every Turn event. A local click flips it
    /// and reports the new value through ChangeGimmickLock.
    /// </summary>
    public bool LockState = false;
    private GameObject _cardObject;
    public Texture2D LockIcon;
    public Texture2D UnlockIcon;
    public Texture2D BackIcon;
    public int CostCount = 0;
    [HideInInspector]
    public string Key = null;
    [SerializeField]
    private TapObjectColor TapObject;
    /// <summary>
    /// Set by setGimmickAnim and cleared by Remove. It decides whether the card face, the cost
    /// icon, the lock icon and the lock sound are shown for this slot.
    /// </summary>
    private bool isMineGimmick = false;
    /// <summary>
    /// Input for SetGimmickAsObservable. key is a '/'-separated path whose first segment is
    /// compared against the "Mine" controller type.
    /// </summary>
    public struct GimmickSetData
    {
        public GameObject spfxPrefab;
        public Core.Data.Object CardData;
        public string key;
    }

    /// <summary>
    /// Adds a CardController on the first call and reuses it afterwards, so placing a new card in
    /// the same slot rebinds the same component.
    /// </summary>
    public void Setup(Core.Data.Object card, string key = null)
    {
        if (Card == null)
        {
            Card = gameObject.AddComponent<CardController>();
        }
        Card.Setup(card, key);
    }

    protected override void OnEnableAction()
    {
        // Each stream polls a field every frame and emits only when the value changes, including
        // once on the first frame. Publish().RefCount() shares one polling subscription among its
        // subscribers, and TakeUntilDisable ends it, so each enable builds fresh streams.
        var isAutomaticGimmick = this.UpdateAsObservable().Select(_ => AutomaticGimick).DistinctUntilChanged()
            .TakeUntilDisable(this).Publish().RefCount();

        var isMonsterLock = this.UpdateAsObservable().Select(_ => IsActive).DistinctUntilChanged()
            .TakeUntilDisable(this).Publish().RefCount();

        var isLockState = this.UpdateAsObservable().Select(_ => LockState).DistinctUntilChanged()
            .TakeUntilDisable(this).Publish().RefCount();
        
        // ロック状態の変化を監視
        isLockState
            .Where(_ => AutomaticGimick)
            .Where(_ => isMineGimmick)
            .TakeUntilDisable(this)
            .Subscribe(_ => CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_06))
            .AddTo(this);

        // ロック状態の表示
        Observable.Amb(isLockState, isAutomaticGimmick).RepeatUntilDisable(this)
            .Subscribe(_ =>
            {
                // Reads the fields directly rather than the emitted value, so whichever stream
                // triggers the redraw, both the visibility and the icon reflect current state.
                LockImage.gameObject.SetActive(AutomaticGimick && isMineGimmick);
                LockImage.material.mainTexture = LockState ? LockIcon : UnlockIcon;
             });
    }
    /// <summary>
    /// Every subscription set up here lives until the GameObject is destroyed, and several of them
    /// share the two disposables declared below.
    /// </summary>
    protected override void OnStartAction()
    {
        var ui = UIController.Instance;

        // タップ時の挙動
        this.UpdateAsObservable()
            .Where(_ => _tapMode.Value && IsActive && Card != null) 
            .Select(_ => TapObject.isTap)
            .DistinctUntilChanged()
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {    
                // x is true when the overlay was tapped on. If TergetAdd refuses the card, isTap
                // is cleared. On the next frame the stream sees false and runs the else branch,
                // which restores the attack effect and calls TergetRemove.
                if (x)
                {
                    if (ui.TergetAdd(Card.Card))
                    {
                        SetEffectTarget(true);
                        SetEffectAttack(false);
                    }
                    else
                    {
                        TapObject.isTap = false;
                    }
                }
                else
                {
                    SetEffectAttack(true);
                    SetEffectTarget(false);
                    ui.TergetRemove(Card.Card);
                }
            })
            .AddTo(this);

        // カードインフォ・ロック変更などのクリック挙動
        IDisposable cardTapDisposable = null;
        // Both disposables are captured by the closures below. Every path disposes the old
        // subscription before assigning a new one, so click handlers do not pile up across turns.
        IDisposable cardPreviewDisposable = null;
        
        ui.StateProcessAsObservable
            .Where(x => x.Key == "Turn")
            .Where(_ => IsActive && Card != null && Card.Card != null)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // The branch chosen here decides which click behaviours are wired for this turn.
                var turnUser = ui.CheckUser(x.Jco);
                if (turnUser) {
                    if (cardTapDisposable != null)
                    {
                        cardTapDisposable.Dispose();
                        cardTapDisposable = null;
                    }
                    if (AutomaticGimick)
                    {
                        // RepeatUntilDisable resubscribes whenever the click stream completes,
                        // until the GameObject is disabled. Each click flips the lock and sends
                        // the new value to the UI.
                        cardTapDisposable = SelectClickAsObservable.RepeatUntilDisable(gameObject)
                            .Subscribe(__ =>
                            {
                                LockState = !LockState;
                                ui.ChangeGimmickLock(Card.Key, LockState);
                            })
                            .AddTo(this);
                    }
                    else
                    {
                        // The highlight mirrors CheckGimmick, and the card can only be opened by a
                        // click while that condition holds.
                        var gimmickCheck = CheckGimmick();
                        SetEffectActive(gimmickCheck);
                        if (gimmickCheck)
                        {
                            cardTapDisposable = SelectClickAsObservable
                                .Subscribe(__ =>
                                {
                                    ui.GimmickCardShow(Card.Key);
                                }).AddTo(this);
                        }
                    }
                    if (cardPreviewDisposable != null)
                    {
                        cardPreviewDisposable.Dispose();
                        cardPreviewDisposable = null;
                    }
                    // The preview click is a separate subscription from cardTapDisposable, so on
                    // an accepted turn one click can fire both handlers.
                    if (Card!=null&&SingletonMonoBehaviour<GameEngine>.Instance.CheckMyObject(Card.Key))
                    {
                        cardPreviewDisposable = SelectClickAsObservable
                            .Subscribe(__ =>
                            {
                                SingletonMonoBehaviour<ObjectController>.Instance.cancelPlainController.SendCancel();
                                SingletonMonoBehaviour<BattleInfoView>.Instance.ShowMonsterInfo(Card.Card);
                            })
                            .AddTo(this);
                    }
                }
                else
                {
                    // When CheckUser rejects the turn, all effects and click state are cleared,
                    // and only the monster preview stays wired, for objects that CheckMyObject
                    // accepts.
                    AllEffectRemove();
                    CancelClick();
                    collider.enabled = true;
                    if (cardTapDisposable != null)
                    {
                        cardTapDisposable.Dispose();
                        cardTapDisposable = null;
                    }
                    if (cardPreviewDisposable != null)
                    {
                        cardPreviewDisposable.Dispose();
                        cardPreviewDisposable = null;
                    }
                    if (Card != null && SingletonMonoBehaviour<GameEngine>.Instance.CheckMyObject(Card.Key))
                    {
                        collider.enabled = true;
                        cardPreviewDisposable = SelectClickAsObservable
                           .Subscribe(__ =>
                           {
                               SingletonMonoBehaviour<ObjectController>.Instance.cancelPlainController.SendCancel();
                               SingletonMonoBehaviour<BattleInfoView>.Instance.ShowMonsterInfo(Card.Card);
                           })
                           .AddTo(this);
                    }
                }
            })
            .AddTo(this);

        // Any non-Turn state drops the lock or open click, but leaves the preview click in place
        // until the next Turn rewires it.
        ui.StateProcessAsObservable
            .Where(x => x.Key != "Turn")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                if (cardTapDisposable != null)
                {
                    cardTapDisposable.Dispose();
                    cardTapDisposable = null;
                }
            })
            .AddTo(this);

        // カードの情報を更新
        ui.StateProcessAsObservable
            .Where(_ => IsActive && Card != null && Card.Card != null)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                // Runs on every state event, Turn included, so cost, texture, lock and auto flags
                // follow the card data.
                UpdateData();
            });
        // ターンごとにロック状態チェック
        ui.StateProcessAsObservable
            .Where(x => x.Key == "Turn")
            .Where(_ => IsActive && Card != null)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                // The card is looked up again by key. If it is gone from the data manager, the
                // slot is emptied. Otherwise LockState is replaced by the stored value, which
                // overrides any local toggle the data does not yet hold.
                var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(Card.Key);
                if (card == null)
                {
                    Remove();
                }
                else
                {
                    LockState = Card.Card.GetValue("IsLockGimmick").ValueToBoolean();
                }
            });
        // 長押しでカード詳細を表示させる
        LongTapAsObservable
            .Where(_ => IsActive && Card != null && SingletonMonoBehaviour<GameEngine>.Instance.CheckMyObject(Card.Key))
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                // The long-tap preview is offered only for objects that CheckMyObject accepts.
                ui.CardPreview(Card.Key);
            });
        // タップモード切替
        IDisposable tapModeDisposable = null;
        // Runs on each change of the flag. Both directions hide and untap the overlay and drop the
        // previous toggle. Only entering tap mode clears click state, shows the attack effect and
        // installs a new toggle.
        _tapMode.DistinctUntilChanged().TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                TapObject.gameObject.SetActive(false);
                TapObject.isTap = false;
                if (tapModeDisposable != null)
                {
                    tapModeDisposable.Dispose();
                    tapModeDisposable = null;
                }
                if (x)
                {
                    CancelClick();
                    collider.enabled = true;
                    AllEffectRemove();
                    SetEffectTarget(false);
                    SetEffectAttack(true);
                    // Each click flips isTap. The per-frame tap stream above then reacts to the
                    // change.
                    tapModeDisposable = SelectClickAsObservable.RepeatUntilDestroy(gameObject).TakeUntilDestroy(gameObject)
                        .Subscribe(_ =>
                         {
                             TapObject.isTap = !TapObject.isTap;
                         }).AddTo(this);
                }
            }).AddTo(this);

        // プレイ開始時削除
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "StartSummoning")
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // When summoning starts, lock and open clicks are dropped and effects cleared, so
                // the slot does not react while a summon is in progress.
                if (cardTapDisposable != null)
                {
                    cardTapDisposable.Dispose();
                    cardTapDisposable = null;
                }
                CancelClick();
                collider.enabled = true;
                AllEffectRemove();
            })
             .AddTo(this);
    }
    /// <summary>
    /// The coroutine starts on each subscription, and the observable completes when setGimmickAnim
    /// finishes.
    /// </summary>
    public IObservable<Unit> SetGimmickAsObservable(GimmickSetData gimmickSetData)
    {
        return Observable.FromCoroutine(() => setGimmickAnim(gimmickSetData));
    }
    private IEnumerator setGimmickAnim(GimmickSetData gimmickSetData)
    {
        var ui = UIController.Instance;

        // For a key such as "A/B", paths[0] is "A". A key without '/' uses the whole string, and
        // the key must not be null.
        string[] paths = gimmickSetData.key.Split('/');
        this.isMineGimmick = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(paths[0]) ==
                             SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        if (isMineGimmick) {
            // Holds TurnEndState false for the owner until the first Turn event after placement,
            // which sets it back to true further down.
            ui.TurnEndState = false;
        }
        Setup(gimmickSetData.CardData, gimmickSetData.key);
        UpdateData();
        // The placement effect is parented at the slot's origin and scaled seven times.
        GameObject effectObj = GameObject.Instantiate(gimmickSetData.spfxPrefab);
        effectObj.transform.SetParent(transform, false);
        effectObj.transform.localPosition = Vector3.zero;
        effectObj.transform.localRotation = Quaternion.identity;
        effectObj.transform.localScale = Vector3.one*7;

        // isLoop is cleared only by the first spark event whose StrParam1 is "card". Until then
        // the loop below yields frame by frame, so the card face swaps in time with the effect.
        bool isLoop = true;
        // 登場時にエフェクトのタイミングでカード画像が切り替わる
        SparkEvent.SparkEventAsObservable(this)
            .Where(x => x.StrParam1 == "card")
            .Take(1)
            .TakeUntilDisable(this)
            .Subscribe(_ => { isLoop = false; });

        while (isLoop)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_26);

        string objImage = gimmickSetData.CardData.GetValue("Image").ValueToString();
        string sPath = string.Format("ThumbSmall/{0}", objImage);
        // The owner sees the small thumbnail loaded from "ThumbSmall/<Image>", while the other
        // side sees BackIcon.
        CardImage.material.SetTexture("_MainTex", isMineGimmick ? SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(sPath).texture : BackIcon);
        CardImage.material.SetFloat("_FramePref", 1);
        // IsActive is set only after the image swap, so handlers gated on it stay idle during the
        // placement animation.
        IsActive = true;

        // Waits one frame before drawing the lock icon and hooking the next Turn.
        yield return 0;
        LockImage.gameObject.SetActive(AutomaticGimick && isMineGimmick);
        LockImage.material.mainTexture = LockState ? LockIcon : UnlockIcon;
        if (isMineGimmick)
        {
            // Take(1) handles only the next Turn event. It restores TurnEndState and pushes the
            // current lock state to the UI once.
            UIController.Instance.StateProcessAsObservable
                .Where(x => x.Key == "Turn")
                .Take(1)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    ui.TurnEndState = true;
                    UIController.Instance.ChangeGimmickLock(Card.Key, LockState);
                });
        }
    }
    /// <summary>
    /// Clears the flags and visuals that setGimmickAnim and UpdateData set up. The CardController
    /// stays attached for reuse by Setup.
    /// </summary>
    public void Remove()
    {
        IsActive = false;
        Cost.gameObject.SetActive(false);
        MonsterTexture = null;
        AutomaticGimick = false;
        AllEffectRemove();
        DeactiveGimmick();
        LockImage.gameObject.SetActive(false);
        isMineGimmick = false;
        CardImage.material.SetTexture("_MainTex", BaseTexture);
        CardImage.material.SetFloat("_FramePref", 0);
        // Uses the same grey half-alpha tint as DeactiveGimmick.
        CardImage.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
    }

    /// <summary>
    /// The coroutine starts on each subscription, and the observable completes when SummonAnim
    /// ends.
    /// </summary>
    public IObservable<Unit>ActiveGimmick(SPFXInstance legendEffect, GameObject inPrefab, CutinController cutinController, bool isCutin, Sprite cutinCaraSprite, GameObject prefab, GameEngine.ControllerType controllerType)
    {
        return Observable.FromCoroutine(() => SummonAnim(legendEffect, inPrefab, cutinController, isCutin, cutinCaraSprite, prefab, controllerType));
    }
    private IEnumerator SummonAnim(SPFXInstance legendEffect, GameObject inPrefab, CutinController cutinController, bool isCutin, Sprite cutinCaraSprite, GameObject prefab, GameEngine.ControllerType controllerType)
    {
        // The card object is hidden and given a fully transparent colour, so nothing shows until
        // the cut-in ends and the fade starts.
        _cardObject = Instantiate(prefab);
        _cardObject.SetActive(false);
        _cardObject.transform.SetParent(transform, false);
        _cardObject.transform.localPosition = Vector3.zero;
        _cardObject.transform.localRotation = Quaternion.identity;
        _cardObject.transform.localScale = Vector3.one;

        var mesh = _cardObject.GetComponentInChildren<MeshRenderer>(true);
        var material = mesh.material;
        material.color = new Color(1f, 1f, 1f, 0f);
        material.mainTexture = MonsterTexture;

        GameObject effectObj2 = Instantiate(inPrefab);
        effectObj2.SetActive(false);
        effectObj2.transform.SetParent(transform, false);
        effectObj2.transform.localPosition = Vector3.zero;
        effectObj2.transform.localRotation = Quaternion.identity;
        Vector3 defaultscale = effectObj2.transform.localScale;
        // Starts the effect flattened on Y. It grows back to its prefab scale in 0.3 s and later
        // shrinks flat again over 1 s.
        effectObj2.transform.localScale = new Vector3(defaultscale.x, 0f, defaultscale.z);

        if (isCutin)
        {
            var cue = SingletonMonoBehaviour<PlayerVoice>.Instance.GetCueSheet(controllerType);
            bool loop = true;
            cutinController.CutinAnimationAsObservable(cutinCaraSprite, true, CRISoundPlayer.SeTypeEnum.SE_27, CRISoundPlayer.VoiceTypeEnum.SpecialCard, cue)
                .TakeUntilDisable(this)
                .Subscribe(_ => loop = false);
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_27);
            // Waits frame by frame until the cut-in observable emits.
            while (loop)
            {
                yield return 0;
            }
        }

        // DeactiveGimmick may destroy the card object during the cut-in. Unity's null check then
        // ends the animation early.
        if (_cardObject == null)
        {
            yield break;
        }
        _cardObject.SetActive(true);
        // Fades the slot's tint towards transparent white while the card object fades in. Both
        // tweens run in parallel.
        StartCoroutine(AlphaTo(CardImage.material, "_TintColor", new Color(1f, 1f, 1f, 0f), 0.3f));
        _cardObject.SetActive(true);
        effectObj2.SetActive(true);
        StartCoroutine(ScaleTo(effectObj2, defaultscale, 0.3f));

        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_33);
        // Waits only for the 0.3 s card fade, not for the tint or scale tweens.
        yield return StartCoroutine(AlphaTo(material, "_Color", Color.white, 0.3f));

        if (legendEffect != null)
        {
            legendEffect.IsAutoRelease = true;
            legendEffect.IsAutoRun = true;
            legendEffect.IsLoop = false;
            legendEffect.gameObject.SetActive(true);
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMPause();
            legendEffect.Play();
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_45);
            // Because IsAutoRelease is set, the effect removes itself when it finishes. The loop
            // waits until Unity reports it destroyed, with the BGM paused in between.
            while (legendEffect != null && legendEffect.gameObject != null)
            {
                yield return 0;
            }
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMResume();
        }
        StartCoroutine(ScaleTo(effectObj2, new Vector3(defaultscale.x, 0f, defaultscale.z), 1f));
        // Builds the battle log entry. The ability text is the timing and description joined by a
        // newline, such as "T\nD".
        Core.Data.Object card = Card.Card;
        var name = card.GetValue("Name").ValueToString();
        Core.Data.Value.Object timing = card.GetValue("TimingG");
        Core.Data.Value.Object desk = card.GetValue("DescG");
        var ability = string.Format("{0}\n{1}", timing.ValueToString(), desk.ValueToString());
        var IsPlayerOne = controllerType == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        BattleInfoView.Instance.ShowBattleLog(name, ability, IsPlayerOne ? BattleLogView.BattleIconEnum.Player : BattleLogView.BattleIconEnum.Enemy, BattleLogView.BattleTitleIconEnum.Gimmick);
        // Destroys the effect after 1 s, which lines up with the end of its 1 s shrink.
        StartCoroutine(ActWait(1f, ()=> { Destroy(effectObj2); }));
        yield return 0;
    }

    /// <summary>
    /// Destroys the summoned card object if one exists and restores the grey tint. Card data and
    /// flags are left to Remove.
    /// </summary>
    public void DeactiveGimmick()
    {
        if(_cardObject != null)
        {
            Destroy(_cardObject);
        }

        CardImage.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
    }


    /// <summary>
    /// Linear scale tween. With timeout 0.3 and deltaTime 0.1, percent runs 0.33, 0.67, then 1, and
    /// the clamp makes the last step land exactly on the target. A zero timeout skips the loop and
    /// sets the target at once. A destroyed obj is skipped, not an error.
    /// </summary>
    private IEnumerator ScaleTo(GameObject obj, Vector3 tosScale, float timeout)
    {
        float time = 0f;
        Vector3 start = obj.transform.localScale;
        Vector3 dot = (tosScale - start);
        while (time < timeout)
        {
            time += Time.deltaTime; time = Mathf.Clamp(time, 0f, timeout);
            float percent = time / timeout;
            Vector3 to = start + (dot * percent);
            if (obj != null)
            {
                obj.transform.localScale = to;
            }
            yield return 0;
        }
        if (obj != null)
        {
            obj.transform.localScale = tosScale;
        }
        yield return 0;
    }

    /// <summary>
    /// Interpolates all four colour channels linearly, not only alpha. For example, going from
    /// (1,1,1,0) to white over 0.3 s gives alpha 0.33 after 0.1 s. The final SetColor makes sure
    /// the exact target is reached.
    /// </summary>
    private IEnumerator AlphaTo(Material material, string colorName, Color toColor, float timeout)
    {
        var startcolor = material.GetColor(colorName);
        var move = toColor - startcolor;

        float time = 0f;
        while (time < timeout)
        {
            time += Time.deltaTime; time = Mathf.Clamp(time, 0f, timeout);
            float percent = time / timeout;
            var to = startcolor + move * percent;

            material.SetColor(colorName, to);
            yield return 0;
        }
        material.SetColor(colorName, toColor);
        yield return 0;
    }
    /// <summary>
    /// Runs act once after the given scaled-time delay, unless the coroutine stops first.
    /// </summary>
    private IEnumerator ActWait(float time, Action act)
    {
        yield return new WaitForSeconds(time);
        act();
    }
    /// <summary>
    /// Fills the slot without card data. isMineGimmick is read here but not set, so the face shown
    /// depends on an earlier placement. The cost must be a valid index into CostIcons.
    /// </summary>
    public void SetDebug(Texture2D mineCharaSprite, Texture2D monsterTexture, int cost, bool isAuto)
    {
        CostCount = cost;
        Cost.sprite = UIController.Instance.CostIcons[CostCount];
        MonsterTexture = monsterTexture;
        CardImage.material.SetTexture("_MainTex", isMineGimmick ? mineCharaSprite : BackIcon);
        CardImage.material.SetFloat("_FramePref", 1);
        Cost.gameObject.SetActive(true);
        IsActive = true;
        AutomaticGimick = isAuto;
    }
    /// <summary>
    /// Also resets the overlay directly, even when the value has not changed. The collider is
    /// enabled only while tap mode is on.
    /// </summary>
    public void SetTapMode(bool active)
    {
        _tapMode.Value = active;
        TapObject.gameObject.SetActive(false);
        TapObject.isTap = false;
        collider.enabled = active;
    }
    private void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Returns false for an empty slot, or when the card has no "GimmickCondition" value.
    /// </summary>
    public bool CheckGimmick()
    {
        if (!IsActive || Card == null) return false;
        Core.Data.Value.Object gimmickCondition = Card.Card.GetValue("GimmickCondition");
        return gimmickCondition != null && gimmickCondition.ValueToBoolean();
    }

    /// <summary>
    /// Level serves as the cost count and as the CostIcons index, so it must be in that array's
    /// range. The monster texture comes from "Anima/&lt;Image&gt;", and the cost icon is shown only
    /// for the owner's gimmick.
    /// </summary>
    private void UpdateData()
    {
        var card = Card.Card;
        int lv = card.GetValue("Level").ValueToInteger();
        string cardImage = card.GetValue("Image").ValueToString();
        string path = string.Format("Anima/{0}", cardImage);
        AutomaticGimick = card.GetValue("IsAutoGimmick").ValueToBoolean();
        LockState = Card.Card.GetValue("IsLockGimmick").ValueToBoolean();
        CostCount = lv;
        MonsterTexture = SingletonMonoBehaviour<ImagePool>.Instance.GetTexture(path);
        Cost.sprite = UIController.Instance.CostIcons[CostCount];
        Cost.gameObject.SetActive(isMineGimmick);
    }
}
