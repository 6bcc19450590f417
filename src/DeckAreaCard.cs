/*
 * Shows one card in the deck area, forwarding taps to the deck edit controller and toggling a
 * selection frame and a maintenance icon.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR;

using Revolve.Models;

public class DeckAreaCard : CardIconSimple {

    [SerializeField]
    protected GameObject selectFrame;

    [SerializeField]
    protected GameObject maintenanceIcon;    

    protected bool isSelect = false;
    
    protected CardDeckEditDataController deckEditDataController;

    protected bool canTap = true;

    public DeckAreaCard(){}

	// Use this for initialization
    public virtual void Start () {

        base.Start();

        selectFrame.SetActive(false);
    }
	
    /// <summary>
    /// Forwards taps only while canTap is true. SetDataController must have run first, since the
    /// controller field starts unset.
    /// </summary>
    public override void OnTap(){
        if(canTap){
            deckEditDataController.OnDeckCardTap(this);
        }
    }

    public virtual void OnSelect(){

        isSelect = true;
        selectFrame.SetActive(true);
    }

    public virtual void OnUnSelect(){
        isSelect = false;
        selectFrame.SetActive(false);
    }

    public override void OnLongTap(){
        base.OnLongTap();
    }

    public virtual void SetDataController(CardDeckEditDataController controller){
        deckEditDataController = controller;
    }

    /// <summary>
    /// The maintenance icon follows the card's IsMaintenance result before the base class sets the
    /// card.
    /// </summary>
    public override void SetCard (CardModel card, int type = 0){
        bool isMaintenance = card.IsMaintenance();

        maintenanceIcon.SetActive(isMaintenance);

        base.SetCard(card, type);
    }
    
    /// <summary>
    /// Hides the maintenance icon after the base reset, so a cleared card shows no icon.
    /// </summary>
    public override void ResetCard(){

        base.ResetCard();

        maintenanceIcon.SetActive(false);
    }
}
