/*
 * Drives the mission screen. It picks a tab and builds that tab's list of (user progress, master
 * definition) pairs from MissionManager. It hands the list to MissionListController and handles
 * the taps that come back from each row. StartMissionList must run before any tab or row
 * interaction, because it registers ShowMissionList as the tab callback and selects the first tab.
 * ShowMissionType holds the tab last shown; the receive flow reads it to decide how to update
 * local mission data and which tab to redraw. A reward claim blocks the UI until a shared flag is
 * set by the success dialog's button or by the error path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Config;
using Revolve.Utility.Resource;

public class MissionDataController : MonoBehaviour
{  
    /// <summary>
    /// Values match MissionTabController.MissionTabTypes numerically (0, 1, 2), since tab indices
    /// travel between the two classes as plain ints and are cast straight to this enum.
    /// </summary>
    public enum MissionTypes
    {
        Event = 0, 
        Normal, 
        Achieve 
    }


    [SerializeField]
    private PrefabLoader windowHeader;
    bool isPurchaseStarted = false;
    [SerializeField] private MissionListController listController;
    [SerializeField] private MissionTabController tabController;

    

    /// <summary>
    /// Set on every ShowMissionList call and read inside OnRecieve's response handler. That handler
    /// runs when the response arrives, so it sees the tab shown at that moment, not at the time of
    /// the tap.
    /// </summary>
    MissionTypes ShowMissionType;

    //初期化
    private void Start()
    {
        var headerMamager = windowHeader.GetScript<WindowHeaderManager>();
        var window = GetComponent<Window>();
        // The back action asks the TransitionSystem instance keyed by this object's parent name to
        // go back, so the object must stay under the parent whose name keys that instance.
        headerMamager.SetHeaderText("ミッション", "戻る", () =>
        {
            var ts = TransitionSystem.getInstance(this.transform.parent.name);
            ts.back();
        }, string.Empty, null);
    }
 
    // Update is called once per frame
    private void Update()
    {
       
        
    }

	public void StartMissionList()
	{
        tabController.SetCallback(ShowMissionList);
		// イベントタブがあるかどうか
		int eventMissionCount = (MissionManager.GetEventMissions().Count);
		// The Event tab opens first only when at least one event mission exists; otherwise Normal
		// (index 1) is shown. The tab visuals and the list are set by separate calls, so both are
		// needed to keep them in step.
		if (eventMissionCount > 0) {
            tabController.SetMissionTab(MissionTabController.MissionTabTypes.Event);
            ShowMissionList(0);
		} else {
            tabController.SetMissionTab(MissionTabController.MissionTabTypes.Normal);
            ShowMissionList(1);
		}
	}

    /// <summary>
    /// n is a tab index equal to a MissionTypes value. Any other value leaves list null, and
    /// MissionListController then supplies no item name for any index.
    /// </summary>
    public void ShowMissionList(int n) {
        List<System.Tuple<UserMissionModelData, MasterMissionModel>> list = null;
        ShowMissionType = (MissionTypes)n;
        if (n == (int)MissionTypes.Event) {
            var missions = MissionManager.GetEventMissions(); 
            // Event and Achieve missions are sorted by State descending. With states 0 to 3,
            // received (3) and claimable (2) rows come before in-progress ones, and ties keep
            // MissionManager's order. Normal missions keep MissionManager's order unchanged.
            list = missions.Select(x => new System.Tuple<UserMissionModelData, MasterMissionModel>(x.Item1,x.Item2))
                .OrderByDescending(x => x.Item1.State).ToList();
            }
            else if (n == (int)MissionTypes.Normal) {
            var missions = MissionManager.GetNormalMissions(); 
            list = missions.Select(x => new System.Tuple<UserMissionModelData, MasterMissionModel>(x.Item1,x.Item2))
                .ToList();
        }
        else if (n == (int)MissionTypes.Achieve) {
            var missions = MissionManager.GetAchieveMissions(); 
                list = missions
                .Select(x => new System.Tuple<UserMissionModelData, MasterMissionModel>(x.Item1,x.Item2))
                .OrderByDescending(x => x.Item1.State).ToList();
		}
		// OnRecieve is handed down to every row, which calls it with its master model and its
		// current state when tapped.
		listController.SetMissionItemlList(list ,OnRecieve);

    }
    /// <summary>
    /// 受け取り押下時のコールバック
    /// </summary>
    public void OnRecieve(MasterMissionModel model, int state) {
        // State 2 (achieved) starts the reward claim. Any other state with a LinkWindow instead
        // offers to open that window.
        if (state == 2)
        {
            TransitionSystem.openDialog("Dialog/NoButtonDialog", "通信中", false);
            var req = new Dictionary<string, string>();
            req.Add("mission_id", model.ModelData.MissionId);
            // The blocking predicate and the response callbacks both capture this flag. The UI
            // stays blocked until it turns true, which happens only after the success dialog's
            // button is pressed or the request fails.
            var open = false;
            
            FrontWindowEffecter.BlockingUi(this, () =>
            {
                if(open) return true;
                else return false;
            });
            var sessionmodel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
            var apiSingleton = Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance;
                  // Sends mission_id with the session headers; the response carries the reward id
                  // and amount that are then granted through ReceiveManager.
                  apiSingleton.GetRequest<MissionRecieveResponse>("mission/receive", req, sessionmodel.GetHeaderData())
                .Subscribe(res =>
            {
                if (model.ModelData.AppsFlyer == 1)
                {
                    AppsFlyerHelper.SendMissionClear(model.ModelData.MissionId);
                }
                ReceiveManager.RecieveItem(res.RewardId, res.RewardAmount);
                // Normal missions are recycled. The local entry is marked received (3), its id is
                // cleared and OpenAt is pushed forward by NormalMissionRestartHours, which makes
                // MissionItemController show the waiting countdown for that slot. Other types are
                // only recorded as received by id.
                if (ShowMissionType == MissionTypes.Normal)
                {
                    var mission = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.Mission.UserNormalMissionDataList.
                    Find(x => x.MissionId == model.ModelData.MissionId);
                    mission.State = 3;
                    mission.MissionId = null;
                    mission.OpenAt = DateTime.Now.AddHours(Revolve.Config.Config.Mission.NormalMissionRestartHours);
                }
                else
                {
                    Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.Mission.UserReceivedMissionIds.Add(model.ModelData.MissionId);
                }
                TransitionSystem.closeDialog(false);
                // The progress dialog closes before the result dialog opens. The list is redrawn
                // and the block lifted only from that dialog's button, so refreshed states appear
                // after the player acknowledges.
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_4_1", string.Empty), true);
						TransitionSystem.bindDialogPositiveButton(() =>
						{
							TransitionSystem.closeDialog(false);
                            ShowMissionList((int)ShowMissionType);
							open = true;

						},true);
            }, error =>
            {
                // On error the progress dialog is closed and the block is lifted.
                TransitionSystem.closeDialog(false);
                open = true;

            }); 


        }
        else if (!string.IsNullOrEmpty(model.ModelData.LinkWindow))
        {
            // A mission that is not claimable but has a LinkWindow asks for confirmation, quoting
            // its description, then opens the linked window through this object's Window
            // component.
            TransitionSystem.openDialog("Dialog/TwoButtonDialog", string.Format("「{0}」\n今すぐ挑戦しますか？", model.ModelData.Description), false);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                var window = gameObject.GetComponent<Window>();
                window.asyncOpenWindow(model.ModelData.LinkWindow);
            }, false);


        }

    }

    




}
