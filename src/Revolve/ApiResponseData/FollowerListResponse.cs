/*
 * Maps follower_list into ProfileModelData entries and follower_count into an int that is stored
 * apart from the list's own Count.
 */
using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class FollowerListResponse
    {
        [JsonProperty("follower_list")]
        public List<ProfileModelData> FollowerList;

        [JsonProperty("follower_count")]
        public int FollowerCount;
    }
}
