/*
 * Creates a room on the server before the window opens and shows its id through the
 * MatchRoomHostDataController on the parent. preProcessing sends "room/create_room", and the
 * success callback stores RoomId and sets isCompleate, which isPreProcessing reports inverted.
 * Closing the window forwards to the data controller's OnClose.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using UniRx;
using Revolve.ApiModels;
using Revolve.Models;

public class MatchRoomHostWindowController : WindowControllerAbstract
{
    private bool isCompleate = false;
    /// <summary>
    /// Empty until the request succeeds. Only the success callback assigns it and sets isCompleate,
    /// since no error callback is subscribed.
    /// </summary>
    private string roomId = string.Empty;

    public override void preProcessing()
    {
        var sessionModel = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Revolve.Utility.MonoBehaviour.Singleton<Revolve.ApiModels.JsonApiModel>.Instance;
        apiModel.GetRequest<Revolve.ApiResponseData.RoomCreateResponse>("room/create_room", sessionModel.GetHeaderData())
            .Subscribe(res => {
                this.roomId = res.RoomId;
                this.isCompleate = true;
            });
    }

    public override bool isPreProcessing()
    {
        return !this.isCompleate;
    }

    public override void onWindowCreate()
    {
        Debug.Log("MatchRoomHostWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MatchRoomHostWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var host = this.parent.GetComponent<MatchRoomHostDataController>();
        host.SetRoomIdText(this.roomId);
    }

    public override void onWindowClose()
    {
        this.parent.GetComponent<MatchRoomHostDataController>().OnClose();
    }

    public override void onUpdate()
    {
    }
}
