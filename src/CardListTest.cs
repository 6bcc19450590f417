/*
 * Test component holding a card icon list controller reference; its Start and Update do nothing.
 */
using UnityEngine;
using Revolve.Models;

public class CardListTest : MonoBehaviour {

  [SerializeField]
  private CardIconListControlller cardListController;

	void Start () {
	}
	
	void Update () {
	
	}
}
