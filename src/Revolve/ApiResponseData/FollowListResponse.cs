/*
 * Maps follow_list from a reply into a list of ProfileModelData entries.
 */
using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class FollowListResponse
    {
        [JsonProperty("follow_list")]
        public List<ProfileModelData> FollowList;
    }
}
