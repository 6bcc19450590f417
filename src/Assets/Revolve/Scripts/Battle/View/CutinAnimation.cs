/*
 * Wraps an Animator-driven cut-in that plays once and then removes itself. Play fires the start
 * trigger and sets IsPlay. AnimationEvent and AnimationEnd push strings into a subject that other
 * components can observe. Start's subscription to that subject destroys the GameObject when the
 * "End" string arrives.
 */
using System;
using UnityEngine;

using UniRx;
using UniRx.Triggers;

namespace Assets.Revolve.Scripts.Battle.View
{
    [RequireComponent(typeof(Animator))]
    public class CutinAnimation : MonoBehaviour
    {
        const string StartTriggerString = "StartAnime";
        public const string EndEventString = "End";

        private Animator _animatorComponent;
        private readonly Subject<string> _animetionEventSubject = new Subject<string>();

        //イベント検知用
        public IObservable<string> AnimationEventAsObservable
        {
            get
            {
                return _animetionEventSubject.AsObservable();
            }
        }

        public Animator AnimatorComponent
        {
            get
            {
                // Caches the Animator on first access. Unity's bool conversion treats a destroyed
                // component as false, so it is fetched again in that case.
                return (_animatorComponent) ? _animatorComponent : (_animatorComponent = GetComponent<Animator>());
            }
        }

        public bool IsPlay { get; private set; }


        // Use this for initialization
        void Start()
        {
            //アニメーション終了時のイベント
            AnimationEventAsObservable
                .TakeUntilDestroy(gameObject)
                .Subscribe(x =>
                {
                    if(x == EndEventString)
                    {
                        this.IsPlay = false;
                        GameObject.Destroy(gameObject);
                    }
                });
        }

        public bool Play() {
            // A call while already playing returns false without firing the trigger again. IsPlay
            // only returns to false when "End" arrives, and the object is destroyed at that same
            // moment, so each instance plays once.
            if(this.IsPlay) { return false; }

            AnimatorComponent.SetTrigger(StartTriggerString);
            this.IsPlay = true;

            return true;
        }

        public void AnimationEvent(string message) {
            // Subscribers, including the end handler in Start, are notified synchronously within
            // this call.
            _animetionEventSubject.OnNext(message);
        }

        public void AnimationEnd() {
            AnimationEvent(EndEventString);
        }
    }
}
