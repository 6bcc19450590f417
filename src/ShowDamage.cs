/*
 * Shows a damage or heal number for one player, built from per-digit sprites. Start hides the
 * object and subscribes to the UI controller's state stream. Damage events that are not
 * invincible, and all Heal events, reach PlayDamage or PlayHeal only when their player field
 * matches the controller type of the serialized Player. Those methods activate the object, pick a
 * minus or plus sign and fill the digit images. Finish then refreshes the life display and hides
 * the object again.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.Utility.MonoBehaviour;
using UnityEngine.UI;

/// <summary>
/// ダメージを受けたときに動かすコントローラ
/// </summary>
public class ShowDamage : MonoBehaviour
{
    #region プロパティ
    /// <summary>
    /// アニメーター
    /// </summary>
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// 最大３桁まで表示させるのでテキスト(レンダラー)を用意しておく
    /// </summary>
    [SerializeField]
    private Image[] texts;

    /// <summary>
    /// プレイヤー
    /// </summary>
    [SerializeField]
    private string Player;

    /// <summary>
    /// マイナスオブジェクト
    /// </summary>
    [SerializeField]
    private Image minusGameObject;
    #endregion

    void Start()
    {
        gameObject.SetActive(false);

        var uiController = UIController.Instance;

        // The projection reads the three fields once so the filter and the call share them; an
        // invincible hit shows nothing at all.
        uiController.StateProcessAsObservable
            .Where(x => x.Key == "Damage")
            .Select(x => new { Player = x.Jco.GetValue("DamagePlayer"), DamageValue = x.Jco.GetValueToInteger("DamageValue"), Invincible = x.Jco.GetValueToBoolean("Invincible") })
            .Where(x => !x.Invincible && x.Player == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(Player).ToString())
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => PlayDamage(x.DamageValue))
            .AddTo(this);

        uiController.StateProcessAsObservable
            .Where(x => x.Key == "Heal")
            .Select(x => new { Player = x.Jco.GetValue("HealPlayer"), HealValue = x.Jco.GetValueToInteger("HealValue") })
            .Where(x => x.Player == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(Player).ToString())
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => PlayHeal(x.HealValue))
            .AddTo(this);
    }

    /// <summary>
    /// ダメージを表示するアニメを再生するメソッド
    /// </summary>
    /// <param name="damage">ダメージ</param>
    public void PlayDamage(int damage)
    {
        // アクティブにしてアニメを再生する
        gameObject.SetActive(true);
        // Digits are gathered lowest first: 120 gives 0, 2, 1, so texts[0] must be the ones place
        // and later images the higher places.
        List<int> list = new List<int>();

        // ダメージが無い場合は-を表示しない
        if (damage != 0)
        {
            minusGameObject.sprite = UIController.Instance.MinusTextSprite;
            minusGameObject.gameObject.SetActive(true);

            int x = damage;
            while (x != 0)
            {
                int num = x % 10;
                list.Add(num);
                x /= 10;
            }
        }
        else {
            // Zero shows a single 0 digit.
            minusGameObject.gameObject.SetActive(false);
            list.Add(0);
        }

        // Every image is hidden first so digits from a longer earlier number do not remain; for
        // example, showing 5 after 120 would otherwise leave the third digit of 120 visible.
        for (int i = 0; i < texts.Length; i++)
        {
            // 最初は全部無効にする
            texts[i].enabled = false;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // text[i]をリストから取ってきた値に更新
            texts[i].enabled = true;
            // Each digit from 0 to 9 indexes the damage sprite table directly.
            texts[i].sprite = UIController.Instance.DamageTextSprites[list[i]];
        }
    }

    /// <summary>
    /// 回復を表示するアニメを再生するメソッド
    /// </summary>
    /// <param name="damage">回復量</param>
    public void PlayHeal(int damage)
    {
        // アクティブにしてアニメを再生する
        gameObject.SetActive(true);
        List<int> list = new List<int>();

        // 回復量が無い場合は+を表示しない
        if (damage != 0)
        {
            minusGameObject.gameObject.SetActive(true);
            // The same sign image shows the plus sprite here.
            minusGameObject.sprite = UIController.Instance.PlusTextSprite;

            int x = damage;
            while (x != 0)
            {
                int num = x % 10;
                list.Add(num);
                x /= 10;
            }
        }
        else
        {
            minusGameObject.gameObject.SetActive(false);
            list.Add(0);
        }

        for (int i = 0; i < texts.Length; i++)
        {
            // 最初は全部無効にする
            texts[i].enabled = false;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // text[i]をリストから取ってきた値に更新
            texts[i].enabled = true;
            // Heal digits use a separate sprite table, indexed the same way.
            texts[i].sprite = UIController.Instance.HealTextSprites[list[i]];
        }
    }

    /// <summary>
    /// ダメージアニメ・回復アニメが終わったときにコールされるメソッド
    /// </summary>
    public void Finish()
    {
        // サーバから送られたプレイヤーのライフ量に更新する
        SingletonMonoBehaviour<ObjectController>.Instance.UpdateLife();
        // 演出を無効にする
        gameObject.SetActive(false);
    }
}
