/*
 * Plays the versus intro. Setup starts a coroutine that shows both player names, loads the effect
 * picked by turn index and clones the given background effect. It then plays the versus effect
 * with both player textures swapped in, fades everything out and destroys this object. Spark
 * events drive the timing: "playername" plays a sound and fades the names in, and "startfade" ends
 * the wait and sets the fade length. Callers receive a subject that gets a signal once the effect
 * is playing and completes when the fade ends.
 */
using System.Collections;
using System.Linq;
using Assets;
using DG.Tweening;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using SPFX;
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;
using Unit = UniRx.Unit;

public class VSController : UnityEngine.MonoBehaviour {
  [SerializeField]
  SpriteRenderer imageRenderer;

  [SerializeField]
  private string[] spfxEffectPrefab;

  [SerializeField]
  private CanvasGroup _canvasGroup;

  [SerializeField]
  private Text myPlayerNameText;

  [SerializeField]
  private Text enemyPlayerNameText;

  private Subject<Unit> vsEffectExitSubject;

  /// <summary>
  /// While a run is in progress, a second call returns the same subject and starts no new
  /// animation.
  /// </summary>
  public IObservable<Unit> Setup(int turnIndex, Sprite image, string p1SName, string p2Name, Texture p1Sprite, Texture p2Sprite, SPFXInstance effect)
  {
    if (vsEffectExitSubject != null)
    {
      return vsEffectExitSubject;
    }
    StartCoroutine(StartVsAnim(turnIndex, image, p1SName, p2Name, p1Sprite, p2Sprite, effect));
    vsEffectExitSubject = new Subject<Unit>();
    return vsEffectExitSubject;
  }

  IEnumerator StartVsAnim(int turnIndex, Sprite image, string p1SName, string p2Name, Texture p1Sprite, Texture p2Sprite, SPFXInstance effect)
  {
    // A zero-length fade hides the names at once; they reappear on the playername event.
    this._canvasGroup.DOFade(0, 0);
    this.myPlayerNameText.text = p1SName;
    this.enemyPlayerNameText.text = p2Name;

    GameObject spfxResult = null;
    // turnIndex picks the effect path from spfxEffectPrefab and must be within the array's bounds.
    yield return StartCoroutine(AssetBundleHelper.Effect.LoadSpfxEffect(this.spfxEffectPrefab[turnIndex], o => { spfxResult = o; }));

    this.imageRenderer.color = Color.white;
    this.imageRenderer.sprite = image;

    var bgSpfxObj = Instantiate(effect.gameObject);
    bgSpfxObj.transform.SetParent(this.transform, false);
    var bgSpfx = bgSpfxObj.GetComponent<SPFXInstance>();
    // The cloned background keeps its y and z but is centred horizontally.
    var bgPos = bgSpfx.transform.localPosition;
    bgPos.x = 0;
    bgSpfx.transform.localPosition = bgPos;

    var vsEffectObj = Instantiate(spfxResult);
    vsEffectObj.transform.SetParent(this.transform, false);
    vsEffectObj.transform.localPosition = Vector3.zero;
    var spfx = vsEffectObj.GetComponent<SPFXInstance>();
    spfx.IsLoop = false;
    spfx.IsAutoRelease = true;
    spfx.SwapTexture ("partner1", p1Sprite);
    spfx.SwapTexture ("partner2", p2Sprite);
    spfx.Load();
    spfx.Play();

    var loop = true;
    // timeOut is replaced by the startfade event's integer parameter divided by 60, e.g. 30 gives
    // a 0.5 s fade.
    var timeOut = 1f;
    // Both subscriptions end when the versus effect object is destroyed.
    this.SparkEventAsObservable()
        .Where(x => x.StrParam1 == "startfade")
        .Select(x => x.IntParam1 / 60f)
        .TakeUntilDestroy(vsEffectObj)
        .Subscribe(x =>
        {
          timeOut = x;
          loop = false;
        });
    this.SparkEventAsObservable()
        .Where(x => x.StrParam1 == "playername")
        .TakeUntilDestroy(vsEffectObj)
        .Subscribe(x =>
        {
          SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe (CRISoundPlayer.SeTypeEnum.SE_14);
          this._canvasGroup.DOFade(1, 0.1f);
        });

    if (this.vsEffectExitSubject != null)
    {
      this.vsEffectExitSubject.OnNext(Unit.Default);  
    }

    // Waits one frame at a time until startfade arrives; the fade and the destroy happen only
    // after that event.
    while (loop)
    {
      yield return 0;
    }
    this._canvasGroup.DOFade(0, timeOut);
    var time = 0f;
    // Image alpha and background opacity fall together, e.g. halfway through both are 0.5; after
    // the loop they are pinned to 0, since the last frame's ratio rarely lands exactly on 1.
    while (time < timeOut)
    {
      time += Time.deltaTime;
      var per = time / timeOut;
      this.imageRenderer.color = new Color(1, 1, 1, 1 - per);
      bgSpfx.Opacity = 1f - per;
      yield return 0;
    }
    this.imageRenderer.color = new Color(1, 1, 1, 0);
    bgSpfx.Opacity = 0f;
    // Completes and clears the subject so subscribers learn the sequence ended, then this whole
    // object is destroyed.
    if (this.vsEffectExitSubject != null)
    {
      this.vsEffectExitSubject.OnCompleted();
      this.vsEffectExitSubject.Dispose();
      this.vsEffectExitSubject = null;
    }
    Destroy(this.gameObject);
    yield return 0;
  }
}
