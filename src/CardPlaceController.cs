/*
 * Shows either a card or an empty holder button for the data object at dataPath in the data
 * manager singleton. UpdateCardPlace picks which of the two is visible. Active and Unactive change
 * the holder's interactable state only while the holder is shown. Either button forwards dataPath
 * to the callback set through OnPlaceButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardPlaceController : MonoBehaviour
{
    public delegate void CardPlaceEvent(string placeId);

	[SerializeField]
	UnityEngine.UI.Button	holder;
	[SerializeField]
	CardController card;
	[SerializeField]
	string	dataPath;

	CardPlaceEvent	onPlaceButton;

	/// <summary>
	/// True while the holder is shown, which UpdateCardPlace does when no data exists at dataPath.
	/// </summary>
	public bool CardEmpty { get { return holder.gameObject.activeSelf; } }

	public CardPlaceEvent OnPlaceButton { set { onPlaceButton = value; } }

	public void Awake()
	{
		holder.onClick.AddListener(OnHolderButton);
	}

	public void UpdateCardPlace()
	{
		var data = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(dataPath);
		
		if( data != null )
		{
			card.Setup(data);
			card.gameObject.SetActive(true);
			holder.gameObject.SetActive(false);
			holder.interactable = false;
		}
		else
		{
			// In the empty case, interactable is left unchanged; Active or Unactive sets it.
			card.Reset();
			card.gameObject.SetActive(false);
			holder.gameObject.SetActive(true);
		}
	}

	public void Active()
	{
		if( holder.gameObject.activeSelf )
		{
			holder.interactable = true;
		}
	}
	
	public void Unactive()
	{
		if( holder.gameObject.activeSelf )
		{
			holder.interactable = false;
		}
	}

	public void OnCardButton(string cardId, string guideId)
	{
		if( onPlaceButton != null )
		{
			onPlaceButton(dataPath);
		}
	}
	
	public void OnHolderButton()
	{
		if (onPlaceButton != null)
		{
			onPlaceButton(dataPath);
		}
	}
}
