/*
 * Spawns one pooled touch particle each time Fire1 is pressed. Update tracks whether the press is
 * still held, and a new effect appears only on the down edge, one unit along the camera's forward
 * from the touch point and rotated to match the camera.
 */
using UnityEngine;

public class TouchEffect : MonoBehaviour {

    [SerializeField] private GameObject particleTouchPrefab_;
    [SerializeField] private Camera effectCamera;
	private bool touch_;

	private Camera renderingCamera_;
	private Assets.Revolve.Scripts.Utility.Prefab.PrefabPool touchEffectPool;
	

	private static TouchEffect instance_g = null;
	void Awake ()
	{
		// Only the first instance registers itself and its camera; SetRenderingCamera does nothing
		// while no instance is registered.
		if (instance_g == null) {
			instance_g = this;
			//↓を書かないと参照できませんでした
			SetRenderingCamera (effectCamera);
		}
	}

	// Use this for initialization
	void Start () {
		touchEffectPool = Assets.Revolve.Scripts.Utility.Prefab.PrefabPool.GetObjectPool (particleTouchPrefab_);
		// The pool holds up to 30 effects and prepares 10.
		touchEffectPool.MaxCount = 30;
		touchEffectPool.PrepareCount = 10;
		touchEffectPool.SetParent (transform);
	}

	void OnDestroy()
	{
		instance_g = null;
	}

	// Update is called once per frame
	void Update () {
		if (touch_) {
			if (Input.GetButtonUp ("Fire1")) {
				// Releasing the button allows the next spawn.
				touch_ = false;
			} else {
				Vector3 vec = renderingCamera_.ScreenToWorldPoint(Input.mousePosition);
				vec += renderingCamera_.transform.forward;
			}
		} else {
			if (Input.GetButtonDown ("Fire1")) {
				// カメラから平面へのRayを取得
				Vector3 spawnPosition = renderingCamera_.ScreenToWorldPoint (Input.mousePosition);
				spawnPosition += renderingCamera_.transform.forward;

				GameObject obj = touchEffectPool.GetObject (transform);
				obj.transform.position = spawnPosition;
				obj.transform.rotation = renderingCamera_.transform.rotation;
				obj.GetComponent<ParticleSystem> ().Play ();
				touch_ = true;
			}
		}
	}

	/// <summary>
	/// タッチ座標計算用のレンダリングするカメラをセット
	/// </summary>
	public static void SetRenderingCamera(Camera camera)
	{
		if (instance_g != null) {
			instance_g.renderingCamera_ = camera;
		}
	}
}
