/*
 * Grants a reward named by a string id to the player data held in the OutGameDataContainer
 * singleton. GetItemCategory maps the id to a category, and RecieveItem uses that category to
 * choose which counter, dictionary or list to update. Only the four currency categories then call
 * ChangeUserModel.
 */
namespace Revolve.Utility
{
	using System;
	
	using UnityEngine;
	
	using Revolve.Models;
	using Revolve.DataContainer;
	
	using Revolve.Utility.MonoBehaviour;

	public class ReceiveManager
	{
		/// <summary>
		/// unknown is declared first, so it is the enum's default value as well as the result for
		/// any unmatched id.
		/// </summary>
		public enum ItemCategories
		{
			unknown,
			gold,
			ether,
			card,
			item,
			medal,
			gem_payment,
			gem_free,
			
			partner,	//夢幻機械
			costume,	//夢幻機械の衣装
			scenario,	//ボーナス・機械に起因する要素ではない要素の解放
			title,	//称号
		}
		/// <summary>
		/// The four currencies need an exact match, and the other categories are tested as prefixes
		/// in the order shown, so the first matching prefix wins. For example, "itemcard" becomes
		/// item because "card" is not at index 0, and "gold_1" becomes unknown. An empty id gives
		/// unknown, while a null id fails the equality checks and then throws at the first IndexOf
		/// call.
		/// </summary>
		public static ItemCategories GetItemCategory(string id){
			if(id == "gold"){
				return ItemCategories.gold;
			} else if(id == "ether"){
				return ItemCategories.ether;
			} else if(id == "gem_payment"){
				return ItemCategories.gem_payment;
			} else if(id =="gem_free"){
				return ItemCategories.gem_free;
			} else if(id.IndexOf("medal")==0){
				return ItemCategories.medal;
			} else if(id.IndexOf("card")==0){
				return ItemCategories.card;
			} else if(id.IndexOf("partner")==0){
				return ItemCategories.partner;
			} else if(id.IndexOf("costume")==0){
				return ItemCategories.costume;
			} else if(id.IndexOf("scenario")==0){
				return ItemCategories.scenario;
			} else if(id.IndexOf("item")==0){
				return ItemCategories.item;
			} else if(id.IndexOf("title")==0){
				return ItemCategories.title;
			}
			return ItemCategories.unknown;
		}
		
		public static void RecieveItem(string receiveId,int amount=1){//入手したコンテンツの情報から入手メソッドを判断して、入手メソッドを呼び出して、入手する関数。
			ItemCategories itemCategory=ReceiveManager.GetItemCategory(receiveId);
			switch(itemCategory){
			case ItemCategories.gold:
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Gold += amount;
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
				break;
			case ItemCategories.ether:
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.CraftPoint += amount;
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
				break;
			case ItemCategories.gem_free:
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StoneFree += amount;
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
				break;
			case ItemCategories.gem_payment:
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.StonePayment += amount;
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
				break;
			case ItemCategories.medal:
				// Medals go to whichever partner the container reports as current, not to a
				// partner named in the id.
				UserPartnerModel usrPartnerModel=SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentUserPartnerModel();
				usrPartnerModel.AddMedal(amount);
				break;
			case ItemCategories.card:
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.AddCard(receiveId,amount);
				break;
			case ItemCategories.title:
				// The whole id is stored, and amount is ignored.
				SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserTitleIdList.Add(receiveId);
				break;
			case ItemCategories.partner:
				// A partner is created with default data only on its first grant; later grants and
				// amount change nothing.
				if(!SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserPartners.ContainsKey(receiveId)){
					UserPartnerModel userPartner = UserPartnerModel.CreateDefaultData(receiveId);
					SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserPartners.Add(receiveId,userPartner);
				}
				break;
			case ItemCategories.costume:
				// Counted per id: an existing entry grows by amount, and a new entry starts at
				// amount.
				if(SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCostumeItems.ContainsKey(receiveId)){
					SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCostumeItems[receiveId]+=amount;
				}else{
					SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCostumeItems.Add(receiveId,amount);
				}
				break;
			case ItemCategories.item:
				if(SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserItems.ContainsKey(receiveId)){
					SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserItems[receiveId]+=amount;
				}else{
					SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserItems.Add(receiveId,amount);
				}
				break;
			// Scenario ids, like unknown ones, change no data here.
			case ItemCategories.scenario:
				break;
			}

		}
	}
}
