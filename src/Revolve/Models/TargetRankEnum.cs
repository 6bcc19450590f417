namespace Revolve.Models
{
    /// <summary>
    /// 目標ランク
    /// The value is the rank count passed to UserRankModel.GetNextRankModel(plusRank).
    /// </summary>
    public enum TargetRankEnum
    {
        NEXT = 1
    }
}
