/*
 * Before the present box opens, asks the server for presents and merges them into the presents
 * already held by the data container. Once the request succeeds or fails, the window is allowed to
 * open and the merged map is passed to the data controller for drawing. The map is keyed by
 * present id and is shared between pre-processing, the response handler and onWindowOpen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

public class PresentBoxWindowController : WindowControllerAbstract
{
    private bool isCompleate; // データ取得が終わるまでkeepする
    /// <summary>
    /// Present id to model. It is taken from the data container in preProcessing and filled further
    /// by the server response.
    /// </summary>
    private Dictionary<string, UserPresentModel> presentAllMap;

    public PresentBoxWindowController()
    {

    }

    public override void preProcessing()
	{
        // データ取得
        var dataContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        presentAllMap = dataContainer.UserPresentMap;
        // The newest held present by creation time. Its id is sent as present_id, or "0" when the
        // map is empty.
        var loadedLatest = presentAllMap.Values.OrderByDescending(x => x.CreatedAtDateTime).FirstOrDefault();

        var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var api = Singleton<JsonApiModel>.Instance;
        api
            .GetRequest<UserPresentListResponse>(
                "user/present_list",
                new Dictionary<string, string>() { { "present_id", loadedLatest != null ? loadedLatest.ModelData.PresentId : "0" } },
                sessionModel.GetHeaderData()
            )
            .Subscribe(res =>
            {
                foreach(var p in res.PresentDataList)
                {
                    // The indexer overwrites an entry with the same present id rather than
                    // throwing as Add would, so a present the server sends again just replaces the
                    // held one.
                    presentAllMap[p.PresentId] = p.ToModel<UserPresentModel, UserPresentModelData>();
                }
                // The flag is set here or in the error handler below. If the request never answers,
                // isPreProcessing keeps returning true and the window never opens.
                this.isCompleate = true;
            }, ex =>
            {
                // On failure the window still opens, showing only the presents that were already
                // held.
                Debug.LogException(ex);
                this.isCompleate = true;
            });
        // This runs right after Subscribe, so entries from the response may be added to
        // presentAllMap after this call.
        dataContainer.SetPresentMap(presentAllMap);
    }

	public override bool isPreProcessing()
	{
        return !this.isCompleate;
    }

	public override void onWindowCreate()
	{
		Debug.Log("PresentBoxWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("PresentBoxWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var controller = this.parent.GetComponent<PresentBoxDataController>();
        controller.DrawList(this.presentAllMap);
    }

	public override void onWindowClose()
	{
		Debug.Log("PresentBoxWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
