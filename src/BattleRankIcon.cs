using UnityEngine;
using UnityEngine.UI;

using Revolve.Models;

public class BattleRankIcon : MonoBehaviour
{

	[SerializeField]
	private	Image	rankIconImage = null;

	private	MasterBattleRankModel	rankModel	= null;

	public void SetRankModel(MasterBattleRankModel	rank)
	{
		rankModel 				= rank;
		rankIconImage.sprite 	= rankModel.GetIcon();
	}	
}
