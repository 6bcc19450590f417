/*
 * Adds a repeating cycle inside the start and end window. Counting from StartAt, each cycle is
 * OpenHour of open time followed by CoolTime of closed time. The IsAvailable override and
 * GetNextOpenTime share the same cycle arithmetic. Both durations parse from "h:m:s" strings
 * through StringToTimeSpan.
 */
using System;
using Revolve.ModelData.Abstract;

namespace Revolve.Models.Abstract
{
    public abstract class ScheduleRepeatModelAbstract<T> : ScheduleModelAbstract<T> where T : ScheduleRepeatModelDataAbstract
    {
        #region Property
        public TimeSpan OpenHourTimeSpan
        {
            get { return StringToTimeSpan(modelData.OpenHour); }
        }

        public TimeSpan CoolTimeTimeSpan
        {
            get { return StringToTimeSpan(modelData.CoolTime); }
        }
        #endregion

        #region Method

        public override bool IsAvailable()
        {
            if (IsAvailable(modelData.StartAt, modelData.EndAt))
            {
                // Elapsed time since the start is reduced modulo the cycle length. With open
                // 1:00:00 and cool 2:00:00 the cycle is 3 h, so 7.5 h after the start is 1.5 h
                // into a cycle, which is past the 1 h open phase, so the result is closed.
                var redTime = DateTime.Now - StartAtDateTime;
                var repeatTime = OpenHourTimeSpan + CoolTimeTimeSpan;
                var cycle = redTime.TotalSeconds % repeatTime.TotalSeconds;
                // When the cycle length is zero, the modulo is NaN, and such a schedule counts as
                // closed.
                if (double.IsNaN(cycle))
                    return false;
                var cycleTime = TimeSpan.FromSeconds(cycle);
                if (cycleTime < OpenHourTimeSpan)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 開催中であれば0を返し、未開催であれば次の開催までの時間を返します
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetNextOpenTime()
        {
            // Outside the start and end window this returns Zero, both before StartAt and after
            // EndAt.
            if (IsAvailable(modelData.StartAt, modelData.EndAt))
            {
                var redTime = DateTime.Now - StartAtDateTime;
                var repeatTime = OpenHourTimeSpan + CoolTimeTimeSpan;
                var cycle = redTime.TotalSeconds % repeatTime.TotalSeconds;
                if (double.IsNaN(cycle))
                    return TimeSpan.Zero;
                var cycleTime = TimeSpan.FromSeconds(cycle);
                if (cycleTime < OpenHourTimeSpan)
                {
                    return TimeSpan.Zero;
                }

                // This is the cool time still remaining. Continuing the example, 1.5 h into the
                // cycle with 1 h open and 2 h cool leaves 2 − 0.5 = 1.5 h until the next opening.
                var nextTiem = CoolTimeTimeSpan - (cycleTime - OpenHourTimeSpan);
                // If the next opening would fall after EndAt, the method returns Zero, the same
                // value as "open now". Callers must use IsAvailable to tell the two cases apart.
                if (EndAtDateTime < DateTime.Now + nextTiem)
                {
                    return TimeSpan.Zero;
                }
                return nextTiem;
            }
            return TimeSpan.Zero;
        }
        #endregion
    }
}
