using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトル付きダイアログ
/// </summary>
public class TitleDialog : Dialog
{
    [SerializeField]
    private Text titleText;

    /// <summary>
    /// タイトルテキストを取得
    /// </summary>
    /// <returns></returns>
    public Text GetTitleText()
    {
        // Lets callers set the title text directly.
        return titleText;
    }
}
