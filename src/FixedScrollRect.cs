/*
 * A ScrollRect that snaps to whole pages once the user lets go. Dragging sets isDrag, which pauses
 * snapping. Ending the drag or releasing the pointer computes TargetPosition with FindSnapPosition
 * and clears the flag. Update then eases normalizedPosition toward that target each frame. Start
 * puts the content at its pivot and snaps from there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FixedScrollRect : ScrollRect, IEventSystemHandler, IPointerUpHandler
{
    [SerializeField]
    protected float speed = 10.0f;

    [SerializeField]
    protected float horizontalElementSize = default(float);

    [SerializeField]
    protected float verticalElementSize = default(float);

    [SerializeField]
    public int HorizontalElementCount = 1;

    [SerializeField]
    public int VerticalElementCount = 1;

    [SerializeField]
    public int HorizontalViewElementCount = 1;

    [SerializeField]
    public int VerticalViewElementCount = 1;

    public Vector2 TargetPosition;
    protected bool isDrag = default(bool);

    override protected void Start()
    {
        base.Start ();
        normalizedPosition = content.gameObject.GetComponent<RectTransform> ().pivot;
        TargetPosition = FindSnapPosition ();
    }

    public virtual void Update ()
    {
        // Unity compares Vector2 values approximately, so easing stops once the position is within
        // a tiny distance of the target.
        if(!isDrag && normalizedPosition != TargetPosition)
        {
            normalizedPosition = Vector2.Lerp(normalizedPosition, TargetPosition, speed * Time.deltaTime);
        }
    }

    public virtual Vector2 FindSnapPosition ()
    {
        float pageToSnapX = 0.0f;
        float pageToSnapY = 0.0f;

        Vector2 DistPivot = new Vector2();
        if (horizontal)
        {
            if (content.sizeDelta.x != horizontalElementSize) {
                // Pages are the scroll stops that still fill the view: 5 elements with 1 visible
                // give 5 pages, and with 2 visible they give 4.
                int PageCount = HorizontalElementCount + (1 - HorizontalViewElementCount);
                for (int i = 0; i < PageCount; i++) {
                    if(PageCount > 1)
                    {
                        // The threshold for page i lies halfway between stops i-1 and i. With 5
                        // pages the thresholds are -0.125, 0.125, 0.375, 0.625 and 0.875, so a
                        // position of 0.4 picks page 2 and snaps to 2/4 = 0.5.
                        DistPivot.x = (2 * i - 1) / ((PageCount - 1) * 2.0f);
                        if (horizontalNormalizedPosition >= DistPivot.x) {
                            pageToSnapX = i / (PageCount - 1.0f);
                        }
                    }
                }
            }else {
                // When the content is exactly one element wide, no snapping is done and the
                // current position is kept.
                pageToSnapX = horizontalNormalizedPosition;
            }
        }

        if (vertical)
        {
            if (content.sizeDelta.y != verticalElementSize) {
                int PageCount = VerticalElementCount + (1 - VerticalViewElementCount);
                for (int j = 0; j < PageCount; j++) {
                    if(PageCount > 1)
                    {
                        DistPivot.y = (2 * j - 1) / ((PageCount - 1) * 2.0f);
                        if (verticalNormalizedPosition >= DistPivot.y) {
                            pageToSnapY = j / (PageCount - 1.0f);
                        }
                    }
                }
            }else {
                pageToSnapY = verticalNormalizedPosition;
            }
        }
        // An axis that does not scroll gets 0 as its target.
        return new Vector2(pageToSnapX, pageToSnapY);
    }
    
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDrag = true;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        TargetPosition = FindSnapPosition ();
        isDrag = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        TargetPosition = FindSnapPosition ();
        isDrag = false;
    }
}
