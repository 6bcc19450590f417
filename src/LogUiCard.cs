/*
 * Fills one battle-log row for a card from a LogUiCardConf. Setup shows or hides each part
 * according to the values in the conf. SetPlayer picks the player image, label, colour and
 * background from the BattleLogUI singleton, which must exist before Setup is called.
 */
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

public class LogUiCard : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Image cardPlayerImage;

    [SerializeField]
    private Image cardDetailBgImage;

    [SerializeField]
    private Image cardDetailIconBgImage;

    [SerializeField]
    private Image cardDetailIconImage;

    [SerializeField]
    private Text cardDetailNameText;

    [SerializeField]
    private Text cardDetailLifeText;

    [SerializeField]
    private Image cardDetailLifeImage;

    [SerializeField]
    private Image cardDetailApplayImage;

    [SerializeField]
    private Text carDetailApplayText;

    [SerializeField]
    private Image vsIconImage;

    [SerializeField]
    private Text bgPlayerText;

    [SerializeField]
    private RectTransform _logBaseRectTransform;

    /// <summary>
    /// All values for one card row: NowValue below zero hides the life part, ApplayValue zero hides
    /// the applied-value part, and IsBreak swaps in the break background.
    /// </summary>
    public struct LogUiCardConf
    {
        public Sprite IconSprite;
        public GameEngine.ControllerType ControllerType;
        public Sprite CardImageSprite;
        public string CardNameText;
        public int NowValue;
        public int ApplayValue;
        public bool IsVs;
        public bool IsBreak;
        public bool IsIndent;
    }

    public void Setup(LogUiCardConf cardConf)
    {
        // Indented rows shift 30 units to the right, and every other row is put back at x 0, since
        // a reused row may carry an old offset.
        _logBaseRectTransform.anchoredPosition = cardConf.IsIndent ? new Vector2(30, 0) : new Vector2(0, 0);


        if (cardConf.IconSprite != null)
        {
            iconImage.sprite = cardConf.IconSprite;
            iconImage.gameObject.SetActive(true);
        }
        else
        {
            iconImage.gameObject.SetActive(false);
        }

        SetPlayer(cardConf.ControllerType, cardConf.IsBreak);
        // With no card sprite, both the icon and its backing are hidden together.
        if (cardConf.CardImageSprite == null)
        {
            cardDetailIconBgImage.gameObject.SetActive(false);
            cardDetailIconImage.gameObject.SetActive(false);
        }
        else
        {
            cardDetailIconImage.sprite = cardConf.CardImageSprite;
            cardDetailIconBgImage.gameObject.SetActive(true);
            cardDetailIconImage.gameObject.SetActive(true);
        }

        cardDetailNameText.text = cardConf.CardNameText;
        // Negative values mean there is no life to show, while zero is still shown.
        if (cardConf.NowValue < 0)
        {
            cardDetailLifeText.gameObject.SetActive(false);
            cardDetailLifeImage.gameObject.SetActive(false);
        }
        else
        {
            cardDetailLifeText.text = cardConf.NowValue.ToString();
            cardDetailLifeText.gameObject.SetActive(true);
            cardDetailLifeImage.gameObject.SetActive(true);
        }

        // The sign chooses the icon: positive shows the heal sprite, negative the damage sprite,
        // and the number keeps its sign, for example -300.
        if (cardConf.ApplayValue == 0)
        {
            carDetailApplayText.gameObject.SetActive(false);
            cardDetailApplayImage.gameObject.SetActive(false);
        }
        else
        {
            carDetailApplayText.text = cardConf.ApplayValue.ToString();
            carDetailApplayText.gameObject.SetActive(true);
            cardDetailApplayImage.gameObject.SetActive(true);
            if (cardConf.ApplayValue > 0)
            {
                cardDetailApplayImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.CardHealSprite;
            }
            else
            {
                cardDetailApplayImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.CardDamageSprite;
            }
        }
        vsIconImage.gameObject.SetActive(cardConf.IsVs);
    }

    private void SetPlayer(GameEngine.ControllerType controllerType, bool isbreak)
    {
        cardPlayerImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.GetCardPlayerImageSprite(controllerType);
        // Uses the enum's integer value plus one as the label, so a value of 0 gives "1P" and 1
        // gives "2P".
        bgPlayerText.text = string.Format("{0}P", ((int)controllerType + 1));
        bgPlayerText.color = SingletonMonoBehaviour<BattleLogUI>.Instance.GetControllerColor(controllerType);
        // The break background takes the place of the player's normal card background.
        if (isbreak)
        {
            cardDetailBgImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.CardDetailBreakBg;
        }
        else
        {
            cardDetailBgImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.GetCardDetailBg(controllerType);
        }
    }

}
