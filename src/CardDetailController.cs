/*
 * Builds a card detail view from a card model: it loads a prefab holding an SPFX effect, gathers
 * the card's textures (some from asset bundles, some from resources), hands them to the effect and
 * plays it, then fills in the name, element, race, power and effect texts. SetCardModel runs this
 * as a coroutine. The coroutine runs synchronously up to its first yield, so SparkInstance is
 * already assigned when SetCardModel returns. The textures and texts are filled only after the
 * asset loads finish. IsPlaying and CloseDetail read SparkInstance and so need SetCardModel to
 * have been called first.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Utility.Resource;
using SPFX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardDetailController : MonoBehaviour {
  [SerializeField]
  private PrefabLoader PrefabLoader = null;
  private SPFXInstance SparkInstance;

  [SerializeField]
  private GameObject RubyCardNameObject = null;
  [SerializeField]
  private GameObject NormalCardNameObject = null;

  [SerializeField]
  private Text RubyName = null;
  [SerializeField]
  private Text RubyCardName = null;
  [SerializeField]
  private Text CardName = null;
  [SerializeField]
  private Text ElementText = null;
  [SerializeField]
  private Text RaceText = null;
  [SerializeField]
  private Text PowerText = null;
  [SerializeField]
  private Text AnimaEffectText = null;
  [SerializeField]
  private Text TriggerEffectText = null;

  /// <summary>
  /// Indexed directly by the card's Element value, so 0 shows the first entry and values outside 0
  /// to 6 throw IndexOutOfRangeException; RaceTexts works the same way for 0 to 8.
  /// </summary>
  private static readonly string[] ElementTexts = { "ー", "火", "水", "地", "風", "星", "影" };
  private static readonly string[] RaceTexts = { "ー", "悪魔", "騎士", "自然", "精霊", "物質", "魔獣", "魔法使い", "竜" };

  public void SetCardModel(Revolve.Models.CardModel model)
  {
    StartCoroutine(CreateDetail(model));
  }

  private IEnumerator CreateDetail(Revolve.Models.CardModel model)
  {
    PrefabLoader.PrefabLoad();
    SparkInstance = PrefabLoader.GetComponentInChildren<SPFXInstance>();
    
    Texture cardDetail = null;
    Texture cardDetailBg = null;

    // Waits for the detail art to load; cardDetail is assigned only inside the callback and stays
    // null if the callback never runs.
    yield return AssetBundleHelper.Card.LoadDetail(model, (Sprite s) =>
    {
      cardDetail = s.texture;
    });

    // Cards with no background id take a background picked from resources by the model; any other
    // card loads its background from the asset bundle.
    if (string.IsNullOrEmpty(model.ModelData.CardBgId))
    {
      cardDetailBg = ResourcePathManager.CardDetailResource.GetCardDetailBack(model).texture;
    }
    else
    {
      yield return AssetBundleHelper.Card.LoadDetailBG(model, (Sprite s) =>
      {
        cardDetailBg = s.texture;
      });
    }

    // The list keeps a fixed order: rarity frame, background, card art, rarity icon, cost icon
    // chosen by Level, element icon, then the two fixed type and power backgrounds.
    var textureList = new List<Texture>
    {
      ResourcePathManager.CardDetailResource.GetRarityFrame(model.ModelData.RarityId).texture,
      cardDetailBg,
      cardDetail,
      ResourcePathManager.CardDetailResource.GetRarityIcon(model.ModelData.RarityId).texture,
      ResourcePathManager.CardDetailResource.GetCostIcon(model.ModelData.Level).texture,
      ResourcePathManager.CardDetailResource.GetElementIcon(model.ModelData.Element).texture,
      Resources.Load<Texture>("Card/UI/card_detail_i_type_00"),// typeの背景画像
      Resources.Load<Texture>("Card/UI/card_detail_i_pw_00"),// pwの背景画像
    };

    SparkInstance.SetTexture(textureList);
    SparkInstance.Load();
    SparkInstance.Play();

    // A non-empty RichRuby selects the ruby name layout; either way exactly one of the two name
    // objects ends up active.
    if (string.IsNullOrEmpty(model.ModelData.RichRuby))
    {
      RubyCardNameObject.SetActive(false);
      NormalCardNameObject.SetActive(true);
      CardName.text = model.ModelData.RichName;
    }
    else
    {
      RubyCardNameObject.SetActive(true);
      NormalCardNameObject.SetActive(false);
      RubyName.text = model.ModelData.RichRuby;
      RubyCardName.text = model.ModelData.RichName;
    }

    ElementText.text = ElementTexts[model.ModelData.Element];
    RaceText.text = RaceTexts[model.ModelData.Race];

    PowerText.text = model.ModelData.Power.ToString();
    // Timing text, when present, goes on its own line before the description, e.g. timing "T" and
    // description "D" give "T\nD".
    if (string.IsNullOrEmpty(model.ModelData.AnimaTiming))
    {
      AnimaEffectText.text = model.ModelData.AnimaDesc;
    }
    else
    {
      AnimaEffectText.text = model.ModelData.AnimaTiming + "\n" + model.ModelData.AnimaDesc;
    }

    // Follows the same timing-then-description rule for the trigger effect text.
    if (string.IsNullOrEmpty(model.ModelData.GimmicTiming))
    {
      TriggerEffectText.text = model.ModelData.GimmicDesc;
    }
    else
    {
      TriggerEffectText.text = model.ModelData.GimmicTiming + "\n" + model.ModelData.GimmicDesc;
    }
  }

  public bool IsPlaying()
  {
    // Throws NullReferenceException if SetCardModel has not been called, because SparkInstance is
    // only assigned there.
    return SparkInstance.Playing;
  }

  public void CloseDetail()
  {
    // Unparents the effect first; if it sat under this object, the Destroy call below would
    // otherwise take it along before the triggered closing step runs.
    SparkInstance.transform.parent = null;
    SparkInstance.KickTrigger(1);
    Destroy(this.gameObject);
  }
}
