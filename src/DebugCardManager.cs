/*
 * Debug panel listing one player's library cards as UI rows. Once the UI reports setup complete,
 * it resolves the player's object and rebuilds the rows whenever the library's card count changes.
 * Reset keeps each row's position matching the library's order. ApplayLibrary does the reverse: it
 * rewrites the library in the rows' current display order.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data;
using Core.Utility;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using Revolve.Utility;
using Assets.Revolve.Scripts.Battle.View;
using Object = Core.Data.Object;

public class DebugCardManager : MonoBehaviour {

	[SerializeField]
	private string PlayerKey;

	[SerializeField]
	private GameObject CardContentObject;

	[SerializeField]
	private RectTransform ContentRoot;

	[SerializeField]
	private Camera camra;

	private RectTransform _rectTransform;

	public RectTransform rectTransform
	{
		get
		{
			// Lazily caches the component, relying on Unity's object-to-bool test being false
			// while nothing is cached.
			return _rectTransform
				? _rectTransform
					: _rectTransform = GetComponent<RectTransform>();
		}
	}

	private List<DebugCardContent> _cardList = new List<DebugCardContent>();

	private Object mineOjb;

	// Use this for initialization
	void Start () {
		// The inactive template is used only as a source for cloning rows.
		CardContentObject.SetActive(false);

		UIController ui = UIController.Instance;
		ui.SetupCompleteAsObservable.Subscribe(_ =>
		{
			Setup();
		});
    }

	private void Setup()
	{
		// The player's data object is looked up by the string form of the controller type for
		// PlayerKey.
		mineOjb = Manager.Instance.GetObject(GameEngine.Instance.GetControllerType(PlayerKey).ToString());

		Object lib = mineOjb.GetObject("Library");

		Reset();

		// Polled every frame, but only a change in count triggers a rebuild, so a reorder that
		// keeps the count is not picked up here.
		this.UpdateAsObservable()
			.Select(_ => lib.ObjectCount)
			.DistinctUntilChanged()
			.TakeUntilDestroy(this.gameObject)
			.Subscribe(_ => 
			{
				Reset();
			});
	}

	private void Reset()
	{
		Object lib = mineOjb.GetObject("Library");

		List<Core.Data.Object> libs = lib.GetObjects().ToList();

		// Iterating backwards lets entries be removed without skipping the next one.
		for (int i = _cardList.Count - 1; i>= 0; i--)
		{
			DebugCardContent card = _cardList[i];
			if (!libs.Exists(x => x == card.Card))
			{
				GameObject.Destroy(card.gameObject);
				_cardList.Remove(card);
			}
		}

		for (int i = 0; i< libs.Count; i++)
		{
			Object addData = libs[i];

			// Rows are matched by card object reference, so existing rows are reused rather than
			// recreated.
			if (_cardList.Exists(x => x.Card == addData))
				continue;

			GameObject obj = GameObject.Instantiate(CardContentObject);
			obj.SetActive(true);
			obj.transform.SetParent(ContentRoot, false);

			DebugCardContent content = obj.GetComponent<DebugCardContent>();
			content.Setup(addData, i, camra);
			_cardList.Add(content);
		}

		foreach(DebugCardContent content in _cardList)
		{
			int index = libs.IndexOf(content.Card);
			// Sibling order is set to the card's index in the library, so the displayed list
			// follows library order.
			content.transform.SetSiblingIndex(index);
		}

		Vector2 newSize = ContentRoot.sizeDelta;
		// Each row takes 70 units; for example, 12 cards give a content height of 840.
		newSize.y = 70 * libs.Count;
		ContentRoot.sizeDelta = newSize; 

	}

	public void ApplayLibrary()
	{
		Object lib = mineOjb.GetObject("Library");

		// Sorts the rows by their current sibling index, which is their on-screen order.
		_cardList.Sort(( x,  y) =>
		{
			int xIndex = x.transform.GetSiblingIndex();
			int yIndex = y.transform.GetSiblingIndex();
			if (xIndex == yIndex)
				return 0;
			if (xIndex > yIndex)
				return 1;
			return -1;
			
		});
		foreach(DebugCardContent content in _cardList)
		{
			// Each card is removed from the library by its DataId and added back under that id, in
			// display order.
			string id = content.Card.GetValue("DataId").ValueToString();
			Object obj = lib.GetObject(id);
			lib.RemoveObject(id);
			lib.AddObject(id, obj);
		}

		// Rereads the library after the rewrite and realigns the rows with its resulting order.
		List<Core.Data.Object> libs = lib.GetObjects().ToList();
		foreach (DebugCardContent content in _cardList)
		{
			int index = libs.IndexOf(content.Card);
			content.transform.SetSiblingIndex(index);
		}
	}
}
