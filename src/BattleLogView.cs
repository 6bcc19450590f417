/*
 * Fills one attack-log panel. It sets the title and body text, then a side icon and "nP" label for
 * the player who acted, and a title icon marking Anima or Gimmick. Each icon is changed only if
 * its Image is assigned. Enum values without a case leave that icon as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility;
using Assets.Revolve.Scripts.Battle.View;

//表示に関する管理
//バトル画面の攻撃ログ用
public class BattleLogView : MonoBehaviour
{
    [SerializeField]
    private Sprite PlayerIcon;  //プレイヤー
    [SerializeField]
    private Sprite EnemyIcon;   //エネミー
    [SerializeField]
    private Sprite GimmickIcon; //ギミック
    [SerializeField]
    private Sprite AnimaIcon;
    public Text TitleText;      //タイトル表示テキスト
    public Text TextView;       //ログ表示テキスト
    public Image Icon;          //アイコン画像
    public Image TitleIcon;     //タイトルアイコン画像
    public Text PlayerText;     //プレイヤー情報テキスト

    //ログ表示
    public void Show(string title, string text, BattleIconEnum icon, BattleTitleIconEnum titleIcon)
    {
        this.TitleText.text = title;
        this.TextView.text = text;

        // When Icon is unassigned, PlayerText is not touched either.
        if (this.Icon != null)
        {
            switch (icon)
            {
                case BattleIconEnum.Player:
                    this.Icon.sprite = PlayerIcon;
                    // The label is the controller type of "Mine" as an integer plus one, so 0
                    // shows "1P".
                    this.PlayerText.text = $"{(int) GameEngine.Instance.GetControllerType("Mine") + 1}P";
                    this.Icon.enabled = true;
                    this.PlayerText.enabled = true;
                    break;
                case BattleIconEnum.Enemy:
                    this.Icon.sprite = EnemyIcon;
                    // Same label for the opposing side, read from the "Op" controller type.
                    this.PlayerText.text = $"{(int) GameEngine.Instance.GetControllerType("Op") + 1}P";
                    this.Icon.enabled = true;
                    this.PlayerText.enabled = true;
                    break;
                case BattleIconEnum.None:
                    this.Icon.sprite = null;
                    // None hides both the icon and the player label.
                    this.Icon.enabled = false;
                    this.PlayerText.enabled = false;
                    break;
            }
        }

        if (this.TitleIcon != null)
        {
            // Anima and Gimmick swap the sprite and show the title icon.
            switch (titleIcon)
            {
                case BattleTitleIconEnum.Anima:
                    this.TitleIcon.sprite = AnimaIcon;
                    this.TitleIcon.enabled = true;
                    break;
                case BattleTitleIconEnum.Gimmick:
                    this.TitleIcon.sprite = GimmickIcon;
                    this.TitleIcon.enabled = true;
                    break;
                case BattleTitleIconEnum.None:
                    this.TitleIcon.sprite = null;
                    // None clears the title sprite and hides the icon.
                    this.TitleIcon.enabled = false;
                    break;
            }
        }
    }

    //アイコンの種類
    public enum BattleIconEnum
    {
        None,
        Player,
        Enemy
    }

    /// <summary>
    /// Chooses which title icon Show displays.
    /// </summary>
    public enum BattleTitleIconEnum
    {
        None,
        Anima,
        Gimmick
    }
}
