/*
 * Loads the user menu data from the server before the window opens and passes it to
 * UserOptionDataController on open. preProcessing starts the request, and isPreProcessing holds
 * the window until the request either succeeds or fails. Both outcomes set isCompleate, so a
 * failed request does not keep the window waiting.
 */
using Revolve;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;

public class UserOptionWindowController : WindowControllerAbstract {

    bool isCompleate = false;
    UserHistoryResponse responseData;

    public override void preProcessing() {

        var outgameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        var session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var api = Singleton<JsonApiModel>.Instance;
        api.GetRequest<UserHistoryResponse>("user/menu", session.GetHeaderData())
           .Subscribe(res => {
               responseData = res;
               isCompleate = true;
           }, err => {
               // An error is only logged and still counts as completion.
               UnityEngine.Debug.LogException(err);
               isCompleate = true;
           });
    }

    public override bool isPreProcessing()
    {
        return !isCompleate;
    }

    public override void onWindowCreate() {
        UnityEngine.Debug.Log("UserOptionWindowController onWindowCreate");
    }

    public override void onWindowDestroy() {
        UnityEngine.Debug.Log("UserOptionWindowController onWindowDestroy");
    }

    public override void onWindowOpen() {
        // responseData is set before isCompleate on success; it stays null if the request failed.
        if (responseData != null) {
            parent.GetComponent<UserOptionDataController>().SetData(responseData);
        }
    }

    public override void onWindowClose() {
        UnityEngine.Debug.Log("UserOptionWindowController onWindowClose");
    }

    public override void onUpdate() {
    }
}
