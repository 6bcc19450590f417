/*
 * Mission model that adds nothing to MasterMissionModel beyond a public constructor.
 */
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class MasterNormalMissionModel : MasterMissionModel
    {
        public MasterNormalMissionModel() : base() { }

    }
}
