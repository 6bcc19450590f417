/*
 * Toggles the log object, reading activeInHierarchy, so an object hidden only by an inactive
 * parent is set active.
 */
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LogHideButton : MonoBehaviour
{
    [SerializeField]
    private GameObject LogObject;

    public void ChangeLog()
    {
        LogObject.SetActive(!LogObject.activeInHierarchy);
    }
}
