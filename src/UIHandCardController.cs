/*
 * Drives one card in the player's hand: it lays the card out in its slot, decides whether it may
 * be played, and turns a tap or a drag onto a field object into a summon request. Start subscribes
 * to the UI state streams that set `isLock`, and `isTurn` comes from Setup. OnEnable rebuilds
 * `multiDisposable` first, because SetTapAction and SetDragAction add their subscriptions to it.
 * During a drag the handlers share `dragingFlag`, a captured `inCard`, `dragType` and
 * `DragHitObject`. A tap, or a release over a valid target, sets the summon property and calls
 * `ObjectController.Instance.SetSummon(this)`.
 */
using System;
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data;
using Core.Data.Value;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Transform;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = Core.Data.Object;

public class UIHandCardController : BattleUiCardController
{
    /// <summary>
    /// Kind of field object the lifted card is over. None means releasing the card will not summon.
    /// </summary>
    enum DragSelectTypeEnum
    {
        None,
        Anima,
        Gimmick,
        Material,
    }

    [SerializeField] private AlphaScaleImage ActiveImageObject; //タッチ時に光らせるオブジェ
    [SerializeField] private Image CopyImage;
    [SerializeField] private Transform Scaler;
    [SerializeField] private TapUIObjectColor TapObject;
    [SerializeField] private SendMaterialAnim SummonOutline;
    [SerializeField] private Image costImage;
    [SerializeField] private Image typeImage;

    /// <summary>
    /// Holds every subscription made in OnEnable, SetTapAction and SetDragAction. OnDisable and
    /// Reset dispose it and set it to null, so disposing twice is harmless.
    /// </summary>
    CompositeDisposable multiDisposable;

    /// <summary>
    /// Always set back to false in Setup and SetTapMode, and copied into `TapObject.isTap`.
    /// </summary>
    bool isAdd;
    bool TapMode;
    bool isFront;
    /// <summary>
    /// Slot spacing used by SetPosition, where the target x is `Id * ElemetSize`. For example, Id 3
    /// with a size of 120 gives x = 360.
    /// </summary>
    float ElemetSize;
    bool _isLock;

    /// <summary>
    /// Only read while a summon is pending or `isSummon` is true, and then it shrinks the card to
    /// zero scale.
    /// </summary>
    [HideInInspector]public bool isHide = false;
    [HideInInspector]
    public bool isLock
    {
        get => _isLock;
        set => _isLock = value;
    }

    public bool isSummon { get; private set; }
    /// <summary>
    /// Field object currently highlighted under the lifted card. errorAct sets it back to null.
    /// </summary>
    public ObjectControllerBase DragHitObject { get; private set; }

    /// <summary>
    /// True once the card has been handed to ObjectController for summoning, by tap or drag
    /// release. Going true or false switches the copy-image glow.
    /// </summary>
    readonly BoolReactiveProperty _summonReactiveProperty = new BoolReactiveProperty(false);
    /// <summary>
    /// True while the card is detached from the hand and following the pointer.
    /// </summary>
    readonly BoolReactiveProperty _dragReactiveProperty = new BoolReactiveProperty(false);

    DragSelectTypeEnum dragType;

    /// <summary>
    /// メインカメラ.
    /// </summary>
    Camera _camera;
    /// <summary>
    /// Finds the first camera tagged FieldCamera on first use. If none is found, the field stays
    /// null and the scene is searched again on the next access. Only the hover raycast uses it.
    /// </summary>
    public Camera MainCamera => _camera? _camera : _camera = FindObjectsOfType<Camera>().FirstOrDefault(x => x.tag == "FieldCamera");

    /// <summary>
    /// サモン Functional Reactive Property.
    /// </summary>
    public ReadOnlyReactiveProperty<bool> SummonReadOnlyReactiveProperty =>
        _summonReadOnlyReactiveProperty ?? (_summonReadOnlyReactiveProperty = _summonReactiveProperty.ToReadOnlyReactiveProperty());

