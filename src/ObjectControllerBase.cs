/*
 * Base behaviour for clickable battle-field objects: it toggles serialized highlight child objects
 * and turns mouse input into click and long-press streams. OnEnable raycasts from the camera
 * tagged "FieldCamera" on each button press. A press that hits this object's own MeshCollider arms
 * a flag, and a release that also hits it emits a click. A press held on the object for one second
 * emits a long tap instead. The click subject exists only between a read of
 * SelectClickAsObservable, which creates it and enables the collider, and CancelClick, which
 * disposes it and disables the collider.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Core.Command;
using Core.Command.Communication;
using Core.Utility;
using UniRx;
using System;
using UniRx.Triggers;
using Revolve.Scripts.Battle;
using Core.Data;
using Revolve.Utility.MonoBehaviour;

public class ObjectControllerBase : UnityEngine.MonoBehaviour {
    [SerializeField]
    private GameObject effectTarget;

    [SerializeField]
    private GameObject effectActive;

    [SerializeField]
    private GameObject effectSelect;

    [SerializeField]
    private GameObject effectTargetAttack;

    [SerializeField]
    private GameObject effectTargetSet;
    
    [SerializeField]
    private GameObject effectTargetRandom;
    
    [SerializeField]
    private GameObject collision;
    
    [SerializeField]
    private GameObject effectDragTerget;
    
    private Camera _camera;
    private MeshCollider _collider;
    private Subject<Unit> _clickSubject;

    private Subject<Unit> _longTapSubject = new Subject<Unit>();
    
    //-------------------------------------------------------------------
    public Camera MainCamera
    {
        get
        {
            // Scans every camera in the scene. A null result is not cached, so the search repeats
            // on each access until a camera tagged "FieldCamera" exists.
            return (_camera) ? _camera : (_camera = UnityEngine.Object.FindObjectsOfType(typeof(Camera)).OfType<Camera>().FirstOrDefault(x => x.tag == "FieldCamera"));
        }
    }
    public MeshCollider collider
    {
        get
        {
            // Takes the first MeshCollider on this object or its children. Raycast hits are
            // compared against that collider's transform.
            if (_collider == null)
            {
                _collider = GetComponentInChildren<MeshCollider>();
            }
            return _collider;
        }
    }

    /// <summary>ターゲットにセットされてるエフェクトのアクティブを変更する</summary>
    public void SetEffectTarget(bool state)
    {
        // Each setter below ignores a field left unassigned in the Inspector, so a prefab may
        // carry any subset of these effect objects.
        if(effectTarget == null)
            return;
        
        effectTarget.SetActive(state);
        
    }

    /// <summary>攻撃ターゲットにセットされてるエフェクトのアクティブを変更する</summary>
    public void SetEffectAttack(bool state)
    {
        if (effectTargetAttack == null)
            return;
        effectTargetAttack.SetActive(state);
    }

    /// <summary>カード置いたところのエフェクトのアクティブを変更する</summary>
    public void SetEffectSet(bool state)
    {
        if(effectTargetSet == null)
            return;
        effectTargetSet.SetActive(state);
    }

    /// <summary>ドラッグ中のエフェクトのアクティブを変更する</summary>
    public void SetEffectActive(bool state)
    {
        if(effectActive == null )
            return;
        effectActive.SetActive(state);
    }

    /// <summary>カーソルがあたったときのエフェクトのアクティブを変更する</summary>
    public void SetEffectSelect(bool state)
    {
        if (effectSelect == null)
            return;
        effectSelect.SetActive(state);
    }
    public void SetEffectRandom(bool state)
    {
        if (effectTargetRandom == null)
            return;
        effectTargetRandom.SetActive(state);
    }
    /// <summary>あたり判定のアクティブを変更する</summary>
    public void SetDragCollision(bool state)
    {
        if (collision == null)
            return;
        collision.SetActive(state);
    }
    /// <summary>黄色に光るやつをつけるかのアクティブを変更する</summary>
    public void SetDragTergetEffect(bool state)
    {
        if (effectDragTerget == null)
            return;
        effectDragTerget.SetActive(state);
    }
    //-------------------------------------------------------------------
    /// <summary>
    /// クリックをObservableとして取得する。
    /// </summary>
    public IObservable<Unit> SelectClickAsObservable
    {
        get
        {
            // Reading this property has side effects: it creates the subject if needed and
            // re-enables the collider, so reading it after CancelClick makes the object clickable
            // again. Subscribers of a disposed subject are not moved to the new one.
            if (_clickSubject == null)
            {
                _clickSubject = new Subject<Unit>();
            }

            if (collider != null)
            {
                collider.enabled = true;
            }

            return _clickSubject.AsObservable();
        }
    }

    public IObservable<Unit> LongTapAsObservable
    {
        // Each read wraps the subject anew. RefCount connects on the first subscription and
        // disconnects when the last subscriber of that wrapper leaves.
        get { return _longTapSubject.Publish().RefCount(); }
    }
    //-------------------------------------------------------------------
    //	virtual 
    //-------------------------------------------------------------------
    /// <summary>
    /// Start時の処理
    /// </summary>
    protected virtual void OnStartAction()
    {
    }
    /// <summary>
    /// OnEnable時の処理
    /// </summary>
    protected virtual void OnEnableAction()
    {
    }

    //-------------------------------------------------------------------
    //	Unity Events
    //-------------------------------------------------------------------

    // Use this for initialization
    protected void Start()
    {
        //クリックされる可能性のあるものはコンポーネントで MeshCollider がついてる想定

        CancelClick();
        // CancelClick leaves the collider disabled, so no clicks come through until something
        // reads SelectClickAsObservable. The drag collision object is also hidden here.
        this.SetDragCollision(false);
        this.OnStartAction();
    }

    protected void OnEnable()
    {
        /// クリック押下待ち
        var onTap = false;

        // onTap is shared by the press, release and long-press chains built in this call. raycast
        // is cold, so each Subscribe on it below casts its own ray per press. It passes only
        // presses whose nearest hit is this object's collider, which means an object in front of
        // this one takes the press.
        var raycast = BattleMouseInput.Instance.MouseButtonDownAsObservable
            .Where(_ => MainCamera != null)
            .Select(_ => Input.mousePosition)
            .Select(x =>
            {
                var r = MainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                return UnityEngine.Physics.Raycast(r, out hit)
                    ? new {State = true, Hit = hit}
                    : new {State = false, Hit = hit};
            })
            // RayがHitした場合のみ
            .Where(x => x.State)
            // コライダがある場合のみ
            .Where(x => collider != null)
            // RayがHitしたものが自身のコライダの場合のみ
            .Where(x => x.Hit.transform == collider.transform);

            /// クリック時に対象を指定する
            BattleMouseInput.Instance.MouseButtonUpAsObservable
            .Where(_ => MainCamera != null)
            .Where(_ => _clickSubject != null)
            .Where(_ => onTap)
            .Do(_ => onTap = false)
            .Select(_ => Input.mousePosition)
            .Select(x =>
            {
                // The ray is cast again on release, so a click needs both press and release over
                // this object. onTap is cleared before the cast, so a release that misses still
                // drops the pending press.
                var r = MainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                return UnityEngine.Physics.Raycast(r, out hit)
                    ? new {State = true, Hit = hit}
                    : new {State = false, Hit = hit};
            })
            // RayがHitした場合のみ
            .Where(x => x.State)
            // RayがHitしたものが自身のコライダの場合のみ
            .Where(x => x.Hit.transform == collider.transform)
            // オブジェクト無効化時に監視も破棄する
            .TakeUntilDisable(this)
                .Subscribe(x =>
                {
                    if (_clickSubject != null)
                    {
                        _clickSubject.OnNext(Unit.Default);
                    }
                });
            // Presses are ignored while a touch that began this frame is over a UI element. With
            // mouse input the touch list is empty and this filter passes. While no click subject
            // exists, presses arm nothing.
            raycast
                .Where(_ => !Input.touches.Where(x => x.phase == TouchPhase.Began)
                        .Any(x => EventSystem.current.IsPointerOverGameObject(x.fingerId)))
                .Where(x => _clickSubject != null)
                .TakeUntilDisable(this)
                .Subscribe( _ => onTap = true );

            raycast
            .Where(x => MainCamera != null)
            .SelectMany(x =>
            {
                // Each hit press starts a one-second timer. TakeUntil completes the chain on the
                // first release, and RepeatUntilDestroy subscribes again, so an early release
                // cancels the long tap. For example, a press released at 0.6 s produces no long
                // tap, while a hold past 1.0 s fires one if a fresh ray from the current pointer
                // still hits this object.
                return Observable.Timer(System.TimeSpan.FromSeconds(1.0f))
                    .Select(_ => x);
            })
            .TakeUntil(BattleMouseInput.Instance.MouseButtonUpAsObservable)
            .Select(x =>
            {
                var r = MainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                return UnityEngine.Physics.Raycast(r, out hit)
                    ? new {State = true, Hit = hit}
                    : new {State = false, Hit = hit};
            })
            // RayがHitした場合のみ
            .Where(x => x.State)
            // RayがHitしたものが自身のコライダの場合のみ
            .Where(x => x.Hit.transform == collider.transform)
            // オブジェクト破棄時に監視も破棄する
            .RepeatUntilDestroy(this.gameObject)
            .TakeUntilDisable(this)
            .Subscribe( _ => 
            {
                // Clearing onTap keeps the release that follows a long tap from also counting as a
                // click.
                onTap = false;
                    _longTapSubject.OnNext(Unit.Default);
            } );

            // OnEnable runs again on every re-enable, and the click, press and long-press
            // subscriptions end on disable and are rebuilt here.
            this.OnEnableAction();
    }

    /// <summary>
    /// クリックの監視を全て解除する。
    /// </summary>
    public void CancelClick()
    {
        // Disposing drops every click subscriber. The release chain skips emitting while this
        // field is null.
        if (_clickSubject != null)
        {
            _clickSubject.Dispose();
            _clickSubject = null;
        }

        // RayとHitしないようにコライダの無効化
        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Turns off all seven highlight objects and leaves the drag collision object as it is.
    /// </summary>
    public void AllEffectRemove()
    {
        this.SetEffectTarget(false);
        this.SetEffectActive(false);
        this.SetEffectSelect(false);
        this.SetEffectAttack(false);
        this.SetEffectSet(false);
        this.SetEffectRandom(false);
        this.SetDragTergetEffect(false);
    }
}
