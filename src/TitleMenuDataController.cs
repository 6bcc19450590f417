/*
 * Handles the title menu actions: account transfer, cache clearing and opening the support page.
 * Cache clearing is the involved path. A confirmation dialog leads to DeleteStart, which hosts
 * DeleteCoroutine on a newly created GameObject and runs it with StartCoroutineAsync, switching
 * between Unity's main thread and a background thread. The coroutine clears Unity's cache and the
 * cached preferences, then deletes most files and folders under the persistent data path while
 * showing progress. Finally it calls back to offer a restart through the Init scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CielaSpike;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;

/// <summary>
/// タイトルメニュー：引き継ぎ・キャッシュ削除・サポート
/// </summary>
public class TitleMenuDataController : MonoBehaviour
{
    /// <summary>
    /// 引き継ぎダイアログを開く
    /// </summary>
    public void OnTransferButton()
    {
        // Without an API URL loaded, the transfer dialog is not opened and the tap does nothing.
        if (string.IsNullOrEmpty(SingletonMonoBehaviour<InitializeDataContainer>.Instance.urlApi))
        {
            return;
        }
        TransferAction.OpenTransferDialog(this, null);
    }

    /// <summary>
    /// キャッシュ削除の確認ダイアログを開く
    /// </summary>
    public void OnCacheClearButton()
    {
        // Closes any open dialog first so that the confirmation replaces it.
        TransitionSystem.closeDialog(false);
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", "キャッシュを削除しますか？\n画像が表示されないなどの\n不具合が解消される場合があります。", false);
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            TransitionSystem.closeDialog(false);
            DeleteStart();
        }, false);
        TransitionSystem.bindDialogNegativeButton(() =>
        {
            TransitionSystem.closeDialog(false);
        }, false);
    }

    /// <summary>
    /// キャッシュ削除を開始する
    /// </summary>
    public static void DeleteStart()
    {
        // DeleteStart is static, so it creates its own GameObject with a component of this type to
        // run the coroutine on.
        GameObject deleteObject = new GameObject("FileDeleteComponent");
        MonoBehaviour component = deleteObject.AddComponent<TitleMenuDataController>();
        TransitionSystem.closeDialog(false);
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "キャッシュ削除中・・・\n", false);
        component.StartCoroutineAsync(DeleteCoroutine(() =>
        {
            TransitionSystem.closeDialog(false);
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", "キャッシュを削除しました。\nアプリケーションを再起動します。", false);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                TransitionSystem.closeDialog(false);
                // Skipped when no OutGameDataContainer instance exists.
                if (SingletonMonoBehaviour<OutGameDataContainer>.Instance != null)
                {
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.UnKeepDestory();
                }
                FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init, 0.5f);
            }, false);
        }));
    }

    /// <summary>
    /// 保存データを削除し、進捗をダイアログに表示する
    /// </summary>
    private static IEnumerator DeleteCoroutine(Action componentAction)
    {
        string messageDefault = "キャッシュ削除中・・・\n{0}/{1}";

        // The coroutine starts on a background thread. The path, cache and preferences calls are
        // Unity API, so they run after jumping to the main thread, and the path is kept in a local
        // for the background work below.
        yield return Ninja.JumpToUnity;
        string persistentDataPath = Application.persistentDataPath;
        // CleanCache is called only once Caching reports ready.
        yield return new WaitWhile(() => !Caching.ready);
        Caching.CleanCache();
        PlayerPrefsManager.DeleteCacheData();
        yield return Ninja.JumpBack;

        // GetFiles runs once, so the count and the loop below filter the same array; only the file
        // named mast-DB.db is kept.
        IEnumerable<string> files = Directory.GetFiles(persistentDataPath).Where(x =>
        {
            switch (Path.GetFileName(x))
            {
                case "mast-DB.db":
                    return false;
                default:
                    return true;
            }
        });

        IEnumerable<string> directories = Directory.GetDirectories(persistentDataPath).Where(x =>
        {
            // Backslashes are normalised so the last path segment is the folder name whichever
            // separator the path uses; the Cookies, HTTPCache and Unity folders are kept.
            string directoryName = x.Replace("\\", "/").Split('/').Last();
            switch (directoryName)
            {
                case "Cookies":
                case "HTTPCache":
                case "Unity":
                    return false;
                default:
                    return true;
            }
        });

        // Example: 4 deletable files and 2 folders give a total of 6, and the dialog counts from
        // 1/6 up to 6/6.
        int maxValue = files.Count() + directories.Count();
        int value = 0;

        foreach (string file in files)
        {
            // A failed delete is only logged; the item still counts toward progress, so the
            // counter always reaches the total.
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                Debug.Log("DeleteError:" + ex.Message);
            }
            yield return Ninja.JumpToUnity;
            // Dialog calls need the main thread, so each progress update jumps there, swaps the
            // dialog for one showing the new count, and jumps back for the next delete.
            TransitionSystem.closeDialog(false);
            value++;
            TransitionSystem.openDialog("Dialog/NoButtonDialog", string.Format(messageDefault, value, maxValue), false);
            yield return Ninja.JumpBack;
        }

        foreach (string directory in directories)
        {
            try
            {
                Debug.Log(directory);
                // The recursive delete removes the folder together with everything inside it.
                Directory.Delete(directory, true);
            }
            catch (Exception ex)
            {
                Debug.Log("DeleteError:" + ex.Message);
            }
            yield return Ninja.JumpToUnity;
            TransitionSystem.closeDialog(false);
            value++;
            TransitionSystem.openDialog("Dialog/NoButtonDialog", string.Format(messageDefault, value, maxValue), false);
            yield return Ninja.JumpBack;
        }

        // The callback opens dialogs, so it is invoked on the main thread.
        yield return Ninja.JumpToUnity;
        componentAction.Invoke();
    }

    /// <summary>
    /// サポートページを開く
    /// </summary>
    public void OnSupportButton()
    {
        Application.OpenURL("https://www.game-studio.example/support/");
    }
}
