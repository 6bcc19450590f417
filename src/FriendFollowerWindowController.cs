/*
 * Loads the player's followers before the window opens and passes them, with the server's follower
 * total, to the FriendFollowerDataController on the parent. preProcessing sends a GET to
 * "friend/follower_list". On success each profile is converted to a ProfileModel and FollowerCount
 * is stored, while an error is only logged. Both callbacks set isCompleate, and isPreProcessing
 * returns its negation.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve;
using Revolve.ApiModels;
using Revolve.Models;
using Revolve.ModelData;
using System.Collections.Generic;
using UniRx;

public class FriendFollowerWindowController : WindowControllerAbstract
{
    private bool isCompleate = false;
    /// <summary>
    /// Taken from FollowerCount in the response rather than from the list length, so it can differ
    /// from followerModelList.Count; it stays 0 if the request fails.
    /// </summary>
    private int nowFollowerNum = 0;
    private List<Revolve.Models.ProfileModel> followerModelList = new List<Revolve.Models.ProfileModel>();

    public override void preProcessing()
    {
        var sessionModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
        var dataModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance;
        apiModel.GetRequest<Revolve.ApiResponseData.FollowerListResponse>("friend/follower_list", sessionModel.GetHeaderData())
            .Subscribe(res => {
                foreach (Revolve.ModelData.ProfileModelData profileData in res.FollowerList)
                {
                    // Every follower profile gets State 3 before conversion, and the converted
                    // model then carries that value.
                    profileData.State = 3;
                    this.followerModelList.Add(profileData.ToModel<Revolve.Models.ProfileModel, Revolve.ModelData.ProfileModelData>());
                }
                this.nowFollowerNum = res.FollowerCount;
                this.isCompleate = true;
            }, err => {
                Debug.LogException(err);
                this.isCompleate = true;
            });
    }

    public override bool isPreProcessing()
    {
        return !this.isCompleate;
    }

    public override void onWindowCreate()
    {
        Debug.Log("FriendFollowerWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("FriendFollowerWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var friendFollower = this.parent.GetComponent<FriendFollowerDataController>();
        // Both values are passed as they stand after preprocessing: the converted list and the
        // server total, or the initial empty list and 0 after a failed request.
        friendFollower.SetFollwerProfileData(this.followerModelList, this.nowFollowerNum);
    }

    public override void onWindowClose()
    {
        Debug.Log("FriendFollowerWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
