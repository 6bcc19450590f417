/*
 * Per-partner progress record read from JSON, holding a partner ID, its medal count and the
 * costume ID tied to those medals. Absent keys leave 0 or null.
 */
using UnityEngine;
using Revolve.ModelData.Abstract;
using Newtonsoft.Json;

namespace Revolve.ModelData
{
	//内部データ
	/// <summary>
	/// ユーザー成長状況データ
	/// </summary>
	[JsonObject("partner_data")]
	public class UserPartnerModelData : ModelDataAbstract
	{
		#region Property
		/// <summary>パートナーid</summary>
		[JsonProperty("partner_id")]
		public string PartnerId;
		
		/// <summary>魅せ方メダル数</summary>
		[JsonProperty("medal")]
		public int Medal;

		/// <summary>魅せ方メダルで使用したコスチュームID</summary>
		[JsonProperty("costume_id")]
		public string CostumeId;
		#endregion
		
		#region Method
		public UserPartnerModelData ()
		{
		}
		#endregion
	}
}
