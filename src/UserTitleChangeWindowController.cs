/*
 * Sends the player's chosen title to the server while the window closes. postProcessing compares
 * the title picked in UserTitleChangeDataController with the current one and sends a request only
 * when they differ. isPostProcessing keeps the close pending until that request ends or the check
 * skips it.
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

public class UserTitleChangeWindowController : WindowControllerAbstract {

    /// <summary>
    /// Set on every way out of postProcessing, either directly or in one of the request callbacks.
    /// </summary>
    bool isComplete = false;

    public override void onWindowCreate() {
        UnityEngine.Debug.Log("UserTitleChangeWindowController onWindowCreate");
    }

    public override void onWindowDestroy() {
        UnityEngine.Debug.Log("UserTitleChangeWindowController onWindowDestroy");
    }

    public override void onWindowOpen() {
    }

    public override void onWindowClose() {
        UnityEngine.Debug.Log("UserTitleChangeWindowController onWindowClose");
    }

    public override void onUpdate() {
    }

    public override void postProcessing()
    {
        var userTitleChangeData = parent.GetComponent<UserTitleChangeDataController>();
        var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        var current = outGameData.UserModel.GetTitleModel();
        // No request is made when nothing was chosen or the chosen title is already the current
        // one; for example, current T1 and chosen T1 complete at once.
        if(string.IsNullOrEmpty( userTitleChangeData.ChangeTitleId) || userTitleChangeData.ChangeTitleId == current.ModelData.TitleId )
        {
            isComplete = true;
            return;
        }

        var session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var header = session.GetHeaderData();
        var api = new JsonApiModel();

        var newTitle = userTitleChangeData.ChangeTitleId;
        // The title id goes into the query string unchanged, as ?title_id= followed by the id.
        var query = "?" +
                         "title_id=" + newTitle;
        api.GetRequest<SuccessResponse>("user/title_change"+ query, header)
           .Subscribe(res => {
                // The local title changes only after the server accepts it. On an error the
                // title stays as it was and the window still finishes closing.
                outGameData.UserModel.ModelData.TitleId = newTitle;
                outGameData.ChangeUserModel();
                isComplete = true;
           }, err => {
                UnityEngine.Debug.LogException(err);
                isComplete = true;
           });
    }

    /// <summary>
    /// Returns true while the title request is still pending.
    /// </summary>
    public override bool isPostProcessing()
    {
        return !isComplete;
    }
}
