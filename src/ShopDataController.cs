/*
 * Drives the shop screen. On Start, it asks for an age category if the stored check has lapsed,
 * and subscribes to IAP state changes. A pending purchase is confirmed with the server, which
 * updates stone counts and the purchase total; a failed purchase shows an error. SetShopList
 * stores the catalogue, and GetFilterShopList trims it by age-based spending limits.
 * OnEnterShopItem guards against overlapping purchases with isPurchaseStarted. It shows an age
 * information dialog for the younger categories before StartPurchase opens a processing dialog and
 * calls the store; that dialog is later closed by the pending or failed subscriber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Revolve.Scripts.Utility.Prefab;
using LitJson;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.IAP;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopDataController : MonoBehaviour
{
    [SerializeField] private PrefabLoader windowHeader;
    [SerializeField] private ShopListController listController;

    /// <summary>
    /// Set by SetShopList; GetFilterShopList reads it, so it must be set before any list is built.
    /// </summary>
    private List<ShopModel> shopList;

    /// <summary>
    /// Stays true from an item tap until the user dismisses a result dialog or declines the age
    /// dialog; while it is true, taps are ignored.
    /// </summary>
    private bool isPurchaseStarted;

    private void Start()
    {
        var headerScr = this.windowHeader.GetScript<WindowHeaderManager>();
        var window = GetComponent<Window>();

        headerScr.SetHeaderText("ショップ", delegate
        {
            window.asyncForceReplaceWindow("MypageTopWindow");
        });

        //年齢区分を確認
        if (!TimeHelper.CheckBorderTimeOver(OutGameDataContainer.Instance.ShopAgeLastCheckTime))
        {
            var dialogObj = TransitionSystemLoader.load<GameObject>("Dialog/ShopAgeCategoryDialog");
            var shop = Instantiate(dialogObj);
            shop.transform.SetParent(transform);
            shop.transform.localPosition = Vector3.zero;
            shop.transform.localScale = Vector3.one;
            var controller = shop.GetComponent<ShopAgeCategoryDialog>(); 
            // The handler indexes 0, 1 and 2 match the dialog's button indexes. Each one stores
            // the category, builds the filtered list and destroys the dialog.
            controller.SetEventHandle(new TransitionSystem.EventHandle[] {
                () => {
                    OutGameDataContainer.Instance.SetShopAgeCategory(OutGameDataContainer.ShopAgeCategoryType.Under16);
                    listController.SetShopItemlList(GetFilterShopList(), OnEnterShopItem);
                    Destroy(shop);
                },
                () => {
                    OutGameDataContainer.Instance.SetShopAgeCategory(OutGameDataContainer.ShopAgeCategoryType.Under20);
                    listController.SetShopItemlList(GetFilterShopList(), OnEnterShopItem);
                    Destroy(shop);
                },
                () => {
                    OutGameDataContainer.Instance.SetShopAgeCategory(OutGameDataContainer.ShopAgeCategoryType.Over20);
                    listController.SetShopItemlList(GetFilterShopList(), OnEnterShopItem);
                    Destroy(shop);
                }
            });
        }

        //購入待ちになったらサーバーで購入を確定
        IAPManager.Instance.ChangePurchaseStateObservable.Where(x => x == IAPManager.IAPStateType.PurchasePending)
            .Subscribe(_ =>
            {
                var ev = IAPManager.Instance.GetPurchaseEvent();
                if (ev != null)
                {
                    var dic = new Dictionary<string, string>();
                    // The receipt is JSON whose "Payload" field is itself a JSON string; its
                    // "json" and "signature" fields are sent to the server with the transaction
                    // ID.
                    var dt = JsonMapper.ToObject(ev.purchasedProduct.receipt);
                    var payload = (string) dt["Payload"];
                    var dt2 = JsonMapper.ToObject(payload);
                    var signature = (string) dt2["signature"];
                    var json = (string) dt2["json"];
                    dic.Add("receipt", json);
                    dic.Add("signature", signature);
                    dic.Add("transaction_id", ev.purchasedProduct.transactionID);

                    var session = OutGameDataContainer.Instance.SessionModel;
                    var api = JsonApiModel.Instance;
                    api.GetRequest<ShopPurchaseResponse>("shop/purchase", dic, session.GetHeaderData()).Subscribe(res =>
                    {
                        // The purchased product is matched to a shop entry by store-specific ID.
                        // The purchase total and the filtered list are updated only when a match
                        // is found.
                        var purchasedProduct = ShopModel.GetAll().Find(x => x.ModelData.purchaseId == ev.purchasedProduct.definition.storeSpecificId);
                        if (purchasedProduct != null) {
                            AppsFlyerHelper.SendPurchaseEvent(purchasedProduct.ModelData.purchaseId, purchasedProduct.ModelData.name, purchasedProduct.ModelData.price.ToString(), "JPY");
                            OutGameDataContainer.Instance.SetTotalPurchase(purchasedProduct.ModelData.price);
                            listController.SetShopItemlList(GetFilterShopList(), OnEnterShopItem);
                        }

                        // The store purchase is completed only after the server responds, and the
                        // server's stone counts replace the local ones.
                        IAPManager.Instance.OnCompletePurchase(ev.purchasedProduct.definition.id);
                        OutGameDataContainer.Instance.UserModel.ModelData.StoneFree = res.StoneFree;
                        OutGameDataContainer.Instance.UserModel.ModelData.StonePayment = res.StonePayment;
                        OutGameDataContainer.Instance.ChangeUserModel();

                        // This closes the processing dialog opened by StartPurchase;
                        // isPurchaseStarted is cleared only when the user presses the result
                        // dialog's button.
                        TransitionSystem.closeDialog(false);
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("3_1_2"), false);
                        TransitionSystem.bindDialogPositiveButton(() =>
                        {
                            isPurchaseStarted = false;
                        }, false);
                    });
                }
            }).AddTo(this);

        //購入中断時にエラー表示
        IAPManager.Instance.ChangePurchaseStateObservable.Where(x => x == IAPManager.IAPStateType.PurchaseFailed)
            .Subscribe(_ =>
            {
                // This also closes the processing dialog, so a failure ends the flow the same way
                // a success does.
                TransitionSystem.closeDialog(false);
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("3_1_3"), false);
                TransitionSystem.bindDialogPositiveButton(() =>
                {
                    isPurchaseStarted = false;
                }, false);
            }).AddTo(this);
    }

    private void Update()
    {
    }

    /// <summary>
    /// 年齢別商品リストを返す
    /// </summary>
    public List<ShopModel> GetFilterShopList() {
        // The price plus the amount already spent must fit the limit. With 4000 spent and a 5000
        // limit, a 1000 item stays and a 1200 item is dropped. Other categories get the unfiltered
        // list itself.
        var nowPayment = OutGameDataContainer.Instance.GetTotalPurchase();
        switch (OutGameDataContainer.Instance.ShopAgeCategory) {
            case OutGameDataContainer.ShopAgeCategoryType.Under16:
                return this.shopList.FindAll(x => x.ModelData.price + nowPayment <= 5000);
            case OutGameDataContainer.ShopAgeCategoryType.Under20:
                return this.shopList.FindAll(x => x.ModelData.price + nowPayment <= 20000);
        }
        return this.shopList;
    }

    public void SetShopList(List<ShopModel> list) {
        this.shopList = list;
        // When the category is still 0, no list is built here; a handler of the age dialog in
        // Start builds it once a category is chosen.
        if((int)OutGameDataContainer.Instance.ShopAgeCategory != 0) {
            listController.SetShopItemlList(GetFilterShopList(), OnEnterShopItem);
        }
    }

    public void OnEnterShopItem(Product shopItem)
    {
        //購入中は購入処理をスキップする
        if (isPurchaseStarted) { return; }
        // The flag is set before validation, so every path that follows must clear it, including
        // the unavailable-item dialog's button.
        isPurchaseStarted = true;

        if (shopItem == null || !shopItem.availableToPurchase || !IAPManager.Instance.IsInitialized)
        {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("3_2_1"), false);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                isPurchaseStarted = false;
            }, false);
        }
        else
        {
            switch (OutGameDataContainer.Instance.ShopAgeCategory) { 
                case OutGameDataContainer.ShopAgeCategoryType.Under16:
                    StartCoroutine(Purchase1(shopItem));
                    break;
                case OutGameDataContainer.ShopAgeCategoryType.Under20:
                    StartCoroutine(Purchase2(shopItem));
                    break;
                case OutGameDataContainer.ShopAgeCategoryType.Over20:
                    StartCoroutine(StartPurchase(shopItem));
                    break;
            }
        }
    }

    /// <summary>
    /// The coroutine checks once per second until a button sets onOk. Index 0 goes on to the
    /// purchase, and index 1 clears the flag.
    /// </summary>
    private IEnumerator Purchase1(Product shopItem) {
        bool ok = true;
        var shopDialog = TransitionSystem.openDialog<ShopAgeInfoDialog>("Dialog/ShopAgeInfoDialog");
        shopDialog.SetText("16歳未満の方へ", OutGameDataContainer.Instance.GetTotalPurchase(), 5000);
        bool? onOk = null;
        shopDialog.SetEventHandle(new TransitionSystem.EventHandle[] { () => onOk = true, () => onOk = false });
        while(onOk == null) {
            yield return new WaitForSeconds(1);
        }
        if(onOk == ok) {
            StartCoroutine(StartPurchase(shopItem));
        } else {
            isPurchaseStarted = false;
        }
    }

    /// <summary>
    /// This matches Purchase1 but uses a limit of 20000.
    /// </summary>
    private IEnumerator Purchase2(Product shopItem) {
        bool ok = true;
        var shopDialog = TransitionSystem.openDialog<ShopAgeInfoDialog>("Dialog/ShopAgeInfoDialog");
        shopDialog.SetText("16～19歳の方へ", OutGameDataContainer.Instance.GetTotalPurchase(), 20000);
        bool? onOk = null;
        shopDialog.SetEventHandle(new TransitionSystem.EventHandle[] { () => onOk = true, () => onOk = false });
        while(onOk == null) {
            yield return new WaitForSeconds(1);
        }
        if(onOk == ok) {
            StartCoroutine(StartPurchase(shopItem));
        } else {
            isPurchaseStarted = false;
        }
    }

    private IEnumerator StartPurchase(Product shopItem) {
        // Waiting until no dialog is open lets the age information dialog's deferred close finish
        // before the processing dialog opens.
        while(TransitionSystem.GetDialogObject(false) != null) {
            yield return new WaitForSeconds(0.1f);
        }
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "購入処理中", false);
        // The result arrives through the IAP state subscriptions set up in Start, not here.
        IAPManager.Instance.OnPurchaseClicked(shopItem.definition.id);
    }
}
