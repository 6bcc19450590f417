/*
 * Bridges a data-store card object onto the card UI. Setup first hands the object and key to the
 * sibling CardController, then copies named fields into a CardData and passes it to the CardData
 * overload of Setup. Card and Key are read back through that controller. Reset clears the base UI
 * before the controller.
 */
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using Object = Core.Data.Object;

[RequireComponent(typeof(CardController))]
public class BattleUiCardController : UICardController
{
    private bool _isSetup;
    private CardController _cardController;

    public Object Card { get { return Controller.Card; } }

    public string Key { get { return Controller.Key; } }

    public bool IsSetup
    {
        get { return _isSetup; }
    }

    public CardController Controller
    {
        // Looks up the CardController on first access and caches it; RequireComponent keeps one on
        // the same GameObject.
        get { return _cardController ?? (_cardController = GetComponent<CardController>()); }
    }

    public virtual void Setup(Object card, string key = null)
    {
        // The controller is set up first so that Card and Key already reflect the new object.
        Controller.Setup(card, key);

        // Text fields go through ValueToString and stats through ValueToInteger; the skill
        // descriptions come from the keys "DescA" and "DescG", not from the skill names.
        Revolve.Card.CardData cardData = new Revolve.Card.CardData();
        cardData.Id = card.GetValue("Id").ValueToString();
        cardData.ImageId = card.GetValue("Image").ValueToString();
        cardData.Name = card.GetValue("Name").ValueToString();
        cardData.Element = card.GetValue("Element").ValueToInteger();
        cardData.Race = card.GetValue("Race").ValueToInteger();
        cardData.Level = card.GetValue("Level").ValueToInteger();
        cardData.ChgCost = card.GetValue("ChgCost").ValueToInteger();
        cardData.AtkCost = card.GetValue("AtkCost").ValueToInteger();
        cardData.Power = card.GetValue("Power").ValueToInteger();
        cardData.AtkCount = card.GetValue("AtkCount").ValueToInteger();
        cardData.Reach = card.GetValue("Reach").ValueToInteger();
        cardData.AttackPriority = card.GetValue("AttackPriority").ValueToInteger();
        cardData.AntiBattleDestruction = card.GetValue("AntiBattleDestruction").ValueToInteger();
        cardData.AnimaSkill = card.GetValue("Anima").ValueToString();
        cardData.AnimaDesc = card.GetValue("DescA").ValueToString();
        cardData.GimmicSkill = card.GetValue("Gimmick").ValueToString();
        cardData.GimmickDesc = card.GetValue("DescG").ValueToString();
        // Resolves to the CardData overload, not back to this method.
        Setup(cardData);
    }

    public override void Reset()
    {
        base.Reset();
        Controller.Reset();
    }
}
