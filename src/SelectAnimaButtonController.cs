/*
 * Pairs one card view with two buttons. Setup passes the card data and optional key to the card
 * controller and enables only the attack button by flag. The push handlers forward that card's
 * controller to their callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 機能円ボタン設定用管理クラス
/// </summary>
public class SelectAnimaButtonController : MonoBehaviour
{
    [SerializeField] private BattleUiCardController _cardController;
    [SerializeField] private Button _AttackButton;
    [SerializeField] private Button _CardButton;
    public Action<CardController> CardPushAction;
    public Action<CardController> AttackPushAction;

    public void Setup(bool buttonActive, Core.Data.Object card, string key = null)
    {
        _cardController.Setup(card, key);
        _AttackButton.interactable = buttonActive;
    }

    public void CardPushButton()
    {
        // With no callback assigned, a push does nothing.
        if(CardPushAction != null)
        {
            CardPushAction(_cardController.Controller);
        }
    }

    public void AttackPushButton()
    {
        if(AttackPushAction != null)
        {
            AttackPushAction(_cardController.Controller);
        }
    }
}
