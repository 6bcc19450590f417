/*
 * Card icon for detail views that fills name, element icon and text, race text, cost sprite and
 * power from the card model, and opens the detail dialog on a plain tap, not only on a long tap.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using Revolve.Utility.Resource;
using UniRx;
using UniRx.Triggers;

public class CardDetailIcon : CardIconSimple
{
    [SerializeField]
    private Text nameText = null;

    [SerializeField]
    private Image elementIcon = null;

    [SerializeField]
    private Sprite[] elementSprite = null;

    [SerializeField]
    private Text elementText = null;

    [SerializeField]
    private Text raceText = null;

    /// <summary>
    /// The type argument is not read: every call draws the same full layout, whichever mode is
    /// passed.
    /// </summary>
    public override void ChangeModeType(int type)
    {
        AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
            .TakeUntilDisable(this)
            .Subscribe(sprite =>
        {
            cardImage.sprite = sprite;
        });
        costImage.sprite = costSprite[cardModel.ModelData.Level];
        nameText.text = cardModel.ModelData.Name;
        // Element values are used as 1-based: element 1 selects elementSprite[0], element 2
        // selects elementSprite[1].
        elementIcon.sprite = elementSprite[cardModel.ModelData.Element - 1];
        powerText.text = cardModel.ModelData.Power.ToString();
        var raceModel = MasterDisplayCategoryModel.GetModel("card_race",
            cardModel.ModelData.Race.ToString());
        raceText.text = raceModel.ModelData.DisplayName;
        var elementModel = MasterDisplayCategoryModel.GetModel(
            "card_element", cardModel.ModelData.Element.ToString());
        elementText.text = elementModel.ModelData.DisplayName;
    }
    public override void OnTap()
    {
        OpenDetailDialog();
    }
}
