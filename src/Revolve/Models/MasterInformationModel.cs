/*
 * Schedule-based information model that exposes its UpdatedAt string as a DateTime.
 */
using System;
using Newtonsoft.Json;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class MasterInformationModel : ScheduleModelAbstract<MasterInformationModelData>
    {
        public MasterInformationModel() : base() { }

        /// <summary>
        /// Parsed through StringToDateTime on every read; nothing is cached.
        /// </summary>
        public DateTime UpdatedAtDateTime {
            get {
                return StringToDateTime(modelData.UpdatedAt, true);
            }
        }
    }
}
