/*
 * Shows one recipe material as a tappable icon with its required or still-missing amount. It is
 * grayed out when the user has fewer than required. A long tap opens card details, but only for
 * card materials. Drag events are also passed to parent handlers, so dragging across the icon
 * still reaches the view that contains it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.GuiImput;
using Revolve.Utility.Resource;
using Revolve.DataContainer;

public class AlchemyMaterialCard : SelectableObject
{
    [SerializeField]
    private ItemImageIcon itemIcon;
    /// <summary>
    /// Set only for card materials; it stays null for items, which makes OpenDetailDialog do
    /// nothing.
    /// </summary>
    private CardModel cardModel;

    private int materialNeedNum;
    private int materialCurrentNum;


    [SerializeField]
    private Text detailText;

    [SerializeField]
    private GameObject grayOutFrame;

    public void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Left empty so that a short tap does nothing.
    /// </summary>
    public override void OnTap()
    {

    }

    public override void OnLongTap()
    {
        OpenDetailDialog();
    }

    public virtual void OpenDetailDialog()
    {
        if (cardModel != null)
        {
            CardDetailAction.OpenCardDetail(cardModel, null, false);
        }
    }

    /// <summary>
    /// Resets the gray-out frame and card model first so a reused slot keeps nothing from its
    /// previous material. It then sets the icon and the label. For example, needing 3 with 1 owned
    /// gives the gray frame and a label with 2 in orange, while owning 3 or more gives the aqua ×
    /// followed by 3.
    /// </summary>
    public void SetMaterialData(string materialId, int needNum, int currentNum)
    {
        cardModel = null;
        grayOutFrame.SetActive(false);
        materialNeedNum = needNum;
        materialCurrentNum = currentNum;
        itemIcon.SetItem(materialId);
        if (materialId.Contains("card"))
        {
            cardModel = CardModel.GetCardModel(materialId);
        }

        // Default label for a material the user has enough of; the branch below replaces it when
        // there is a shortfall.
        detailText.text = "<color=aqua>×</color>" + needNum.ToString();
        if (currentNum < needNum)
        {
            grayOutFrame.SetActive(true);
            detailText.text = "あと<color=orange>" + (needNum - currentNum).ToString() + "</color>";
        }
    }

    /// <summary>
    /// Calls the base handler, then passes the same event data to each parent handler of this drag
    /// phase; the three overrides below repeat this for their phases.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        FindInterface.DoParentEventSystemHandler<IBeginDragHandler>(transform, parent =>
        {
            parent.OnBeginDrag(eventData);
        });
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        FindInterface.DoParentEventSystemHandler<IDragHandler>(transform, parent =>
        {
            parent.OnDrag(eventData);
        });
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        FindInterface.DoParentEventSystemHandler<IEndDragHandler>(transform, parent =>
        {
            parent.OnEndDrag(eventData);
        });
    }

    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);
        FindInterface.DoParentEventSystemHandler<IInitializePotentialDragHandler>(transform, parent =>
        {
            parent.OnInitializePotentialDrag(eventData);
        });
    }
}
