/*
 * Drives one pack entry in the shop list. SetPackInfo fills in the dates, the special badge and
 * the banner from a pack schedule. The two buy handlers open a purchase dialog and check the
 * cached stone balance before calling SendPackBuyCommand. That method posts to "shop/pack" while
 * the UI is blocked. On success it writes the drawn cards, a randomly chosen reveal effect and the
 * special-effect indices into the PackResultDataContainer singleton, deducts the price locally and
 * passes "PackEffectWindow" to the callback set by SetNextScneneFunc. IsBuyStart stops a second
 * purchase from starting while a request is running.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using UniRx;
using Revolve.ApiModels;
using Revolve.ApiResponseData;

public class PackButton : MonoBehaviour {

	public bool IsLoadComplete => isLoadComplete;

	#region 確率設定
	/// <summary>
	/// The row is chosen by the highest rarity in the draw (row index = rarity - 1), and the
	/// columns are weights for effect types 0 to 3, read as consecutive buckets by GetEffectType;
	/// each row sums to 100.
	/// </summary>
	private int[][] Percent_EffectType = new int[][] {
		new int[] { 100, 0, 0, 0 }, // レア枠1枚　0 : ?, 1 :?, 2 : ☆3要素1枚キープ, 3 : 確変の可能性
		new int[] { 75, 25, 0, 0 }, // レア枠2枚
		new int[] { 25, 50, 25, 0 }, // レア枠3枚
		new int[] { 0, 25, 25, 50 }  // レア枠4枚
	};

	/// <summary>
	/// 排出演出を決める
	/// </summary>
	/// <param name="rarity"></param>
	/// <returns></returns>
	private PackResultDataContainer.EffectTypes GetEffectType(int rarity) {
		// rnd lands in 1..99 because the int overload of Random.Range excludes its upper bound;
		// rarity must be 1 to 4, or the row lookup throws IndexOutOfRangeException.
		var rnd = UnityEngine.Random.Range(1, 100);
		var probabilityList = Percent_EffectType[rarity - 1];
		// Subtracts each weight until rnd fits a bucket: for rarity 3 and rnd 60, 60 > 25 leaves
		// 35, and 35 <= 50 returns type 1. A zero weight never matches because rnd stays at least
		// 1.
		for (int i = 0; i < probabilityList.Length; i++) {
			if (rnd <= probabilityList[i]) {
				return (PackResultDataContainer.EffectTypes)i;
			} else {
				rnd -= probabilityList[i];
			}
		}
		// Reached only if rnd outlasts every bucket, which rows summing to 100 do not allow.
		return PackResultDataContainer.EffectTypes.NormalEffect;
	}
	/// <summary>
	/// When the special effect is chosen, each further highest-rarity card joins ChangeIndices if
	/// its 1..99 roll is at most this value.
	/// </summary>
	private const int Percent_LegendChange = 50;
	#endregion
	[SerializeField]
	private GameObject detailButtonObject;
	[SerializeField]
	private Text termFromText;//期間開始
	[SerializeField]
	private Text termToText;//期間終了
	[SerializeField]
	private Image bannerImage;//バナー
	/// <summary>
	/// Set only in the banner load callback, so IsLoadComplete stays false until the sprite has
	/// arrived.
	/// </summary>
	private bool isLoadComplete = false;

	/// <summary>
	/// specalパック
	/// </summary>
	[SerializeField]
	private GameObject spPackInfoObject;

	MasterPackScheduleModel packScheduleModel;

	Action<string> NextScneneFunction;

	/// <summary>
	/// パック情報の更新
	/// </summary>
	/// <param name="packSchedule"></param>
	public void SetPackInfo(MasterPackScheduleModel packSchedule) {

		// The schedule is kept for the detail and purchase handlers, which read its master pack
		// and pack id. A date text is written only when its source string is non-empty, so an
		// empty StartAt or EndAt leaves the Text as it was.
		packScheduleModel = packSchedule;

		//開始日
		if(!string.IsNullOrEmpty(packScheduleModel.ModelData.StartAt)) {
			var a = packScheduleModel.StartAtDateTime;
			termFromText.text = a.ToString("MM/dd HH:mm");
		}

		//終了日
		if(!string.IsNullOrEmpty(packScheduleModel.ModelData.EndAt)) {
			var a = packScheduleModel.EndAtDateTime;
			termToText.text = a.ToString("MM/dd HH:mm");
        }

        MasterPackModel packModel = packScheduleModel.GetMasterPackModel();
		string path = packModel.ModelData.image;

		// Uses the same CheckHalfPack test that enables the half price in
		// OnBuyByPaymentStoneButton.
		var isSpecial = OutGameDataContainer.Instance.CheckHalfPack(packModel.ModelData.PackId);
		spPackInfoObject.SetActive(isSpecial);

		StartLoading(path);
	}

	#region Load

	/// <summary>
	/// 画像ロード開始
	/// </summary>
	/// <param name="fileName"></param>
	private void StartLoading(string fileName) {
		StartCoroutine(AssetBundleHelper.Banner.LoadPack(fileName, (sprite) => {
			bannerImage.sprite = sprite;
			isLoadComplete = true;
		}));
	}

	/// <summary>
	/// 画面遷移を登録
	/// </summary>
	/// <param name="act"></param>
    public void SetNextScneneFunc(Action<string> act) {
        NextScneneFunction = act;
    }

	/// <summary>
	/// 詳細ボタンを押下したイベント
	/// </summary>
	public void OnDetailButton() {

		TransitionSystem.openDialog("Dialog/InformationDialog");
		// The component is read from GetDialogObject right after openDialog, so this expects the
		// dialog just opened to be the one returned.
		var dialog = TransitionSystem.GetDialogObject().GetComponent<InformationDialog>();
		dialog.SetPackInformatio(packScheduleModel.GetMasterPackModel());

	}

	/// <summary>
	/// ダイヤを使用してパック購入する
	/// </summary>
	public void OnBuyByFreeStoneButton() {
		if(IsBuyStart) return;
		TransitionSystem.openDialog("Dialog/BuyPackDialog");
		var dialog = TransitionSystem.GetDialogObject().GetComponent<BuyPackDialog>();
		var container = OutGameDataContainer.Instance;
		var user = container.UserModel;
		var packMaster = packScheduleModel.GetMasterPackModel();
		// The dialog shows the free stone balance, Price for one pack, and Price * 10 as the
		// displayed box price.
		dialog.Initialize(R_M.Title("4_1"), "gem_free", user.ModelData.StoneFree, "1パック", packMaster.ModelData.Price, "10パック", packMaster.ModelData.Price * 10, "1パック", "10パックBOX");
		// The first callback buys one pack and the second buys the box. Each closes the purchase
		// dialog, then either opens a single-button dialog with R_M.Msg("4_1") or sends the
		// command.
		dialog.SetButtonFunction(() => {
			TransitionSystem.closeDialog();
			if(packMaster.ModelData.Price > user.ModelData.StoneFree) {
				TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("4_1"), true);
				TransitionSystem.bindDialogPositiveButton(() => { TransitionSystem.closeDialog(); }, true);
				return;
			} else {
				SendPackBuyCommand(PackResultDataContainer.PackType.FreePack);
				Debug.Log("1パック");
			}
		}, () => {
			TransitionSystem.closeDialog();
			if(packMaster.ModelData.BoxPrice > user.ModelData.StoneFree) {
				TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("4_1"), true);
				TransitionSystem.bindDialogPositiveButton(() => { TransitionSystem.closeDialog(); }, true);
				return;
			} else {
				SendPackBuyCommand(PackResultDataContainer.PackType.FreeBox);
				Debug.Log("10パックBOX");
			}
		});
		dialog.SetRightPackTitle("レアパック1個確定!!");
	}

	/// <summary>
	/// 課金Stoneを使用してパック購入する
	/// </summary>
	public void OnBuyByPaymentStoneButton() {
		if(IsBuyStart) return;
		TransitionSystem.openDialog("Dialog/BuyPackDialog");
		var dialog = TransitionSystem.GetDialogObject().GetComponent<BuyPackDialog>();
		var container = OutGameDataContainer.Instance;
		var user = container.UserModel;
		var packMaster = packScheduleModel.GetMasterPackModel();
		// When the pack is half-price, the single-pack option checks HalfPrice and sends ShareHalf
		// instead of SharePack; the box option is unaffected.
		var isHalf = OutGameDataContainer.Instance.CheckHalfPack(packMaster.ModelData.PackId);

		dialog.Initialize(R_M.Title("4_2"), "gem_payment", user.ModelData.StonePayment, "1パック", packMaster.ModelData.Price, "10パック", packMaster.ModelData.Price * 10, "1パック", "10パックBOX", isHalf, packMaster.ModelData.HalfPrice);
		dialog.SetButtonFunction(() => {
			TransitionSystem.closeDialog();
			if(isHalf) {
				if(packMaster.ModelData.HalfPrice > user.ModelData.StonePayment) {
					TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("4_2"), true);
					TransitionSystem.bindDialogPositiveButton(() => { TransitionSystem.closeDialog(); }, true);
				} else {
					SendPackBuyCommand(PackResultDataContainer.PackType.ShareHalf);
				}
			} else {
				if(packMaster.ModelData.Price > user.ModelData.StonePayment) {
					TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("4_2"), true);
					TransitionSystem.bindDialogPositiveButton(() => { TransitionSystem.closeDialog(); }, true);
				} else {
					SendPackBuyCommand(PackResultDataContainer.PackType.SharePack);
				}
			}
			Debug.Log("1パック");
		}, () => {
			TransitionSystem.closeDialog();
			if(packMaster.ModelData.BoxPrice > user.ModelData.StonePayment) {
				TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("4_2"), true);
				TransitionSystem.bindDialogPositiveButton(() => { TransitionSystem.closeDialog(); }, true);
				return;
			} else {
				SendPackBuyCommand(PackResultDataContainer.PackType.ShareBox);
				Debug.Log("10パックBOX");
			}
		});
		dialog.SetRightPackTitle("レアパック1個確定!!");
	}

	private bool IsBuyStart = false;

	/// <summary>
	/// パック購入の送信
	/// </summary>
	/// <param name="type"></param>
	private void SendPackBuyCommand(PackResultDataContainer.PackType type) {
		// This second guard stops a repeated callback from posting twice; both the success and the
		// error handler clear the flag.
		if(IsBuyStart) return;
		IsBuyStart = true;
		var isShareStone = false;
		var isTenPack = false;
		var isHalf = false;
		// FreePack matches no case and leaves all three flags false. ShareBox, for example, sends
		// flag=1, box=1, half=0.
		switch(type) {
			case PackResultDataContainer.PackType.ShareBox:
				isShareStone = true;
				isTenPack = true;
				break;
			case PackResultDataContainer.PackType.SharePack:
				isShareStone = true;
				break;
			case PackResultDataContainer.PackType.ShareHalf:
				isShareStone = true;
				isHalf = true;
				break;
			case PackResultDataContainer.PackType.FreeBox:
				isTenPack = true;
				break;
		}

		var body = new Dictionary<string, string>();
		body.Add("id", packScheduleModel.ModelData.PackId);
		body.Add("num", "1");
		body.Add("flag", (isShareStone ? 1 : 0).ToString());
		body.Add("box", (isTenPack ? 1 : 0).ToString());
		body.Add("half", (isHalf ? 1 : 0).ToString());

		// The blocking predicate returns true once either response handler sets open, which
		// releases the UI.
		bool open = false;
		FrontWindowEffecter.BlockingUi(this, () => {
			if(open) return true;
			return false;
		});

		var sessionModel = OutGameDataContainer.Instance.SessionModel;
		var model = Singleton<JsonApiModel>.Instance;
		model.GetRequest<PackResponse>("shop/pack", body, sessionModel.GetHeaderData())
			.Subscribe((res) => {

				SingletonMonoBehaviour<PackResultDataContainer>.Instance.KeepDestory();
				SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType = type;
				SingletonMonoBehaviour<PackResultDataContainer>.Instance.GetCards = res.Cards.Select(x => x.CardId).ToList();

				//リスト内にキラーカード判定
				List<CardModel> cardModels = SingletonMonoBehaviour<PackResultDataContainer>.Instance.GetCards.Select(x => CardModel.GetCardModel(x)).ToList();
				// Max throws on an empty card list, so the response must contain at least one
				// card; maxRarity also selects the row in Percent_EffectType.
				var maxRarity = cardModels.Max(x => x.ModelData.RarityId);//カードリストの最大レア度を取得
																		  //　排出効果の種類を決める
				PackResultDataContainer.EffectTypes effectType = GetEffectType(maxRarity);
				SingletonMonoBehaviour<PackResultDataContainer>.Instance.EffectType = effectType;

				// Replaced by an empty list on every purchase and filled only for the special
				// effect.
				SingletonMonoBehaviour<PackResultDataContainer>.Instance.ChangeIndices = new List<int>();

				// One index holding the highest rarity is picked at random and always kept; each
				// of the others is kept when its own roll is at most Percent_LegendChange. With
				// rarities [4, 2, 4, 4], indices [0, 2, 3] qualify; if rnd is 1, index 2 is kept
				// and indices 0 and 3 are rolled.
				if(effectType == PackResultDataContainer.EffectTypes.SpecialEffect) {
					List<int> maxRarityIndices = new List<int>();
					foreach(var item in cardModels.Select((v, i) => new { v, i })) {
						if(item.v.ModelData.RarityId == maxRarity) {
							maxRarityIndices.Add(item.i);
						}
					}
					// maxRarityIndices has at least one entry because maxRarity came from these
					// same cards, and the exclusive upper bound keeps rnd a valid index.
					int rnd = UnityEngine.Random.Range(0, maxRarityIndices.Count);//最大レアリティリスト内でランダム
					SingletonMonoBehaviour<PackResultDataContainer>.Instance.ChangeIndices.Add(maxRarityIndices[rnd]); // リストに保持
					maxRarityIndices.RemoveAt(rnd);
					maxRarityIndices.ForEach(x =>    //最大レア度以外
					{
						var y = UnityEngine.Random.Range(1, 100);
						if(y <= Percent_LegendChange) {
							SingletonMonoBehaviour<PackResultDataContainer>.Instance.ChangeIndices.Add(x);
						}
					});
				}

				// Mirrors the charge locally, using the same price each purchase type was checked
				// against; ShareHalf also calls UpdateHalfPack for this pack id.
				var selectedPack = packScheduleModel.GetMasterPackModel();
				switch(type) {
					case PackResultDataContainer.PackType.FreePack:
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StoneFree -= selectedPack.ModelData.Price;
						break;
					case PackResultDataContainer.PackType.FreeBox:
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StoneFree -= selectedPack.ModelData.BoxPrice;
						break;
					case PackResultDataContainer.PackType.SharePack:
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment -= selectedPack.ModelData.Price;
						break;
					case PackResultDataContainer.PackType.ShareBox:
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment -= selectedPack.ModelData.BoxPrice;
						break;
					case PackResultDataContainer.PackType.ShareHalf:
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment -= selectedPack.ModelData.HalfPrice;
						SingletonMonoBehaviour<OutGameDataContainer>.Instance.UpdateHalfPack(packScheduleModel.ModelData.PackId);
						break;
				}
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();

				// Releases the UI block and the buy guard before moving on; NextScneneFunction
				// must already be set through SetNextScneneFunc, or this call throws
				// NullReferenceException.
				open = true;
				IsBuyStart = false;
				NextScneneFunction("PackEffectWindow");

			}, (error) => {

				// On error, the balance and the result data stay unchanged; only the UI block and
				// the guard are released.
				open = true;
				IsBuyStart = false;
			});


	}

	#endregion
}
