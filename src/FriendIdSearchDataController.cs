/*
 * Searches for another player by id and starts following them. Start sets the header and shows the
 * player's own id. OnSearchButton rejects ids of the wrong length and the player's own id before
 * any request is sent. It then calls friend/follow_search and waits on the result through
 * FrontWindowEffecter.BlockingUi. The response state decides the outcome: a self-match message, a
 * profile dialog for a user who is already followed, or the follow flow for a new user. The search
 * window is closed once the follow flow finishes.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendIdSearchDataController : MonoBehaviour
{
    [SerializeField] private PrefabLoader windowHeader;
    [SerializeField] private Text playerIdText;                         // 自分のID
    [SerializeField] private InputField playerIdInput;                            // 検索したいID

    /// <summary>
    /// 起動
    /// </summary>
    private void Start()
    {
        // ヘッダー設定
        WindowHeaderManager header = windowHeader.GetScript<WindowHeaderManager>();
        Window window = gameObject.GetComponent<Window>();

        header.SetHeaderText("ID検索",
            () => { window.asyncCloseWindow(); });

        //--------提供データ----------//
        OutGameDataContainer OutGameDataService = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        // プレイヤーIDを入れる
        playerIdText.text = OutGameDataService.UserModel.ModelData.PlayerId;
    } //Start()

    #region コンポーネントイベント

    /// <summary>
    /// 検索ボタンを押下
    /// </summary>
    public void OnSearchButton()
    {
        // 9ケタか
        if (playerIdInput.text.Length != Revolve.Config.Config.PlayerIdLength)
        {
            // Any input whose length differs from Config.PlayerIdLength is rejected with a message
            // and no request.
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_1_1"), false);
            return;
        }

        // 自分自身のIDか
        string myId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PlayerId;
        // Searching for the player's own id is stopped here, before any request is sent.
        if (playerIdInput.text == myId)
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_1_2"), true);
            return;
        }

        //-----------API---------------//
        SessionModel session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        HTTP.Headers headers = session.GetHeaderData();
        JsonApiModel api = new JsonApiModel();

        // 変数の用意
        bool apiConnectFlag = false;
        // response stays null unless the request succeeds. The error handler sets only the flag,
        // so a failed request reaches the check with a null response.
        SearchByPlayerIdResponse response = null;

        // 通信
        string sendParam = "?player_id=" + playerIdInput.text;
        // The raw input text is appended as the player_id query parameter.
        api.GetRequest<SearchByPlayerIdResponse>("friend/follow_search" + sendParam, headers)
            .Subscribe(res =>
                       {
                           response = res;
                           apiConnectFlag = true;
                       }, ex => apiConnectFlag = true);
        // The check returns false while the request is pending, and true once it has finished,
        // whatever the outcome.
        FrontWindowEffecter.BlockingUi(this, () =>
                                             {
                                                 if (apiConnectFlag)
                                                 {
                                                     // No response means the wait ends with no dialog.
                                                     if (null == response)
                                                     {
                                                         // レスポンス取得できない
                                                         return true;
                                                     }
                                                     // The server can also report a self-match, which
                                                     // gets the same message as the local check.
                                                     if (response.State == (int)FriendResponseEnum.MySelfTargetNotFollowResEnum)
                                                     {
                                                         //　自分自身の結果
                                                         TransitionSystem.openDialog("Dialog/SingleButtonDialog",
                                                             R_M.Msg("5_1_2"), true);
                                                         return true;
                                                     }

                                                     if (response.State == (int)FriendResponseEnum.AlreadyFollowResEnum)
                                                     {
                                                         //　既にフォロー済み
                                                         ProfileModel profileModel =
                                                             response.profileData.ToModel<ProfileModel,
                                                                 ProfileModelData>();
                                                         TransitionSystem.openDialog("Dialog/UserProfileSingleButtonDialog",
                                                             R_M.Msg("5_4_1_3"), true);
                                                         // GetDialogObject is called after openDialog so it
                                                         // returns the profile dialog just opened, which then
                                                         // receives the profile.
                                                         UserProfileDialog profileDialog = TransitionSystem
                                                             .GetDialogObject(true).GetComponent<UserProfileDialog>();
                                                         profileDialog.SetUserProfile(profileModel);
                                                         return true;
                                                     }
                                                     // Only this state opens the follow flow.
                                                     if (response.State == (int)FriendResponseEnum.NoneResEnum)
                                                     {
                                                         // 通常レスポンス
                                                         ProfileModel profileModel =
                                                             response.profileData.ToModel<ProfileModel,
                                                                 ProfileModelData>();
                                                         // No callback is passed for the first step. The
                                                         // second callback closes the search window.
                                                         FriendActionUtility.OpenFollowWindow(this, profileModel,
                                                             null,
                                                             () =>
                                                             {
                                                                 gameObject.GetComponent<Window>()
                                                                     .asyncCloseWindow();
                                                             });
                                                     }
                                                     // Any other state ends the wait without opening
                                                     // anything.
                                                     return true;
                                                 }
                                                 return false;
                                             });
        //----------------------------//
    }

    #endregion コンポーネントイベント
}
