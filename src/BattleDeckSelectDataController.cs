/*
 * Connects a deck carousel to a deck info panel on the battle deck select window. Start shows the
 * first deck and then watches the carousel index and its start/end state. When the index changes
 * it shows the deck at that index, and once the carousel reports it has reached its start or end,
 * IsComplete becomes true. The edit and battle buttons act on the deck at the current index.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.Models;
using Revolve.DataContainer;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UniRx;

public class BattleDeckSelectDataController : MonoBehaviour
{
    private List<DeckModel> deckList;

    [SerializeField]
    private CardDeckMenuSlide deckSlide;
    [SerializeField]
    private DeckInfoController deckInfo;

    public List<DeckModel> DeckList {
        get {
            return deckList;
        }
    }
    public CardDeckMenuSlide DeckSlide {
        get {
            return deckSlide;
        }
    }

    /// <summary>
    /// Must be called before Start for the first deck to be shown at once; the index subscription
    /// also reads deckList.
    /// </summary>
    public void SetDeckList(List<DeckModel> deckList)
    {
        this.deckList = deckList;
        deckSlide.SetDeckList(deckList);
    }

    void Start()
    {
        if (deckList != null)
        {
            deckInfo.SetDeckInfo(deckList.First().ModelData.Name, deckList.First().ToCardList(CardModel.SortOption.eNone));
        }

        // UniRx checks deckSlide.GetIndex() once per frame and emits each new value, which is used
        // directly as an index into deckList.
        this.ObserveEveryValueChanged(_ => deckSlide.GetIndex())
            .Subscribe(index => {
                deckInfo.SetDeckInfo(deckList[index].ModelData.Name, deckList[index].ToCardList(CardModel.SortOption.eNone));
            });
        this.ObserveEveryValueChanged(_ => deckSlide.IsStartEnd())
            .Subscribe(a => {
            {
                if (a)
                {
                    // Set to true and never reset within this class.
                    isComplete = true;
                }
            }
        });
    }
    public void OnEditButton()
    {
        // Passes the selected deck's DeckId, not its carousel index, to the edit window through
        // the "deck_id" argument.
        int deckNo = deckList[deckSlide.GetIndex()].ModelData.DeckId;
        TransitionSystem.SetArgument("deck_id", deckNo);
        this.gameObject.GetComponent<Window>().asyncOpenWindow("CardDeckEditWindow");
    }
    public void OnBattleSelect()
    {
        int deckNo = deckList[deckSlide.GetIndex()].ModelData.DeckId;
        // Stores the chosen deck as the current deck and then closes the window.
        OutGameDataContainer.Instance.SetCurrentDeckId(deckNo);
        this.gameObject.GetComponent<Window>().asyncCloseWindow();
    }
    private bool isComplete;

    [SerializeField]
    public bool IsComplete {
        get {
            {
                return isComplete;
            }
        }
    }
}
