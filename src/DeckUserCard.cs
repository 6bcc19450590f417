/*
 * A card icon in the deck editor that grays out and refuses taps once the deck holds as many
 * copies as the player owns or the deck limit allows, or when the card is under maintenance. It
 * re-checks on every deck change published by the data controller given to it, and shows a
 * used/available count in one of two text fields chosen by mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.Models;
using UniRx;

public class DeckUserCard : UserCardIconSimple {
	[SerializeField] protected GameObject selectFrame;
	[SerializeField] protected GameObject grayOutFrame;
	[SerializeField] protected GameObject maintenanceIcon;

	protected CardDeckEditDataController deckEditDataController;
	protected bool isSelect = false;

	[SerializeField] private Text powerCountText;
	[SerializeField] private Text otherCountText;

	public bool IsSelect {
		get { return isSelect; }
	}

	protected bool canTap = true;

	private void Start() {
		base.Start();
	}

	public override void OnTap() {
		// Taps are forwarded to the data controller only while DeckCheck allows them.
		if (canTap) {
			deckEditDataController.OnUserCardTap(this);
		}
	}

	public virtual void OnSelect() {
		isSelect = true;
		selectFrame.SetActive(true);
	}

	public virtual void OnUnSelect() {
		isSelect = false;
		selectFrame.SetActive(false);
	}

	public override void OnLongTap() {
		base.OnLongTap();
	}

	private void DeckCheck(List<CardModel> cardList) {
		var num = cardList.Where(deckCard => {
			if (deckCard != null) {
				return deckCard.ModelData.CardId == userCard.GetMaster().ModelData.CardId;
			}

			return false;
		}).Count();

		var master = userCard.GetMaster();

		// Example: owning 2 with a limit of 3 and 2 copies in the deck grays out, showing "2/2".
		if (userCard.ModelData.Num <= num || master.ModelData.CardLimitInDeck <= num) {
			grayOutFrame.SetActive(true);
			canTap = false;
		} else {
			grayOutFrame.SetActive(false);
			canTap = true;
		}

		// Maintenance wins over the count result and always blocks taps.
		if (master.IsMaintenance()) {
			grayOutFrame.SetActive(true);
			maintenanceIcon.SetActive(true);
			canTap = false;
		} else {
			maintenanceIcon.SetActive(false);
		}

		// The denominator is the smaller of the deck limit and the owned count.
		var maxCount = master.ModelData.CardLimitInDeck;
		var maxOwn = 0;
		if (maxCount < userCard.ModelData.Num) {
			maxOwn = maxCount;
		} else {
			maxOwn = userCard.ModelData.Num;
		}


		var textObject = (cardModeType == 0) ? powerCountText : otherCountText;
		textObject.text = num.ToString() + "/" + maxOwn.ToString();
	}

	public void SetDataController(CardDeckEditDataController controller) {
		deckEditDataController = controller;
		// Null lists are ignored; the direct call below applies the deck's current state at once.
		deckEditDataController.DeckChangeStream.Where(x => x != null)
			.Subscribe(deckList => { DeckCheck(deckList); });
		DeckCheck(deckEditDataController.DeckCardList);
	}

	public override void ChangeModeType(int type) {
		if (type == 0) {
			powerCountText.gameObject.SetActive(true);
			otherCountText.gameObject.SetActive(false);
		} else {
			powerCountText.gameObject.SetActive(false);
			otherCountText.gameObject.SetActive(true);
		}

		base.ChangeModeType(type);
	}


	/// <summary>
	/// Clears frames and icon left over from an earlier card.
	/// </summary>
	public override void ResetCard() {
		base.ResetCard();
		grayOutFrame.SetActive(false);
		selectFrame.SetActive(false);
		maintenanceIcon.SetActive(false);
	}
}
