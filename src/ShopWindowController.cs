/*
 * A shop window that needs no preloading. preProcessing marks itself complete at once, so
 * isPreProcessing returns false on its first check. The shop list is loaded from ShopModel and
 * handed to ShopDataController when the window opens.
 */
using System.Collections.Generic;
using Revolve;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;

internal class ShopWindowController : WindowControllerAbstract {

    private bool isCompleate = false;
    private List<ShopModel> shopList;

    public override void preProcessing()
    {
        isCompleate = true;
    }

    public override bool isPreProcessing()
    {
        return !isCompleate;
    }

    public override void onWindowCreate() {
        UnityEngine.Debug.Log("ShopWindowController onWindowCreate");
    }

    public override void onWindowDestroy() {
        UnityEngine.Debug.Log("ShopWindowController onWindowDestroy");
    }

    public override void onWindowOpen() {

        // The list is fetched again on every open and replaces the previous one.
        shopList = ShopModel.GetAll();
        parent.GetComponent<ShopDataController>().SetShopList(shopList);
    }

    public override void onWindowClose() {
        UnityEngine.Debug.Log("ShopWindowController onWindowClose");
    }

    public override void onUpdate() {
    }
}
