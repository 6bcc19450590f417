/*
 * Renders one mission row from a user-progress record and its master definition, and routes the
 * row's button to a callback supplied by the list. SetMissionItem picks one of two layouts. When
 * OpenAt is null or past, it shows the normal row: title, reward icon and amount, progress or
 * claim state, and an optional deadline. Otherwise it shows a waiting panel with a countdown.
 * Update refreshes that waiting panel every frame and re-runs SetMissionItem once the wait ends
 * for a mission that still has an id. SetMissionItem must run before Update or OnButtonEnter, as
 * both read the stored models.
 */
using System;
using System.Linq;
using Revolve.ApiResponseData;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class MissionItemController : MonoBehaviour
{
    private UserMissionModelData userModel;
    private MasterMissionModel missionModel;
    /// <summary>
    /// Supplied by MissionListController and ultimately MissionDataController.OnRecieve; it
    /// receives the master model and the user's state at tap time.
    /// </summary>
    private Action<MasterMissionModel, int> onReceive = null;
    [SerializeField]
    private GameObject MissionTitleObject = null;
    [SerializeField]
    private GameObject MissionRewardIconObject = null;
    [SerializeField]
    private GameObject MissionRewardAmountObject = null;
    [SerializeField]
    private GameObject MissionProgressObject = null;
    [SerializeField]
    private GameObject MissionReceiveIconObject = null;
    [SerializeField]
    private GameObject MissionReceiveButtonObject = null;
    [SerializeField]
    private GameObject MissionOpenWaitObject = null;
    [SerializeField]
    private GameObject MissionOpenWaitTitleObject = null;
    [SerializeField]
    private GameObject MissionOpenWaitTimeObject = null;
    [SerializeField]
    private DigitalFadeIn fadein;
   

    [SerializeField] 
    private GameObject LimitBar;
    [SerializeField] 
    private Text LimitText;

    /// <summary>
    /// 初期化
    /// </summary>
    public  void Clear()
    {
       
    }

    /// <summary>
    /// データ注入
    /// </summary>
    public void SetMissionItem(UserMissionModelData user, MasterMissionModel model, Action<MasterMissionModel,int> callback)
    {
        userModel = user;
        missionModel = model;
        onReceive = callback;
        // The deadline bar is hidden up front and shown again only when the master model has an
        // end time, so a reused row never keeps a previous mission's deadline.
        LimitBar.SetActive(false);

        // オープン時間がnullもしくはメモリの時間より前ならば
        if (user.OpenAt == null || user.OpenAt <= DateTime.Now)
        {
            MissionReceiveButtonObject.SetActive(true);
            MissionOpenWaitObject.SetActive(false);
            // デスクリプションタイトルの反映
            MissionTitleObject.GetComponent<Text>().text = model.ModelData.Description;
            // 報酬アイコンの反映
            StartCoroutine(AssetBundleHelper.LoadFlexible(model.ModelData.RewardId,
                s => { MissionRewardIconObject.GetComponent<Image>().sprite = s; }));
            // 報酬の数量の反映
            MissionRewardAmountObject.GetComponent<Text>().text = model.ModelData.RewardAmount.ToString();

            // 未達成 0,　アクティブ 1 , 達成 2 , 報酬受取済み 3
            if (user.State == 3)
            {
                // For state 3 (received), the Button component is disabled while its object stays
                // active. Update therefore does not mistake this row for a waiting one.
                MissionProgressObject.GetComponent<Text>().text = "受取済み";
                MissionReceiveIconObject.SetActive(false);
                MissionReceiveButtonObject.GetComponent<Button>().enabled = false;
            }
            else if (user.State == UserMissionModel.MissionState.Succeed)
            {
                // Claimable rows show the receive icon and enable the button, so a tap reaches
                // OnRecieve with state 2.
                MissionProgressObject.GetComponent<Text>().text = string.Empty;
                MissionReceiveIconObject.SetActive(true);
                MissionReceiveButtonObject.GetComponent<Button>().enabled = true;
            }
            else
            {
                // In-progress rows show ClearCount/Amount, for example 3/10. The button is enabled
                // only when a LinkWindow exists, so the tap offers navigation rather than a claim.
                MissionProgressObject.GetComponent<Text>().text = user.ClearCount.ToString() + "/" + model.ModelData.Amount;
                MissionReceiveIconObject.SetActive(false);
                MissionReceiveButtonObject.GetComponent<Button>().enabled = false;
                if (!string.IsNullOrEmpty(model.ModelData.LinkWindow))
                {
                    MissionReceiveButtonObject.GetComponent<Button>().enabled = true;
                    
                }

                
            }

            // GetEndTime returns a nullable time; with no end time the limit bar stays hidden from
            // the reset above.
            var endtime = model.GetEndTime();
            if (endtime != null)
            {
                LimitText.text = TimeConverter.GetRemainingTime(endtime.Value);
                LimitBar.SetActive(true);
            }
        }
        else
        {
            // Hiding the receive button is what marks this row as waiting for Update. The
            // countdown uses only the Hours, Minutes and Seconds components, which never exceed
            // 23, 59 and 59.
            MissionReceiveButtonObject.SetActive(false);
            MissionOpenWaitObject.SetActive(true);
            var remaining = user.OpenAt.Value - DateTime.Now;
            MissionOpenWaitTimeObject.GetComponent<Text>().text = "開始まであと、" + string.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
         
        }

    }

    private void Update()
    {
        // Only rows in the waiting layout, detected by the inactive receive button, do any
        // per-frame work.
        if (!MissionReceiveButtonObject.activeSelf)
        {

            if (userModel.OpenAt.Value > DateTime.Now)
            {
                var time = userModel.OpenAt.Value - DateTime.Now;
                MissionOpenWaitTimeObject.GetComponent<Text>().text = "開始まであと、" + string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                // The dot count 3 - Seconds % 4 cycles through 3, 2, 1 and 0 as time passes; for
                // example, 13 seconds left gives 3 - 1 = 2 dots.
                MissionOpenWaitTitleObject.GetComponent<Text>().text = "ミッション検索中" +
                    string.Concat(Enumerable.Repeat("。", 3 - time.Seconds % 4).ToArray());
            }
            // イベントミッションのはじめだった場合のみ
            else if (!string.IsNullOrEmpty(userModel.MissionId))
            {
                // Once the wait ends and the mission still has an id, the row is rebuilt from the
                // same models. This reactivates the receive button and leaves the waiting layout.
                SetMissionItem(userModel, missionModel, onReceive);
            }
            // 受け取り済みの場合
            
            else
            {
                // With no mission id the row stays waiting past OpenAt. The counter is pinned at
                // 00:00:00, and Seconds % 4 of the elapsed time gives 0 to 3 growing dots.
                var time = DateTime.Now - userModel.OpenAt.Value;
                MissionOpenWaitTimeObject.GetComponent<Text>().text = "開始まであと、" + string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
                MissionOpenWaitTitleObject.GetComponent<Text>().text = "ミッション検索中" +
                    string.Concat(Enumerable.Repeat("。", time.Seconds % 4).ToArray());
            }



        }

    }

    

    public void OnButtonEnter()
    {
        // Taps are ignored while the fade-in effect runs; otherwise the stored state decides what
        // OnRecieve does.
        if(!fadein.EffectEnable)
        onReceive(missionModel, userModel.State);
    }
}
