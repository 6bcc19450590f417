/*
 * Shows how many turns are left before the battle's turn limit and refreshes that count on setup
 * completion and on every state event. A LimitTurn of zero means there is no limit, so the plate
 * sprite changes, both texts are hidden and the component removes itself.
 */
using Assets.Revolve.Scripts.Battle.View;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LimitTurnView : MonoBehaviour
{
    private Image _plateImage;
    public Image plateImage
    {
        get
        {
            // Looks up the Image on first use and caches it in the field.
            return this._plateImage ? this._plateImage : (this._plateImage = this.GetComponent<Image>());
        }
    }
    [SerializeField]
    private Sprite turnNoCountPlate;
    [SerializeField]
    private Text turnCounText;
    [SerializeField]
    private Text turnCounTitleText;

    void Start()
    {
        UIController.Instance.SetupCompleteAsObservable
            .Take(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateTurnConut();
            });

        UIController.Instance.StateProcessAsObservable
           .TakeUntilDisable(this)
           .Subscribe(_ =>
           {
               UpdateTurnConut();
           });
    }

    /// <summary>
    /// ターン表記の更新
    /// </summary>
    private void UpdateTurnConut()
    {
        var gameData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game");
        var nowTurn = gameData.GetValue("TurnCount").ValueToInteger();
        if (GameEngine.Instance.BattleData.LimitTurn != 0)
        {
            // Uses the absolute limit, so a negative LimitTurn still counts down, for example
            // limit 10 at turn 3 shows 7.
            var limit = Mathf.Abs(GameEngine.Instance.BattleData.LimitTurn) - nowTurn;
            // Once the turn count passes the limit, the shown count stays at 0 instead of going
            // negative.
            if (limit < 0) limit = 0;
            turnCounText.text = limit.ToString();
        }
        else
        {
            plateImage.sprite = turnNoCountPlate;
            turnCounText.gameObject.SetActive(false);
            turnCounTitleText.gameObject.SetActive(false);
            Destroy(this);
        }
    }
}
