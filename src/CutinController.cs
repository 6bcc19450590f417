/*
 * Plays a cut-in. A public call mirrors the animated image for the caller's side, activates the
 * object, optionally plays a sound effect, starts a coroutine and returns an observable over a
 * fresh subject. The coroutine sets the sprite on both images, waits for the scaling animation,
 * plays a voice and waits on it, and emits one value. It then fades the base image, completes and
 * disposes the subject, and hides the object. A new call stops the running coroutine and discards
 * the previous subject, so only one cut-in runs at a time.
 */
using Assets;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カットイン演出を行う機能
/// </summary>
public class CutinController : MonoBehaviour
{
    /// <summary>
    /// 時間差
    /// </summary>
    const float timeSpan = 0.5f;

    /// <summary>
    /// フェードアウト時間
    /// </summary>
    const float fadeOutTimeSpan = 0.5f;

    /// <summary>
    /// ベース画像
    /// </summary>
    [SerializeField]
    private Image BaseImage;

    /// <summary>
    /// 全身画像
    /// </summary>
    [SerializeField]
    private Image CopyImage;

    /// <summary>
    /// カットイン演出用の画像
    /// </summary>
    [SerializeField]
    AlphaScaleImage alphaImage;

    /// <summary>
    /// カットイン終了を通知するSubject
    /// </summary>
    private Subject<Unit> cutinSubject;

    private void Start()
    {
        // Keeps the object hidden until a cut-in request activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// カットイン演出のonNext通知
    /// </summary>
    /// <param name="imageSprite">カットイン画像</param>
    /// <param name="isMine">自分側かどうか</param>
    /// <param name="seTypeEnum">再生するSE</param>
    /// <param name="voiceTypeEnum">再生するボイス</param>
    /// <param name="cueSheet">キューシート名</param>
    /// <returns></returns>
    public IObservable<Unit> CutinAnimationAsObservable(Sprite imageSprite, bool isMine, CRISoundPlayer.SeTypeEnum seTypeEnum, CRISoundPlayer.VoiceTypeEnum voiceTypeEnum, string cueSheet)
    {
        // A cut-in still in progress is cut short: its coroutine stops and its subject is
        // disposed, so its subscribers get no further notification from it.
        if (cutinSubject != null)
        {
            StopAllCoroutines();
            cutinSubject.Dispose();
        }
        cutinSubject = new Subject<Unit>();

        // A negative x scale mirrors the image horizontally, so the own side plays mirrored; Abs
        // sets the sign correctly whatever a previous call left.
        if (isMine)
        {
            alphaImage.initScale.x = -Mathf.Abs(alphaImage.initScale.x);
            alphaImage.endScale.x = -Mathf.Abs(alphaImage.endScale.x);
        }
        else
        {
            alphaImage.initScale.x = Mathf.Abs(alphaImage.initScale.x);
            alphaImage.endScale.x = Mathf.Abs(alphaImage.endScale.x);
        }
        // The animation runs once over 0.5 seconds so that the coroutine can wait on its end flag.
        alphaImage.isLoop = false;
        alphaImage.timeSpan = timeSpan;
        gameObject.SetActive(true);

        //SE再生
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(seTypeEnum);

        // StartCoroutine runs the coroutine up to its first yield before returning.
        StartCoroutine(cutinAnimation(imageSprite, isMine, voiceTypeEnum, cueSheet));

        return cutinSubject.AsObservable();
    }

    /// <summary>
    /// カットイン演出のonNext通知
    /// </summary>
    /// <param name="imageSprite">カットイン画像</param>
    /// <param name="isMine">自分側かどうか</param>
    /// <param name="voiceTypeEnum">再生するボイス</param>
    /// <param name="cueSheet">キューシート名</param>
    /// <returns></returns>
    public IObservable<Unit> CutinAnimationAsObservable(Sprite imageSprite, bool isMine, CRISoundPlayer.VoiceTypeEnum voiceTypeEnum, string cueSheet)
    {
        // Same as the other overload, except that no sound effect is played.
        if (cutinSubject != null)
        {
            StopAllCoroutines();
            cutinSubject.Dispose();
        }
        cutinSubject = new Subject<Unit>();

        if (isMine)
        {
            alphaImage.initScale.x = -Mathf.Abs(alphaImage.initScale.x);
            alphaImage.endScale.x = -Mathf.Abs(alphaImage.endScale.x);
        }
        else
        {
            alphaImage.initScale.x = Mathf.Abs(alphaImage.initScale.x);
            alphaImage.endScale.x = Mathf.Abs(alphaImage.endScale.x);
        }
        alphaImage.isLoop = false;
        alphaImage.timeSpan = timeSpan;
        gameObject.SetActive(true);

        StartCoroutine(cutinAnimation(imageSprite, isMine, voiceTypeEnum, cueSheet));

        return cutinSubject.AsObservable();
    }

    /// <summary>
    /// カットイン演出用のコルーチン
    /// </summary>
    /// <param name="imageSprite">カットイン画像</param>
    /// <param name="isMine">自分側かどうか</param>
    /// <param name="voiceTypeEnum">再生するボイス</param>
    /// <param name="cueSheet">キューシート名</param>
    /// <returns></returns>
    private IEnumerator cutinAnimation(Sprite imageSprite, bool isMine, CRISoundPlayer.VoiceTypeEnum voiceTypeEnum, string cueSheet)
    {
        float workTime;

        workTime = 0.0f;
        //初期色の設定
        BaseImage.color = Color.white;
        // Both images show the same sprite, but only BaseImage's color is reset here and faded
        // later.
        BaseImage.sprite = imageSprite;
        CopyImage.sprite = imageSprite;
        //カットイン演出を開始
        alphaImage.StartAnim();
        //演出が終わるのを待つ
        while (!alphaImage.isEnd)
        {
            yield return 0;
        }

        //ボイス再生
        if (voiceTypeEnum == CRISoundPlayer.VoiceTypeEnum.None)
        {
            // With voice type None the waiting variant is used, otherwise the plain one; either
            // way StartAsCoroutine pauses the coroutine until the returned observable completes.
            yield return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceWaitAsObservable(voiceTypeEnum, cueSheet).StartAsCoroutine();
        }
        else
        {
            yield return SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayVoiceAsObservable(voiceTypeEnum, cueSheet).StartAsCoroutine();
        }

        //終了を通知
        cutinSubject.OnNext(Unit.Default);

        //だんだん薄くする
        workTime = 0.0f;
        // The value has already been emitted, so subscribers can proceed while the base image
        // blends from initColor to endColor over 0.5 seconds; with 0.2-second frames the ratio
        // runs 0.4, 0.8, then clamps to 1.0 and ends the loop.
        while (workTime < fadeOutTimeSpan)
        {
            workTime += Time.deltaTime;
            workTime = Mathf.Clamp(workTime, 0.0f, fadeOutTimeSpan);
            float tempTime = workTime / fadeOutTimeSpan;
            //色の変更
            BaseImage.color = Color.Lerp(alphaImage.initColor, alphaImage.endColor, tempTime);
            yield return 0;
        }
        yield return 0;
        cutinSubject.OnCompleted();
        cutinSubject.Dispose();
        // Clearing the field lets the next call skip the stop-and-dispose step.
        cutinSubject = null;

        gameObject.SetActive(false);
    }
}
