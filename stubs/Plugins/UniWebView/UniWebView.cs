// Stand-in for the UniWebView native web view, written from the game's calls. There is no screen:
// Load fetches the page (http(s) through the engine's WWW, so the host map applies) and reports
// the result through OnLoadComplete; Show and Hide show nothing.
using System.Collections;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
    }
}

public static class UniWebViewHelper
{
    public static int screenHeight { get { return Screen.height; } }
    public static int screenWidth { get { return Screen.width; } }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public event LoadCompleteDelegate OnLoadComplete;

    public string url;
    public bool toolBarShow;
    public UniWebViewEdgeInsets insets;

    Coroutine loading;

    public void Load()
    {
        Stop();
        loading = StartCoroutine(LoadPage(url));
    }

    IEnumerator LoadPage(string pageUrl)
    {
        using (var www = new WWW(pageUrl))
        {
            yield return www;
            loading = null;
            bool success = string.IsNullOrEmpty(www.error);
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, success, www.error);
            }
        }
    }

    public void Stop()
    {
        if (loading != null)
        {
            StopCoroutine(loading);
            loading = null;
        }
    }

    public bool Show(bool fade = false, float transitionDuration = 0.4f)
    {
        return true;
    }

    public bool Hide(bool fade = false, float transitionDuration = 0.4f)
    {
        return true;
    }
}
