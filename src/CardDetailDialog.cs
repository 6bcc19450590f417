/*
 * Keeps the given card model and shows its name; the stored model is not read again in this class.
 */
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class CardDetailDialog : Dialog {
    private CardModel cardModel;

    [SerializeField]
    private Text cardNameText;
    
    /// <summary>
    /// カードモデルのセット
    /// </summary>
    /// <param name="card"></param>
    public void SetCardModel(CardModel card) {
        this.cardModel = card;
        this.cardNameText.text = card.ModelData.Name;
    }
}
