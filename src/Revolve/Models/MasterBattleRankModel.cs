/*
 * Looks up rows of the battle_rank table and wraps each in a MasterBattleRankModel. A row holds a
 * rank, a rank group, a group id and a need_point threshold. Static lookups turn a zero or
 * negative group id into MasterRankMatchScheduleModel.GetDefaultGroupId(), while the instance
 * methods use the row's own GroupId. GetNextRankModel and GetNextGroupRankModel step away from the
 * current row and bound the step with GetMaxRank or GetMaxRankGroup. Each of those two methods
 * keeps one static cache slot keyed by group id. NeedPointToRankModel maps a point total to the
 * highest threshold it reaches and falls back to the top rank row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// ﾀｲﾄﾙ戦ランクマスター
/// </summary>
namespace Revolve.Models
{
    public class MasterBattleRankModel : ModelAbstract<MasterBattleRankModelData>
    {
        // テーブル名
        public const string TableName = "battle_rank";

        public MasterBattleRankModel() : base() { }

        /// <summary>
        /// Reads every row with no group filter, sorts them by NeedPoint from high to low and takes
        /// the first row whose NeedPoint is at most rp. With thresholds 0, 100 and 300, an rp of
        /// 150 gives the 100 row. An empty table logs an error and returns null.
        /// </summary>
        [Obsolete]
        public static MasterBattleRankModel GetNearRank(int rp)
        {
            var selectDatas = DbModel.SimpleSelectAll<MasterBattleRankModelData>(TableName);

            if(selectDatas.Count <= 0) {
                Debug.LogError("Not Found MasterBattleRankModelData");
                return null;
            }

            var allGroup = selectDatas.OrderByDescending(x => x.NeedPoint).ToList();

            var data = allGroup.Find(x => x.NeedPoint <= rp);
            // When rp is below every threshold, nothing matches and the first sorted row is
            // returned, which is the one with the largest NeedPoint: with thresholds 0, 100 and
            // 300, an rp of -5 gives the 300 row.
            if(data == null) {
                return allGroup.First().ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
            }

            return data.ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
        }

        /// <summary>
        /// ランクからマスターを取得
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="matchGroupId"></param>
        /// <returns></returns>
        public static MasterBattleRankModel GetRankData(int rank, int matchGroupId = 0) {
			// Zero or negative means the default match group; every static lookup in this class
			// starts with the same rule.
			if (matchGroupId <= 0) {
				matchGroupId = MasterRankMatchScheduleModel.GetDefaultGroupId();
			}
			// Group and rank are both quoted as text in the SQL. The first matching row is
			// returned, and no match returns null without logging.
			var sql = string.Format("SELECT * from {0} where group_id = '{1}' AND rank = '{2}';", TableName, matchGroupId, rank);
      var selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);

      if(selectDatas.Count <= 0) {
        return null;
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
    }

    /// <summary>
    /// 指定した数のランク飛ばしで取得する
    /// </summary>
    /// <param name="plusRank"></param>
    /// <param name="matchGroupId"></param>
    /// <returns></returns>
    public MasterBattleRankModel GetNextRankModel(int plusRank = 1, int matchGroupId = 0) {
			// Defaults to this row's own group, not the default group, so the step stays inside
			// the current group.
			if (matchGroupId <= 0) {
				matchGroupId = modelData.GroupId;
			}
			// GetMaxRank keeps the last value it reads in a static field, together with the group
			// id it was read for.
			int maxRank = GetMaxRank(matchGroupId);
			int rank = modelData.Rank + plusRank;
			// The target rank is clamped at the group's highest rank: Rank 8 with plusRank 3 and a
			// maximum of 10 gives 11, which becomes 10.
			if (maxRank <= modelData.Rank + plusRank) {
				rank = maxRank;
			}
			// Casting rank to integer makes the comparison and the ordering numeric, so 10 sorts
			// after 9. The query keeps the lowest rank at or above the target, so a gap in the
			// rank numbers moves the result up to the next existing rank.
			var sql = string.Format("SELECT * from {0} where group_id = '{1}' AND cast({2} as integer) >= '{3}' order by cast({2} as integer) ASC limit 1;", TableName, matchGroupId, "rank", rank);
      var selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);
      // No row at or above the target logs the rank that was searched for and returns null.
      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterBattleRankModel rank = " + rank);
        return null;
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
    }

    /// <summary>
    /// 指定した数のランク飛ばしで取得する
    /// </summary>
    /// <param name="plusRankGroup"></param>
    /// <param name="matchGroupId"></param>
    /// <returns></returns>
    public MasterBattleRankModel GetNextGroupRankModel(int plusRankGroup = 1, int matchGroupId = 0) {
			if (matchGroupId <= 0) {
				matchGroupId = modelData.GroupId;
			}
			int maxRankGroup = GetMaxRankGroup(matchGroupId);
			int rankGroup = modelData.RankGroup + plusRankGroup;
			// An overshoot past the highest rank group is taken off the current group instead,
			// with 1 as the floor. RankGroup 4, plusRankGroup 3 and a maximum of 5 give an
			// overshoot of 2 and group 2. RankGroup 2, plusRankGroup 5 and a maximum of 5 give 0,
			// which is raised to 1.
			if(maxRankGroup < modelData.RankGroup + plusRankGroup) {
				int over = rankGroup - maxRankGroup;
				if(modelData.RankGroup - over <= 0) {
					rankGroup = 1;
				} else{
					rankGroup = modelData.RankGroup - over;
				}

			}
			// Matches rank_group exactly, so unlike GetNextRankModel a missing group number is not
			// skipped over. The first row returned for that group is used, and no row logs an
			// error and returns null.
			var sql = string.Format("SELECT * from {0} where group_id = '{1}' AND {2} = '{3}' order by cast({2} as integer) ASC limit 1;", TableName, matchGroupId, "rank_group", rankGroup);
      var selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);
      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterBattleRankModel rank_group = " + rankGroup);
        return null;
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
    }

    /// <summary>
    /// RPからランクマスターを判定して返す
    /// </summary>
    /// <param name="needPoint"></param>
    /// <param name="matchGroupId"></param>
    /// <returns></returns>
    public static MasterBattleRankModel NeedPointToRankModel(int needPoint, int matchGroupId = 0) {
			if (matchGroupId <= 0) {
				matchGroupId = MasterRankMatchScheduleModel.GetDefaultGroupId();
			}
			// Picks the row with the largest need_point not above needPoint, compared as integers.
			// With thresholds 0, 100 and 300 in the group, 250 gives the 100 row and 300 gives the
			// 300 row.
			var sql = string.Format("SELECT * FROM {0} WHERE group_id = '{1}' AND cast({2} as integer) <= {3} ORDER BY cast({2} as integer) DESC limit 1;"
        , TableName, matchGroupId, "need_point", needPoint);

      List<MasterBattleRankModelData> selectDatas;
      // Any exception from the query is swallowed and then handled like an empty result.
      try {
        selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);
      } catch {
        selectDatas = null;
      }
      // Reached when no threshold in the group is at or below needPoint, or when the query failed.
      // The fallback calls GetMaxRank and GetRankData without a group id, so both use the default
      // group. It returns that group's top rank row, or null if that lookup also finds nothing.
      if(selectDatas == null || selectDatas.Count <= 0) {
        Debug.LogError("Not Found UserRankModel need_point > " + needPoint);
        return GetRankData(GetMaxRank());
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>();
    }

    /// <summary>
    /// キャッシュされた最大ランク
    /// </summary>
    private static int? MaxRank = null;

    /// <summary>
    /// キャッシュされた最大ランクのグループID
    /// </summary>
    private static int MaxRankMatchGroupId = 0;

    /// <summary>
    /// 最大ランクを取得する
    /// </summary>
    /// <param name="matchGroupId"></param>
    /// <returns></returns>
    public static int GetMaxRank(int matchGroupId = 0) {
			if (matchGroupId <= 0) {
				matchGroupId = MasterRankMatchScheduleModel.GetDefaultGroupId();
			}

      // After a successful read, this returns the cached value while the same matchGroupId is
      // passed.
      if(MaxRank != null && MaxRankMatchGroupId == matchGroupId) {
        return (int) MaxRank;
      }

			// Sorting rank as an integer in descending order and keeping one row gives the group's
			// highest rank.
			var sql = string.Format("SELECT * from {0} where group_id = '{1}' order by cast({2} as integer) Desc limit 1;", TableName, matchGroupId, "rank");
      var selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);

      // With no rows, 999 is returned and not cached, so the next call queries again.
      if(selectDatas.Count <= 0) {
        Debug.LogError(string.Format("{0}:is not found", sql));
        return 999;
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      // Only a successful read writes the cache, and it replaces whichever group was held before.
      // Alternating between two group ids therefore queries the table on every call.
      MaxRank = selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>().modelData.Rank;
      MaxRankMatchGroupId = matchGroupId;
      return (int) MaxRank;
    }

    /// <summary>
    /// キャッシュされた最大ランクグループ
    /// </summary>
    private static int? MaxRankGroup = null;

    /// <summary>
    /// キャッシュされた最大ランクグループのグループID
    /// </summary>
    private static int MaxRankGroupMatchGroupId = 0;

    /// <summary>
    /// 最大ランクグループ数を取得する
    /// </summary>
    /// <param name="matchGroupId"></param>
    /// <returns></returns>
    public static int GetMaxRankGroup(int matchGroupId = 0) {
			if (matchGroupId <= 0) {
				matchGroupId = MasterRankMatchScheduleModel.GetDefaultGroupId();
			}

      // This cache, like MaxRank, holds the value for the group id it was last read for.
      if(MaxRankGroup != null && MaxRankGroupMatchGroupId == matchGroupId) {
        return (int) MaxRankGroup;
      }

			// Same pattern as GetMaxRank, ordered by rank_group instead, giving the group's
			// highest rank group number.
			var sql = string.Format("SELECT * from {0} where group_id = '{1}' order by cast({2} as integer) Desc limit 1;", TableName, matchGroupId, "rank_group");
      var selectDatas = Revolve.DbModels.Abstract.DbModelAbstract.Get<MasterBattleRankModelData>(sql);

      // Missing rows give 999 without caching, as in GetMaxRank.
      if(selectDatas.Count <= 0) {
        Debug.LogError(string.Format("{0}:is not found", sql));
        return 999;
      }

      MasterBattleRankModelData selectData = selectDatas[0];
      // This slot is separate from the MaxRank cache, so each can hold a different group.
      MaxRankGroup = selectData.ToModel<MasterBattleRankModel, MasterBattleRankModelData>().modelData.RankGroup;
      MaxRankGroupMatchGroupId = matchGroupId;
      return (int) MaxRankGroup;
    }

    /// <summary>
    /// アイコン画像を取得
    /// </summary>
    /// <returns>The icon.</returns>
    public Sprite GetIcon() {
      return new Sprite();
    }
  }
}
