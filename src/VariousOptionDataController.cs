/*
 * Attaches a battle menu to the settings window: OnEnable gives it two callbacks, the second of
 * which closes this window, and hides it; Start sets the header and shows the menu again.
 */
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Assets.Revolve.Scripts.Utility.Prefab;

public class VariousOptionDataController : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader windowHeader;

    [SerializeField]
    private BattleMenu battleMenu;

    public void OnEnable()
    {
        var window = this.gameObject.GetComponent<Window>();
        this.battleMenu.SetExtension(() =>
        {

        }, () => { window.asyncCloseWindow(); });

        // OnEnable runs before Start, so the menu stays hidden until Start reactivates it.
        this.battleMenu.gameObject.SetActive(false);
    }

    //============// 各ゲームスタート毎に行いたい設定 //============//
    public void Start()
    {
        //ヘッダー
        var ws = this.windowHeader.GetScript<WindowHeaderManager>();

        var window = this.gameObject.GetComponent<Window>();
        ws.SetHeaderText("各種設定", () =>
         {
             window.asyncCloseWindow();
         });

        if (this.battleMenu.gameObject != null)
        {
            this.battleMenu.gameObject.SetActive(true);
        }
    }
}
