/*
 * Looks up rows in the "user_rank" table: by exact rank, by the next rank clamped to the maximum,
 * or by total experience. The maximum rank is cached in a static field after the first successful
 * query. The experience lookups return the rank whose total_exp is at or below a value, or the
 * first one above it. When those queries fail, they fall back to the max-rank row.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.DbModels.Abstract;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class UserRankModel : ModelAbstract<UserRankModelData>
    {
        public const string TableName = "user_rank";

        public UserRankModel()
        {
            
        }

        /// <summary>
        /// A value of null means the maximum has not been loaded yet. Once it is set, it never
        /// changes for the life of the process.
        /// </summary>
        private static int? MaxRank = null;

        public static UserRankModel GetUserRankModel(int rank)
        {
            // This is an exact match on the rank column. A missing rank logs an error and returns
            // null.
            var list = DbModels.DbModel.SimpleSelect<UserRankModelData>(TableName, "rank", rank.ToString());

            if (list.Count <= 0) {
                Debug.LogError("Not Found UserRankModel rank = " + rank);
                return null;
            }

            var target = list[0];
            return target.ToModel<UserRankModel, UserRankModelData>();
        }

        public UserRankModel GetNextRankModel(int plusRank = 1)
        {
            // This local variable hides the static field of the same name and holds the value from
            // GetMaxRank.
            var MaxRank = GetMaxRank();
            var nextRank = modelData.Rank + plusRank;

            // Example: with a maximum of 50, rank 5 plus 1 targets 6, while rank 50 plus 1 is
            // clamped to 50.
            if (MaxRank <= modelData.Rank + plusRank) {
                nextRank = MaxRank;
            }

            // Casting to integer makes "10" sort after "9". The >= condition picks the first
            // defined rank at or above the target, so a gap in ranks skips to the next existing
            // row.
            string query = string.Format("SELECT * from {0} where cast({1} as integer) >= '{2}' order by cast({1} as integer) ASC limit 1;", TableName, "rank", nextRank);
            List<UserRankModelData> list = DbModelAbstract.Get<UserRankModelData>(query);
            if (list.Count <= 0) {
                Debug.LogError("Not Found UserRankModel rank = " + (modelData.Rank + plusRank));
                return null;
            }

            var target = list[0];
            return target.ToModel<UserRankModel, UserRankModelData>();
        }

        public static int GetMaxRank()
        {
            // The cached maximum is returned without querying again.
            if (MaxRank != null) {
                return (int)MaxRank;
            }

            string query = string.Format("SELECT * from {0} order by cast({1} as integer) Desc limit 1;", TableName, "rank");
            List<UserRankModelData> list = DbModelAbstract.Get<UserRankModelData>(query);
            if (list.Count <= 0) {
                Debug.LogError(string.Format("SELECT * from {0} order by cast({1} as integer) Desc limit 1;", TableName, "rank"));
                // The fallback of 999 is not cached, so the query runs again on the next call.
                return 999;
            }

            var target = list[0];
            MaxRank = target.ToModel<UserRankModel, UserRankModelData>().modelData.Rank;
            return (int)MaxRank;
        }

        // Expから一つ低いランクモデルを返す
        public static UserRankModel ExpToRankModel(int exp)
        {
            // Picks the highest total_exp that does not exceed exp. Example: with thresholds 0,
            // 100 and 300 and an exp of 250, the row with 100 is chosen.
            string query = string.Format("SELECT * FROM {0} WHERE cast(total_exp as integer) <= {1} ORDER BY cast(total_exp as integer) DESC limit 1;", TableName, exp);
            List<UserRankModelData> list;
            try {
                list = DbModelAbstract.Get<UserRankModelData>(query);
            } catch {
                list = null;
            }

            // A null list, whether from an exception or from Get, falls back to the row for the
            // maximum rank.
            if (list == null) {
                Debug.LogError("Not Found UserRankModel exp > " + exp);
                return UserRankModel.GetUserRankModel(GetMaxRank());
            }

            var target = list[0];
            return target.ToModel<UserRankModel, UserRankModelData>();
        }

        // Expから次のランクモデルを返す
        public static UserRankModel ExpToNextRankModel(int exp)
        {
            // Picks the lowest total_exp above exp. Example: with thresholds 0, 100 and 300 and an
            // exp of 250, the row with 300 is chosen.
            string query = string.Format("SELECT * FROM {0} WHERE cast(total_exp as integer) > {1} ORDER BY cast(total_exp as integer) ASC limit 1;", TableName, exp);
            List<UserRankModelData> list;
            try {
                list = DbModelAbstract.Get<UserRankModelData>(query);
            } catch {
                list = null;
            }

            // When exp is already past the highest threshold, no row matches and the max-rank row
            // is returned instead.
            if (list == null || list.Count <= 0) {
                Debug.LogError("Not Found UserRankModel exp > " + exp);
                return UserRankModel.GetUserRankModel(GetMaxRank());
            }

            var target = list[0];
            return target.ToModel<UserRankModel, UserRankModelData>();
        }
    }//class 
}//namespace
