/*
 * Shows the player's name and lets them change it. OnEditButton opens an input dialog prefilled
 * with the shown name. Its positive button either shows a notice and reopens the edit for empty
 * input, or sends user/name_change and blocks the UI until the request answers. On success the
 * name is written to the user model, ChangeUserModel is called and the label updated; a failed
 * response shows an error dialog that again leads back to the edit dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Revolve.Models;
using Revolve.DataContainer;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine.UI;
using UniRx;

public class UserOptionUserNameController : MonoBehaviour
{
    [SerializeField]
    private Text userNameText;


    // Use this for initialization
    void Start()
    {
        var iSingleton = OutGameDataContainer.Instance;

        var userName = iSingleton.UserModel.ModelData.Name;
        userNameText.text = userName;

    }

    /// <summary>
    /// ボタンが押されたらユーザー名を変える
    /// </summary>
    public void OnEditButton()
    {
        TransitionSystem.openDialog("Dialog/InputFieldDialog", R_M.Msg("6_3_2_1"));
        var dialog = TransitionSystem.GetDialogObject().GetComponent<InputFieldDialog>();        
        dialog.SetInputValue(this.userNameText.text);
        TransitionSystem.bindDialogPositiveButton(() =>
         {
             var inputValue = dialog.GetInputValue();
             // An empty entry sends nothing; the notice dialog's button restarts OnEditButton
             // through OpenEdit.
             if (string.IsNullOrEmpty(inputValue))
             {
                 //null時の処理
                 TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("6_3_2_2"), true);
                 TransitionSystem.bindDialogPositiveButton(() =>
                                              {
                                                  StartCoroutine(this.OpenEdit());
                                              }, true);
                                                                               
                 return; 
             }
                                              
             //変更実行
             var jsonApi = Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance;
             var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
             var headerParam = sessionModel.GetHeaderData();

             // Shared with the blocking predicate below: it stays false while the request is
             // pending, and both the response handler and the error handler set it, which ends the
             // UI block.
             var open = false;
                                                 
             // The name goes into the query string percent-encoded.
             var getParam = "?name=" + System.Uri.EscapeDataString(inputValue);
             // Blocking starts before the request is subscribed, so input is held from the moment
             // the call goes out.
             FrontWindowEffecter.BlockingUi(this, ()=>
              {
                  if(open) { return true; }
                  return false;
              });
             // With the name a&b the request path ends in ?name=a%26b, so the & cannot start
             // another parameter.
             jsonApi.GetRequest<SuccessResponse>("user/name_change" + getParam, headerParam).Subscribe(res =>
             {
                 //ネットワーク切断とかのテキスト
                 if(res.Success == false)
                 {
                     TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_4_2"), true);
                     TransitionSystem.bindDialogPositiveButton(() =>
                     {
                         StartCoroutine(this.OpenEdit());
                     }, true);
                 }
                 else
                 {
                     var container = OutGameDataContainer.Instance;
                     container.UserModel.ModelData.Name = inputValue;
                     container.ChangeUserModel();
                     this.userNameText.text = inputValue;
                 }
                                                     
                 open = true;
                                                     
             },  (error) => 
             {
                 open = true;
                 return;
             });
                                              
         }, false);
    }

    private IEnumerator OpenEdit()
    {
        // Waits one frame before reopening, so OnEditButton is not re-entered from inside the
        // dialog button callback that started it.
        yield return null;
        this.OnEditButton();
    }
}
