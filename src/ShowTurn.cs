/*
 * Keeps the battle turn display current. The turn number and turn-player label are refreshed
 * whenever a StartTurn state arrives or setup completes. The text and button colors follow
 * turnButton.interactable. All subscriptions end when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class ShowTurn : MonoBehaviour
{
    [SerializeField]
    private Text TurnText;
    [SerializeField]
    private Text TurnEndText;
    [SerializeField]
    private Text playerText;
    [SerializeField]
    private Button turnButton;
    [SerializeField]
    private Color playerTurnColor;
    [SerializeField]
    private Color opTurnColor;
    [SerializeField]
    private Color playerTurnEndColor;
    [SerializeField]
    private Color opTurnEndColor;
    [SerializeField]
    private Image buttonImage;
    void Start()
    {
        var uiController = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
        uiController.StateProcessAsObservable
            .Where(x => x.Key == "StartTurn")
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => UpdateTurn())
            .AddTo(this);

        uiController.SetupCompleteAsObservable
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => UpdateTurn())
            .AddTo(this);

        // This is polled every frame, but DistinctUntilChanged passes on only changes, so the
        // colors are set once for the first value and once per switch after that.
        this.UpdateAsObservable()
            .Select(_ => turnButton.interactable)
            .DistinctUntilChanged()
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
                {
                    if (x)
                    {
                        TurnText.color = playerTurnColor;
                        TurnEndText.color = playerTurnEndColor;
                        buttonImage.color = Color.white;
                    }
                    else
                    {
                        TurnText.color = opTurnColor;
                        TurnEndText.color = opTurnEndColor;
                        // A clear button image hides the button art whenever the button is not
                        // interactable.
                        buttonImage.color = Color.clear;
                    }
                });
    }

    public void UpdateTurn()
    {
        var managerInstance = Core.Utility.Singleton<Core.Data.Manager>.Instance;

        var value = managerInstance.GetValue("Game/TurnCount");
        TurnText.text = value.ValueToString();

        var value2 = managerInstance.GetValue("Game/TurnPlayer");
        var controllerType = (int)GameEngine.Instance.GetControllerType(value2.ValueToString());
        // The label is the controller type's enum value plus one, so value 0 shows "1P" and value
        // 1 shows "2P".
        playerText.text = string.Format("{0}P", controllerType + 1);
    }
}
