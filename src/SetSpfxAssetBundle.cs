/*
 * Loads the SPFX effect named by FileName, places a copy under this object with zero local
 * position, identity rotation and unit scale, then removes this loader component.
 */
using UnityEngine;
using Revolve.Utility.Resource;

using UniRx;
using System;

public class SetSpfxAssetBundle : MonoBehaviour {

    [SerializeField] private string FileName;
    // Use this for initialization
    void Start () {
        Observable.FromCoroutine<GameObject>((observer) => AssetBundleHelper.Effect.LoadSpfxEffect(FileName, (instance) =>
        {
            observer.OnNext(instance);
        }))
        .TakeUntilDestroy(gameObject)
        .Subscribe((x) =>
        {
            GameObject instance = UnityEngine.Object.Instantiate(x);
            instance.transform.SetParent(transform);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = Vector3.one;
            instance.transform.localRotation = Quaternion.identity;
            // Destroys only this component, so the spawned effect stays on the game object.
            UnityEngine.Object.Destroy(this);
        });
    }
}
