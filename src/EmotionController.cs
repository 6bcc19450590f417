/*
 * Shows an emote icon and plays its voice for one side of the battle. Start hides the object and
 * waits for UIController's first setup-complete signal. Setup then resolves PlayerType to a
 * controller type and listens only to emotion events for that controller. Events from the opponent
 * are dropped when the BattleShowEmotion preference is off. Each accepted event plays a voice and
 * runs a coroutine that grows the icon, holds it, shrinks it, and deactivates the object.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using Assets.Revolve.Scripts.Battle.View;
using Revolve.Utility.MonoBehaviour;

public class EmotionController : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private string PlayerType;
    [SerializeField]
    private PlayerVoice _playerVoice;

    private const float Speed = 10.0f;

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
        UIController.Instance.SetupCompleteAsObservable.Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => {
            Setup();
        }).AddTo(this);
    }

    private void Setup()
    {
        var nowControllerType = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(PlayerType);
        // isEnemy is true when this side's controller is not the one resolved for "Mine".
        var isEnemy = (SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") != nowControllerType);


        UIController.Instance.EmotionShowSubject
            //絵文字表示ユーザータイプの判別
            .Where(x =>
            {
                return x.ControllerType == nowControllerType;
            })

            //表示絵文字設定（：「表示しない」が選択されているなら、表示を行わないようにする）
            .Where(x =>
            {
                return !isEnemy || Revolve.Utility.PlayerPrefsManager.BattleShowEmotion;
            })
            .TakeUntilDestroy(gameObject).Subscribe(x =>
            {
                // EmotionId indexes both the EmotionIds and EmotionIcons arrays, so the two arrays
                // must line up entry for entry.
                _playerVoice.PlayEmotionVoice(nowControllerType, UIController.Instance.EmotionIds[x.EmotionId]);
                ShowIcon(UIController.Instance.EmotionIcons[x.EmotionId]);
            });
    }

    public void ShowIcon(Sprite icon)
    {
        transform.localScale = Vector3.zero;

        iconImage.sprite = icon;
        gameObject.SetActive(true);
        // Stopping by name before starting again restarts the animation when a new emote arrives
        // mid-display, so two coroutines never drive the scale at once.
        StopCoroutine("showIconEnumerator");
        StartCoroutine("showIconEnumerator");
    }
    IEnumerator showIconEnumerator()
    {
        float size = 0.0f;
        while (true)
        {
            // With Speed 10 the growth takes about 0.1 second. For example, at 60 fps size rises
            // by about 0.167 per frame and is clamped to exactly 1 after about six frames.
            size += Time.deltaTime * Speed;
            if (size > 1.0f)
            {
                size = 1.0f;
            }
            transform.localScale = Vector3.one * size;
            if (size >= 1.0f)
            {
                break;
            }
            yield return 0;
        }

        // The icon stays at full size for three seconds before it shrinks at the same rate.
        yield return new WaitForSeconds(3.0f);

        while (true)
        {
            size -= Time.deltaTime * Speed;
            if (size < 0.0f)
            {
                size = 0.0f;
            }
            transform.localScale = Vector3.one * size;
            if (size <= 0.0f)
            {
                break;
            }
            yield return 0;
        }
        gameObject.SetActive(false);
    }
}
