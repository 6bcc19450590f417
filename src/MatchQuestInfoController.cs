/*
 * Fills a quest detail panel from a QuestCommonData: enemy name, HP and clear-turn-limit texts,
 * plus icons for the first-clear and main rewards and for the enemy deck's leader card. The stored
 * quest is reused later to open a preview of the enemy deck.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.DataContainer;
using Revolve.Utility;
using LANLEDOR.TransitionSystem;



public class MatchQuestInfoController : MonoBehaviour
{
    [SerializeField] private Text questEnemyNameText = null;
    [SerializeField] private Text questHpText = null;
    [SerializeField] private Text turnText = null;
    [SerializeField] private Text questTurnText = null;
    [SerializeField] private MatchQuestInfoIcon enemyDeck = null;
    [SerializeField] private MatchQuestInfoIcon firstClearIcon = null;
    [SerializeField] private MatchQuestInfoIcon mainIcon = null;
    [SerializeField] private MatchQuestInfoIcon alchemyIcon = null;

    private QuestCommonData questData = null;

    /// <summary>
    /// Expects the quest to have both a CPU and an enemy deck, since their name and leader card are
    /// read without null checks.
    /// </summary>
    public void SetMatchQuestInfo(QuestCommonData quest)
    {
        PartnerDataModel cpu = quest.Cpu;
        QuestDifficultModel difficult = quest.Difficult;
        questEnemyNameText.text = cpu.ModelData.Name;
        questHpText.text = difficult.ModelData.EnemyHp.ToString();
        questTurnText.text = difficult.ModelData.SpeedClearLimitTurn.ToString();

        // The enemy deck icon reuses the reward icon by wrapping the leader card id in a card-type
        // reward with count 0.
        var card = new RewadModelData();
        card.Type = "card";
        card.Id = quest.EnemyDeckModel.GetLeaderCard().ModelData.CardId;
        card.Num = 0;

        firstClearIcon.SetIcon(quest.FirstClearReward);
        mainIcon.SetIcon(quest.MainClearReward);
        enemyDeck.SetIcon(card.ToModel<RewardModel, RewadModelData>());
        this.questData = quest;
    }

    /// <summary>
    /// Works only after SetMatchQuestInfo has stored a quest; the dialog object is fetched right
    /// after opening and given the enemy deck, sorted by element, with its leader card id.
    /// </summary>
    public void OpenDeckPreview()
    {
        TransitionSystem.openDialog(
            "Dialog/DeckPreviewDialog",
            string.Empty,
            false
        );
        var dialog = TransitionSystem.GetDialogObject(false).GetComponent<DeckPreviewDialog>();
        var deckCardList = questData.EnemyDeckModel.ToCardList(CardModel.SortOption.eElement);
        dialog.SetDeckCardList(deckCardList, questData.EnemyDeckModel.GetLeaderCard().ModelData.CardId);
    }
}
