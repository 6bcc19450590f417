/*
 * Fills the card craft window with data when it opens: the user's owned cards and the master cards
 * that cost craft points go to the CardCraftDataController on the parent object. The create,
 * destroy and close hooks only log, and the per-update hook does nothing.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;

/// <summary>
/// カード合成ウィンドウ
/// </summary>
public class CardCraftWindowController : WindowControllerAbstract
{
    public CardCraftWindowController()
    {

    }

    public override void onWindowCreate()
    {
        Debug.Log("CardCraftWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("CardCraftWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        // カードのユーザー情報を取得
        var UserCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;

        // The parent object must carry a CardCraftDataController, or the next line fails with a
        // null reference.
        var CardCraftDataController = parent.GetComponent<CardCraftDataController>();
        CardCraftDataController.SetUserCardList(UserCardList);

        // カードのマスター情報を取得
        var CardList = CardModel.GetAllModel(true, CardModel.SortOption.eNone);

        // カードマスタリストからNeedCraftPointの値が0より大きいカードを抽出
        var list = CardList
        // NeedCraftPointの値が0より大きいカード
        .Where(x => x.GetSellGroupModel().ModelData.NeedCraftPoint > 0)
        .ToList();

        // カードマスターを設定
        CardCraftDataController.SetAllCardMaster(list);
    }

    public override void onWindowClose()
    {
        Debug.Log("CardCraftWindowController onWindowClose");
    }

    /// <summary>
    /// Nothing runs here each update.
    /// </summary>
    public override void onUpdate()
    {

    }
}
