/*
 * On start, reads every row of the card table through DbCardModel and logs each card's id and name
 * to the console.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;

public class UserTest : MonoBehaviour {

  private DbCardModel card;

	void Start () {

    string sql = "select * from card;";
    card = new DbCardModel();
    List<CardModelData> card_list = card.GetCard(sql);
    foreach (var c in card_list) {
      Debug.Log(string.Format("cardId:{0} name:{1}", c.CardId, c.Name));
    }
	}
	
	void Update () {
	
	}
}
