using UnityEngine;

namespace LANLEDOR.List
{
    /// <summary>
    /// Stacks items one after another along a single axis. Items are never removed and their
    /// positions are never recalculated.
    /// </summary>
    public class List : MonoBehaviour
    {
        [SerializeField]
        private bool holizontal;
        private GameObject scrollRect;
        private Rect defaultListItemRect;
        /// <summary>
        /// Running total of the added items' sizes along the list axis. The next item is placed
        /// here.
        /// </summary>
        private float setPosition;

        [SerializeField]
        private bool debug;
        [SerializeField]
        private GameObject debugListItem;
        [SerializeField]
        private int debugListItemCount;

        private void Awake()
        {
            // The first child must be the content object that items are parented under and that
            // gets resized.
            scrollRect = transform.GetChild(0).gameObject;
            setPosition = 0;
        }

        void Start()
        {
            if (debug && debugListItem != null)
            {
                for (int i = 0; i < debugListItemCount; i++)
                    AddItem(Instantiate(debugListItem));
            }
        }

        public void AddItem(GameObject gameObject)
        {
            // false keeps the item's local layout values instead of its world position.
            gameObject.transform.SetParent(scrollRect.transform, false);
            gameObject.SetActive(true);

            RectTransform rect = gameObject.transform as RectTransform;
            if (holizontal)
            {
                // The pivot sits on the item's left edge, so setPosition is where that edge goes.
                rect.anchorMin = new Vector2(0, 0.5f);
                rect.anchorMax = new Vector2(0, 0.5f);
                rect.pivot = new Vector2(0, 0.5f);

                rect.transform.localPosition = new Vector3(setPosition, 0);
                // The width is read after parenting. Example: items 100 and 150 wide put the next
                // item at 250.
                setPosition += rect.rect.width;
            }
            else
            {
                rect.anchorMin = new Vector2(0.5f, 1);
                rect.anchorMax = new Vector2(0.5f, 1);
                // The pivot sits on the top edge, and items grow downward, so y is the negative
                // running offset.
                rect.pivot = new Vector2(0.5f, 1f);
                rect.transform.localPosition = new Vector3(0, -setPosition);
                setPosition += rect.rect.height;
            }

            ResizeScrollArea();
        }

        /// <summary>
        /// Only grows the content to fit. It never shrinks it.
        /// </summary>
        public void ResizeScrollArea()
        {
            RectTransform scrollRectTransform = scrollRect.transform as RectTransform;
            if (holizontal)
            {
                if (scrollRectTransform.rect.width < setPosition)
                {
                    scrollRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, setPosition);
                }
            }
            else
            {
                if (scrollRectTransform.rect.height < setPosition)
                {
                    scrollRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setPosition);
                }
            }
        }
    }
}
