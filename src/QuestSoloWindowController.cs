/*
 * Pre-processing picks a banner background and starts the data controller's load. The window may
 * open only once that load reports complete. The controller found in preProcessing is kept so
 * isPreProcessing can poll it. On open, the stocked EX quest id from the data container is passed
 * to the controller's Open.
 */
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using Revolve.DataContainer;

public class QuestSoloWindowController : WindowControllerAbstract
{
    private bool isCompleate; // データ取得が終わるまでkeepする
    private QuestSoloDataController dataController;

    public QuestSoloWindowController()
    {

    }

    public override void preProcessing()
    {
        // The parent GameObject is made active before its controller starts loading.
        if(this.parent.activeSelf == false)
        {
            this.parent.SetActive(true);
        }
        var models = MasterBannerScheduleModel.GetCurrentModel();
        var backgroundUrl = string.Empty;
        // With no current banner, backgroundUrl stays empty and is passed to StartLoad as is.
        if (models.Count > 0)
        {
            // Highest Priority wins; for priorities 1, 5, 5 the first 5 in list order is taken,
            // since the descending sort is stable.
            var targetModel = models.OrderByDescending(x => x.ModelData.Priority).First();
            backgroundUrl = targetModel.ModelData.BannerImage;
        }
        this.dataController = this.parent.GetComponent<QuestSoloDataController>();
        this.dataController.StartLoad(backgroundUrl);
    }

	public override bool isPreProcessing()
	{
        // Until preProcessing has assigned the controller and its load is complete, this keeps
        // returning true and the window does not open.
        if (this.dataController != null && this.dataController.IsLoadComplete)
        {
            return false;
        }
        else
        {
            return true;
        }
	}

	public override void onWindowCreate()
	{
		Debug.Log("QuestSoloWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("QuestSoloWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var currentStockId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.stockExQuestId;
        // Looks up the controller again instead of using the dataController field, so both must be
        // the same component on parent.
        this.parent.GetComponent<QuestSoloDataController>().Open(currentStockId);
	}

	public override void onWindowClose()
	{
		Debug.Log("QuestSoloWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
