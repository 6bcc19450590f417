/*
 * Window lifecycle controller whose pre-processing finishes at once and whose open and update
 * hooks do nothing. The other hooks only write a log line.
 */
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using Revolve.Models;

internal class PartnerGoodsWindowController : WindowControllerAbstract
{
    private bool isCompleate; // データ取得が終わるまでkeepする

    private List<ShopModel> shopList;

    public PartnerGoodsWindowController()  
    { 

    }

    public override void preProcessing()
    {
        // 開かない可能性があるのでインポートしない
        isCompleate = true;
    }

    /// <summary>
    /// Returns false once preProcessing has run, so the window waits on nothing before it opens.
    /// </summary>
    public override bool isPreProcessing()
    {
        return !isCompleate;
    }

    public override void onWindowCreate()
    {
        Debug.Log("PartnerGoodsWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("PartnerGoodsWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
    }

    public override void onWindowClose()
    {
        Debug.Log("PartnerGoodsWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
