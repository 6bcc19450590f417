/*
 * Fills one battle-log row for a skill from a LogUiSkillConf: indent, optional icon, player image,
 * background, label, card image, name and effect text. Colours and sprites come from the
 * BattleLogUI singleton.
 */
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

public class LogUiSkill : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Image cardPlayerImage;

    [SerializeField]
    private Image cardDetailBgImage;

    [SerializeField]
    private Image cardDetailIconImage;

    [SerializeField]
    private Text cardDetailNameText;

    [SerializeField]
    private Text cardDetailEffectText;

    [SerializeField]
    private Text bgPlayerText;

    [SerializeField]
    private RectTransform _logBaseRectTransform;

    public struct LogUiSkillConf
    {
        public Sprite IconSprite;
        public GameEngine.ControllerType ControllerType;
        public Sprite CardImageSprite;
        public string CardNameText;
        public string EffectText;
        public bool IsIndent;
    }

    public void Setup(LogUiSkillConf cardConf)
    {
        // Indented rows shift 30 units to the right and other rows go back to x 0.
        _logBaseRectTransform.anchoredPosition = cardConf.IsIndent ? new Vector2(30, 0) : new Vector2(0, 0);


        // A non-null sprite is assigned without changing whether the icon object is active.
        if (cardConf.IconSprite != null)
        {
            iconImage.sprite = cardConf.IconSprite;
        }
        else
        {
            iconImage.gameObject.SetActive(false);
        }

        SetPlayer(cardConf.ControllerType);

        // The card image is set as given, including null, without hiding anything.
        cardDetailIconImage.sprite = cardConf.CardImageSprite;
        cardDetailNameText.text = cardConf.CardNameText;
        cardDetailEffectText.text = cardConf.EffectText;
    }

    private void SetPlayer(GameEngine.ControllerType controllerType)
    {
        cardPlayerImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.GetCardPlayerImageSprite(controllerType);
        cardDetailBgImage.sprite = SingletonMonoBehaviour<BattleLogUI>.Instance.GetCardDetailBg(controllerType);
        // Label is the enum's integer value plus one, so 0 shows "1P".
        bgPlayerText.text = string.Format("{0}P", ((int)controllerType + 1));
        bgPlayerText.color = SingletonMonoBehaviour<BattleLogUI>.Instance.GetControllerColor(controllerType);
    }

}
