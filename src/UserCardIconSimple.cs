/*
 * Simple card icon that keeps the owned-card model it shows and draws that card's master through
 * the base SetCard.
 */
using Revolve.Models;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class UserCardIconSimple : CardIconSimple {
	protected UserCardModel userCard;

	public UserCardModel UserCard {
		get
		{
			return this.userCard;
		}
	}

	public virtual void SetUserCardModel( UserCardModel userCard, int type = 0 )
	{
		// モデルをセット
		this.userCard = userCard;
		this.SetCard( userCard.GetMaster(), type );
	}
}
