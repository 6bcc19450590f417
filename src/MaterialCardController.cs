/*
 * Shows a stack of material cards whose height follows an object count read from the data manager.
 * UpdateCount or UpdateOneCount resolve DataPath to a count and pass it to ChangeCount, which
 * writes CardCount. Each change of CardCount restarts the Change coroutine, which steps NowCount
 * one unit every 0.3 seconds toward that target. Each change of NowCount rebuilds the stack in
 * ChangeObjectCount by cloning or destroying copies of the hidden template card, then restacks
 * them and refreshes the counter text. The noAnime path sets both properties together so the stack
 * jumps to the target.
 */
using System.Collections;
using Assets.Revolve.Scripts.Battle.View;
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

/// <summary>
/// 素材カードコントローラー
/// </summary>
public class MaterialCardController : ObjectControllerBase
{
    /// <summary>
    /// カード積み重ね分移動値
    /// </summary>
    [SerializeField]
	private float MoveValue = 0.04f;

    /// <summary>
    /// カードベースオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject CardBaseObject;

    /// <summary>
    /// カウンタ
    /// </summary>
    [SerializeField]
    private TextMesh Counter;

    /// <summary>
    /// データパス
    /// </summary>
    public string DataPath;

    /// <summary>
    /// カード置き場
    /// </summary>
    List<GameObject> cardObjects = new List<GameObject>();
    
    /// <summary>
    /// 上置き用
    /// </summary>
    [SerializeField]
    private GameObject topObject;

    /// <summary>
    /// カード数
    /// </summary>
    IntReactiveProperty CardCount = new IntReactiveProperty(0);

    /// <summary>
    /// カウント(表示)
    /// </summary>
    IntReactiveProperty NowCount = new IntReactiveProperty(0);
    
    /// <summary>
    /// 生成時アクション
    /// </summary>
    protected override void OnStartAction()
    {
        // The template is hidden so that only its clones appear in the stack.
        CardBaseObject.SetActive(false);
        // Stopping the coroutine by name before starting it again cancels any stepping already
        // under way, so the animation always heads for the latest target.
        CardCount.DistinctUntilChanged().TakeUntilDisable(this).Subscribe(x =>
        {
            StopCoroutine("Change");
            StartCoroutine("Change", x);
        });

        NowCount.DistinctUntilChanged().TakeUntilDestroy(this).Subscribe(x =>
        {
            ChangeObjectCount(x);
        });

        // Once UI setup completes, the stack is filled at its current data count without
        // animation.
        UIController.Instance.SetupCompleteAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            UpdateCount(true);

        }).AddTo(this);
    }

    public void UpdateCount(bool noAnime = false)
    {
        // DataPath uses the form "first/second". The first segment picks the controller type, and
        // the second names the object whose ObjectCount is read. A path without a '/' throws when
        // data_path[1] is read.
        string[] data_path = DataPath.Split('/');
        string Type = GameEngine.Instance.GetControllerType(data_path[0]).ToString();
        Core.Data.Object model = Manager.Instance.GetObject(Type);
        int count = model.GetObject(data_path[1]).ObjectCount;
        ChangeCount(count, noAnime);
    }

    public void UpdateOneCount()
    {
        string[] data_path = DataPath.Split('/');
        string Type = GameEngine.Instance.GetControllerType(data_path[0]).ToString();
        Core.Data.Object model = Manager.Instance.GetObject(Type);
        int count = model.GetObject(data_path[1]).ObjectCount;


        // The target moves only one card toward the data count and is clamped to 0..999. For
        // example, with CardCount at 3 and a data count of 7, the target becomes 4.
        int vec = (count - CardCount.Value);
        int nextC = 0;

        if (vec != 0)
        {
            if (vec < 0)
            {
                nextC = CardCount.Value - 1;
                if (nextC < 0)
                {
                    nextC = 0;
                }

            }
            else
            {

                nextC = CardCount.Value + 1;
                if (nextC > 999)
                {
                    nextC = 999;
                }
            }

            ChangeCount(nextC);
        }
    }

    /// <summary>
    /// カードの枚数変更処理
    /// </summary>
    /// <param name="count">Count.</param>
    private void ChangeCount(int count, bool noAnime = false)
	{
        // CardCount is assigned first and starts Change. By the time that coroutine checks its
        // loop condition again, NowCount already holds the target, so it ends.
        if(noAnime)
        {
            NowCount.Value = CardCount.Value = count;
        }
        else
        {
            CardCount.Value = count;
        }
	}

    /// <summary>
    /// アニメーション管理
    /// </summary>
    IEnumerator Change(int count)
	{
        // Each pass moves one card and waits 0.3 seconds, so going from 2 to 5 takes three steps,
        // or about 0.9 seconds. Values are clamped to 0..999.
        while (count != NowCount.Value)
        {

            int vec = (count - NowCount.Value);
            int nextC = 0;

            if (vec < 0)
            {
                nextC = NowCount.Value - 1;
                if (nextC < 0)
                {
                    nextC = 0;
                }

            }
            else
            {

                nextC = NowCount.Value + 1;
                if (nextC > 999)
                {
                    nextC = 999;
                }
            }

            NowCount.Value = nextC;
            yield return new WaitForSeconds(0.3f);
        }

        yield return 0;
	}

    /// <summary>
    /// カード数から表現を変更する
    /// </summary>
    void ChangeObjectCount(int x)
    {
        // Cards are removed from the end of the list, so the ones that remain keep their stacked
        // positions.
        if (cardObjects.Count > x)
        {
            var count = cardObjects.Count - x;
            for (int i = 0; i < count; i++)
            {
                int index = cardObjects.Count - 1;
                if(index < 0)
                {
                    break;
                }

                Destroy(cardObjects[index]);
                cardObjects.RemoveAt(index);
            }
        }
        else
        {
            var count = x - cardObjects.Count;
            for (int i = 0; i < count; i++)
            {
                var card = Instantiate(CardBaseObject);
                card.transform.SetParent(transform);
                card.transform.localPosition = Vector3.zero;
                card.transform.localScale = Vector3.one;
                card.transform.rotation = Quaternion.identity;
                card.SetActive(true);

                cardObjects.Add(card);
            }
        }

        // Each card is raised MoveValue times its index. With the default of 0.04, the card at
        // index 3 sits 0.12 above the base.
        for (int i = 0; i < cardObjects.Count; i++)
        {
            var move = Vector3.zero;
            move.y = MoveValue * i;
            cardObjects[i].transform.localPosition = move;
        }

        // The count is padded to at least two digits, so 5 shows as "05" and 123 shows as "123".
        Counter.text = string.Format("{0:00}", x);

        if(topObject != null)
        {
            // The top object is placed just above the last card. With 3 cards and a MoveValue of
            // 0.04, it sits at y = 0.12.
            topObject.transform.localPosition = new Vector3(0, cardObjects.Count * MoveValue, 0);
        }
    }
}
