using System;

namespace Revolve.Utility
{
    /// <summary>
    /// シーン遷移の種類
    /// Every value except None is the name of a prefab under Resources/SceneTransition/.
    /// </summary>
    public enum TransitionType
    {
        None,
        BlackFade
    }

    /// <summary>
    /// ローディング中に表示する画面の種類
    /// Every value except None is the name of a prefab under Resources/SceneTransition/ whose root
    /// has a SceneTransitionWaitInterface.
    /// </summary>
    public enum TransitionWaitType
    {
        None,
        Tips,
        TipsProgress
    }

    /// <summary>
    /// シーン遷移設定
    /// Read by FadeSceneTransition.ChangeScene.
    /// </summary>
    public class SceneTransitionConfig
    {
        // 遷移先のシーン名
        public string SceneName;

        // トランジション設定
        public TransitionType inTransitionType;
        public TransitionType outTransitionType;
        public TransitionWaitType waitTransitionType;

        // ローディング終了前に呼ばれる処理
        public Action PreLoadSceneFunc;

        // ローディング終了後に呼ばれる処理
        public Action EndLoadSceneFunc;

        // ローディングを表示するかどうか
        // When set, the fade stays up until the next scene calls EndSceneLoading.
        public bool LoadingWait;

        // シーン遷移後の待ち時間
        // Seconds spent on each fade.
        public float Interval;

        // シーン読み込みの有無
        // True loads with LoadSceneAsync, false with LoadScene.
        public bool AsyncLoad;
    }
}
