/*
 * Fills the clear-result screen with four reward panels, the earned EXP and medal count, and the
 * quest info. It then reveals the normal, speed and no-continue rewards one after another on a
 * timer. SetClearResult starts the reveal coroutine and raises isAnimation. OnTap skips whatever
 * is left of the reveal while it is running; once the reveal has finished or been skipped, a tap
 * hands control to the result data controller's NextStep. SetDataController must therefore run
 * before any tap that comes after the reveal.
 */
using System.Collections;
using Revolve;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class ClearResultController : MonoBehaviour
{
    private ResultDataController dataController;

    [SerializeField]
    private ClearRewardItem clearRewardUi;
    [SerializeField]
    private ClearRewardItem speedClearRewardUi;
    [SerializeField]
    private ClearRewardItem noContinueClearRewardUi;
    [SerializeField]
    private FirstClearRwardItem firstClearRwardUi;
    [SerializeField]
    private ResultQuestInfo questInfo;
    [SerializeField]
    private Text clearExpText;
    [SerializeField]
    private Image clearMedalImage;
    [SerializeField]
    private Text clearMedalText;

    private bool isAnimation;
    private Coroutine animationCoroutine;

    public float OpenTime = 1;

    /// <summary>
    /// クリア報酬表示処理呼び出し
    /// </summary>
    /// <param name="clearReward"></param>
    /// <param name="speedClearReward"></param>
    /// <param name="noContinueReward"></param>
    /// <param name="firstClearRward"></param>
    public void SetClearResult(
        RewardModel clearReward, 
        RewardModel speedClearReward,
        RewardModel noContinueReward,
        RewardModel firstClearRward, 
        int clearExp, 
        int clearMedal, 
        QuestCommonData quest
        )
    {
        //クリア報酬を表示
        clearRewardUi.SetClearReward(clearReward);
        
        //タイムクリア報酬を表示
        speedClearRewardUi.SetClearReward(speedClearReward);

        //ノーコンティニュークリア報酬を表示
        noContinueClearRewardUi.SetClearReward(noContinueReward);

        //ファーストクリア報酬を初回でない場合は表示
        if (firstClearRward != null)
        {
            firstClearRwardUi.SetClearReward(firstClearRward);
        }
        else
        {
            // With no first-clear reward passed in, the panel shows the quest's own first-clear
            // reward and greys it out as already obtained. The order matters because
            // SetClearReward hides the gray frame, so GetArleady has to come second.
            var reward = quest.FirstClearReward;
            firstClearRwardUi.SetClearReward(reward);
            firstClearRwardUi.GetArleady();
        }
        
        //クリア報酬EXPを表示
        clearExpText.text = clearExp.ToString();

        //クリア報酬メダルを表示
        var partnerId = OutGameDataContainer.Instance.UserModel.ModelData.PartnerId;
        // The medal sprite for the user's current partner loads asynchronously, and the callback
        // assigns it whenever loading finishes, independent of the reveal timing.
        StartCoroutine(AssetBundleHelper.Partner.LoadMedal(partnerId, sprite => clearMedalImage.sprite = sprite));
        clearMedalText.text = clearMedal.ToString();


        questInfo.SetQuest(quest);

        // The first-clear panel opens at once; the other three panels wait for OpenAnimation.
        firstClearRwardUi.OpenReward();
        isAnimation = true;
        animationCoroutine = StartCoroutine(OpenAnimation());
    }

    public void SetDataController(ResultDataController controller)
    {
        dataController = controller;
    }

    /// <summary>
    /// Each phase waits until the frame time it adds up reaches OpenTime. For example, with
    /// OpenTime 1 at 60 fps each wait takes about 60 frames, so the panels open roughly 1, 2 and 3
    /// seconds after the start. OpenTime is read again every frame, so setting it to 0 ends each
    /// remaining wait on the next frame.
    /// </summary>
    private IEnumerator OpenAnimation()
    {
        var t = 0.0f;
        while (t < OpenTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        clearRewardUi.OpenReward();

        t = 0;
        while (t < OpenTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        speedClearRewardUi.OpenReward();

        t = 0;
        while (t < OpenTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        noContinueClearRewardUi.OpenReward();

        isAnimation = false;
    }

    /// <summary>
    /// 次のセクションへ進む。
    /// </summary>
    public void OnTap()
    {
        if (isAnimation)
        {
            // Zeroing OpenTime lets the running coroutine pass through its remaining waits, and it
            // still calls OpenReward on each panel. The value is not restored, so any later reveal
            // on this component runs without delay.
            OpenTime = 0;
            clearRewardUi.SkipReward();
            speedClearRewardUi.SkipReward();
            noContinueClearRewardUi.SkipReward();
            isAnimation = false;
        }
        else
        {
            // Outside the reveal, a tap moves the result flow on to its next step.
            dataController.NextStep();
        }
    }
}
