/*
 * Shows a battle rank's icon: SetRankModel stores the rank and starts a coroutine that loads the
 * sprite named by the rank number into the image.
 */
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
		StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.LoadRankImage(rankModel.ModelData.Rank.ToString(), sprite => rankIconImage.sprite = sprite));
	}	
}
