/*
 * Banner row on the repeat-schedule base, so it inherits start, end, open hour and cool time, and
 * adds an image column and a priority column.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスタバナースケジュールモデルデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterBannerScheduleModelData : global::Revolve.ModelData.Abstract.ScheduleRepeatModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("banner_img")] public string BannerImage;
		[global::SQLiteTool.SQLColumnName("priority")] public int Priority;
	}//public class MasterBannerScheduleModelData : Revolve.ModelData.Abstract.ScheduleRepeatModelDataAbstract
}//namespace Revolve.ModelData
