/*
 * Section header of the user history list; sets its single Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserHistoryTitle : MonoBehaviour
{
    [SerializeField]
    private Text userHistoryTitle;
    
    public void SetUserHistoryTitle(string title)
    {
        this.userHistoryTitle.text = title;
    }
}
