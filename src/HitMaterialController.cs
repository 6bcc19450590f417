/*
 * Tracks whether the pointer is over this UI object: pointer enter sets the flag true and pointer
 * exit sets it false.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class HitMaterialController : MonoBehaviour {

	/// <summary> 素材として光ってるかどうか </summary>
	private readonly ReactiveProperty<bool> _onMouseHitAsReactiveProperty = new BoolReactiveProperty();
	public UniRx.ReadOnlyReactiveProperty<bool> OnMouseHitAsReadOnlyReactiveProperty { get { return _onMouseHitAsReactiveProperty.ToReadOnlyReactiveProperty(); } }


    // Use this for initialization
    void Start () {
		// Reuses trigger components already on the object and only adds one when it is absent.
		var pointerEnterTrigger = GetComponent<ObservablePointerEnterTrigger>() ? GetComponent<ObservablePointerEnterTrigger>() : gameObject.AddComponent<ObservablePointerEnterTrigger>();
        var pointerExitTrigger = GetComponent<ObservablePointerExitTrigger>() ? GetComponent<ObservablePointerExitTrigger>() : gameObject.AddComponent<ObservablePointerExitTrigger>();

	    pointerEnterTrigger.OnPointerEnterAsObservable()
			.Subscribe(_ =>
			{
				_onMouseHitAsReactiveProperty.Value = true;
			}).AddTo(gameObject);
		pointerExitTrigger.OnPointerExitAsObservable()
			.Subscribe(_ =>
			{
				_onMouseHitAsReactiveProperty.Value = false;
			}).AddTo(gameObject);
	}
}
