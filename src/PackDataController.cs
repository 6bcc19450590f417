/*
 * Load sets the header, clears the list and creates one pack button for each current pack schedule
 * entry. Each button is wired to open a window by name through this Window. Scrolling is disabled
 * when there are two or fewer items. IsComplete reports whether every button from the latest Load
 * has finished loading.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class PackDataController : MonoBehaviour
{
    /** ウィンドウヘッダー */
    [SerializeField]
    private global::Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;
    /** リストコンテンツ */
    [SerializeField]
    private FlexibleContent contents;

    [SerializeField]
    private GameObject packButtonPrefab;

    [SerializeField]
    private GameObject scrollbar;

    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollArea;

    private List<PackButton> packButtonList = new List<PackButton>();

    public void Load()
    {
        WindowHeaderManager script =  this.windowHeader.GetScript<WindowHeaderManager>();
        global::LANLEDOR.TransitionSystem.Window nowWindow = this.gameObject.GetComponent<global::LANLEDOR.TransitionSystem.Window>();
        /** Window情報を設定 */
        script.SetHeaderText("パック", () =>
        {
            /** 戻る */
            nowWindow.asyncForceReplaceWindow("MypageTopWindow");
        });

        
        // The old children are removed first so that reloading does not duplicate buttons;
        // packButtonList is cleared as well, so it only tracks the buttons of this Load call.
        contents.DeleteChildren();
        packButtonList.Clear();

        List<MasterPackScheduleModel> nextPack = MasterPackScheduleModel.GetCurrentPackMaster();
        
        foreach (var pack in nextPack) {

            GameObject button = GameObject.Instantiate(packButtonPrefab);
            PackButton packButton = button.GetComponent<PackButton>();
            packButton.SetPackInfo(pack);
            packButton.SetNextScneneFunc((scene) => {
                // The button supplies the scene name, and this window opens it asynchronously.
                this.gameObject.GetComponent<Window>().asyncOpenWindow(scene);
            });
            contents.ItemList.Add(button);
            packButtonList.Add(packButton);
        }

        // With two or fewer items both vertical scrolling and the scrollbar are turned off. A
        // later Load with more items does not turn them back on here.
        if (contents.ItemList.Count <= 2) {
            this.scrollArea.vertical = false;
            this.scrollbar.SetActive(false);
        }

        contents.ReSize();
    }

    public bool IsComplete() {

        int CompleteCount = packButtonList.Count((x) => x.IsLoadComplete);

        // With no pack buttons, 0 equals 0, so the result is true.
        return CompleteCount == packButtonList.Count;
    }
}
