/*
 * Shows or hides the left and right arrows beside the deck slider. Start hides both arrows, then
 * watches the slider index. On each change, once the controller has a deck list, it shows both
 * arrows and hides the left one at the first deck and the right one at the last.
 */
using UnityEngine;
using UniRx;
using Revolve.Models;

public class CardDeckMenuArrow : MonoBehaviour
{
	[SerializeField] private GameObject leftArrow;
	[SerializeField] private GameObject rightArrow;

	[SerializeField] private CardDeckMenuDataController cardDeckMenuController;

	// Use this for initialization
	void Start ()
	{
		leftArrow.SetActive (false);
		rightArrow.SetActive (false);
		this.ObserveEveryValueChanged (_ => cardDeckMenuController.DeckSlide.GetIndex ())
			.Where (_ => cardDeckMenuController.DeckList != null)
			.Subscribe (
				index => {
					leftArrow.SetActive (true);
					rightArrow.SetActive (true);

					if (index <= 0) {
						leftArrow.SetActive (false);
					}

					// With 3 decks, index 2 gives 3 - 1 <= 2, so the right arrow is hidden. With a
					// single deck, both arrows are hidden at index 0.
					if (cardDeckMenuController.DeckList.Count - 1 <= index) {
						rightArrow.SetActive (false);
					}
				}
			);
	}
}
