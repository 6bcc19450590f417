/*
 * Shows the pack result: it stretches the result background, builds one icon per obtained card,
 * and then reveals the icons one by one in a coroutine. Cards that are not owned yet and were not
 * seen earlier in this pack get a rarity sound and their detail view, and the reveal waits on
 * both; other cards wait 0.2 seconds each. TapSkip turns off both waits, and the NextButton is
 * enabled when the reveal ends. TapArea stores the cards in OutGameDataContainer and returns to
 * the Mypage scene.
 */
using Assets;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public partial class PackResultDataController : MonoBehaviour
{
	[SerializeField]
	public GameObject ResultBackImage;

	[SerializeField]
	public GameObject IconParent;

	[SerializeField]
	public GameObject ClonePrefab;

	private List<EffectOpenIconController> IconControllers;

	private bool isRegistFinish;

	private bool isOpenFinish;

	private bool isOpenSkip;

	private bool isDetailSkip;

	/// <summary>
	/// Height the background grows from; MoveSeconds is how long the growth takes.
	/// </summary>
	private float startHeight = 100f;

	private float MoveSeconds = 0.2f;

	private void Start()
	{
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMStop();
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(CRISoundPlayer.BgmTypeEnum.BGM_02, true);
		// ShareBox and FreeBox results open the background to a height of 1090; all other types
		// use 250.
		if (SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == PackResultDataContainer.PackType.ShareBox || SingletonMonoBehaviour<PackResultDataContainer>.Instance.ResultType == PackResultDataContainer.PackType.FreeBox)
		{
			StartCoroutine(ResultWindowOpen(1090f));
		}
		else
		{
			StartCoroutine(ResultWindowOpen(250f));
		}
		IconControllers = new List<EffectOpenIconController>();
		RegistIconController();
		// Called after RegistIconController has read GetCards and ChangeIndices.
		SingletonMonoBehaviour<PackResultDataContainer>.Instance.UnKeepDestory();
	}

	/// <summary>
	/// 獲得カードのアイコンを生成する
	/// One icon per card of GetCards under IconParent; a card whose index is in ChangeIndices opens
	/// with the special motion. The reveal starts once every icon is registered.
	/// </summary>
	private void RegistIconController()
	{
		PackResultDataContainer container = SingletonMonoBehaviour<PackResultDataContainer>.Instance;
		for (int i = 0; i < container.GetCards.Count; i++)
		{
			GameObject icon = Instantiate(ClonePrefab);
			icon.transform.SetParent(IconParent.transform, false);
			EffectOpenIconController controller = icon.GetComponent<EffectOpenIconController>();
			controller.StartPackFirstAnimation(CardModel.GetCardModel(container.GetCards[i]), container.ChangeIndices.Contains(i), delegate(CardModel card)
			{
				CardDetailAction.OpenCardDetail(card, null, false);
			});
			IconControllers.Add(controller);
		}
		isRegistFinish = true;
		StartCoroutine(OpenIconController());
	}

	private IEnumerator OpenIconController()
	{
		List<string> getList = new List<string>();
		foreach (EffectOpenIconController controller in IconControllers)
		{
			// Each icon waits until its own first animation stops before its open animation
			// starts, so icons open in list order.
			while (controller.GetComponent<Animation>().isPlaying)
			{
				yield return null;
			}
			bool isWait = true;
			// getList makes a second copy of a new card in the same pack count as already
			// obtained, so only the first copy shows its detail.
			bool isFirstGet = !getList.Contains(controller.GetCardMaster().ModelData.CardId) && !SingletonMonoBehaviour<OutGameDataContainer>.Instance.CheckCardPossession(controller.GetCardMaster().ModelData.CardId);
			StartCoroutine(controller.StartPackOpenAnimation(delegate
			{
				isWait = false;
			}));
			getList.Add(controller.GetCardMaster().ModelData.CardId);
			if (isFirstGet && !isDetailSkip)
			{
				// RarityId 3 plays SE_35, 4 plays SE_36 and any other value plays SE_34.
				switch (controller.GetCardMaster().ModelData.RarityId)
				{
				case 3:
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_35);
					break;
				case 4:
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_36);
					break;
				default:
					SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_34);
					break;
				}
				while (isWait)
				{
					yield return null;
				}
				// Checked again because TapSkip may have been pressed while the open animation
				// played; a skip made while the detail view is open still waits for that view's
				// close callback.
				if (!isDetailSkip)
				{
					yield return new WaitForSeconds(1f);
					bool isDetailWait = true;
					CardDetailAction.OpenCardDetail(controller.GetCardMaster(), delegate
					{
						isDetailWait = false;
					}, false);
					while (isDetailWait)
					{
						yield return null;
					}
				}
			}
			else
			{
				// After a skip, the remaining icons start their open animations without the
				// 0.2-second delay, though each still waits for its first animation to stop.
				if (isOpenSkip)
				{
					continue;
				}
				yield return new WaitForSeconds(0.2f);
			}
		}
		// Reached only after every icon has been handled, so the button is enabled only once the
		// reveal ends.
		transform.FindChild("NextButton").GetComponent<Button>().interactable = true;
		Animation anime = gameObject.GetComponent<Animation>();
		anime.Play();
		isOpenFinish = true;
	}

	public void TapSkip()
	{
		// Both flags stay set for the rest of the reveal; a first-time card then takes the plain
		// path too, because isFirstGet && !isDetailSkip is false.
		isOpenSkip = true;
		isDetailSkip = true;
		SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_34);
	}

	public void TapArea()
	{
		// Ignored until every icon is registered; only that flag gates the exit, not the end of
		// the reveal.
		if (!isRegistFinish)
		{
			return;
		}
		if (TransitionSystem.GetDialogObject(false) == null)
		{
			// One copy is added per entry, so duplicates in GetCards add several copies.
			SingletonMonoBehaviour<PackResultDataContainer>.Instance.GetCards.ForEach(delegate(string x)
			{
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.AddCard(x, 1);
			});
			SingletonMonoBehaviour<OutGameDataContainer>.Instance.SetOpenWindowName("PackWindow");
			FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Mypage, 0.5f);
		}
	}

	private IEnumerator ResultWindowOpen(float targetHeight)
	{
		float time = 0f;
		RectTransform rect = ResultBackImage.GetComponent<RectTransform>();
		while (time < MoveSeconds)
		{
			// Linear growth: with targetHeight 250 and time 0.1, t is 0.5 and the height is 100 +
			// 150 × 0.5 = 175.
			float t = time / MoveSeconds;
			rect.sizeDelta = new Vector2(640f, startHeight + (targetHeight - startHeight) * t);
			time += Time.deltaTime;
			yield return null;
		}
		// The loop stops before t reaches 1, so the final height is set exactly here.
		rect.sizeDelta = new Vector2(640f, targetHeight);
	}
}
