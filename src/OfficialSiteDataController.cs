/*
 * Sets this window's header title with a close callback on Start. Two tap handlers open URLs read
 * from master define data by key, using Application.OpenURL.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class OfficialSiteDataController : MonoBehaviour
{
    /** ウィンドウヘッダー */
    [SerializeField]
    private global::Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;

    void Start()
    {
        // The header script comes from the prefab loader, and the callback closes this window
        // asynchronously.
        WindowHeaderManager script =  this.windowHeader.GetScript<WindowHeaderManager>();
        global::LANLEDOR.TransitionSystem.Window nowWindow = this.gameObject.GetComponent<global::LANLEDOR.TransitionSystem.Window>();
        /** Window情報を設定 */
        script.SetHeaderText("公式サイト/wiki", () =>
        {
            /** 閉じる */
            nowWindow.asyncCloseWindow();
        });


    }

    /// <summary>
    /// 公式サイトを開く
    /// </summary>
    public void OnOfficialWebsite() {

        string url = MasterDefineModel.GetDefineData("offical_web_site");
                    
        Application.OpenURL(url);

    }

    /// <summary>
    /// 公式wiki
    /// </summary>
    public void OnOfficialWikiWebsite() {

        string url = MasterDefineModel.GetDefineData("offical_wiki_web_site");

        Application.OpenURL(url);
    }


}
