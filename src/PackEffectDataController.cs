/*
 * Plays the pack-opening spark effect: it instantiates the silver or gold effect prefab, turns the
 * SPFX clip events into an observable, and reacts to the "tap_flash" and "lottery" events that the
 * effect raises. A tap_flash event arms a flash trigger, which TapArea fires later. Each lottery
 * event fires the trigger for the next group of five cards, picked by how many cards in that group
 * have RarityId above 2. After the last group, the next lottery event fades the effect out and
 * opens the pack result window two seconds later, while SE_43 is kept in step with whether a flash
 * is armed.
 */
using Assets;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using SPFX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using LANLEDOR;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class PackEffectDataController : MonoBehaviour
{
	/// <summary>
	/// KickTrigger receives these members cast to int, so their order matters: None is 0, Start is
	/// 1, FrontFade is 13 and BackFade is 14.
	/// </summary>
	private enum SparkTriggerNames
	{
		None,
		Start,
		FlashNormal,
		FlashGold,
		FlashRainbow,
		LotteryG0,
		LotteryG1,
		LotteryG2,
		LotteryG2a,
		LotteryG3,
		LotteryG3a,
		LotteryG4,
		LotteryG5,
		FrontFade,
		BackFade
	}

	[SerializeField]
	private GameObject GachaGoldEffectObject;

	[SerializeField]
	private GameObject GachaSilverEffectObject;

	private GameObject GachaEffect;

	private SPFXInstance GachaEffectInstance;

	private IObservable<CLIPEVENTDATA> _sparkEventAsObservable;

	private SparkTriggerNames NextTrigger;

	/// <summary>
	/// Index of the next LotteryGoldCounts entry to arm; it advances when a group's subscription is
	/// made, not when that group's event arrives.
	/// </summary>
	private int LotteryNowCount;

	/// <summary>
	/// One entry per full group of five cards, holding how many cards in that group have RarityId
	/// above 2.
	/// </summary>
	private List<int> LotteryGoldCounts = new List<int>();

	private bool IsStarted;

	private CriAtomExPlayback PackStartWaitSE;

	/// <summary>
	/// Each read wraps the same event source in a new Publish().RefCount().
	/// </summary>
	public IObservable<CLIPEVENTDATA> SparkEventAsObservable => _sparkEventAsObservable.Publish().RefCount();

	private void Awake()
	{
		// The handler is added to the static SPFXSystem.ClipEventEventCallback when a subscription
		// starts and removed when it is disposed, so each First() subscription below detaches
		// itself after its one matching event.
		_sparkEventAsObservable = Observable.FromEvent<SPFXSystem.ClipEventEvent, CLIPEVENTDATA>((Action<CLIPEVENTDATA> h) => new SPFXSystem.ClipEventEvent(h.Invoke), delegate(SPFXSystem.ClipEventEvent h)
		{
			SPFXSystem.ClipEventEventCallback += h;
		}, delegate(SPFXSystem.ClipEventEvent h)
		{
			SPFXSystem.ClipEventEventCallback -= h;
		});
		// The silver prefab is used for FreeBox and for the default PackType value; every other
		// type gets the gold prefab.
		if (SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == PackResultDataContainer.PackType.FreeBox || SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == default(PackResultDataContainer.PackType))
		{
			GachaEffect = UnityEngine.Object.Instantiate(GachaSilverEffectObject);
		}
		else
		{
			GachaEffect = UnityEngine.Object.Instantiate(GachaGoldEffectObject);
		}
		GachaEffectInstance = GachaEffect.GetComponent<SPFXInstance>();
	}

	private void Start()
	{
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_50);
		int num = 0;
		List<CardModel> list = (from x in SingletonMonoBehaviour<PackResultDataContainer>.Instance.GetCards
			select CardModel.GetCardModel(x)).ToList();
		// Example: with ten cards where cards 2 and 4 have RarityId 3 and the rest are lower, the
		// list becomes [2, 0]; cards after the last full group of five add no entry.
		foreach (var entry in list.Select((CardModel v, int i) => new { v, i }))
		{
			if (entry.v.ModelData.RarityId > 2)
			{
				num++;
			}
			if ((entry.i + 1) % 5 == 0)
			{
				LotteryGoldCounts.Add(num);
				num = 0;
			}
		}
		// Only the first tap_flash event is handled; it arms a flash trigger chosen from
		// EffectType, and TapArea fires it.
		SparkEventAsObservable.Where((CLIPEVENTDATA x) => x.StrParam1 == "tap_flash").First().Subscribe(_ =>
		{
			Debug.Log("tap_flash!");
			if (SingletonMonoBehaviour<PackResultDataContainer>.Instance.EffectType == PackResultDataContainer.EffectTypes.GoldEffect)
			{
				NextTrigger = SparkTriggerNames.FlashGold;
			}
			else if (SingletonMonoBehaviour<PackResultDataContainer>.Instance.EffectType == PackResultDataContainer.EffectTypes.RainbowEffect)
			{
				NextTrigger = SparkTriggerNames.FlashRainbow;
			}
			else
			{
				NextTrigger = SparkTriggerNames.FlashNormal;
			}
		});
		PackStartWaitSE = SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_43);
		// Each frame, SE_43 is stopped when its status is 2 and nothing is armed, and it is played
		// again when its status is 3 and a trigger is armed.
		this.UpdateAsObservable().Subscribe(_ =>
		{
			if (PackStartWaitSE.status == (CriAtomExPlayback.Status)2 && NextTrigger == SparkTriggerNames.None)
			{
				PackStartWaitSE.Stop();
			}
			else if (PackStartWaitSE.status == (CriAtomExPlayback.Status)3 && NextTrigger != SparkTriggerNames.None)
			{
				PackStartWaitSE = SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_43);
			}
		});
		SetLotteryCallback();
		// 1 is SparkTriggerNames.Start; the first lottery subscription is already in place before
		// the effect begins.
		GachaEffectInstance.KickTrigger(1);
	}

	public void SetLotteryCallback()
	{
		// Once every group has been handled, the next lottery event ends the sequence instead of
		// arming another group.
		if (LotteryNowCount >= LotteryGoldCounts.Count)
		{
			SparkEventAsObservable.Where((CLIPEVENTDATA x) => x.StrParam1 == "lottery").First().Subscribe(_ =>
			{
				// 13 and 14 are FrontFade and BackFade.
				GachaEffectInstance.KickTrigger(13);
				GachaEffectInstance.KickTrigger(14);
				StartCoroutine(NextScene());
			});
		}
		else
		{
			int num = LotteryGoldCounts[LotteryNowCount];
			SparkTriggerNames trigger = SparkTriggerNames.None;
			// A count outside 0 to 5 leaves trigger as None.
			switch (num)
			{
			case 0:
				trigger = SparkTriggerNames.LotteryG0;
				break;
			case 1:
				trigger = SparkTriggerNames.LotteryG1;
				break;
			case 2:
				// Two or three gold cards choose between two variants with even odds, since
				// Random.Range(0, 2) returns 0 or 1.
				trigger = ((UnityEngine.Random.Range(0, 2) != 0) ? SparkTriggerNames.LotteryG2a : SparkTriggerNames.LotteryG2);
				break;
			case 3:
				trigger = ((UnityEngine.Random.Range(0, 2) != 0) ? SparkTriggerNames.LotteryG3a : SparkTriggerNames.LotteryG3);
				break;
			case 4:
				trigger = SparkTriggerNames.LotteryG4;
				break;
			case 5:
				trigger = SparkTriggerNames.LotteryG5;
				break;
			}
			SparkEventAsObservable.Where((CLIPEVENTDATA x) => x.StrParam1 == "lottery").First().Subscribe(_ =>
			{
				if (trigger == SparkTriggerNames.LotteryG0)
				{
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_34);
				}
				else
				{
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_35);
				}
				GachaEffectInstance.KickTrigger((int)trigger);
				// The next group's subscription is made one frame after this event is handled,
				// through WaitSetLotteryCallback.
				StartCoroutine(WaitSetLotteryCallback());
			});
			LotteryNowCount++;
		}
	}

	private IEnumerator WaitSetLotteryCallback()
	{
		yield return null;
		SetLotteryCallback();
	}

	private IEnumerator NextScene()
	{
		yield return new WaitForSeconds(2f);
		// The effect was instantiated without a parent, so it is destroyed here before the result
		// window opens.
		UnityEngine.Object.Destroy(GachaEffect);
		gameObject.GetComponent<Window>().asyncOpenWindow("PackResultWindow");
	}

	public void TapArea()
	{
		// NextTrigger is set only by the tap_flash handler, so taps before that event, or after
		// the armed trigger has fired, do nothing.
		if (NextTrigger != SparkTriggerNames.None)
		{
			SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_51);
			if (SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == PackResultDataContainer.PackType.FreeBox || SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == PackResultDataContainer.PackType.ShareBox)
			{
				// FreeBox and ShareBox packs also start BGM_11.
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(CRISoundPlayer.BgmTypeEnum.BGM_11, false);
			}
			switch (NextTrigger)
			{
			case SparkTriggerNames.FlashNormal:
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_34);
				break;
			case SparkTriggerNames.FlashGold:
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_35);
				break;
			case SparkTriggerNames.FlashRainbow:
				SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_36);
				break;
			}
			GachaEffectInstance.KickTrigger((int)NextTrigger);
			// Clearing the trigger makes the per-frame check in Start treat nothing as armed
			// again.
			NextTrigger = SparkTriggerNames.None;
		}
	}
}
