/*
 * Shows one player's life as text and fill bars and animates each change. Awake hooks the button
 * and shows the default maximum. Start subscribes to UIController streams: setup completion loads
 * MaxLife and Life from the data object named after the player's controller type, and later state
 * events call UpdateLife. UpdateLife compares the stored Life with NextLife and starts either the
 * heal or the damage coroutine. Each coroutine pauses 0.5 s, counts the text toward the new value
 * over 0.5 s, and clears IsAnimationFlag when it ends.
 */
using Assets;
using Assets.Revolve.Scripts.Battle;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

public class LifeController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set to true by UpdateLife when it starts a coroutine, and cleared only at the end of that
    /// coroutine.
    /// </summary>
    public bool IsAnimationFlag { get; private set; }

    /// <summary>
    /// Receives this component's serialized player string when the button is clicked.
    /// </summary>
    public delegate void LifeTargetEvent(string player);

    [SerializeField]
    private Text text = null;
    [SerializeField]
    private Text maxLifeText = null;

    [SerializeField]
    private Button button = null;
    public Button LifeButton => button;

    [SerializeField]
    private string player = null;

    [SerializeField]
    private Image hitpointImage;
    [SerializeField]
    private Image damageBarImage;

    private LifeTargetEvent lifeTargetEvent;
    
    /// <summary>
    /// Assignment replaces any earlier handler, so only one listener is held at a time.
    /// </summary>
    public LifeTargetEvent OnButton { set => lifeTargetEvent = value; }

    /// <summary>
    /// Stays at 8000 until setup completion loads the real maximum from the data object.
    /// </summary>
    private int MaxLife = 8000;
    /// <summary>
    /// Last Life value read from data, used to tell whether the stored life has changed since the
    /// previous read.
    /// </summary>
    private int NextLife;

    private void Awake()
    {
        IsAnimationFlag = false;
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
        // Puts the default maximum in the text, so the first Convert.ToInt32 in UpdateLife has a
        // number to parse.
        SetLife(MaxLife);
    }



    private void Start()
    {
        var controller = Assets.Revolve.Scripts.Battle.View.UIController.Instance;

        // Only these four state keys refresh the life; every other key is filtered out.
        controller.StateProcessAsObservable
            .Where(x =>
            {
                switch (x.Key)
                {
                    case "Turn":
                    case "UpdateUI":
                    case "GameSet":
                    case "TurnEnd":
                        return true;
                    default:
                        return false;
                }
            })
            .Subscribe(_ =>
            {
                UpdateLife();
            }).AddTo(this);


        // Amb follows whichever of the two streams emits first, Take(1) ends that round, and
        // RepeatUntilDestroy subscribes again, so each round gives one refresh until the object is
        // destroyed.
        controller.BattleSceneFinishAsObservable.Amb(
            controller.ChargeFinishAsObservable.Select(_ => UniRx.Unit.Default)).Take(1).RepeatUntilDestroy(this.gameObject).Subscribe(_ =>
            {
                UpdateLife();
            }).AddTo(this);

        controller.SetupCompleteAsObservable.Take(1).TakeUntilDestroy(this.gameObject).Subscribe(_ =>
        {
            // The controller type's text is the key of the data object that holds this player's
            // MaxLife and Life.
            var type = GameEngine.Instance.GetControllerType(player).ToString();
            var gameObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(type);
            MaxLife = gameObject.GetValue("MaxLife").ValueToInteger();
            NextLife = gameObject.GetValue("Life").ValueToInteger();
            SetLife(NextLife);

            if (hitpointImage != null)
            {
                // Sets the bar straight to the loaded life without animation, for example 6000 of
                // 8000 gives 0.75.
                hitpointImage.fillAmount = Mathf.Clamp01((float)NextLife / MaxLife);
            }
            if(damageBarImage != null)
            {
                damageBarImage.gameObject.SetActive(false);
            }
        });

        // Polls MaxLife every frame and rewrites the max text only when the value differs from the
        // previous frame.
        this.UpdateAsObservable()
            .Select(_ => MaxLife)
            .DistinctUntilChanged()
            .TakeUntilDestroy(this.gameObject)
            .Subscribe(x => {
                maxLifeText.text = x.ToString();
            });
    }

    public void UpdateLife()
    {
        var type = GameEngine.Instance.GetControllerType(player).ToString();
        var gameObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(type);
        // The value currently on screen is the start of the animation, so the text must hold an
        // integer.
        var text_life = Convert.ToInt32(text.text);
        var life = gameObject.GetValue("Life").ValueToInteger();
        // Returns without animating when data still matches the last read value, so repeated
        // events start no new coroutine.
        if(life == NextLife)
        {
            return;
        }
        // Snaps the text to the previous target before the new coroutine starts, while the
        // animation still starts from the value read on screen.
        text.text = NextLife.ToString();
        NextLife = life;
        IsAnimationFlag = true;
        // A rise above the displayed value is a heal and anything else is damage, for example 8000
        // shown with 6500 stored gives damage.
        if (NextLife > text_life)
        {
            Debug.Log("回復");
            StartCoroutine(HealAnimation(text_life, NextLife));
        }
        else
        {
            Debug.Log("ダメージ");
            StartCoroutine(DamageAnimation(text_life, NextLife));
        }
    }
    private void SetLife(int life)
    {
        text.text = life.ToString();
    }

    /// <summary>
    /// Refreshes the life first, then makes the button clickable only when this player can be
    /// targeted.
    /// </summary>
    public void TargetLife(bool target)
    {
        UpdateLife();
        button.interactable = target;
    }

    private void OnClick()
    {
        if (lifeTargetEvent != null)
        {
            lifeTargetEvent.Invoke(player);
        }
    }

    /// <summary>
    /// The red bar keeps the old life while the hit-point bar drops at once to the new life, for
    /// example 8000 to 6500 of 8000 gives 1.0 and 0.8125.
    /// </summary>
    private IEnumerator DamageAnimation(int start,int end)
    {
        if (damageBarImage != null)
        {
            damageBarImage.fillAmount = Mathf.Clamp01((float)start / MaxLife);
            damageBarImage.color = Color.red;
            damageBarImage.gameObject.SetActive(true);
        }
        if(hitpointImage != null)
        {
            hitpointImage.fillAmount = Mathf.Clamp01((float)end / MaxLife);
        }
        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_28);
        yield return new WaitForSeconds(0.5f);

        var timeout = 0.5f;
        var count = 0f;

        // Difference is negative for damage, so the text counts down.
        var sa = end - start;
        while (timeout > count)
        {
            count += Time.deltaTime;
            var par = count / timeout;
            // Linear step truncated to an int, for example halfway (par 0.5) from 8000 by -1500
            // gives 7250, and the red bar shrinks with it.
            var value = (int)(start + (sa * par));
            SetLife(value);
            if (damageBarImage != null)
            {
                damageBarImage.fillAmount = Mathf.Clamp01((float)value / MaxLife);
            }

            yield return 0;
        }
        // The loop can stop short of par 1, so the exact end value is written after it.
        SetLife(end);
        if (damageBarImage != null)
        {
            damageBarImage.gameObject.SetActive(false);
        }
        if (hitpointImage != null)
        {
            hitpointImage.fillAmount = Mathf.Clamp01((float)end / MaxLife);
        }
        IsAnimationFlag = false;
    }

    /// <summary>
    /// The blue bar is set to NextLife, the heal target, while the hit-point bar starts at the old
    /// value and grows up to it.
    /// </summary>
    private IEnumerator HealAnimation(int start, int end)
    {
        if (damageBarImage != null)
        {
            damageBarImage.fillAmount = Mathf.Clamp01((float)NextLife / MaxLife);
            damageBarImage.color = Color.blue;
            damageBarImage.gameObject.SetActive(true);
        }
        if (hitpointImage != null)
        {
            hitpointImage.fillAmount = Mathf.Clamp01((float)start / MaxLife);
        }
        yield return new WaitForSeconds(0.5f);

        var timeout = 0.5f;
        var count = 0f;

        var sa = end - start;
        while (timeout > count)
        {
            count += Time.deltaTime;
            var par = count / timeout;
            var value = (int)(start + (sa * par));
            SetLife(value);
            if (hitpointImage != null)
            {
                hitpointImage.fillAmount = Mathf.Clamp01((float)value / MaxLife);
            }
            yield return 0;
        }
        SetLife(end);
        if (damageBarImage != null)
        {
            damageBarImage.gameObject.SetActive(false);
        }
        if (hitpointImage != null)
        {
            hitpointImage.fillAmount = Mathf.Clamp01((float)end / MaxLife);
        }
        IsAnimationFlag = false;
    }
}
