/*
 * Keeps a card model and shows its id and name as two labelled lines in one text field, e.g.
 * "CardID:12\nCardName:Foo" for id 12 and name Foo.
 */
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;

public class CardIconController : MonoBehaviour {
  [SerializeField]
  private Text nameText = null;

  private CardModel cardModel;

  public CardModel CardModel
  {
    get
    {
      return cardModel;
    }
  }

  public virtual void SetCardModel(CardModel card)
  {
    cardModel = card;
    nameText.text = string.Format("CardID:{0}\nCardName:{1}", cardModel.ModelData.CardId, cardModel.ModelData.Name);
  }
}
