// Stand-in for Thread Ninja (CielaSpike), written from the game's calls: StartCoroutineAsync runs
// the whole coroutine on the main thread, so Ninja.JumpBack and Ninja.JumpToUnity only mark where
// the original would switch threads and are passed over.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpBack = new object();
        public static readonly object JumpToUnity = new object();
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(RunOnMainThread(routine));
        }

        static IEnumerator RunOnMainThread(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current == Ninja.JumpBack || routine.Current == Ninja.JumpToUnity)
                {
                    continue;
                }
                yield return routine.Current;
            }
        }
    }
}
