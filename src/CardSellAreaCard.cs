/*
 * Shows one slot of the sell area, holding a card and the number of its copies in the sell list.
 * Start subscribes to the controller's sell-area list stream and recounts the entries that share
 * this slot's CardId. Update then sets the empty flag, the frames and the up arrow each frame from
 * that count. Tapping a selected, non-empty slot asks the controller to remove the card. The card
 * model, count, selection flag, count text and controller are inherited from CardSellCard.
 */
using Revolve.Models;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

//カード売る用カード
public class CardSellAreaCard : CardSellCard {

    //カードを入れていないさ場合の画像
    [SerializeField]
    private GameObject emptyFrame;
    //カードを選択時の三角
    [SerializeField]
    private GameObject upArrow;
    //カード枚数とカード画像を含むオブジェクト
    [SerializeField]
    private GameObject cardObject;

    //使われているか否か
    private bool isEmpty = true;

    //空を参照
    public bool IsEmpty {
        // Update rewrites this flag every frame from cardCount, so it only mirrors the count as of
        // the last frame.
        get { return isEmpty; }
    }

    //初期化
    void Start() {

        //親の初期化
        base.Start();

        //空の画面を表示
        cardObject.SetActive(false);

        //リスト変更を監視
        cardSellController.SellAreaCardListStream
            .Where(x => x != null)
            .Subscribe(cardList => {

                //カードが存在しているか確認
                if (cardModel != null) {
                    //最新リストからカードを探す
                    var targetCardList = cardList.Where(card => card.ModelData.CardId == cardModel.ModelData.CardId);
                    // The count is the number of entries in the newest list with the same CardId;
                    // a slot for card 5 with three card-5 entries in the list shows 3.
                    if (targetCardList != null) {
                        //リスト変更時に、枚数を更新しておく
                        cardCount = targetCardList.Count();
                    }
                } else {
                    //空の場合、枚数を0に
                    cardCount = 0;
                }

                //枚数表示
                countText.text = cardCount.ToString();
            });
    }

    //更新
    public void Update() {

        // A count of zero shows the empty frame; an unselected empty slot also has its card data
        // cleared through SetCardData(null, 0), after which later list updates keep its count at
        // 0.
        if (cardCount == 0) {

            //見た目による空を設定
            isEmpty = true;
            //フレームを非表示に
            cardObject.SetActive(false);
            //空枠を表示
            emptyFrame.SetActive(true);

            //末尾カードを選択していない場合
            if (isSelect == false) {
                //空枠を表示
                SetCardData(null, 0);
            }
        } else if (cardCount != 0) {

            //見た目による空を設定
            isEmpty = false;
            //カード情報フレームを表示
            cardObject.SetActive(true);
            //空枠を非表示に
            emptyFrame.SetActive(false);
        }

        //末尾枠が存在し、末尾枠を選択中
        if (isSelect && !isEmpty) {
            //上三角を表示
            upArrow.SetActive(true);
        } else {
            //上三角を非表示に
            upArrow.SetActive(false);
        }
    }

    //スライドエリアのカードをタップ
    public override void OnTap() {

        //末尾カードを選択中
        if (isSelect) {

            //空を確認
            if (IsEmpty) {
                // A selected empty slot ignores the tap, and an unselected slot ignores it as
                // well.
                return;
            }

            //スライドエリアからカードを削除する
            cardSellController.RemoveSellCard(cardModel);

        }

    }

    //見た目による空をセット
    public void SetEmpty(bool isEmpty) {
        // The value only lasts until the next Update, which sets the flag again from cardCount.
        this.isEmpty = isEmpty;
    }
}
