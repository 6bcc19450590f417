/*
 * Runs the "other" menu window, whose header back action closes it. Four buttons open a
 * WebViewDialog on a local HTML resource mapped by UriMapper, relabel its positive button and bind
 * that button to close the view. One button opens an external page. Another shows a purchase info
 * dialog with the player's paid and free stone counts.
 */
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.ApiModels;
using Window = LANLEDOR.TransitionSystem.Window;

/// <summary>
/// 設定確認dynamicウィンドウ用コントローラー
/// </summary>
public class MenuOtherDataController : MonoBehaviour
{
    /// <summary>
    ///  ウィンドウヘッダー
    /// </summary>
    [SerializeField] private PrefabLoader windowHeader;
    
    /// <summary>
    /// 初期表示、ボタン情報設定
    /// </summary>
    void Start()
    {
        WindowHeaderManager headerManager = windowHeader.GetScript<WindowHeaderManager>();

        Window window = gameObject.GetComponent<Window>();
        headerManager.SetHeaderText("その他", () => { window.asyncCloseWindow(); });
    }
    
    public void OnCopyRight()
    {
        //ウェブビュー用ダイアログを表示
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty);
        // The WebViewDialog component is taken from the dialog object just opened, so openDialog
        // must come first.
        WebViewDialog dialog = TransitionSystem.GetDialogObject().GetComponent<WebViewDialog>();
        // UriMapper turns the resource path into a URL the web view can load.
        dialog.Open("コピーライト", UriMapper.ResourceUriToUrl("html/copyright.html"));

        //ウェブビュー用ダイアログの閉じるボタンを上に表示
        TransitionSystem.GetDialogPositiveButtonText().text = "閉じる";
        // The positive button only closes the web view through the dialog captured above.
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            dialog.Close();
        });
    }
    
    public void OnCredit()
    {
        // Opens a fixed external page in the platform browser instead of a dialog.
        Application.OpenURL("https://www.google.co.jp/");
    }

    
    public void OnUserPolicy()
    {
        //ウェブビュー用ダイアログを表示
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty);
        WebViewDialog dialog = TransitionSystem.GetDialogObject().GetComponent<WebViewDialog>();
        dialog.Open("利用規約", UriMapper.ResourceUriToUrl("html/contract.html"));
        
        //ウェブビュー用ダイアログの閉じるボタンを上に表示
        TransitionSystem.GetDialogPositiveButtonText().text = "閉じる";
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            dialog.Close();
        });
    }
    
    public void OnPrivacyPolicy()
    {
        //ウェブビュー用ダイアログを表示
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty);
        WebViewDialog dialog = TransitionSystem.GetDialogObject().GetComponent<WebViewDialog>();
        dialog.Open("プライバシーポリシー", UriMapper.ResourceUriToUrl("html/privacy.html"));
        
        //ウェブビュー用ダイアログの閉じるボタンを上に表示
        TransitionSystem.GetDialogPositiveButtonText().text = "閉じる";
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            dialog.Close();
        });
    }
    
    public void OnAsct()
    {
        //ウェブビュー用ダイアログを表示
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty);
        WebViewDialog dialog = TransitionSystem.GetDialogObject().GetComponent<WebViewDialog>();
        dialog.Open("法令に基づく表示", UriMapper.ResourceUriToUrl("html/ordinances.html"));
        
        //ウェブビュー用ダイアログの閉じるボタンを上に表示
        TransitionSystem.GetDialogPositiveButtonText().text = "閉じる";
        TransitionSystem.bindDialogPositiveButton(() =>
        {
            dialog.Close();
        });
    }
    
    public void OnOpenStoneInfo()
    {
        // 購入情報ダイアログを表示
        TransitionSystem.openDialog("Dialog/StoneInfoDialog", R_M.Msg("6_7_6"));
        // StoneInfoDialog is read from the dialog that openDialog just created.
        StoneInfoDialog dialog = TransitionSystem.GetDialogObject().GetComponent<StoneInfoDialog>();

        // ダイアログタイトルを設定
        dialog.GetTitleText().text = "購入情報";

        OutGameDataContainer outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        // Paid and free stone counts are passed separately, as stored in the current UserModel.
        dialog.SetStoneInfo(
            outGameData.UserModel.ModelData.StonePayment,
            outGameData.UserModel.ModelData.StoneFree);
    }
    

}
