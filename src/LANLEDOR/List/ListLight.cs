/*
 * Shows a vertically scrolling list in which only the items overlapping the view exist as active
 * children. Each index is turned into a name by a caller-supplied delegate, and an object with
 * that name is taken from an inactive pool or instantiated from a prefab. Objects scrolled past
 * either edge go back to the pool. Drag events set a velocity that Update applies every frame with
 * inertia and end clamping, and content is filled lazily: one visible item per interval receives
 * the injection callback, while an incremental scan counts the remaining items to size the
 * scrollbar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;

namespace LANLEDOR.List
{
    public class ListLight : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        /// <summary>
        /// Pairs a list object with a flag telling whether the injection callback has filled it
        /// since it last entered the visible list; recycling and Reinjection clear the flag.
        /// </summary>
        private class ScrollObjectContainer
        {
            public GameObject scrollObject;
            public bool injection;

            public ScrollObjectContainer(GameObject scrollObject)
            {
                this.scrollObject = scrollObject;
                this.injection = false;
            }
        }

        /// <summary>
        /// Maps an item index to the name used both to load its prefab and to match pooled objects;
        /// a null or empty result marks the end of the list.
        /// </summary>
        public delegate string DelegateGetListItemName(int i);

        /// <summary>
        /// Receives an item index and the object currently showing it; used both to fill content
        /// and, through the initialize delegate, to reset it before the object is pooled.
        /// </summary>
        public delegate void DelegateListItemInjection(int i, GameObject gameObject);

        private DelegateGetListItemName getListItemName;
        private DelegateListItemInjection listItemInjection;
        private DelegateListItemInjection listItemInitialize;

        /// <summary>
        /// Active items ordered top to bottom; the first node shows index itemIndexTop, and
        /// itemIndexBottom is one past the index of the last node.
        /// </summary>
        private LinkedList<ScrollObjectContainer> scrollObjectList;
        /// <summary>
        /// Inactive objects parked under poolNode, reused by PopListItem when their GameObject name
        /// equals the requested item name.
        /// </summary>
        private List<ScrollObjectContainer> poolObjectList;
        private Dictionary<string, GameObject> listItemPrefabs;
        /// <summary>
        /// Cache from item name to loaded prefab, filled by PopListItem and by the scrollbar scan
        /// so each name is loaded once.
        /// </summary>
        public Dictionary<string, GameObject> ListItemPrefabs
        {
            get { return this.listItemPrefabs; }
        }
        private GameObject poolNode;
        private int itemIndexTop;
        private int itemIndexBottom;
        private int injectionFrameCount;
        /// <summary>
        /// Number of items known to exist: Start sets it to the count placed on screen, the scan in
        /// UpdateScrollbar raises it one probe at a time, and appending while scrolling stops at
        /// this bound.
        /// </summary>
        private int listItemMax;
        public DelegateGetListItemName GetListItemName
        {
            set { this.getListItemName = value; }
        }
        public DelegateListItemInjection ListItemInjection
        {
            set { this.listItemInjection = value; }
        }
        public DelegateListItemInjection ListItemInitialize
        {
            set { this.listItemInitialize = value; }
        }
        /// <summary>
        /// Start and ReDraw overwrite this value with the on-screen count, so a value set before
        /// initialization does not survive it.
        /// </summary>
        public int ListItemMax
        {
            set { this.listItemMax = value; }
        }
        private bool bottomToTop;
        /// <summary>
        /// Set when the list coasts faster than injectionThresholdSpeed without a drag, cleared on
        /// the next pointer press; it reverses the direction in which UpdateListItem picks the next
        /// item to fill.
        /// </summary>
        private bool inhibision;
        private bool isDrag;
        /// <summary>
        /// True once getListItemName has returned null or empty for the next unknown index, which
        /// stops the per-frame scan.
        /// </summary>
        private bool scanned;
        private bool isInitialize;
        private Vector3 scrollVelocity = Vector3.zero;
        private Vector3 inertiaVelocity = Vector3.zero;
        private Vector2 preEventPosition = Vector2.zero;
        /// <summary>
        /// Total distance scrolled in item-position units; only updated while a scrollbar with size
        /// below 1 exists.
        /// </summary>
        private Vector3 scrollPosition = Vector3.zero;
        /// <summary>
        /// Content height that does not fit in the view, i.e. the maximum scroll distance, used to
        /// normalize the scrollbar value.
        /// </summary>
        private float scrollLength;
        [SerializeField]
        private Scrollbar scrollbar;
        [SerializeField]
        private float maxScrollVerocity = 50f;
        [SerializeField]
        private float deceleration = 1f;
        [SerializeField]
        private float injectionThresholdSpeed = 25f;
        /// <summary>
        /// Frames between two injections; each injection fills at most one item.
        /// </summary>
        [SerializeField]
        private int injectionFrameInterval = 5;
        /// <summary>
        /// How many unknown indexes the scrollbar scan probes per frame.
        /// </summary>
        [SerializeField]
        private int scanPerFrame = 1;

        void Awake()
        {
            // Parent for pooled objects, keeping them under this component but apart from the
            // visible items.
            this.poolNode = new GameObject("PoolNode");
            this.poolNode.transform.SetParent(this.transform, false);

            this.scrollObjectList = new LinkedList<ScrollObjectContainer>();
            this.poolObjectList = new List<ScrollObjectContainer>();
            this.listItemPrefabs = new Dictionary<string, GameObject>();
        }

        private void Start()
        {
            this.isInitialize = true;
            // Callbacks not set before Start become no-ops; a name delegate that returns null for
            // index 0 yields an empty list, and Update then does nothing.
            if (this.getListItemName == null)
            {
                this.getListItemName = (i) =>
                {
                    return null;
                };
            }
            if (this.listItemInjection == null)
            {
                listItemInjection = (i, obj) =>
                {
                    return;
                };
            }
            if (this.listItemInitialize == null)
            {
                listItemInitialize = (i, obj) =>
                {
                    return;
                };
            }

            // Items are stacked downward from the top, each at minus the summed heights above it,
            // until they cover the view or the names run out. Example: a 300-high view with
            // 120-high items places three items at 0, -120 and -240 and stops at 360.
            var rectTransform = (RectTransform)this.transform;
            var rectHeight = 0f;

            while (rectHeight < rectTransform.rect.height)
            {
                var scrollObjectContainer = this.PopListItem(itemIndexBottom);
                if (scrollObjectContainer == null)
                {
                    // No further names exist, so the whole list is already known and the scan can
                    // be skipped.
                    this.scanned = true;
                    break;
                }

                this.scrollObjectList.AddLast(scrollObjectContainer);
                scrollObjectContainer.scrollObject.SetActive(true);
                var limitRectTransform = (RectTransform)scrollObjectContainer.scrollObject.transform;
                limitRectTransform.SetParent(this.transform, false);
                limitRectTransform.localPosition = new Vector3(0, -rectHeight);

                itemIndexBottom++;
                rectHeight += limitRectTransform.rect.height;
            }

            // Only overflow counts as scroll distance; in the example 360 - 300 gives scrollLength
            // 60.
            if (rectHeight > rectTransform.rect.height)
            {
                this.scrollLength = rectHeight - rectTransform.rect.height;
            }

            this.listItemMax = itemIndexBottom;

            if (this.scrollbar != null)
            {
                this.scrollbar.interactable = false;
                this.scrollbar.value = 0;
                if (scrollLength > 0f)
                {
                    // Thumb size is the visible fraction of the content, 300 / 360 ≈ 0.83 in the
                    // example; the scrollbar only displays position and is hidden when nothing
                    // overflows.
                    this.scrollbar.size = rectTransform.rect.height / (rectHeight);
                    this.scrollbar.gameObject.SetActive(true);

                }
                else
                {
                    this.scrollbar.size = 1f;
                    this.scrollbar.gameObject.SetActive(false);
                }
            }
        }
        public void ReDraw()
        {
            // Before Start has run there is nothing to rebuild, and Start will build the list
            // itself.
            if(this.isInitialize == false ) return;
            this.listItemMax = 0;
            this.itemIndexTop = 0;
            this.itemIndexBottom = 0;
            this.scrollPosition = Vector3.zero;
            this.scrollLength = 0f;

            // Every visible object returns to the pool with its injection flag cleared, so Start
            // can reuse them by name for indexes from 0.
            foreach (var scrollObjectContainer in this.scrollObjectList)
            {
                scrollObjectContainer.injection = false;

                this.poolObjectList.Add(scrollObjectContainer);
                scrollObjectContainer.scrollObject.transform.SetParent(this.poolNode.transform, false);
                scrollObjectContainer.scrollObject.SetActive(false);
            }
            this.scrollObjectList.Clear();
            // Start refills from index 0; scanned is cleared afterwards so the scan resumes
            // counting from the new on-screen count even when Start reached the end.
            this.Start();
            this.scanned = false;
        }

        void Update()
        {
            if (this.scrollObjectList.Count > 0)
            {
                this.UpdateScrollbar();

                // Movement runs only while a velocity is set; during coasting it is replaced every
                // frame by the decaying inertia.
                if (this.scrollVelocity != Vector3.zero)
                {
                    // 慣性
                    if (this.inertiaVelocity != Vector3.zero)
                    {
                        // Inertia decays toward zero by deceleration per 60 fps frame, scaled by
                        // deltaTime so the rate does not depend on frame rate, and is clamped at
                        // zero rather than changing sign. Example: deceleration 1 at 60 fps
                        // removes 1 unit per frame, so inertia 30 stops after 30 frames.
                        if (this.inertiaVelocity.y > 0)
                        {
                            this.inertiaVelocity.y -= this.deceleration * Time.deltaTime * 60f;
                            if (this.inertiaVelocity.y < 0)
                            {
                                this.inertiaVelocity.y = 0;
                            }
                        }
                        else if (this.inertiaVelocity.y < 0)
                        {
                            this.inertiaVelocity.y += this.deceleration * Time.deltaTime * 60f;
                            if (this.inertiaVelocity.y > 0)
                            {
                                this.inertiaVelocity.y = 0;
                            }
                        }
                        this.scrollVelocity = this.inertiaVelocity;
                    }

                    // When UpdatePosition had to clamp at an end, no item is recycled this frame.
                    var isChangeList = this.UpdatePosition();
                    if (isChangeList)
                    {
                        // リストの更新
                        this.UpdateListScroll();
                    }
                }

                // リストの内容更新
                this.UpdateListItem();
            }
        }

        #region InterFace

        /// <summary>
        /// A pointer press stops any coasting at once and clears inhibision, so injection order
        /// again follows scroll direction.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            this.scrollVelocity = Vector3.zero;
            this.inertiaVelocity = Vector3.zero;
            this.inhibision = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            this.preEventPosition = eventData.position;
            this.isDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Velocity is the vertical pointer movement since the previous drag event, clamped to
            // plus or minus maxScrollVerocity.
            this.scrollVelocity.y = eventData.position.y - this.preEventPosition.y;
            this.preEventPosition = eventData.position;
            if (this.scrollVelocity.y > this.maxScrollVerocity)
            {
                this.scrollVelocity.y = this.maxScrollVerocity;
            }
            else if (this.scrollVelocity.y < -this.maxScrollVerocity)
            {
                this.scrollVelocity.y = -this.maxScrollVerocity;
            }
            // Inertia is a running average of drag deltas: from 0, two deltas of 20 give 10 and
            // then 15; it becomes the coasting speed after release.
            this.inertiaVelocity += this.scrollVelocity;
            this.inertiaVelocity /= 2f;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this.isDrag = false;
        }

        #endregion InterFace

        /// <summary>
        /// Recycles at most one item at each edge per frame, so one fast step can leave a gap that
        /// later frames fill. Positive velocity moves items up, negative moves them down.
        /// </summary>
        private void UpdateListScroll()
        {
            if (this.scrollVelocity.y > 0)
            {
                // UP
                var limitRectTransform = (RectTransform)this.transform;
                var firstItemRectTransform = (RectTransform)this.scrollObjectList.First.Value.scrollObject.transform;

                // Once the top item's y exceeds its own height it is treated as fully above the
                // view: listItemInitialize resets it, the top index advances and the object goes
                // to the pool.
                if (firstItemRectTransform.rect.height < firstItemRectTransform.localPosition.y)
                {
                    this.listItemInitialize.Invoke(this.itemIndexTop, firstItemRectTransform.gameObject);
                    this.scrollObjectList.First.Value.injection = false;

                    this.itemIndexTop++;

                    this.poolObjectList.Add(this.scrollObjectList.First.Value);
                    this.scrollObjectList.RemoveFirst();
                    firstItemRectTransform.transform.SetParent(this.poolNode.transform, false);
                    firstItemRectTransform.gameObject.SetActive(false);
                }

                // Appends only while indexes remain below listItemMax, which the scan may still be
                // raising.
                if (this.itemIndexBottom < this.listItemMax)
                {
                    var lastItemRectTransform = (RectTransform)this.scrollObjectList.Last.Value.scrollObject.transform;
                    // Height minus y is the distance from the view top to the last item's bottom
                    // edge; when that is less than the view height there is empty space below it.
                    if (lastItemRectTransform.rect.height - lastItemRectTransform.localPosition.y < limitRectTransform.rect.height)
                    {
                        var newScrollObject = this.PopListItem(itemIndexBottom);

                        // The bottom index advances even when no object could be created for it.
                        this.itemIndexBottom++;

                        if (newScrollObject != null)
                        {
                            var newItemRectTransform = (RectTransform)newScrollObject.scrollObject.transform;
                            newItemRectTransform.SetParent(this.transform, false);
                            newItemRectTransform.localPosition = new Vector3(lastItemRectTransform.transform.localPosition.x, lastItemRectTransform.transform.localPosition.y - lastItemRectTransform.rect.height);

                            this.scrollObjectList.AddLast(newScrollObject);
                            newItemRectTransform.gameObject.SetActive(true);
                        }
                    }
                }
            }
            else if (this.scrollVelocity.y < 0)
            {
                // DOWN
                var limitTransform = (RectTransform)this.transform;
                var lastItemTransform = (RectTransform)this.scrollObjectList.Last.Value.scrollObject.transform;

                // The last item's top lies below the view's bottom edge, so it is removed; the
                // bottom index is decremented first because it points one past that item.
                if (limitTransform.rect.height < -lastItemTransform.localPosition.y)
                {
                    this.itemIndexBottom--;
                    this.listItemInitialize.Invoke(this.itemIndexBottom, lastItemTransform.gameObject);
                    this.scrollObjectList.Last.Value.injection = false;

                    this.poolObjectList.Add(this.scrollObjectList.Last.Value);
                    this.scrollObjectList.RemoveLast();
                    lastItemTransform.transform.SetParent(this.poolNode.transform, false);

                    lastItemTransform.gameObject.SetActive(false);
                }

                if (this.itemIndexTop > 0)
                {
                    var firstItemRectTransform = (RectTransform)this.scrollObjectList.First.Value.scrollObject.transform;
                    // A negative y means the first item's top has moved below the view top,
                    // leaving room for the previous index, which is placed one new-item height
                    // above it.
                    if (firstItemRectTransform.localPosition.y < 0)
                    {
                        this.itemIndexTop--;
                        var newScrollObject = this.PopListItem(itemIndexTop);
                        if (newScrollObject != null)
                        {
                            var nextFirstItemRectTransform = (RectTransform)newScrollObject.scrollObject.transform;
                            nextFirstItemRectTransform.SetParent(this.transform, false);
                            nextFirstItemRectTransform.localPosition = new Vector3(firstItemRectTransform.transform.localPosition.x, firstItemRectTransform.transform.localPosition.y + nextFirstItemRectTransform.rect.height);

                            this.scrollObjectList.AddFirst(newScrollObject);
                            nextFirstItemRectTransform.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the velocity at both ends, moves every active item by it and returns false when
        /// clamping happened. Example: view 500, last item 100 high at y -420 and velocity 30 give
        /// 100 + 420 - 30 = 490 &lt; 500, so velocity becomes 20 and the last item's bottom lands
        /// exactly on the view bottom.
        /// </summary>
        private bool UpdatePosition()
        {
            var isChangeList = true;

            // The bottom clamp applies only after every known item has been created, since
            // otherwise more items could follow.
            if (this.scrollVelocity.y > 0 && this.itemIndexBottom == this.listItemMax)
            {
                var limitRectTransform = (RectTransform)this.transform;
                var lastItemRectTransform = (RectTransform)this.scrollObjectList.Last.Value.scrollObject.transform;
                if (lastItemRectTransform.rect.height - lastItemRectTransform.localPosition.y - this.scrollVelocity.y < limitRectTransform.rect.height)
                {
                    this.scrollVelocity.y = lastItemRectTransform.rect.height - lastItemRectTransform.localPosition.y - limitRectTransform.rect.height;
                    isChangeList = false;
                }
            }
            // At index 0 the first item may not move below y 0, which keeps the top of the list
            // aligned with the view top.
            if (this.scrollVelocity.y < 0 && this.itemIndexTop == 0)
            {
                var firstItemRectTransform = (RectTransform)this.scrollObjectList.First.Value.scrollObject.transform;
                if (firstItemRectTransform.anchoredPosition.y + this.scrollVelocity.y < 0)
                {
                    this.scrollVelocity.y = -firstItemRectTransform.localPosition.y;
                    isChangeList = false;
                }
            }

            foreach (var scrollObject in this.scrollObjectList)
            {
                scrollObject.scrollObject.transform.localPosition += this.scrollVelocity;
            }

            // The scrollbar value is scrolled distance over scrollLength, giving 0 at the top and
            // 1 at the bottom.
            if (this.scrollbar != null && this.scrollbar.size < 1f)
            {
                this.scrollPosition += this.scrollVelocity;
                this.scrollbar.value = this.scrollPosition.y / this.scrollLength;
            }

            return isChangeList;
        }

        /// <summary>
        /// Returns a container for index i, or null when the name is null or empty or no prefab
        /// could be loaded; callers parent, position and activate the object.
        /// </summary>
        private ScrollObjectContainer PopListItem(int i)
        {
            ScrollObjectContainer scrollObjectContainer = null;
            var listItemName = this.getListItemName(i);
            if (!string.IsNullOrEmpty(listItemName))
            {
                // Pooled objects are matched by exact name, which works because new instances are
                // renamed to their item name below.
                scrollObjectContainer = this.poolObjectList.Find((obj) =>
                {
                    return obj.scrollObject.name == listItemName;
                }
                );
                if (scrollObjectContainer != null)
                {
                    this.poolObjectList.Remove(scrollObjectContainer);
                }
                if (scrollObjectContainer == null)
                {
                    GameObject prefab = null;
                    if (this.listItemPrefabs.ContainsKey(listItemName))
                    {
                        prefab = this.listItemPrefabs[listItemName];
                    }
                    else
                    {
                        // The load result is cached even when it is null, so a missing name is not
                        // loaded again.
                        prefab = TransitionSystemLoader.load<GameObject>(listItemName);
                        this.listItemPrefabs[listItemName] = prefab;
                    }
                    if (prefab != null)
                    {
                        scrollObjectContainer = new ScrollObjectContainer(GameObject.Instantiate(prefab));
                        scrollObjectContainer.scrollObject.name = listItemName;
                        var rectTransform = (RectTransform)scrollObjectContainer.scrollObject.transform;
                        rectTransform.anchorMin = new Vector2(0.5f, 1f);
                        rectTransform.anchorMax = new Vector2(0.5f, 1f);
                    }
                }
            }

            return scrollObjectContainer;
        }

        /// <summary>
        /// Fills at most one unfilled visible item every injectionFrameInterval frames, only while
        /// dragging or below injectionThresholdSpeed. The counter keeps rising while injection is
        /// held back, so the first slow frame injects at once. Example: with interval 5 the counter
        /// is reset to 0 and incremented to 1 at an injection, so the next injection comes on the
        /// fifth frame after.
        /// </summary>
        private void UpdateListItem()
        {
            if (this.isDrag || this.scrollVelocity.magnitude < this.injectionThresholdSpeed)
            {
                if (this.injectionFrameCount >= this.injectionFrameInterval)
                {
                    // Normally scrolling up fills from the top and scrolling down from the bottom;
                    // after a fast coast inhibision reverses that, and at zero velocity the
                    // previous direction is kept.
                    if (inhibision)
                    {
                        if (this.scrollVelocity.y > 0)
                        {
                            this.bottomToTop = true;
                        }
                        else if (this.scrollVelocity.y < 0)
                        {
                            this.bottomToTop = false;
                        }
                    }
                    else
                    {
                        if (this.scrollVelocity.y > 0)
                        {
                            this.bottomToTop = false;
                        }
                        else if (this.scrollVelocity.y < 0)
                        {
                            this.bottomToTop = true;
                        }
                    }

                    if (this.bottomToTop)
                    {
                        var target = this.scrollObjectList.Last;
                        // i runs over visible slots from the last one, itemIndexTop + i is the
                        // item index passed to the callback, and the walk stops at the first
                        // unfilled item.
                        for (var i = this.itemIndexBottom - this.itemIndexTop - 1; i >= 0; i--)
                        {
                            if (target == null)
                            {
                                break;
                            }
                            if (!target.Value.injection)
                            {
                                this.listItemInjection(this.itemIndexTop + i, target.Value.scrollObject);
                                target.Value.injection = true;
                                break;
                            }
                            target = target.Previous;
                        }
                    }
                    else
                    {
                        var target = this.scrollObjectList.First;
                        for (var i = 0; i < this.itemIndexBottom - this.itemIndexTop; i++)
                        {
                            if (target == null)
                            {
                                break;
                            }
                            if (!target.Value.injection)
                            {
                                this.listItemInjection(this.itemIndexTop + i, target.Value.scrollObject);
                                target.Value.injection = true;
                                break;
                            }
                            target = target.Next;
                        }
                    }
                    this.injectionFrameCount = 0;
                }
            }
            else if (!this.isDrag)
            {
                this.inhibision = true;
            }
            this.injectionFrameCount++;
        }

        /// <summary>
        /// While scanned is false, probes up to scanPerFrame indexes past listItemMax, adding each
        /// prefab's height to scrollLength and raising listItemMax, then sets the thumb to view
        /// height over view height plus scrollLength. Example: view 300, scrollLength 60 and one
        /// more 120-high item give 300 / 480 = 0.625.
        /// </summary>
        private void UpdateScrollbar()
        {
            if (!this.scanned)
            {
                // ListItem未発見クエリによるスキャン
                for (var i = 0; i < this.scanPerFrame; i++)
                {
                    var listItemName = this.getListItemName(this.listItemMax);
                    if (string.IsNullOrEmpty(listItemName))
                    {
                        this.scanned = true;
                        break;
                    }
                    if (!this.listItemPrefabs.ContainsKey(listItemName))
                    {
                        this.listItemPrefabs[listItemName] = TransitionSystemLoader.load<GameObject>(listItemName);
                    }
                    var fixedItemReactTransform = (RectTransform)this.listItemPrefabs[listItemName].transform;
                    this.scrollLength += fixedItemReactTransform.rect.height;
                    this.listItemMax++;
                }

                if (this.scrollbar != null && this.scrollLength > 0)
                {
                    var limitRectTransform = (RectTransform)this.transform;
                    this.scrollbar.size = limitRectTransform.rect.height / (limitRectTransform.rect.height + this.scrollLength);
                    this.scrollbar.value = this.scrollPosition.y / this.scrollLength;
                }
            }
        }

        /// <summary>
        /// Clears the injection flag of every visible item so UpdateListItem refills them one per
        /// interval; with initItem, items that had been filled first get listItemInitialize.
        /// </summary>
        public void Reinjection(bool initItem = false)
        {
            var target = this.scrollObjectList.First;
            for (var i = 0; i < this.itemIndexBottom - this.itemIndexTop; i++)
            {
                if (target == null)
                {
                    break;
                }
                if (target.Value.injection)
                {
                    if (initItem)
                    {
                        this.listItemInitialize(this.itemIndexTop + i, target.Value.scrollObject);
                    }
                    target.Value.injection = false;
                }
                target = target.Next;
            }
        }

        /// <summary>
        /// Only restarts the scan from the current listItemMax, so items added past the known end
        /// are counted into the scrollbar on later frames.
        /// </summary>
        public void Reset(bool keepPosition = false)
        {
            // ListItem未発見フラグリセット
            this.scanned = false;
        }
    }
}
