/*
 * Builds the alchemy panel for one craftable card: it shows the resulting card, the player's six
 * element item counts, up to four material slots and the gold cost. SetAlchemyData is the single
 * entry point; it stores the deck-usage map, reads the user's cards, items and gold from
 * OutGameDataContainer, and then fills each widget. The card list and item map it caches are read
 * later by SetAlchemyMaterialCard, so SetAlchemyData must run first. A material counts as a card
 * when its ID contains "card", and copies already placed in decks are not counted as available.
 */
using System.Linq;

using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.GuiImput;
using Revolve.Utility.Resource;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class AlchemyAreaController : MonoBehaviour
{
    /// <summary>
    /// Highest count the element display is treated as holding; any count above it also turns on
    /// that element's plus icon.
    /// </summary>
    public const int ItemMaxCount = 99;

    [SerializeField]
    private CardDetailIcon alchemyCardUi;
    [SerializeField]
    private ElementCountController elementCount;


    [SerializeField]
    private AlchemyMaterialCard alchemyMaterial1;
    [SerializeField]
    private AlchemyMaterialCard alchemyMaterial2;
    [SerializeField]
    private AlchemyMaterialCard alchemyMaterial3;
    [SerializeField]
    private AlchemyMaterialCard alchemyMaterial4;


    [SerializeField]
    private GameObject plusIcon1;
    [SerializeField]
    private GameObject plusIcon2;
    [SerializeField]
    private GameObject plusIcon3;
    [SerializeField]
    private GameObject plusIcon4;
    [SerializeField]
    private GameObject plusIcon5;
    [SerializeField]
    private GameObject plusIcon6;

    [SerializeField]
    private Text needSubTotal;
    private List<UserCardModel> userCardList;
    private Dictionary<string, int> userItemMap;

    /// <summary>
    /// Card ID to the number of copies already in decks. SetAlchemyData replaces it with the
    /// caller's dictionary, so it is that same object rather than a snapshot.
    /// </summary>
    private Dictionary<string, int> usedDeckCard = new Dictionary<string, int>();

    public void SetAlchemyData(MasterCardAlchemyModel alchemyCard, Dictionary<string, int> deckCard)
    {
        // Stored before the material slots are filled, because SetAlchemyMaterialCard subtracts
        // these deck counts.
        usedDeckCard = deckCard;
       
        alchemyCardUi.SetCard(alchemyCard.GetEvolveCard());

        var gameDataContainer = OutGameDataContainer.Instance;
        userCardList = gameDataContainer.UserCardList;
        userItemMap = gameDataContainer.UserItems;

        // The element counts come from the whole item map, not from this recipe's materials.
        SetItemCount(userItemMap);

        SetAlchemyMaterialCard(alchemyMaterial1, alchemyCard.ModelData.MaterialId1, alchemyCard.ModelData.MaterialAmount1);
        SetAlchemyMaterialCard(alchemyMaterial2, alchemyCard.ModelData.MaterialId2, alchemyCard.ModelData.MaterialAmount2);
        SetAlchemyMaterialCard(alchemyMaterial3, alchemyCard.ModelData.MaterialId3, alchemyCard.ModelData.MaterialAmount3);
        SetAlchemyMaterialCard(alchemyMaterial4, alchemyCard.ModelData.MaterialId4, alchemyCard.ModelData.MaterialAmount4);
        // White means the user's gold covers the cost, including an exact match; red means it
        // falls short.
        needSubTotal.text = alchemyCard.ModelData.Gold.ToString();
        if (alchemyCard.ModelData.Gold <= gameDataContainer.UserModel.ModelData.Gold)
        {
            needSubTotal.color = Color.white;
        }
        else
        {
            needSubTotal.color = Color.red;
        }
    }



  
    /// <summary>
    /// Works out how many of one material the user has free and passes that count, with the
    /// required amount, to the slot.
    /// </summary>
    private void SetAlchemyMaterialCard(AlchemyMaterialCard alchemyMaterial, string materialId, int amount)
    {
        // IDs that contain "card" are looked up among owned cards; every other ID is read from the
        // item map.
        if (materialId.Contains("card"))
        {
            var userCard = userCardList.FirstOrDefault(userCard1 => userCard1.ModelData.CardId == materialId);
            var currentCount = 0;
            if (userCard != null)
            {
                var numUsedInDeck = 0;
                if (usedDeckCard.ContainsKey(materialId))
                {
                    numUsedInDeck = usedDeckCard[materialId];
                }
                // Free copies are owned minus in-deck: owning 3 with 2 in decks gives 1. A card
                // the user does not own stays at 0.
                currentCount = userCard.ModelData.Num - numUsedInDeck;
            }
            alchemyMaterial.SetMaterialData(materialId, amount, currentCount);
        }
        else if (userItemMap.ContainsKey(materialId))
        {
            var currentCount = userItemMap[materialId];
            alchemyMaterial.SetMaterialData(materialId, amount, currentCount);
        }
        else
        {
            // An item missing from the map shows as 0 owned, so the slot shows its full
            // requirement as still needed.
            alchemyMaterial.SetMaterialData(materialId, amount, 0);
        }
    }

    /// <summary>
    /// Hides all six plus icons, reads the counts for item_001 to item_006 (0 when a key is
    /// absent), fills the element display, and then shows a plus icon for each count above
    /// ItemMaxCount.
    /// </summary>
    private void SetItemCount(Dictionary<string, int> itemMap)
    {
        // Reset first so icons left on from an earlier call do not stay visible once a count
        // drops.
        plusIcon1.SetActive(false);
        plusIcon2.SetActive(false);
        plusIcon3.SetActive(false);
        plusIcon4.SetActive(false);
        plusIcon5.SetActive(false);
        plusIcon6.SetActive(false);

        var itemCount1 = itemMap.ContainsKey("item_001") ? itemMap["item_001"] : 0;
        var itemCount2 = itemMap.ContainsKey("item_002") ? itemMap["item_002"] : 0;
        var itemCount3 = itemMap.ContainsKey("item_003") ? itemMap["item_003"] : 0;
        var itemCount4 = itemMap.ContainsKey("item_004") ? itemMap["item_004"] : 0;
        var itemCount5 = itemMap.ContainsKey("item_005") ? itemMap["item_005"] : 0;
        var itemCount6 = itemMap.ContainsKey("item_006") ? itemMap["item_006"] : 0;

        // The counts go in the order 1, 2, 4, 3, 6, 5; the parameter order of SetElementCount
        // decides which display slot gets each value.
        elementCount.SetElementCount(itemCount1, itemCount2, itemCount4, itemCount3, itemCount6, itemCount5);
        // The check is strictly greater than: 99 shows no icon and 100 shows one.
        if (ItemMaxCount < itemCount1)
        {
            plusIcon1.SetActive(true);
        }
        if (ItemMaxCount < itemCount2)
        {
            plusIcon2.SetActive(true);
        }
        if (ItemMaxCount < itemCount3)
        {
            plusIcon3.SetActive(true);
        }
        if (ItemMaxCount < itemCount4)
        {
            plusIcon4.SetActive(true);
        }
        if (ItemMaxCount < itemCount5)
        {
            plusIcon5.SetActive(true);
        }
        if (ItemMaxCount < itemCount6)
        {
            plusIcon6.SetActive(true);
        }
    }
}
