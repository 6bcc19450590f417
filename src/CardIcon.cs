/*
 * Stores a card model and passes its common card data to the UI card view; subclasses can override
 * SetCardModel and read the stored model back through CardModel.
 */
using UnityEngine;

public class CardIcon : MonoBehaviour {
  [SerializeField]
  private UICardController uiCard;

  private Revolve.Models.CardModel cardModel;

  public Revolve.Models.CardModel CardModel
  {
    get { return this.cardModel; }
  }

  public virtual void SetCardModel(Revolve.Models.CardModel card)
  {
    this.cardModel = card;
    this.uiCard.Setup(card.ToCommonCardData());
  }
}
