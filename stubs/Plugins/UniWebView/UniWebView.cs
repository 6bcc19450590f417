// Stand-in for the UniWebView native web view, written from the game's calls. There is no screen:
// Load fetches the page (http(s) through the engine's WWW, so the host map applies) and reports
// the result through OnLoadComplete; Show and Hide only keep the visible state.
using System.Collections;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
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

    /// <summary>The text of the last page loaded.</summary>
    public string Content { get; private set; }
    public bool IsShowing { get; private set; }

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
            Content = success ? www.text : null;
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
        IsShowing = true;
        return true;
    }

    public bool Hide(bool fade = false, float transitionDuration = 0.4f)
    {
        IsShowing = false;
        return true;
    }
}
