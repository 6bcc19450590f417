/*
 * Card icon in the alchemy card list that shows select and in-deck frames and sends taps to a
 * CardAlchemyDataController. SetDataController has to be called before SetUserCardModel or any
 * tap, because both read the controller.
 */
using UnityEngine;

using Revolve.Models;
using Revolve.Utility.Resource;

public class AlchemyUserCard : UserCardIconSimple
{
    [SerializeField]
    protected GameObject selectFrame;
    [SerializeField]
    protected GameObject cardInDeckFrame;

    /// <summary>
    /// Only OnSelect and OnUnSelect change this, always together with the select frame, so the flag
    /// and the frame match.
    /// </summary>
    protected bool isSelect;

    public bool IsSelect
    {
        get { return isSelect; }
    }
    protected CardAlchemyDataController alchemyDataController;

    private void Start()
    {
        base.Start();
        selectFrame.SetActive(false);
    }

    /// <summary>
    /// Taps go to the controller only while this is true.
    /// </summary>
    protected bool canTap = true;

    public override void OnTap()
    {
        if (canTap)
        {
            alchemyDataController.TapUserCard(this);
        }
    }

    /// <summary>
    /// Shows the in-deck frame when the card's ID is a key in the controller's UsedDeckCard,
    /// whatever count is stored for it.
    /// </summary>
    public override void SetUserCardModel(UserCardModel userCard, int type = 0)
    {
        base.SetUserCardModel(userCard, type);
        cardInDeckFrame.SetActive(false);
        if (alchemyDataController.UsedDeckCard.ContainsKey(userCard.ModelData.CardId))
        {
            cardInDeckFrame.SetActive(true);
        }
    }

    public virtual void OnSelect()
    {
        isSelect = true;
        selectFrame.SetActive(true);
    }

    public virtual void OnUnSelect()
    {
        isSelect = false;
        selectFrame.SetActive(false);
    }

    public override void OnLongTap()
    {
        base.OnLongTap();
    }

    public void SetDataController(CardAlchemyDataController dataController)
    {
        alchemyDataController = dataController;
    }
}
