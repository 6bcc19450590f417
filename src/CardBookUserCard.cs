/*
 * Shows one card in the card book list. It displays the card's name, greys the card image when the
 * player owns no card with the same CardId, opens the detail popup on a long tap and passes drag
 * events up to parent handlers. SetCardBookController must run before Start, because Start reads
 * the controller's owned-card list.
 */
using System.Linq;
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class CardBookUserCard : SelectableObject
{
    protected CardModel cardModel;
    private CardBookUserCardListController cardBookController;

    [SerializeField]
    protected Text nameText;

    [SerializeField]
    private Image cardImage;

    public CardModel CardModel => cardModel;

    public virtual void Start()
	{
        base.Start();
        // The list reference is taken once here, so a different list given to the controller later
        // is not seen by this item.
        var userCardList = cardBookController.UserCardList;
        var defaultColor = cardImage.color;

        // The model is checked every frame, so a recycled item re-tints whenever SetCardData gives
        // it another card. A null model is skipped and keeps the last tint.
        this.ObserveEveryValueChanged(_ => cardModel)
            .Where(x => x != null)
            .Subscribe(card =>
        {
            var myCard = userCardList.FirstOrDefault(userCard => userCard.ModelData.CardId == card.ModelData.CardId);
            cardImage.color = myCard == null ? Color.gray : defaultColor;
        });
    }

    public override void OnLongTap()
    {
        cardBookController.OnDispCardDetail(cardModel);
    }

    public void SetCardData(CardModel card)
    {
        cardModel = card;
        // A null card leaves the previous name text showing.
        if (cardModel != null)
        {
            nameText.text = card.ModelData.Name;
        }
    }

    public void SetCardBookController(CardBookUserCardListController ctr)
    {
        cardBookController = ctr;
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Passing the event on to ancestor drag handlers lets a containing list keep dragging when
        // a drag starts on this item.
        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IBeginDragHandler>(this.transform, parent =>
        {
            parent.OnBeginDrag(eventData);
        });
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
        base.OnDrag(eventData);
        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IDragHandler>(this.transform, parent =>
        {
            parent.OnDrag(eventData);
        });
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
        base.OnEndDrag(eventData);
        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IEndDragHandler>(this.transform, parent =>
        {
            parent.OnEndDrag(eventData);
        });
    }
}
