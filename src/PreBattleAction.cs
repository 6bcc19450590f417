/*
 * Fills the shared BattleDataContainer before a battle starts, creating it when none exists, for
 * quest, room, free and rank matches. Each entry point reads the player's partner, costume and
 * current deck leader from OutGameDataContainer and writes them to the user slot when the player
 * is PlayerOne, and to the enemy slot otherwise. Quests also fill the CPU side and quest-specific
 * life, turn, shuffle, background and mode settings. The three online modes set shared rules from
 * master defines and fill only the local player's side.
 */
using System.Collections.Generic;
using static GameEngine;
using Revolve.Models;
using Revolve.DataContainer;
using UnityEngine;

/// <summary>
/// バトル開始直前の事前準備
/// </summary>
public class PreBattleAction
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PreBattleAction()
    {
    }

    /// <summary>
    /// クエスト用バトル開始直前の事前準備
    /// </summary>
    /// <param name="userId">ユーザーID</param>
    /// <param name="questData">クエストの各データ</param>
    /// <param name="playerCardList">クエスト時のプレイヤーの使用カード</param>
    /// <param name="enemyCardList">クエスト時の敵の使用カード</param>
    /// <param name="precedingUser">先攻ユーザー</param>
    /// <param name="dropEffectList">ドロップ時演出</param>
    public static void PreBattleQuest(int userId, QuestCommonData questData,
            List<CardModel> playerCardList, List<CardModel> enemyCardList,
            GameEngine.ControllerType precedingUser, List<UserDropEffectModel> dropEffectList)
    {
        // PreGet runs first so every later setter has a container, even before the first battle
        // has created one.
        BattleDataContainer bc = PreGet();
        OutGameDataContainer ogc = OutGameDataContainer.Instance;

        PartnerDataModel partnerModel = ogc.GetCurrentUserPartnerModel().GetPartnerMasterModel();
        string costumeId = ogc.GetCurrentUserPartnerModel().ModelData.CostumeId;

        bc.KeepDestory();
        bc.Controller = precedingUser;
        // A deck stored in the quest data replaces the passed player card list, converted without
        // sorting (eNothing).
        if (questData.UserDeckModel != null)
            playerCardList = questData.UserDeckModel.ToCardList(CardModel.SortOption.eNothing);

        // Sides are mirrored: when the CPU moves first, the player's deck, partner, costume and
        // leader go to the enemy slot, the CPU's go to the user slot, and the HP values and
        // shuffle flags swap along with them.
        if (precedingUser == ControllerType.PlayerOne)
        {
            bc.SetUserData(userId);
            bc.SetUserDeckCardList(playerCardList);
            bc.SetEnemyDeckCardList(enemyCardList);
            bc.SetPartnerData(partnerModel);
            bc.UserData.PartnerCostumeId = costumeId;
            bc.SetEnemyPartnerData(questData.Cpu);
            bc.SetEnemyData(0);
            bc.EnemyData.PartnerCostumeId = questData.CpuCostumeId;
            // e.g. with Hp 4000 and EnemyHp 6000 the player starts at 4000 and the CPU at 6000; in
            // the else branch the user slot holds the CPU, so it gets EnemyHp.
            bc.PlayerLifePoint = questData.Difficult.ModelData.Hp;
            bc.EnemyLifePoint = questData.Difficult.ModelData.EnemyHp;
            bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
            bc.EnemyLeaderCardId = questData.EnemyDeckModel.GetLeaderCard().ModelData.CardId;
            // Shuffle flags are inverted: a UserShuffle above 0 turns shuffling off, and 0 or less
            // keeps it on, e.g. UserShuffle 1 gives IsUserShuffle false.
            bc.IsUserShuffle = (questData.UserShuffle > 0 ? false : true);
            bc.IsEnemyShuffle = (questData.EnemyShuffle > 0 ? false : true);
        }
        else
        {
            bc.SetEnemyData(userId);
            bc.SetUserDeckCardList(enemyCardList);
            bc.SetEnemyDeckCardList(playerCardList);
            bc.SetEnemyPartnerData(partnerModel);
            bc.EnemyData.PartnerCostumeId = costumeId;
            bc.SetPartnerData(questData.Cpu);
            bc.SetUserData(0);
            bc.UserData.PartnerCostumeId = questData.CpuCostumeId;
            bc.PlayerLifePoint = questData.Difficult.ModelData.EnemyHp;
            bc.EnemyLifePoint = questData.Difficult.ModelData.Hp;
            bc.UserLeaderCardId = questData.EnemyDeckModel.GetLeaderCard().ModelData.CardId;
            bc.EnemyLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
            bc.IsUserShuffle = (questData.EnemyShuffle > 0 ? false : true);
            bc.IsEnemyShuffle = (questData.UserShuffle > 0 ? false : true);
        }

        // Background and BGM come from the quest and are set the same way whichever side moves
        // first.
        BattleFieldDataModel model = new BattleFieldDataModel();
        model.Bg = questData.Bg;
        model.Bgm = questData.Bgm;
        bc.SetBattleFieldData(model);
        bc.SetDropEffectList(dropEffectList);

        bc.LimitTurn = questData.Difficult.ModelData.LimitTurn;
        bc.SpeedClearTurn = questData.Difficult.ModelData.SpeedClearLimitTurn;
        // Continuing is allowed only when ContinueFlag is positive.
        bc.IsContinuable = questData.Difficult.ModelData.ContinueFlag > 0;

        // PlayMode 1 makes the quest a tutorial battle; any other value runs it as a single-player
        // battle.
        if(questData.Difficult.ModelData.PlayMode == 1)
            bc.BattleMode = BattleDataContainer.BattleModeEnum.Tutorial;
        else
            bc.BattleMode = BattleDataContainer.BattleModeEnum.Single;
    }

    /// <summary>
    /// ルームマッチ用バトル開始直前の事前準備
    /// </summary>
    public static void PreBattleRoom(int userId, ControllerType type, List<CardModel> playerCardList)
    {
        // Room, free and rank setups differ only in the BattleMode they set.
        BattleDataContainer bc = PreGet();
        OutGameDataContainer ogc = OutGameDataContainer.Instance;

        PartnerDataModel partnerModel = ogc.GetCurrentUserPartnerModel().GetPartnerMasterModel();
        string costumeId = ogc.GetCurrentUserPartnerModel().ModelData.CostumeId;

        bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;

        bc.KeepDestory();
        bc.Controller = type;
        bc.BattleMode = BattleDataContainer.BattleModeEnum.Room;
        // Both sides start with the same life from the MultiBattleLifePoint define, with 8000
        // passed as the fallback; the turn limit uses MultiBattleLimitTurn with 25 as the
        // fallback.
        bc.EnemyLifePoint = bc.PlayerLifePoint = MasterDefineModel.GetIntOrDefault("MultiBattleLifePoint", 8000);
        bc.LimitTurn = MasterDefineModel.GetIntOrDefault("MultiBattleLimitTurn", 25);
        // Online battles always shuffle both decks and never allow continuing.
        bc.IsUserShuffle = true;
        bc.IsEnemyShuffle = true;
        bc.IsContinuable = false;
        // Only the local player's side is filled here, chosen by the controller type.
        if (type == ControllerType.PlayerOne)
        {
            bc.SetUserDeckCardList(playerCardList);
            bc.SetUserData(userId);
            bc.SetPartnerData(partnerModel);
            bc.UserData.PartnerCostumeId = costumeId;
            bc.UserData.UserName = ogc.UserModel.ModelData.Name;
            bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
        }
        else
        {
            bc.SetEnemyDeckCardList(playerCardList); 
            bc.SetEnemyData(userId);
            bc.SetEnemyPartnerData(partnerModel);
            bc.EnemyData.PartnerCostumeId = costumeId;
            bc.EnemyData.UserName = ogc.UserModel.ModelData.Name;
            bc.EnemyLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
        }
    }

    /// <summary>
    /// フリーマッチ用バトル開始直前の事前準備
    /// </summary>
    public static void PreBattleFree(int userId, ControllerType type, List<CardModel> playerCardList)
    {
        // Same steps as PreBattleRoom, except the mode is FreeMatch.
        BattleDataContainer bc = PreGet();
        OutGameDataContainer ogc = OutGameDataContainer.Instance;

        PartnerDataModel partnerModel = ogc.GetCurrentUserPartnerModel().GetPartnerMasterModel();
        string costumeId = ogc.GetCurrentUserPartnerModel().ModelData.CostumeId;

        bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;

        bc.KeepDestory();
        bc.Controller = type;
        bc.BattleMode = BattleDataContainer.BattleModeEnum.FreeMatch;
        bc.EnemyLifePoint = bc.PlayerLifePoint = MasterDefineModel.GetIntOrDefault("MultiBattleLifePoint", 8000);
        bc.LimitTurn = MasterDefineModel.GetIntOrDefault("MultiBattleLimitTurn", 25);
        bc.IsUserShuffle = true;
        bc.IsEnemyShuffle = true;
        bc.IsContinuable = false;
        if (type == ControllerType.PlayerOne)
        {
            bc.SetUserDeckCardList(playerCardList);
            bc.SetUserData(userId);
            bc.SetPartnerData(partnerModel);
            bc.UserData.PartnerCostumeId = costumeId;            
            bc.UserData.UserName = ogc.UserModel.ModelData.Name;
            bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
        }
        else
        {
            bc.SetEnemyDeckCardList(playerCardList); 
            bc.SetEnemyData(userId);
            bc.SetEnemyPartnerData(partnerModel);
            bc.EnemyData.PartnerCostumeId = costumeId;
            bc.EnemyData.UserName = ogc.UserModel.ModelData.Name;
            bc.EnemyLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
        }
    }

	/// <summary>
	/// ランクマッチ用バトル開始直前の事前準備
	/// </summary>
	public static void PreBattleRank(int userId, ControllerType type, List<CardModel> playerCardList)
	{
		// Same steps as PreBattleRoom, except the mode is RankMatch.
		BattleDataContainer bc = PreGet();
		OutGameDataContainer ogc = OutGameDataContainer.Instance;

		PartnerDataModel partnerModel = ogc.GetCurrentUserPartnerModel().GetPartnerMasterModel();
		string costumeId = ogc.GetCurrentUserPartnerModel().ModelData.CostumeId;

		bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;

		bc.KeepDestory();
		bc.Controller = type;
		bc.BattleMode = BattleDataContainer.BattleModeEnum.RankMatch;
		bc.EnemyLifePoint = bc.PlayerLifePoint = MasterDefineModel.GetIntOrDefault("MultiBattleLifePoint", 8000);
		bc.LimitTurn = MasterDefineModel.GetIntOrDefault("MultiBattleLimitTurn", 25);
		bc.IsUserShuffle = true;
		bc.IsEnemyShuffle = true;
		bc.IsContinuable = false;
		if (type == ControllerType.PlayerOne)
		{
			bc.SetUserDeckCardList(playerCardList);
			bc.SetUserData(userId);
			bc.SetPartnerData(partnerModel);
			bc.UserData.PartnerCostumeId = costumeId;
			bc.UserData.UserName = ogc.UserModel.ModelData.Name;
			bc.UserLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
		}
		else
		{
			bc.SetEnemyDeckCardList(playerCardList); 
			bc.SetEnemyData(userId);
			bc.SetEnemyPartnerData(partnerModel);
			bc.EnemyData.PartnerCostumeId = costumeId;
			bc.EnemyData.UserName = ogc.UserModel.ModelData.Name;
			bc.EnemyLeaderCardId = ogc.GetCurrentDeck().GetLeaderCard().ModelData.CardId;
		}
	}

    /// <summary>
    /// バトルデータコンテナを取得(無ければ生成)
    /// </summary>
    private static BattleDataContainer PreGet()
    {
        // Returns the container from Instance, or when that is null, a new component added to a
        // fresh GameObject; the new one is returned directly rather than read back through
        // Instance.
        BattleDataContainer bc = BattleDataContainer.Instance;
        if (bc == null)
        {
            GameObject battleDataContainer = new GameObject("BattleDataContainer");
            bc = battleDataContainer.AddComponent<BattleDataContainer>();
        }
        return bc;
    }
}
