/*
 * Fills one shop list entry: SetShopItem looks up the store product whose ID matches the shop
 * entry, shows its localized price or an unavailable label, and shows the stone counts.
 * SetAnimation plays the entry's animation after a delay, and a button press passes the matched
 * product to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.IAP;
using Revolve.Utility.uGui;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemController : MonoBehaviour
{
    private ShopModel shopModel;
    private Action<Product> itemEnter;

    [SerializeField]
    private Text Price;
    [SerializeField]
    private Text ShareNum;
    [SerializeField]
    private Text FreeNum;
    [SerializeField]
    private GameObject FreeArea;

    Product product;

    public void SetShopItem(ShopModel shop, Action<Product> callback)
    {
        this.shopModel = shop;
        this.itemEnter = callback;

        // The product is null when no store product has a matching ID; OnButtonEnter still passes
        // that null to the callback, where OnEnterShopItem handles it.
        product = IAPManager.Instance.GetProducts().Find(x => x.definition.storeSpecificId == shop.ModelData.purchaseId);
        if (product != null && product.availableToPurchase) {
            Price.text = "￥" + string.Format("{0:#,0}", product.metadata.localizedPrice);
        } else {
            Price.text = "購入不可";
        }
        ShareNum.text = shop.ModelData.StonePayment.ToString();
        FreeNum.text = shop.ModelData.StoneFree.ToString();
        // The free-stone area appears only when the entry grants free stones.
        FreeArea.SetActive(shop.ModelData.StoneFree != 0);
    }

    public void SetAnimation(float sec)
    {
        StartCoroutine(StartAnimation(sec));
    }

    IEnumerator StartAnimation(float sec)
    {
        yield return new WaitForSeconds(sec);
        // The Animation component on this object plays its default clip once the delay ends.
        this.GetComponent<Animation>().Play();
    }

    public void OnButtonEnter()
    {
        this.itemEnter(product);
    }
}
