/*
 * Base for a card entry in a sell list: it keeps a card and count, shows them in text fields and
 * toggles a selection frame. A long tap hands the card to the sell controller for its detail view,
 * so SetCardSellController must be called first. Drag events run the base handling and are then
 * passed to parent handlers, so a drag that starts on a card can still reach an enclosing
 * container.
 */
using Revolve.Models;
using Revolve.Utility.GuiImput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class CardSellCard : SelectableObject
{
	protected CardModel cardModel;

	[SerializeField] protected Text nameText;

	[SerializeField] protected Text countText;

	[SerializeField] protected GameObject selectFrame;

	protected bool isSelect = false;

	protected int cardCount = 0;

	protected CardSellController cardSellController;

	public CardModel CardModel => cardModel;

	public int CardCount => cardCount;

	public void SetCardSellController(CardSellController controller)
	{
		cardSellController = controller;
	}

	public new virtual void Start()
	{
		base.Start();
		selectFrame.SetActive(false);
	}

	public virtual void OnSelect()
	{
		isSelect = true;
		selectFrame.SetActive(true);
	}

	public virtual void OnUnSelect()
	{
		isSelect = false;
		selectFrame.SetActive(false);
	}

	public override void OnLongTap()
	{
        cardSellController.OnDispCardDetail(cardModel);
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		FindInterface.DoParentEventSystemHandler<IBeginDragHandler>(transform, parent => { parent.OnBeginDrag(eventData); });
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
		FindInterface.DoParentEventSystemHandler<IDragHandler>(transform, parent => { parent.OnDrag(eventData); });
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		FindInterface.DoParentEventSystemHandler<IEndDragHandler>(transform, parent => { parent.OnEndDrag(eventData); });
	}

	public void SetCardData(CardModel card, int count)
	{
		cardModel = card;
		// A null card keeps the old name text, but the count is still stored and shown.
		if (cardModel != null)
		{
			nameText.text = card.ModelData.Name;
		}

		cardCount = count;
		countText.text = cardCount.ToString();
	}
}
