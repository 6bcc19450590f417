/*
 * Page indicator image that turns red when the snap scroller's horizontal index equals myNunber
 * and white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
public class DeckPager : MonoBehaviour {
	public ScrollRectSnap snap;
	public int myNunber;
	public Image img;

	void Start () {
		// The index is checked once per frame, and the colour is updated only when it changes.
		this.ObserveEveryValueChanged(_ => snap.hIndex)
			.Subscribe(index => {
				if (index == myNunber)
					img.color = Color.red;
				else
					img.color = Color.white;
			});
	}
	
	void Update () {
	
	}
}
