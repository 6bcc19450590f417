/*
 * Keeps the navigation bar's header in step with the player's data. Start sends the current
 * UserModel to HeaderController once, then again on every non-null UserModelChangeStream emission,
 * until this component is destroyed.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

/// <summary>
/// Grovalナビのプレイヤー情報を動的に表示
/// このコンポーネントはGrovalナビに追加
/// </summary>
public class GrovalNaviUserDataController : MonoBehaviour
{
    [SerializeField] private HeaderController header;           // ホーム画面上部の情報コントローラー

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        //-----プレイヤーの情報をheaderコントローラーに送る----------------//
        header.UpdateUserDataUi(SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel);

        //  ユーザーデータ変更検知 
        SingletonMonoBehaviour<OutGameDataContainer>.Instance
            .UserModelChangeStream
            .TakeUntilDestroy(this)
            .Where(x => null != x)
            .Subscribe(user =>
            {
                // ユーザ情報をUIに反映する
                header.UpdateUserDataUi(user);
            });
    } //Start()
}
