/*
 * Sets the friend window's header title and a back action that force-replaces this window with
 * MypageTopWindow.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class FriendDataController : MonoBehaviour
{
    // 上部ヘッダー
    [SerializeField] private PrefabLoader windowHeader;

    #region 初期化処理

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // ヘッダー
        WindowHeaderManager header = windowHeader.GetScript<WindowHeaderManager>();
        Window window = gameObject.GetComponent<Window>();
        header.SetHeaderText("フレンド",
            () => { window.asyncForceReplaceWindow("MypageTopWindow"); });
    } //Start()

    #endregion 初期化処理
}
