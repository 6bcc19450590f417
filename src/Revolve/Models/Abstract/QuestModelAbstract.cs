/*
 * Base for quest models. It turns the IDs in a quest record into related models: decks,
 * difficulty, CPU partner and rewards. Each getter looks its model up once and keeps it in a
 * field, so later calls return the same instance. This class never clears those fields, so
 * changing ModelData afterwards does not refresh them. ToCommonData gathers all these pieces into
 * one QuestCommonData for the quest scene. GetRewardType classifies a reward ID by substring and
 * supplies the type for both reward builders.
 */
using System.Collections.Generic;
using Revolve.ModelData;
using Revolve.ModelData.Abstract;
using UnityEngine;

namespace Revolve.Models.Abstract
{
    public abstract class QuestModelAbstract<T> : ModelAbstract<T> where T : QuestModelDataAbstract
    {
        #region Property
        protected QuestDeckModel _enemyQuestDeck;
        protected QuestDeckModel _userQuestDeck;
        protected QuestDifficultModel _questDifficult;
        protected PartnerDataModel _questCpu;
        protected RewardModel _firstRewardModel;
        protected RewardModel _mainRewardModel;

        #endregion

        #region Method

        /// <summary>
        /// ユーザーのデッキを取得します
        /// </summary>
        /// <returns></returns>
        public QuestDeckModel GetUserQuestDeckModel()
        {
            // The cache check is a null test, so if a lookup returns null, nothing is cached and
            // the next call looks it up again.
            if (_userQuestDeck != null)
                return _userQuestDeck;
            // ToCommonData calls this only when QuestUserDeckId is non-empty. Other callers reach
            // the lookup even with an empty ID.
            _userQuestDeck = QuestDeckModel.GetQuestDeckModel(modelData.QuestUserDeckId);
            return _userQuestDeck;
        }

        /// <summary>
        /// 相手のデッキを取得します
        /// </summary>
        /// <returns></returns>
        public QuestDeckModel GetEnemyQuestDeckModel()
        {
            if (_enemyQuestDeck != null)
                return _enemyQuestDeck;
            // ToCommonData likewise calls this only when QuestEnemyDeckId is non-empty.
            _enemyQuestDeck = QuestDeckModel.GetQuestDeckModel(modelData.QuestEnemyDeckId);
            return _enemyQuestDeck;
        }

        /// <summary>
        /// QuestDifficultModelを取得します
        /// </summary>
        /// <returns></returns>
        public QuestDifficultModel GetQuestDifficultModel()
        {
            if (_questDifficult != null)
                return _questDifficult;
            _questDifficult = QuestDifficultModel.GetQuestDifficultModel(modelData.DifficultId);
            return _questDifficult;
        }

        /// <summary>
        /// QuestCpuModelを取得します
        /// </summary>
        /// <returns></returns>
        public PartnerDataModel GetQuestCpuModel()
        {
            // This is checked before the cache, so a quest with no CPU ID returns null without any
            // lookup.
            if (string.IsNullOrEmpty(modelData.CpuId))
                return null;
            if (_questCpu != null)
                return _questCpu;
            _questCpu = PartnerDataModel.GetPartner(modelData.CpuId);
            return _questCpu;
        }

        public bool IsOpen(List<string> clearIdList)
        {
            // A quest with no prerequisite is always open. Otherwise it is open only when
            // clearIdList contains the prerequisite quest ID.
            if (string.IsNullOrEmpty(modelData.OpenQuest))
                return true;
            return clearIdList.Contains(modelData.OpenQuest);
        }

