/*
 * Defers opening the multiplayer top window while a room action from the shared container is
 * outstanding. When no observable is stored yet and the factory is set, preProcessing calls
 * CreateOnRoomActionAsObservable and subscribes so that an emission sets the factory back to null.
 * isPreProcessing returns whether the factory is still set.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using UniRx;
using System;

public class MultiTopWindowController : WindowControllerAbstract
{
    private IObservable<Unit> observable = null;
    public override void preProcessing()
    {
        if (this.observable == null)
        {
            var outGameData = Rev.Instance;
            if (outGameData.CreateOnRoomActionAsObservable != null)
            {
                this.observable = outGameData.CreateOnRoomActionAsObservable();
                this.observable.Subscribe(_ => { 
                    // Clearing the factory is what ends the wait, because isPreProcessing then
                    // returns false.
                    outGameData.SetCreateOnRoomActionAsObservable(null);
                });
            }
        }
    }

    public override bool isPreProcessing()
    {
        var outGameData = Rev.Instance;
        return outGameData.CreateOnRoomActionAsObservable != null;
    }

    public override void onWindowCreate()
    {
        Debug.Log("MultiTopWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MultiTopWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        Debug.Log("MultiTopWindowController onWindowOpen");
    }

    public override void onWindowClose()
    {
        Debug.Log("MultiTopWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
