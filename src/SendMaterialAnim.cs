/*
 * Blinks the attached Image while IsActive is set, repeatedly fading its alpha from 1 down to 0
 * and then restarting.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

[RequireComponent (typeof(Image))]
public class SendMaterialAnim : MonoBehaviour {

    [SerializeField]
    float Speed = 1;

    [HideInInspector]
    public bool IsActive;

	// Use this for initialization
	void Start ()
	{
		var image = GetComponent<Image>();
		var alpha = 0f;
		image.CrossFadeAlpha(0, 0, false);

		this.UpdateAsObservable()
			.Subscribe(_ => {
				alpha -= Time.deltaTime * Speed;
				
				// With Speed 1, each fade takes about a second. When IsActive is false, alpha is
				// clamped back to 0 every frame, so the image stays hidden.
				if(alpha < 0) {
					if(IsActive)
					{
						alpha = 1;
					}else
					{
						alpha = 0;
					}
				}

				image.CrossFadeAlpha(alpha, 0, false);
			});
	}
}
