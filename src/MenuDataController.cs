/*
 * Runs the menu window. Its header back action force-replaces it with MypageTopWindow. The title
 * button asks for confirmation, then calls UnKeepDestory on OutGameDataContainer and fades to the
 * Init scene. The help button opens a URL taken from master define data, and the transfer button
 * picks the issue window or the code view window depending on whether a pass code already exists.
 */
using Revolve.DataContainer;
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.ApiModels;
using Window = LANLEDOR.TransitionSystem.Window;

/// <summary>
/// メニューdynamicウィンドウ用コントローラー
/// </summary>
public class MenuDataController : MonoBehaviour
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

        Window window = this.gameObject.GetComponent<Window>();
        // Back replaces this window with MypageTopWindow rather than closing it.
        headerManager.SetHeaderText("メニュー", () => { window.asyncForceReplaceWindow("MypageTopWindow"); });
    }
    
    public void OnTitleButton()
    {
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("6_1"));

        TransitionSystem.bindDialogPositiveButton(() =>
        {
            // UnKeepDestory is called on the shared container before the fade to Init, only after
            // the player confirms.
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.UnKeepDestory();
            FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Init,0.3f);
        });
    }

    //補足情報を表示するサイトドメイン
    public void OnSupportHelp()
    {
        
        // The address comes from master data under the key support_site and opens in the platform
        // browser.
        var url = MasterDefineModel.GetDefineData("support_site");
        Application.OpenURL(url);
    }

    //引き継ぎコード情報発行
    public void OnTransferButton()
    {
        //既に取得済みか否かで遷移先を決定
        var passCode = TransferAction.GetPassCode();

        // No pass code, null or empty, means none has been issued yet, so the issue window opens;
        // otherwise the existing code is shown.
        if (string.IsNullOrEmpty(passCode))
        {
            //発行処理を行う
            this.gameObject.GetComponent<Window>().asyncOpenWindow("TransferIssueWindow");
            return;
        }

        //確認か再発行
        this.gameObject.GetComponent<Window>().asyncOpenWindow("TransferCodeViewWindow");
    }
}
