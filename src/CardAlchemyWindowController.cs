/*
 * Fills the card alchemy window when it opens: every MasterCardAlchemyModel is fetched and handed
 * to the CardAlchemyDataController on the parent object through InitAlchemyList. The remaining
 * hooks only log or do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardAlchemyWindowController
	: WindowControllerAbstract
{
	public override void onWindowCreate ()
	{
		Debug.Log ("CardAlchemyWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("CardAlchemyWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		var userCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;

		var allMasterCardAlchemyList = MasterCardAlchemyModel.GetAllModel ();

		// The data controller has to sit on the parent object itself, because GetComponent does
		// not search children.
		var alchemyData = parent.GetComponent<CardAlchemyDataController> ();
		alchemyData.InitAlchemyList (allMasterCardAlchemyList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardAlchemyWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}

}
