/*
 * Returns true when Time falls on today or later, where each day starts at 04:00. Any earlier
 * calendar year returns false.
 */
namespace Revolve.Utility
{
	using System;
	public static class TimeHelper
	{
		public const int BorderHours=4;
		
		public static bool CheckBorderTimeOver(DateTime Time){
			
			//過去の年の場合はfalseを返す
			if(Time.Year<DateTime.Now.Year){
				return false; 
			}
			
			// Both times are shifted back four hours before Date is taken, so 03:30 counts as the
			// previous day.
			DateTime todaynoon=(DateTime.Now-new TimeSpan(4,0,0)).Date;
			DateTime dataday=(Time-new TimeSpan(4,0,0)).Date;
			
			if(dataday<todaynoon){
				return false;
			}
			return true;
		}
	}
}
