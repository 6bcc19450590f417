/*
 * Prepares the my-page top window from the "main/interval" response. That response is taken from
 * the container's ResponseCache when present, and otherwise fetched and cached. ApiResult spreads
 * it into the shared mission data and update flags, makes sure the parent object is active, and
 * starts loading on MyPageTopDataController. Open and close are forwarded to that same controller.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve;
using UniRx;

public class MypageTopWindowController : WindowControllerAbstract
{
    private bool isCompleate = false;
    private MyPageTopDataController dataController = null;
    private Revolve.ApiResponseData.MyPageResponse responseCache = null;
    public override void preProcessing()
    {
        var responceCache = Rev.Instance.ResponseCache.MypageData;
        // A cached response skips the request entirely. Only when none is cached is a new one
        // fetched and stored for later visits.
        if (responceCache == null)
        {
            var sessionModel = Rev.Instance.SessionModel;
            var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
            apiModel.GetRequest<Revolve.ApiResponseData.MyPageResponse>("main/interval", sessionModel.GetHeaderData())
               .Subscribe(res => {
                   Rev.Instance.ResponseCache.MypageData = res;
                   this.ApiResult(res);
               });
        }
        else
        {
            this.ApiResult(responceCache);
        }
    }

    private void ApiResult(Revolve.ApiResponseData.MyPageResponse res)
    {
        Rev.Instance.Mission.InsertReceivedList(res.AchieveMission);
        Rev.Instance.Mission.InsertReceivedList(res.EventMission);
        Rev.Instance.Mission.InsertModelList(res.NormalMission);
        Rev.Instance.Mission.UserActionData = res.ActionData;
        Rev.Instance.Mission.SetUserPartnerActionData(res.PartnerActionData);
        // A present count of 0 leaves IsUpdatePresent as it is, since this method never clears the
        // flag.
        if (0 < res.PresentCount)
        {
            Rev.Instance.IsUpdatePresent = true;
        }
        string infoId = (res.LastInformationId != null) ? res.LastInformationId : "0";
        // A null LastInformationId becomes "0", which never raises the flag. An id such as "42"
        // that is missing from InformationMap sets IsUpdateInformation.
        if (!Rev.Instance.InformationMap.ContainsKey(infoId) && infoId != "0")
        {
           Rev.Instance.IsUpdateInformation = true;
        }
        // The parent is activated before its data controller starts loading.
        if (!this.parent.activeSelf)
        {
            this.parent.SetActive(true);
        }
        this.dataController = this.parent.GetComponent<MyPageTopDataController>();
        this.dataController.StartLoading();
        this.isCompleate = true;
    }
    public override bool isPreProcessing()
    {
        if (isCompleate)
        {
            // Two stages: true until ApiResult has run, then true until the data controller
            // reports IsComplete.
            return !(this.dataController != null && this.dataController.IsComplete);
        }
        return true;
    }

    public override void onWindowCreate()
    {
        Debug.Log("MypageTopWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MypageTopWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var mypageTop = this.parent.GetComponent<MyPageTopDataController>();
        mypageTop.Open();
    }

    public override void onWindowClose()
    {
        Debug.Log("MypageTopWindowController onWindowClose");
        // Uses the controller stored by ApiResult, while onWindowOpen looks it up again with
        // GetComponent.
        this.dataController.Close();
    }

    public override void onUpdate()
    {
    }
}
