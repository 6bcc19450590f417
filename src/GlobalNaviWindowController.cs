/*
 * Window hooks for the global navigation: nothing happens on create, open or update, destroy and
 * close only write a log message, and no preprocessing step is overridden here.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;

public class GlobalNaviWindowController : WindowControllerAbstract
{

    public override void onWindowCreate()
    {
    }

    public override void onWindowDestroy()
    {
        Debug.Log("GlobalNaviWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {

    }

    public override void onWindowClose()
    {
        Debug.Log("GlobalNaviWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
