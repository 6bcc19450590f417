/*
 * Plays the configured sound effect through the shared CRISoundPlayer on each click of the
 * required Button, ending the click subscription when this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


using UniRx;
using UniRx.Triggers;
using Assets;

[RequireComponent(typeof(Button))]
public class OnButonPlaySe : MonoBehaviour
{
    private Button _button;

    public Button button
    {
        get
        {
            return _button ? _button : _button = GetComponent<Button>();
        }
    }

    [SerializeField]
    private Assets.CRISoundPlayer.SeTypeEnum _seTypeEnum;

    void Start()
    {
        button.OnClickAsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => { Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(_seTypeEnum); });
    }

}
