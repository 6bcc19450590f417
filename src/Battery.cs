/*
 * Reads the battery state and level from an Android Java helper class through JNI and returns them
 * in a BatteryData.
 */
using System;
using UnityEngine;

/// <summary>
/// 現在のバッテリー状態を取る
/// </summary>
public static class Battery
{
  public enum BatteryStateEnum
  {
    Full = 2,
    Charging = 1,
    Unplugged = 0,
    Unknown = -1,
  }
  
	public struct BatteryData
  {
	  public BatteryStateEnum BatteryState;
    public int BatteryLevel;
	}

	public static BatteryData GetBattery()
  {
    var data = new BatteryData();
		var battery = new AndroidJavaObject("jp.co.seldalia.battery.lib.GetBattery");
		var batteryState = battery.CallStatic<int>("BatteryState");
		var batteryLevel = battery.CallStatic<int>("BatteryLevel");
    data.BatteryLevel = batteryLevel; 
    // Enum.Parse accepts the number as text: 2 becomes Full, and an unlisted number passes through
    // as an unnamed value.
    data.BatteryState = (BatteryStateEnum)Enum.Parse(typeof(BatteryStateEnum), batteryState.ToString());
    return data;
	}
}
