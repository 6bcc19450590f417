/*
 * Fills the card book window on open. The player's card list from the OutGameDataContainer
 * singleton is copied and the full master card list is fetched unsorted. Both go to the
 * CardBookDataController on the parent in one SetCardList call. The other hooks only log.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardBookWindowController
	: WindowControllerAbstract
{
	public override void onWindowCreate ()
	{
		Debug.Log ("CardBookWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("CardBookWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		//変更に備えてコピー
		var userCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;
		userCardList = ModelsUtility.ModelListCopy<UserCardModel, Revolve.ModelData.UserCardModelData> (userCardList);

		//全部のやつ
		var allmasterCardList = CardModel.GetAllModel (false, CardModel.SortOption.eNone);
		
		// GetAllModel gets false as its first argument here, while the card box window passes
		// true.
		var cardBookData = parent.GetComponent<CardBookDataController> ();
		cardBookData.SetCardList (allmasterCardList, userCardList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardBookWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}

}
