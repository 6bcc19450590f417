using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Collections;
using Core.Utility;
using Revolve.Utility;
using Xunit;

namespace Revolve.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void DayBorderIsFourInTheMorning()
        {
            // Latest day border at or before now. If BorderHours were 4 and it is 02:00,
            // subtracting gives yesterday's date, so dayStart is yesterday 04:00.
            DateTime dayStart = (DateTime.Now - new TimeSpan(TimeHelper.BorderHours, 0, 0)).Date.AddHours(TimeHelper.BorderHours);
            Assert.True(TimeHelper.CheckBorderTimeOver(dayStart));
            Assert.False(TimeHelper.CheckBorderTimeOver(dayStart.AddMinutes(-1)));
            // A time from last year lies before the latest border and must not count as over.
            Assert.False(TimeHelper.CheckBorderTimeOver(new DateTime(DateTime.Now.Year - 1, 12, 31, 23, 0, 0)));
        }

        [Fact]
        public void TimeConverterRoundsElapsedUpAndRemainingDown()
        {
            Assert.Equal("1時間以内", TimeConverter.GetDistTimeToString(DateTime.Now.AddMinutes(-30)));
            Assert.Equal("2時間以内", TimeConverter.GetDistTimeToString(DateTime.Now.AddMinutes(-90)));
            // 2.5 elapsed days round up to 3; the 47 remaining hours below round down to 1 day.
            Assert.Equal("3日以内", TimeConverter.GetDistTimeToString(DateTime.Now.AddDays(-2.5)));
            Assert.Equal("7日以上", TimeConverter.GetDistTimeToString(DateTime.Now.AddDays(-8)));
            Assert.Equal("あと 2時間", TimeConverter.GetRemainingTime(DateTime.Now.AddMinutes(150)));
            Assert.Equal("あと 1日", TimeConverter.GetRemainingTime(DateTime.Now.AddHours(47)));
        }

        [Fact]
        public void StringToDateTimeFallsBackOnBadText()
        {
            Assert.Equal(new DateTime(2017, 4, 1, 12, 30, 0), TimeConverter.StringToDateTime("2017-04-01 12:30:00"));
            Assert.Equal(DateTime.MinValue, TimeConverter.StringToDateTime(""));
            // Unparseable text falls back to MinValue by default and to MaxValue when false is
            // passed.
            Assert.Equal(DateTime.MaxValue, TimeConverter.StringToDateTime("not a time", false));
        }

        [Fact]
        public void ListExtensionsMapAndPick()
        {
            var list = new List<int> { 1, 2, 3 };
            Assert.Equal(new List<string> { "1", "2", "3" }, list.Map(x => x.ToString()));
            Assert.Contains(list.Random(), list);
            Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().Random());
        }

        [Fact]
        public void ArrayMixerKeepsEveryItem()
        {
            var mixer = new ArrayMixer<int>(Enumerable.Range(0, 20).ToArray());
            mixer.Mix();
            // Mix order is random, so sorting checks only that the same items remain.
            Assert.Equal(Enumerable.Range(0, 20), mixer.ToList().OrderBy(x => x));
        }
    }
}
