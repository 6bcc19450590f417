/*
 * Counts the time since Start and, once more than 1.5 seconds have passed, asks
 * FadeSceneTransition to fade to the Battle scene over 0.3.
 */
using Revolve.DataContainer;
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility;

// <summary>
/// 対戦ウィンドウのコントローラー
/// </summary>
public class MatchVersusDataController : MonoBehaviour
{
    /// <summary>
    /// ウィンドウ表示側面時間
    /// </summary>
    private const float VisibleTime = 1.5f;

    /// <summary>
    /// ウィンドウ表示時間
    /// </summary>
    private float workTime;

    void Start ()
    {
        workTime = 0f;
    }

    void Update ()
    {
        workTime += Time.deltaTime;
        // The test is strictly greater, so exactly 1.5 elapsed seconds does not trigger the change
        // yet.
        if (VisibleTime < workTime)
        {
            FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Battle,0.3f);
        }
    }
}
