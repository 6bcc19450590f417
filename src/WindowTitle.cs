/*
 * Sets the text of a window's title label.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowTitle : MonoBehaviour
{
    [SerializeField]
    private Text titleText;

    public void SetText(string text)
    {
        titleText.text = text;
    }
}
