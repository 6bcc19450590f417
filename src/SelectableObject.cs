/*
 * Turns pointer events into tap and long-tap calls for subclasses to override. While the pointer
 * is down, a per-frame subscription made in Start adds up the held time and fires OnLongTap once
 * after longTapTime, unless a drag has begun. On release, OnTap fires only if the hold was shorter
 * than tapTime with no drag and no long tap; then all state is reset. A drag counts only once the
 * pointer is DragBignRange or more from where it was pressed.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// OnTap Event Fire
/// OnLongTap Event Fire
/// </summary>
public class SelectableObject : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IPointerUpHandler, IPointerDownHandler
{
  /// <summary>
  /// Compared with the distance between press and current pointer positions, e.g. a move of 30
  /// still allows a tap, while 50 or more marks a drag.
  /// </summary>
  public const float DragBignRange = 50f;

  [SerializeField]
  protected float longTapTime = 0.5f;
  [SerializeField]
  protected float tapTime = 0.5f;
  private float timeCounter;
  private bool isDown;
  private bool isLongTapCall;
  private bool isDrag;

  // Use this for initialization
  public void Start()
  {
    // A subclass that declares its own Start hides this one and loses long-tap timing unless it
    // calls it.
    this.UpdateAsObservable().Where(_ => this.isDown)
                             .Subscribe(
                               _ =>
                               {
                                 this.timeCounter += Time.deltaTime;

                                 if (this.timeCounter >= this.longTapTime && !isLongTapCall && !this.isDrag)
                                 {
                                   this.isLongTapCall = true;
                                   // Resetting the counter makes the following release see a small
                                   // time, but isLongTapCall still blocks OnTap for that press.
                                   this.timeCounter = 0;
                                   OnLongTap();
                                   Debug.Log("LongTap");
                                 }
                               }
                             );
  }

  /// <summary>
  /// ロングタップ時に呼び出されます
  /// </summary>
  public virtual void OnLongTap()
  {
  }

  /// <summary>
  /// タップ時に呼ばれます
  /// </summary>
  public virtual void OnTap()
  {
  }

  public virtual void OnPointerDown(PointerEventData eventData)
  {
    this.isDown = true;
    this.timeCounter = 0;
  }

  public virtual void OnPointerUp(PointerEventData eventData)
  {
    this.isDown = false;
    // With both times at 0.5, a 0.3 s press without drag taps; a 0.6 s press has already
    // long-tapped and does not.
    if (this.timeCounter < tapTime && !this.isDrag && !this.isLongTapCall)
    {
      OnTap();
    }
    this.timeCounter = 0;
    this.isLongTapCall = false;
    this.isDrag       = false;
  }

  public virtual void OnBeginDrag(PointerEventData eventData)
  {
  }

  public virtual void OnDrag(PointerEventData eventData)
  {
    if (DragBignRange <= (eventData.pressPosition - eventData.position).magnitude)
    {
      this.isDrag = true;
    }
  }

  public virtual void OnEndDrag(PointerEventData eventData)
  {
  }

  public virtual void OnInitializePotentialDrag(PointerEventData eventData)
  {
  }
}
