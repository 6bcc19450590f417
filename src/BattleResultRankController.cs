/*
 * Shows a battle-rank experience bar and animates it from a previous to a current experience
 * total, playing rank-up effects for each rank boundary crossed. SetExp must run first: it stores
 * the totals and draws the starting fill and remaining-points text. StartAnimation then wraps a
 * per-frame coroutine as an observable that emits once per rank crossed. Each emission plays the
 * rank-up effect at once and, 500 ms later, the rank-change panel with old and new icons.
 * EndAnimation stops sound and subscription and snaps the bar to its final state, while
 * TapEndAnimation skips ahead to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using UniRx;
using System.Threading;
using UnityEngine.UI;
using Revolve.Utility.uGui;
using Revolve.Models;

using Revolve.Utility.MonoBehaviour;
using Assets;
using Revolve.Utility.Resource;

public class BattleResultRankController : MonoBehaviour
{
    [SerializeField]
    private SimpleSlider expBar;

    [SerializeField]
    private Text expValueText;

	[SerializeField]
    private GameObject rankUpImage;

	[SerializeField]
    private GameObject rankChangeImage;

    [SerializeField]
    private Image fromRankIcon;

    [SerializeField]
    private Image toRankIcon;

    /// <summary>
    /// Totals given to SetExp; nextExp is the caller's threshold for the rank after nowExp's rank,
    /// and only EndAnimation reads it.
    /// </summary>
    private int prevExp = 0;
    private int nowExp = 0;
    private int nextExp = 0;
    private bool isRankUp = false;

    /// <summary>
    /// workExp is the total the coroutine advances each frame; workRankUpCount counts boundaries it
    /// has crossed, is never reset here, and is read by TapEndAnimation.
    /// </summary>
    private int workExp = 0;
    private int workRankUpCount = 0;

    private float workValue = 0;

    /// <summary>
    /// Rank window the coroutine shifts at each boundary; BattleRankUpImage reads prev and now to
    /// pick the icons.
    /// </summary>
    private MasterBattleRankModel animationNextRank;
    private MasterBattleRankModel animationNowRank;
    private MasterBattleRankModel animationPrevRank;

    [SerializeField]
    private int animationSpeed = 180;

    private IDisposable animationStream = null;

    /// <summary>
    /// Playback handle of the sound started in StartAnimation, stopped in EndAnimation.
    /// </summary>
    private CriAtomExPlayback seInst;
    private CriAtomExPlayback sePlayer;

    private bool isAnimation = false;
    public bool IsAnimation
    {
        get { return isAnimation; }
    }

    public void SetExp(bool isRankUp, int prevExp, int nowExp, int nextExp)
    {
        this.prevExp = prevExp;
        this.nowExp = nowExp;
        this.nextExp = nextExp;
        this.isRankUp = isRankUp;

        MasterBattleRankModel prev = MasterBattleRankModel.NeedPointToRankModel(prevExp);

        expBar.MaxValue = 1;
        if (prev.ModelData.Rank >= MasterBattleRankModel.GetMaxRank())
        {
            expValueText.text = "MAX";
            expBar.Value = 1;
        }
        else
        {
            MasterBattleRankModel next = prev.GetNextRankModel();
            // Example: prev threshold 100, next 300, prevExp 150 gives nowPoint 50, span 200, text
            // "150" and fill 0.25.
            float nowPoint = prevExp - prev.ModelData.NeedPoint;
            float nextNeedPoint = next.ModelData.NeedPoint - prev.ModelData.NeedPoint;

            expValueText.text = (nextNeedPoint - nowPoint).ToString();

            // The text is written before this clamp; the clamp only keeps the division away from
            // zero when two thresholds are equal.
            if (nextNeedPoint <= 0)
            {
                nextNeedPoint = 1;
            }

            expBar.Value = nowPoint / nextNeedPoint;

            Debug.Log(expBar.Value);
        }
    }

    public void StartAnimation()
    {
        // With no gain the final state is drawn directly and isAnimation never becomes true.
        if (prevExp == this.nowExp)
        {
            EndAnimation();
            return;
        }

        seInst = SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_31);

        isAnimation = true;

        // Do plays the rank-up effect as each rank is crossed; Delay shifts the emission 500 ms
        // before the panel appears; completion draws the final state.
        animationStream =
            ExpUpAnimationAsObservable(prevExp, nowExp)
                .Do(_ =>
                {
                    BattleRankUp();
                })
                .Delay(TimeSpan.FromMilliseconds(500))
                .Subscribe(
                _ =>
                {
                    BattleRankUpImage();
                },
                () =>
                {
                    EndAnimation();
                }
            );
    }

    public void EndAnimation()
    {
        if(seInst.status == CriAtomExPlayback.Status.Removed || seInst.status == CriAtomExPlayback.Status.Playing)
        {
            seInst.Stop();
        }        

        // Disposing stops the coroutine, so it cannot overwrite the final values drawn below.
        if(animationStream != null)
        {
            animationStream.Dispose();
        }

        MasterBattleRankModel now = MasterBattleRankModel.NeedPointToRankModel(nowExp);

        if (now.ModelData.Rank >= MasterBattleRankModel.GetMaxRank())
        {
            expBar.Value = 1;
            expValueText.text = "MAX";
        }
        else
        {
            // Example: threshold 300, nowExp 350, nextExp 600 gives fill 50/300 and text "250".
            float nowPoint = nowExp - now.ModelData.NeedPoint;
            float nextNeedPoint = nextExp - now.ModelData.NeedPoint;

            if (nextNeedPoint <= 0)
            {
                nextNeedPoint = 1;
            }

            expBar.Value = nowPoint / nextNeedPoint;
            expValueText.text = (nextExp - nowExp).ToString();
        }

        isAnimation = false;
    }

    public void TapEndAnimation()
    {
        // If the coroutine crossed fewer ranks than the whole gain, one rank-up effect and panel
        // are shown, with icons spanning from prevExp's rank to nowExp's rank.
        if(isRankUp)
        {
            animationPrevRank = MasterBattleRankModel.NeedPointToRankModel(prevExp);
            animationNowRank = MasterBattleRankModel.NeedPointToRankModel(nowExp);
            int nowCount = animationNowRank.ModelData.Rank - animationPrevRank.ModelData.Rank;

            if (workRankUpCount < nowCount) 
            {
                BattleRankUp();
                BattleRankUpImage();
            }
        }    
        EndAnimation();
    }

    #region animation

    public IObservable<Unit> ExpUpAnimationAsObservable(int startExp, int endExp)
    {
        // Each subscription starts a fresh coroutine run; disposing the subscription cancels the
        // token checked inside.
        return Observable.FromCoroutine<Unit>(
            (observer, cancellationToken) => ExpUpAnimationCoroutine(observer, cancellationToken, startExp, endExp)
                               );
    }

    private IEnumerator ExpUpAnimationCoroutine(IObserver<Unit> observer, CancellationToken cancellationToken, int startExp, int endExp)
    {
        animationNowRank = MasterBattleRankModel.NeedPointToRankModel(startExp);
        animationNextRank = animationNowRank.GetNextRankModel();

        workExp = startExp;

        // Integer steps so one rank takes about animationSpeed frames: span 900 with 180 gives 5
        // points per frame.
        var speed = (animationNextRank.ModelData.NeedPoint - animationNowRank.ModelData.NeedPoint) / animationSpeed;
        if (speed <= 0)
        {
            speed = 1;
        }

        // The outer loop moves one rank at a time; the inner loop fills the bar up to the next
        // threshold.
        while (workExp < endExp)
        {
            while (workExp < animationNextRank.ModelData.NeedPoint)
            {
                // Reaching the target or cancelling completes without a further emission.
                if (endExp <= workExp || cancellationToken.IsCancellationRequested)
                {
                    observer.OnCompleted();
                    yield break;
                }

                // The last step is clamped so workExp never passes endExp: 290 plus 5 against
                // endExp 293 lands on 293.
                if (endExp <= (workExp + speed))
                {
                    workExp = endExp;
                }
                else
                {
                    workExp += speed;
                }
 
                float nowPoint = workExp - animationNowRank.ModelData.NeedPoint;

                float nextNeedPoint = animationNextRank.ModelData.NeedPoint - animationNowRank.ModelData.NeedPoint;

                if (nextNeedPoint <= 0)
                {
                    nextNeedPoint = 1;
                }

            
                expBar.Value = nowPoint / nextNeedPoint;
                expValueText.text = (animationNextRank.ModelData.NeedPoint - workExp).ToString();

                yield return null;
            }

            // If the rank just filled is already the max rank, completion comes without counting a
            // rank-up.
            if (MasterBattleRankModel.GetMaxRank() <= animationNowRank.ModelData.Rank)
            {
                observer.OnCompleted();
                yield break;
            }

            // Shift the window up one rank and recompute the step before emitting, so the
            // subscriber sees the new ranks.
            workRankUpCount++;

            animationPrevRank = animationNowRank;
            animationNowRank = animationNextRank;
            animationNextRank = animationNowRank.GetNextRankModel();

            speed = (animationNextRank.ModelData.NeedPoint - animationNowRank.ModelData.NeedPoint) / animationSpeed;
            if (speed <= 0)
            {
                speed = 1;
            }

            observer.OnNext(Unit.Default);
        }

        observer.OnCompleted();
    }
    #endregion

    #region ranking

    private void BattleRankUp()
    {
        // An image already shown restarts its "start" state so a second rank-up replays the
        // effect.
        if (rankUpImage.GetActive())
        {
            Animator anim = rankUpImage.GetComponent<Animator>();
            anim.Play("start");
        }
        else
        {
            rankUpImage.SetActive(true);
        }

        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_15);
    }

    private void BattleRankUpImage()
    {
        if(rankChangeImage.GetActive())
        {
            Animator anim = rankChangeImage.GetComponent<Animator>();
            anim.Play("start");
        } else
        {
            rankChangeImage.SetActive(true);
        }

        // Icons load as coroutines on this component; each sprite is assigned when its load
        // finishes.
        StartCoroutine(AssetBundleHelper.LoadRankImage(
            animationPrevRank.ModelData.Rank.ToString(),
            (sprite) => fromRankIcon.sprite = sprite
        ));

        StartCoroutine(AssetBundleHelper.LoadRankImage(
            animationNowRank.ModelData.Rank.ToString(),
            (sprite) => toRankIcon.sprite = sprite
        ));
    }
    #endregion
}
