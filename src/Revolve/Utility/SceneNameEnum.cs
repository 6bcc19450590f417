namespace Revolve.Utility
{
    /// <summary>
    /// シーン名
    /// Each member's ToString() is the scene name passed to SceneManager; the order is the build
    /// order, so Init is build index 0.
    /// </summary>
    public enum SceneNameEnum
    {
        Init,
        Title,
        Login,
        Mypage,
        Battle,
        Adv,
        AdvDebug,
        MultiDebug,
        SocketIODebug,
        WebTool,
        IAPDemo
    }
}
