/*
 * Plays an exchange animation for each card and reports progress through an observable. ChageAnim
 * destroys clones left from a previous run, resets the counter, replaces the subject and restarts
 * the coroutine, then returns the new stream. The coroutine clones the hidden template once per
 * card name and loads each card's small thumbnail. It starts the clones' animations 0.3 seconds
 * apart and emits a rising index each time one reports back. It completes the stream once every
 * clone has been destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class MineChageAnimation : MonoBehaviour
{
    /// <summary>
    /// アニメーション再生完了
    /// </summary>
    private Subject<int> ChangeAnimSubject;

    /// <summary>
    /// attackObject用
    /// </summary>
    [SerializeField]
    private ChageAnimationController chageBaseObject;

    /// <summary>
    /// チェンジアニメーションオブジェクト置き場
    /// </summary>
    private List<ChageAnimationController> animationControllers = new List<ChageAnimationController>();

    [SerializeField]
    private string Player;

    /// <summary>
    /// 交換枚数
    /// </summary>
    private int changeCount = 0;

    // Use this for initialization
    private void Start()
    {
        chageBaseObject.gameObject.SetActive(false);
    }

    public System.IObservable<int> ChageAnim(string[] cards)
    {

        // Destroyed Unity objects compare equal to null, so entries already gone are skipped.
        for (int i = animationControllers.Count - 1; i >= 0; i--)
        {
            if (animationControllers[i] != null)
            {
                Destroy(animationControllers[i].gameObject);
            }
        }

        animationControllers.Clear();

        changeCount = 0;

        // The previous subject is disposed before it is replaced, so each call hands back its own
        // stream.
        if(ChangeAnimSubject != null)
        {
            ChangeAnimSubject.Dispose();
        }

        ChangeAnimSubject = new Subject<int>();

        StopCoroutine("ChageAnimIEnumerator");
        StartCoroutine("ChageAnimIEnumerator", cards);

        return ChangeAnimSubject.AsObservable();
    }

    IEnumerator ChageAnimIEnumerator(string[] cards)
    {
        List<Texture2D> textures = new List<Texture2D>();
        for (int i = 0; i < cards.Length; i++)
        {
            var addobject = Instantiate(chageBaseObject);
            addobject.transform.SetParent(this.transform);
            addobject.transform.localPosition = Vector3.zero;
            addobject.transform.localScale = Vector3.one;
            addobject.transform.localRotation = Quaternion.identity;
            animationControllers.Add(addobject);

            Core.Data.Object card = Manager.Instance.GetObject(cards[i]);
            Core.Data.Value.Object id = card.GetValue("Image");

            string sPath = string.Format("ThumbSmall/{0}", id);

            // Textures are added in the same loop as the clones, so textures[i] always belongs to
            // animationControllers[i].
            textures.Add(ImagePool.Instance.GetSprite(sPath).texture);
        }

        var wait = new WaitForSeconds(0.3f);

        for (int i = 0; i < animationControllers.Count; i++)
        {
            // Each emission from a clone's animation advances the shared index through ChangeNext.
            animationControllers[i].ChageAnimationAsObsdervable(textures[i]).Subscribe(_ =>
            {
                ChangeNext();
            });
            yield return wait;
        }

        var isLoop = true;
        // This polls once per frame until every clone reference compares equal to null. With an
        // empty cards array, it ends on the first check and the stream completes at once.
        while (isLoop)
        {
            var check = true;
            for (int i = 0; i < animationControllers.Count; i++)
            {
                if (animationControllers[i] != null)
                {
                    check = false;
                    break;
                }
            }

            if (check)
            {
                break;
            }

            yield return 0;
        }

        ChangeAnimSubject.OnCompleted();


        yield return 0;
    }

    private void ChangeNext()
    {
        // The post-increment emits 0, 1, 2 and so on. The count restarts at 0 with each ChageAnim
        // call.
        ChangeAnimSubject.OnNext(changeCount++);
    }
}
