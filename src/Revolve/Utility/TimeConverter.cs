/*
 * Converts DateTimes into the Japanese strings shown by timer UI and parses stored strings back
 * into DateTimes. Elapsed and remaining times are measured against DateTime.Now at the moment of
 * the call. Parsing returns a caller-chosen default instead of throwing.
 */
using System;
using UnityEngine;

namespace Revolve.Utility
{
    /// <summary>
    /// TimerのUI上の時間変換辺を抜き出したclass
    /// </summary>
    public static class TimeConverter
    {

        /// <summary>
        /// 指定時刻からの経過時間を取得
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetDistTimeToString(DateTime time)
        {
			string restItemTime = "7日以上";
			DateTime nowDate = DateTime.Now;
			// Time is rounded up by adding one before truncating. For example, 5.5 hours gives
			// (int)6.5 = 6, shown as "6時間以内", and 3.2 days gives "4日以内". A future time makes ts
			// negative, so it lands in the first branch.
			TimeSpan ts = nowDate - time;
			if (ts.TotalMinutes <= 60.0)
			{
				restItemTime = "1時間以内";
			}
			else if (ts.TotalHours <= 24.0)
			{
				restItemTime = (int)(ts.TotalHours + 1.0) + "時間以内";
			}
			else if (ts.TotalDays <= 7.0)
			{
				restItemTime = (int)(ts.TotalDays + 1.0) + "日以内";
			}
			return restItemTime;
        }

        /// <summary>
        /// デフォルトの時間のフォーマットを取得
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string GetDateToStringDefault(DateTime date)
        {
            return date.ToString("yyyy/MM/dd HH:mm");
        }

        /// <summary>
        /// 文字列からDateTimeに変換
        /// </summary>
        /// <param name="stringTime"></param>
        /// <param name="isMinValue"></param>
        /// <returns></returns>
        public static DateTime StringToDateTime(string stringTime, bool isMinValue = true)
        {
            // Picks the fallback that is returned for empty or unparsable input.
            DateTime d = (isMinValue) ? DateTime.MinValue : DateTime.MaxValue;
            return StringToDateTime(stringTime, d);
        }

        public static DateTime StringToDateTime(string stringTime, DateTime defaultDate)
        {
            // Null or empty input returns the fallback without logging. Only a non-empty string
            // that TryParse rejects is logged as an error.
            if (string.IsNullOrEmpty(stringTime))
            {
                return defaultDate;
            }
            else
            {
                DateTime daetTimeValue = new DateTime();

                if (DateTime.TryParse(stringTime, out daetTimeValue))
                {
                    return daetTimeValue;
                }
                else
                {
                    UnityEngine.Debug.LogError(string.Format("時刻書式が誤った文字列を変換しました。 time:{0}", stringTime));
                    return defaultDate;
                }
            }
        }

        /// <summary>
        /// 指定時刻までの残り時間をあと○分または○時間で返却
        /// </summary>
        /// <param name="endTime"> 終了時刻 </param>
        public static string GetRemainingTime(DateTime endTime)
        {
            string timeString = "あと 0分";
            // Each unit is truncated, not rounded: 90 minutes gives "あと 1時間". Once endTime has
            // passed the count goes negative, so 5.5 minutes late gives "あと -5分".
            TimeSpan ts = endTime - DateTime.Now;
            if (ts.TotalMinutes < 60)
            {
                timeString = "あと " + (int)(ts.TotalMinutes) + "分";
            }
            else if (ts.TotalHours < 24)
            {
                timeString = "あと " + (int)(ts.TotalHours) + "時間";
            }
            else
            {
                timeString = "あと " + (int)ts.TotalDays + "日";
            }

            return timeString;
        }
    }
}
