/*
 * Opens the web tool screen: it shows a connecting dialog, logs in with the stored account to show
 * its user id, and shows a web view sized to leave a bottom strip scaled from a 1136-pixel-high
 * layout. The dialog closes when the login reply arrives, on success or failure; with no stored
 * account the scene fades back to Title.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WebToolController : MonoBehaviour
{
    private const string webToolUrl = "https://webtool.example/admin/index/api";
    private SessionModel session;
    private UniWebView webView;

    [SerializeField]
    private Text userIdText;

    private void Start()
    {
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "接続中");

        Login();
        webView = CreateWebView();
        webView.url = webToolUrl;

        // ここからサイズ調整
        float rate = UniWebViewHelper.screenHeight / 1136f;
        // The bottom inset works out to rate * 236: at screen height 1136, rate is 1, height 900
        // and inset 236; at 2272, the inset is 472.
        int height = (int)(UniWebViewHelper.screenHeight - rate * 236);
        webView.insets = new UniWebViewEdgeInsets(0, 0, UniWebViewHelper.screenHeight - height, 0);

        webView.Load();
        webView.Show();
    }

    private void Update()
    {
    }

    private void Login()
    {
        SQLiteStartUp.SetUpDb();
        int login_id = PlayerPrefs.GetInt("loginId", -1);

        string passCode = PlayerPrefs.GetString("passCode");

        // -1 is the default returned when no loginId was saved.
        if (login_id == -1)
        {
            Debug.LogError("Error No Account!");

            FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Title);
        }
        else
        {
            JsonApiModel jsonApiModel = Singleton<JsonApiModel>.Instance;
            Dictionary<string, string> Data = new Dictionary<string, string>();

            Data.Add("login_id", login_id.ToString());
            Data.Add("pass_code", passCode);

            jsonApiModel
            .PostRequest<AccountLoginResponse>("account/login", Data)
            .Subscribe(
                (res) => {
                    // The session model is kept for this screen, and its user id fills the label.
                    this.session = res.Session.ToModel<SessionModel, SessionModelData>();
                    userIdText.text = this.session.ModelData.UserId.ToString();
                    TransitionSystem.closeDialog();
                },
                (err) => {
                    Debug.LogError(err);
                    TransitionSystem.closeDialog();
                }
                );
        }
    }

    private UniWebView CreateWebView()
    {
        // Reuses an object named WebView if there is one; a UniWebView component is added either
        // way.
        GameObject webViewObject = GameObject.Find("WebView");
        if (webViewObject == null)
        {
            webViewObject = new GameObject("WebView");
        }

        var uniWebView = webViewObject.AddComponent<UniWebView>();
        uniWebView.toolBarShow = true;

        return uniWebView;
    }

    public void BackToTitle()
    {
        FadeSceneTransition.Instance.FadeChangeScene(SceneNameEnum.Title);
    }
}
