/*
 * Plays one of two configured sound effects through the shared CRISoundPlayer when the required
 * Toggle changes, picking _onTrueSe or _onFalseSe by the new value.
 */
using UnityEngine;
using UnityEngine.UI;


using UniRx;
using UniRx.Triggers;
using Assets;

[RequireComponent(typeof(Toggle))]
public class OnTogglePlaySe : MonoBehaviour
{
    private Toggle _button;

    public Toggle button
    {
        get
        {
            return _button ? _button : _button = GetComponent<Toggle>();
        }
    }

    [SerializeField]
    private CRISoundPlayer.SeTypeEnum _onTrueSe;
    [SerializeField]
    private CRISoundPlayer.SeTypeEnum _onFalseSe;



    // Use this for initialization
    void Start()
    {
        // Skip(1) drops the current value the stream emits on subscription, so nothing plays at
        // Start; DistinctUntilChanged ignores a repeat of the same value.
        button.OnValueChangedAsObservable().Skip(1).DistinctUntilChanged().TakeUntilDestroy(gameObject).Subscribe(x => { Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(x ? _onTrueSe : _onFalseSe); });
    }


}
