/*
 * Sets the option window's header title and makes its back action close the window asynchronously.
 */
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve.Utility;
using Assets.Revolve.Scripts.Utility.Prefab;
using Window = LANLEDOR.TransitionSystem.Window;

/// <summary>
/// 設定確認dynamicウィンドウ用コントローラー
/// </summary>
public class MenuOptionDataController : MonoBehaviour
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
        headerManager.SetHeaderText("オプション", () => { window.asyncCloseWindow(); });
    }

}
