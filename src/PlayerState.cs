/*
 * Shows one player's panel: a name label, a hand-card count and an active or inactive look for
 * whose turn it is. Start subscribes to UIController streams, and each event reads the current
 * hand count and turn player from the shared Core.Data.Manager and then redraws the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Core.Data;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using Assets.Revolve.Scripts.Battle.View;

public class PlayerState : MonoBehaviour
{
    [SerializeField] Image baseImage = default;
    [SerializeField] Text playerText = default;
    [SerializeField] Text handCardText = default;
    [SerializeField] Image HandCardIcon = default;

    [SerializeField] string player = default;

    [SerializeField] Sprite ActiveSprite = default;
    [SerializeField] Sprite NonActiveSprite = default;

    /// <summary>
    /// Num marks the value as not yet resolved; if GetControllerType itself returns Num, the lookup
    /// runs again on the next access.
    /// </summary>
    GameEngine.ControllerType _player = GameEngine.ControllerType.Num;
    GameEngine.ControllerType Player
    {
        get
        {
            if(_player == GameEngine.ControllerType.Num)
            {
                _player = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(player);
            }
            return _player;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        var uiController = UIController.Instance;

        // This fires for every state event, including StartTurn, so a StartTurn event updates both
        // the hand count and the turn highlight.
        uiController.StateProcessAsObservable
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
                UpdateHandCard();
            }).AddTo(this);

        uiController.SetupCompleteAsObservable
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
                // The label is "you" when this panel's controller matches "Mine"; otherwise it is
                // the enum value plus one, e.g. value 1 gives "2P".
                playerText.text = Player == SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") ? "you" : $"{(int)Player + 1}P";
                UpdateHandCard();
                UpdatePlayerTurn();
            }).AddTo(this);

        uiController.StateProcessAsObservable
            .Where(x => x.Key == "StartTurn")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {

                UpdatePlayerTurn();
            }).AddTo(this);
    }

    void UpdateHandCard()
    {
        var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

        // The key is built from the enum name, so hand data must be stored under
        // "<ControllerType>/Hand".
        var handData = manager.GetObject($"{Player}/Hand");
        
        handCardText.text = handData.ObjectCount.ToString();
    }

    void UpdatePlayerTurn()
    {
        var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

        var turnPlayer = manager.GetValue("Game/TurnPlayer");

        var turnPlayerType = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(turnPlayer.ValueToString());
        // The active player gets a black label and full-opacity hand widgets; any other player
        // gets a blue label and hand widgets at half alpha.
        if (turnPlayerType == Player)
        {
            baseImage.sprite = ActiveSprite;
            playerText.color = new Color(0, 0, 0, 1);
            handCardText.color = new Color(1, 1, 1, 1);
            HandCardIcon.color = new Color(1, 1, 1, 1);
        }
        else
        {
            baseImage.sprite = NonActiveSprite;
            playerText.color = new Color(0, 0, 1, 1);
            handCardText.color = new Color(1, 1, 1, 0.5f);
            HandCardIcon.color = new Color(1, 1, 1, 0.5f);
        }
    }
}
