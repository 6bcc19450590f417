using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせ一覧のデータ周りをコントロール。
/// A notice that starts after the last read date opens as new; drawing the list marks them all read.
/// </summary>
public class InformationDataController : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader windowHeader;

    [SerializeField]
    private ListLight informationList;

    void Start()
    {
        var window = gameObject.GetComponent<Window>();
        windowHeader.GetScript<WindowHeaderManager>().SetHeaderText("お知らせ", () =>
        {
            window.asyncCloseWindow();
        });
    }

    /// <summary>
    /// お知らせ一覧を開始日時の新しい順に生成する
    /// </summary>
    /// <param name="infoMap">お知らせ辞書型</param>
    public void DrawList(Dictionary<string, MasterInformationModel> infoMap)
    {
        DateTime lastReadDate = PlayerPrefsManager.InfoLastReadDate;
        List<MasterInformationModel> infoList = infoMap.Values.OrderByDescending(x => x.StartAtDateTime).ToList();

        informationList.GetListItemName = new ListLight.DelegateGetListItemName(
            (int index) =>
            {
                // Indexes outside the list return null, which ends the list.
                return (0 <= index && index < infoList.Count) ? "Information/InformationButton" : null;
            }
        );
        informationList.ListItemInjection = new ListLight.DelegateListItemInjection(
            (int index, GameObject gameObject) =>
            {
                if (index < 0 || infoList.Count <= index)
                {
                    return;
                }

                var info = infoList[index];
                var isNew = lastReadDate < info.StartAtDateTime;
                gameObject.GetComponentInChildren<Text>().text = info.ModelData.Title;
                // A pooled row is reused for another notice, so its old listener is dropped.
                var button = gameObject.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    // 詳細ダイアログを開く
                    TransitionSystem.openDialog("Dialog/InformationDialog");
                    TransitionSystem.GetDialogObject().GetComponent<InformationDialog>().SetInformationModel(info, isNew);
                });
            }
        );
        informationList.ReDraw();

        // 既読にする
        PlayerPrefsManager.SetInfoLastReadDate(DateTime.Now);
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.IsUpdateInformation = false;
    }
}
