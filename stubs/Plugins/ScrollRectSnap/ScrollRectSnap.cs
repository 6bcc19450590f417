// Stand-in for the ScrollRectSnap component (UnityEngine.UI.Extensions): a ScrollRect that snaps to pages. Only hIndex,
// the horizontal page it is on, read from the ScrollRect's horizontal position over its content's pages.
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour
{
    public int hIndex;

    void Update()
    {
        var scroll = GetComponent<ScrollRect>();
        int pages = scroll.content != null ? scroll.content.childCount : 0;
        hIndex = pages > 1 ? Mathf.RoundToInt(Mathf.Clamp01(scroll.horizontalNormalizedPosition) * (pages - 1)) : 0;
    }
}
