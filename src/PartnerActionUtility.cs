/*
 * Opens the partner selection dialog and applies the chosen partner, either locally or after a
 * "partner/partner_change" request; picking a partner the user does not own instead asks whether
 * to go to the partner quest window.
 */
using Revolve.ApiModels;
using Revolve.DataContainer;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

public class PartnerActionUtility : MonoBehaviour {

	
	private static IEnumerator MovePartnerQuest(GameObject gameObject) {
		// Waits one frame at a time until no dialog is open, so the prompt never opens while
		// another dialog is still shown.
		while(TransitionSystem.GetDialogObject() != null) {
			yield return null;
		}
		TransitionSystem.openDialog("Dialog/TwoButtonDialog", string.Format("パートナーが獲得できるクエストに移動しますか？"));
		TransitionSystem.bindDialogPositiveButton(() => {
			// Requires a Window component on the object passed in.
			gameObject.GetComponent<Window>().asyncForceReplaceWindow("QuestSoloPartnerWindow");
		});
	}

	#region PartnerChange

	// パートナー変更時に行う処理
	public static void OpenPartnerChangeWindow(MonoBehaviour monoObj, Action OnEndCollBack = null, bool isApi = false) {

		PartnerSelectDialogController dialog = TransitionSystem
			.openDialog<PartnerSelectDialogController>("Dialog/PartnerSelectDialog");

		// 選択したらコールバック
		dialog.SetCallBack((partnerId) => {

			// An unowned partner never changes PartnerId, and picking the current partner also
			// returns without a request or callback.
			if(!OutGameDataContainer.Instance.UserPartners.ContainsKey(partnerId)) {
				monoObj.StartCoroutine(MovePartnerQuest(monoObj.gameObject));
				return;
			}
			var currentPartner = OutGameDataContainer.Instance.UserModel.ModelData.PartnerId;
			// 現在のパートナーの場合何もしない
			if(currentPartner == partnerId) {
				return;
			}

			// 値を変える
			if(isApi) {

				var sessionModel = OutGameDataContainer.Instance.SessionModel;
				var model = Singleton<JsonApiModel>.Instance;

				var body = new Dictionary<string, string>();
				body.Add("partner_id", partnerId);

				SuccessResponse response = null;
				bool failed = false;
				model.GetRequest<SuccessResponse>("partner/partner_change", body, sessionModel.GetHeaderData())
					.Subscribe(res => {
						response = res;
					}, ex => {
						failed = true;
					});

				// Keeps the UI blocked until the request ends: on failure it unblocks with no
				// change, and on success it sets PartnerId and runs OnEndCollBack before
				// unblocking.
				FrontWindowEffecter.BlockingUi(monoObj, () => {
					if(failed) return true;
					if(response != null) {
						OutGameDataContainer.Instance.UserModel.ModelData.PartnerId = partnerId;
						if(OnEndCollBack != null) OnEndCollBack();

						return true;
					}
					return false;
				});
			} else {
				OutGameDataContainer.Instance.UserModel.ModelData.PartnerId = partnerId;
				if(OnEndCollBack != null) OnEndCollBack();
            }
		});
	}

	#endregion
}
