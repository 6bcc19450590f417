/*
 * Pack result window hooks: preProcessing clears the "GlobalNaviTransition" transition system with
 * false as its argument, opening does nothing, and the remaining hooks log their step.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;

public class PackResultWindowController : WindowControllerAbstract
{
    public override void preProcessing()
    {
        TransitionSystem.getInstance("GlobalNaviTransition").clear(false);
    }

    public override void onWindowCreate()
    {
        Debug.Log("PackResultWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("PackResultWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {

    }

    public override void onWindowClose()
    {
        Debug.Log("ResultWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
