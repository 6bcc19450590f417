/*
 * Runs the title change window. Start shows the current title, then fills the grid with one
 * UserTitleButtonController per master title, marking which titles are owned and which is current.
 * ChangeUserTitle, called by a button, moves the selection highlight from the previous button to
 * the tapped one and records its id in ChangeTitleId.
 */
using UnityEngine;
using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.TransitionSystem;
using Revolve.Models;
using Revolve.DataContainer;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class UserTitleChangeDataController : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader windowHeader;
    //スクロール
    [SerializeField]
    private FlexibleTileContent scrollContent;
    [SerializeField]
    private GameObject titleButtonPrefab;

    [SerializeField]
    private Text titleText;

    //現在変更しようと思ってる称号ID
    private string changeTitleId = string.Empty;
    /// <summary>
    /// Stays empty until a title is tapped; the title current at Start is not stored here.
    /// </summary>
    public string ChangeTitleId { get { return this.changeTitleId; } }
    //現在選んでる称号のボタン
    private UserTitleButtonController selectTitleButton;
    //所持称号ID
    private List<string> userTitleIdList;

    void Start()
    {
        //ヘッダー
        var ws = this.windowHeader.GetScript<WindowHeaderManager>();

        var window = this.gameObject.GetComponent<Window>();

        ws.SetHeaderText("称号", () =>
                                                 {
                                                     window.asyncCloseWindow();
                                                 });

        var iSingleton = OutGameDataContainer.Instance;

        //現在設定してる称号
        var titleModel = iSingleton.UserModel.GetTitleModel();
        this.SetTitle(titleModel.ModelData.Title);

        //所持称号
        this.userTitleIdList = iSingleton.UserTitleIdList;

        //スクロールの設定
        this.scrollContent.DeleteChildren();
        //得られる称号すべて
        var allTitleModelList = MasterTitleModel.GetAllModel();
        // Each title is matched by TitleId against the current title, and the matching button
        // becomes selectTitleButton, which ChangeUserTitle later deselects.
        foreach (var title in allTitleModelList)
        {
            //選んでる称号の存在確認
            var isSelect = title.ModelData.TitleId == titleModel.ModelData.TitleId;

            //称号の所持状況確認
            var isHave = userTitleIdList.Contains(title.ModelData.TitleId);

            var obj = Instantiate(this.titleButtonPrefab);
            var controller = obj.GetComponent<UserTitleButtonController>();
            //称号情報のセット
            controller.InitTitle(this, title, isHave, isSelect);
            this.scrollContent.ItemList.Add(obj);

            //選択している称号は記録
            if(isSelect)
            {
                selectTitleButton = controller;
            }
        }
        // ReSize runs once, after every button has been added.
        this.scrollContent.ReSize();
    }


    /// <summary>
    /// 所持してる称号のタップ処理
    /// </summary>
    /// <param name="titleButton"></param>
    public void ChangeUserTitle(UserTitleButtonController titleButton)
    {
        //main側称号変更
        if (this.selectTitleButton != null)
        {
            // The null check covers a grid in which no button matched the current title.
            this.selectTitleButton.CangeSelect(false);
        }

        this.SetTitle(titleButton.TitleModel.ModelData.Title);
        // The id is only recorded here; other code reads it through ChangeTitleId.
        this.changeTitleId = titleButton.TitleModel.ModelData.TitleId;
        titleButton.CangeSelect(true);

        this.selectTitleButton = titleButton;
    }
    public void SetTitle(string title)
    {
        this.titleText.text = title;
    }
}
