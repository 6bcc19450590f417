/*
 * A singleton that shows card-effect entries as a stack of at most ShowLogCount on-screen views.
 * Entries arrive through AddLog, either directly or from "PlayCard" events raised by UIController.
 * They wait in the LogDatas queue until PopLog finds a free slot. Each view calls Remove when its
 * time is up, and the change in count restacks the views still shown and pulls the next queued
 * entry.
 */
using Revolve.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class BattleCardLog : Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<BattleCardLog>
{
	private const float Size_W = 330.0f;
	private const float Size_H = 170.0f;
	private const float ShowTime = 2.5f;
	[SerializeField]
	private int ShowLogCount = 4;
	[SerializeField]
	private GameObject logPrefab;
	[SerializeField]
	private Sprite IconAnima;
	[SerializeField]
	private Sprite IconGimmick;
	private ReactiveCollection<BattleCardLogView> Logs = new ReactiveCollection<BattleCardLogView>();
	private Queue<LogData> LogDatas = new Queue<LogData>();

	public void AddLog(LogData log)
	{
		LogDatas.Enqueue(log);
		PopLog();
	}

	void Start()
	{
		this.logPrefab.SetActive(false);
		// Passing true also reports the current count right away. Every later add or remove then
		// restacks the views and fills any free slot.
		this.Logs.ObserveCountChanged(true).Subscribe(_ =>
		{
			Sort();
			PopLog();
		});
		var uiController = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
		uiController.PlayProcessAsObservable.Where(x => x.Key == "PlayCard").TakeUntilDestroy(gameObject).Subscribe(x => { PlayCard(x.Jco); }).AddTo(this);
	}

	private void PlayCard(Core.Command.Communication.JSONCommunicateObject jco)
	{
		var key = jco.GetValue("Key");
		var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);
		var stateId = card.GetValue("CardState").ValueToString();
		var name = card.GetValue("Name");
		// Only the "Gimmick" card state reads the Gimmick fields. Every other state reads the
		// Anima fields.
		switch (stateId)
		{
			case "Gimmick":
				var gimmick = card.GetValue("Gimmick");
				// A card with no effect text adds no entry.
				if (gimmick == null || string.IsNullOrEmpty(gimmick.ValueToString())) return;
				var timing_g = card.GetValue("TimingG");
				var desc_g = card.GetValue("DescG");
				AddLog(new LogData
				{
					CardName = name.ValueToString(),
					LogText = $"{timing_g}\n{desc_g}",
					IconEnum = LogIconEnum.Gimmick
				});
				break;
			default:
				var anima = card.GetValue("Anima");
				if (anima == null || string.IsNullOrEmpty(anima.ValueToString())) return;
				var timing_a = card.GetValue("TimingA");
				var desc_a = card.GetValue("DescA");
				AddLog(new LogData
				{
					CardName = name.ValueToString(),
					LogText = $"{timing_a}\n{desc_a}",
					IconEnum = LogIconEnum.Anima
				});
				break;
		}
	}

	void PopLog()
	{
		// Calls itself until the slots are full or the queue is empty. With 4 slots, 3 shown and 2
		// queued, one entry is shown and one keeps waiting.
		if (Logs.Count < this.ShowLogCount && LogDatas.Count > 0)
		{
			ShowLog(LogDatas.Dequeue());
			PopLog();
		}
	}

	private void ShowLog(LogData log)
	{
		// The total height of the views already shown becomes the new view's y, placing it after
		// the last one.
		var aryset = Sort();
		var go = GameObject.Instantiate<GameObject>(logPrefab);
		go.transform.SetParent(this.transform, false);
		go.SetActive(true);
		var logView = go.GetComponent<BattleCardLogView>();
		Sprite icon = null;
		switch (log.IconEnum)
		{
			case LogIconEnum.Anima:
				icon = IconAnima;
				break;
			case LogIconEnum.Gimmick:
				icon = IconGimmick;
				break;
		}
		logView.Show(log.CardName, log.LogText, icon, aryset, ShowTime);
		// Adding the view fires the count subscription, which restacks the views and may pop
		// another entry.
		this.Logs.Add(logView);
	}

	public void Remove(BattleCardLogView child)
	{
		this.Logs.Remove(child);
	}

	public void Clear()
	{
		this.Logs.Clear();
		this.LogDatas.Clear();
	}

	//時間差でログが終了するため、
	float Sort()
	{
		// Views are laid out one after another by height: two 170-high views sit at 0 and 170, and
		// the method returns 340.
		float y = 0;
		foreach (var log in this.Logs)
		{
			log.MoveY(y, 0.3f);
			y += log.RectT.sizeDelta.y;
		}
		return y;
	}

	public struct LogData
	{
		public string CardName;
		public string LogText;
		public LogIconEnum IconEnum;
	}

	public enum LogIconEnum
	{
		None,
		Anima,
		Gimmick
	}
}
