/*
 * Runs the transfer code issue window: Start titles the header, makes its close button close this
 * window, and fills the title and message from R_M with key 6_8_1_1.
 */
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Assets.Revolve.Scripts.Utility.Prefab;
using UnityEngine.UI;

public class TransferIssueDataController : MonoBehaviour
{
    [SerializeField] private Text     title;
    [SerializeField] private Text     message;

    [SerializeField] private PrefabLoader   windowHeader;

    void Start()
    {
        var ws = windowHeader.GetScript<WindowHeaderManager>();

        var window = this.gameObject.GetComponent<Window>();
        
        ws.SetHeaderText("引継ぎコード発行", () =>
                                                         {
                                                             window.asyncCloseWindow();
                                                         });

        this.title.text   = R_M.Title("6_8_1_1");
        this.message.text = R_M.Msg  ("6_8_1_1");
    }




    public void OnIssueButton()
    {
        // Once TransferAction.IssueTransferCode invokes this callback, the window is replaced by
        // TransferCodeViewWindow; the Window component is looked up inside the callback.
        TransferAction.IssueTransferCode(this, () =>
                                                   {
                                                       this.gameObject.GetComponent<Window>().asyncReplaceWindow("TransferCodeViewWindow", false);
                                                   });
    }
}