    ReadOnlyReactiveProperty<bool> _summonReadOnlyReactiveProperty;

    /// <summary>
    /// ドラッグ Functional Reactive Property.
    /// </summary>
    public ReadOnlyReactiveProperty<bool> DragReadOnlyReactiveProperty =>
        _dragReadOnlyReactiveProperty ?? (_dragReadOnlyReactiveProperty = _dragReactiveProperty.ToReadOnlyReactiveProperty());

    ReadOnlyReactiveProperty<bool> _dragReadOnlyReactiveProperty;

    /// <summary>
    /// ドラッグ変更 Subject.
    /// </summary>
    readonly Subject<bool> _dragStateChangeSubject = new Subject<bool>();

    /// <summary>
    /// Re-emits each change of the drag property; Start wires up the forwarding.
    /// </summary>
    public IObservable<bool> DragStateChangeAsObservable => _dragStateChangeSubject;

    /// <summary>
    /// Buttonコンポーネント.
    /// </summary>
    Button _buttonComponent;
    public Button buttonComponent => _buttonComponent ? _buttonComponent : _buttonComponent = GetComponent<Button>();

    /// <summary>
    /// RectTransformコンポーネント.
    /// </summary>
    RectTransform _rectTransform;
    public RectTransform RectTransform => _rectTransform ? _rectTransform : _rectTransform = GetComponent<RectTransform>();

    /// <summary>
    /// PlayerHandコンポーネント.
    /// </summary>
    FieldHandsController _playerHandComponent;
    /// <summary>
    /// Searched among the parents on first access and cached once found.
    /// </summary>
    public FieldHandsController PlayerHandComponent => _playerHandComponent ? _playerHandComponent : _playerHandComponent = GetComponentInParent<FieldHandsController>();

    /// <summary>
    /// カードが扇状にあるか.
    /// </summary>
    bool _isInCard = true;
    /// <summary>
    /// Only Rollback sets this. It is separate from the `inCard` local used by the drag handlers.
    /// </summary>
    public bool InCard { get => _isInCard; private set => _isInCard = value;}

    /// <summary>
    /// hostName.
    /// </summary>
    string _hostName = string.Empty;
    /// <summary>
    /// An empty cache makes each access re-read HostName from the card. Reset clears the cache, so
    /// a new card gets its own host name.
    /// </summary>
    string HostName => string.IsNullOrEmpty(_hostName) ? _hostName = Card.GetValue("HostName").ValueToString() : _hostName;

    /// <summary>
    /// alphaScaleImage
    /// </summary>
    AlphaScaleImage _alphaScaleImage;
    public AlphaScaleImage alphaScaleImage => _alphaScaleImage ? _alphaScaleImage : _alphaScaleImage = CopyImage.GetComponent<AlphaScaleImage>();

    /// <summary>
    /// Only Setup sets this, and the one-argument Setup override always passes false.
    /// </summary>
    bool isTurn = false;

    /// <summary>
    /// State changes other than "Turn" lock the card. "Turn" unlocks it only when `CheckUser`
    /// accepts the turn's data and the battle is not a tutorial. Any play process locks it again.
    /// These subscriptions live until the object is destroyed.
    /// </summary>
    void Start ()
    {
        var ui = UIController.Instance;

        ui.StateProcessAsObservable.Where(x => x.Key != "Turn")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => { isLock = true; })
            .AddTo(this);

        ui.StateProcessAsObservable.Where(x => x.Key == "Turn")
            .Select(x =>
            {

                return ui.CheckUser(x.Jco);
            })
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                isLock = !x;

