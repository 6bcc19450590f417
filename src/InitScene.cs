/*
 * Runs one-time app setup after the splash screen is gone: records the native screen size, applies
 * the saved quality mode, disables logging, starts analytics and crash reporting, and turns off
 * multi-touch. Start separately waits for any scene fade and then for the sound player to finish
 * initialising.
 */
using Assets;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.CrashLog;

public class InitScene : MonoBehaviour
{
    /// <summary>
    /// Static, so setup happens once per process even if this scene loads again.
    /// </summary>
    static bool isFirstSetup;

    /// <summary>
    /// Fallbacks until FirstSetup stores the real screen size; SetGameQuality reads these, so setup
    /// stores them before applying quality.
    /// </summary>
    public static int DefaultScreenHeight = 1136;
    public static int DefaultScreenWidth = 640;

    private void Awake()
    {
        StartCoroutine(WaitSplashThenSetup());
    }

    private IEnumerator WaitSplashThenSetup()
    {
        while( Application.isShowingSplashScreen )
            yield return null;

        // スプラッシュ消した後に実行される処理
        if(!isFirstSetup)
        {
            isFirstSetup = true;
            FirstSetup();
        }
    }


    void FirstSetup()
    {
        // 画面サイズ取得
        DefaultScreenHeight = Screen.height ;
        DefaultScreenWidth = Screen.width;
        

        // 画面クオリティ設定
        SetGameQuality(PlayerPrefsManager.GameHighQualityMode );

        // logger set
        Debug.logger.logEnabled = false;

        // AppsFlyer
        AppsFlyerHelper.Setup();

        CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", Application.version + BundleVersion.GetBundleVersion(), DeviceIDManager.GetDeviceID());

        Input.multiTouchEnabled = false;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        while (FadeSceneTransition.Instance.IsFading.Value)
            yield return null;

        List<GameObject> instantiateObject = new List<GameObject>
        {

        };

        foreach (var o in instantiateObject)
            Instantiate(o);

        while (!Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<CRISoundPlayer>.Instance.isInit)
            yield return null;

        yield break;
    }

    public static void SetGameQuality(bool isHighQuality)
    {
        if (isHighQuality)
        {
            Screen.SetResolution(DefaultScreenWidth, DefaultScreenHeight, true);
            Application.targetFrameRate = 60;
        }
        else
        {
            // Scales so the height is at most 1024, capped at 1 so smaller screens keep their
            // native size: 640x1136 gives a ratio near 0.90 and about 576x1024.
            var ratio = (float) 1024 / DefaultScreenHeight;
            if (ratio > 1.0f)
                ratio = 1.0f;

            // Despite its name this holds the scaled width, and it is passed as the width
            // argument.
            int height = (int)(DefaultScreenWidth  * ratio);
            int width = (int)(DefaultScreenHeight * ratio);
            Screen.SetResolution(height, width , true);
            Application.targetFrameRate = 30;
        }
    }
}
