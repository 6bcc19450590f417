/*
 * Fills one log item's text and speaker name from a backlog entry passed to OnInitData.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

public class MessageLogItem : MonoBehaviour
{
    public UguiNovelText text;
    public Text characterName;
    public bool isMultiTextInPage;

    private AdvBacklog data;
    public AdvBacklog Data
    {
        get { return data; }
    }
    void OnInitData(AdvBacklog data)
    {
        this.data = data;

        // Only this path resizes the text and the item to fit the new text.
        if (isMultiTextInPage)
        {
            var oldHeight = this.text.rectTransform.rect.height;
            text.text = data.Text;
            var height = this.text.preferredHeight;
            (text.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            var thisHeight = (transform as RectTransform).rect.height;
            float rate = this.text.transform.lossyScale.y / transform.lossyScale.y;
            // The item grows by the text's height change, converted to its own scale: text going
            // from 40 to 100 at equal lossy scales adds 60.
            thisHeight += (height - oldHeight) * rate; 

            (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, thisHeight);
        }
        else
        {
            text.text = data.Text;
        }
        characterName.text = data.MainCharacterNameText;
    }
}
