/*
 * Lets the player choose up to five cards and convert them into craft points. Start connects the
 * sell-area cards to this controller. It keeps the subtotal text in step with sellCardChangeStream
 * and sets up the header's back and sort buttons. OnSell asks for confirmation, sends the chosen
 * card ids to the card/analysis endpoint and waits on the result through
 * FrontWindowEffecter.BlockingUi. Only after the request succeeds does CardToCraftPoint remove the
 * cards from local data, add the points to the user model and publish the change. The window is
 * then replaced with CardToCraftPointWindow.
 */
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using LANLEDOR.List;
using UnityEngine;
using UnityEngine.UI;

public class CardToCraftPointDataController : CardSellDataController
{
    /// <summary>
    /// 初期化

    /// </summary>
    void Start()
    {
        // Registers this controller as the data controller of every card in sellAreaCards.
        foreach (var card in sellAreaCards)
        {
            card.SetDataController(this);
        }

        // 売却リストの更新通知
        sellCardChangeStream.Subscribe(sellModelList =>
                                       {
                                           // The subtotal is recomputed from scratch on every
                                           // emission. An empty list leaves 0. Otherwise each
                                           // card's craft points are summed, so cards worth 30 and
                                           // 50 show 80.
                                           int sellTotalPoint = 0;
                                           if (0 < sellModelList.Count)
                                           {
                                               // 合計クラフトポイントを計算
                                               foreach (SellCardModel sellCardModel in sellModelList)
                                               {
                                                   sellTotalPoint += sellCardModel.GetSellCraftPoint();
                                               }
                                           }

                                           SubtotalText.text = sellTotalPoint.ToString();
                                       });

        // Starting value, the same one the subscription shows for an empty list.
        SubtotalText.text = "0";
        WindowHeaderManager header = windowHeader.GetScript<WindowHeaderManager>();
        Window window = GetComponent<Window>();

        header.SetHeaderText_Sort("Bメタル変換", "戻る",
                                  () =>
                                  {
                                      // The transition instance is looked up by the parent
                                      // object's name, so the back button returns within whichever
                                      // TransitionSystem is registered under that name.
                                      var transition = TransitionSystem.getInstance(transform.parent.name);
                                      transition.back();
                                  }, () =>
                                     {
                                         // The dialog is preset with the current NowSort so it
                                         // opens on the active order.
                                         CardSortDialog sortDialog =
                                             TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");
                                         sortDialog.SetSortOption(NowSort);
                                         TransitionSystem.bindDialogPositiveButton(() =>
                                                                                   {
                                                                                       CardModel.SortOption sort =
                                                                                           sortDialog.SortOption;
                                                                                       // NowSort is stored before re-sorting, so later
                                                                                       // sorts use the same option, such as the one in
                                                                                       // CardToCraftPoint. The tile list is redrawn to show
                                                                                       // the new order.
                                                                                       NowSort = sort;
                                                                                       userCardList =
                                                                                           UserCardModel.Sort(
                                                                                               userCardList, NowSort);
                                                                                       userCardTileList.ReDraw();
                                                                                   }, false);
                                     });
    }


    /// <summary>
    /// リセット処理
    /// </summary>
    public override void OnReset()
    {
        // Pushing the emptied list through the stream brings the subtotal back to 0.
        SellCardList.Clear();
        sellCardChangeStream.OnNext(SellCardList);
    }

    /// <summary>
    /// カードの選択が最大数に達していることを確認
    /// </summary>
    /// <returns>最大数ならtrue</returns>
    protected override bool IsSellMax()
    {
        // With five or more cards already chosen, the message dialog opens and true reports that
        // the limit is reached. Below five, no dialog opens and false is returned.
        if (5 <= sellCardList.Count)
        {
            //メッセージ呼び出し
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_4_2"), false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 売却ボタン押下
    /// </summary>
    public override void OnSell()
    {
        //売却ボタン
        if (sellCardList.Count <= 0)
        {
            // With nothing selected, only a message opens and no request is sent.
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_4_1_1"), true);
            return;
        }

        // The conversion runs only from the confirm dialog's positive button, bound below.
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_4_1_2"), false);

        TransitionSystem.bindDialogPositiveButton(() =>
        {
            //API--------------------------------------//
            SessionModel session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
            HTTP.Headers headers = session.GetHeaderData();
            JsonApiModel api = new JsonApiModel();

            // 変数の用意
            bool apiConnectFlag = false;
            // These flags are written by the request's callbacks and read by the BlockingUi check,
            // which is how the result reaches the code that waits on it.
            bool apiErrorFlag = false;

            // 通信
            string sendParam = "?cards=" + SellCardModel.ListToIdString(sellCardList);
            api.GetRequest<CardToCraftPointResponse>("card/analysis" + sendParam, headers)
                .Subscribe(res => { apiConnectFlag = true; }, err => { apiErrorFlag = true; });

            // The check returns false while neither flag is set, and true once the request has
            // either failed or succeeded.
            FrontWindowEffecter.BlockingUi(this, () =>
                {
                    if (apiErrorFlag)
                    {
                        // On failure, nothing in the local data is changed and no success message
                        // is shown.
                        return true;
                    }
                    // On success, local data is updated first, then the sound and message play,
                    // and the window is replaced.
                    if (apiConnectFlag)
                    {
                        // ユーザーモデルを最新に更新しておく
                        CardToCraftPoint();
                        // 成功したら音と文字を出して画面を戻る
                        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum
                            .SE_05);
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_4_1_3"), true);
                        gameObject.GetComponent<Window>().asyncReplaceWindow("CardToCraftPointWindow", true);
                        return true;
                    }
                    return false;
                });
        }, false);
    }

    //カードを変換してクラフトポイントを増やす
    private void CardToCraftPoint()
    {
        // For each selected card, its craft points are added to the total and its card count is
        // taken from OutGameDataContainer. For example, cards worth 30 and 50 reduce both card
        // stocks and raise CraftPoint by 80.
        int totalCraftPoint = 0;
        OutGameDataContainer OutDataService = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        // カードを減らし、クラフトポイントを増やす
        foreach (SellCardModel sellCard in sellCardList)
        {
            totalCraftPoint += sellCard.GetSellCraftPoint();
            OutDataService.SubCard(sellCard.ModelData.CardId, sellCard.ModelData.Num);
        }

        // The user card list is re-sorted with the current NowSort after the card counts have
        // changed.
        userCardList = UserCardModel.Sort(userCardList, NowSort);
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.CraftPoint += totalCraftPoint;
        // Called after CraftPoint is raised so the published user model carries the new total.
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
    } //CardToCraftPoint()
}
