/*
 * Wraps the list key of a present-list reply as UserPresentModelData entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Revolve.ModelData;

namespace Revolve.ApiResponseData
{
    public class UserPresentListResponse
    {
        [JsonProperty("list")]
        public List<UserPresentModelData> PresentDataList;
    }
}
