/*
 * Event mission model whose priority, start and end times and OpenMission id come from ModelData
 * cast to MasterEventMissionModelData. The cast throws if ModelData holds another type.
 */
using System;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class MasterEventMissionModel : MasterMissionModel
    {
        public MasterEventMissionModel() : base() { }

        public override int GetPriority()
        {
            return ((MasterEventMissionModelData)ModelData).Priority;

        }
        public override DateTime? GetStartTime()
        {
            return ((MasterEventMissionModelData)ModelData).StartAt;
        }
        public override DateTime? GetEndTime()
        {
            return ((MasterEventMissionModelData)ModelData).EndAt;
        }

        /// <summary>
        /// A null StartAt or EndAt leaves that side open, and both bounds are inclusive against
        /// local DateTime.Now. A mission with no StartAt and an EndAt of tomorrow is active now.
        /// </summary>
        public override bool isActiveMission()
        {
            var modelData = (MasterEventMissionModelData)ModelData;
            var nowAt = DateTime.Now;
            return (modelData.StartAt == null || modelData.StartAt <= nowAt)
            && (modelData.EndAt == null || nowAt <= modelData.EndAt);
        }

        public override string GetOpenMissionId()
        {
            return ((MasterEventMissionModelData)ModelData).OpenMission;
        }

    }
}
