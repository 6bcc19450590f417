/*
 * On open, clears the "GlobalNaviTransition" transition system and force-replaces the current
 * window with "ResultWindow". The other hooks only log.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class PrevResultWindowController : WindowControllerAbstract
{
	public PrevResultWindowController()
	{

	}

	public override void onWindowCreate()
	{
		Debug.Log("PrevResultWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("PrevResultWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        TransitionSystem.getInstance("GlobalNaviTransition").clear(false);
        this.currentWindow.asyncForceReplaceWindow("ResultWindow");
    }

	public override void onWindowClose()
	{
		Debug.Log("PrevResultWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
