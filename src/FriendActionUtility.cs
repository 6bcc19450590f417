/*
 * Opens a confirmation dialog that shows a player's profile and, once confirmed, sends a follow or
 * unfollow request. Both methods work the same way. They label the two dialog buttons and bind the
 * positive button. That handler fires a GetRequest whose subscription sets local flags, then
 * passes FrontWindowEffecter.BlockingUi a check that reads those flags. When the check sees
 * success, it adjusts the cached FollowCount on the shared OutGameDataContainer user model and
 * calls ChangeUserModel. It then opens a result dialog and runs the optional callbacks. Only
 * following checks a limit beforehand.
 */
using UnityEngine;
using UniRx;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.DataContainer;

public class FriendActionUtility : MonoBehaviour
{
	/// <summary>
	/// Parameterless callback type, used for both the after-request hook and the result-dialog
	/// hook.
	/// </summary>
	public delegate void OnEndBlockFunc();

	/// <summary>
	/// フォローダイアログ表示
	/// </summary>
	/// <param name="onEndBlock">フォロー処理が実行された後に実行される処理</param>
	public static void OpenFollowWindow(MonoBehaviour monoObject, ProfileModel profile, OnEndBlockFunc onEndBlock = null, OnEndBlockFunc onEndDialog = null)
	{
		LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/UserProfileTwoButtonDialog", R_M.Msg("5_1_3", string.Empty), false);
		var userProfileDialog = LANLEDOR.TransitionSystem.TransitionSystem.GetDialogObject(false).GetComponent<UserProfileDialog>();
		userProfileDialog.SetUserProfile(profile);

		LANLEDOR.TransitionSystem.TransitionSystem.GetDialogPositiveButtonText(false).text = "フォローする";
		LANLEDOR.TransitionSystem.TransitionSystem.GetDialogNegativeButtonText(false).text = "キャンセル";

		// 確定ボタンを押下
		LANLEDOR.TransitionSystem.TransitionSystem.bindDialogPositiveButton(() => {

			// 上限確認
			var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;
			// The limit is checked against locally cached counts, not against the server. For
			// example, with FollowCount 50 and MaxFollowNum 50, the alert opens and no request is
			// sent.
			var currentFollow = outGameData.UserModel.ModelData.FollowCount; // フォロー数
			var maxFollow = outGameData.UserModel.ModelData.MaxFollowNum; // フォロー上限数
			// 上限数以上なら表示
			if(maxFollow <= currentFollow)
			{
				//上限アラート
				LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_4_1_2", string.Empty), true);
				return;
			}

			// ヘッダー
			HTTP.Headers headerData = outGameData.SessionModel.GetHeaderData();
			// JSONデータ
			JsonApiModel jsonApiModel = new JsonApiModel();
			bool isSuccessFollow = false;
			bool isFailed = false;
			// The player id is concatenated into the query, giving a path such as
			// "friend/follow_request?request_player_id=" followed by the id.
			string query = "?request_player_id=" + profile.ModelData.PlayerId;

			// The success and error callbacks only set flags. All follow-up work happens in the
			// check passed to BlockingUi below.
			jsonApiModel.GetRequest<SuccessResponse>("friend/follow_request" + query, headerData).Subscribe((res) => {
				isSuccessFollow = true;
			}, ex => isFailed = true);

			FrontWindowEffecter.BlockingUi(monoObject, () =>
			{
				if (!isSuccessFollow)
				{
					// While the request is pending, both flags are false and this returns false.
					// After an error it returns true without touching the count or showing the
					// result dialog.
					return isFailed;
				}

				// userModel上更新
				outGameData.UserModel.ModelData.FollowCount++;
				outGameData.ChangeUserModel();

				LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_1_3_1", string.Empty), true);
				if(onEndDialog != null)
				{
					// Binds the result dialog's positive button so onEndDialog runs when the user
					// dismisses it.
					LANLEDOR.TransitionSystem.TransitionSystem.bindDialogPositiveButton(() => {
						onEndDialog();
					}, true);
				}
				// フォロー処理完了後に実行
				if (onEndBlock != null)
				{
					// Runs as soon as the result dialog is opened, without waiting for it to be
					// dismissed.
					onEndBlock();
				}
				return true;
			});
		}, false);
	}

	/// <summary>
	/// アンフォローダイアログ表示
	/// </summary>
	/// <param name="onEndBlock">アンフォロー処理が実行された後に実行される処理</param>
	public static void OpenUnFollowWindow(MonoBehaviour monoObject, ProfileModel profile, OnEndBlockFunc onEndBlock = null, OnEndBlockFunc onEndDialog = null)
	{
		LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/UserProfileTwoButtonDialog", R_M.Msg("5_3_1", string.Empty), false);
		var userProfileDialog = LANLEDOR.TransitionSystem.TransitionSystem.GetDialogObject(false).GetComponent<UserProfileDialog>();
		userProfileDialog.SetUserProfile(profile);

		LANLEDOR.TransitionSystem.TransitionSystem.GetDialogPositiveButtonText(false).text = "フォロー解除";
		LANLEDOR.TransitionSystem.TransitionSystem.GetDialogNegativeButtonText(false).text = "キャンセル";

		// 確定ボタンを押下
		LANLEDOR.TransitionSystem.TransitionSystem.bindDialogPositiveButton(() => {
			var outGameData = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<OutGameDataContainer>.Instance;
			// ヘッダー
			HTTP.Headers headerData = outGameData.SessionModel.GetHeaderData();
			// JSONデータ
			JsonApiModel jsonApiModel = new JsonApiModel();
			bool isSuccessUnFollow = false;
			bool isFailed = false;

			string query = "?request_player_id=" + profile.ModelData.PlayerId;
			jsonApiModel.GetRequest<SuccessResponse>("friend/follow_delete" + query, headerData).Subscribe((res) => {
				isSuccessUnFollow = true;
			}, ex => isFailed = true);

			FrontWindowEffecter.BlockingUi(monoObject, () =>
			{
				if (!isSuccessUnFollow)
				{
					return isFailed;
				}

				// userModel上更新
				outGameData.UserModel.ModelData.FollowCount--;
				outGameData.ChangeUserModel();

				LANLEDOR.TransitionSystem.TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("5_3_1_1", string.Empty), true);
				if(onEndDialog != null)
				{
					LANLEDOR.TransitionSystem.TransitionSystem.bindDialogPositiveButton(() => {
						onEndDialog();
					}, true);
				}
				// アンフォロー処理完了後に実行
				if (onEndBlock != null)
				{
					onEndBlock();
				}
				return true;
			});
		}, false);
	}
}
