/*
 * Lays out added objects as a grid with a fixed column count inside the first child, left to right
 * and then row by row. setPosition holds the next free slot: x grows by each item's width, and
 * after the last column x returns to 0, y grows by that item's height and the content area is
 * heightened to fit. In debug mode Start adds debugListItemRowCount full rows of copies of
 * debugListItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;

namespace LANLEDOR.List
{
    public class TileList : MonoBehaviour
    {
        private GameObject scrollRect;
        private Rect defaultListItemRect;

        private int columnIndex;

        [SerializeField]
        private int column = 1;

        [SerializeField]
        private bool debug;
        [SerializeField]
        private GameObject debugListItem;
        [SerializeField]
        private int debugListItemRowCount;
        private Vector2 setPosition = Vector2.zero;

        void Awake()
        {
            // The first child is the content area that receives items and is resized.
            this.scrollRect = this.transform.GetChild(0).gameObject;
        }


        public void Start()
        {
            if(this.debug && this.debugListItem != null)
            {
                for(var j = 0; j < this.debugListItemRowCount; j++)
                {
                    for(var i = 0; i < this.column; i++)
                    {
                        var gameObject = GameObject.Instantiate(this.debugListItem);
                        this.AddItem(gameObject);
                    }
                }
            }
        }

        public void AddItem(GameObject gameObject)
        {
            gameObject.transform.SetParent(this.scrollRect.transform, false);
            gameObject.SetActive(true);
            var rectTransform = (RectTransform)gameObject.transform;
            // The item's pivot is its top-left corner, so the slot position is where that corner
            // goes; y is negated because rows run downward.
            rectTransform.anchorMin = new Vector2(0f, 1f);
            rectTransform.anchorMax = new Vector2(0f, 1f);
            rectTransform.pivot = new Vector2(0f, 1f);
            rectTransform.transform.localPosition = new Vector3(setPosition.x, -setPosition.y);

            // Example with 3 columns and 100 by 80 items: slots at x 0, 100 and 200, then the next
            // row starts at y 80 and the content grows to at least 80.
            this.columnIndex++;
            if(this.columnIndex < this.column)
            {
                this.setPosition.x += rectTransform.rect.width;
            }
            else
            {
                this.columnIndex = 0;
                this.setPosition.x = 0;
                this.setPosition.y += rectTransform.rect.height;

                this.ResizeScrollArea();
            }
        }

        /// <summary>
        /// Grows the content only to the bottom of the last completed row and never shrinks it; a
        /// partial row is not counted until it is complete.
        /// </summary>
        public void ResizeScrollArea()
        {
            var rectTransform = (RectTransform)this.scrollRect.transform;
            if(rectTransform.rect.height < this.setPosition.y)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.setPosition.y);
            }
        }
    }
}
