/*
 * On start, sets the header text from a prefab-loaded header script, with a back action that
 * force-replaces this window with the window named MypageTopWindow.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using UnityEngine;
using UnityEngine.Events;
using LANLEDOR.TransitionSystem;
using Window = LANLEDOR.TransitionSystem.Window;

public class CardMenuDataController : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader windowHeader;

    void Start()
    {
        var headerWindowScript = windowHeader.GetScript<WindowHeaderManager>();
	    var window = gameObject.GetComponent<Window>();
        headerWindowScript.SetHeaderText("カード", delegate { window.asyncForceReplaceWindow("MypageTopWindow"); });
    }
}
