/*
 * Runs the result screen as a step machine over child panels for clear rewards, drops, status,
 * rank and an extra quest. The Set methods fill each panel, give it this controller and hide it.
 * SetRankResult and SetStatusResult_IsStart also show their panel and move the step there. TapArea
 * hands each tap to the panel of the current step, and that panel either finishes its own
 * animation or calls NextStep. NextStep hides the panel, shows the next one and advances
 * resultStep. After the status step comes a faded scene change, or, when an extra quest id was
 * set, first an effect and the extra panel.
 */
using Revolve.DataContainer;
using Revolve.Utility;
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using SPFX;
using System;
using System.Collections;
using System.Collections.Generic;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class ResultDataController : MonoBehaviour
{
    #region 単一クエストの結果情報の取得

    [SerializeField]
    private ClearResultController clearResult;

    [SerializeField]
    private DropResultController dropResult;

    [SerializeField]
    private PrefabLoader prefabLoader;

    [SerializeField]
    private StatusResultController statusResult;

    [SerializeField]
    private RankResultController rankResult;

    [SerializeField]
    private ExResultController exResult;

    [SerializeField]
    private GameObject tapArea;

    /// <summary>
    /// The flow starts at the clear panel unless SetRankResult or SetStatusResult_IsStart moves it
    /// elsewhere.
    /// </summary>
    private ResultDataController.ResultStep resultStep = ResultDataController.ResultStep.eClearResult;

    private QuestCommonData questData;

    private bool canTap = true;

    /// <summary>
    /// Stays empty unless SetExResult is called. The status step checks it to choose between a
    /// direct scene change and the extra panel.
    /// </summary>
    private string exQuestId = string.Empty;

    private bool isComplete;

    public bool IsComplete
    {
        get { return isComplete; }
    }

    void Awake()
    {

    }

    public void SetClearResult(RewardModel clearReward, RewardModel speedClearReward, RewardModel noContinueReward, RewardModel firstClearRward,
        int clearExp, int clearMedal, QuestCommonData quest)
    {
        var prefab = prefabLoader.GetInstance();
        WindowTitle windowTitle = prefab.GetComponent<WindowTitle>();
        windowTitle.SetText("リザルト");
        clearResult.SetDataController(this);
        clearResult.SetClearResult(clearReward, speedClearReward, noContinueReward, firstClearRward, clearExp, clearMedal, quest);
        // SetDropResult passes this quest on to the drop panel, so SetClearResult has to run
        // first.
        questData = quest;
    }

    public void SetDropResult(int rewardGold, List<RewardModel> dropRewards, List<RewardModel> rareDropRewards)
    {
        dropResult.SetDataController(this);
        dropResult.SetDropResult(dropRewards, rareDropRewards, questData, rewardGold );
        // Both panels stay hidden until NextStep reaches them.
        rankResult.gameObject.SetActive(false);
        dropResult.gameObject.SetActive(false);
    }

    public void SetStatusResult(UserRankModel prevUserRank, UserRankModel nowUserRank, int prevExp, int getExp)
    {
        statusResult.SetDataController(this);
        statusResult.SetStatusResult(prevUserRank, nowUserRank, prevExp, getExp);
        statusResult.gameObject.SetActive(false);
    }
    
    public void SetRankResult(int prevExp, int getExp)
    {
        var prefab = prefabLoader.GetInstance();
        WindowTitle windowTitle = prefab.GetComponent<WindowTitle>();
        windowTitle.SetText("リザルト");
        rankResult.gameObject.SetActive(true);
        rankResult.SetDataController(this);
        // The panel gets the totals before and after the gain; for example, 300 and 50 become 300
        // and 350.
        rankResult.SetRankResult(prevExp, prevExp + getExp);
        clearResult.gameObject.SetActive(false);
        dropResult.gameObject.SetActive(false);
        statusResult.gameObject.SetActive(false);
        exResult.gameObject.SetActive(false);
        // Taps now go to the rank panel, whose NextStep leads to the status panel.
        resultStep = ResultStep.eRankResult;
    }

    public void StartRankResult()
    {
        // The rank animation starts only after any fade has ended, plus the fixed delay in
        // FadeWait.
        StartCoroutine(FadeWait(() =>
        {
            rankResult.StartAnimation();
        }));
    }

    /// <summary>
    /// ランク演出開始
    /// </summary>
    /// <param name="prevUserRank"></param>
    /// <param name="nowUserRank"></param>
    /// <param name="prevExp"></param>
    /// <param name="getExp"></param>
    public void SetStatusResult_IsStart(UserRankModel prevUserRank, UserRankModel nowUserRank, int prevExp, int getExp)
    {
        var prefab = prefabLoader.GetInstance();
        WindowTitle windowTitle = prefab.GetComponent<WindowTitle>();
        windowTitle.SetText("リザルト");
        statusResult.gameObject.SetActive(true);
        statusResult.SetDataController(this);
        statusResult.SetStatusResult(prevUserRank, nowUserRank, prevExp, getExp);
        rankResult.gameObject.SetActive(false);
        clearResult.gameObject.SetActive(false);
        dropResult.gameObject.SetActive(false);
        exResult.gameObject.SetActive(false);
        resultStep = ResultStep.eStatusResult;
    }

    public void StartStatusResult()
    {
        StartCoroutine(FadeWait(() =>
        {
            statusResult.StartAnimation();
        }));
    }

    IEnumerator FadeWait(Action func)
    {
        // Checks the fade flag every frame until it turns false.
        yield return new WaitWhile(() => FadeSceneTransition.Instance.IsFading.Value);

        //NOTE: ここが重複問題起こす 20160902時点ではここをコメントアウトすると起こる
        //      ここが適切なのかはわからんけど…とりあえず時間置いて実行しよう
        yield return new WaitForSeconds(0.5f);

        func();
    }

    public void SetExResult(string exQuestId)
    {
        exResult.SetDataController(this);
        exResult.gameObject.SetActive(false);
        // A non-empty id makes the status step branch into the extra effect instead of changing
        // scene.
        this.exQuestId = exQuestId;
    }

    public void NextStep()
    {
        // Each case hides the panel that called it, shows the next one and moves resultStep. eNone
        // matches no case, so a call in that state does nothing.
        switch (resultStep)
        {
            case ResultStep.eClearResult:
                clearResult.gameObject.SetActive(false);
                dropResult.gameObject.SetActive(true);
                dropResult.StartOpen();
                resultStep = ResultStep.eDropResult;
                break;
            case ResultStep.eDropResult:
                dropResult.gameObject.SetActive(false);
                statusResult.gameObject.SetActive(true);
                statusResult.StartAnimation();
                resultStep = ResultStep.eStatusResult;
                break;
            case ResultStep.eStatusResult:
                //コンティニュー特例処理
                if (string.IsNullOrEmpty(exQuestId))
                {
                    //VS/PVPコンティニュー用
                    SceneNameEnum sceneNameForTransition = OutGameDataContainer.Instance.GetNextSceneNameEnum();
                    FadeSceneTransition.Instance.FadeChangeScene(sceneNameForTransition, 0.3f);
                    // eNone keeps later taps and NextStep calls from doing anything while the
                    // scene changes.
                    resultStep = ResultStep.eNone;
                }
                else
                {
                    // Set before the effect starts, so taps during it reach no panel. The step
                    // becomes eExResult only after the effect ends and the extra panel is shown.
                    resultStep = ResultStep.eNone;
                    StartCoroutine(PlayExEffect(() =>
                    {
                        statusResult.gameObject.SetActive(false);
                        tapArea.SetActive(false);
                        exResult.gameObject.SetActive(true);
                        resultStep = ResultStep.eExResult;
                    }));
                }

                break;
            case ResultStep.eExResult:
                SceneNameEnum nextScene = OutGameDataContainer.Instance.GetNextSceneNameEnum();
                FadeSceneTransition.Instance.FadeChangeScene(nextScene, 0.3f);
                resultStep = ResultStep.eNone;
                break;
            case ResultStep.eRankResult:
                rankResult.gameObject.SetActive(false);
                statusResult.gameObject.SetActive(true);
                statusResult.StartAnimation();
                resultStep = ResultStep.eStatusResult;
                break;
        }
    }

    /// <summary>
    /// eNone has no case in NextStep or TapArea and serves as the idle state.
    /// </summary>
    private enum ResultStep
    {
        eClearResult = 1,
        eDropResult = 2,
        eStatusResult = 3,
        eRankResult = 4,
        eExResult = 5,
        eNone = 6,
    }

    public void TapArea()
    {
        if (canTap)
        {
            switch (resultStep)
            {
                case ResultStep.eClearResult:
                    clearResult.OnTap();
                    break;
                case ResultStep.eDropResult:
                    dropResult.OnTap();
                    break;
                case ResultStep.eStatusResult:
                    statusResult.OnTap();
                    break;
                case ResultStep.eExResult:
                    exResult.OnTap();
                    break;
                case ResultStep.eRankResult:
                    rankResult.OnTap();
                    break;
            }
        }
    }

    #endregion
    
    public IObservable<CLIPEVENTDATA> SparkEventAsObservable
    {
        // Publish().RefCount() shares one subscription to the clip event among all current
        // subscribers. It attaches the handler on the first subscribe and removes it when the last
        // subscriber leaves. The backing field is unset until PlayExEffect assigns it.
        get { return _sparkEventAsObservable.Publish().RefCount(); }
    }

    [SerializeField]
    private GameObject ExEffectObject;
    private IObservable<CLIPEVENTDATA> _sparkEventAsObservable;

    private IEnumerator PlayExEffect(Action act)
    {
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMPause();
        GameObject effect = Instantiate(ExEffectObject);
        SPFXInstance instance = effect.GetComponent<SPFXInstance>();
        // Wraps the static clip event of SPFXSystem as an observable, so the handler is registered
        // only while something is subscribed.
        _sparkEventAsObservable = Observable.FromEvent<SPFXSystem.ClipEventEvent, CLIPEVENTDATA>(h => new SPFXSystem.ClipEventEvent(h), h => SPFXSystem.ClipEventEventCallback += h, h => SPFXSystem.ClipEventEventCallback -= h);
        // First() ends the subscription after the first clip event whose StrParam1 is "SEstart".
        // That plays one sound and lets RefCount remove the handler.
        SparkEventAsObservable
            .Where(x => x.StrParam1 == "SEstart")
            .First()
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_27);
            });

        // After a fixed 2 s a second sound plays. The coroutine then waits frame by frame until
        // the effect stops playing, resumes the BGM and runs the callback that shows the extra
        // panel.
        yield return new WaitForSeconds(2.0f);
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_13);
        while (instance.Playing) yield return null;
        SingletonMonoBehaviour<CRISoundPlayer>.Instance.BGMResume();
        act();
    }
}
