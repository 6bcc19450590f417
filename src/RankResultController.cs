/*
 * Shows the rank-point gain on the result screen through a BattleResultRankController and turns
 * off vertical scrolling when the content fits. A tap during the animation ends it; a later tap
 * calls NextStep on the ResultDataController.
 */
using Revolve.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankResultController : MonoBehaviour
{
    [SerializeField]
    private BattleResultRankController resultRank;

    private ResultDataController dataController;

    [SerializeField]
    private ScrollRect scrollArea;

    public void SetRankResult(int prevRankPoint, int nowRankPoint)
    {
        //ランクアップ
        MasterBattleRankModel prevRank = MasterBattleRankModel.NeedPointToRankModel(prevRankPoint, 0);
        MasterBattleRankModel nowRank = MasterBattleRankModel.NeedPointToRankModel(nowRankPoint, 0);

        var result = nowRank.GetNextRankModel(1, 0);
        // The bar's maximum is the next rank's required points, or the current rank's own when
        // there is no next rank.
        int maxPoint = result == null ? nowRank.ModelData.NeedPoint : result.ModelData.NeedPoint;
        bool isUp = prevRank.ModelData.Rank != nowRank.ModelData.Rank;

        // Clamps the shown points to that maximum. For example, with the next rank at 500 and 620
        // points, the bar shows 500 of 500.
        nowRankPoint = Math.Min(nowRankPoint, maxPoint);
        resultRank.SetExp(isUp, prevRankPoint, nowRankPoint, maxPoint);

        //スクロールエリアがスクロールの必要があるか判定
        RectTransform tran = scrollArea.gameObject.transform as RectTransform;
        var area_Size = tran.sizeDelta.y;
        var content_Size = scrollArea.content.sizeDelta.y;

        if (content_Size <= area_Size)
        {
            scrollArea.verticalScrollbar.gameObject.SetActive(false);
            scrollArea.vertical = false;
        }
    }

    public void StartAnimation()
    {
        resultRank.StartAnimation();
    }

    public void SetDataController(ResultDataController controller)
    {
        dataController = controller;
    }

    public void OnTap()
    {
        if (resultRank.IsAnimation)
        {
            resultRank.TapEndAnimation();
        }
        else
        {
            dataController.NextStep();
        }
    }

}
