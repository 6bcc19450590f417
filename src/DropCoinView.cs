/*
 * Shows the drop coin count: Start subscribes to ObjectController's property until destroy and
 * writes each value through TextFormat.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility.MonoBehaviour;
using UniRx;

[RequireComponent(typeof(Text))]
public class DropCoinView : MonoBehaviour
{
    private Text _text;

    public Text text
    {
        get
        {
            return _text ? _text : _text = GetComponent<Text>(); ;
        }
    }

    /// <summary>
    /// The value fills {0}, so "x{0}" with 12 shows "x12".
    /// </summary>
    public string TextFormat = "{0}";

    void Start ()
    {
        ObjectController.Instance.DropCoinReadOnlyReactiveProperty
        .TakeUntilDestroy(gameObject)
        .Subscribe(x =>
        {
            text.text = string.Format(TextFormat, x);
        });
    }

}
