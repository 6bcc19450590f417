/*
 * Before the pack effect window opens, preProcessing clears the transition system registered as
 * "GlobalNaviTransition", passing false. The other hooks only log or do nothing.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;

public class PackEffectWindowController : WindowControllerAbstract
{
    public override void preProcessing()
    {
        TransitionSystem.getInstance("GlobalNaviTransition").clear(false);
    }


    public override void onWindowCreate()
    {
        Debug.Log("PackEffectWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("PackEffectWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {

    }

    public override void onWindowClose()
    {
        Debug.Log("PackEffectWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
