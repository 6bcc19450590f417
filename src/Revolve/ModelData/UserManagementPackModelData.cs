/*
 * Managed pack entry read through Newtonsoft JSON: a pack id and its update time.
 */
namespace Revolve.ModelData
{
	public class UserManagementPackModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("pack_id")]
		public string PackId;
		
		/// <summary>
		/// UpdateAt is a non-nullable DateTime, so a missing key leaves DateTime's default value.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("update_at")]
		public global::System.DateTime UpdateAt;
	}//public class UserManagementPackModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
