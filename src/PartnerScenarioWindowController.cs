/*
 * Builds the list of partner scenario quests the user has unlocked and hands it to the data
 * controller on the parent object when the window opens. Unlocking is worked out from three
 * sources: the current partner's reward group, the user's "partner" exchanges, and that partner's
 * quest list. A reward counts only if its item type is "scenario" and its exchange id is among the
 * user's exchanges. Its item id is then matched against quest ids. Pre-processing loads nothing,
 * so the window opens without waiting for data.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using System.Collections.Generic;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using System.Linq;

public class PartnerScenarioWindowController : WindowControllerAbstract
{
	bool isCompleate		= false;			// データ取得が終わるまでkeepする

	public PartnerScenarioWindowController()
	{

	}

	public override void preProcessing()
	{
 		// 開かない可能性があるのでインポートしない
		isCompleate = true;
   }

	public override bool isPreProcessing()
	{
		// Same as !isCompleate: true until preProcessing has set the flag.
		return isCompleate ? false : true;
	}

	public override void onWindowCreate()
	{
		Debug.Log("PartnerScenarioWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("PartnerScenarioWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var nowPartnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
        // パートナーの取得
        var partnerModel = PartnerDataModel.GetPartner(nowPartnerId);
        // パートナーの受け取れるアイテムを取得
        var allPartnerReward = PartnerRewardModel.GetPartnerReward(partnerModel.ModelData.RewardGroup);
        // ユーザーが交換したアイテムのリストを取得
        var exchangedPartnerItems = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserExchanges("partner");
        // 交換したアイテムのIdListを取得
        var exchangedIdsList = exchangedPartnerItems.Select(x => x.ModelData.ExchangeId).ToList();
        // 開放中のscenarioIdListの取得
        var openScenarioIds = allPartnerReward
            .FindAll(x => x.ModelData.ItemType == "scenario" && exchangedIdsList.FindIndex(eid => eid == x.ModelData.ExchangeId) >= 0)
            .Select(x => x.ModelData.ItemId).ToList();
        // 全クエストの取得
        var scenarioAllQuest = ScenarioQuestModel.GetPartnerAllQuest(nowPartnerId);
        // 開放確認済のscenarioQuestにのみ絞る
        var openScenarioQuestList = scenarioAllQuest.FindAll(x => openScenarioIds.FindIndex(id => id == x.ModelData.QuestId) >= 0);
        // Reverses in place the order that GetPartnerAllQuest returned, so the list is drawn
        // last-to-first.
        openScenarioQuestList.Reverse();
        List<QuestCommonData> scenarioQuestList = new List<QuestCommonData>();
        foreach (var scenarioQuestModel in openScenarioQuestList)
        {
            scenarioQuestList.Add(scenarioQuestModel.ToCommonData());
        }
        // The data controller must be a component on the same GameObject as parent; SetQuestList
        // receives an empty list when nothing is unlocked.
        var controller = this.parent.GetComponent<PartnerScenarioDataController>();
        controller.SetQuestList(scenarioQuestList);
    }

	public override void onWindowClose()
	{
		Debug.Log("PartnerScenarioWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
