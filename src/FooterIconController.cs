/*
 * Swaps a footer icon between its normal button and its highlighted object, depending on what
 * ts.overlapped(windowName, false) returns for the MainTransition system. ObserveEveryValueChanged
 * polls that result every frame and emits on the first frame and whenever the result changes, so
 * the two objects are switched only then.
 */
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;

public class FooterIconController : MonoBehaviour
{
    [SerializeField] private string windowName;                                 // 自分が指すウィンドウの名前
    [SerializeField] private GameObject Button;                                 // ボタン
    [SerializeField] private GameObject Active;                                     // アクティブ

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        TransitionSystem ts = TransitionSystem.getInstance("MainTransition");

        this.ObserveEveryValueChanged(_ => ts.overlapped(windowName, false)).Subscribe(
            (isSameWindow) =>
            {
                if (isSameWindow)
                {
                    // このコントローラーが指すウィンドウと今のウィンドウが同じの場合にオブジェクトを入れ替える
                    Button.SetActive(false);
                    Active.SetActive(true);
                }
                else
                {
                    Button.SetActive(true);
                    Active.SetActive(false);
                }
            });
    } //start
}
