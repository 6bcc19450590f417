/*
 * Animates experience gain on a result screen. SetExp stores the previous, new and next-rank
 * experience and draws the starting bar. StartAnimation then runs a coroutine, wrapped as a UniRx
 * observable, that fills the bar step by step from prevExp to nowExp. Each rank boundary crossed
 * emits OnNext, which plays the rank-up effect, and completion calls EndAnimation, which stops the
 * sound, disposes the stream and draws the final bar. TapEndAnimation skips to the end and plays
 * one rank-up effect if the coroutine has not yet counted every rank gained. SetExp must be called
 * before StartAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Revolve.Models;
using Revolve.Utility.uGui;
using UniRx;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class ResultRankController : MonoBehaviour
{
    [SerializeField] private SimpleSlider expBar;
    [SerializeField] private Text expValueText;
    [SerializeField] private GameObject rankUpImage;
    /// <summary>
    /// Divisor for the per-frame step. With a rank gap of 900 and 180, the coroutine adds 5 per
    /// frame, so filling one rank takes about 180 frames.
    /// </summary>
    [SerializeField] private int animationSpeed = 180;

    private int prevExp;
    private int nowExp;
    private int nextExp;
    private int workExp;
    /// <summary>
    /// Incremented by the coroutine at each rank boundary it passes; TapEndAnimation compares it
    /// with the total ranks gained.
    /// </summary>
    private int workRankUpCount;
    private float workValue;
    private UserRankModel animationNextRank;
    private UserRankModel animationNowRank;
    private IDisposable animationStream;
    /// <summary>
    /// Handle of the sound started in StartAnimation; EndAnimation stops it if it is still
    /// preparing or playing.
    /// </summary>
    private CriAtomExPlayback seInst;
    private CriAtomExPlayback sePlayer;
    private bool isRankUp;
    private bool isAnimation;

    public bool IsAnimation {
        get { return isAnimation; }
    }

    /// <summary>
    /// The bar shows progress inside the current rank, and the text shows the experience still
    /// needed. For example, with rank totals of 100 and 300 and prevExp 150, currentPoint is 50 and
    /// needPoint is 200, so the bar is 0.25 and the text is "150".
    /// </summary>
    public void SetExp(bool isRankUp, int prevExp, int nowExp, int nextExp)
    {
        this.prevExp = prevExp;
        this.nowExp = nowExp;
        this.nextExp = nextExp;
        this.isRankUp = isRankUp;
        var currentRank = UserRankModel.ExpToRankModel(prevExp);
        expBar.MaxValue = 1.0f;
        if (UserRankModel.GetMaxRank() <= currentRank.ModelData.Rank)
        {
            this.expValueText.text = "MAX";
            this.expBar.Value = 1.0f;
        }
        else
        {
            var nextRank = currentRank.GetNextRankModel();
            var currentPoint = (float)prevExp - currentRank.ModelData.TotalExp;
            float needPoint = nextRank.ModelData.TotalExp - currentRank.ModelData.TotalExp;
            this.expValueText.text = (needPoint - currentPoint).ToString();
            // This runs after the text is set, so the text keeps the raw value while the division
            // never uses zero.
            if (needPoint <= 0) { needPoint = 1f; }
            this.expBar.Value = currentPoint / needPoint;
            Debug.Log(this.expBar.Value);
        }
    }

    public void StartAnimation()
    {
        // With no gain, the code skips the sound and the coroutine and draws the final state at
        // once.
        if (prevExp == nowExp)
        {
            EndAnimation();
            return;
        }

        seInst = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_31);
        isAnimation = true;
        animationStream = ExpUpAnimationAsObservable(prevExp, nowExp).Subscribe(
            _ =>
            {
                RankUp();
            },
            () =>
            {
                EndAnimation();
            });
    }

    void RankUp()
    {
        // An image that is already active is replayed from its "start" state so that repeated
        // rank-ups show again; the first time, it is only activated.
        if (this.rankUpImage.GetActive())
        {
            var anim = rankUpImage.GetComponent<Animator>();
            anim.Play("start");
        }
        else
        {
            this.rankUpImage.SetActive(true);
        }
        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_15);
    }

    public void EndAnimation()
    {
        if (seInst.status == CriAtomExPlayback.Status.Playing || seInst.status == CriAtomExPlayback.Status.Prep)
        {
            seInst.Stop();
        }

        // When called from a tap, disposing cancels the running coroutine; on normal completion it
        // releases the finished subscription.
        if (animationStream != null)
        {
            animationStream.Dispose();
        }

        var currentRank = UserRankModel.ExpToRankModel(nowExp);
        if (UserRankModel.GetMaxRank() <= currentRank.ModelData.Rank)
        {
            this.expBar.Value = 1.0f;
            this.expValueText.text = "MAX";
        }
        else
        {
            // The final bar uses nextExp rather than the rank table. With nowExp 350, a rank total
            // of 300 and nextExp 600, the bar is 50/300 and the text is "250".
            float currentPoint = nowExp - currentRank.ModelData.TotalExp;
            float needPoint = nextExp - currentRank.ModelData.TotalExp;
            if (needPoint <= 0) { needPoint = 1; }
            this.expBar.Value = currentPoint / needPoint;
            this.expValueText.text = (nextExp - nowExp).ToString();
        }
        isAnimation = false;
    }

    public void TapEndAnimation()
    {
        if (isRankUp)
        {
            var prevRank = UserRankModel.ExpToRankModel(prevExp);
            animationNowRank = UserRankModel.ExpToRankModel(nowExp);
            // For example, going from rank 3 to rank 5 gives 2; if the coroutine has counted only
            // 1 boundary, one more effect plays, and only one, however many remain.
            var rankUpNum = animationNowRank.ModelData.Rank - prevRank.ModelData.Rank;
            //　ランクアップがアニメーション中のランクアップ+１未満
            if (workRankUpCount < rankUpNum)
            {
                RankUp();
            }
        }
        EndAnimation();
    }

    public IObservable<Unit> ExpUpAnimationAsObservable(int startExp, int endExp)
    {
        return Observable.FromCoroutine<Unit>((observer, cancellationToken) =>
            ExpUpAnimationCoroutine(observer, cancellationToken, startExp, endExp));
    }

    IEnumerator ExpUpAnimationCoroutine(IObserver<Unit> observer, CancellationToken cancellationToken, int startExp, int endExp)
    {
        animationNowRank = UserRankModel.ExpToRankModel(startExp);
        animationNextRank = animationNowRank.GetNextRankModel();
        workExp = startExp;
        // Integer division can reach 0 for small gaps, so the step is raised to at least 1 to keep
        // the loop moving.
        int speed = (animationNextRank.ModelData.TotalExp - animationNowRank.ModelData.TotalExp) / animationSpeed;
        if (speed <= 0) { speed = 1; }
        while (workExp < endExp)
        {
            while (workExp < animationNextRank.ModelData.TotalExp)
            {
                // Cancellation from Dispose is checked once per frame and ends the stream as
                // completed.
                if (endExp <= workExp || cancellationToken.IsCancellationRequested)
                {
                    observer.OnCompleted();
                    yield break;
                }
                // Clamping stops workExp from passing endExp. With workExp 290, speed 20 and
                // endExp 300, it becomes 300.
                if (endExp <= workExp + speed) {
                    workExp = endExp;
                } else {
                    workExp += speed;
                }
                float nowPoint = workExp - animationNowRank.ModelData.TotalExp;
                float nextNeedPoint = animationNextRank.ModelData.TotalExp - animationNowRank.ModelData.TotalExp;
                if (nextNeedPoint <= 0) { nextNeedPoint = 1f; }
                this.expBar.Value = nowPoint / nextNeedPoint;
                this.expValueText.text = (animationNextRank.ModelData.TotalExp - workExp).ToString();
                yield return null;
            }

            // At the max rank there is no next rank to move to, so the stream completes without
            // emitting a rank-up.
            if (UserRankModel.GetMaxRank() <= animationNowRank.ModelData.Rank) {
                observer.OnCompleted();
                yield break;
            }
            // The current rank moves forward and the step is recomputed for the new gap before the
            // rank-up is signalled.
            workRankUpCount++;
            animationNowRank = animationNextRank;
            animationNextRank = animationNowRank.GetNextRankModel();
            speed = (animationNextRank.ModelData.TotalExp - animationNowRank.ModelData.TotalExp) / animationSpeed;
            if (speed <= 0) { speed = 1; }
            observer.OnNext(Unit.Default);
        }
        observer.OnCompleted();
    }
}
