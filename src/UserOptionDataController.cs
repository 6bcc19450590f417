/*
 * Builds the user information window. Start only sets the header, and SetData rebuilds the scroll
 * list from a UserHistoryResponse plus data held in OutGameDataContainer. It gathers label and
 * value pairs in a dictionary, turns each into a header row or a data row from the two prefabs,
 * then appends the partner ranking block and resizes the list. The fixed top objects stay at the
 * start and the ranking object at the end each time it runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using Assets.Revolve.Scripts.Utility.Prefab;
using UnityEngine.UI;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ApiResponseData;
using System.Linq;

public class UserOptionDataController : MonoBehaviour {

    [SerializeField]
    private PrefabLoader windowHeader;

    [SerializeField]
    private Text PlayerId;

    [SerializeField]
    private Text userTitle;

    [SerializeField]
    private FlexibleContent scrollContents;

    [SerializeField]
    private List<GameObject> topObjects;

    [SerializeField]
    private GameObject userHistoryDataPrefab;

    [SerializeField]
    private GameObject userHistoryTitlePrefab;

    [SerializeField]
    private GameObject partnerRankingObject;

    void Start()
    {
        //ヘッダー
        var ws     = this.windowHeader.GetScript<WindowHeaderManager>();

        var window = this.gameObject.GetComponent<Window>();

        ws.SetHeaderText("ユーザー情報", () =>
                                                 {
                                                     window.asyncCloseWindow();
                                                 });
    }


    /// <summary>
    /// ユーザー履歴レスポンスのセット
    /// </summary>
    /// <param name="responseData"></param>
    public void SetData(UserHistoryResponse responseData)
    {
        // The top objects and the ranking object are taken out of ItemList before DeleteChildren,
        // and the top objects are put back afterwards, so each appears once however often SetData
        // runs; the ranking object is added again at the end.
        foreach (var obj in this.topObjects)
        {
            if (this.scrollContents.ItemList.Contains(obj))
            {
                this.scrollContents.ItemList.Remove(obj);
            }
        }
        if (this.scrollContents.ItemList.Contains(this.partnerRankingObject))
        {
            this.scrollContents.ItemList.Remove(this.partnerRankingObject);
        }
        this.scrollContents.DeleteChildren();

        foreach (var obj in this.topObjects)
        {
            this.scrollContents.ItemList.Add(obj);
        }

        // Keys double as on-screen labels, except keys of the form title_N, whose value becomes a
        // section header; rows appear in the order the keys come out of the dictionary, which the
        // layout relies on matching the order of the Add calls. Each key must be distinct, since
        // Add throws on a duplicate.
        var dictionary = new Dictionary<string, string>();
        //データ検索
        var container = OutGameDataContainer.Instance;

        this.PlayerId.text = container.UserModel.ModelData.PlayerId;

        var userRank = container.UserModel.ModelData.Rank.ToString();
        dictionary.Add("ユーザーランク", userRank);

        var title = container.UserModel.GetTitleModel().ModelData.Title;
        this.userTitle.text = title;

        var rankMatchList = MasterRankMatchScheduleModel.GetCurrentModel();
        // The rank match rows are added only while GetCurrentModel returns at least one schedule;
        // otherwise the list goes straight from user rank to the follow counts.
        if (0 < rankMatchList.Count)
        {
            var currentRankModel = MasterBattleRankModel.GetRankData(responseData.ArenaRank);
            dictionary.Add("ランクマッチ現在ランク", currentRankModel.ModelData.RankName);
            dictionary.Add("次のランクまでのRP", responseData.ArenaNextExp.ToString());

            // A highest rank of 0 or -1 is written back to the response as 1 before the lookup, so
            // it is shown with rank 1's name; the change stays on the response object.
            if(responseData.ArenaHighestRank <= 0)
            {
                responseData.ArenaHighestRank = 1;
            }
            var maxRankModel     = MasterBattleRankModel.GetRankData(responseData.ArenaHighestRank);
            dictionary.Add("ランクマッチ最高到達ランク", maxRankModel.ModelData.RankName);
        }        
        var followNum = container.UserModel.ModelData.FollowCount.ToString();
        dictionary.Add("現在フォロー数", followNum);

        var followerNum = responseData.FollowerNum.ToString();
        dictionary.Add("現在フォロワー数", followerNum);

        var eachFollowNum = responseData.EachFollowerNum.ToString();
        dictionary.Add("相互フォロー数", eachFollowNum);

        dictionary.Add("title_1", "総合");

        var loginSuccessionNum = responseData.LoginSuccessionNum.ToString();
        dictionary.Add("連続ログイン日数", loginSuccessionNum);

        var loginCount = responseData.LoginCount.ToString();
        dictionary.Add("通算ログイン日数", loginCount);

        var totalGold = responseData.TotalGold.ToString();
        dictionary.Add("累計Aコイン", totalGold);

        var totalExp = responseData.TotalExp.ToString();
        dictionary.Add("累計経験値", totalExp);

        dictionary.Add("title_2", "ソロプレイ");

        var totalPlayCount = responseData.TotalPlayCount.ToString();
        dictionary.Add("総プレイ数", totalPlayCount);

        var totalWinCount = responseData.TotalWinCount.ToString();
        dictionary.Add("総クリア数", totalWinCount);

        var totalNoContinueCount = responseData.TotalNoContinueCount.ToString();
        dictionary.Add("総ノーコン数", totalNoContinueCount);

        dictionary.Add("title_3", "マルチプレイ");

        var totalFreeWinCount = responseData.TotalFreeWinCount.ToString();
        dictionary.Add("フリーマッチ勝利数", totalFreeWinCount);

        var freeWinSuccessionNum = responseData.FreeWinSuccessionNum.ToString();
        dictionary.Add("フリーマッチ現在連勝数", freeWinSuccessionNum);

        var freeWinHeighestSuccessionNum = responseData.FreeWinHeighestSuccessionNum.ToString();
        dictionary.Add("フリーマッチベスト連勝数", freeWinHeighestSuccessionNum);

        var totalRankWinCount = responseData.TotalRankWinCount.ToString();
        dictionary.Add("ランクマッチ勝利数", totalRankWinCount);

        var rankWinSuccessionNum = responseData.RankWinSuccessionNum.ToString();
        dictionary.Add("ランクマッチ現在連勝数", rankWinSuccessionNum);

        var rankWinHeighestSuccessionNum = responseData.RankWinHeighestSuccessionNum.ToString();
        dictionary.Add("ランクマッチベスト連勝数", rankWinHeighestSuccessionNum);

        dictionary.Add("title_4", "カード");

        var cardEvolutionCount = responseData.CardEvolutionCount.ToString();
        dictionary.Add("カード進化数", cardEvolutionCount);

        var cardCraftCount = responseData.CardCraftCount.ToString();
        dictionary.Add("カードクラフト数", cardCraftCount);

        dictionary.Add("title_5", "使用回数上位5パートナー");

        foreach (var key in dictionary.Keys)
        {
            GameObject obj = null;
            // Splitting title_3 on '_' gives "title" as its first part; data labels contain no
            // underscore, so their first part is the whole label and they become data rows.
            var strArray = key.Split('_');
            if (strArray[0] == "title")
            {
                obj = Instantiate(this.userHistoryTitlePrefab);
                obj.GetComponent<UserHistoryTitle>().SetUserHistoryTitle(dictionary[key]);
            }
            else
            {
                obj = Instantiate(this.userHistoryDataPrefab);
                obj.GetComponent<UserHistoryData>().SetData(key, dictionary[key]);
            }
            this.scrollContents.ItemList.Add(obj);
        }

        var rankingCtr = this.partnerRankingObject.GetComponent<PartnerRankingController>();
        var index = 0;
        // Partners with zero uses are dropped and the rest ordered by use count, highest first;
        // with counts 3, 0 and 7, the 7 fills slot 0 and the 3 fills slot 1. OrderByDescending is
        // stable, so ties keep response order. The ranking lists need a slot for each remaining
        // partner, because index is passed straight to them.
        var partnerList = responseData.PartnerUsedDatas.Where(x => 0 < x.UsedCount).ToList();
        partnerList = partnerList.OrderByDescending(x => x.UsedCount).ToList();
        foreach (var partner in partnerList)
        {
            rankingCtr.SetPartnerData(index, partner.PartnerId, partner.UsedCount.ToString()+"回");
            ++index;
        }
        // Added last so the ranking block sits below the title_5 header, and ReSize runs only
        // after every item is in place.
        this.scrollContents.ItemList.Add(this.partnerRankingObject);

        this.scrollContents.ReSize();
    }
}
