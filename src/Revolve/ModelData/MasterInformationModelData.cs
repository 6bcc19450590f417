/*
 * Notice record read through Newtonsoft JSON keys. It inherits start_at and end_at strings from
 * the schedule base and adds title, image, body, number, category and timestamps. The integer
 * constants above give names to category values 1 through 5.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスターインフォメーションModelデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("information_data")]
	public class MasterInformationModelData : global::Revolve.ModelData.Abstract.ScheduleModelDataAbstract
	{
		/// <summary>
		/// 重要
		/// </summary>
		public const int InformationCategoryImportant = 1;
		
		/// <summary>
		/// メンテナンス
		/// </summary>
		public const int InformationCategoryMaintenance = 2;
		
		/// <summary>
		/// アップデート
		/// </summary>
		public const int InformationCategoryUpdate = 3;
		
		/// <summary>
		/// イベント
		/// </summary>
		public const int InformationCategoryEvent = 4;
		
		/// <summary>
		/// その他
		/// </summary>
		public const int InformationCategoryOther = 5;
		
		/// <summary>
		/// InformationId is a string, not an int.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("information_id")] public string InformationId;
		[Newtonsoft.Json.JsonProperty("title")] public string Title;
		/// <summary>
		/// ImagePath reads the title_img key.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("title_img")] public string ImagePath;
		[Newtonsoft.Json.JsonProperty("description")] public string Description;
		[Newtonsoft.Json.JsonProperty("num")] public int Num;
		/// <summary>
		/// Category is a plain int, compared against the InformationCategory constants.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("category")] public int Category;
		[Newtonsoft.Json.JsonProperty("created_at")] public string CreatedAt;
		/// <summary>
		/// UpdatedAt reads the key update_at, not updated_at.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("update_at")] public string UpdatedAt;
	}//public class MasterInformationModelData : Revolve.ModelData.Abstract.ScheduleModelDataAbstract
}//namespace Revolve.ModelData
