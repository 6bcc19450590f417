/*
 * Sets up the multiplayer top screen: it shows the current rank-match period or a waiting message,
 * then starts three coroutines together. One waits for the rank-match pop-down to finish before
 * loading the ranking icon prefab. The other two play the room-match bar and title intro
 * animations after a shared delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using LANLEDOR.List;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MultiTopDataController : MonoBehaviour {
	[SerializeField] private GameObject RankMatchDown;
	private PopDownController RankMatchPopDown;
	[SerializeField] private PrefabLoader RankingIconPrefab;
	[SerializeField] private Text RankMatchPeriod;
	[SerializeField] private GameObject RoomMatchBar;
	[SerializeField] private GameObject RoomMatchTitle;

	/// <summary>
	/// Delay before both intro animations, and their duration, in seconds.
	/// </summary>
	private float WaitSeconds = 0.8f;
	private float MoveSeconds = 0.4f;

	void Start() {
		var model = MasterRankMatchScheduleModel.GetCurrentModel();
		// With no current schedule, the period text asks the player to wait for the next event and
		// the rank-match button is made non-interactive. Otherwise the first entry's start and end
		// are shown as MM/dd HH:mm ~ MM/dd HH:mm.
		if (model.Count <= 0)
		{
			RankMatchPeriod.text = "次回開催をお待ちください。";
			RankMatchDown.GetComponent<Button>().interactable = false;
		}
		else
		{
			var start = model[0].StartAtDateTime;
			var end = model[0].EndAtDateTime;
			RankMatchPeriod.text = string.Format("{0:00}/{1:00} {2:00}:{3:00}", start.Month, start.Day, start.Hour, start.Minute)
			                       + " ~ " +  
			                       string.Format("{0:00}/{1:00} {2:00}:{3:00}", end.Month, end.Day, end.Hour, end.Minute);
		}
		// Fetched before the coroutines start, since RankingIconStart polls it from its first
		// frame.
		RankMatchPopDown = RankMatchDown.GetComponent<PopDownController>();
		StartCoroutine(RankingIconStart());
		StartCoroutine(PlayAnimationBar());
		StartCoroutine(PlayAnimationTitle());
	}

	IEnumerator RankingIconStart()
	{
		while (!RankMatchPopDown.IsFinish)
		{
			yield return null;
		}
		RankingIconPrefab.PrefabLoad();
	}

	IEnumerator PlayAnimationBar()
	{
		var rect = RoomMatchBar.GetComponent<RectTransform>();
		// Width shrinks linearly from 1280 to 640 as 640 * (2 - t); halfway, t = 0.5 gives 960.
		// The loop ends before t reaches 1, so the last line sets exactly 640.
		rect.sizeDelta = new Vector2(1280,40);
		yield return new WaitForSeconds(WaitSeconds);
		var time = 0f;
		while (time < MoveSeconds)
		{
			var t = time / MoveSeconds;
			rect.sizeDelta = new Vector2(640 * (2f-t),40);
			time += Time.deltaTime;
			yield return null;
		}
		rect.sizeDelta = new Vector2(640,40);
	}
	
	IEnumerator PlayAnimationTitle()
	{
		// The title stays invisible at zero scale during the wait.
		RoomMatchTitle.transform.localScale = Vector3.zero;
		yield return new WaitForSeconds(WaitSeconds);
		var time = 0f;
		while (time < MoveSeconds)
		{
			var t = time / MoveSeconds;
			// X scale falls from 2 to 1 while Y grows from 0 to 1; at t = 0.25 the scale is (1.75,
			// 0.25, 1).
			RoomMatchTitle.transform.localScale = new Vector3(1f+(1f-t), t, 1f);;
			time += Time.deltaTime;
			yield return null;
		}
		RoomMatchTitle.transform.localScale = Vector3.one;
	}
}
