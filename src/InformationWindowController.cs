/*
 * Brings the notice list up to date before the window opens and then has InformationDataController
 * draw it. preProcessing picks the most recently updated entry already held in the shared
 * InformationMap and sends its id to "user/information_list". It then merges each returned entry
 * into the same dictionary by id. isPreProcessing stays true until a callback sets isCompleate.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using System.Collections.Generic;
using Revolve;
using Revolve.ApiModels;
using System.Linq;
using Revolve.Models;
using UniRx;

public class InformationWindowController : WindowControllerAbstract
{
    private bool isCompleate = false;
    private Dictionary<string, MasterInformationModel> infoAllMap;

    public override void preProcessing()
    {
        var data = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance;
        infoAllMap = data.InformationMap;
        // Sorting by UpdatedAtDateTime in descending order and taking the first entry picks the
        // newest one. With id "5" updated earlier and id "7" updated later, top is id "7"; with an
        // empty map top is null.
        var top = infoAllMap.Values
            .OrderByDescending(x => x.UpdatedAtDateTime)
            .FirstOrDefault();
        var sessionModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
        var parameter = new Dictionary<string, string>();

        // When no entry is cached, the request is sent with information_id "0".
        var infoId = (top != null) ? top.ModelData.InformationId : "0";
        parameter.Add("information_id", infoId);
        apiModel.GetRequest<Revolve.ApiResponseData.MasterInformationListResponse>("user/information_list", parameter, sessionModel.GetHeaderData())
            .Subscribe(res => {
                foreach (Revolve.ModelData.MasterInformationModelData modelData in res.InformationDataList)
                {
                    // Indexer assignment adds new ids and replaces any entry that already has the
                    // same id, so a repeated notice never produces a duplicate key.
                    infoAllMap[modelData.InformationId] = modelData.ToModel<Revolve.Models.MasterInformationModel, Revolve.ModelData.MasterInformationModelData>();
                }
                this.isCompleate = true;
            }, err => {
                Debug.LogException(err);
                this.isCompleate = true;
            });

        // Runs right after the request is sent, handing the container the same dictionary object
        // that the callback fills later.
        data.SetInformationMap(infoAllMap);
    }

    public override bool isPreProcessing()
    {
        return !this.isCompleate;
    }

    public override void onWindowCreate()
    {
        Debug.Log("InformationWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("InformationWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var information = this.parent.GetComponent<InformationDataController>();
        information.DrawList(this.infoAllMap);
    }

    public override void onWindowClose()
    {
        Debug.Log("InformationWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
