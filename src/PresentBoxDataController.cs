/*
 * Drives the present box window. It sets the header with a back button and a delete-all button,
 * and draws the presents with unreceived ones first and the newest first within each group.
 * Delete-all takes the presents that are received and not locked and asks for confirmation. It
 * then removes them from the shared OutGameDataContainer map and sends their ids to the server. On
 * error it puts them back, and it redraws once the request has settled. DrawList reads the shared
 * map by default, and list items also call it after their present dialog closes.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;


/// <summary>
/// 受取BOXのデータ周りをコントロール。
/// </summary>
public class PresentBoxDataController : MonoBehaviour
{
    [SerializeField]
    private Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;

    [SerializeField]
    private ListLight presentButtonList;

    /// <summary>
    /// 未受取の受取データを先に、受取日時の新しい順に並び変える。
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private static System.Comparison<UserPresentModel> presentComparison = delegate (UserPresentModel x, UserPresentModel y)
    {
        // Unreceived presents rank 0 and received ones rank 1, so unreceived presents sort first.
        // Ties compare y against x, which reverses date order: a present created later sorts
        // before an earlier one.
        var xr = x.IsNotYetReceived() ? 0 : 1;
        var yr = y.IsNotYetReceived() ? 0 : 1;
        if (xr > yr)
        {
            return 1;
        }
        else if (xr < yr)
        {
            return -1;
        }
        return System.DateTime.Compare(y.CreatedAtDateTime, x.CreatedAtDateTime);
    }; 

    // Use this for initialization
	void Start ()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        var window = gameObject.GetComponent<Window>();
        windowHeaderManager.SetHeaderText("受取BOX", "戻る", () =>
        {
            window.asyncCloseWindow();

        }, "全削除", () =>
        {
            OutGameDataContainer outGameDC = OutGameDataContainer.Instance;
            // 受取BOXにあるすべてのPresent
            List<UserPresentModel> presentAllList = outGameDC.UserPresentMap.Values.ToList();
            Dictionary<string, UserPresentModel> presentMap = outGameDC.UserPresentMap;

            // The list is built when delete-all is tapped, before the dialog opens. Only presents
            // already received and not locked qualify, and the count in the confirmation message
            // comes from this list.
            List<UserPresentModel> presentReceived = presentAllList.Where(x => (x.IsNotYetReceived() == false && x.IsLock() == false)).ToList();
            TransitionSystem.openDialog("Dialog/TitleTwoButtonDialog", string.Format(R_M.Msg("1_3_3"), presentReceived.Count.ToString()), false);
            TransitionSystem.GetDialogObject().GetComponent<TitleDialog>().GetTitleText().text = R_M.Title("1_3_3");

            TransitionSystem.GetDialogPositiveButtonText().text = "はい";
            TransitionSystem.GetDialogNegativeButtonText().text = "いいえ";
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                // When nothing qualifies, the confirmation closes and an informational dialog
                // opens instead; no request is sent.
                if (presentReceived.Count == 0)
                {
                    TransitionSystem.closeDialog();
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", string.Format(R_M.Msg("1_3_4")), false);
                    return;
                }

                // The ids are joined with commas, so presents a, b and c give "a,b,c". Each
                // present leaves the local map as its id is appended, before the server answers,
                // so the next redraw already omits it.
                string pointStr = string.Empty;
                foreach (UserPresentModel presentModel in presentReceived)
                {
                    if (!string.IsNullOrEmpty(pointStr))
                    {
                        pointStr += ",";
                    }

                    pointStr += presentModel.ModelData.PresentId;
                    presentMap.Remove(presentModel.ModelData.PresentId);
                }

                SessionModel sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;

                HTTP.Headers headers = sessionModel.GetHeaderData();
                Revolve.ApiModels.JsonApiModel request = new Revolve.ApiModels.JsonApiModel();
                // Set when the request completes or fails. BlockingUi polls it until true, and then the
                // list is redrawn.
                var flag = false;
                request.GetRequest<Revolve.ApiResponseData.SuccessResponse>(
                    "user/present_delete",
                    new Dictionary<string, string>()
                    {
                        { "present_ids", pointStr}
                    }
                    , headers)
                    .Subscribe(res =>
                    {

                        flag = true;

                    }, ex =>
                    {
                        // On failure each removed present goes back into the map under its id, so
                        // the redraw shows it again.
                        foreach (UserPresentModel presentModel in presentReceived)
                        {
                            presentMap[presentModel.ModelData.PresentId] = presentModel;
                        }
                        flag = true;
                    });

                // Drawing from inside the predicate means DrawList runs only after the success
                // flag or the rollback has been applied to the map.
                FrontWindowEffecter.BlockingUi(this, () =>
                {
                    if (flag)
                    {
                        DrawList();
                        return true;
                    }

                    return false;
                });
            }, false);
        });
    }

    /// <summary>
    /// ListViewを生成する。引数がない場合自分で作る。
    /// </summary>
    /// <param name="presentMap">Present辞書型</param>
    public void DrawList(Dictionary<string, UserPresentModel> presentMap = null)
    {
        // 引数がない場合自分で作る
        List<UserPresentModel> presentAllList;
        // A map passed by the caller takes precedence. The default reads the shared container,
        // which the delete flow and the present dialog callback both rely on.
        if (presentMap != null)
        {
            presentAllList = presentMap.Values.ToList();
        }
        else
        {
            OutGameDataContainer outGameDC = OutGameDataContainer.Instance;
            // 受取BOXにあるすべてのPresent
            presentAllList = outGameDC.UserPresentMap.Values.ToList();
        }

        
        // An empty box shows a message whose button closes the whole window, and no list is built.
        if (presentAllList.Count <= 0)
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_3_1"), true);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                gameObject.GetComponent<Window>().asyncCloseWindow();
            }, true);

            return;
        }
        
        // 受取BOXリストを降順で受取日付順に並び変える
        presentAllList.Sort(presentComparison);

        // The list asks for a prefab path by index, and indices outside the sorted list get null.
        // These closures capture this call's presentAllList, so each DrawList replaces them with
        // ones bound to the new snapshot.
        presentButtonList.GetListItemName = new ListLight.DelegateGetListItemName(
            (int index) =>
            {
                if (presentAllList == null)
                {
                    return null;
                }

                if (0 <= index && index < presentAllList.Count)
                {
                    return "PresentBox/PresentDetailButton";
                }

                return null;
            }
       );
        presentButtonList.ListItemInitialize = new ListLight.DelegateListItemInjection(
            (int i, GameObject gameObject) =>
            {

            }
        );
        presentButtonList.ListItemInjection = new ListLight.DelegateListItemInjection(
            (int index, GameObject gameObject) =>
            {
                if (presentAllList == null)
                {
                    return;
                }

                if (0 <= index && index < presentAllList.Count)
                {
                    var presentButton = gameObject.GetComponent<PresentDetailButton>();
                    // Each row also receives this controller so it can trigger a redraw later.
                    presentButton.SetPresentModel(presentAllList[index], this);
                }
            }
        );
        presentButtonList.ReDraw();
    }
}
