/*
 * Event quest schedule row on the repeat-schedule base. It adds a quest id and a banner image to
 * the four inherited schedule fields.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスタイベントクエストスケジュールModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterEventQuestScheduleModelData : global::Revolve.ModelData.Abstract.ScheduleRepeatModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("quest_id")] public string QuestId;
		[global::SQLiteTool.SQLColumnName("banner_img")] public string BannerImage;
	}//public class MasterEventQuestScheduleModelData : Revolve.ModelData.Abstract.ScheduleRepeatModelDataAbstract
}//namespace Revolve.ModelData
