/*
 * Shows a labeled before-and-after pair by writing the three given strings unchanged into their
 * text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeValueBar : MonoBehaviour
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text prevText;

    [SerializeField]
    private Text nowText;

    public void SetValue(string title, string prev, string now)
    {
        this.titleText.text = title;
        this.prevText.text = prev;
        this.nowText.text = now;
    }
}
