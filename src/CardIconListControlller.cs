/*
 * Lays out card icons in rows inside a rect of configured size, filling each row left to right and
 * starting a new row below when the next icon would overflow the width. Icon objects are reused
 * from a pool indexed by card position. CreatePrefab instantiates an object only the first time an
 * index is reached, SetData binds the card at that index, and pool entries past the last card
 * handled are hidden. A configured width or height of zero or less means unlimited in that
 * direction, and the rect is then resized to fit what was placed.
 */
using System.Collections.Generic;
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;

public class CardIconListControlller : MonoBehaviour {

  [SerializeField]
  private RectOffset padding;
  [SerializeField]
  private int fixedWidth;
  [SerializeField]
  private int fixedHeight;
  [SerializeField]
  private int spaceWidth;
  [SerializeField]
  private int spaceHeight;
  [SerializeField]
  protected GameObject cardPrefab;

  /// <summary>
  /// RectTransform
  /// </summary>
  RectTransform rectTransform = null;
  /// <summary>
  /// ReloadList rebuilds from this list; while it is null, ReloadList returns without touching the
  /// layout.
  /// </summary>
  protected List<CardModel> cardList;
  /// <summary>
  /// Entry i is the object used for card i on every reload; this class only ever adds to the pool.
  /// </summary>
  protected List<GameObject> instancePool = new List<GameObject>();

  // Use this for initialization
  void Start () {
    this.rectTransform = this.transform as RectTransform;
	}

  public void SetCardList(List<CardModel> cardList)
  {
    this.cardList = cardList;
    this.ReloadList();
  }

  public void ReloadList()
  {
    if (this.cardList == null)
    {
      return;
    }
    // SetCardList can run before Start has assigned the field, so the cast is repeated here.
    this.rectTransform = this.rectTransform ?? this.transform as RectTransform;
    // The size is reset to the configured values on each reload, so a size fitted on an earlier
    // reload does not become the next limit.
    this.rectTransform.sizeDelta = new Vector2(fixedWidth, fixedHeight);

    float widthLimit = rectTransform.sizeDelta.x;
    float heightLimit = rectTransform.sizeDelta.y;
    // A non-positive size becomes the effectively unlimited 100000, and the same constant is
    // compared at the end to decide whether to fit the rect.
    if (widthLimit <= 0)
      widthLimit = 100000f;
    if (heightLimit <= 0)
      heightLimit = 100000f;

    //カーソル位置
    Vector2 cursorPosition = Vector2.zero;
    cursorPosition.x += padding.left;
    cursorPosition.y += padding.top;

    //カード1枚あたりの大きさ
    var size = this.cardPrefab.transform.GetComponent<RectTransform>().sizeDelta;
    float cardWidth = size.x;
    float cardHeight = size.y;
    int maxCount = this.cardList.Count;
    int counter = 0;
    bool flag = false;
    // Rows stop when the next card would not fit the height, so cards past the limit are left
    // unplaced; pooled entries that are not placed are hidden after layout.
    while (cursorPosition.y + cardHeight + padding.bottom <= heightLimit)
    {
      // With width 400, left and right padding 10, card width 100 and spacing 20, cards land at x
      // 10, 130 and 250; a fourth would need 370+100+10 > 400, so the row ends.
      while (cursorPosition.x + cardWidth + padding.right <= widthLimit)
      {
        if (maxCount <= counter)
        {
          break;
        }
        GameObject instance = CreatePrefab(counter);
        // A null from CreatePrefab skips that card without using a slot, so the next card takes
        // this position.
        if (instance == null)
        {
          counter++;
          continue;
        }
        instance.SetActive(true);
        instance.transform.SetParent(rectTransform);
        RectTransform instanceRectTransform = instance.transform as RectTransform;
        // The top-left pivot puts the icon's top-left corner at the position set below; the
        // cursor's y grows downward, so it is negated.
        instanceRectTransform.anchorMax = instanceRectTransform.anchorMin = new Vector2(0, 1);
        instanceRectTransform.pivot = new Vector2(0f, 1f);

        instanceRectTransform.localScale = Vector3.one;
        instanceRectTransform.localPosition = new Vector2(cursorPosition.x, -cursorPosition.y);
        cursorPosition.x += cardWidth + spaceWidth;

        SetData(instance, counter);
        counter++;
        // flag records whether the current row holds any icon, which decides below whether that
        // row's height counts toward the fitted height.
        flag = true;
      }
      // Stopping here keeps cursorPosition.y on the last row; an empty list ends with flag false
      // and y at the top padding.
      if (maxCount <= counter)
      {
        break;
      }
      cursorPosition.y += cardHeight + spaceHeight;
      cursorPosition.x = 0 + padding.left;
      flag = false;
    }

    // Hides pool entries beyond the cards handled this time, e.g. going from 10 cards to 6
    // deactivates entries 6 to 9.
    for (int i = counter; i < this.instancePool.Count; i++)
    {
      this.instancePool[i].SetActive(false);
    }

    // Only an unlimited height is fitted: two rows of 100-high cards with top 10, spacing 20 and
    // bottom 10 end at y 130 with flag set, giving 130+100+10 = 240.
    if (heightLimit == 100000f)
    {
      if (flag)
      {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cursorPosition.y + cardHeight + this.padding.bottom);
      }
      else
      {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cursorPosition.y + this.padding.bottom);
      }
    }

    // With unlimited width all cards fall on one row, so the final cursor x plus right padding is
    // that row's width, trailing spacing included.
    if (widthLimit == 100000)
    {
      rectTransform.sizeDelta = new Vector2(cursorPosition.x + padding.right, rectTransform.sizeDelta.y);
    }
  }

  /// <summary>
  /// 生成したプレハブを返します
  /// プレハブの生成は、一番最初だけ、2回目以降はプールしている物を返します。
  /// </summary>
  /// <param name="index">カードのインデックス</param>
  protected virtual GameObject CreatePrefab(int index)
  {
    // Layout asks for indices in increasing order from 0, so a new object is created only when the
    // index equals the pool size.
    if (index < this.instancePool.Count)
    {
      return this.instancePool[index];
    }

    var instance = GameObject.Instantiate(this.cardPrefab);
    this.instancePool.Add(instance);
    return instance;
  }

  /// <summary>
  /// データをセットします
  /// </summary>
  /// <param name="obj">セットしたいオブジェクト</param>
  /// <param name="index">セットする要素</param>
  protected virtual void SetData(GameObject obj, int index)
  {
    // Expects the prefab to carry a CardIconController; the card is chosen by the same index that
    // picked the pooled object.
    var controller = obj.GetComponent<CardIconController>();
    controller.SetCardModel(this.cardList[index]);
  }

  protected virtual void ReloadInit()
  {
  }
}
