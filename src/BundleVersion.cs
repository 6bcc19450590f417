using UnityEngine;

public class BundleVersion
{
	public static string GetBundleVersion()
  {
    // Returned as "0" where there is no Android Java side to ask.
    var bundleVersion = "0";
    Debug.Log(bundleVersion);
#if UNITY_ANDROID && !UNITY_EDITOR
    // Each using disposes its Java proxy, releasing the JNI references in reverse order.
    using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
      {
        using (var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
        {
          using (var packageManager = context.Call<AndroidJavaObject>("getPackageManager"))
          {
            using (var packageManagerClass = new AndroidJavaClass("android.content.pm.PackageManager"))
            {
              var packageName = context.Call<string>("getPackageName");
              // The flag value is read from the Java constant rather than written as a literal.
              var getActivities = packageManagerClass.GetStatic<int>("GET_ACTIVITIES");
              using (var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, getActivities))
              {
                // Returns the integer versionCode, not the versionName string.
                bundleVersion = packageInfo.Get<int>("versionCode").ToString();
              }
            }
          }
        }
      }
    }
#endif
    return bundleVersion;
  }
}
