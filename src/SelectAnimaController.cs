/*
 * Drives a panel for choosing what a card attacks. The panel starts hidden and closes on any play
 * process, on "Turn" or "TurnEnd" states, and after an attack is sent. While it is enabled, the
 * enemy button sends an "Attack" command with only a From key taken from Key. Per-Anima buttons
 * built by SelectAnimaButtons call Attack, which adds a To key, or Card, which opens a preview.
 * Setup stores Key, fills the card view and decides whether the direct attack is allowed; when
 * asked, it also rebuilds the Anima buttons for the given player.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Revolve.Scripts.Battle.View;
using UniRx;
using UniRx.Triggers;
using Revolve.Utility.MonoBehaviour;
using Core.Command.Communication;

public class SelectAnimaController : UnityEngine.MonoBehaviour
{
    [SerializeField]
    private BattleUiCardController _card;
    [SerializeField]
    private SelectAnimaButtons _selectAnimaButton;
    [SerializeField]
    private Button _enemyButton;

    [SerializeField]
    private Button _cancelButton;

    private string Key;

    /// <summary>
    /// The click subscription is made on each enable and disposed on disable, so re-enabling the
    /// panel never stacks a second handler.
    /// </summary>
    private IDisposable buttonDisposable;

    void Start()
    {

        gameObject.SetActive(false);

        var ui = UIController.Instance;
        // AddTo(this) also ends the subscription when this component is destroyed.
        ui.PlayProcessAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);
        ui.StateProcessAsObservable.Where(x => x.Key == "Turn" || x.Key == "TurnEnd").TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);
    }

    void OnEnable()
    {
        buttonDisposable = _enemyButton.OnClickAsObservable().Subscribe(_ =>
        {
            var Command = new JSONCommunicateObject();
            Command.SetName("Attack");
            Command.SetValue("From", Key);
            UIController.Instance.Communicator.Send(Command.ConvertToJson());
            Close();
        });
    }

    void OnDisable()
    {
        if (buttonDisposable != null)
        {
            buttonDisposable.Dispose();
            buttonDisposable = null;
        }
    }

    public void CloseButton()
    {
        Close();
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    private void Setup(bool showAnima, string key, string player)
    {
        // The enemy button stays hidden unless showAnima is set, while cancel is always shown.
        _enemyButton.gameObject.SetActive(false);
        _cancelButton.gameObject.SetActive(true);

        gameObject.SetActive(true);
        _card.Setup(Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key), key);
        Key = key;
        var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);
        // Remaining attack count; at zero or below, both the direct attack and the Anima buttons
        // are disabled.
        var Count = card.GetValue("CurAtkCount").ValueToInteger();
        bool IsAttackable = false;

        // Reads the Anima node of the controller type returned for "Op".
        var linkEnemy = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString() + "/Anima");
        var Keys = new List<Core.Data.Object>();
        var cards = linkEnemy.GetObjectKeys();
        for (int i = cards.Length - 1; i >= 0; --i)
        {
            string cardKey = cards[i];
            var Obj1 = linkEnemy.GetObject(cardKey);
            Keys.Add(Obj1);
        }

        // Stays 0 when that node is empty, so any Reach of 1 or more exceeds it.
        int MaxAttackPri = 0;

        if (Keys.Count > 0)
        {
            MaxAttackPri = Keys.Max(x => x.GetValue("AttackPriority").ValueToInteger());
        }

        var AttackPri = card.GetValue("Reach").ValueToInteger();
        // Because && binds before ||, this reads as (Reach >= 1 and Reach > highest
        // AttackPriority) or no enemy Anima; for example, Reach 2 against a maximum of 1 is true,
        // while Reach 1 against 1 is false.
        if (AttackPri >= 0 && AttackPri >= 1 && MaxAttackPri < AttackPri || linkEnemy.ObjectCount == 0)
        {
            IsAttackable = true;
        }
        else
        {
            IsAttackable = false;
        }

        if (Count <= 0)
        {
            IsAttackable = false;
        }

        _selectAnimaButton.Removes();

        if(showAnima)
        {
            _enemyButton.gameObject.SetActive(true);
            _selectAnimaButton.AttackPushAction = Attack;
            _selectAnimaButton.CardPushAction = Card;
            // Count > 0 enables the buttons, and each button additionally needs the top priority
            // in SelectAnimaButtons.
            _selectAnimaButton.UpdateButtons(Count > 0, player);
        }

        _enemyButton.interactable = IsAttackable;
    }

    /// <summary>
    /// The target is the pushed button's key; the attacker is the card stored by Setup.
    /// </summary>
    private void Attack(CardController obj)
    {
        var Command = new JSONCommunicateObject();
        Command.SetName("Attack");
        Command.SetValue("From", Key);
        Command.SetValue("To", obj.Key);
        UIController.Instance.Communicator.Send(Command.ConvertToJson());
        Close();
    }

    private void Card(CardController obj)
    {
        UIController.Instance.CardPreview(obj.Key);
    }

    /// <summary>
    /// Sends a "Continue" command carrying the chosen card's key, then closes the panel.
    /// </summary>
    private void SelectAnima(CardController obj)
    {
        var Command = new JSONCommunicateObject();
        Command.SetName("Continue");
        Command.SetValue("Select", obj.Key);
        UIController.Instance.Communicator.Send(Command.ConvertToJson());
        Close();
    }

    /// <summary>
    /// Previews the card this panel was set up with.
    /// </summary>
    public void ShowPreview()
    {
        UIController.Instance.CardPreview(Key);
    }
}
