/*
 * Loads the mutual-follow list from the server before the window is shown and hands it to the
 * FriendEachFollowDataController on the parent object. preProcessing starts a GET to
 * "friend/mutual_follower_list". The success callback converts each returned profile into a
 * ProfileModel, and both callbacks set isCompleate, which isPreProcessing reports inverted. On
 * error the exception is only logged and nothing is added.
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

public class FriendEachFollowWindowController : WindowControllerAbstract
{
    /// <summary>
    /// Stays false until the request's success or error callback runs, so the window waits for
    /// the request to finish.
    /// </summary>
    private bool isCompleate = false;
    /// <summary>
    /// Starts as an empty list and is never reassigned, so the data controller never receives null.
    /// Entries are appended rather than replaced, so a second preProcessing call on the same
    /// instance would add the profiles again.
    /// </summary>
    private List<Revolve.Models.ProfileModel> followModelList = new List<Revolve.Models.ProfileModel>();

    public override void preProcessing()
    {
        var sessionModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
        var dataModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance;
        apiModel.GetRequest<Revolve.ApiResponseData.EachFollowListResponse>("friend/mutual_follower_list", sessionModel.GetHeaderData())
            .Subscribe(res => {
                foreach (Revolve.ModelData.ProfileModelData profileData in res.EachFollowList)
                {
                    // Every profile from this endpoint gets State 2 before conversion, so the
                    // model built on the next line carries that value.
                    profileData.State = 2;
                    followModelList.Add(profileData.ToModel<Revolve.Models.ProfileModel, Revolve.ModelData.ProfileModelData>());
                }
                this.isCompleate = true;
            }, err => {
                Debug.LogException(err);
                this.isCompleate = true;
            });
    }

    public override bool isPreProcessing()
    {
        // True while the request is still outstanding; either callback turns it false.
        return !this.isCompleate;
    }

    public override void onWindowCreate()
    {
        Debug.Log("FriendEachFollowWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("FriendEachFollowWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        // Runs after preprocessing finished, so the list handed over is the full server result,
        // or empty if the request failed.
        var friendEachFollow = this.parent.GetComponent<FriendEachFollowDataController>();
        friendEachFollow.SetFollwerProfileData(this.followModelList);
    }

    public override void onWindowClose()
    {
        Debug.Log("FriendEachFollowWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
