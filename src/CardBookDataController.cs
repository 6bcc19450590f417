using System.Collections.Generic;
using Revolve.Models;
using UnityEngine;

/// <summary>
/// Passes the catalogue and owned cards on to the list controller; holds no state of its own.
/// </summary>
public class CardBookDataController : MonoBehaviour
{
    [SerializeField]
    private CardBookUserCardListController cardBookController;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetCardList(List<CardModel> cardList,List<UserCardModel> userCardList)
    {
        cardBookController.SetCardList(cardList);
        cardBookController.SetUserCardList(userCardList);
    }
}
