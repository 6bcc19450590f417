/*
 * Shows one card from the user's collection together with the number of copies the user holds.
 * Start recounts the copies whenever the controller's user card list stream changes, and greys the
 * image when one copy or none is left. Update shows the down arrow only while the card is selected
 * and more than one copy remains. Tapping a selected card moves one copy to the sell area, so the
 * last copy can never be moved there.
 */
using Revolve.Models;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

//ユーザー領域上のカード
public class CardSellUserAreaCard : CardSellCard {

    //カード画像
    [SerializeField]
    private Image cardImage;
    //売る際の矢印
    [SerializeField]
    private GameObject downArrow;

    // Use this for initialization
    void Start() {

        //親の初期化
        base.Start();

        //リスト変更を監視
        cardSellController.UserCardListStream
            .Where(x => x != null)
            .Subscribe(cardList => {

                //カードが存在しているか確認
                if (cardModel != null) {
                    //最新リストからカードを探す
                    var targetCardList = cardList.Where(card => card.ModelData.CardId == cardModel.ModelData.CardId);
                    // The count matches entries by CardId; two copies give a white image and an
                    // accepted tap, while one copy gives a grey image and a tap that does nothing.
                    if (targetCardList != null) {
                        //リスト変更時に、枚数を更新しておく
                        cardCount = targetCardList.Count();
                    }
                } else {
                    //空の場合、枚数を0に
                    cardCount = 0;
                }

                //カードが1枚より多く存在する場合
                if (1 < cardCount) {
                    //画像を白で
                    cardImage.color = Color.white;
                } else {
                    //画像を灰色に
                    cardImage.color = Color.gray;
                }

                //枚数表示
                countText.text = cardCount.ToString();
            });
    }

    //更新
    public void Update() {

        //カードが1枚より多く、選択中の場合
        if (isSelect && 1 < cardCount) {
            //下矢印を表示
            downArrow.SetActive(true);
        } else {
            //下矢印を非表示に
            downArrow.SetActive(false);
        }
    }

    //タップ
    public override void OnTap() {

        //カード選択中
        if (isSelect) {

            //売却エリアが最大数の場合
            if(cardSellController.IsBuyAreaMax){
                // When the controller reports IsBuyAreaMax, the tap is dropped before the copy
                // count is checked.
                return;
            }

            //カードが1枚より多くある
            if (1 < cardCount) {
                //スライドエリアに移動
                cardSellController.AddSellCard(cardModel);
            }

        }
    }
}
