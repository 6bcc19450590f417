/*
 * Shows a tutorial help image when the tutorial process stream emits a "Help" entry, and hides it
 * when the next button is pressed. On each entry the object is activated and the engine stopped. A
 * coroutine then loads the sprite named by ImageName, waits 0.3 seconds, plays a sound and fades
 * the canvas group and root image in. Only then does activeFlag let PushButton act. PushButton
 * fades both out over 0.3 seconds, and when the canvas fade completes it calls SendContinue,
 * deactivates the object and resumes the engine.
 */
using System;
using System.Collections;
using Assets;
using Assets.Revolve.Scripts.Utility.Assets;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアル用ヘルプ表示
/// </summary>
[RequireComponent(typeof (Image))]
public class TutorialUIShowHelp : MonoBehaviour
{
    /// <summary>
    /// ルートイメージ
    /// </summary>
    private Image _rootImage = null;

    /// <summary>
    /// イメージ
    /// </summary>
    [SerializeField]
    private Image _image;

    /// <summary>
    /// アクティブ状態
    /// </summary>
    private bool activeFlag = false;

    /// <summary>
    /// キャンバスグループ
    /// </summary>
    [SerializeField]
    private CanvasGroup _canvasGroup;

    /// <summary>
    /// ルートImage
    /// </summary>
    public Image rootImage
    {
        // Unity's bool test is false for an unassigned or destroyed component, so the Image is
        // fetched once and fetched again only if lost.
        get { return _rootImage ? _rootImage : _rootImage = GetComponent<Image>(); }
    }

    #region MonoBehaviour function
    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // The subscription lives on BattleTutorial's stream and ends only on destroy, so it keeps
        // working after the object hides itself below; that is how a Help entry can show it again.
        BattleTutorial.Instance.ProcessAsObservable
            .Where(x => x.Key == "Help")
            .Select(x=>x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
        {
            // Cleared first, so presses during the load and the wait are ignored.
            activeFlag = false;
            // The object must be active before StartCoroutine, which fails on an inactive
            // GameObject.
            gameObject.SetActive(true);
            BattleTutorial.Instance.StopEngine();
            StartCoroutine(ShowHelp(x));
        });
        
        // オブジェクトを閉じる
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ヘルプを表示する
    /// </summary>
    private IEnumerator ShowHelp(Core.Command.Communication.JSONCommunicateObject x)
    {
        // Zero-duration fades make both the group and the root image transparent at once, so
        // nothing shows while the new sprite loads.
        _canvasGroup.DOFade(0, 0);
        rootImage.CrossFadeAlpha(0, 0, false);
        _canvasGroup.gameObject.SetActive(false);
        Sprite tutorialSprite = null;
        // Yields until the load observable finishes. The sprite arrives through the callback, so
        // if none is emitted the image gets a null sprite.
        yield return ExtensionResources.ResourcesAsyncLoadAsObservable<Sprite>(this, x.GetValue("ImageName"))
            .StartAsCoroutine(sprite=> tutorialSprite = sprite);

        _image.sprite = tutorialSprite;

        // 待機する
        yield return new WaitForSeconds(0.3f);
        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_01);

        //フェードを実行
        activeFlag = true;
        // The canvas group is activated only now, keeping its contents hidden during the load.
        _canvasGroup.gameObject.SetActive(true);
        _canvasGroup.DOFade(1f, 0.3f);
        rootImage.CrossFadeAlpha(1, 0.3f, true);
        yield return 0;
    }

    /// <summary>
    /// 次へボタン押下時の処理
    /// </summary>
    public void PushButton()
    {
        // Rejects presses before the fade-in starts and a second press during the fade-out, so
        // SendContinue runs once per shown help.
        if (!activeFlag)
        {
            return;
        }

        activeFlag = false;
        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_01);
        rootImage.CrossFadeAlpha(0, 0.3f, true);
        _canvasGroup.DOFade(0f, .3f)
            .OnComplete(() =>
            {
                // チュートリアルのボタン押下情報をモデルに送信する
                BattleTutorial.Instance.SendContinue();

                // オブジェクトを非アクティブにする
                gameObject.SetActive(false);


                // Resumed only after the fade ends, matching the StopEngine call made when the
                // help opened.
                BattleTutorial.Instance.ResumeEngine();
            });
    }
    #endregion
}