                if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial)
                {
                    isLock = true;
                }
            }).AddTo(this);

        ui.PlayProcessAsObservable.TakeUntilDestroy(gameObject)
            .Subscribe(_ => { isLock = true; }).AddTo(this);

        DragReadOnlyReactiveProperty.DistinctUntilChanged()
            .Subscribe(x=>
            {
                _dragStateChangeSubject.OnNext(x);
            });
    }


    /// <summary>
    /// Drops every subscription made while the card was enabled, including tap and drag handling.
    /// </summary>
    void OnDisable()
    {
        multiDisposable?.Dispose();
        multiDisposable = null;
    }

    void OnEnable()
    {
        multiDisposable = new CompositeDisposable();

        // Re-checks CheckAnima on every state change. DistinctUntilChanged starts or ends the
        // highlight animation only when the result flips, though the first result after enabling
        // always goes through.
        multiDisposable.Add(
            UIController.Instance.StateProcessAsObservable.Select(_ => CheckAnima())
                .Where(_ => ActiveImageObject != null)
                .DistinctUntilChanged()
                .Subscribe(x =>
            {
                if (x) //タッチ時に光らせるオブジェ処理
                {
                    ActiveImageObject.gameObject.SetActive(true);
                    ActiveImageObject.StartAnim();
                }
                else
                {
                    ActiveImageObject.EndAnim();
                    ActiveImageObject.gameObject.SetActive(false);
                }
                    }));

        multiDisposable.Add(
            _summonReactiveProperty.DistinctUntilChanged().TakeUntilDisable(this)
                .Subscribe(x =>
                {
                    SetAlphaAnim(x);
                }));

        // Runs every frame while the card is not lifted, easing it back to its slot.
        multiDisposable.Add(
            this.UpdateAsObservable().Where(_ => !DragReadOnlyReactiveProperty.Value)
                .Subscribe(_ =>
                {
                    SetPosition();

                    // With no summon pending the card returns to full size. Otherwise `isHide`
                    // decides whether it shrinks away.
                    if (!_summonReactiveProperty.Value && !isSummon)
                    {
                        transform.LeapLocalScale(Vector3.one, 0.3f);
                    }
                    else
                    {
                        transform.LeapLocalScale(isHide ? Vector3.zero : Vector3.one , 0.3f);
                    }
                }));

        SetTapAction();

        // In a tutorial no drag handlers are attached, but tapping still works.
        if(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
        {
            SetDragAction();
        }
    }


    /// <summary>
    /// With the flag cleared, later drag moves snap the card back and releasing it cannot summon.
    /// </summary>
    public void DragCancel()
    {
        dragingFlag = false;
    }

    bool dragingFlag = false;

    /// <summary>
    /// Reuses a trigger component that is already attached, so enabling the card again does not
    /// stack duplicate components.
    /// </summary>
    T GetOrAddTrigger<T>() where T : Component
    {
        var component = GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    void SetDragAction()
    {

        // Captured by the drag, end-drag and hover closures below. Each call to SetDragAction
        // creates a fresh copy that starts as true.
        var inCard = true;

        var dragTrigger = GetOrAddTrigger<ObservableDragTrigger>();
        var beginDragTrigger = GetOrAddTrigger<ObservableBeginDragTrigger>();
        var endDragTrigger = GetOrAddTrigger<ObservableEndDragTrigger>();

        var dwonTrigger = GetOrAddTrigger<ObservablePointerDownTrigger>();
        var upTrigger = GetOrAddTrigger<ObservablePointerUpTrigger>();

        // Pressing arms `dragingFlag` only for the player's own card, during its turn, while
        // unlocked.
        multiDisposable.Add(dwonTrigger
            .OnPointerDownAsObservable().Where(_=>!isLock)
            .Where(_=>isTurn)
            .Where(_ => CheckMineCard())
            .Subscribe(x =>
            {
                dragingFlag = true;
            }));

        // The info panel opens when a drag starts, and the end-drag handler closes it.
        multiDisposable.Add(_dragReactiveProperty
            .DistinctUntilChanged().Where(x => x)
            .TakeUntilDestroy(gameObject)//Loungeへの参照でエラーが発生したので、これ入れとく。
            .Subscribe(_=>{

                SingletonMonoBehaviour<BattleInfoView>.Instance.ShowMonsterInfo(Card,5);
            }));

        multiDisposable.Add(dragTrigger.OnDragAsObservable().Where(_ => !isLock).Where(_=>isTurn).Where(_=> CheckMineCard())
            .Subscribe(x =>
            {
                // The card lifts only after the pointer moves more than 10 pixels vertically from
                // where it was pressed. For example, a press at (100,200) now at (160,205) gives
                // dif.y = 5, so the card stays in its slot. The 50-pixel offset keeps the card
                // above the finger.
                var dif = x.position - x.pressPosition;
                if (dragingFlag && Mathf.Abs(dif.y) > 10 && !isLock && isTurn)
                {
                    Vector2 pos = x.position;
                    pos.y += 50;
                    var worldPos = UnityEngine.Camera.main.ScreenToWorldPoint(pos);
                    worldPos.z = 0;
                    transform.position = worldPos;
                    transform.LeapLocalRotate(Vector3.zero, 0.3f);
                    inCard = false;
                    _dragReactiveProperty.Value = true;
                }
                else
                {
                    inCard = true;
                    SetPosition();
                }
            }));

        // Acts only if the card was actually lifted, since the drag property is still true at this
        // point.
        multiDisposable.Add(endDragTrigger.OnEndDragAsObservable()
            .Where(_ => CheckMineCard())
            .Where(_ => DragReadOnlyReactiveProperty.Value)
            .Subscribe(drag =>
            {
                if (DragHitObject != null)
                {
                    DragHitObject.SetDragTergetEffect(false);
                }

                // Summons only when the card is lifted, unlocked, in turn, still armed, and over a
                // valid target. Otherwise the summon property is set to false, which clears the
                // target through the subscription below only if it was true before.
                if (!inCard && !isLock && isTurn && dragType != DragSelectTypeEnum.None && dragingFlag)
                {
                    _summonReactiveProperty.Value = true;

                    ObjectController.Instance.SetSummon(this);

                }
                else
                {
                    _summonReactiveProperty.Value = false;
                }
                _dragReactiveProperty.Value = false;
                SingletonMonoBehaviour<BattleInfoView>.Instance.Close();
                dragingFlag = false;

            }));

        // Removes the highlight from the current target, forgets it, and stops the glow.
        var errorAct = new Action(() =>
        {
            if (DragHitObject != null)
            {
                DragHitObject.SetDragTergetEffect(false);
            }
            dragType = DragSelectTypeEnum.None;
            DragHitObject = null;

            SetAlphaAnim(false);
        });

        // While the card is lifted, casts a ray each frame from the pointer, up to 100 units,
        // against layer 16 only. DistinctUntilChanged on the hit transform runs the handler only
        // when the object under the pointer changes, and a miss gives a null transform.
        multiDisposable.Add(
            this.UpdateAsObservable().Where(_ => !inCard && DragReadOnlyReactiveProperty.Value)
                .Select(_ =>
                {
                    var pos = Input.mousePosition;
                    var ray = MainCamera.ScreenPointToRay(pos);
                    RaycastHit hit;
                    var result = Physics.Raycast(ray, out hit, 100, 1 << 16);
                    return new {Result = result, Hit = hit};
                })
                .DistinctUntilChanged(x => x.Hit.transform)
                .Subscribe(x =>
                {
                    if (x.Result)
                    {
                        var com = x.Hit.transform.GetComponentInParent<ObjectControllerBase>();
                        if (com != null)
                        {
                            errorAct();

                            // The type must match exactly, so subclasses do not count. If no case
                            // matches, errorAct has already reset `dragType` to None.
                            var type = com.GetType();

                            if (type == typeof(AnimaObjectController) && CheckAnima())
                            {
                                Debug.Log("Hit:" + com.name);
                                dragType = DragSelectTypeEnum.Anima;
                                DragHitObject = com;
                                DragHitObject.SetDragTergetEffect(true);
                                SetAlphaAnim(true);
                            }
                            else if (type == typeof(GimmickObjectController) && CheckGimmick())
                            {
                                Debug.Log("Hit:" + com.name);
                                dragType = DragSelectTypeEnum.Gimmick;
                                DragHitObject = com;
                                DragHitObject.SetDragTergetEffect(true);
                                SetAlphaAnim(true);
                            }
                            else if (type == typeof(MaterialCardController) && CheckMaterial())
                            {
                                Debug.Log("Hit:Material");
                                dragType = DragSelectTypeEnum.Material;
                                DragHitObject = com;
                                DragHitObject.SetDragTergetEffect(true);
                                SetAlphaAnim(true);
                            }
                        }
                        else
                        {
                            errorAct();
                        }
                    }
                    else
                    {
                        errorAct();
                    }
                }));

        // Clears the target whenever the summon property falls back to false.
        multiDisposable.Add(SummonReadOnlyReactiveProperty.DistinctUntilChanged().Where(x => !x)
            .Subscribe(_ =>
            {
                errorAct();
            }));
        // Polls `isLock` every frame and clears the target as soon as the card becomes locked.
        multiDisposable.Add(
            this.ObserveEveryValueChanged(x => x.isLock).Where(x => x).TakeUntilDestroy(gameObject)
                .Subscribe(_ =>
                {
                    errorAct();
                }));

        // A press held for 0.7 seconds opens the card preview. Releasing or starting a drag first
        // ends that attempt, and RepeatUntilDestroy subscribes again for the next press. Clearing
        // `dragingFlag` stops a later drag from lifting the card.
        multiDisposable.Add(dwonTrigger
            .OnPointerDownAsObservable().Where(_ => CheckMineCard())
            .SelectMany(x =>Observable.Timer(TimeSpan.FromSeconds(0.7f)).Select(_=>x))//0.7秒たったら
            .TakeUntil(upTrigger.OnPointerUpAsObservable()) //上げられたらキャンセル
            .TakeUntil(_dragReactiveProperty.Where(x=>x)) //ドラッグが始まったらキャンセル
            .RepeatUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                dragingFlag = false;
                UIController.Instance.CardPreview(Key);
            }));

    }

    /// <summary>
    /// Compares the controller type of the first '/'-separated part of Key with the one for "Mine".
    /// For example, Key "P1/Hand/3" checks "P1".
    /// </summary>
    bool CheckMineCard()
    {
        var array = Key.Split('/');
        return SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(array[0]) ==
               SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
    }

    /// <summary>
    /// A click summons only while in turn, unlocked, not already summoning, not dragging, and
    /// playable as anima, gimmick or material.
    /// </summary>
    void SetTapAction()
    {
        multiDisposable.Add(buttonComponent
            .OnClickAsObservable().Where(_=>isTurn).Where(_=>!isLock).Where(_=>!_summonReactiveProperty.Value).Where(_ => !DragReadOnlyReactiveProperty.Value)
            .Where(_=> CheckAnima() || CheckGimmick() || CheckMaterial())
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                EmulateTap();
            }));
    }

    /// <summary>
    /// Performs none of the tap checks. It marks the summon as pending and hands the card straight
    /// to ObjectController.
    /// </summary>
    public void EmulateTap()
    {
        _summonReactiveProperty.Value = true;
        ObjectController.Instance.SetSummon(this);
    }

    /// <summary>
    /// Showing the front re-evaluates the summon outline, and showing the back forces it off.
    /// </summary>
    public override void ShowSurface(bool front)
    {
        isFront = front;

        if (front)
        {
            cardFront.SetActive(true);
            cardBack.SetActive(false);
            CheckSummon();
        }
        else
        {
            cardFront.SetActive(false);
            cardBack.SetActive(true);
            if (SummonOutline != null)
            {
                SummonOutline.IsActive = false;
            }
        }
    }

    /// <summary>
    /// Calls OnDisable directly, so the card's subscriptions are dropped without disabling the
    /// object.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        _hostName = string.Empty;
        OnDisable();
    }

    /// <summary>
    /// If the card is more than 0.01 away from its slot, it eases there over 0.3 seconds. Otherwise
    /// it is placed exactly on the slot x so small differences do not build up.
    /// </summary>
    void SetPosition()
    {
        if (Mathf.Abs(RectTransform.localPosition.x - Id*ElemetSize) > 0.01f)
        {
            transform.LeapLocalPosition(new Vector3(Id * ElemetSize,0,0),0.3f);
        }
        else
        {
            var pos = RectTransform.localPosition;
            pos.x = Id * ElemetSize;
            RectTransform.localPosition = pos;
        }
    }

    /// <summary>
    /// Leaves `isTurn` false.
    /// </summary>
    public override void Setup(Object card,string key = null)
    {
        Setup(false,card,key);
        
    }
    /// <summary>
    /// Resets scale, tap state and the summon outline for the new card, then copies the card art
    /// into CopyImage for the glow effect.
    /// </summary>
    public void Setup(bool isTurn,Object card, string key = null)
    {
        base.Setup(card, key);
        this.isTurn = isTurn;

        Scaler.localScale = Vector3.one;

        TapObject.gameObject.SetActive(false);

        isAdd = false;
        TapObject.isTap = false;
        CheckSummon();

        CopyImage.sprite = image.sprite;
    }

    /// <summary>
    /// Switching tap mode always clears the tapped state.
    /// </summary>
    public void SetTapMode(bool active)
    {
        isAdd = false;
        TapObject.isTap = isAdd;

        TapMode = active;
        TapObject.gameObject.SetActive(TapMode);
    }

    /// <summary>
    /// サモンの時 発光する 又は 進化の時
    /// </summary>
    public void CheckSummon()
    {

        if (Card == null)
        {
            return;
        }

        // The outline shows only for a front-facing card in turn whose level is covered by the
        // grave count. For example, level 3 with 2 cards in the grave stays dark.
        var level = Card.GetValue("Level").ValueToInteger();//カードのレベル

        var hostName = Card.GetValue("HostName").ValueToString(); //プレイヤーのホスト名
        Object grave = Manager.Instance.GetObject(hostName + "/Grave"); //墓地
        // This local hides the `isLock` property. Here true means the card's LockPlayAnima is 0 or
        // less.
        var isLock = Card.GetObject("System").GetValue("LockPlayAnima").ValueToInteger() <= 0;
        Object system = Manager.Instance.GetObject(hostName + "/System"); //システム
        // A level of 0 or below always passes. A higher level passes only while RestrictCharge is
        // not positive.
        var isRestrict = system != null && (level <= 0 || !(system.GetValue("RestrictCharge").ValueToInteger() > 0)); //カード召喚&進化制限
        // A missing grave or system object returns here and leaves the outline as it was.
        if (grave == null || system == null)
        {
            return;
        }

        if (SummonOutline != null)
        {
            SummonOutline.IsActive = grave.ObjectCount >= level && isFront && isTurn && isLock && isRestrict;
        }
    }

    /// <summary>
    /// アニマ発動 チェック
    /// </summary>
    /// <returns></returns>
    public bool CheckAnima()
    {
        if (Card == null)
        {
            return false;
        }

        // Uses the same grave, lock and restriction rules as CheckSummon, and the anima zone must
        // also be below AnimaCnt. For example, with AnimaCnt 3 and 3 animas already out, the card
        // cannot be played. Face and turn are not checked here.
        var hostName = Card.GetValue("HostName").ValueToString();
        var anima = Manager.Instance.GetObject(hostName + "/Anima");
        var level = Card.GetValue("Level").ValueToInteger();//カードのレベル
        var grave = Manager.Instance.GetObject(hostName + "/Grave");
        var animaCnt = Manager.Instance.GetValue(hostName + "/AnimaCnt");
        var isLock = Card.GetObject("System").GetValue("LockPlayAnima").ValueToInteger() <= 0;
        var system = Manager.Instance.GetObject(hostName + "/System");
        var isRestrict = system != null && (level <= 0 || !(system.GetValue("RestrictCharge").ValueToInteger() > 0));

        if (anima == null || grave == null || animaCnt == null || system == null)
        {
            return false;
        }
        return grave.ObjectCount >= level && anima.ObjectCount < animaCnt.ValueToInteger() && isLock && isRestrict;
    }

    /// <summary>
    /// ギミック発動 チェック
    /// </summary>
    /// <returns></returns>
    public bool CheckGimmick()
    {
        if (Card == null)
        {
            return false;
        }

        var hostName = Card.GetValue("HostName").ValueToString();

        var gimmick = Manager.Instance.GetObject(hostName + "/Gimmick");
        var maxGimmick = Manager.Instance.GetValue(hostName + "/GimmickCnt");
        var setGimmick = Manager.Instance.GetValue(hostName + "/CurGmkSetCnt");
        var maxPutGmk = Manager.Instance.GetValue(hostName + "/GmkSetCnt");
        // Any missing object or value means the gimmick cannot be played.
        if (gimmick == null || maxGimmick == null || setGimmick==null || maxPutGmk==null)
        {
            return false;
        }
        // Needs a free gimmick slot and a current set count below its limit. For example,
        // GimmickCnt 2 with 1 gimmick, and CurGmkSetCnt 1 with GmkSetCnt 1, gives false.
        return gimmick.ObjectCount < maxGimmick.ValueToInteger() && setGimmick.ValueToInteger()<maxPutGmk.ValueToInteger();
    }

    /// <summary>
    /// 進化材負荷 チェック
    /// </summary>
    /// <returns></returns>
    public bool CheckMaterial()
    {
        // Uses the cached HostName; the count must be positive.
        var cnt = Manager.Instance.GetValue(HostName + "/CurDiscardSetCnt");
        if (cnt == null)
        {
            return false;
        }
        return cnt.ValueToInteger() > 0;
    }

    /// <summary>
    /// Marks the hand's drag state true and puts the card back into its fanned-out position.
    /// </summary>
    public void Rollback()
    {
        PlayerHandComponent.CardDragStateReactiveProperty.Value = true;

        CancelSummon = true;

        InCard = true;
    }

    /// <summary>
    /// Checks active state first so repeated calls do not restart the animation. Because
    /// activeInHierarchy also depends on the parents, an inactive parent makes a true call activate
    /// the image and restart it.
    /// </summary>
    void SetAlphaAnim(bool state)
    {
        if (state)
        {
            if (!alphaScaleImage.gameObject.activeInHierarchy)
            {
                alphaScaleImage.gameObject.SetActive(true);
                alphaScaleImage.StartAnim();
            }
        }
        else
        {
            if (alphaScaleImage.gameObject.activeInHierarchy)
            {
                alphaScaleImage.gameObject.SetActive(false);
                alphaScaleImage.EndAnim();
            }
        }
    }


    bool CancelSummon;

    public void SetElemetSize(float elementSize)
    {
        ElemetSize = elementSize;
    }

    /// <summary>
    /// Stays true until SummonEnd, which also clears the pending summon.
    /// </summary>
    public void SetSummon()
    {
        isSummon = true;
    }

    public void SummonEnd()
    {
        isSummon = false;
        _summonReactiveProperty.Value = false;
    }

    protected override void SetLevel(int level)
    {
        base.SetLevel(level);
        // Uses the level directly as the icon index, so level 0 takes the first icon.
        costImage.sprite = UIController.Instance.CostIcons[level];
    }

    protected override void SetElement(int index)
    {
        base.SetElement(index);
        if (typeImage != null)
        {
            // Element indexes start at 1, so element 1 takes the first type icon.
            typeImage.sprite = UIController.Instance.TypeIcons[index - 1];
        }
        
    }
}
