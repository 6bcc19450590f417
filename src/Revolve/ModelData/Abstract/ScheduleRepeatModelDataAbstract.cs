/*
 * Extends the schedule base with open hour and cool time strings, so each subclass carries four
 * schedule fields through JSON and SQLite.
 */
namespace Revolve.ModelData.Abstract
{
	public abstract class ScheduleRepeatModelDataAbstract : ScheduleModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("open_hour")]
		[SQLiteTool.SQLColumnName("open_hour")]
		public string OpenHour;
		[SQLiteTool.SQLColumnName("cool_time")]
		[Newtonsoft.Json.JsonProperty("cool_time")]
		public string CoolTime;
		
		protected ScheduleRepeatModelDataAbstract() : base()
		{
		}
	}
}
