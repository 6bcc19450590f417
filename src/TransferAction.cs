/*
 * Static helpers for account transfer: reading the stored transfer code, asking the server for a
 * new one, and a dialog that takes over an account with a player ID and transfer code. Each
 * request stores its result in local variables from the UniRx callbacks. The check passed to
 * FrontWindowEffecter.BlockingUi returns false until either the success or the error callback has
 * run, and then true. Only a successful result is written to PlayerPrefsManager.
 */
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using LANLEDOR.TransitionSystem;
using Revolve.Utility;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TransferAction
{
    public delegate void OnCloseFunc();

    /// <summary>
    /// 引き継ぎコードの取得
    /// </summary>
    public static string GetPassCode()
    {
        return PlayerPrefsManager.TransferCode;
    }

    /// <summary>
    /// 引き継ぎコードの発行
    /// </summary>
    public static void IssueTransferCode(MonoBehaviour monoObj, OnCloseFunc onCloseFunc = null)
    {
        var model = OutGameDataContainer.Instance.SessionModel;
        var headerData = model.GetHeaderData();

        var jsonApi = new JsonApiModel();
        var checkLoginFlg = false;
        TransferIssueResponse response = null;
        // Both callbacks set the flag, so an error also ends the blocking check; the error leaves
        // response null.
        jsonApi.GetRequest<TransferIssueResponse>("user/get_takeover_code", headerData).Subscribe((res) =>
        {
            response = res;
            checkLoginFlg = true;
        }, ex => checkLoginFlg = true);

        FrontWindowEffecter.BlockingUi(monoObj, () =>
        {
            if (checkLoginFlg)
            {
                // After an error nothing is stored and onCloseFunc is not called.
                if (response == null)
                {
                    return true;
                }
                PlayerPrefsManager.SetTransferCode(response.TransferCode);
                if (onCloseFunc != null)
                {
                    onCloseFunc();
                }
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// 引き継ぎダイアログを開く
    /// </summary>
    public static void OpenTransferDialog(MonoBehaviour monoObj, OnCloseFunc onCloseFunc = null)
    {
        // The dialog's button texts and component are taken from the dialog opened just before, so
        // openDialog must come first.
        TransitionSystem.openDialog("Dialog/TransferDialog", string.Empty, false);
        TransitionSystem.GetDialogPositiveButtonText(false).text = "送信";
        TransitionSystem.GetDialogNegativeButtonText(false).text = "キャンセル";
        var transferDialog = TransitionSystem.GetDialogObject(false).GetComponent<TransferDialog>();

        TransitionSystem.bindDialogPositiveButton(() =>
        {
            var playerId = transferDialog.GetPlayerIdInputValue();
            var transferCode = transferDialog.GetTransferCodeInputValue();
            // Only the player ID is checked, and only its length against Config.PlayerIdLength;
            // the transfer code is sent as entered.
            if (playerId.Length != Revolve.Config.Config.PlayerIdLength)
            {
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ユーザーIDが不正です。", true);
                return;
            }
            // The request always identifies the device as "android", along with the device ID from
            // DeviceIDManager.
            const string device = "android";
            var data = new Dictionary<string, string>();
            data.Add("device", device);
            data.Add("player_id", playerId);
            data.Add("takeover_code", transferCode);

            var deviceId = DeviceIDManager.GetDeviceID();
            data.Add("uuid", deviceId);

            var jsonApi = new JsonApiModel();
            var checkTakeOverFlg = false;
            TransferUserResponse response = null;
            jsonApi.PostRequest<TransferUserResponse>("account/takeover", data).Subscribe((res) =>
            {
                response = res;
                checkTakeOverFlg = true;
            }, ex => checkTakeOverFlg = true);

            FrontWindowEffecter.BlockingUi(monoObj, () =>
            {
                if (checkTakeOverFlg)
                {
                    if (response == null)
                    {
                        return true;
                    }
                    // Any State other than 0 counts as failure: the error dialog is shown and
                    // nothing is stored.
                    if (response.State != 0)
                    {
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", "引継ぎデータが見つかりませんでした。\n入力内容をご確認のうえ\n再度、ご入力下さい。", true);
                        return true;
                    }
                    // On success the new pass code and login ID are stored and the old transfer
                    // code is deleted, so GetPassCode returns the stored transfer code value, not
                    // this pass code.
                    PlayerPrefsManager.SetPassCode(response.PassCode);
                    PlayerPrefsManager.SetLoginId(response.Session.LoginId);
                    PlayerPrefsManager.DeleteTransferCode();

                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", "引継ぎに成功しました。", true);
                    if (onCloseFunc != null)
                    {
                        // Runs onCloseFunc from the OK button of the success dialog rather than
                        // right away.
                        TransitionSystem.bindDialogPositiveButton(() =>
                        {
                            onCloseFunc();
                        }, true);
                    }
                    return true;
                }
                return false;
            });
        }, false);
    }
}
