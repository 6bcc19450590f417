/*
 * Base for models whose data has start and end strings. It decides availability by comparing those
 * times with the local clock (DateTime.Now). An empty start parses to DateTime.MinValue and an
 * empty end to DateTime.MaxValue, so a missing bound leaves that side open. GetAvailableModels
 * filters a list through the virtual IsAvailable, so any subclass override applies.
 */
using System;
using System.Collections.Generic;
using Revolve.ModelData.Abstract;

namespace Revolve.Models.Abstract
{
    public abstract class ScheduleModelAbstract<T> : ModelAbstract<T> where T : ScheduleModelDataAbstract
    {
        #region Property
        public DateTime StartAtDateTime
        {
            get { return StringToDateTime(modelData.StartAt); }
        }

        public DateTime EndAtDateTime
        {
            get { return StringToDateTime(modelData.EndAt, false); }
        }
        #endregion

        #region Method

        /// <summary>
        /// 指定された開始時刻、終了時刻のパートナーパックが開催中かどうか
        /// </summary>
        /// <param name="startAt">開始時刻</param>
        /// <param name="endAt">終了施刻</param>
        /// <returns>開催中未開催とくかい</returns>
        public virtual bool IsAvailable(string startAt, string endAt)
        {
            var start = StringToDateTime(startAt);
            var end = StringToDateTime(endAt, false);
            var now = DateTime.Now;

            bool isAvailble = false;
            // The window is half-open: start is inclusive and end is exclusive. With start 10:00
            // and end 12:00, 11:59 counts as available but 12:00 does not.
            if (start <= now && now < end)
                isAvailble = true;
            return isAvailble;
        }

        public virtual bool IsAvailable()
        {
            return IsAvailable(modelData.StartAt, modelData.EndAt);
        }

        /// <summary>
        /// U cannot be inferred from the arguments, so callers must supply both type arguments
        /// explicitly.
        /// </summary>
        public static List<T0> GetAvailableModels<T0, U>(List<T0> list)
            where T0 : ScheduleModelAbstract<U> where U : ScheduleModelDataAbstract
        {
            var returnList = new List<T0>();
            foreach (var model in list)
            {
                if (model.IsAvailable())
                    returnList.Add(model);
            }
            return returnList;
        }
        #endregion
    }
}
