/*
 * Controls the solo quest panel. It enables or greys out the EX quest button depending on whether
 * an EX quest id is given. It loads an event banner asynchronously and reports through
 * IsLoadComplete when that has finished. Tapping the EX button opens the match window for the
 * stored EX quest.
 */
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class QuestSoloDataController : MonoBehaviour
{
    [SerializeField]
    private Button exButton;
    [SerializeField]
    private Image bannerImage;
    [SerializeField]
    private GameObject exGrayOutFrameObj;

    private string exQuestId;

    private bool isLoadComplete;
    
    public bool IsLoadComplete { get { return isLoadComplete; } }

    public void Open(string exQuestId)
    {

        // A null or empty id disables the button and leaves any earlier exQuestId untouched.
        if (string.IsNullOrEmpty(exQuestId))
        {
            exButton.interactable = false;
            exGrayOutFrameObj.SetActive(true);
            return;
        }

        exButton.interactable = true;
        exGrayOutFrameObj.SetActive(false);
        this.exQuestId = exQuestId;

    }

    public void StartLoad(string imgName)
    {
        // With no banner name, the image is hidden and loading counts as done at once, so a caller
        // polling IsLoadComplete does not wait.
        if (string.IsNullOrEmpty(imgName))
        {
            bannerImage.gameObject.SetActive(false);
            isLoadComplete = true;
            return;
        }

        StartCoroutine(AssetBundleHelper.Banner.LoadEvent(imgName, sprite =>
        {
            bannerImage.sprite = sprite;
            isLoadComplete = true;
        }));
    }

    /// <summary>
    /// EXクエストボタンタップ時の処理
    /// </summary>
    public void OnExButton()
    {
        //　次の画面(マッチメイク)へ渡す引数
        LANLEDOR.TransitionSystem.TransitionSystem.SetArgument("quest_id", this.exQuestId);
        LANLEDOR.TransitionSystem.TransitionSystem.SetArgument("quest_type", "ex");
        gameObject.GetComponent<LANLEDOR.TransitionSystem.Window>().asyncOpenWindow("MatchQuestWindow");
    }

}
