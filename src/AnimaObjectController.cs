/*
 * Runs one board slot that can hold a summoned Anima card in a Unity battle scene. It listens to
 * UIController state and play streams to arm or disarm attacking on each turn, and mirrors the
 * card's Power value into an animated text counter. A summon coroutine plays the optional effect,
 * cut-in and legend sequence, then fades the card mesh in. Attacks start either by clicking the
 * summoned card or by dragging it onto another controller's collider, and both paths end in
 * ObjectController.SetAttack. UniRx subscriptions are tied to destroy or disable, and the drag
 * subscriptions live in a composite that is rebuilt on each enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data;
using Core.Data.Value;
using Core.Utility;
using Revolve.DataContainer;
using Revolve.Scripts.Battle;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AnimaObjectController : ObjectControllerBase
{
    /// <summary>
    /// Number of steps in the power counter animation in SetPower; each step is one emission of a 1
    /// ms timer.
    /// </summary>
    private const int speed = 50;

    /// <summary>
    /// Lazily added by Setup; its Card and Key fields are checked before any turn, attack or power
    /// logic runs.
    /// </summary>
    [HideInInspector] public CardController Card;

    [SerializeField] private Text PowerMesh;

    /// <summary>
    /// Only slots with Index below 3 show their power text; UpdatePower passes -1 (hidden) for any
    /// other index.
    /// </summary>
    public int Index;

    //カードが置かれているかどうか
    public bool IsSummon;

    /// <summary>
    /// Gates both drag start and drag end; CheckAttack sets it true only when ChkAttack allows an
    /// attack.
    /// </summary>
    public bool UseDrag;
    private GameObject _cardObject;

    /// <summary>
    /// Source value for the power display; -1 means empty. OnEnableAction watches it every frame
    /// and calls UpdatePower when it changes.
    /// </summary>
    public int Power;

    /// <summary>
    /// Tap-mode indicator; its isTap flag is toggled by clicks while tap mode is on and read each
    /// frame to add or remove this card as a target.
    /// </summary>
    [SerializeField] private TapObjectColor TapObject;

    /// <summary>
    /// Holds the SetDrag subscriptions so OnDisable can drop them together.
    /// </summary>
    private CompositeDisposable multiDisposable;
    /// <summary>
    /// Created on first access of DragStartAsObservable; the drag start code only emits if someone
    /// has subscribed at least once.
    /// </summary>
    private Subject<Unit> _onDragSubject;
    public IObservable<Unit> DragStartAsObservable => (_onDragSubject ?? (_onDragSubject = new Subject<Unit>())).AsObservable();

    [HideInInspector] public string Key;

    [SerializeField] private MeshRenderer CardBaseImage;

    [SerializeField] private GameObject plateGameObject;
    /// <summary>
    /// The current click subscription set up by CheckAttack; disposed before re-arming and on any
    /// state that disables attacking.
    /// </summary>
    private IDisposable _attackTapDisposable;

    /// <summary>
    /// True while this slot is being picked as a target rather than as an attacker; drag start is
    /// blocked while it is set.
    /// </summary>
    private readonly BoolReactiveProperty _tapMode = new BoolReactiveProperty(false);

    /// <summary>
    /// True only while the effect branch of SummonAnim is running.
    /// </summary>
    public bool AnimWait { get; private set; }

    [HideInInspector]
    public bool ChargeWait = true;

    /// <summary>
    /// The running power counter animation, cancelled before any new SetPower count or on Remove.
    /// </summary>
    private IDisposable CountDownDisposable;
    /// <summary>
    /// Set once the player picks this card as an attacker by clicking; nothing in this class resets
    /// it.
    /// </summary>
    public bool AttackFlag;

    /// <summary>
    /// Inputs for Summon; a null spfxPrefab selects the short fade-in path, otherwise inPrefab,
    /// cardObject, the cut-in fields and legendEffect drive the longer sequence.
    /// </summary>
    public struct SummonData
    {
        public GameObject spfxPrefab;
        public GameObject inPrefab;
        public GameObject cardObject;
        public SPFX.SPFXInstance legendEffect;
        public CutinController cutinController;
        public bool isCutin;
        public Sprite mineCharaSprite;
        public Core.Data.Object card;
        public GameObject prefab;
        public bool useChange;
        public string key;
        public GameEngine.ControllerType controllerType;
    }

    #region ドラッグ

    /// <summary>
    /// True from the moment a drag starts until the mouse is released; long taps are ignored while
    /// it is set.
    /// </summary>
    [SerializeField]
    private bool isDrag = false;

    /// <summary>
    /// Emits on every mouse release that ends a drag, before the attack target is resolved.
    /// </summary>
    public IObservable<Unit> DragEndAsObservable => (_dragSubject ?? (_dragSubject = new Subject<Unit>())).AsObservable();
    private Subject<Unit> _dragSubject;

    /// <summary>
    /// Tracks whether the mouse button is held, updated by the shared mouse streams in SetDrag and
    /// cleared by turn changes and long taps to cancel a pending drag.
    /// </summary>
    private bool mouseDownState = false;

    #endregion

    /// <summary>
    /// Reuses one CardController per slot, adding it on first call and re-running its Setup with
    /// the new card and key.
    /// </summary>
    public void Setup(Core.Data.Object card, string key = null)
    {
        if (Card == null)
            Card = gameObject.AddComponent<CardController>();
        Card.Setup(card, key);
    }

    protected override void OnStartAction()
    {
        // An empty slot starts with Power -1 and blank text so no number shows.
        if (!IsSummon)
        {
            Power = -1;
            SetPower(-1);
        }

        // Starts outside tap mode, which also disables the collider until a state change
        // re-enables it.
        SetTapMode(false);

        var ui = UIController.Instance;

        // On each Turn state, attacking is armed only if the turn belongs to this device's user
        // and the card's key prefix (text before the first '/') maps to the same controller type
        // as "Mine"; otherwise drag, clicks and effects are cleared.
        ui.StateProcessAsObservable
            .Where(x => x.Key == "Turn")
            .Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                var active = false;
                var device = UIController.Instance.CheckUser(x);
                if (Card != null && Card.Card != null)
                {
                    var key = Card.Key;
                    var split = key.Split('/');
                    active = GameEngine.Instance.GetControllerType("Mine") ==
                             GameEngine.Instance.GetControllerType(split[0]);
                }

                if (device && active)
                {
                    // Clearing the press flag stops a drag that began before the turn changed from
                    // completing.
                    mouseDownState = false;
                    CheckAttack();
                }
                else
                {
                    UseDrag = false;
                    CancelClick();
                    AllEffectRemove();
                    if (Card != null && Card.Card != null)
                        this.collider.enabled = true;
                }
            }).AddTo(this);

        // Any state other than Turn drops drag, click handling and effects and releases the attack
        // click subscription.
        ui.StateProcessAsObservable
            .Where(x => x.Key != "Turn")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                UseDrag = false;
                CancelClick();
                this.collider.enabled = true;
                AllEffectRemove();
                if (_attackTapDisposable != null)
                {
                    _attackTapDisposable.Dispose();
                    _attackTapDisposable = null;
                }
            }).AddTo(this);

        // For a summoned card, every state update copies the card's "Power" value into Power,
        // clamped so negatives become 0; the per-frame watcher in OnEnableAction then animates the
        // display.
        ui.StateProcessAsObservable
            .Where(_ => Card != null && Card.Card != null && IsSummon)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                var n = Card.Card.GetValue("Power").ValueToInteger();
                if (n < 0)
                {
                    n = 0;
                }

                Power = n;
            }).AddTo(this);

        // Holds the click-toggle subscription for the current tap-mode session so switching modes
        // can release it.
        IDisposable tapModeDisposable = null;
        _tapMode.DistinctUntilChanged()
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // Every mode change resets the tap flag; entering tap mode clears other
                // interaction and shows the attack effect, then each click flips isTap.
                TapObject.isTap = false;
                if (tapModeDisposable != null)
                {
                    tapModeDisposable.Dispose();
                    tapModeDisposable = null;
                }

                if (x)
                {
                    CancelClick();
                    this.collider.enabled = true;
                    AllEffectRemove();
                    SetEffectTarget(false);
                    SetEffectAttack(true);
                    tapModeDisposable = SelectClickAsObservable.RepeatUntilDestroy(gameObject).TakeUntilDestroy(gameObject)
                        .Subscribe(_ => { TapObject.isTap = !TapObject.isTap; }).AddTo(this);
                }
            }).AddTo(this);
        // Each frame in tap mode, a change of isTap to true tries to register this card as a
        // target; if TergetAdd refuses, isTap is reset so the next frame sees false and removes it
        // again.
        this.UpdateAsObservable()
            .Where(_ => _tapMode.Value && IsSummon && Card != null)
            .Select(_ => TapObject.isTap)
            .DistinctUntilChanged()
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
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
                    //ターゲットから外す
                    ui.TergetRemove(Card.Card);
                }
            })
            .AddTo(this);


        // A long press on a summoned card that is not being dragged opens its preview; clearing
        // mouseDownState keeps the same press from turning into a drag.
        LongTapAsObservable.Where(_ => IsSummon && Card != null && !isDrag)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                mouseDownState = false;
                ui.CardPreview(Card.Key);
            });

        // Shows the power plate (the text's parent) only while the text is non-empty, checked once
        // per frame change.
        this.UpdateAsObservable()
            .Select(_ => PowerMesh.text)
            .DistinctUntilChanged()
            .Select(x => !string.IsNullOrEmpty(x))
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => { PowerMesh.transform.parent.gameObject.SetActive(x); });
        // When summoning starts, any armed attack is dropped and the slot returns to its idle,
        // clickable state.
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "StartSummoning")
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                if (_attackTapDisposable != null)
                {
                    _attackTapDisposable.Dispose();
                    _attackTapDisposable = null;
                }

                UseDrag = false;
                CancelClick();
                this.collider.enabled = true;
                AllEffectRemove();
            }).AddTo(this);
    }

    /// <summary>
    /// 攻撃を行えるかどうかチェックする
    /// </summary>
    public void CheckAttack()
    {
        // Releases the previous click handler first so at most one is active.
        if (_attackTapDisposable != null)
        {
            _attackTapDisposable.Dispose();
            _attackTapDisposable = null;
        }

        if (Card != null)
        {
            // An attack-ready card accepts one click that cancels other selections, shows its
            // info, marks itself selected and hands itself to ObjectController as the attacker;
            // Take(1) means a later call to CheckAttack is needed to re-arm.
            if (ChkAttack())
            {
                UseDrag = true;
                SetEffectActive(true);
                _attackTapDisposable = SelectClickAsObservable.Take(1)
                    .TakeUntilDestroy(gameObject)
                    .Subscribe(_ =>
                    {
                        ObjectController.Instance.cancelPlainController.SendCancel();
                        BattleInfoView.Instance.ShowMonsterInfo(Card.Card);
                        SetEffectSelect(true);
                        AttackFlag = true;
                        ObjectController.Instance.SetAttack(this);
                    });
            }
            else
            {
                // A card that cannot attack still shows its info on every click, with an extra 5f
                // argument, and keeps listening.
                UseDrag = false;
                SetEffectActive(false);
                _attackTapDisposable = SelectClickAsObservable
                    .TakeUntilDestroy(gameObject)
                    .Subscribe(_ =>
                    {
                        ObjectController.Instance.cancelPlainController.SendCancel();
                        BattleInfoView.Instance.ShowMonsterInfo(Card.Card, 5f);
                    });
            }
        }
        else
        {
            UseDrag = false;
            CancelClick();
            this.collider.enabled = true;
            AllEffectRemove();
        }
    }

    /// <summary>
    /// 説明文で攻撃出来るかどうかのチェックです
    /// </summary>
    /// <returns></returns>
    public bool ChkAttack()
    {
        // Any exception while reading card or host data is treated as "cannot attack".
        try
        {
            if (Card != null && Card.Card != null)
            {
                var host = Card.Card.GetValue("HostName").ValueToString();
                var obj = Core.Data.Manager.Instance.GetObject(host + "/System");
                // Attack needs both the card's own LockAttackAnima and the owner's
                // RestrictAttackAnima (read from "<HostName>/System") to be 0 or less, plus
                // CurAtkCount above 0. For example lock 0, restrict 0, count 1 gives true; count 0
                // gives false.
                var loctAtk = Card.Card.GetObject("System").GetValue("LockAttackAnima").ValueToInteger() <= 0;
                var restAtk = obj.GetValue("RestrictAttackAnima").ValueToInteger() <= 0;
                var isAtkAnima = loctAtk && restAtk;
                var unLockedAmima = isAtkAnima;


                var CurAtkCount = Card.Card.GetValue("CurAtkCount").ValueToInteger();


                return CurAtkCount > 0 && unLockedAmima;
            }
        }
        catch (Exception)
        {
            return false;
        }

        return false;
    }

    protected override void OnEnableAction()
    {
        // Skip(1) drops the value seen on enable, so only later Power changes on a summoned card
        // play a sound: SE_47 when the count rises, SE_16 when it falls, none when equal.
        this.UpdateAsObservable()
            .Select(_ => Power)
            .DistinctUntilChanged()
            .Skip(1)
            .Where(_ => IsSummon)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                int n = UpdatePower();
                if (n != 0)
                {
                    if (n > 0)
                    {
                        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_47);
                    }
                    else
                    {
                        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_16);
                    }
                }
            });

        // Refreshes the display whenever IsSummon flips, including once on enable; no sound is
        // played here.
        this.UpdateAsObservable()
            .Select(_ => IsSummon)
            .DistinctUntilChanged()
            .TakeUntilDisable(this)
            .Subscribe(x => { UpdatePower(); });
        // Drag attacks are not wired in tutorial battles.
        if (GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
        {
            SetDrag();
        }
    }

    /// <summary>
    /// Disposing the composite ends the drag subscriptions; nulling it makes the next SetDrag build
    /// a fresh one, since a disposed CompositeDisposable disposes anything added later.
    /// </summary>
    private void OnDisable()
    {
        if (multiDisposable != null)
        {
            multiDisposable.Dispose();
        }

        multiDisposable = null;
    }

    /// <summary>
    /// Places a card with no animation or card data; the power text updates through the IsSummon
    /// watcher rather than a direct SetPower call.
    /// </summary>
    public void SetDebugSummon(GameObject prefab, Texture2D texture, int power)
    {
        Remove();
        _cardObject = Instantiate(prefab);
        _cardObject.SetActive(false);
        _cardObject.transform.SetParent(transform, false);
        _cardObject.transform.localPosition = Vector3.zero;
        _cardObject.transform.localRotation = Quaternion.identity;
        _cardObject.transform.localScale = Vector3.one;
        var mesh = _cardObject.GetComponentInChildren<MeshRenderer>(true);
        var material = mesh.material;
        material.SetColor("_Color", new Color(1, 1, 1, 1));
        material.mainTexture = texture;
        Power = power;
        IsSummon = true;
        _cardObject.SetActive(true);
        plateGameObject.SetActive(true);

        if (CardBaseImage != null)
        {
            CardBaseImage.enabled = false;
        }
    }

    /// <summary>
    /// The returned subject emits once only in the effect path, after the "card" spark event; in
    /// the plain path it never emits. It is not completed.
    /// </summary>
    public IObservable<Unit> Summon(SummonData summonData)
    {
        var summonSubject = new Subject<Unit>();
        StartCoroutine(SummonAnim(summonSubject, summonData));
        return summonSubject;
    }

    private IEnumerator SummonAnim(Subject<Unit> summonSubject, SummonData summonData)
    {
        var objImage = summonData.card.GetValue("Image").ValueToString();
        // Default silhouette is white. A hex string such as "FF8000" becomes r 1, g 128/255 (about
        // 0.5), b 0 via the shifts below.
        var silhouetteColor = 0xffffffu;
        var silhouetteStr = summonData.card.GetValue("Silhouette").ValueToString();
        if (!string.IsNullOrEmpty(silhouetteStr))
            silhouetteColor = Convert.ToUInt32(silhouetteStr, 16);
        var dPath = string.Format("Anima/{0}", objImage);
        var sPath = string.Format("ThumbSmall/{0}", objImage);
        var power = summonData.card.GetValue("Power").ValueToInteger();
        var cost = summonData.card.GetValue("Level").ValueToInteger();
        // Small thumbnail card that stays hidden until the effect signals "card", then fades out
        // and is destroyed.
        var card1Object = Instantiate(summonData.cardObject);
        card1Object.SetActive(false);
        card1Object.transform.SetParent(transform, false);
        card1Object.transform.localPosition = Vector3.zero;
        card1Object.transform.localRotation = Quaternion.identity;
        card1Object.transform.localScale = Vector3.one;
        var card1Meshr = card1Object.GetComponentInChildren<MeshRenderer>(true);
        var cadInMaterial = card1Meshr.material;

        cadInMaterial.mainTexture =
            ImagePool.Instance.GetSprite(sPath).texture;

        // The card mesh that stays on the board; it starts fully transparent in the silhouette
        // colour and fades to alpha 1.
        _cardObject = Instantiate(summonData.prefab);
        _cardObject.SetActive(false);
        _cardObject.transform.SetParent(transform, false);
        _cardObject.transform.localPosition = Vector3.zero;
        _cardObject.transform.localRotation = Quaternion.identity;
        _cardObject.transform.localScale = Vector3.one;
        float r = ((silhouetteColor >> 16) & 0xff) / 255f;
        float g = ((silhouetteColor >> 8) & 0xff) / 255f;
        float b = ((silhouetteColor >> 0) & 0xff) / 255f;
        var SummonColor = new Color(r, g, b, 1);
        var mesh = _cardObject.GetComponentInChildren<MeshRenderer>(true);
        var material = mesh.material;
        material.color = new Color(r, g, b, 0);
        material.mainTexture = ImagePool.Instance.GetTexture(dPath);

        // Power text is set at once with no count animation, and Setup binds the card data before
        // IsSummon turns on.
        Power = power;
        SetPower(power, true);
        Setup(summonData.card, summonData.key);

        // Without an effect prefab the card appears immediately and fades in over 0.3 seconds.
        if (summonData.spfxPrefab == null)
        {
            IsSummon = true;
            _cardObject.SetActive(true);
            plateGameObject.SetActive(true);

            if (CardBaseImage != null)
            {
                CardBaseImage.enabled = false;
            }

            yield return StartCoroutine(AlphaTo(material, "_Color",
                SummonColor,
                0.3f));
        } //アニメーションその2
        else
        {
            // Effect path: spawn the effect at 7x scale, then wait frame by frame for the spark
            // event, the external ChargeWait release and the optional cut-in before revealing the
            // card.
            AnimWait = true;
            ChargeWait = true;
            //sp定義
            var effectObj = Instantiate(summonData.spfxPrefab);
            effectObj.transform.SetParent(transform, false);
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localRotation = Quaternion.identity;
            effectObj.transform.localScale = Vector3.one * 7;

            //アニメーション再生
            var effectObj2 = Instantiate(summonData.inPrefab);
            effectObj2.SetActive(false);
            effectObj2.transform.SetParent(transform, false);
            effectObj2.transform.localPosition = Vector3.zero;
            effectObj2.transform.localRotation = Quaternion.identity;
            // inPrefab keeps its own prefab scale rather than the unit scale used for the other
            // spawned objects.
            var defaultscale = effectObj2.transform.localScale;
            effectObj2.transform.localScale = defaultscale;

            // Cleared by the first "card" spark event, which also reveals the thumbnail; if this
            // component is disabled first, the loop below keeps waiting.
            var isLoop = true;
            SparkEvent.SparkEventAsObservable(this)
                .Where(x => x.StrParam1 == "card")
                .Take(1)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    card1Object.SetActive(true);
                    isLoop = false;
                });
            while (isLoop)
            {
                yield return 0;
            }

            // Callers of Summon are notified here, before the cut-in and the board reveal.
            summonSubject.OnNext(Unit.Default);

            while (ChargeWait)
            {
                yield return 0;
            }

            //カットイン
            if (summonData.isCutin)
            {
                // The cut-in plays with this controller's voice cue sheet and the loop waits until
                // it emits.
                var cue = PlayerVoice.Instance.GetCueSheet(summonData.controllerType);
                var loop = true;

                summonData.cutinController.CutinAnimationAsObservable(summonData.mineCharaSprite, true,
                    CRISoundPlayer.SeTypeEnum.SE_27, CRISoundPlayer.VoiceTypeEnum.SpecialCard, cue)
                    .TakeUntilDisable(this)
                    .Subscribe(_ => { loop = false; });
                while (loop)
                {
                    yield return 0;
                }
            }

            //居座らせるオブジェ
            _cardObject.SetActive(true);
            plateGameObject.SetActive(true);

            if (CardBaseImage != null)
            {
                CardBaseImage.enabled = false;
            }

            // The thumbnail's tint fades to alpha 0 on every child renderer in parallel while the
            // board mesh fades in.
            var card1ObjectMaterial = card1Object.GetComponentsInChildren<MeshRenderer>();
            MeshRenderer[] meshRenderers = card1ObjectMaterial;
            foreach (var mat in meshRenderers.Select(x => x.material))
            {
                StartCoroutine(AlphaTo(mat, "_TintColor",
                    new Color(0.5f, 0.5f, 0.5f, 0f), 0.3f));
            }

            effectObj2.SetActive(true);
            CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_04);
            yield return StartCoroutine(AlphaTo(material, "_Color",
                SummonColor,
                0.3f));

            //スペシャルアニメーション(レジェンドのマークが出てくる)
            var legendEffect = summonData.legendEffect;
            // The legend effect releases itself; the loop waits until Unity reports its object
            // destroyed, with BGM paused for the duration and resumed afterward.
            if (legendEffect != null)
            {
                legendEffect.IsAutoRelease = true;
                legendEffect.IsAutoRun = true;
                legendEffect.IsLoop = false;
                legendEffect.gameObject.SetActive(true);
                CRISoundPlayer.Instance.BGMPause();
                legendEffect.Play();
                CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_45);
                while (legendEffect != null && legendEffect.gameObject != null)
                {
                    yield return 0;
                }

                CRISoundPlayer.Instance.BGMResume();
            }

            // A card with an "Anima" value logs its name plus TimingA and DescA text, with a
            // player or enemy icon chosen by whether its controller type matches "Mine".
            var skillId = summonData.card.GetValue("Anima").ValueToString();
            if (!string.IsNullOrEmpty(skillId))
            {
                var name = summonData.card.GetValue("Name").ValueToString();
                var timing = summonData.card.GetValue("TimingA");
                var desk = summonData.card.GetValue("DescA");
                var ability = string.Format("{0}\n{1}", timing.ValueToString(), desk.ValueToString());
                var IsPlayerOne = (summonData.controllerType ==
                                   GameEngine.Instance.GetControllerType("Mine"));
                BattleInfoView.Instance.ShowBattleLog(name, ability,
                    IsPlayerOne ? BattleLogView.BattleIconEnum.Player : BattleLogView.BattleIconEnum.Enemy,
                    BattleLogView.BattleTitleIconEnum.Anima);
            }

            // IsSummon turns on only after the whole sequence, so power sound and attack logic
            // stay inactive during the animation.
            IsSummon = true;
            // After 0.3 seconds the in-effect is set to release itself, and 1 second later the
            // thumbnail is destroyed.
            this.WaitAction(0.3f, () =>
            {
                var spfx = effectObj2.GetComponent<SPFX.SPFXInstance>();
                spfx.IsAutoRelease = true;

                this.WaitAction(1f, () =>
                {
                    Destroy(card1Object);
                });
            });

            AnimWait = false;
        }

        yield return 0;
    }

    /// <summary>
    /// スケールを少し大きくする
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="tosScale"></param>
    /// <param name="timeout"></param>
    /// <returns></returns>
    private IEnumerator ScaleTo(GameObject obj, Vector3 tosScale, float timeout)
    {
        // Linear scale interpolation; clamping time keeps the last step from overshooting, and the
        // final assignment lands exactly on the target.
        float time = 0f;
        var start = obj.transform.localScale;
        var dot = tosScale - start;
        while (time < timeout)
        {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0, timeout);
            var percent = time / timeout;
            var to = start + dot * percent;
            obj.transform.localScale = to;
            yield return 0;
        }

        obj.transform.localScale = tosScale;
        yield return 0;
    }

    private IEnumerator AlphaTo(Material material, string colorName, Color toColor, float timeout)
    {
        // Interpolates all four channels linearly. For example alpha 0 to 1 over 0.3 s at 0.1 s
        // frames gives about 0.33, 0.67, then 1.
        var startcolor = material.GetColor(colorName);
        var move = toColor - startcolor;
        float time = 0f;
        while (time < timeout)
        {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0, timeout);
            var percent = time / timeout;
            var to = startcolor + move * percent;
            material.SetColor(colorName, to);
            yield return 0;
        }

        material.SetColor(colorName, toColor);
        yield return 0;
    }

    private IEnumerator SpfxAlphaTo(SPFX.SPFXInstance spfx, float toAlpha, float timeout)
    {
        // Same timed linear fade as AlphaTo, applied to the effect's Opacity.
        var startcolor = spfx.Opacity;
        var move = toAlpha - startcolor;
        float time = 0f;
        while (time < timeout)
        {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0, timeout);
            var percent = time / timeout;
            var to = startcolor + move * percent;
            spfx.Opacity = to;
            yield return 0;
        }

        spfx.Opacity = toAlpha;
        yield return 0;
    }

    /// <summary>
    /// Empties the slot: destroys the board mesh, cancels click and counter subscriptions, resets
    /// the card data and restores the base image. Setting IsSummon false lets the enable-time
    /// watcher clear the power text.
    /// </summary>
    public void Remove()
    {
        if (_cardObject != null) Destroy(_cardObject);

        if (_attackTapDisposable != null)
        {
            _attackTapDisposable.Dispose();
            _attackTapDisposable = null;
        }

        if (CountDownDisposable != null)
        {
            CountDownDisposable.Dispose();
            CountDownDisposable = null;
        }

        if (Card != null)
        {
            Card.Reset();
        }

        IsSummon = false;
        AllEffectRemove();
        CancelClick();
        Power = -1;
        UseDrag = false;
        plateGameObject.SetActive(false);

        if (CardBaseImage != null)
        {
            CardBaseImage.enabled = true;
        }
    }

    /// <summary>
    /// パワーの表示
    /// </summary>
    /// <param name="power"></param>
    /// <param name="noAnime"></param>
    /// <returns></returns>
    public int SetPower(int power, bool noAnime = false)
    {
        // Any value of -1 or less blanks the text and returns 0; the running counter is not
        // cancelled on this path.
        if (power <= -1)
        {
            PowerMesh.text = string.Empty;
            return 0;
        }

        if (CountDownDisposable != null)
        {
            CountDownDisposable.Dispose();
            CountDownDisposable = null;
        }

        // Immediate mode writes the value and reports no change, so no sound follows.
        if (noAnime)
        {
            PowerMesh.text = power.ToString();
            return 0;
        }

        // Counts from the displayed number toward the target in speed steps. From "3" to 8: n is
        // 5, step 0.1, the text shows 3 up to 7 (3 + 0.1 × 49 truncated), then the completion
        // handler writes 8. The returned 5 tells UpdatePower to play the rising sound.
        int nowCount = 0;
        if (!string.IsNullOrEmpty(PowerMesh.text)) nowCount = Convert.ToInt32(PowerMesh.text);
        var n = power - nowCount;
        var addcount = n / (float) speed;

        CountDownDisposable =
            Observable.Timer(TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(1)).Take(speed)
                .TakeUntilDestroy(gameObject).Subscribe(x => { PowerMesh.text = ((int) (nowCount + (addcount * x))).ToString(); },
                    () =>
                    {
                        PowerMesh.text = power.ToString();
                        CountDownDisposable = null;
                    });


        return n;
    }

    private int UpdatePower()
    {
        // Only summoned cards in slots below index 3 show Power; all others get -1 (blank).
        if (IsSummon)
        {
            return SetPower(Index < 3 ? Power : -1);
        }

        SetPower(-1);
        return 0;
    }

    //################ドラッグアンドブロップ

    private void SetDrag()
    {
        // Reuses the composite unless OnDisable cleared it.
        if (multiDisposable == null)
        {
            multiDisposable = new CompositeDisposable();
        }

        ObjectControllerBase dragTerget = null;

        // Presses over UI are ignored; Publish().RefCount() shares one underlying subscription so
        // the flag side effects run once per press.
        var mouseDown = BattleMouseInput.Instance.MouseButtonDownAsObservable
            .Where(_ => !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0))
            .Do(_ => { mouseDownState = true; }).Publish().RefCount();
        var mouseUp = BattleMouseInput.Instance.MouseButtonUpAsObservable.Do(_ => { mouseDownState = false; }).Publish()
            .RefCount();


        // Drag start requires a press that ray-hits this slot on layer 0, then waits for the first
        // mouse position whose ray on layers 0 or 16 hits another controller or a collider without
        // one; releasing first also passes the filter but is dropped by the later mouseDownState
        // check.
        multiDisposable.Add(mouseDown.Where(_ => UseDrag && IsSummon)
                .Where(_ =>
                {
                    var ray = MainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 100f, 1))
                    {
                        var t1 = hit.transform;
                        var obj = t1.GetComponentInParent<ObjectControllerBase>();
                        if (obj != null && obj == this)
                        {
                            return true;
                        }
                    }

                    return false;
                })
                .SelectMany(_y => BattleMouseInput.Instance.MousePositionReactiveProperty.Where(mousepos =>
                {
                    //ドラッグしてない時はtureで返す
                    if (!mouseDownState) return true;
                    var ray = MainCamera.ScreenPointToRay(mousepos);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 100f, 1 | 1 << 16))
                    {
                        var t2 = hit.transform;
                        var targetObj = t2.GetComponentInParent<ObjectControllerBase>();
                        if (targetObj != null && targetObj != this)
                        {
                            return true;
                        }

                        if (targetObj == null)
                        {
                            return true;
                        }
                    }

                    return false;
                }).Take(1)).Where(_ => mouseDownState).Where(_ => !_tapMode.Value)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // A new drag clears any stale target before hover tracking begins.
                    dragTerget = null;
                    isDrag = true;
                    if (_onDragSubject != null) _onDragSubject.OnNext(Unit.Default);
                }));


        // Ending a drag notifies listeners, then attacks the hovered controller if there is one,
        // cast to AnimaObjectController; otherwise it clears the selection effect and re-arms
        // clicking through CheckAttack.
        multiDisposable.Add(
            mouseUp.Where(_ => UseDrag && IsSummon && isDrag)
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ =>
                {
                    if (_dragSubject != null) _dragSubject.OnNext(Unit.Default);
                    Debug.Log("multiDisposable dragTerget => " + dragTerget);
                    if (dragTerget != null)
                    {
                        SetEffectSelect(true);
                        ObjectController.Instance.SetAttack(this, (AnimaObjectController) dragTerget);
                    }
                    else
                    {
                        SetEffectSelect(false);
                        CheckAttack();
                    }

                    dragTerget = null;
                    isDrag = false;
                }));

        // While dragging, each frame ray-casts layer 16 only and moves the drag highlight to the
        // hit controller; frames with no hit leave the previous target in place.
        multiDisposable.Add(
            this.UpdateAsObservable()
                .Where(_ => UseDrag)
                .Where(_ => isDrag)
                .Where(_ => IsSummon)
                .Select(_ =>
                {
                    var ray = MainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    var frag = Physics.Raycast(ray, out hit, 100f, 1 << 16);
                    return new
                    {
                        Result = frag,
                        Hit = hit
                    };
                })
                .Where(x => x.Result)
                .TakeUntilDestroy(gameObject)
                .Subscribe(x =>
                {
                    var obj = x.Hit.transform.GetComponentInParent<ObjectControllerBase>();
                    if (dragTerget != null && dragTerget != obj)
                    {
                        dragTerget.SetDragTergetEffect(false);
                    }

                    dragTerget = obj;
                    if (dragTerget != null)
                    {
                        dragTerget.SetDragTergetEffect(true);
                    }
                }));
    }

    /// <summary>
    /// The tap indicator object is hidden and reset in both modes; only the collider follows the
    /// flag, so clicks reach this slot only in tap mode.
    /// </summary>
    public void SetTapMode(bool active)
    {
        _tapMode.Value = active;
        TapObject.gameObject.SetActive(false);
        TapObject.isTap = false;
        this.collider.enabled = active;
    }

    private void OnDrawGizmos()
    {
    }
}
