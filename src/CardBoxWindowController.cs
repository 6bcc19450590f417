/*
 * Fills the card box window on open. The CardBoxDataController on the parent first gets the master
 * card list, fetched with true as GetAllModel's first argument, and then the player's card list as
 * held in the OutGameDataContainer singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardBoxWindowController
	: WindowControllerAbstract
{
	public override void onWindowCreate ()
	{
		Debug.Log ("CardBoxWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("CardBoxWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		var userCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;

		var cardBoxData = parent.GetComponent<CardBoxDataController> ();
		// Unlike the card book window, this window calls no ModelListCopy before passing the user
		// card list.
		cardBoxData.SetAllCardMaster ( CardModel.GetAllModel(true, CardModel.SortOption.eNone ));
		cardBoxData.SetUserCardList (userCardList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardBoxWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}

}
