/*
 * Adds WaitAction, which waits the given seconds in a coroutine on the given MonoBehaviour and
 * then runs the optional callback once.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Revolve.Utility.MonoBehaviour
{
    public static class CollectionExtension
    {
        public static Coroutine WaitAction(this UnityEngine.MonoBehaviour self, float time, Action act = null)
        {
            // The returned Coroutine can be passed to StopCoroutine to cancel the callback before
            // it fires.
            return self.StartCoroutine(waitAct(time, act));
        }

        static IEnumerator waitAct(float time, Action act = null)
        {
            yield return new WaitForSeconds(time);
            if (act != null) act();
        }
    }
}
