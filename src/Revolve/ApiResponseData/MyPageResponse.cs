/*
 * Extends UserProfileResponse with normal_mission, action_data, partneraction_data, present_count
 * and information_id. Decoding into this type therefore also covers whatever UserProfileResponse
 * maps.
 */
using System.Collections.Generic;
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class MyPageResponse : UserProfileResponse
    {
        [JsonProperty("normal_mission")]
        public List<UserMissionModelData> NormalMission;

        [JsonProperty("action_data")]
        public UserActionDataModelData ActionData;

        [JsonProperty("partneraction_data")]
        public List<UserPartnerActionDataModelData> PartnerActionData;

        [JsonProperty("present_count")]
        public int PresentCount;

        [JsonProperty("information_id")]
        public string LastInformationId;
    }
}
