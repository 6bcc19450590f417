/*
 * Binds the sound settings window. Start sets the header title and makes its back action close the
 * window. Each enable loads the saved volumes into the two sliders and subscribes to their
 * changes, and each change saves the new volume and tells the sound player singleton to reapply
 * volumes.
 */
using System;
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using UniRx;

public class SoundOptionDataController : MonoBehaviour
{
    /// <summary> ウィンドウヘッダーリソース </summary>
    [SerializeField]
    private PrefabLoader
        windowHeader;

    /// <summary> サウンドスライダー </summary>
    [SerializeField]
    private Slider
        soundSlider;
    /// <summary> BGMスライダー </summary>
    [SerializeField]
    private Slider
        bgmSlider;

	void Start()
	{
        // ウィンドウヘッダースクリプト
        WindowHeaderManager windowHeaderScript
            = this.windowHeader.GetScript<WindowHeaderManager>();
        // ウィンドウ
        Window window
            = this.gameObject.GetComponent<Window>();
        // ウィンドウヘッダー設定
        windowHeaderScript.SetHeaderText(
                "サウンド設定",
                () =>
                {
                    // ウィンドウ非同期クローズ
                    window.asyncCloseWindow(string.Empty);
                });
    }

    void OnEnable()
    {
        // The sliders are filled before the subscriptions below exist, so these assignments are
        // not saved back through them.
        this.soundSlider.value
            = PlayerPrefsManager.SeVolume;
        this.bgmSlider.value
            = PlayerPrefsManager.BgmVolume;


        // BGMスライダーの値が変更されたとき
        this.bgmSlider.OnValueChangedAsObservable()
            .DistinctUntilChanged()
            .TakeUntilDisable(this)
            .Subscribe(x =>
                {
                    // Only values that differ from the previous one arrive here, and the
                    // subscription ends on disable, so each enable adds one fresh handler instead
                    // of stacking handlers.
                    PlayerPrefsManager.BgmVolume = x;
                    // The saved value is written first, then the player is asked to apply the
                    // volumes.
                    SingletonMonoBehaviour<CRISoundPlayer>.Instance
                        .UpdateVolume();
                    return;

                    }
            )
            .AddTo(this);

        // サウンドスライダーの値が変更されたとき
        this.soundSlider.OnValueChangedAsObservable()
             .DistinctUntilChanged()
            .TakeUntilDisable(this)
            .Subscribe(x =>
                    {
                        PlayerPrefsManager.SeVolume = x;
                        // The single sound effect slider sets both the sound effect and voice
                        // volumes to the same value.
                        PlayerPrefsManager.VoiceVolume = x;
                        SingletonMonoBehaviour<CRISoundPlayer>.Instance
                            .UpdateVolume();
                        return;
                        
                    }
            )
            .AddTo(this);
    }

    /// <summary>
    /// 戻るボタンクリック
    /// </summary>
    public void OnEnterButton()
    {
        // ウィンドウ
        Window window
            = this.gameObject.GetComponent<Window>();
        // ウィンドウ非同期クローズ
        window.asyncCloseWindow(string.Empty);
    }
}
