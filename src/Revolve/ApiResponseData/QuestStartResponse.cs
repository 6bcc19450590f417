/*
 * Maps drop into UserDropEffectModelData entries and preceding into an int. The constants name the
 * values 1 and 2, but nothing here limits Preceding to them.
 */
using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class QuestStartResponse
    {
        public const int PrecedingTypeUserOne = 1;
        public const int PrecedingTypeUserTwo = 2;
        [JsonProperty("drop")]
        public List<UserDropEffectModelData> DropEffectData;

        [JsonProperty("preceding")]
        public int Preceding;
    }
}
