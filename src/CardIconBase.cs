/*
 * Basic card icon that loads the small thumbnail through a coroutine and shows cost and power. The
 * first instance to wake stores its inspector sprite as the shared placeholder that ReSet puts
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

using Revolve.Models;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;

public class CardIconBase : MonoBehaviour
{
    // カードのThumbImage(スモール)
    [SerializeField]
    protected Image cardImage;

    // カードコストのImage
    [SerializeField]
    protected Image costImage;

    // カードパワーのText
    [SerializeField]
    protected Text powerText;

    // カードコストのSprite(1〜4)
    [SerializeField]
    protected Sprite[] costSprite;

	public static Sprite DummySprite = null;

	void Awake()
	{
		if (DummySprite == null)
		{
			DummySprite = cardImage.sprite;
		}
	}

	public virtual void SetCard(CardModel card)
    {
        StartCoroutine(AssetBundleHelper.Card.LoadThumbSmall(card, (Sprite s) =>
        {
            cardImage.sprite = s;
        }));
        costImage.sprite = costSprite[card.ModelData.Level];
        powerText.text = card.ModelData.Power.ToString();
    }

    public virtual void ReSet()
    {
        cardImage.sprite = DummySprite;
        // Reset shows costSprite[1] as the empty cost, while SetCard indexes the same array
        // directly by card level.
        costImage.sprite = costSprite[1];
        powerText.text = string.Empty;
    }
}
