using Revolve.ApiModels;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザー利用規約ダイアログ
/// </summary>
public class UserPolicyDialog : TitleDialog
{
    /// <summary>
    /// 利用規約へ
    /// </summary>
    System.Action openUserPolicyFunc;


    /// <summary>
    /// 利用規約へ
    /// </summary>
    /// <param name="openUserPolicyFunc"></param>
    public void SetOpenUserPolicyFunc(System.Action openUserPolicyFunc)
    {
        this.openUserPolicyFunc = openUserPolicyFunc;
    }

    public void OnUserPolicyButton()
    {
        // The web view opens as the system dialog while this dialog still holds the normal slot,
        // and this dialog closes last.
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty, true);
        var dialog = TransitionSystem.GetDialogObject(true).GetComponent<WebViewDialog>();

        dialog.Open("利用規約", UriMapper.ResourceUriToUrl("html/contract.html"));

        TransitionSystem.GetDialogPositiveButtonText(true).text = "閉じる";
        // Closing the web view then runs the callback, which must have been set before this.
        TransitionSystem.bindDialogPositiveButton(() => { dialog.Close(); openUserPolicyFunc(); }, true);
        TransitionSystem.closeDialog(gameObject);
    }
}
