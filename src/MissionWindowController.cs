/*
 * Mission window hooks: preprocessing finishes at once because preProcessing only sets
 * isCompleate, and opening the window starts the mission list on the MissionDataController
 * attached to the parent.
 */
using Revolve.Utility;
using LANLEDOR.TransitionSystem;
using Rev = Revolve.DataContainer.OutGameDataContainer;

class MissionWindowController : WindowControllerAbstract
{
    private bool isCompleate = false;

    public override void preProcessing()
    {
        this.isCompleate = true;
    }

    public override bool isPreProcessing()
    {
        // True before preProcessing has run and false as soon as it has.
        return !this.isCompleate;
    }

    public override void onWindowCreate()
    {
        UnityEngine.Debug.Log("MissionWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        UnityEngine.Debug.Log("MissionWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var missionController = this.parent.GetComponent<MissionDataController>();
        missionController.StartMissionList();
    }

    public override void onWindowClose()
    {
        UnityEngine.Debug.Log("MissionWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
