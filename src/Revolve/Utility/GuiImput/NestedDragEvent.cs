/*
 * Relays drag and pointer-exit events from an object carrying NestedDragEvent up to the components
 * on its ancestors that handle the same event, so a nested child does not swallow input meant for
 * an enclosing handler. Each handler logs three lines, then passes the unchanged eventData to
 * FindInterface.DoParentEventSystemHandler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Revolve.Utility.GuiImput
{
	public static class FindInterface{
		/// <summary>
		/// Starts at the direct parent and climbs to the root, so components on self are skipped.
		/// It calls action for every matching component on every ancestor, not just the nearest
		/// one, and does nothing when there is no parent.
		/// </summary>
		public static void DoParentEventSystemHandler<T>(this UnityEngine.Transform self, Action<T> action) where T : IEventSystemHandler{
			for (UnityEngine.Transform parent = self.transform.parent; parent != null; parent = parent.parent) {
				foreach (Component component in parent.GetComponents<Component>()){
					if(component is T){
						// Casting through object lets the compiler accept the conversion from
						// Component to the type parameter.
						action((T)(object)component);
					}
				}
			}
		}
	}

	public class NestedDragEvent : UnityEngine.MonoBehaviour, 
		IBeginDragHandler,
		IDragHandler,
		IEndDragHandler,
		IInitializePotentialDragHandler,
		IPointerExitHandler
	{
		public void OnBeginDrag (PointerEventData eventData){
			UnityEngine.Debug.Log ("NestedDragEvent");
			UnityEngine.Debug.Log (this.gameObject);
			UnityEngine.Debug.Log ("OnBeginDrag");
			// If an ancestor also carries NestedDragEvent, it forwards again from its own
			// position, so handlers above it receive the event once for each forwarder below them.
			this.transform.DoParentEventSystemHandler<IBeginDragHandler>((parent)=>{
				parent.OnBeginDrag(eventData);;
			});
		}
		public void OnDrag (PointerEventData eventData)
		{
			UnityEngine.Debug.Log ("NestedDragEvent");
			UnityEngine.Debug.Log (this.gameObject);
			UnityEngine.Debug.Log ("OnDrag");
			this.transform.DoParentEventSystemHandler<IDragHandler>((parent)=>{
				parent.OnDrag(eventData);;
			});
		}

		public void OnEndDrag(PointerEventData eventData){
			UnityEngine.Debug.Log ("NestedDragEvent");
			UnityEngine.Debug.Log (this.gameObject);
			UnityEngine.Debug.Log ("OnEndDrag");
			this.transform.DoParentEventSystemHandler<IEndDragHandler>((parent)=>{
				parent.OnEndDrag(eventData);;
			});
		}
		public void OnInitializePotentialDrag(PointerEventData eventData){
			UnityEngine.Debug.Log ("NestedDragEvent");
			UnityEngine.Debug.Log (this.gameObject);
			UnityEngine.Debug.Log ("OnInitializePotentialDrag");
			this.transform.DoParentEventSystemHandler<IInitializePotentialDragHandler>((parent)=>{
				parent.OnInitializePotentialDrag(eventData);;
			});
		}

		public void OnPointerExit(PointerEventData eventData){
			UnityEngine.Debug.Log ("NestedDragEvent");
			UnityEngine.Debug.Log (this.gameObject);
			UnityEngine.Debug.Log ("OnPointerExit");
			this.transform.DoParentEventSystemHandler<IPointerExitHandler>((parent)=>{
				parent.OnPointerExit(eventData);;
			});
		}
	}
}
