/*
 * Builds one row of the present list, showing the title, a lock icon, a gray-out for
 * already-received presents and a relative creation time. A tap opens a present dialog for the
 * row's present. The dialog gets a callback that redraws the whole list from the shared data, so
 * changes made in the dialog show up in the list.
 */
using Revolve.Models;
using Revolve.Utility;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class PresentDetailButton : MonoBehaviour
{
    [SerializeField]
    private Text presentTitle;
    [SerializeField]
    private Text receivedDateText;
    [SerializeField]
    private GameObject grayOut;
    [SerializeField]
    private GameObject rockIcon;

    private UserPresentModel presentModel;

    private PresentBoxDataController dataController;

    /// <summary>
    /// ボタンの内容を受取データから生成
    /// </summary>
    /// <param name="present"></param>
    public void SetPresentModel(UserPresentModel present, PresentBoxDataController controller)
    {
        presentModel = present;

        presentTitle.text = present.ModelData.Title;
        rockIcon.SetActive(presentModel.IsLock());
        grayOut.SetActive(!presentModel.IsNotYetReceived());
        receivedDateText.text = TimeConverter.GetDistTimeToString(presentModel.CreatedAtDateTime);

        this.dataController = controller;
    }

    /// <summary>
    /// ボタンに受取詳細ウィンドウを開く処理を追加
    /// </summary>
    public void OnTapButton()
    {
        //ダイアログを開く
        TransitionSystem.openDialog("Dialog/PresentDialog");

        var dialog = TransitionSystem.GetDialogObject().GetComponent<PresentDialog>();

        // ダイアログの中身をセットする
        dialog.SetPresentModel(presentModel, () =>
        {
            // Relies on SetPresentModel having stored the controller; before that dataController
            // is null.
            dataController.DrawList();
        }
        );
    }
}
