/*
 * Material icon that shows either a card thumbnail or an item image: SetCard hides the item icon
 * and loads only the thumbnail, leaving cost and power untouched, while SetItem hides the card
 * image.
 */
using UnityEngine;
using UnityEngine.UI;

using Revolve.Models;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;

public class MaterialCardIconBase : CardIconBase
{
    [SerializeField]
    private ItemImageIcon itemImageIcon;

    public override void SetCard(CardModel card)
    {
        this.itemImageIcon.gameObject.SetActive(false);

        StartCoroutine(AssetBundleHelper.Card.LoadThumbSmall(card, (Sprite s) =>
        {
            cardImage.sprite = s;
        }));
    }

    public void SetItem(string itemId)
    {
        this.cardImage.gameObject.SetActive(false);

        this.itemImageIcon.SetItem(itemId, string.Empty);
    }
}
