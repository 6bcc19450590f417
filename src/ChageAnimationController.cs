/*
 * Shows a texture on two mesh renderers, activates the object with a sound effect and returns an
 * observable that emits once when OnChage is called; OnAnimeEnd later hides and destroys the
 * object.
 */
using Assets;
using Revolve.Utility.MonoBehaviour;
using System;
using UniRx;
using UnityEngine;

public class ChageAnimationController : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer Image;
    [SerializeField]
    private MeshRenderer CopyImage;
    /// <summary>
    /// 進化演出が終わった時のイベント通知subject
    /// </summary>
    private Subject<Unit> animationEndsubject = new Subject<Unit>();

    public IObservable<Unit> ChageAnimationAsObsdervable(Texture2D tex)
    {
        var mat = this.Image.material;
        mat.mainTexture = tex;
        var copyMat = this.CopyImage.material;
        copyMat.mainTexture = tex;

        this.gameObject.SetActive(true);
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_29);

        // The subject does not replay, so callers must subscribe before OnChage runs or they miss
        // its single value and completion.
        return animationEndsubject.Publish().RefCount();
    }

    public void OnAnimeEnd()
    {
        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
    }

    public void OnChage()
    {
        animationEndsubject.OnNext(Unit.Default);
        animationEndsubject.OnCompleted();
    }
}
