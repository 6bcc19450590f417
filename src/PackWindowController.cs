/*
 * Prepares the pack window by activating its parent object and asking the PackDataController there
 * to load. Preprocessing stays pending until that controller reports IsComplete().
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;

public class PackWindowController : WindowControllerAbstract
{
    private PackDataController dataController = null;
    public override void preProcessing()
    {
        this.dataController = this.parent.GetComponent<PackDataController>();
        // Activation comes before Load, so the controller loads on an active object.
        if (!this.parent.activeSelf)
        {
            this.parent.SetActive(true);
        }
        this.dataController.Load();
    }

    public override bool isPreProcessing()
    {
        // True while the controller is missing or has not yet finished loading.
        return !(this.dataController != null && this.dataController.IsComplete());
    }

    public override void onWindowCreate()
    {
        Debug.Log("PackWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("PackWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        Debug.Log("PackWindowController onWindowOpen");
    }

    public override void onWindowClose()
    {
        Debug.Log("PackWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
