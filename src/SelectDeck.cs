/*
 * Runs a dialog for picking cards. It listens for select-target events of Type "Deck" that pass
 * UIController.CheckUser, resolves their comma-separated Cards keys through Core.Data.Manager, and
 * calls Setup one frame later with Min and Max. Setup shows one clone of the card template per
 * card under Terget. It also follows the count of UIController's TergetSelectReactiveCollection to
 * update the counter text and the OK button. Complite closes the panel and sends the DataIds of
 * the selected entries joined by commas; an empty card list completes at once, and any
 * SendSelectTerget event closes the panel.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Revolve.Utility.MonoBehaviour;
using Core.Data;
using Core.Command.Communication;
using Assets.Revolve.Scripts.Battle.View;

public class SelectDeck : MonoBehaviour
{
    /// <summary>
    /// 選択カウント
    /// </summary>
    private int MaxCount;

    /// <summary>
    /// 最低選択カウント
    /// </summary>
    private int MinCount;

    /// <summary>
    /// 選んだカードの行き先
    /// </summary>
    [SerializeField]
    private RectTransform Terget;

    /// <summary>
    /// カードオブジェクト
    /// </summary>
    [SerializeField]
    private UISelectDeckCardController CardObject;

    /// <summary>
    /// 選択数可視化テキスト
    /// </summary>
    [SerializeField]
    private Text CheckText;

    /// <summary>
    /// 選択カードリスト
    /// </summary>
    List<GameObject> cardObjects = new List<GameObject>();

    /// <summary>
    /// OKボタン
    /// </summary>
    [SerializeField]
    private Button OkButton;

    /// <summary>
    /// 0枚選択時表示用メッセージ
    /// </summary>
    [SerializeField]
    private GameObject EmptyMessage;

    /// <summary>
    /// Count subscription made in Setup; it is disposed here and also ends through
    /// TakeUntilDisable, so each reopening builds a fresh one.
    /// </summary>
    private IDisposable updateTergetSelectReactiveCollection;

    void OnDisable()
    {
        if (updateTergetSelectReactiveCollection != null)
        {
            updateTergetSelectReactiveCollection.Dispose();
            updateTergetSelectReactiveCollection = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The template stays hidden; only its clones are shown.
        CardObject.gameObject.SetActive(false);

        var ui = UIController.Instance;
        ui.SelectTergetProcessAsObservable.Where(x => x.GetValue("Type") == "Deck").Where(x => ui.CheckUser(x))
            .Select(x =>
            {
                // A key that resolves to null is skipped, and the HashSet drops entries that
                // compare equal, so the shown card count can be lower than the number of keys.
                var cards = x.GetValue("Cards").Split(new char[] { ',' });
                HashSet<Core.Data.Object> ids = new HashSet<Core.Data.Object>();
                for (int i = 0; i < cards.Length; ++i)
                {
                    var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(cards[i]);
                    if (card == null) continue;
                    ids.Add(card);
                }
                // int.Parse throws if Min or Max is not integer text, in which case Setup is never
                // reached.
                return new { Card = ids.ToArray(), Min = int.Parse(x.GetValue("Min")), Max = int.Parse(x.GetValue("Max")) };
            })
            .DelayFrame(1)
            .Subscribe(x =>
            {
                Setup(x.Min, x.Max, x.Card);
            }).AddTo(this);
        ui.SendSelectTergetAsObservable.Subscribe(_ => Close());
        gameObject.SetActive(false);
    }


    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="min">最低枚数</param>
    /// <param name="max">最大枚数</param>
    /// <param name="cards">表示するカードのid</param>
    public void Setup(int min, int max, Core.Data.Object[] cards)
    {
        MinCount = min;
        MaxCount = max;
        gameObject.SetActive(true);
        SetUpCards(cards);
        // The counter shows 0 before the selection collection reports a change; set after the
        // cards, as OK's state reads them.
        ChangeText(0);
        // With no cards, the message is shown and the selection is sent immediately, before the
        // count subscription exists.
        EmptyMessage.SetActive(cards.Length <= 0);
        if (cards.Length <= 0)
        {
            Complite();
        }
        // Each change in the shared selection count refreshes the counter and the OK button.
        updateTergetSelectReactiveCollection = UIController.Instance.TergetSelectReactiveCollection.ObserveCountChanged().TakeUntilDisable(this).Subscribe(x => ChangeText(x));
    }



    /// <summary>
    /// カード表示
    /// </summary>
    /// <param name="cards"></param>
    private void SetUpCards(Core.Data.Object[] cards)
    {
        if (cardObjects.Count > 0)
        {
            // The loop walks backward so removing the last element keeps earlier indices valid;
            // Destroy itself is deferred to the end of the frame.
            for (int i = cardObjects.Count - 1; i >= 0; --i)
            {
                Destroy(cardObjects[i]);
                cardObjects.Remove(cardObjects[i]);
            }
        }
        cardObjects.Clear();
        foreach (var c in cards)
        {
            var Button = Instantiate(CardObject.gameObject);
            Button.SetActive(true);
            var Controller = Button.GetComponent<UISelectDeckCardController>();
            // The second argument is passed as null for every card here.
            Controller.Setup(c, null);
            cardObjects.Add(Button);
            // Passing false keeps the clone's local layout values when it moves under Terget.
            Button.transform.SetParent(Terget, false);
        }
    }

    /// <summary>
    /// カードを選択した時に警告類の表示
    /// </summary>
    /// <param name="count">選択枚数</param>
    private void ChangeText(int count)
    {
        CheckText.text = string.Format("{0} / {1}", count, MaxCount);
        // With no cards shown, OK stays usable so the empty result can be confirmed.
        if (cardObjects.Count <= 0)
        {
            OkButton.interactable = true;
        }
        else
        {
            // For example, with MinCount 2, a count of 1 disables OK and 2 enables it; MaxCount is
            // only displayed here, not enforced.
            OkButton.interactable = count >= MinCount;
        }
    }

    /// <summary>
    /// 閉じる　※ ボタンから
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 選択完了　※ ボタンから
    /// </summary>
    public void Complite()
    {
        Close();
        // The panel closes first, then the current selection is sent; for example, DataIds 12 and
        // 7 become "12,7".
        UIController.Instance.SendTergets(string.Join(",", UIController.Instance.TergetSelectReactiveCollection.Select(x => x.GetValue("DataId").ValueToString()).ToArray()));
    }
}
