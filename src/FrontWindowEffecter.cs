/*
 * Holds back UI input by playing blockingOpen on the object named FrontWindowEffecter until a
 * caller's predicate returns true, then plays blockingClose, waits for it to finish and returns to
 * idle. The predicate lives in one static field, so a later BlockingUi call replaces the one an
 * earlier coroutine is still polling.
 */
using UnityEngine;
using System.Collections;

public static class FrontWindowEffecter
{
    private static BlockingProcess blockingfunc = null;

    /// <summary>
    /// UIに触らせないようにする
    /// </summary>
    public static void BlockingUi(this MonoBehaviour monoObject, BlockingProcess func)
    {
        blockingfunc = func;
        monoObject.StartCoroutine(BlockingWait());
    }

    private static IEnumerator BlockingWait()
    {
        var frontEffecter = GameObject.Find("FrontWindowEffecter");
        // Without that object the coroutine ends at once and the predicate is never called.
        if (frontEffecter != null)
        {
            var effectAnime = frontEffecter.GetComponent<Animator>();
            effectAnime.Play("blockingOpen");

            while (!blockingfunc())
            {
                yield return null;
            }

            effectAnime.Play("blockingClose");
            while (effectAnime.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            effectAnime.Play("idle");
        }
    }

    public delegate bool BlockingProcess();
}
