/*
 * Places one instance of the deck prefab per deck, side by side in a single row from the top-left.
 * Each instance gets the deck's unsorted card list through its card icon list. This rect is then
 * sized to the summed width and one prefab height, e.g. three 200-wide decks give a width of 600.
 * Each call instantiates new deck objects; none are reused or destroyed here.
 */
using System.Collections.Generic;
using Revolve.Models;
using UnityEngine;

public class DeckListController : MonoBehaviour {

  private List<DeckModel> deckList;

  RectTransform rectTransForm;

  [SerializeField]
  private GameObject deckPrefab;

  // Use this for initialization
  void Start ()
  {
    this.rectTransForm = this.transform as RectTransform;
  }

  public void SetDeckList(List<DeckModel> deckList)
  {
    this.deckList = deckList;
    this.ChangeContentSize();
  }

  public void ChangeContentSize()
  {
    if (this.deckList == null)
    {
      return;
    }

    // SetDeckList can run before Start has assigned the field, so the cast is repeated here.
    rectTransForm = rectTransForm ?? this.transform as RectTransform;
    rectTransForm.anchorMax = rectTransForm.anchorMin = new Vector2(0, 1);
    rectTransForm.pivot = new Vector2(0f, 1f);

    //1枚あたりの大きさ
    var size = ((RectTransform) deckPrefab.transform).sizeDelta;
    float width = 0;
    float height = size.y;
    Vector2 pos = Vector2.zero;

    foreach (var deck in this.deckList)
    {
      var deckObj = GameObject.Instantiate(deckPrefab);
      deckObj.transform.SetParent(rectTransForm);
      var deckRect = (RectTransform) deckObj.transform;
      deckRect.anchorMax = deckRect.anchorMin = new Vector2(0, 1);
      deckRect.pivot = new Vector2(0f, 1f);
      deckRect.localScale = Vector3.one;
      deckRect.localPosition = pos;
      pos.x += size.x;
      width += size.x;

      var deckList = deckObj.GetComponent<CardIconListControlller>();
      deckList.SetCardList(deck.ToCardList(CardModel.SortOption.eNone));
    }

    this.rectTransForm.sizeDelta = new Vector2(width, height);
  }
}
