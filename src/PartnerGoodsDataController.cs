/*
 * Builds the partner goods window. On start it fills the header and the status panel for the
 * active partner, then fills each goods slot with one reward from that partner's reward group. The
 * partner select dialog, opened from the header or by tapping the status panel, feeds a chosen id
 * into ChangePartner. Exchange, partner change and costume change all follow the same pattern:
 * send a request to the server, wait behind BlockingUi, update the cached data in
 * OutGameDataContainer on response, and reload this window through asyncReplaceWindow so every
 * slot is rebuilt from the new state.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each entry of PartnerGooodsPrefabs is one slot, and slot i shows rewards whose LineId is i + 1,
/// so the array order fixes which reward line lands in which slot.
/// </summary>
public class PartnerGoodsDataController : MonoBehaviour
{
    [SerializeField]
    PrefabLoader WindowHeaderPrefab;

    [SerializeField]
    PrefabLoader PartnerStatusPrefab;

    [SerializeField]
    PrefabLoader[] PartnerGooodsPrefabs;

    void Start()
    {
        var header = WindowHeaderPrefab.GetScript<WindowHeaderManager>();
        var window = this.gameObject.GetComponent<Window>();
        // The second button opens the same partner select dialog as tapping the status panel, and
        // both routes lead to ChangePartner.
        header.SetHeaderText("パートナー", "戻る", () => {
            window.asyncCloseWindow(string.Empty);
        }, "変更", () => {
            var dialog = TransitionSystem.openDialog<PartnerSelectDialogController>("Dialog/PartnerSelectDialog");
            dialog.SetCallBack(partnerId => {
                this.ChangePartner(partnerId);
            });
        });

        // The active partner id is read from the cached user model. Every later lookup uses it:
        // the owned partner record, the master partner data and the reward group.
        var activePartnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
        var userPartnerModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserPartner(activePartnerId);
        var partnerModel = PartnerDataModel.GetPartner(activePartnerId);

        var partnerStatusController = PartnerStatusPrefab.GetScript<PartnerStatusController>();
        partnerStatusController.SetParameter(userPartnerModel);
        partnerStatusController.OnTapFunc = () => {
            var dialog = TransitionSystem.openDialog<PartnerSelectDialogController>("Dialog/PartnerSelectDialog");
            dialog.SetCallBack(partnerId => {
                this.ChangePartner(partnerId);
            });
        };

        var goodsCount = this.PartnerGooodsPrefabs.Length;
        var userRewards = PartnerRewardModel.GetPartnerReward(partnerModel.ModelData.RewardGroup);
        // Sorts ascending by Priority, so within a line the reward with the lowest priority value
        // is offered first.
        userRewards.Sort((x, y) => { return x.ModelData.Priority - y.ModelData.Priority; });

        // Exchange records of type "partner". Their ExchangeIds mark which rewards the user has
        // already exchanged at least once.
        var exchanges = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserExchanges("partner");
        var exchangedIds = exchanges.Select(x => x.ModelData.ExchangeId).ToList();

        for (var i = 0; i < goodsCount; i++) {
            var lineId = i + 1;
            var PartnerGoods = this.PartnerGooodsPrefabs[i].GetScript<PartnerItemController>();

            // A reward is in play when its StartAt is missing or has passed, and its EndAt is
            // missing or still ahead. For example, an EndAt of today 12:00 drops the reward from
            // 12:00 on.
            List<PartnerRewardModel> rewardModels = userRewards.FindAll(x
                => x.ModelData.LineId == lineId
                && (!x.ModelData.StartAt.HasValue || (x.ModelData.StartAt <= System.DateTime.Now))
                && (!x.ModelData.EndAt.HasValue || (System.DateTime.Now < x.ModelData.EndAt))
            );
            // A line with no reward in play hides its slot rather than showing stale data.
            if (rewardModels.Count == 0) {
                this.PartnerGooodsPrefabs[i].gameObject.SetActive(false);
                continue;
            } else {
                this.PartnerGooodsPrefabs[i].gameObject.SetActive(true);
            }

            // Takes the first reward, in priority order, that has no exchange record yet. For
            // example, with rewards A, B, C at priorities 1, 2, 3 and only A exchanged, the slot
            // shows B.
            var userReward = rewardModels.Find(x => {
                int index = exchangedIds.FindIndex(e => e == x.ModelData.ExchangeId);
                return index < 0;
            });
            // When every reward on the line has a record, the slot falls back to the last one, the
            // highest priority value. In the example above, with A, B and C all exchanged, it
            // shows C.
            if (userReward == null) {
                userReward = rewardModels.Last();
            }
            // Stays null when the chosen reward has never been exchanged. PartnerItemController
            // treats that as a count of zero.
            var userExchange = exchanges.Find(x => x.ModelData.ExchangeId == userReward.ModelData.ExchangeId);
            PartnerGoods.SetParameter(userPartnerModel, userExchange, partnerModel, userReward, this.DoExchange);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Opens the costume select dialog. The chosen id goes to ChangeCostume.
    /// </summary>
    public void OnChangeCostume()
    {
        var dialog = TransitionSystem.openDialog<CostumeSelectDialogController>("Dialog/CostumeSelectDialog");
        dialog.SetCallBack(costumeId => {
            this.ChangeCostume(costumeId);
        });
    }

    /// <summary>
    /// Asks the user to confirm the exchange, with the item name formatted into the message. The
    /// server request is sent only from the positive button.
    /// </summary>
    void DoExchange(PartnerRewardModel model)
    {
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", string.Format(R_M.Msg("1_1_1", string.Empty), model.ModelData.ItemName), false);
        TransitionSystem.bindDialogPositiveButton(() => {
            var positiveText = TransitionSystem.GetDialogPositiveButtonText();
            if(positiveText != null) {
                positiveText.text = "購入";
            }
            var negativeText = TransitionSystem.GetDialogNegativeButtonText();
            if (negativeText != null) {
                negativeText.text = "キャンセル";
            }

            // The partner id is read again at confirm time and sent as partner_id with the
            // reward's exchange_id.
            var activePartnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;

            var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
            var jsonApi = Singleton<JsonApiModel>.Instance;

            var registerParams = new Dictionary<string, string>();
            registerParams.Add("partner_id", activePartnerId);
            registerParams.Add("exchange_id", model.ModelData.ExchangeId);
            SuccessResponse response = null;
            bool isFailed = false;
            // The response is only captured here. BlockingUi keeps polling the lambda below until
            // response is non-null or the request has failed.
            jsonApi.GetRequest<SuccessResponse>(
                uri: "partner/medal_change",
                param: registerParams,
                headers: sessionModel.GetHeaderData()).Subscribe(res => {
                    response = res;
                }, ex => isFailed = true);

            // On a successful response, the local cache is updated to match: the reward's UseMedal
            // is subtracted from the partner's medals and the exchange count is incremented. On
            // failure, the callback returns true without reloading the window.
            this.BlockingUi(() => {
                if (response != null) {
                    if(response.Success) {
                        var userPartnerModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserPartner(activePartnerId);
                        userPartnerModel.ModelData.Medal -= model.ModelData.UseMedal;
                        SingletonMonoBehaviour<OutGameDataContainer>.Instance.IncrementPartnerExchanges(model);

                        // Only card and costume rewards change local inventory here. Scenario and
                        // item rewards need no cached update in this method.
                        switch(model.ModelData.ItemType) {
                            case "card":
                                SingletonMonoBehaviour<OutGameDataContainer>.Instance.AddCard(model.ModelData.ItemId, model.ModelData.Amount);
                                break;
                            case "scenario":
                                break;
                            case "costume":
                                // Costume counts are kept per ItemId. A new id is added with
                                // Amount and an existing one is increased by it.
                                var userCostumeItems = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCostumeItems;
                                if(userCostumeItems.ContainsKey(model.ModelData.ItemId)) {
                                    userCostumeItems[model.ModelData.ItemId] += model.ModelData.Amount;
                                } else {
                                    userCostumeItems.Add(model.ModelData.ItemId, model.ModelData.Amount);
                                }
                                break;
                            case "item":
                                break;
                        }
                    }
                    // The window is reloaded even when Success is false, so the slots are rebuilt
                    // from whatever state the cache holds.
                    this.gameObject.GetComponent<Window>().asyncReplaceWindow("PartnerGoodsWindow", true);
                    return true;
                }
                return isFailed;
            });
        });
        TransitionSystem.bindDialogNegativeButton(() => {
            // Do Nothing
        });
    }

    /// <summary>
    /// Waits until no dialog is open, checking once per frame, before asking whether to go to the
    /// partner quest. This lets the select dialog close first.
    /// </summary>
    IEnumerator MovePartnerQuest()
    {
        while(TransitionSystem.GetDialogObject() != null) {
            yield return null;
        }
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("1_1_6", "パートナークエストに移動しますか？"), false);
        TransitionSystem.bindDialogPositiveButton(() => {
            this.gameObject.GetComponent<Window>().asyncForceReplaceWindow("QuestSoloPartnerWindow");
        });
    }

    /// <summary>
    /// Called with the id chosen in the select dialog. A partner the user does not own leads to the
    /// partner quest prompt instead of a server call.
    /// </summary>
    void ChangePartner(string partnerId)
    {
        if(!SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserPartners.ContainsKey(partnerId)) {
            this.StartCoroutine(this.MovePartnerQuest());
            return;
        }

        var activePartnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
        // Closing the dialog on the already active partner passes back its id, and that case ends
        // here with no request.
        if (activePartnerId == partnerId) {
            return;
        }

        var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var jsonApi = Singleton<JsonApiModel>.Instance;

        var registerParams = new Dictionary<string, string>();
        registerParams.Add("partner_id", partnerId);
        SuccessResponse response = null;
        bool isFailed = false;
        jsonApi.GetRequest<SuccessResponse>(
            uri: "partner/partner_change",
            param: registerParams,
            headers: sessionModel.GetHeaderData()).Subscribe(res => {
                response = res;
            }, ex => isFailed = true);

        this.BlockingUi(() => {
            if (response != null) {
                // Only the cached PartnerId is updated. The reload that follows fetches the new
                // partner's status and rewards in Start.
                SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId = partnerId;
                this.gameObject.GetComponent<Window>().asyncReplaceWindow("PartnerGoodsWindow", true);
                return true;
            }
            return isFailed;
        });
    }

    void ChangeCostume(string costumeId)
    {
        // The costume is changed for the active partner, and choosing the costume it already wears
        // sends nothing.
        var activePartnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
        var userPartnerModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserPartner(activePartnerId);
        if (userPartnerModel.ModelData.CostumeId == costumeId) {
            return;
        }

        var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var jsonApi = Singleton<JsonApiModel>.Instance;

        var registerParams = new Dictionary<string, string>();
        registerParams.Add("partner_id", activePartnerId);
        registerParams.Add("costume_id", costumeId);
        SuccessResponse response = null;
        bool isFailed = false;
        jsonApi.GetRequest<SuccessResponse>(
            uri: "partner/costume_change",
            param: registerParams,
            headers: sessionModel.GetHeaderData()).Subscribe(res => {
                response = res;
            }, ex => isFailed = true);

        this.BlockingUi(() => {
            if (response != null) {
                var tmpUserPartnerModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetUserPartner(activePartnerId);
                tmpUserPartnerModel.ModelData.CostumeId = costumeId;
                this.gameObject.GetComponent<Window>().asyncReplaceWindow("PartnerGoodsWindow", true);
                return true;
            }
            return isFailed;
        });
    }
}
