/*
 * Drives a scrolling shop list. Awake installs callbacks on the serialized list component that
 * choose an entry name for each index and fill each entry. SetShopItemlList supplies the shop
 * models and the purchase callback, then asks the list to redraw. Both callbacks read this shared
 * model list and return early while it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.List;
using Revolve.DataContainer;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopListController : MonoBehaviour
{

    /** ショップリストスクロールビューコンポーネント */
    [SerializeField]
    private global::LANLEDOR.List.ListLight
        shopItemList;
    
    /**ショップ情報リスト*/
	private List<Revolve.Models.ShopModel> shopModelList;

    /** デリゲート */
    private Action<Product> itemEnter;

    // Use this for initialization
    void Awake()
    {
        // Indices below the model count map to item entries, and the index equal to the count maps
        // to one trailing web entry; with 3 models, indices 0 to 2 are items, 3 is the web entry
        // and 4 gets null.
        shopItemList.GetListItemName
            = index =>
            {
                if(null==this.shopModelList) return null;
                if(0 <= index && index < this.shopModelList.Count)
                {
                   return "Shop/ShopItem"; 
                }
                else if(index == this.shopModelList.Count)
                {
                    return "Shop/ShopWeb"; 
                }
                return null;
            };
        shopItemList.ListItemInitialize = (index, gameObject) =>
        {
        };

        shopItemList.ListItemInjection
            = (index, gameObject) =>
            {
                if(null==this.shopModelList) return;
                if(0 <= index && index < this.shopModelList.Count)
                {
                    // ショップアイテムコントローラーを取得
                    ShopItemController CC
                        = gameObject.GetComponent<ShopItemController>();
                    // ショップアイテムコントローラーにデータを送信
                    CC.SetShopItem(shopModelList[index], this.itemEnter);
                    CC.SetAnimation(0.0f);
                }
                else if(index == this.shopModelList.Count)
                {
                    ShopWebController W
                        = gameObject.GetComponent<ShopWebController>();
                    W.SetAnimation(0.0f);
                }
            };
    }

    /**
        リストをセットする
    */
    public void SetShopItemlList(List<Revolve.Models.ShopModel> shopList, Action<Product> callback)
    {
       this.shopModelList = shopList;
       this.itemEnter = callback;
       // Both fields are assigned before the redraw so the callbacks see the new list and
       // callback.
       this.shopItemList.ReDraw();    
    }
}
