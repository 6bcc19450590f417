/*
 * Generic base that wraps one ModelDataAbstract record and adds helpers that turn date and
 * duration strings into DateTime and TimeSpan values. Assigning ModelData also raises
 * IsSetModelData, so callers can tell a record that was never assigned from one that was. Both
 * converters lazily create a per-instance dictionary on first use. They cache only strings that
 * parsed successfully, so a repeated valid string skips parsing. Empty input falls back to a
 * default value. A malformed string is logged and also falls back to a default.
 */
using System;
using System.Collections.Generic;
using Revolve.ModelData.Abstract;
using UnityEngine;

namespace Revolve.Models.Abstract
{
    public abstract class ModelAbstract<T> where T : ModelDataAbstract
    {
        #region Property
        protected bool isSetModelData;
        protected T modelData;
        protected Dictionary<string, DateTime> _dateTimeMap;
        protected Dictionary<string, TimeSpan> _timeSpanMap;
        /// <summary>データプロパティの確認</summary>
        public bool IsSetModelData
        {
            get { return isSetModelData; }
        }
        /// <summary>データプロパティ</summary>
        public T ModelData
        {
            get { return modelData; }
            set
            {
                // The flag is raised even when null is assigned, so IsSetModelData means
                // "assigned", not "non-null".
                isSetModelData = true;
                modelData = value;
            }
        }
        #endregion

        #region DataCopy
        public T DataCopy()
        {
            // Needs ModelData to be set first. The result is null whenever Clone returns something
            // that is not a T.
            return modelData.Clone() as T;
        }
        #endregion

        #region TimeString

        public DateTime StringToDateTime(string stringTime, bool isMinValue = true)
        {
            // Empty input maps to MinValue by default, which suits start times. Passing false maps
            // it to MaxValue, which suits an open-ended end time.
            var defaultTiem = isMinValue ? DateTime.MinValue : DateTime.MaxValue;
            return StringToDateTime(stringTime, defaultTiem);
        }

        public DateTime StringToDateTime(string stringTime, DateTime defaultDate)
        {
            if (_dateTimeMap == null)
                _dateTimeMap = new Dictionary<string, DateTime>();
            if (String.IsNullOrEmpty(stringTime))
                return defaultDate;
            // Only successful parses are stored, so a bad string is parsed again and logged again
            // on every call.
            if (_dateTimeMap.ContainsKey(stringTime))
                return _dateTimeMap[stringTime];

            var dateTime = new DateTime();
            if (DateTime.TryParse(stringTime, out dateTime))
            {
                _dateTimeMap[stringTime] = dateTime;
                return dateTime;
            }
            Debug.LogError(string.Format("時刻書式が誤った文字列を変換しました。 time:{0}", stringTime));
            return defaultDate;
        }

        public TimeSpan StringToTimeSpan(string stringTimeSpan)
        {
            if (_timeSpanMap == null)
                _timeSpanMap = new Dictionary<string, TimeSpan>();
            if (String.IsNullOrEmpty(stringTimeSpan))
                return TimeSpan.Zero;
            if (_timeSpanMap.ContainsKey(stringTimeSpan))
                return _timeSpanMap[stringTimeSpan];

            // "01:30:00" splits into 1, 30 and 0, giving 1 h 30 m. Parts after the third are
            // ignored, and a non-numeric part makes Int32.Parse throw.
            var hmsArray = stringTimeSpan.Split(':');
            if (3 <= hmsArray.Length)
            {
                var timeSpan = new TimeSpan(Int32.Parse(hmsArray[0]), Int32.Parse(hmsArray[1]),
                    Int32.Parse(hmsArray[2]));
                _timeSpanMap[stringTimeSpan] = timeSpan;
                return timeSpan;
            }
            // With fewer than three parts the result is TimeSpan.MinValue, unlike empty input,
            // which returns TimeSpan.Zero.
            Debug.LogError(string.Format("時刻書式が誤った文字列を変換しました。 time:{0}", stringTimeSpan));
            return TimeSpan.MinValue;
        }
        #endregion
    }
}
