/*
 * Handles "TurnEndState" entries from the tutorial process stream. When State is true, the turn
 * end button is moved under this object and a tap effect is requested at the button. The first
 * click then raises the tap guard, plays the effect, returns the button and hides this object.
 * When State is false, the button is returned straight away. Returning the button disables it and
 * calls SendContinue.
 */
using SPFX;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Core.Command.Communication;

/// <summary>
/// ターンエンドボタン制御
/// </summary>
public class TutorialUITurnEndButton : MonoBehaviour
{
    /// <summary>
    /// ターンエンドボタン
    /// </summary>
    [SerializeField]
    private RectTransform turnEndButton;

    /// <summary>
    /// メニュートップ親オブジェクト
    /// </summary>
    [SerializeField]
    private Transform menuTopTransform;

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        BattleTutorial.Instance.ProcessAsObservable
            .Where(x => x.Key == "TurnEndState")
            .Select(x=>x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // ターンエンドをする
                SetTurnEndState(x);
            });

        // 初期値OFF
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ターンエンドボタンの表示, 非表示を切り替える
    /// </summary>
    /// <param name="jco">ターンエンドチュートリアル情報</param>
    private void SetTurnEndState(JSONCommunicateObject jco)
    {
        bool state = jco.GetValueToBoolean("State");
        if (state)
        {
            // ターンエンドボタンを表示させる
            int index = turnEndButton.GetSiblingIndex();
            gameObject.SetActive(true);
            // Reparents the button; the sibling index read just before lets DisableButton put it
            // back in its old place in the menu.
            turnEndButton.transform.SetParent(transform);
            turnEndButton.transform.localScale = Vector3.one;
            turnEndButton.localPosition = Vector3.zero;
            // A zero position and sizeDelta place the rect at the parent's origin, with its size
            // equal to its anchor area.
            turnEndButton.sizeDelta = Vector2.zero;
            var button = turnEndButton.GetComponentInChildren<Button>();
            StartCoroutine(BattleTutorial.Instance.GetTapEffect(button.transform.position, tapObject =>
            {

                // タップガードの制御
                button.enabled = true;
                // Take(1) handles only the first click. TakeUntilDisable also ends the
                // subscription when this object is hidden, so a later show registers a fresh
                // handler.
                button.OnClickAsObservable()
                    .Take(1)
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // The guard is raised before DisableButton calls SendContinue, blocking
                        // input while the tutorial moves on.
                        BattleTutorial.Instance.TapGuardObject.SetActive(true);
                        tapObject.KickTrigger(PLAY_TYPE.ONE.ToInt());
                        DisableButton(index);
                        gameObject.SetActive(false);
                    });
            }));
        }
        else
        {
            // ターンエンドボタンを非表示にする
            DisableButton(-1);
        }
    }

    /// <summary>
    /// ボタン入力を無効にする
    /// </summary>
    /// <param name="index">位置</param>
    private void DisableButton(int index)
    {
        // ターンエンドボタンをとじる
        turnEndButton.transform.SetParent(menuTopTransform);
        // -1 means there is no saved slot. The State-false path passes it, and the button keeps
        // the last-sibling slot that SetParent gives it.
        if (index != -1)
        {
            turnEndButton.SetSiblingIndex(index);
        }
        turnEndButton.transform.localScale = Vector3.one;
        turnEndButton.localPosition = Vector3.zero;
        turnEndButton.sizeDelta = Vector2.zero;
        // Re-enabled only inside the tap-effect callback of SetTurnEndState.
        turnEndButton.GetComponentInChildren<Button>().enabled = false;

        // Both the click path and the State-false path continue the tutorial through here.
        BattleTutorial.Instance.SendContinue();
    }
}
