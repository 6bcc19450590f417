/*
 * Drives a logo animation: InitEnd sets an observable init flag, PlayFadeOut fires the Animator
 * trigger, and the animation event FadeOutEnd emits once and completes the fade-out stream.
 */
using UnityEngine;
using UniRx;
using System;

[RequireComponent(typeof(Animator))]
public class LogoController : MonoBehaviour
{
    ReactiveProperty<bool> isInit = new ReactiveProperty<bool>(false);
    ReadOnlyReactiveProperty<bool> _isInitRp = null;
    /// <summary>
    /// Built on first read and cached, so every reader shares one wrapper.
    /// </summary>
    public ReadOnlyReactiveProperty<bool> IsInitAsReactiveProperty { get { return _isInitRp ?? (_isInitRp = isInit.ToReadOnlyReactiveProperty()); } }

    Animator _animter = null;
    Animator AnimCtrl { get { return _animter ?? (_animter = GetComponent<Animator>()); } }

    Subject<Unit> _fadeOutEndSubject = new Subject<Unit>();
    public IObservable<Unit> FadeOutEndAsObservable { get { return _fadeOutEndSubject.AsObservable(); } }

    //初期化が終了したのでアニメーションにイベント送る。
    public void InitEnd()
    {
        isInit.Value = true;
    }

    //フェードアウトさせる
    public void PlayFadeOut()
    {
        AnimCtrl.SetTrigger("FedeOut");
    }

    //フェードアウトに呼ばれるイベント
    public void FadeOutEnd()
    {
        _fadeOutEndSubject.OnNext(Unit.Default);
        // Completing the subject means a second FadeOutEnd reaches no subscriber.
        _fadeOutEndSubject.OnCompleted();
    }
}
