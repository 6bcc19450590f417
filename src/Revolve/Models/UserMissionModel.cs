using Revolve.Models.Abstract;
using Revolve.ModelData;

namespace Revolve.Models
{
    /// <summary>
    /// ユーザーのミッション進捗
    /// </summary>
    public class UserMissionModel : ModelAbstract<UserMissionModelData>
    {
        /// <summary>
        /// UserMissionModelData.State の値（MissionManager が 2 を達成として扱う）
        /// </summary>
        public static class MissionState
        {
            /// <summary>達成中(報酬受け取り未)</summary>
            public const int Succeed = 2;
        }
    }
}
