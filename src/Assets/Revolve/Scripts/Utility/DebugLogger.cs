/*
 * Builds a plain-text bug report from device details, stored player preference values and captured
 * log entries, and exposes Unity's log message event as an observable of LogCallback records. The
 * class is a singleton component whose OnAwake destroys its own game object. The report sections
 * are concatenated in a fixed order.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using LogType = UnityEngine.LogType;
using Application = UnityEngine.Application;
using SystemInfo = UnityEngine.SystemInfo;
using PlayerPrefsManager = Revolve.Utility.PlayerPrefsManager;

namespace Assets.Revolve.Scripts.Utility
{
  public class DebugLogger : global::Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<DebugLogger>
  {
    /// <summary>
    /// One log message as Unity delivers it: the text, the stack trace and the severity.
    /// </summary>
    public class LogCallback
    {
      public string Condition;
      public string StackTrace;
      public LogType LogType;
    }
    
    /// <summary>
    /// Entries printed under the Logs section of the report; Clear empties the list and IsLog tells
    /// whether it holds any.
    /// </summary>
    private List<LogCallback> loggerList = new List<LogCallback>();

    public static IObservable<LogCallback> LogCallbackAsObservable()
    {
      // FromEvent turns each subscriber's handler into an Application.LogCallback delegate that
      // wraps the three arguments in a new LogCallback. Subscribing adds that delegate to
      // logMessageReceived, and disposing removes it.
      return Observable.FromEvent<Application.LogCallback, LogCallback>(
            h => (condition, stackTrace, type) 
              => h(new LogCallback(){Condition=condition, StackTrace=stackTrace, LogType=type}),
            h => Application.logMessageReceived += h,
            h => Application.logMessageReceived -= h
            );
    }

    protected override void OnAwake()
    {
      Destroy(gameObject);
    }

    public void Clear()
    {
      this.loggerList.Clear();
    }

    public bool IsLog
    {
      get
      {
        return this.loggerList.Count > 0;
      }
    }

    /// <summary>
    /// 端末から取れる情報を含めデバッグ出力する。
    /// </summary>
    public string GetLogMessages()
    {
      var message = string.Empty;
      message += "Bug Report\n\n";
      // Local time, formatted with a Japanese year-month-day pattern.
      message += string.Format("Date:{0}\n", DateTime.Now.ToString("yyyy年MM月dd日 HH時mm分ss秒"));
      message += string.Format("Product:{0}\n", Application.productName);
      message += string.Format("OperatingSystem:{0}\n", SystemInfo.operatingSystem);
      message += string.Format("Device:{0}\n", "Android");
      // The SDK level comes from the Java static field android.os.Build.VERSION.SDK_INT through
      // JNI.
      var buildVersion = new AndroidJavaClass("android.os.Build$VERSION");
      var sdkInt = buildVersion.GetStatic<int>("SDK_INT");
      message += string.Format("SystemVersion:{0}\n", sdkInt);
      message += string.Format("DeviceUniqueIdentifier:{0}\n", SystemInfo.deviceUniqueIdentifier);
      message += string.Format("DeviceModel:{0}\n", SystemInfo.deviceModel);
      message += string.Format("DeviceName:{0}\n", SystemInfo.deviceName);
      message += string.Format("GraphicsDeviceName:{0}\n", SystemInfo.graphicsDeviceName);
      message += string.Format("GraphicsDeviceVendor:{0}\n", SystemInfo.graphicsDeviceVendor);
      message += string.Format("ProcessorType:{0}\n", SystemInfo.processorType);
      message += string.Format("GraphicsMemorySize:{0}\n", SystemInfo.graphicsMemorySize);
      message += string.Format("SystemMemorySize:{0}\n", SystemInfo.systemMemorySize);
      message += "\n";
      message += "-- PlayerPrefs Data --\n";
      // Each stored value is read through PlayerPrefsManager and printed as it is.
      message += string.Format("LoginId:{0}\n", PlayerPrefsManager.LoginId);
      message += string.Format("PassCode:{0}\n", PlayerPrefsManager.PassCode);
      message += string.Format("PlayerId:{0}\n", PlayerPrefsManager.PlayerId);
      message += string.Format("TransferCode:{0}\n", PlayerPrefsManager.TransferCode);
      message += string.Format("InfoLastReadDate:{0}\n", PlayerPrefsManager.InfoLastReadDate);
      message += string.Format("CurrentDeckId:{0}\n", PlayerPrefsManager.CurrentDeckId);
      message += string.Format("CardSortOption:{0}\n", PlayerPrefsManager.CardSortOption);
      message += string.Format("BgmVolume:{0}\n", PlayerPrefsManager.BgmVolume);
      message += string.Format("SeVolume:{0}\n", PlayerPrefsManager.SeVolume);
      message += string.Format("VoiceVolume:{0}\n", PlayerPrefsManager.VoiceVolume);
      message += "\n";

      message += "-- Logs --\n";
      foreach (var log in this.loggerList)
      {
        // Each entry becomes one line such as [Error] message; stack traces are left out.
        message += string.Format("[{0}] {1}\n", log.LogType.ToString(), log.Condition);
      }

      return message;
    }
  }
}
