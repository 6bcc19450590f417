using UnityEngine;
using Revolve.Utility.MonoBehaviour;
using System.Collections;

/// <summary>
/// 広告用のIDを管理する
/// </summary>
public class AdIDManager : SingletonMonoBehaviour<AdIDManager> {
    /// <summary>
    /// Advertising ID or IDFA
    /// </summary>
    private static string _adID = string.Empty;

    /// <summary>
    /// Advertising ID or IDFA
    /// </summary>
    public static string AdID
    {
        get
        {
            return _adID;
        }
    }

    /// <summary>
    /// 処理は終わったか
    /// </summary>
    public static bool IsProcessFinished
    {
        get;
        private set;
    }

    /// <summary>
    /// DontDestroyOnLoad
    /// </summary>
    protected override void OnStart()
    {
        KeepDestory();

        // Reset before the request, so waiters block until either the callback arrives or the
        // request fails to send.
        IsProcessFinished = false;
        bool isSendedReqest = Application.RequestAdvertisingIdentifierAsync(adIDCallback);

        // 送信失敗
        if (!isSendedReqest)
        {
            // No callback will come, so the flag is set here to keep WaitForAdID_IE from waiting
            // forever.
            IsProcessFinished = true;
        }
    }

    /// <summary>
    /// 結果が返ってきたらハンドルする
    /// </summary>
    /// <param name="advertisingId"></param>
    /// <param name="trackingEnabled"></param>
    /// <param name="errorMsg"></param>
    public void adIDCallback(string advertisingId, bool trackingEnabled, string errorMsg)
    {
        // 成功したケース
        if (!string.IsNullOrEmpty(advertisingId))
        {
            // A null or empty ID leaves the previous value in place, initially string.Empty, and
            // only logs the error.
            _adID = advertisingId;
        }
        else
        {
            Debug.LogWarning(errorMsg);
        }

        // Set in both outcomes, so waiters always resume.
        IsProcessFinished = true;
    }

    /// <summary>
    /// 処理が終わったらやってくる
    /// </summary>
    /// <returns></returns>
    public static IEnumerator WaitForAdID_IE()
    {
        Debug.Log("Wait for adID...");

        // 処理が終わるまで待つ
        while (!IsProcessFinished)
        {
            // Polls once per frame, with no timeout.
            yield return null;
        }

        Debug.Log("AdID process finished");
    }
}
