/*
 * Feeds a SlideView with five banners built from one prefab, numbering their text and tinting the
 * first three. It slides left automatically five seconds after the last change of the displayed
 * index.
 */
using System;
using LANLEDOR.SlideView;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Revolve.Mypage.Banner
{
	public class ContentsController : MonoBehaviour
	{
		[SerializeField]
		private SlideView slideView;
		[SerializeField]
		private GameObject bannerPrefab;

		void Awake()
		{
			slideView.GetViewPrefab = i =>
			{
				// Indices 0 to 4 get the prefab; null is returned for any other index.
				if (0 <= i && i < 5)
				{
					return bannerPrefab;
				}
				return null;
			};

			slideView.SetViewObject = (index, go) =>
			{
				var image = go.GetComponent<Image>();
				var text = go.GetComponentInChildren<Text>();
				// index + 1 is appended to the prefab's existing text, so index 2 gets 3. Indices
				// 3 and 4 keep the prefab's own color.
				text.text = text.text + (index + 1);
				switch (index)
				{
					case 0:
						image.color = Color.red;
						break;
					case 1:
						image.color = Color.blue;
						break;
					case 2:
						image.color = Color.green;
						break;
				}
			};
			// The timer fires after 5 s and then every 5 s. Any change of DisplayIndex after its
			// initial value completes it, and RepeatUntilDestroy then subscribes again, restarting
			// the 5 s wait until the object is destroyed.
			Observable.Timer(TimeSpan.FromSeconds(5),TimeSpan.FromSeconds(5))
				.TakeUntil(this.ObserveEveryValueChanged(_ => slideView.DisplayIndex).Skip(1))
				.RepeatUntilDestroy(this.gameObject)
				.Subscribe(x => {
						Debug.Log(slideView.DisplayIndex);
						slideView.SlideLeft(true);
					},
					() => Debug.Log("Complete"));

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
