/*
 * Shows the mutually followed users in a ListLight, with follow counters above the list. Awake
 * installs the list callbacks, which read userProfileList. Until SetFollwerProfileData supplies
 * that list, the callbacks return nothing. Tapping a plate opens the unfollow flow through
 * FriendActionUtility. Its first callback drops the entry, refreshes the counters and redraws the
 * list. Its second callback closes the window behind a message once no entries remain. The
 * counters come from the list and from the shared OutGameDataContainer user model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.List;
using UniRx;

public class FriendEachFollowDataController : MonoBehaviour
{
    [SerializeField] private PrefabLoader windowHeader;                    // ウィンドウヘッダープレハブ
    [SerializeField] private ListLight followList;                            // 相互フォロー用リスト
    [SerializeField] private Text eachFollowNumtext;                        // 相互フォロー数
    [SerializeField] private Text followAbleNumtext;                        // フォロー可能数

    private List<ProfileModel> userProfileList;                             // 相互フォロー一覧リスト

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // プレハブ名を登録
        followList.GetListItemName = index =>
                                     {
                                         // Returns null when no data is set yet or the index is
                                         // out of range, so only indices 0 to Count-1 get the
                                         // plate prefab. For example, with 3 profiles, index 3
                                         // returns null.
                                         if (null == userProfileList)
                                         {
                                             return null;
                                         }
                                         if (0 <= index && index < userProfileList.Count)
                                         {
                                             return "Friend/FriendUserProfilePlate";
                                         }
                                         return null;
                                     };
        // プレハブ初期化
        followList.ListItemInitialize = (i, gameObject) => { };

        // リストへのデータ割り当て
        followList.ListItemInjection = (index, gameObject) =>
                                       {
                                           // Guards against redraws that happen before data is
                                           // set, the same way GetListItemName does.
                                           if (null == userProfileList)
                                           {
                                               return;
                                           }

                                           if (0 <= index && index < userProfileList.Count)
                                           {
                                               FriendUserProfilePlate plate =
                                                   gameObject.GetComponent<FriendUserProfilePlate>();
                                               plate.SetUserProfilePlate(userProfileList[index]);
                                               // The tap opens the unfollow flow for this plate's
                                               // profile.
                                               plate.SetTapFunction(() =>
                                                                    {
                                                                        FriendActionUtility.OpenUnFollowWindow(this,
                                                                            userProfileList[index],
                                                                            () =>
                                                                            {
                                                                                userProfileList.Remove(
                                                                                    userProfileList[index]);
                                                                                // The entry is removed, then the counters are
                                                                                // refreshed, then the list is redrawn, in that
                                                                                // order, so the redrawn list and the counters both
                                                                                // reflect the shortened list.
                                                                                UpdateValueText();
                                                                                followList.ReDraw();
                                                                            },
                                                                            () =>
                                                                            {
                                                                                // When the last entry is gone, a message opens and
                                                                                // its button closes this window, since nothing is
                                                                                // left to show.
                                                                                if (0 == userProfileList.Count)
                                                                                {
                                                                                    TransitionSystem.openDialog(
                                                                                        "Dialog/SingleButtonDialog",
                                                                                        R_M.Msg("5_2"), false);
                                                                                    TransitionSystem.bindDialogPositiveButton
                                                                                        (
                                                                                            () => this.gameObject
                                                                                                .GetComponent<Window>()
                                                                                                .asyncCloseWindow(), false);
                                                                                }
                                                                            });
                                                                    });
                                           }
                                       };
    } //Awake()

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        SetHeader();
    } //Start()

    /// <summary>
    /// ヘッダー設定
    /// </summary>
    public virtual void SetHeader()
    {
        WindowHeaderManager header = windowHeader.GetScript<WindowHeaderManager>();

        Window window = gameObject.GetComponent<Window>();

        header.SetHeaderText("相互フォロー", () =>
                                        {
                                            window.asyncCloseWindow();
                                        });
    }

    /// <summary>
    /// プロフィールモデル一覧を渡してリストに設定
    /// </summary>
    /// <param name="followerProfileList">フォロワーモデル一覧</param>
    public virtual void SetFollwerProfileData(List<ProfileModel> followerProfileList)
    {
        // Keeps the caller's list object, not a copy, so entries removed later also disappear from
        // the caller's list. The list must not be null, because UpdateValueText enumerates it
        // before any check.
        userProfileList = followerProfileList;

        UpdateValueText();

        // フォロワーが一人もいなければメッセージ出して戻る
        if (0 >= userProfileList.Count)
        {
            eachFollowNumtext.text = "0";
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_2"), false);
            TransitionSystem.bindDialogPositiveButton
                (
                    () => gameObject.GetComponent<Window>().asyncCloseWindow(), false);
            return;
        }

        followList.ReDraw();
    }

    /// <summary>
    /// 各種数値を更新
    /// </summary>
    public void UpdateValueText()
    {
        // Mutual follows are the profiles whose ModelData.State is 2. For example, 5 profiles with
        // 3 in state 2 show "3". The right-hand counter shows the user's FollowCount against
        // MaxFollowNum, so 12 and 50 give "12／50".
        int nowEachFollowNum = userProfileList.Where(x => x.ModelData.State == 2).Count();

        int nowFollowNum = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.FollowCount;
        OutGameDataContainer OutGameDataService = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        int maxFollowNum = OutGameDataService.UserModel.ModelData.MaxFollowNum;

        eachFollowNumtext.text = nowEachFollowNum.ToString();
        followAbleNumtext.text = nowFollowNum + "／" + maxFollowNum;
    }
}
