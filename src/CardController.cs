/*
 * Holds a card's data object and optional key; Setup stores both and Reset clears both to null.
 */
using UnityEngine;

public class CardController : MonoBehaviour
{
    bool _isSetup;

    public Core.Data.Object Card { get; private set; }
    public string           Key { get; private set; }

    public bool IsSetup { get { return _isSetup; } }

	public virtual void Setup(Core.Data.Object card, string key = null)
	{
		Card = card;
		Key = key;
	}

	public virtual void Reset()
	{
		Card = null;
		Key = null;
	}
}
