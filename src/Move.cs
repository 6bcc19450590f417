/*
 * Lets the parent DebugCardContent be dragged vertically and reorders this object's parent among
 * its siblings by position. On enable, existing UniRx drag triggers on this GameObject are reused
 * or added, and subscribed to. The subscriptions go into a CompositeDisposable that OnDisable
 * disposes, so each enable subscribes afresh. Begin drag sets IsDrag; end drag clears it and calls
 * OnDragEnd.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class Move : MonoBehaviour {
  // 購読の Dispose(Component が無効になる時に呼ぶ) 用
  private CompositeDisposable multiDisposable;

  private void OnDisable() {
    if (multiDisposable != null) {
      multiDisposable.Dispose();
      multiDisposable = null;
    }
  }

  private void OnEnable() {
    if(multiDisposable == null) {
      multiDisposable = new CompositeDisposable();
    }

    var drag = GetComponent<ObservableDragTrigger>() ? GetComponent<ObservableDragTrigger>() : gameObject.AddComponent<ObservableDragTrigger>();
    var beginDrag = GetComponent<ObservableBeginDragTrigger>() ? GetComponent<ObservableBeginDragTrigger>() : gameObject.AddComponent<ObservableBeginDragTrigger>();
    var endDrag = GetComponent<ObservableEndDragTrigger>() ? GetComponent<ObservableEndDragTrigger>() : gameObject.AddComponent<ObservableEndDragTrigger>();
    var dcc = this.transform.GetComponentInParent<DebugCardContent>();

    multiDisposable.Add(beginDrag.OnBeginDragAsObservable().Subscribe(x => {
      dcc.IsDrag = true;
    }));
    
    multiDisposable.Add(drag.OnDragAsObservable().Subscribe(x => {
      var position = x.position;
      // The pointer is shifted up by a quarter of the content height before conversion. Only the
      // world Y is taken from it, so X and Z keep their values.
      position.y += dcc.rectTransform.sizeDelta.y/4;
      var pos = dcc.transform.position;
      pos.y = dcc.camera.ScreenToWorldPoint(position).y;
      dcc.transform.position = pos;

      // The sibling index is the content's downward offset in steps of 70 units, rounded. For
      // example, anchored Y -150 gives 2.14, which rounds to 2. A negative result leaves the order
      // unchanged.
      var order_index = Mathf.RoundToInt(- dcc.rectTransform.anchoredPosition.y / 70);
      if(order_index >= 0) {
        this.transform.parent.SetSiblingIndex(order_index);
      }
    }));

    multiDisposable.Add(endDrag.OnEndDragAsObservable().Subscribe(x => {
      dcc.IsDrag = false;
        dcc.OnDragEnd();
    }));
  }
}
