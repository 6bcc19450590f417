/*
 * Toggles this card's selection on press, marking it selected only when UIController accepts it
 * and removing it on the next press.
 */
using Assets.Revolve.Scripts.Battle.View;

using UnityEngine;
using UnityEngine.UI;

public class UISelectDeckCardController: BattleUiCardController
{
    [SerializeField]
    GameObject SelectObject;

    SelectDeck _selectDeck;
    SelectDeck SelectDeckComponent {
        get { return _selectDeck ?? ( _selectDeck = GetComponentInParent<SelectDeck>() ); }
    }

    bool addState = false;

    void Start()
    {
        // The highlight starts hidden, matching addState's initial false.
        SelectObject.SetActive( false );
    }
    
    public void OnPushButton() {
        if ( addState ) {
            addState = false;
            UIController.Instance.TergetRemove ( Card );
        }
        else {
            // A false return leaves the card unselected, so the highlight stays hidden.
            if ( UIController.Instance.TergetAdd ( Card ) ) {
                addState = true;
            }
        }
        SelectObject.SetActive( addState );
    }
}
