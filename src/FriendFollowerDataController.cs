/*
 * Shows the player's followers in a ListLight, with the follower count and the player's own follow
 * count above the list. Awake installs the list callbacks, which stay inactive until
 * SetFollwerProfileData supplies the list and the follower number. Tapping a plate opens the
 * follow flow through FriendActionUtility. Its first callback removes the entry and redraws the
 * list. Its second callback closes the window behind a message once the list is empty. Update
 * removes removeModel on a frame where isReload is set, and ReloadWindow rebuilds the window as
 * FriendFollowerWindow.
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

public class FriendFollowerDataController : MonoBehaviour
{
    [SerializeField] private PrefabLoader windowHeader;                    // ウィンドウヘッダープレハブ
    [SerializeField] private ListLight followerList;                        // フォロワー用リスト
    [SerializeField] private Text followerNumtext;                         // フォロワー数
    [SerializeField] private Text followAbleNumtext;                        // フォロー可能数

    /// <summary>
    /// isReload and removeModel are read together in Update, which removes removeModel from the
    /// list on the next frame where isReload is true.
    /// </summary>
    private bool isReload;                                                  // リストをリロードするかどうか
    private ProfileModel removeModel;                                       // リストから除去するための情報

    /// <summary>
    /// Kept separately from the list's length, because the follower counter shows the number passed
    /// to SetFollwerProfileData.
    /// </summary>
    private int nowFollowerNum;                                             // 現在のフォロワー数
    private List<ProfileModel> userProfileList;                             // フォロワー一覧リスト

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // プレハブ名を登録
        followerList.GetListItemName = index =>
                                       {
                                           // Returns null when no data is set yet or the index is
                                           // past the end, so only indices 0 to Count-1 get the
                                           // plate prefab.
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
        followerList.ListItemInitialize = (i, gameObject) => { };

        // リストへのデータ割り当て
        followerList.ListItemInjection = (index, gameObject) =>
                                         {
                                             if (null == userProfileList)
                                             {
                                                 return;
                                             }

                                             if (0 <= index && index < userProfileList.Count)
                                             {
                                                 FriendUserProfilePlate plate =
                                                     gameObject.GetComponent<FriendUserProfilePlate>();
                                                 // The profile is read once, when the plate is
                                                 // filled, and that same object is handed to the
                                                 // follow flow.
                                                 ProfileModel userProfile = userProfileList[index];
                                                 plate.SetUserProfilePlate(userProfile);
                                                 plate.SetTapFunction(() =>
                                                                      {
                                                                          FriendActionUtility.OpenFollowWindow(this,
                                                                              userProfile,
                                                                              () =>
                                                                              {
                                                                                  userProfileList.Remove(
                                                                                      userProfileList[index]);
                                                                                  // The entry is removed before the counters are
                                                                                  // refreshed and the list is redrawn.
                                                                                  UpdateValueText();
                                                                                  followerList.ReDraw();
                                                                              },
                                                                              () =>
                                                                              {
                                                                                  // When the last follower is gone, a message opens
                                                                                  // and its button closes this window.
                                                                                  if (0 == userProfileList.Count)
                                                                                  {
                                                                                      TransitionSystem.openDialog(
                                                                                          "Dialog/SingleButtonDialog",
                                                                                          R_M.Msg("5_4"), false);
                                                                                      TransitionSystem.bindDialogPositiveButton
                                                                                          (
                                                                                              () => this.gameObject
                                                                                                  .GetComponent<Window
                                                                                                  >().asyncCloseWindow
                                                                                                  (), false);
                                                                                  }
                                                                              });
                                                                      });
                                             }
                                         };
    } //Awake()

    /// <summary>
    /// リロード発火用
    /// </summary>
    public void ReloadWindow()
    {
        // Replaces this window with FriendFollowerWindow.
        gameObject.GetComponent<Window>().asyncReplaceWindow("FriendFollowerWindow", true);
    }

    /// <summary>
    /// リロード処理
    /// </summary>
    void Update()
    {
        // Runs at most once per set flag. Both fields are cleared after the removal, so later
        // frames do nothing until isReload is set again.
        if (isReload)
        {
            userProfileList.Remove(removeModel);
            isReload = false;
            removeModel = null;
            followerList.ReDraw();
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // ヘッダー設定
        WindowHeaderManager header = windowHeader.GetScript<WindowHeaderManager>();

        Window window = gameObject.GetComponent<Window>();

        header.SetHeaderText("フォロワー", () =>
                                         {
                                             window.asyncCloseWindow();
                                         });
    } //Start()

    /// <summary>
    /// プロフィールモデル一覧を渡してリストに設定
    /// </summary>
    /// <param name="followerProfileList">フォロワーモデル一覧</param>
    /// <param name="followerNum">フォロワー数</param>
    public void SetFollwerProfileData(List<ProfileModel> followerProfileList, int followerNum)
    {
        userProfileList = followerProfileList;
        // The follower counter shows this value, not userProfileList.Count.
        nowFollowerNum = followerNum;

        UpdateValueText();

        // フォロワーが一人もいなければメッセージ出して戻る
        if (0 >= userProfileList.Count)
        {
            followerNumtext.text = "0";
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_4"), false);
            TransitionSystem.bindDialogPositiveButton
                (
                    () => gameObject.GetComponent<Window>().asyncCloseWindow(), false);
            return;
        }

        followerList.ReDraw();
    }

    /// <summary>
    /// 各種数値を更新
    /// </summary>
    private void UpdateValueText()
    {
        // The follow counter comes from the user model. For example, a FollowCount of 12 and a
        // MaxFollowNum of 50 give "12／50".
        OutGameDataContainer OutGameDataService = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        int nowFollowNum = OutGameDataService.UserModel.ModelData.FollowCount;
        int maxFollowNum = OutGameDataService.UserModel.ModelData.MaxFollowNum;

        followerNumtext.text = nowFollowerNum.ToString();
        followAbleNumtext.text = nowFollowNum + "／" + maxFollowNum;
    }
}
