/*
 * Plays this entry's animation after a given delay. When its button is pressed, it opens a web
 * view dialog showing the legal notice page, with the positive button relabelled to close it.
 */
using Revolve.ApiModels;
using Revolve.Utility.MonoBehaviour;
using System.Collections;
using System.Collections.Generic;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class ShopWebController : MonoBehaviour
{
    /**アニメーション*/
    public void SetAnimation(float sec)
    {

        //アニメーション開始
        StartCoroutine(this.StartAnimation(sec));
    }

    /**アニメーション*/
    private IEnumerator StartAnimation(float sec)
    {
        yield return new WaitForSeconds(sec);
        //アニメーション再生
        this.GetComponent<Animation>().Play();
    }

    /**
        表記ボタンを押下した時
    */
    public void OnButtonEnter()
    {
        // The dialog is opened before the lookups below, which fetch the dialog object and its
        // positive button.
        TransitionSystem.openDialog("Dialog/WebViewDialog", string.Empty, false);
        //ダイアログ情報取得
        WebViewDialog dialog = TransitionSystem.GetDialogObject(false).GetComponent<WebViewDialog>();
        //ウェブビュー起動
        dialog.Open("法令に基づく表示", UriMapper.ResourceUriToUrl("html/ordinances.html"), -1);
        //一般ボタンで閉じるに設定
        TransitionSystem.GetDialogPositiveButtonText(false).text = "閉じる";
        TransitionSystem.bindDialogPositiveButton(() => 
        {
            // The bound button closes the web view dialog through the dialog object itself.
            dialog.Close();
            return;
        }, false);
    }
}
