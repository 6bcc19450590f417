/*
 * Builds a per-device identifier from the advertising ID from AdIDManager, or from
 * SystemInfo.deviceUniqueIdentifier when that is empty. It hashes the ASCII bytes with MD5 and
 * Base64-encodes the 16-byte digest into a 24-character string. A call made before AdIDManager's
 * request finishes hashes the fallback value instead.
 */
using UnityEngine;
using System;

/// <summary>
/// 異なる端末の同時ログインを防ぐ、端末ユニークのID
/// </summary>
public static class DeviceIDManager
{
    /// <summary>
    /// 固有のIDを取得するための関数
    /// </summary>
    /// <returns>固有のID</returns>
    public static string GetDeviceID()
    {
        string deviceID = string.Empty;
        string androidID = ReturnAndroidID();
        Debug.Log("DEVICE ID : " + androidID);

        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] hashsrc = System.Text.Encoding.ASCII.GetBytes(androidID);
            byte[] md5Result = md5.ComputeHash(hashsrc);
            deviceID = Convert.ToBase64String(md5Result);
            Debug.Log("DEVICE ID MD5 : " + deviceID);
        }

        return deviceID;
    }

    /// <summary>
    /// ユニークIDを返却する
    /// </summary>
    /// <returns></returns>
    private static string ReturnAndroidID()
    {
        string androidID = string.Empty;
        if (string.IsNullOrEmpty(androidID))
        {
            androidID = AdIDManager.AdID;
        }

        if (string.IsNullOrEmpty(androidID))
        {
            // Fallback used whenever no advertising ID has been stored yet, which changes the
            // resulting hash.
            androidID = SystemInfo.deviceUniqueIdentifier;
        }

        return androidID;
    }
}