        /// <summary>
        /// 最初の一回だけ出すクリア報酬を返します
        /// </summary>
        /// <returns></returns>
        public RewardModel GetFirstReward()
        {
            if (_firstRewardModel != null)
                return _firstRewardModel;

            // The reward is built once from the first-clear ID and count. Its type comes from
            // GetRewardType, so an ID such as "card_0001" gets type "card".
            RewadModelData data = new RewadModelData();
            // An empty reward ID still produces a model, with type "Empty".
            string rewardType = GetRewardType(modelData.FirstClearReward);
            data.Type = rewardType;
            data.Id = modelData.FirstClearReward;
            data.Num = modelData.FirstClearRewardNum;
            _firstRewardModel = data.ToModel<RewardModel, RewadModelData>();

            return _firstRewardModel;
        }

        /// <summary>
        /// 主要なクリア報酬を返します
        /// </summary>
        /// <returns></returns>
        public RewardModel GetMainReward()
        {
            if (_mainRewardModel != null)
                return _mainRewardModel;

            RewadModelData data = new RewadModelData();
            string rewardType = GetRewardType(modelData.MainReward);
            data.Type = rewardType;
            data.Id = modelData.MainReward;
            // The main reward always has quantity 1, while the first-clear reward takes
            // FirstClearRewardNum.
            data.Num = 1;
            _mainRewardModel = data.ToModel<RewardModel, RewadModelData>();

            return _mainRewardModel;
        }

        /// <summary>
        /// クエストデータから、クエストシーンのデータを返します
        /// </summary>
        /// <returns></returns>
        public QuestCommonData ToCommonData()
        {
            QuestCommonData data = new QuestCommonData();
            data.SortNumber = modelData.SortNumber;
            data.QuestId = modelData.QuestId;
            data.QuestNo = modelData.QuestNo;
            data.QuestName = modelData.Name;
            // Decks are resolved only when their IDs are non-empty. Difficulty, CPU and both
            // rewards are always requested, which also fills their caches.
            data.UserDeckModel = string.IsNullOrEmpty(modelData.QuestUserDeckId) ? null : this.GetUserQuestDeckModel();
            data.EnemyDeckModel = string.IsNullOrEmpty(modelData.QuestEnemyDeckId) ? null : this.GetEnemyQuestDeckModel();
            data.StartAdv = modelData.StartAdv;
            data.EndAdv = modelData.EndAdv;
            data.FirstClearReward = this.GetFirstReward();
            data.MainClearReward = this.GetMainReward();
            data.Difficult = this.GetQuestDifficultModel();
            data.Cpu = this.GetQuestCpuModel();
            data.CpuCostumeId = modelData.CpuCostumeId;
            data.Bgm = modelData.BattleBgm;
            data.Bg = modelData.BattleBg;
            data.UserShuffle = modelData.UserShuffle;
            data.EnemyShuffle = modelData.EnemyShuffle;
            return data;
        }

        #region RewardType
        public static string GetRewardType(string id)
        {
            // Checks run in a fixed order and the first match wins. For example, "partner_medal"
            // returns "medal" because "medal" is tested before "partner", and "card_costume"
            // returns "card".
            if (string.IsNullOrEmpty(id))
                return "Empty";
            if (id.Contains("card"))
            {
                return "card";
            }
            if (id.Contains("costume"))
            {
                return "costume";
            }
            if (id.Contains("ether"))
            {
                return "ether";
            }
            if (id.Contains("gold"))
            {
                return "gold";
            }
            if (id.Contains("item"))
            {
                return "item";
            }
            if (id.Contains("medal"))
            {
                return "medal";
            }
            if (id.Contains("partner"))
            {
                return "partner";
            }
            if (id.Contains("scenario"))
            {
                return "scenario";
            }
            if (id.Contains("gem_free"))
            {
                return "gem_free";
            }
            if (id.Contains("gem_payment"))
            {
                return "gem_payment";
            }
            // Fallback for IDs that match none of the substrings: it returns the text before the
            // first underscore, so "ticket_01" gives "ticket". Split always yields at least one
            // element, and an ID starting with "_" yields an empty first part, which returns
            // "Empty".
            string[] array = id.Split('_');
            if (!string.IsNullOrEmpty(array[0]))
                return array[0];
            return "Empty";
        }
        #endregion
        #endregion
    }
}
