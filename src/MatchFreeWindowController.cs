/*
 * Window hooks for the free-match screen that do nothing but log each lifecycle step; no
 * preprocessing is overridden and onUpdate is empty.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;

public class MatchFreeWindowController : WindowControllerAbstract
{
    public override void onWindowCreate()
    {
        Debug.Log("MatchFreeWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MatchFreeWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        Debug.Log("MatchFreeWindowController onWindowOpen");
    }

    public override void onWindowClose()
    {
        Debug.Log("MatchFreeWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
