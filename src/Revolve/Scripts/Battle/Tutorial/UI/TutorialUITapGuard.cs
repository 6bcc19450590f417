/*
 * Listens to the tutorial's process stream for "TapGuard" entries, sets the shared tap guard
 * object active or inactive from the entry's State value, and then calls SendContinue. The guard
 * starts inactive.
 */
namespace Revolve.Scripts.Battle.Tutorial.UI
{
    using System;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// タップガード制御
    /// </summary>
    public class TutorialUITapGuard : MonoBehaviour
    {
        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            // A null State value converts to false, which hides the guard. TakeUntilDestroy ends
            // the subscription when this object is destroyed.
            BattleTutorial.Instance.ProcessAsObservable
                .Where(x => x.Key == "TapGuard")
                .Select(x=>Convert.ToBoolean(x.Jco.GetValue("State")))
                .TakeUntilDestroy(gameObject)
                .Subscribe(x =>
                {
                    // オブジェクトのON, OFFを切り替える
                    BattleTutorial.Instance.TapGuardObject.SetActive(x);

                    // チュートリアルのボタン押下情報をモデルに送信する
                    BattleTutorial.Instance.SendContinue();
                });

            // 初期値OFF
            BattleTutorial.Instance.TapGuardObject.SetActive(false);
        }
    }
}
