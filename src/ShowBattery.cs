/*
 * Shows the battery state and level in the attached Text, polling Battery.GetBattery once a second
 * after a 100 ms delay until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

[RequireComponent (typeof(Text))]
public class ShowBattery : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var text = GetComponent<Text>();
		Observable
			.Timer(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1))
			.TakeUntilDestroy(gameObject)
			.Select(_ => Battery.GetBattery())
			.Subscribe(battery =>
				{
				text.text = string.Format ("State:{0} Level:{1}%" ,battery.BatteryState.ToString() , battery.BatteryLevel);
				});
	}
}
