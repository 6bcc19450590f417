/*
 * Fills the battle monster detail panel for a card. The card's model data comes from GameEngine,
 * the icons come from ImagePool and the UIController icon tables, and the element and race names
 * come from Enumerate.
 */
using Core.Data;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルでモンスターの詳細の表示
/// </summary>
public class BattleMonsterInfoView : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image levelImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Image elementImage;
    [SerializeField]
    private Text elementText;
    [SerializeField]
    private Text raceText;
    [SerializeField]
    private Text poewrText;

    /// <summary>
    /// モンスターカードで詳細ポップアップ立ち上げ
    /// </summary>
    /// <param name="card"></param>
    public void Setup(Core.Data.Object card)
    {
        CardModelData cardmodel = SingletonMonoBehaviour<GameEngine>.Instance.GetCardmodel(card).ModelData;
        string imageName = string.Format("ThumbSmall/{0}", cardmodel.CardImageId);
        iconImage.sprite = SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(imageName);
        // CostIcons is indexed directly by Level, so level 2 uses CostIcons[2].
        levelImage.sprite = Assets.Revolve.Scripts.Battle.View.UIController.Instance.CostIcons[cardmodel.Level];
        nameText.text = cardmodel.Name;
        // TypeIcons is offset by one from the element value, so element 1 uses TypeIcons[0]. The
        // element name lookup on the next line uses the raw value instead.
        elementImage.sprite = Assets.Revolve.Scripts.Battle.View.UIController.Instance.TypeIcons[cardmodel.Element - 1];
        elementText.text = Core.Utility.Singleton<Core.Data.Enumerate>.Instance.Element[cardmodel.Element];
        raceText.text = Core.Utility.Singleton<Core.Data.Enumerate>.Instance.Race[cardmodel.Race];
        poewrText.text = cardmodel.Power.ToString();
    }
}
