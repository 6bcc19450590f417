/*
 * Achievement mission model that reads Priority and OpenMission from ModelData cast to
 * MasterAchieveMissionModelData. The cast throws if ModelData holds another type.
 */
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class MasterAchieveMissionModel : MasterMissionModel
    {
        public MasterAchieveMissionModel() : base() { }

        public override int GetPriority()
        {
            return ((MasterAchieveMissionModelData)ModelData).Priority;
        }
        public override string GetOpenMissionId()
        {
            return ((MasterAchieveMissionModelData)ModelData).OpenMission;
        }

    }
}
