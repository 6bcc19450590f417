/*
 * Handles "UseGimmick" entries from the tutorial process stream by showing this object and running
 * a coroutine that takes over the scene's BattlePopWindow. The window is moved under this object
 * and its ng button disabled. A tap effect is then requested at its ok button. Clicking ok plays
 * the effect, hides this object, raises the tap guard and calls SendContinue.
 */
using System.Collections;
using Core.Command.Communication;
using SPFX;
using UniRx;
using UnityEngine;

/// <summary>
/// ギミック使用制御
/// </summary>
public class TutorialUIUseGimmick : MonoBehaviour
{
    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        BattleTutorial.Instance.ProcessAsObservable
            .Where(x => x.Key == "UseGimmick")
            .Select(x=>x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // Activated before StartCoroutine, which needs an active GameObject.
                gameObject.SetActive(true);
                // ギミックを使用する
                StartCoroutine(SetTurnEndState(x));
            });

        // 初期値OFF
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ギミック使用を行う
    /// </summary>
    private IEnumerator SetTurnEndState(JSONCommunicateObject jco)
    {
        yield return 0;

        // FindObjectOfType searches active objects and uses the first BattlePopWindow it finds.
        var _battlePopWindow = FindObjectOfType<BattlePopWindow>();
        _battlePopWindow.transform.SetParent(transform);
        _battlePopWindow.transform.localScale = Vector3.one;
        var rect = _battlePopWindow.GetComponent<RectTransform>();
        rect.anchoredPosition3D = Vector3.zero;
        rect.sizeDelta = Vector2.zero;
        // Only the ok button stays usable, so the tutorial proceeds through one choice.
        _battlePopWindow.ngButton.enabled = false;

        yield return 0;

        StartCoroutine(BattleTutorial.Instance.GetTapEffect(_battlePopWindow.okButton.transform.position, tapObject =>
        {
            //OKボタン
            _battlePopWindow.okButton.OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    tapObject.KickTrigger(PLAY_TYPE.ONE.ToInt());
                    gameObject.SetActive(false);
                    // The guard goes up before SendContinue, so no further taps reach the battle.
                    BattleTutorial.Instance.TapGuardObject.SetActive(true);
                    BattleTutorial.Instance.SendContinue();
                });
        }));
    }
}
