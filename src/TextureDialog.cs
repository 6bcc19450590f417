/*
 * Pages through a list of sprites in one image, with previous and next buttons and a page marker,
 * and closes after the last page. SetTextrue resets to the first page and picks the layout: one
 * sprite shows only a center close button, while more show previous and next. OnRight turns into a
 * close action on the last page. Both close paths invoke the optional callback set by SetOnClose.
 */
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
public class TextureDialog : MonoBehaviour
{
    [SerializeField]
    private Image Texture;


    [SerializeField]
    private GameObject LeftButton;

    [SerializeField]
    private GameObject RightButton;

    [SerializeField]
    private GameObject CenterButton;

    List<Sprite> SpriteList;

    int nowPage;

    Action onClose;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// The list must hold at least one sprite, since element 0 is shown unconditionally.
    /// </summary>
    public void SetTextrue(List<Sprite> sprites)
    {
        SpriteList = sprites;
        nowPage = 0;
        CommonPageMarkerController markers = this.gameObject.GetComponentInChildren<CommonPageMarkerController>();
        markers.SetMaxPage(sprites.Count);
        Texture.enabled = true;
        Texture.sprite = sprites[0];
        // With one sprite there is nowhere to page, so only the center close button is offered.
        if (1 >= sprites.Count)
        {
            LeftButton.SetActive(false);
            RightButton.SetActive(false);
            CenterButton.SetActive(true);
        }
        else
        {
            LeftButton.SetActive(true);
            RightButton.SetActive(true);
            CenterButton.SetActive(false);
            RightButton.GetComponentInChildren<Text>().text = "次へ";
            LeftButton.GetComponentInChildren<Text>().text = "前へ";
            LeftButton.GetComponentInChildren<Button>().interactable = false;
        }
    }

    /// <summary>
    /// 前へ
    /// </summary>
    public void OnLeft()
    {
        // Clamped at 0; going back always restores the next label in case it read as a close
        // label.
        nowPage = Mathf.Max(nowPage - 1, 0);
        RightButton.GetComponentInChildren<Text>().text = "次へ";
        if (nowPage == 0)
        {
            LeftButton.GetComponentInChildren<Button>().interactable = false;
        }
        Texture.sprite = SpriteList[nowPage];
        this.gameObject.GetComponentInChildren<CommonPageMarkerController>().SetNowPage(nowPage);
    }

    /// <summary>
    /// 次へ
    /// </summary>
    public void OnRight()
    {
        // A press on the last page closes the dialog first, then calls the callback when one is
        // set.
        if (nowPage == (SpriteList.Count - 1))
        {
            TransitionSystem.closeDialog(gameObject);
            if (onClose != null)
            {
                onClose();
            }
            return;
        }

        nowPage = Mathf.Min(nowPage + 1, SpriteList.Count - 1);
        LeftButton.GetComponentInChildren<Button>().interactable = true;
        // With 3 sprites, moving from page 1 to 2 relabels the right button, so the next press
        // closes.
        if (nowPage == (SpriteList.Count - 1))
        {
            RightButton.GetComponentInChildren<Text>().text = "閉じる";
        }
        Texture.sprite = SpriteList[nowPage];
        this.gameObject.GetComponentInChildren<CommonPageMarkerController>().SetNowPage(nowPage);
    }

    /// <summary>
    /// センターの閉じるボタン
    /// </summary>
    public void OnCenter()
    {
        TransitionSystem.closeDialog(gameObject);
        if (onClose != null)
        {
            onClose();
        }

    }

    public void SetOnClose(Action close)
    {
        onClose = close;
    }

}
