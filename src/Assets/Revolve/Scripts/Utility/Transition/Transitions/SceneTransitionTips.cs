/*
 * Shows loading tips as the wait screen. The object stays hidden until WaitStart, which loads
 * every tip model, shuffles the list and then shows a different tip every 10 seconds. WaitEnd
 * destroys the whole object. UpdateProgress only tells the controller at once that progress
 * display is finished, because this screen has no progress bar.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.Utility;
using System;
using Revolve.Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	public class SceneTransitionTips : MonoBehaviour,SceneTransitionWaitInterface
	{
		[SerializeField]
		private Text title;

		[SerializeField]
		private Text description;

		private List<MasterTipsModel> tipsList;

		/// <summary>
		/// The index is never reset, so it carries across rotations and wraps back to 0 when it
		/// reaches the end of the list.
		/// </summary>
		private int nowTipsIndex = 0;

		public Image Image => _image;

		[SerializeField]
		Image _image;

		private float lastvalue;

		public void Start()
		{
			gameObject.SetActive(false);
		}

		void SetTipsIndex(int index)
		{
			title.text = tipsList[index].ModelData.Title;
			description.text = tipsList[index].ModelData.Description;
		}

		public virtual void UpdateProgress(float value)
		{
			// With no progress to animate, progress counts as displayed as soon as it arrives.
			FadeSceneTransition.Instance.UpdateProgressEnd();

		}

	

		public void WaitStart()
		{
			gameObject.SetActive(true);
			tipsList = MasterTipsModel.GetAllModel();

			// Sorting by a fresh Guid for each element gives a random order on each WaitStart.
			tipsList = tipsList.ToArray().OrderBy(_ => Guid.NewGuid()).ToList();

			SetTipsIndex(nowTipsIndex);
			// TakeUntilDisable ends the timer when the object is disabled or destroyed, so the
			// rotation does not outlive the screen.
			Observable.Interval(TimeSpan.FromSeconds(10f)).TakeUntilDisable(this).Subscribe(_ =>
			{
			
				nowTipsIndex++;
				if (tipsList.Count <= nowTipsIndex) { nowTipsIndex = 0; }
				SetTipsIndex(nowTipsIndex);
			});
		}

		public void WaitEnd()
		{
			Destroy(gameObject);
		}
	}
}
