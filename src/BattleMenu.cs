/*
 * Battle settings window. On each enable it loads the saved preferences into its sliders and
 * toggles. It then subscribes to every control, so each change is written straight back to
 * PlayerPrefsManager, and opens with a scale animation. Close shrinks the window and destroys the
 * object. SetExtension lets a caller replace both the open and close behaviour with its own
 * callbacks.
 */
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class BattleMenu : MonoBehaviour
{
    /// <summary>
    /// This is the tween duration in seconds for both the open and close scale animations.
    /// </summary>
    private const float windowScaleSpeed = 0.1f;

    [SerializeField]
    private Transform windowRoot;

    [SerializeField]
    private Toggle turnEndCheckToggle;
    [SerializeField]
    private Toggle showCoutinToggle;
    [SerializeField]
    private Toggle showLegendToggle;
    [SerializeField]
    private Toggle showEnemyEmoteToggle;
    [SerializeField]
    private Toggle highQualityModeToggle;
    [SerializeField]
    private Slider soundSlider;
    [SerializeField]
    private Slider bgmSlider;

    /// <summary>
    /// This is set only by SetExtension and is never cleared, so once set the extension mode stays
    /// for the object's lifetime.
    /// </summary>
    private bool isExtension = false;
    private System.Action onOpenExtension;
    private System.Action onCloseExtension;

    private void OnEnable()
    {
        // Saved values are assigned before the subscriptions below are made, so the controls start
        // from the stored settings.
        soundSlider.value  = Revolve.Utility.PlayerPrefsManager.SeVolume;
        bgmSlider.value = Revolve.Utility.PlayerPrefsManager.BgmVolume;
        turnEndCheckToggle.isOn = Revolve.Utility.PlayerPrefsManager.BattleTurnEndCheck;
        showCoutinToggle.isOn = Revolve.Utility.PlayerPrefsManager.BattleShowCutIn;
        showLegendToggle.isOn = Revolve.Utility.PlayerPrefsManager.BattleShowLegend;
        showEnemyEmoteToggle.isOn = Revolve.Utility.PlayerPrefsManager.BattleShowEmotion;
        highQualityModeToggle.isOn = Revolve.Utility.PlayerPrefsManager.GameHighQualityMode;

        // DistinctUntilChanged drops repeated values. TakeUntilDisable ends each subscription on
        // disable, so enabling the object again does not stack duplicate handlers.
        bgmSlider.OnValueChangedAsObservable()
           .DistinctUntilChanged()
           .TakeUntilDisable(this)
           .Subscribe(x =>
           {

               Revolve.Utility.PlayerPrefsManager.BgmVolume = x;
               Assets.CRISoundPlayer.Instance.UpdateVolume();
           })
           .AddTo(this);


        // One slider drives both the SE and voice volume with the same value. CRISoundPlayer then
        // reapplies the stored volumes.
        soundSlider.OnValueChangedAsObservable()
            .DistinctUntilChanged()
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {

                Revolve.Utility.PlayerPrefsManager.SeVolume = x;
                Revolve.Utility.PlayerPrefsManager.VoiceVolume = x;

                Assets.CRISoundPlayer.Instance.UpdateVolume();
            })
            .AddTo(this);

        turnEndCheckToggle.OnValueChangedAsObservable()
            .DistinctUntilChanged()
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                Revolve.Utility.PlayerPrefsManager.BattleTurnEndCheck = x;
            })
            .AddTo(this);

        showCoutinToggle.OnValueChangedAsObservable()
           .DistinctUntilChanged()
           .TakeUntilDisable(this)
           .Subscribe(x =>
           {
               Revolve.Utility.PlayerPrefsManager.BattleShowCutIn = x;
           })
           .AddTo(this);

        showLegendToggle.OnValueChangedAsObservable()
           .DistinctUntilChanged()
           .TakeUntilDisable(this)
           .Subscribe(x =>
           {
               Revolve.Utility.PlayerPrefsManager.BattleShowLegend = x;
           })
           .AddTo(this);

        showEnemyEmoteToggle.OnValueChangedAsObservable()
            .DistinctUntilChanged()
           .TakeUntilDisable(this)
           .Subscribe(x =>
           {
               Revolve.Utility.PlayerPrefsManager.BattleShowEmotion = x;
           })
           .AddTo(this);

        // Besides saving the flag, the quality setting is applied at once through
        // InitScene.SetGameQuality.
        highQualityModeToggle.OnValueChangedAsObservable()
            .DistinctUntilChanged()
            .TakeUntilDisable(this)
           .Subscribe(x =>
           {
               Revolve.Utility.PlayerPrefsManager.GameHighQualityMode = x;
               InitScene.SetGameQuality(x);
           })
           .AddTo(this);


        // Open runs at the end of every OnEnable, so each activation plays the open animation or
        // calls the open callback.
        Open();
    }

    public void Open()
    {
        // The callback is used only when the extension flag is set and the callback is non-null.
        // Otherwise the default scale animation runs.
        if (isExtension && onOpenExtension != null)
        {
            onOpenExtension();
        }
        else
        {
            // The scale is reset to zero first, so the tween always grows from nothing, even when
            // the window is reopened while still partly scaled.
            windowRoot.localScale = Vector3.zero;
            windowRoot.DOScale(Vector3.one, windowScaleSpeed);
        }
    }

    public void Close()
    {
        if (isExtension && onCloseExtension != null)
        {
            onCloseExtension();
        }
        else
        {
            Debug.Log("Close");
            // The GameObject is destroyed only after the shrink tween completes. An extension
            // close callback does not destroy it.
            windowRoot.DOScale(Vector3.zero, windowScaleSpeed).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }


    /// <summary>
    /// OnEnable calls Open. So the open callback replaces the first open animation only if
    /// SetExtension is called before the object is enabled.
    /// </summary>
    public void SetExtension(System.Action onOpen, System.Action onClose)
    {
        isExtension = true;
        onOpenExtension = onOpen;
        onCloseExtension = onClose;
    }
}
