/*
 * Maps the list array of a reply into MasterInformationModelData entries.
 */
using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class MasterInformationListResponse
    {
        [JsonProperty("list")]
        public List<MasterInformationModelData> InformationDataList;
    }
}
