/*
 * A craft-screen card tile that adds a selection frame to the card list tile. A tap is forwarded
 * to CardCraftDataController.TapCraftCard, and a long tap opens the detail dialog even when canTap
 * is false. Once given a controller, it follows the controller's owned-card stream, graying out
 * unowned cards and, in display mode 2, redrawing when the owned count changes.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.ApiResponseData;
using LANLEDOR.List;
using UniRx;
using UnityEngine;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using Revolve.ModelData;
using Assets;

public class CardCraftCard : CardBoxUserCard
{
    [SerializeField]
    private GameObject selectFrame;

    /// <summary>
    /// Owned count last drawn in mode 2; CheckHaveCard compares against it to decide whether to
    /// redraw.
    /// </summary>
    private int prevCount;

    private CardCraftDataController cardCraftDataController;

    private System.IDisposable haveCardSubscription;


    // Use this for initialization
    void Start()
    {
        base.Start();
        selectFrame.SetActive(false);
    }

    public void OnSelect()
    {
        selectFrame.SetActive(true);
    }

    public void OnUnSelect()
    {
        selectFrame.SetActive(false);
    }

    public override void OnTap()
    {
        if (canTap)
        {
            cardCraftDataController.TapCraftCard(this);
        }
    }

    public override void OnLongTap()
    {
        OpenDetailDialog();
    }

    public void SetDataController(CardCraftDataController craftDataController)
    {
        cardCraftDataController = craftDataController;

        CheckHaveCard(cardCraftDataController.HaveCardIdList);

        // Any earlier subscription is disposed before a new one is added to the stream.
        if (haveCardSubscription != null)
        {
            haveCardSubscription.Dispose();
        }
        // AddTo ties the subscription to this component's lifetime.
        haveCardSubscription = cardCraftDataController.HaveCardChangeStream.Subscribe(haveCardList =>
        {
            CheckHaveCard(haveCardList);
        }).AddTo(this);
    }

    public override void ChangeModeType(int type)
    {
        if(type == 2)
        {
            //カード数取得
            UserCardModel userCard;
            OutGameDataContainer container = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

            // The count is looked up by CardImageId, not CardId; a card missing from the map is
            // drawn as 0 owned.
            if (container.UserCardMap.ContainsKey(this.cardModel.ModelData.CardImageId))
            {
                userCard = container.UserCardMap[this.cardModel.ModelData.CardImageId];
            }
            else
            {
                UserCardModelData userCardData = new UserCardModelData();
                userCardData.CardId = this.cardModel.ModelData.CardImageId;
                userCardData.Num = 0;
                userCard = userCardData.ToModel<UserCardModel, UserCardModelData>();
            }


            prevCount = userCard.ModelData.Num;
        }

        base.ChangeModeType(type);
    }

    private void CheckHaveCard(List<string> haveCardList)
    {
        if (haveCardList.Contains(this.CardModel.ModelData.CardId))
        {
            InVisibleGrayFrame();

            if (cardModeType == 2)
            {
                OutGameDataContainer container = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

                //今持ってる枚数を取る
                if (container.UserCardMap.ContainsKey(this.cardModel.ModelData.CardImageId))
                {
                    // Example: prevCount 2 and a new count of 3 triggers ChangeModeType, which
                    // stores 3, so the next stream event that still reports 3 does not redraw
                    // again.
                    var userCard = container.UserCardMap[this.cardModel.ModelData.CardImageId];
                    var num = userCard.ModelData.Num;
                    //カード数変動していたら
                    if (prevCount != num)
                    {
                        //再描画
                        ChangeModeType(cardModeType);
                    }
                }
            }
        }
        else
        {
            VisibleGrayFrame();
        }
    }
}
