/*
 * A card list tile that opens the card detail on tap or long tap while canTap is true, and can
 * show or hide a gray overlay frame.
 */
using Revolve.Models;
using LANLEDOR.List;
using UnityEngine;
using UnityEngine.EventSystems;

public class CardBoxUserCard : CardIconSimple
{
    [SerializeField]
    protected GameObject grayOutFrame;

    protected CardBoxDataController cardBoxDataController;

    /// <summary>
    /// Subclasses check this before acting on a tap.
    /// </summary>
    protected bool canTap = true;

    // Use this for initialization
    protected void Start()
    {
        base.Start();
        grayOutFrame.SetActive(false);
    }

    public override void OnTap()
    {
        if (canTap)
        {
            CardDetailAction.OpenCardDetail(CardModel, null, true);
        }
    }

    public override void OnLongTap()
    {
        if (canTap)
        {
            CardDetailAction.OpenCardDetail(CardModel, null, true);
        }
    }

    public void VisibleGrayFrame()
    {
        grayOutFrame.SetActive(true);
    }

    public void InVisibleGrayFrame()
    {
        grayOutFrame.SetActive(false);
    }

    public void SetDataController(CardBoxDataController controller)
    {
        cardBoxDataController = controller;
    }
}
