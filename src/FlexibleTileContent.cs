/*
 * Tiles the GameObjects in ItemList into rows, or into columns when only Vertical is set, and
 * sizes this RectTransform to fit. ReSize lets OnListSort reorder the list, then reparents and
 * places each item at the running offset. Only after placing an item does it check whether the row
 * has reached MinWidth, or the column MinHeight, to start the next one. The final size adds the
 * last partial row or column and is clamped to at least the minimums.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlexibleTileContent : MonoBehaviour
{
    public delegate List<GameObject> ItemSortFunc(List<GameObject> list);

    public float MinWidth;

    public float MinHeight;

    public bool Horizontal = true;

    public bool Vertical = false;

    [SerializeField]
    public List<GameObject> ItemList = new List<GameObject>();

    public ItemSortFunc OnListSort;

    public RectTransform _RectTransform
    {
        get
        {
            return (transform as RectTransform);
        }
    }

    // Use this for initialization
    void OnEnable()
    {
        _RectTransform.sizeDelta = new Vector2(MinWidth, MinHeight);
    }

    public void ReSize()
    {
        if (OnListSort != null)
        {
            ItemList = OnListSort.Invoke(ItemList);
        }

        float width = 0f;
        float height = 0f;
        float prevWidth = 0;
        float prevHeight = 0;

        foreach (GameObject obj in ItemList)
        {
            RectTransform rectTrans = obj.GetComponent<RectTransform>();
            rectTrans.SetParent(this.transform);
            rectTrans.localPosition = Vector3.zero;
            rectTrans.anchoredPosition = new Vector2(width, -height);
            rectTrans.localScale = Vector3.one;
            if (Horizontal)
            {
                // The check runs after the item is placed, so the item that reaches MinWidth
                // closes its row. With MinWidth 300 and items 100 by 50, the third item sits at x
                // 200 and the fourth starts a new row at y -50.
                if (MinWidth <= width + rectTrans.sizeDelta.x)
                {
                    height += rectTrans.sizeDelta.y;
                    prevHeight = rectTrans.sizeDelta.y;
                    width = 0;
                    // Skips the Vertical branch for an item that ends a row.
                    continue;
                }
                else
                {
                    prevHeight = rectTrans.sizeDelta.y;
                    width += rectTrans.sizeDelta.x;
                }
            }

            if (Vertical)
            {
                if (MinHeight <= height + rectTrans.sizeDelta.y)
                {
                    width += rectTrans.sizeDelta.x;
                    prevWidth = rectTrans.sizeDelta.x;
                    height = 0;
                }
                else
                {
                    prevHeight = rectTrans.sizeDelta.y;
                    prevWidth = rectTrans.sizeDelta.x;
                    height += rectTrans.sizeDelta.y;
                }
            }
        }

        if (Horizontal && 0 < width)
        {
            // Adds the height of the unfinished last row. The four items above end with height
            // 100, and the width is clamped up to 300.
            height += prevHeight;
        }

        if (Vertical && 0 < height)
        {
            width += prevWidth;
        }

        if (width <= MinWidth)
        {
            width = MinWidth;
        }
        if (height <= MinHeight)
        {
            height = MinHeight;
        }

        _RectTransform.sizeDelta = new Vector2(width, height);
    }

    public void DeleteChildren()
    {
        // Unlike FlexibleContent, every child transform is destroyed, whether it is listed in
        // ItemList or not.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        ItemList.Clear();
    }
}
