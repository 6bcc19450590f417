/*
 * Card icon for an owned card that adds a count label to the base icon's image and cost display.
 */
using Revolve.Models;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class UserCardIconBase : CardIconBase
{
	[SerializeField] private Text countText;

	private int count;

	public void SetUserCard(UserCardModel userCard)
	{
		count = userCard.ModelData.Num;

		CardModel card = userCard.GetMaster();
		countText.text = "<color=aqua>×</color>" + count.ToString();

		SetCard(card);
	}

	public override void ReSet()
	{
		cardImage.sprite = DummySprite;
		costImage.sprite = costSprite[1];
		countText.text = string.Empty;
	}

	public override void SetCard(CardModel card)
	{
		// The thumbnail loads in a coroutine, so the image keeps its previous sprite until the
		// callback runs.
		StartCoroutine(
			AssetBundleHelper.Card.LoadThumbSmall(
			card,
			(Sprite s) =>
			{
				cardImage.sprite = s;
			}
			)
		);

		// The cost sprite is chosen by using the card's level as an index.
		costImage.sprite = costSprite[card.ModelData.Level];
	}
}
