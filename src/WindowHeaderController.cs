/*
 * On Start, puts Title into the header prefab and sets the header's callback to close the Window
 * component on this object, passing an empty string.
 */
using UnityEngine;

class WindowHeaderController : MonoBehaviour
{
    [SerializeField]
    private Assets.Revolve.Scripts.Utility.Prefab.PrefabLoader windowHeader;
    [SerializeField]
    private string Title = "タイトル";
    
    private void Start()
    {
        var header = windowHeader.GetScript<WindowHeaderManager>();
        var window = GetComponent<LANLEDOR.TransitionSystem.Window>();

        header.SetHeaderText(Title, ()=>
        {
            window.asyncCloseWindow(string.Empty);
        });
    }
}
