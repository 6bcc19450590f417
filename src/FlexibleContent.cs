/*
 * Stacks the GameObjects in ItemList inside this RectTransform and grows it to fit. ReSize first
 * lets OnListSort reorder the list. It then reparents each item and places it at a running offset,
 * which starts at the spacing and advances by each item's size plus spacing, rightward and/or
 * downward per the Horizontal and Vertical flags. The final size is never below MinWidth and
 * MinHeight.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlexibleContent : MonoBehaviour
{
    public delegate List<GameObject> ItemSortFunc(List<GameObject> list);

    public float MinWidth;

    public float MinHeight;

    public bool Vertical = true;

    public bool Horizontal = true;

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

    public void ReSize(float heightSpace = 0f, float widthSpace = 0f)
    {
        if (OnListSort != null)
        {
            ItemList = OnListSort.Invoke(ItemList);
        }

        float width = 0f;
        float height = 0f;

        width += widthSpace;
        height += heightSpace;

        foreach (GameObject obj in ItemList)
        {
            RectTransform rectTrans = obj.GetComponent<RectTransform>();
            rectTrans.SetParent(this.transform);
            rectTrans.localPosition = Vector3.zero;
            // The vertical offset is negated so items go downward. Two items 100 wide with
            // widthSpace 10 land at x 10 and 120 and make the content 230 wide.
            rectTrans.anchoredPosition = new Vector2(width, -height);
            rectTrans.localScale = Vector3.one;

            if (Horizontal)
            {
                width += rectTrans.sizeDelta.x + widthSpace;
            }

            if (Vertical)
            {
                height += rectTrans.sizeDelta.y + heightSpace;
            }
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
        // Only objects listed in ItemList are destroyed; other children stay.
        foreach (GameObject obj in ItemList)
        {
            Destroy(obj);
        }
        ItemList.Clear();
    }
}
