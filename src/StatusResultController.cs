/*
 * Fills a result screen with rank and status changes and routes taps on it. SetStatusResult clears
 * the list, adds a change bar for the rank and for each changed deck or follow limit, passes
 * experience values to the rank view, then resizes the list and turns scrolling off when it fits.
 * OnTap finishes a running rank animation, otherwise it advances through the data controller, so
 * SetDataController must be called first.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.Models;

public class StatusResultController : MonoBehaviour
{
	[SerializeField]
	private ResultRankController resultRank;

	[SerializeField]
	private ScrollRect scrollArea;
	[SerializeField]
	private FlexibleContent content;

	private ResultDataController dataController;

	/// <summary>
	/// ランクとステータスのリザルトを設定する
	/// </summary>
	/// <param name="prevUserRank">前のランク情報ユーザーランクモデル</param>
	/// <param name="nowUserRank">今のランク情報ユーザーランクモデル</param>
	/// <param name="prevExp">経験値前</param>
	/// <param name="getExp">経験値</param>
	public void SetStatusResult(
		UserRankModel prevUserRank, UserRankModel nowUserRank, int prevExp, int getExp
	)
	{
		var isChangeRank = prevUserRank.ModelData.Rank != nowUserRank.ModelData.Rank;
		// A null next rank is treated below as the top rank.
		var nextRankModel = nowUserRank.GetNextRankModel(1);
		int prevRankTotalExp = prevUserRank.ModelData.TotalExp;
		// Clearing first keeps repeated calls from stacking old bars.
		content.DeleteChildren();

		//ランクが上がっていたらランクの情報を表示
		if (isChangeRank)
		{
			//現在のランクの上限値にする
			prevRankTotalExp = nowUserRank.ModelData.TotalExp;

			// One prefab is loaded and instantiated once per changed value.
			var barObj = TransitionSystemLoader.load<GameObject>("Result/ValueChangeBar");
			var obj = GameObject.Instantiate(barObj);
			var changeValueBar = obj.GetComponent<ChangeValueBar>();
			changeValueBar.SetValue("RANK", prevUserRank.ModelData.Rank.ToString(), nowUserRank.ModelData.Rank.ToString());
			content.ItemList.Add(obj);

			// Only limits that actually differ get a bar.
			if (prevUserRank.ModelData.MaxDeckNum != nowUserRank.ModelData.MaxDeckNum)
			{
				var obj2 = GameObject.Instantiate(barObj);
				var changeValueBar2 = obj2.GetComponent<ChangeValueBar>();
				changeValueBar2.SetValue("最大デッキ数", prevUserRank.ModelData.MaxDeckNum.ToString(), nowUserRank.ModelData.MaxDeckNum.ToString());
				content.ItemList.Add(obj2);
			}

			if (prevUserRank.ModelData.MaxFollowNum != nowUserRank.ModelData.MaxFollowNum)
			{
				var obj2 = GameObject.Instantiate(barObj);
				var changeValueBar2 = obj2.GetComponent<ChangeValueBar>();
				changeValueBar2.SetValue("フォロー数上限", prevUserRank.ModelData.MaxFollowNum.ToString(), nowUserRank.ModelData.MaxFollowNum.ToString());
				content.ItemList.Add(obj2);
			}
		}

		//経験値情報を
		//最大ランクの場合は100% 更新しても進まない
		if (nextRankModel == null)
		{
			prevRankTotalExp = Mathf.Min(prevRankTotalExp, nowUserRank.ModelData.TotalExp);
			// At the top rank the current and target values are both the rank total, so the bar
			// shows full.
			resultRank.SetExp(isChangeRank, prevExp, nowUserRank.ModelData.TotalExp, nowUserRank.ModelData.TotalExp);
		}
		else
		{
			// Example: prevExp 120, getExp 30, next total 200 gives a bar moving from 120 to 150
			// out of 200.
			resultRank.SetExp(isChangeRank, prevExp, prevExp + getExp, nextRankModel.ModelData.TotalExp);
		}

		// Resizing must come before the heights are read, so the content size includes the new
		// bars.
		content.ReSize(0, 0);

		//中にいる数が規定より小さいか
		var t = scrollArea.gameObject.transform as RectTransform;
		float areaHeight = t.sizeDelta.y;

		var child = scrollArea.content;
		float childHeight = child.sizeDelta.y;
		// Example: content 300 high in an area 400 high disables scrolling.
		if (childHeight <= areaHeight)
		{
			//スクロールバーの無効化
			scrollArea.verticalScrollbar.gameObject.SetActive(false);
			scrollArea.vertical = false;
		}
	}

	/// <summary>
	/// ステータスアップの演出を開始する
	/// </summary>
	public void StartAnimation()
	{
		resultRank.StartAnimation();
	}

	public void SetDataController(ResultDataController controller)
	{
		dataController = controller;
	}

	public void OnTap()
	{
		// A tap during the animation only ends it and does not advance.
		if (resultRank.IsAnimation)
		{
			resultRank.TapEndAnimation();
		}
		else
		{
			dataController.NextStep();
		}
	}
}
