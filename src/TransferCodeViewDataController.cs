/*
 * Shows the player's transfer code. Start sets the header title and close action, then reads the
 * stored pass code. Without a code it opens a dialog asking the player to issue one and closes the
 * window; otherwise it fills in the player id, the code, and the title and message text.
 */
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using UniRx;

public class TransferCodeViewDataController : MonoBehaviour
{
    /// <summary> ウィンドウヘッダーリソース </summary>
    [SerializeField]
    private PrefabLoader
        windowHeader;

    /// <summary> タイトル </summary>
    [SerializeField]
    private Text
        title;
    /// <summary> メッセージ </summary>
    [SerializeField]
    private Text
        message;
    /// <summary> Player Id </summary>
    [SerializeField]
    private Text
        playerIdText;
    /// <summary> Transfer Code </summary>
    [SerializeField]
    private Text
        transferCodeText;

	void Start()
	{
        // ウィンドウヘッダースクリプト
        WindowHeaderManager windowHeaderScript
            = this.windowHeader.GetScript<WindowHeaderManager>();
        // ウィンドウ
        Window window
            = this.gameObject.GetComponent<Window>();
        // ウィンドウヘッダー設定
        windowHeaderScript.SetHeaderText(
                "引継ぎコード発行",
                () =>
                {
                    // ウィンドウ非同期クローズ
                    window.asyncCloseWindow(string.Empty);
                });

        string passCode
            = TransferAction.GetPassCode();

        // 引き継ぎコードが無い場合
        if (string.IsNullOrEmpty(passCode))
        {
            TransitionSystem.openDialog(
                    "Dialog/SingleButtonDialog",
                    "引継ぎコードが発行されていません。\n引継ぎコードを発行してください。",
                    false);

            // ウィンドウ非同期クローズ
            window.asyncCloseWindow(string.Empty);
            // Returning here leaves the id, code, title and message text unset while the window
            // closes.
            return;
        }


        OutGameDataContainer dataContainer
            = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        
        // The player id comes from the user model held by the out-game data container singleton.
        this.playerIdText.text
            = dataContainer.UserModel.ModelData.PlayerId;
        this.transferCodeText.text
            = passCode;

        // The title and message are both looked up under the same key, each with an empty string
        // as the second argument.
        this.title.text
            = R_M.Title("6_8_1_2", string.Empty);
        this.message.text
            = R_M.Msg("6_8_1_2", string.Empty);
    }
}
