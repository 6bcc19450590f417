/*
 * Maps mutual_follower_list from a reply into a list of ProfileModelData entries.
 */
using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class EachFollowListResponse
    {
        [JsonProperty("mutual_follower_list")]
        public List<ProfileModelData> EachFollowList;
    }
}
