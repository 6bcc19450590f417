/*
 * One row of the user history list, showing a label and its value in two Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserHistoryData : MonoBehaviour {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text valueText;

    public void SetData(string title, string value)
    {
        this.titleText.text = title;
        this.valueText.text = value;
    }
}
