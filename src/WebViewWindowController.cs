/*
 * Window controller for a web view: on open it reads the title and url and asks the parent's
 * WebViewDataController to show them, and on a close request it always closes the web view and
 * allows the window to close.
 */
using UnityEngine;

using LANLEDOR.TransitionSystem;

public class WebViewWindowController : WindowControllerAbstract
{
	string title 	= string.Empty;
	string url 		= string.Empty;
	
	public WebViewWindowController()
	{ 
	}
	
	public override void onWindowCreate()
	{
		Debug.Log("WebViewWindowController onWindowCreate");
	}
	
	public override void onWindowDestroy()
	{
		Debug.Log("WebViewWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen()
	{
		// Arguments are read only while the title is still empty, so reopening a window that
		// already has a title reuses the stored title and url.
		if(string.IsNullOrEmpty(title))
		{
			this.title = TransitionSystem.GetArgement("title") as string;
			this.url = TransitionSystem.GetArgement("url") as string;
		}
		
		WebViewDataController 	webViewDataController = this.parent.GetComponent<WebViewDataController>();
		webViewDataController.Open(title, url);
        
	}
			
	public override TransitionSystem.CloseState CanClose()
	{
		WebViewDataController 	webViewDataController = this.parent.GetComponent<WebViewDataController>();
		webViewDataController.Close();

		return TransitionSystem.CloseState.eClose;
	}
	
	public override void onWindowClose()
	{
		Debug.Log("WebViewWindowController onWindowClose");
	}

	public override void onUpdate ()
	{

	}

}
