/*
 * Sets the log's turn heading, either as a player's turn start in that player's colour or as any
 * text in white.
 */
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

public class LogUiTurn : MonoBehaviour
{
    [SerializeField]
    private Text turnTitleText;

    // Use this for initialization
    void Start ()
    {
	}

    public void SetText(GameEngine.ControllerType controllerType)
    {
        // Numbers players from one, so a controller value of 1 gives "2Pターン開始".
        turnTitleText.text = string.Format("{0}Pターン開始",((int)controllerType + 1));
        turnTitleText.color = SingletonMonoBehaviour<BattleLogUI>.Instance.GetControllerColor(controllerType);
    }

    public void SetText(string value)
    {
        turnTitleText.text = value;
        turnTitleText.color = Color.white;
    }
}
