/*
 * Runs the first-launch flow: a terms-of-use dialog, then a user-name input dialog, then account
 * creation on the server followed by a move to the Login scene. Declining the terms closes this
 * window, and cancelling the name dialog goes back to the terms dialog. A name that is rejected,
 * either because it is empty or because the server refuses it, reopens the name dialog. The name
 * field carries the submitted text from the name dialog's button callback into the coroutine that
 * posts it.
 */
using System.Collections;
using System.Collections.Generic;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

/// <summary>
/// 初回起動時：利用規約の同意とユーザー名の登録
/// </summary>
public class TitleFirstWakeUpDataController : MonoBehaviour
{
    /// <summary>
    /// Set only by the name dialog's confirm button, just before CheckNameCoroutine starts, so the
    /// coroutine and its response callback read the text as it was submitted.
    /// </summary>
    private string name;

    /// <summary>
    /// 利用規約ダイアログを開く
    /// </summary>
    public void OnEnable()
    {
        TransitionSystem.openDialog("Dialog/UserPolicyDialog", string.Empty, false);
        UserPolicyDialog dialog = TransitionSystem.GetDialogObject(false).GetComponent<UserPolicyDialog>();
        dialog.GetTitleText().text = "利用規約";
        dialog.PosituveButtonText.text = "同意する";
        dialog.NegativeButtonText.text = "同意しない";
        // Registers this method with the dialog; calling it again rebuilds the terms dialog with
        // the same texts and both button bindings.
        dialog.SetOpenUserPolicyFunc(OnEnable);

        TransitionSystem.bindDialogPositiveButton(() =>
        {
            OpenUserNameDialog();
        }, false);
        TransitionSystem.bindDialogNegativeButton(() =>
        {
            // Declining closes the Window on this GameObject, so no name dialog is shown and no
            // account is created.
            Window window = gameObject.GetComponent<Window>();
            window.asyncCloseWindow(string.Empty);
        }, false);
    }

    /// <summary>
    /// ユーザー名入力ダイアログを開く
    /// </summary>
    private void OpenUserNameDialog()
    {
        TransitionSystem.openDialog("Dialog/InputFieldDialog", "ユーザー名を入力してください。", true);
        InputFieldDialog input = TransitionSystem.GetDialogObject(true).GetComponent<InputFieldDialog>();
        // Prefills the field, so submitting it unchanged sends this name.
        input.SetInputValue("ミナト");

        TransitionSystem.bindDialogNegativeButton(() =>
        {
            // Cancel returns to the terms dialog rather than closing, so the terms must be
            // accepted again before a name can be sent.
            OnEnable();
        }, true);

        TransitionSystem.GetDialogPositiveButtonText(true).text = "決定";
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            name = input.GetInputValue();
            StartCoroutine(CheckNameCoroutine());
        }, true);
    }

    /// <summary>
    /// 入力されたユーザー名でアカウントを作成する
    /// </summary>
    private IEnumerator CheckNameCoroutine()
    {
        // Waits one frame before validating, so the check runs after the button callback that
        // started it has returned.
        yield return null;

        // Only an empty string is rejected here; any other content is left for the server to
        // judge.
        if (name.Length == 0)
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", "ユーザー名が入力されていません。", false);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                OpenUserNameDialog();
            }, false);
            yield break;
        }

        JsonApiModel jsonApi = Singleton<JsonApiModel>.Instance;
        string device = "android";
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        string deviceID = DeviceIDManager.GetDeviceID();
        postParams.Add("device", device);
        postParams.Add("name", name);
        postParams.Add("uuid", deviceID);

        // Stays false until the response callback runs. BlockingUi is given a predicate on it, so
        // the UI block lifts once either branch below has run.
        bool open = false;
        FrontWindowEffecter.BlockingUi(this, () => open);

        jsonApi.PostRequest<AccountCreateResponse>("account/create", postParams, null, null, null).Subscribe(res =>
        {
            // A refused request is reported as a character error and leads back to the name
            // dialog.
            if (!res.Success)
            {
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", "使用できない文字が含まれています。", false);
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    OpenUserNameDialog();
                }, false);
            }
            else
            {
                // PlayerPrefsManager.LoginId is the value the title screen's tap handler checks
                // when it chooses between this flow and the Login scene.
                PlayerPrefsManager.SetUserName(name);
                Debug.Log("NAME is OK!");
                Debug.Log("NAME:" + name);
                PlayerPrefsManager.SetPassCode(res.PassCode);
                PlayerPrefsManager.SetLoginId(res.Session.LoginId);

                SceneTransitionConfig config = new SceneTransitionConfig();
                config.SceneName = SceneNameEnum.Login.ToString();
                config.inTransitionType = TransitionType.BlackFade;
                config.outTransitionType = TransitionType.BlackFade;
                config.waitTransitionType = TransitionWaitType.TipsProgress;
                config.PreLoadSceneFunc = null;
                config.EndLoadSceneFunc = null;
                config.LoadingWait = true;
                config.Interval = 0.3f;
                config.AsyncLoad = true;
                FadeSceneTransition.Instance.ChangeScene(config);
            }
            // Set after both branches, so the UI unblocks on success and on failure alike.
            open = true;
        });
    }
}
