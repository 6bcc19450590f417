/*
 * Lays out a vertically scrolling grid of UI items that wrap left to right into rows, and keeps
 * GameObjects only for the rows near the visible area, recycling the rest. Start builds rows until
 * the list's height plus a buffer is filled, and UpdateScrollbar then measures the remaining rows
 * one per frame to learn the total scroll length. The drag handlers turn pointer movement into a
 * smoothed velocity. Update decays it, UpdatePosition moves every live item and clamps at the
 * ends, and UpdateListScroll recycles a row leaving one edge and builds a row entering the other.
 * Item names, content and reset come from three delegates, and UpdateListItem spreads content
 * injection over frames, one item at a time.
 */
namespace LANLEDOR.List
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// ListのことをRowと呼ぶ.
    /// ScrollObjectContainerのことをListと呼ぶ.
    /// </summary>
    public class TileListLight : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        /// <summary>
        /// Chooses how the extra buffer distance is split between the side the content moves toward
        /// and the side it leaves; only GetRowBuffer reads it.
        /// </summary>
        public enum BuuferType
        {
            MoveDirection,
            Middle,
            CounterMoveDirection,
        }

        /// <summary>
        /// Selects which side GetRowBuffer is asked about: the side the content is heading toward,
        /// or the side it is leaving.
        /// </summary>
        public enum MoveDireciton
        {
            MoveDirection,
            CounterMoveDirection
        }

        /// <summary>
        /// Pairs a pooled or live item GameObject with the index of the list item it currently
        /// shows; PopListItem sets id each time the object is handed out.
        /// </summary>
        private class ScrollObjectContainer
        {
            public int id;
            public GameObject scrollObject;

            public ScrollObjectContainer(GameObject scrollObject)
            {
                this.scrollObject = scrollObject;
            }
        }

        /// <summary>
        /// One laid-out row: its items left to right, the summed width and tallest height of those
        /// items, and how many of them UpdateListItem has already given content.
        /// </summary>
        private class RowContainer
        {
            /// <summary>
            /// Row index counted from the first row; UpdateListScroll and UpdatePosition compare it
            /// with 0 and listRowMax - 1 to tell whether an end of the list is on screen.
            /// </summary>
            public int id;

            public List<ScrollObjectContainer> objects;
            public float width;
            public float height;
            /// <summary>
            /// Next position in objects that GetInjectionObject will hand out; it only grows, so
            /// each item in a row is injected at most once while the row stays built.
            /// </summary>
            public int injectionIndex;

            public RowContainer()
            {
                objects = new List<ScrollObjectContainer>();
            }

            /// <summary>
            /// First item in the row; its transform's localPosition.y serves as the row's vertical
            /// position. The indexer throws on an empty row.
            /// </summary>
            public ScrollObjectContainer Top
            {
                get
                {
                    return objects[0];
                }
            }

            /// <summary>
            /// Last item in the row; its id + 1 is the first item index of the following row.
            /// </summary>
            public ScrollObjectContainer Bottom
            {
                get
                {
                    return objects[objects.Count - 1];
                }
            }

            public void Clear()
            {
                width = 0;
                height = 0;
                objects.Clear();
                injectionIndex = 0;
            }

            /// <summary>
            /// Width accumulates and height keeps the maximum, e.g. items of 120x80 and 100x90 give
            /// width 220 and height 90; the row does not move the object.
            /// </summary>
            public void Add(ScrollObjectContainer obj)
            {
                RectTransform rt = (RectTransform)obj.scrollObject.transform;
                width += rt.rect.width;
                if (height < rt.rect.height)
                {
                    height = rt.rect.height;
                }
                objects.Add(obj);
            }

            /// <summary>
            /// Same bookkeeping as Add, but at index i, for rows built right to left at the top.
            /// </summary>
            public void Insert(int i, ScrollObjectContainer obj)
            {
                RectTransform rt = (RectTransform)obj.scrollObject.transform;
                width += rt.rect.width;
                if (height < rt.rect.height)
                {
                    height = rt.rect.height;
                }
                objects.Insert(i, obj);
            }

            /// <summary>
            /// Returns the next item not yet injected and advances the index, or null once every
            /// item in the row has been handed out.
            /// </summary>
            public ScrollObjectContainer GetInjectionObject()
            {
                ScrollObjectContainer ret = null;
                if (injectionIndex < objects.Count)
                {
                    ret = objects[injectionIndex];
                    injectionIndex++;
                }
                return ret;
            }
        }

        /// <summary>
        /// Gives the resource name for item index i; a null or empty name, or one whose prefab
        /// cannot be loaded, marks the end of the list.
        /// </summary>
        public delegate string DelegateGetListItemName(int i);
        public delegate void DelegateListItemInjection(int i, GameObject gameObject);

        private DelegateGetListItemName getListItemName;
        /// <summary>
        /// Called by UpdateListItem with an item's index and object, for at most one item per
        /// injection interval.
        /// </summary>
        private DelegateListItemInjection listItemInjection;
        /// <summary>
        /// Called for each object before it returns to poolObjectList, both when a row scrolls out
        /// and in ReDraw.
        /// </summary>
        private DelegateListItemInjection listItemInitialize;

        // Scroll to delete object can be obtained from a list pool
        private List<ScrollObjectContainer> poolObjectList;

        // 実際に表示されているListを保持
        private LinkedList<RowContainer> scrollRowContainer;

        // 行の配置がなくなった時にPoolし、行が表示される時に流用する
        private Stack<RowContainer> rowPool;

        // リストアイテムを一度ロードしたらリストIDをキーに保持
        private Dictionary<string, GameObject> listItemPrefabs;

        // スクロール方向とは逆にオブジェクトが流れる時の格納先
        private GameObject poolNode;

        // LIStが最後まで生成済みか
        private int listItemMax;
        // Rowが最後まで生成済みか
        private int listRowMax;

        // 前回の注入オブジェクトからの経過フレーム数
        private int injectionFrameCount;

        // Update listItemの方向
        private bool bottomToTop;

        // true: 作成済みのRow内でListを探索
        // false: 次の行を作成する
        private bool inhibision;

        // ドラッグ中
        private bool isDrag;

        /// <summary>
        /// Becomes true once the end of the item list is found, by Start or by UpdateScrollbar;
        /// until then listItemMax and listRowMax count only what has been laid out or measured so
        /// far.
        /// </summary>
        private bool scanned;

        // 端数の行とあたり判定を取る
        private float rowBuffer;
        // スクロール可能高さ
        private float scrollLength;

        // DragPanelとセットになってる必要あり
        private Vector3 scrollVelocity = Vector3.zero;
        /// <summary>
        /// Smoothed drag velocity: each OnDrag averages it with the newest delta, and Update decays
        /// it toward zero and copies it into scrollVelocity.
        /// </summary>
        private Vector3 inertiaVelocity = Vector3.zero;
        /// <summary>
        /// Pointer position of the previous drag event, so OnDrag can take a per-event delta.
        /// </summary>
        private Vector2 preEventPosition = Vector2.zero;

        /// <summary>
        /// Display-only scrollbar: Start makes it non-interactable, and its value and size are
        /// written from scrollPosition and scrollLength.
        /// </summary>
        [SerializeField] private Scrollbar scrollbar;

        /// <summary>
        /// Maximum scroll speed to prevent sudden fast movement when touching
        /// </summary>
        [SerializeField] private float maxScrollVerocity = 50;

        /// <summary>
        /// After releasing your finger, decrease the scroll value by the magnitude of this value after the frame
        /// </summary>
        [SerializeField] private float deceleration = 1;

        /// <summary>
        /// Scroll obtaining process（The speed exceeds this value, it will not be acquired）
        /// </summary>
        [SerializeField] private float injectionThresholdSpeed = 25;

        /// <summary>
        /// Scroll obtaining process（Maximum speed / frame）
        /// </summary>
        [SerializeField] private int injectionFrameInterval = 5;

        /// <summary>
        /// Buffer row count
        /// </summary>
        [SerializeField] private int rowBufferCount = 1;

        /// <summary>
        /// Plow the buffer to the center, forward or backward
        /// </summary>
        [SerializeField] private BuuferType bufferType = BuuferType.Middle;

        /// <summary>
        /// Scroll length search process (for infinite loop escape)
        /// If it is too small, it may take time to calculate.
        /// </summary>
        private int scanPerFrame = 1;

        /// <summary>
        /// Current scroll position based on scroll length
        /// </summary>
        private Vector3 scrollPosition = Vector3.zero;

        /// <summary>
        /// Exposes the name-to-prefab cache shared by PopListItem and GetListItemSize; a name that
        /// failed to load is stored with a null prefab and is not loaded again.
        /// </summary>
        public Dictionary<string, GameObject> ListItemPrefabs
        {
            get
            {
                return listItemPrefabs;
            }
        }

        /// <summary>
        /// Must be set before Start runs for items to be laid out; otherwise Start installs a
        /// default that returns null and the list stays empty.
        /// </summary>
        public DelegateGetListItemName GetListItemName
        {
            set
            {
                getListItemName = value;
            }
        }

        public DelegateListItemInjection ListItemInjection
        {
            set
            {
                listItemInjection = value;
            }
        }

        public DelegateListItemInjection ListItemInitialize
        {
            set
            {
                listItemInitialize = value;
            }
        }

        /// <summary>
        /// Creates the collections and the holder for inactive items before Start or ReDraw can use
        /// them.
        /// </summary>
        private void Awake()
        {
            poolNode = new GameObject("PoolNode");
            poolNode.transform.SetParent(this.transform, false);
            poolObjectList = new List<ScrollObjectContainer>();
            scrollRowContainer = new LinkedList<RowContainer>();
            rowPool = new Stack<RowContainer>();
            listItemPrefabs = new Dictionary<string, GameObject>();
        }

        // Use this for initialization
        void Start()
        {
            // Null delegates are replaced with no-ops so later calls need no null checks; when
            // ReDraw runs Start again, delegates already set are kept.
            if (getListItemName == null)
            {
                getListItemName = (i) => { return null; };
            }
            if (listItemInjection == null)
            {
                listItemInjection = (i, obj) => { };
            }
            if (listItemInitialize == null)
            {
                listItemInitialize = (i, obj) => { };
            }

            RectTransform tileList = (RectTransform)transform;
            RowContainer row = null;
            float height = 0;

            // Lays out items until the name delegate runs out or the rows fill the list's height
            // plus rowBuffer; height holds the top offset of the current row and listItemMax the
            // next item index.
            while (true)
            {
                Vector2 size = GetListItemSize(listItemMax);
                // A zero size means there are no more items, so the last, partly filled row's
                // height is added and the scan is complete.
                if (size == Vector2.zero)
                {
                    scanned = true;
                    if (row != null)
                    {
                        height += row.height;
                    }
                    break;
                }

                // Generate a new row if there are already generated rows
                if (row == null)
                {
                    row = new RowContainer();
                    row.id = listRowMax;
                    scrollRowContainer.AddLast(row);
                    listRowMax += 1;
                }
                else if (row.width > 0)
                {
                    // Move to the next line when exceeding the horizontal line
                    // In the future, we will respond to adjustment of the horizontal line, the width may be 0
                    if (row.width + size.x > tileList.rect.width)
                    {
                        // Completes the current row. rowBuffer becomes (rowBufferCount - 1) row
                        // heights, e.g. rows of 100 with rowBufferCount 3 give 200, so a 400-high
                        // list stops laying out once the rows pass 600.
                        height += row.height;
                        rowBuffer = (row.height * (rowBufferCount - 1));
                        if (height > tileList.rect.height + rowBuffer)
                        {
                            // Breaking here leaves the overflowing item unplaced, so listItemMax
                            // points at the first item of the next, unbuilt row, which is where
                            // UpdateScrollbar resumes measuring.
                            break;
                        }

                        // Generate a new row
                        row = new RowContainer();
                        row.id = listRowMax;
                        scrollRowContainer.AddLast(row);
                        listRowMax += 1;
                    }
                }

                ScrollObjectContainer obj = PopListItem(listItemMax);
                // PopListItem may return a pooled object that is inactive and parented under
                // poolNode, so it is reactivated and reparented before it is positioned.
                obj.scrollObject.SetActive(true);
                RectTransform rt = (RectTransform)obj.scrollObject.transform;
                rt.SetParent(this.transform, false);
                // x is the row's width so far, placing items left to right; y is minus the total
                // height of the earlier rows.
                rt.localPosition = new Vector3(row.width, -height);
                row.Add(obj);
                listItemMax += 1;
            }

            // Set to be able to scroll
            if (height > tileList.rect.height)
            {
                // Only the built height beyond the visible height is scrollable, e.g. 600 built in
                // a 400-high list gives 200; UpdateScrollbar adds the heights of rows it measures
                // later.
                scrollLength = height - tileList.rect.height;
            }

            if (scrollbar != null)
            {
                scrollbar.interactable = false;
                scrollbar.value = 0;

                if (scrollLength > 0)
                {
                    // When scanning finished here, height is the whole content height, e.g. 400
                    // visible of 1000 gives size 0.4.
                    scrollbar.size = tileList.rect.height / height;
                    scrollbar.gameObject.SetActive(true);
                }
                else
                {
                    scrollbar.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns every live item to the pool through listItemInitialize, resets the counters and
        /// scroll position, and runs Start again so the list is rebuilt from item 0 with the
        /// current delegates; the prefab cache is kept.
        /// </summary>
        public void ReDraw()
        {
            foreach (var row in scrollRowContainer)
            {
                foreach (var obj in row.objects)
                {
                    listItemInitialize(obj.id, obj.scrollObject);
                    poolObjectList.Add(obj);
                    RectTransform rt = (RectTransform)obj.scrollObject.transform;
                    rt.gameObject.SetActive(false);
                }
            }

            scrollRowContainer.Clear();
            listItemMax = 0;
            listRowMax = 0;
            scrollLength = 0;
            scrollPosition = Vector3.zero;
            scanned = false;

            Start();
        }

        // Update is called once per frame
        void Update()
        {
            // Update list item
            if (scrollRowContainer.Count > 0)
            {
                // Runs every frame but only measures while scanned is false.
                UpdateScrollbar();

                // Speed is being rolled
                if (scrollVelocity != Vector3.zero)
                {
                    // drugged finger
                    if (inertiaVelocity != Vector3.zero)
                    {
                        // Decays inertia toward zero by deceleration per 60 fps frame, scaled by
                        // Time.deltaTime, and stops at zero instead of changing sign; e.g. 10 with
                        // deceleration 1 at 60 fps becomes 9.
                        if (inertiaVelocity.y > 0)
                        {
                            inertiaVelocity.y -= deceleration * Time.deltaTime * 60;
                            if (inertiaVelocity.y < 0)
                            {
                                inertiaVelocity.y = 0;
                            }
                        }
                        else if (inertiaVelocity.y < 0)
                        {
                            inertiaVelocity.y += deceleration * Time.deltaTime * 60;
                            if (inertiaVelocity.y > 0)
                            {
                                inertiaVelocity.y = 0;
                            }
                        }

                        // The decayed inertia, not the raw drag delta, is the distance moved this
                        // frame, so content keeps gliding after release until inertia reaches
                        // zero.
                        scrollVelocity = inertiaVelocity;
                    }

                    // Rows are rebuilt only when UpdatePosition did not clamp, since a clamped
                    // frame has already reached the first or last row.
                    if (UpdatePosition())
                    {
                        UpdateListScroll();
                    }
                }

                // Injection runs every frame even without movement, so rows built while scrolling
                // get content once the list slows down.
                UpdateListItem();
            }
        }

        #region handler
        // build up
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // A new touch stops any glide and clears inhibision, so injection order follows the
            // drag direction again.
            scrollVelocity = Vector3.zero;

            inertiaVelocity = Vector3.zero;

            inhibision = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            preEventPosition = eventData.position;
            isDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Per-event vertical delta in screen pixels; a positive value moves the content up.
            scrollVelocity.y = eventData.position.y - preEventPosition.y;

            preEventPosition = eventData.position;

            // Speed is limited and noisy if it is greater than the threshold
            if (scrollVelocity.y > maxScrollVerocity)
            {
                scrollVelocity.y = maxScrollVerocity;
            }
            else if (scrollVelocity.y < -maxScrollVerocity)
            {
                scrollVelocity.y = -maxScrollVerocity;
            }

            // Averages the old inertia with the new delta, e.g. inertia 20 and delta 40 give 30,
            // which damps jitter between events.
            inertiaVelocity += scrollVelocity;
            inertiaVelocity /= 2;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDrag = false;
        }
        #endregion

        /// <summary>
        /// List scroll update.
        /// The display position of the list. Create according to the scroll speed
        /// </summary>
        private void UpdateListScroll()
        {
            // Content moving up: the first row may leave above and a row may be needed below. At
            // most one row is removed and one added per call.
            if (scrollVelocity.y > 0)
            {
                RectTransform tileList = (RectTransform)transform;
                RowContainer row = null;
                row = scrollRowContainer.First.Value;
                RectTransform rt = (RectTransform)row.Top.scrollObject.transform;

                // 最前列がTop。行の高さと最前列の座標の高さを比較
                float buffer = GetRowBuffer(MoveDireciton.CounterMoveDirection, rowBuffer);
                // The first row is recycled once its top item has moved above the list's top by
                // more than its own height plus the trailing buffer.
                if (rt.rect.height + buffer < rt.localPosition.y)
                {
                    // Each object is reset, pooled by name, parked under poolNode and deactivated;
                    // the RowContainer itself is dropped.
                    foreach (var obj in row.objects)
                    {
                        listItemInitialize(obj.id, obj.scrollObject);

                        poolObjectList.Add(obj);

                        RectTransform rt2 = (RectTransform)obj.scrollObject.transform;
                        rt2.transform.SetParent(poolNode.transform, false);
                        rt2.gameObject.SetActive(false);
                    }

                    scrollRowContainer.RemoveFirst();
                }

                row = scrollRowContainer.Last.Value;
                // No row is added past the last known row; listRowMax grows as UpdateScrollbar
                // measures further rows.
                if (row.id < listRowMax - 1)
                {
                    rt = (RectTransform)row.Top.scrollObject.transform;

                    buffer = GetRowBuffer(MoveDireciton.MoveDirection, rowBuffer);
                    // row.height - localPosition.y is where the last row ends below the list's
                    // top; a new row is built when that lies within the visible height plus the
                    // leading buffer.
                    if (row.height - rt.localPosition.y < tileList.rect.height + buffer)
                    {
                        RowContainer newRow = PopRowContainer();
                        scrollRowContainer.AddLast(newRow);

                        newRow.id = row.id + 1;
                        // Items are consecutive across rows, so the new row starts right after the
                        // last row's last item.
                        int objNo = row.Bottom.id + 1;
                        // The new row's y is the last row's y minus its height, e.g. y -300 with
                        // height 100 gives -400.
                        float height = rt.localPosition.y - row.height;

                        // Fills left to right as Start does; the first item is placed even if it
                        // is wider than the list.
                        while (newRow.width <= tileList.rect.width)
                        {
                            Vector2 size = GetListItemSize(objNo);
                            if (size == Vector2.zero)
                            {
                                break;
                            }

                            // 先頭の要素で横幅を超えたらbreak
                            if (newRow.width > 0 && newRow.width + size.x > tileList.rect.width)
                            {
                                break;
                            }

                            ScrollObjectContainer obj = PopListItem(objNo);
                            obj.scrollObject.SetActive(true);
                            RectTransform rt2 = (RectTransform)obj.scrollObject.transform;
                            rt2.SetParent(this.transform, false);
                            rt2.localPosition = new Vector3(newRow.width, height);

                            newRow.Add(obj);

                            objNo += 1;
                        }
                    }
                }
            }
            else if (scrollVelocity.y < 0)
            {
                // Content moving down: the mirror case, recycling the last row below and adding
                // one above.
                RectTransform tileList = (RectTransform)transform;
                RowContainer row = null;
                row = scrollRowContainer.Last.Value;
                RectTransform rt = (RectTransform)row.Top.scrollObject.transform;

                float buffer = GetRowBuffer(MoveDireciton.CounterMoveDirection, rowBuffer);
                // The last row is recycled when its top lies more than the visible height plus the
                // trailing buffer below the list's top.
                if (tileList.rect.height + buffer < -rt.localPosition.y)
                {
                    foreach (var obj in row.objects)
                    {
                        listItemInitialize(obj.id, obj.scrollObject);

                        poolObjectList.Add(obj);

                        RectTransform rt2 = (RectTransform)obj.scrollObject.transform;
                        rt2.transform.SetParent(poolNode.transform, false);
                        rt2.gameObject.SetActive(false);
                    }

                    scrollRowContainer.RemoveLast();
                }

                row = scrollRowContainer.First.Value;
                // Row 0 has no rows above it.
                if (row.id > 0)
                {
                    rt = (RectTransform)row.Top.scrollObject.transform;

                    buffer = GetRowBuffer(MoveDireciton.MoveDirection, rowBuffer);
                    // A row is added above when the first row's top comes within the leading
                    // buffer of the list's top.
                    if (rt.localPosition.y < 0 + buffer)
                    {
                        RowContainer newRow = PopRowContainer();
                        scrollRowContainer.AddFirst(newRow);

                        newRow.id = row.id - 1;
                        // Items are taken backwards, starting from the item before the first row's
                        // first item.
                        int objNo = row.Top.id - 1;

                        while (newRow.width <= tileList.rect.width)
                        {
                            Vector2 size = GetListItemSize(objNo);
                            if (size == Vector2.zero)
                            {
                                break;
                            }

                            // Wrap if the first element exceeds the width
                            if (newRow.width > 0 && newRow.width + size.x > tileList.rect.width)
                            {
                                break;
                            }

                            ScrollObjectContainer obj = PopListItem(objNo);
                            obj.scrollObject.SetActive(true);
                            RectTransform rt2 = (RectTransform)obj.scrollObject.transform;
                            rt2.SetParent(this.transform, false);
                            // Each item goes to x 0 and is raised above the first row's top by its
                            // own height. The items already in newRow are pushed right by its
                            // width and it is inserted at index 0, so the row is built right to
                            // left; e.g. widths 100 then 150 leave the first item at x 150 and the
                            // second at x 0.
                            rt2.localPosition = new Vector3(0, rt.localPosition.y + size.y);

                            foreach (var o in newRow.objects)
                            {
                                o.scrollObject.transform.localPosition += new Vector3(size.x, 0);
                            }

                            newRow.Insert(0, obj);

                            objNo -= 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set a stop according to the end of the bottom or top.
        /// This avoids padding.
        /// </summary>
        private bool UpdatePosition()
        {
            bool ret = true;

            // Clamping at the bottom applies only when the last existing row is on screen.
            if (scrollVelocity.y > 0 && scrollRowContainer.Last.Value.id == listRowMax - 1)
            {
                RectTransform tileList = (RectTransform)transform;
                RectTransform scrollContentRt = (RectTransform)scrollRowContainer.Last.Value.Top.scrollObject.transform;

                // Worked case: a top item of height 100 at y -350 in a 400-high list, moving 80,
                // gives 100 + 350 - 80 = 370 < 400, so the move is cut to 50 and the expression
                // ends at exactly 400.
                if (scrollContentRt.rect.height - scrollContentRt.localPosition.y - scrollVelocity.y < tileList.rect.height)
                {
                    scrollVelocity.y = scrollContentRt.rect.height - scrollContentRt.localPosition.y - tileList.rect.height;

                    ret = false;
                }
            }

            // At the top, the first row's top item may not go below y 0; e.g. y 30 with a move of
            // -50 becomes a move of -30.
            if (scrollVelocity.y < 0 && scrollRowContainer.First.Value.id == 0)
            {
                RectTransform scrollContentRt = (RectTransform)scrollRowContainer.First.Value.Top.scrollObject.transform;
                if (scrollContentRt.anchoredPosition.y + scrollVelocity.y < 0)
                {
                    scrollVelocity.y = -scrollContentRt.localPosition.y;
                    ret = false;
                }
            }

            // Every live item is moved by the same vector; no shared content transform is moved.
            foreach (var row in scrollRowContainer)
            {
                foreach (var obj in row.objects)
                {
                    obj.scrollObject.transform.localPosition += scrollVelocity;
                }
            }

            if (scrollbar != null)
            {
                if (scrollbar.size < 1)
                {
                    // scrollPosition totals the movement, so the value is the fraction of
                    // scrollLength scrolled, e.g. 150 of 600 gives 0.25; size 1 means there is
                    // nothing to scroll.
                    scrollPosition += scrollVelocity;

                    scrollbar.value = scrollPosition.y / scrollLength;
                }
            }

            // False tells Update that the move was clamped and no rows should be added or removed
            // this frame.
            return ret;
        }

        /// <summary>
        /// Acquire one list. Array layout in row and row units
        /// </summary>
        private ScrollObjectContainer PopListItem(int i)
        {
            ScrollObjectContainer ret = null;

            // Reuses any pooled object whose GameObject name equals the item's resource name, so
            // objects are shared between items of the same prefab; otherwise it instantiates the
            // cached or newly loaded prefab.
            string listItemName = getListItemName(i);
            if (!string.IsNullOrEmpty(listItemName))
            {
                ret = poolObjectList.Find(obj => obj.scrollObject.name == listItemName);
                if (ret != null)
                {
                    poolObjectList.Remove(ret);
                }

                if (ret == null)
                {
                    GameObject prefab = null;
                    if (listItemPrefabs.ContainsKey(listItemName))
                    {
                        prefab = listItemPrefabs[listItemName];
                    }
                    else
                    {
                        // Getting prefabs and caching them frame by frame
                        prefab = TransitionSystem.TransitionSystemLoader.load<GameObject>(listItemName);
                        listItemPrefabs[listItemName] = prefab;
                    }

                    if (prefab != null)
                    {
                        ret = new ScrollObjectContainer(Instantiate(prefab));
                        // Naming the instance after its resource name is what lets the pool lookup
                        // above find it again.
                        ret.scrollObject.name = listItemName;

                        RectTransform rt = (RectTransform)ret.scrollObject.transform;
                        // Top-left anchors match the layout, which measures x from the left and y
                        // downward from the top.
                        rt.anchorMin = new Vector2(0, 1);
                        rt.anchorMax = new Vector2(0, 1);
                    }
                }

                // Callers get here only after GetListItemSize returned a nonzero size for i, so a
                // name and a prefab exist at this point.
                ret.id = i;
            }

            return ret;
        }

        /// <summary>
        /// Get sprite size
        /// </summary>
        private Vector2 GetListItemSize(int i)
        {
            // Reads the size from the prefab's RectTransform, not from an instance. A missing
            // name, a failed load or a rect of zero width and height gives Vector2.zero, which
            // every layout loop treats as the end of the list.
            Vector2 ret = Vector2.zero;

            GameObject prefab = null;
            string name = getListItemName(i);
            if (!string.IsNullOrEmpty(name))
            {
                if (listItemPrefabs.ContainsKey(name))
                {
                    prefab = listItemPrefabs[name];
                }
                else
                {
                    // Getting prefabs and caching them frame by frame
                    prefab = TransitionSystem.TransitionSystemLoader.load<GameObject>(name);
                    listItemPrefabs[name] = prefab;
                }

                if (prefab != null)
                {
                    RectTransform rectTran = (RectTransform)prefab.transform;
                    ret.x = rectTran.rect.width;
                    ret.y = rectTran.rect.height;
                }
            }

            return ret;
        }

        /// <summary>
        /// Acquired from row pool
        /// </summary>
        private RowContainer PopRowContainer()
        {
            // Takes a row from rowPool when it holds one, else makes a new one; the caller sets id
            // and fills it.
            RowContainer ret = null;
            if (rowPool.Count > 0)
            {
                ret = rowPool.Pop();
            }
            else
            {
                ret = new RowContainer();
            }

            return ret;
        }

        private void UpdateListItem()
        {
            // Content is injected only while dragging or while moving slower than
            // injectionThresholdSpeed; a fast glide after release sets inhibision instead.
            if (isDrag || scrollVelocity.magnitude < injectionThresholdSpeed)
            {
                // injectionFrameCount grows every frame and resets after each attempt, so with an
                // interval of 5 one item is injected every 5 frames; after a fast glide the count
                // is already large, so the first slow frame injects at once.
                if (injectionFrameCount >= injectionFrameInterval)
                {
                    // Normally content moving up scans rows from the top and content moving down
                    // scans from the bottom; after a fast glide (inhibision) the order is
                    // reversed. Zero velocity keeps the previous order.
                    if (inhibision)
                    {
                        if (scrollVelocity.y > 0)
                        {
                            bottomToTop = true;
                        }
                        else if (scrollVelocity.y < 0)
                        {
                            bottomToTop = false;
                        }
                    }
                    else
                    {
                        if (scrollVelocity.y > 0)
                        {
                            bottomToTop = false;
                        }
                        else if (scrollVelocity.y < 0)
                        {
                            bottomToTop = true;
                        }
                    }

                    // Check from bottom to top
                    if (bottomToTop)
                    {
                        // The first row met that still has an uninjected item gets exactly one
                        // injection.
                        for (var node = scrollRowContainer.Last; node != null; node = node.Previous)
                        {
                            var row = node.Value;

                            var obj = row.GetInjectionObject();
                            if (obj != null)
                            {
                                listItemInjection(obj.id, obj.scrollObject);
                                break;
                            }
                        }
                    }
                    // Check from top to bottom
                    else
                    {
                        for (var node = scrollRowContainer.First; node != null; node = node.Next)
                        {
                            var row = node.Value;

                            var obj = row.GetInjectionObject();
                            if (obj != null)
                            {
                                listItemInjection(obj.id, obj.scrollObject);
                                break;
                            }
                        }
                    }

                    // Reset even when no item was left to inject.
                    injectionFrameCount = 0;
                }
            }
            else
            {
                // Do not process when trying to update the scroll object
                if (!isDrag)
                {
                    // Set only by a fast glide after release; OnInitializePotentialDrag clears it.
                    inhibision = true;
                }
            }

            injectionFrameCount += 1;
        }

        /// <summary>
        /// Calculate the total scroll size or process the acquired range
        /// </summary>
        private void UpdateScrollbar()
        {
            // Measures the remaining rows without building them, continuing from listItemMax. Each
            // pass of the for loop measures one row with the same wrap rule as Start, adds its
            // height to scrollLength and counts it in listRowMax.
            if (!scanned)
            {
                RectTransform tileList = (RectTransform)transform;

                for (int i = 0; i < scanPerFrame; i++)
                {
                    float width = 0;
                    float height = 0;

                    while (true)
                    {
                        Vector2 size = GetListItemSize(listItemMax);
                        if (size == Vector2.zero)
                        {
                            // End of the list: the partial row is counted and scanning stops for
                            // good.
                            scanned = true;

                            scrollLength += height;

                            listRowMax += 1;

                            break;
                        }

                        // 先頭の要素で横幅を超えたらbreak
                        if (width > 0)
                        {
                            if (width + size.x > tileList.rect.width)
                            {
                                // The item that did not fit is left for the next pass, where it
                                // opens a new row.
                                scrollLength += height;

                                listRowMax += 1;

                                break;
                            }
                        }

                        width += size.x;
                        if (height < size.y)
                        {
                            height = size.y;
                        }

                        listItemMax += 1;
                    }
                }

                if (scrollbar != null)
                {
                    // Size is the visible fraction of the content measured so far, e.g. 400
                    // visible with scrollLength 600 gives 0.4; it becomes more accurate as rows
                    // are measured.
                    scrollbar.size = tileList.rect.height / (tileList.rect.height + scrollLength);
                    scrollbar.value = scrollPosition.y / scrollLength;
                }
            }
        }

        /// <summary>
        /// Splits rowbuffer between the leading and trailing sides; e.g. with rowbuffer 200, Middle
        /// gives 100 to each, MoveDirection gives 200 ahead and 0 behind, and CounterMoveDirection
        /// the reverse.
        /// </summary>
        private float GetRowBuffer(MoveDireciton dir, float rowbuffer)
        {
            switch (dir)
            {
                case MoveDireciton.MoveDirection:
                    switch (bufferType)
                    {
                        case BuuferType.MoveDirection:
                            return rowbuffer;

                        case BuuferType.Middle:
                            return rowbuffer * 0.5f;

                        case BuuferType.CounterMoveDirection:
                            return 0;
                    }
                    break;
                case MoveDireciton.CounterMoveDirection:
                    switch (bufferType)
                    {
                        case BuuferType.MoveDirection:
                            return 0;

                        case BuuferType.Middle:
                            return rowbuffer * 0.5f;

                        case BuuferType.CounterMoveDirection:
                            return rowbuffer;
                    }
                    break;
            }

            // Reached only for an enum value outside the listed cases.
            return 0;
        }
    }
}
