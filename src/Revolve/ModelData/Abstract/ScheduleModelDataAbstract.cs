/*
 * Base for scheduled records that adds a start time and an end time, both kept as strings and
 * bound both to JSON keys and to SQLite columns.
 */
namespace Revolve.ModelData.Abstract
{
	public abstract class ScheduleModelDataAbstract : ModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("start_at")]
		[SQLiteTool.SQLColumnName("start_at")]
		public string StartAt;
		[SQLiteTool.SQLColumnName("end_at")]
		[Newtonsoft.Json.JsonProperty("end_at")]
		public string EndAt;
		
		protected ScheduleModelDataAbstract() : base()
		{
		}
	}
}
