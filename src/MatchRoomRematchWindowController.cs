/*
 * Holds the rematch window back until a pending room action finishes. preProcessing invokes the
 * container's CreateOnRoomActionAsObservable factory once, if one is set, and subscribes to the
 * result. The first emission clears the factory, and isPreProcessing reports true for as long as
 * the factory is still set.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using UniRx;
using System;

public class MatchRoomRematchWindowController : WindowControllerAbstract
{
    /// <summary>
    /// Stored so that a second preProcessing call does not invoke the factory again.
    /// </summary>
    private IObservable<Unit> observable = null;
    public override void preProcessing()
    {
        if (this.observable == null)
        {
            var outGameData = Rev.Instance;
            if (outGameData.CreateOnRoomActionAsObservable != null)
            {
                this.observable = outGameData.CreateOnRoomActionAsObservable();
                this.observable.Subscribe(_ =>
                {
                    outGameData.SetCreateOnRoomActionAsObservable(null);
                });
            }
        }
    }

    public override bool isPreProcessing()
    {
        var outGameData = Rev.Instance;
        // With no factory set this is false straight away, so the window opens without waiting.
        return outGameData.CreateOnRoomActionAsObservable != null;
    }

    public override void onWindowCreate()
    {
        Debug.Log("MatchRoomRematchWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MatchRoomRematchWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        Debug.Log("MatchRoomRematchWindowController onWindowOpen");
    }

    public override void onWindowClose()
    {
        Debug.Log("MatchRoomRematchWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
