/*
 * Fetches the users the player follows and passes them to the FriendFollowDataController on the
 * parent when the window opens. preProcessing sends a GET to "friend/follow_list" with the session
 * headers. The success callback converts each profile to a ProfileModel, records the count on the
 * shared user model and marks the load done. The error callback only logs and marks the load done,
 * adding nothing to the list and leaving the stored count untouched.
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

public class FriendFollowWindowController : WindowControllerAbstract
{
    /// <summary>
    /// Stays false until the request's success or error callback runs, so the window waits for
    /// the request to finish.
    /// </summary>
    private bool isCompleate = false;
    private List<Revolve.Models.ProfileModel> followModelList = new List<Revolve.Models.ProfileModel>();

    public override void preProcessing()
    {
        var sessionModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
        var dataModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance;
        apiModel.GetRequest<Revolve.ApiResponseData.FollowListResponse>("friend/follow_list", sessionModel.GetHeaderData())
            .Subscribe(res =>
            {
                foreach (Revolve.ModelData.ProfileModelData profileData in res.FollowList)
                {
                    // Unlike the mutual-follow and follower lists, profiles here keep the State
                    // value the server sent.
                    this.followModelList.Add(profileData.ToModel<Revolve.Models.ProfileModel, Revolve.ModelData.ProfileModelData>());
                }
                // The stored follow count is the number of entries converted, not a count field
                // from the response; 5 returned profiles give FollowCount 5.
                dataModel.UserModel.ModelData.FollowCount = this.followModelList.Count;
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
        Debug.Log("FriendFollowWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("FriendFollowWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var friendFollow = this.parent.GetComponent<FriendFollowDataController>();
        friendFollow.SetFollwerProfileData(this.followModelList);
    }

    public override void onWindowClose()
    {
        Debug.Log("FriendFollowWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
