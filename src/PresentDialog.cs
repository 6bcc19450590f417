/*
 * Shows one present's title and description, and sends delete, lock toggle and receive requests
 * for it to the server. SetPresentModel must run first: it stores the model and the reload
 * callback that every button handler uses, and chooses which button group is visible. Each handler
 * sends a request and, on success, mirrors the change in the local model or present map. It blocks
 * the UI while polling two flags set by the response. On success, the callback reloads the
 * caller's list and the dialog closes. Update disables vertical scrolling whenever the description
 * fits its area.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.ApiModels;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;

/// <summary>
/// プレゼントの情報詳細ダイアログ
/// </summary>
public class PresentDialog : Dialog
{

    /// <summary>
    /// タイトルテキスト
    /// </summary>
    [SerializeField]
    private Text titleText;

    /// <summary>
    /// 説明文テキスト
    /// </summary>
    [SerializeField]
    private Text descText;

    /// <summary>
    /// 説明文枠
    /// </summary>
    [SerializeField]
    private ScrollRect scrollArea;

    /// <summary>
    /// 受け取り済みボタン
    /// </summary>
    [SerializeField]
    private GameObject receivedButtons;

    /// <summary>
    /// 未受け取りボタン
    /// </summary>
    [SerializeField]
    private GameObject notYetReceivedButtons;

    /// <summary>
    /// 保護
    /// </summary>
    [SerializeField]
    private Text lockButtonText;

    /// <summary>
    /// 削除ボタン
    /// </summary>
    [SerializeField]
    private Button deleteButton;

    /// <summary>
    /// プレゼントモデル
    /// </summary>
    private UserPresentModel presentModel;

    /// <summary>
    /// リロードするためのコールバック
    /// </summary>
    private Action reloadCallBack;


    /// <summary>
    /// セット
    /// </summary>
    /// <param name="present"></param>
    public void SetPresentModel(UserPresentModel present, Action callback)
    {
        // Moves the dialog to the second-to-last sibling: with five children it takes index 3, and
        // the last child stays drawn above it.
        transform.SetSiblingIndex(transform.parent.childCount - 2);
        this.presentModel = present;

        // Only the group that does not match the state is hidden, so both groups are expected to
        // start active.
        if (present.IsNotYetReceived())
        {
            this.receivedButtons.SetActive(false);
        }
        else
        {
            this.notYetReceivedButtons.SetActive(false);

            // A locked present offers unlocking instead and cannot be deleted.
            if (this.presentModel.IsLock())
            {
                this.lockButtonText.text = "保護解除";
                this.deleteButton.interactable = false;
            }
        }

        this.titleText.text = present.ModelData.Title;
        this.descText.text = present.ModelData.Description;
        this.reloadCallBack = callback;
    }

    // Update is called once per frame
    public void Update()
    {
        // Scrollエリアのサイズ
        RectTransform scrollSize = scrollArea.gameObject.transform as RectTransform;
        // Checked every frame; once scrolling is turned off it is never turned back on, even if
        // the content grows later.
        float scrollAreaSize = scrollSize.sizeDelta.y;
        // scrollサイズ
        float contextAreaSize = scrollArea.content.sizeDelta.y;

        // 比較　敢えてこうしています
        if (contextAreaSize <= scrollAreaSize)
        {
            scrollArea.verticalScrollbar.gameObject.SetActive(false);
            scrollArea.vertical = false;
        }
    }


    /// <summary>
    /// The dialog only closes and reloads on success; a failed request only ends the blocking.
    /// </summary>
    public void OnDeleteButton()
    {
        var session = OutGameDataContainer.Instance.SessionModel;
        var header = session.GetHeaderData();
        var jsonApi = new JsonApiModel();
        // Both flags are captured by the response lambdas and read by the blocking predicate,
        // which is how the asynchronous result reaches it.
        bool isOk = false;
        bool isFailed = false;

        var param = new Dictionary<string, string>();
        param.Add("present_ids", presentModel.ModelData.PresentId);
        jsonApi.GetRequest<Revolve.ApiResponseData.SuccessResponse>("user/present_delete", param, header)
            .Subscribe(res => {
                // The local present map is updated before isOk is set, so the reload callback
                // already sees the removal.
                Delete();
                isOk = true;
            }, ex => isFailed = true);

        // The UI stays blocked until the predicate returns true: the server has confirmed or the
        // request has failed.
        FrontWindowEffecter.BlockingUi(
            this,
            () =>
            {
                if (isOk)
                {
                    reloadCallBack();
                    TransitionSystem.closeDialog(gameObject);
                    return true;
                }
                return isFailed;
            }
        );

    }

    public void OnLockButton()
    {
        var session = OutGameDataContainer.Instance.SessionModel;
        var header = session.GetHeaderData();
        var jsonApi = new JsonApiModel();
        bool isOk = false;
        bool isFailed = false;

        var param = new Dictionary<string, string>();
        // This endpoint takes the singular present_id key, while delete and receive send
        // present_ids.
        param.Add("present_id", presentModel.ModelData.PresentId);
        jsonApi.GetRequest<Revolve.ApiResponseData.SuccessResponse>("user/present_lock", param, header)
            .Subscribe(res => {
                // Lock toggles the local flag, so the same request both locks and unlocks.
                Lock();
                isOk = true;
            }, ex => isFailed = true);

        FrontWindowEffecter.BlockingUi(
            this,
            () =>
            {
                if (isOk)
                {
                    reloadCallBack();
                    TransitionSystem.closeDialog(gameObject);
                    return true;
                }
                return isFailed;
            }
        );
    }

    public void OnReceiveButton()
    {
        var session = OutGameDataContainer.Instance.SessionModel;
        var header = session.GetHeaderData();
        var jsonApi = new JsonApiModel();
        bool isOk = false;
        bool isFailed = false;

        var param = new Dictionary<string, string>();
        param.Add("present_ids", presentModel.ModelData.PresentId);
        jsonApi.GetRequest<Revolve.ApiResponseData.SuccessResponse>("user/present_receipt", param, header)
            .Subscribe(res => {
                Receive();
                isOk = true;
            }, ex => isFailed = true);

        FrontWindowEffecter.BlockingUi(
            this,
            () =>
            {
                if (isOk)
                {
                    // The confirmation dialog opens before the reload and before this dialog
                    // closes.
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_3_2"), true);

                    reloadCallBack();
                    TransitionSystem.closeDialog(gameObject);
                    return true;
                }
                return isFailed;
            }
        );
    }


    private void Delete()
    {
        OutGameDataContainer ogdc = OutGameDataContainer.Instance;
        var presentMap = ogdc.UserPresentMap;
        presentMap.Remove(presentModel.ModelData.PresentId);
    }

    private void Lock()
    {
        // Any positive flag counts as locked and becomes 0; 0 or a negative value becomes 1.
        if(0 < presentModel.ModelData.LockFlag)
        {
            presentModel.ModelData.LockFlag = 0;
        }
        else
        {
            presentModel.ModelData.LockFlag = 1;
        }
    }

    private void Receive()
    {
        // After the present is marked received, the update flag is cleared only when it is set and
        // no present in the map remains unreceived; for example, with 2 still pending the flag
        // stays set.
        presentModel.ReceivePresent();

        OutGameDataContainer ogdc = OutGameDataContainer.Instance;
        if (!ogdc.IsUpdatePresent)
        {
            return;
        }

        int count = ogdc.UserPresentMap.Values
            .Where(x => x.IsNotYetReceived() )
            .Count();
        if(0 < count)
        {
            return;
        }

        ogdc.IsUpdatePresent = false;
    }
}
