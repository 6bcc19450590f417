namespace Revolve.ApiResponseData
{
    /// <summary>
    /// フレンド検索結果
    /// The values of SearchByPlayerIdResponse.State (SearchErrorState): the server answers 1 both for
    /// one's own ID and for an ID that is not found.
    /// </summary>
    public enum FriendResponseEnum
    {
        NoneResEnum = 0,
        MySelfTargetNotFollowResEnum = 1,
        AlreadyFollowResEnum = 2
    }
}
