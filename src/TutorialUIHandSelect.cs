/*
 * Drives the tutorial step where the player must tap one particular hand card. On a "HandSelect"
 * event from BattleTutorial it shows this overlay, lifts the matching card from the hand onto
 * selectHandElement and waits for a tap effect and a click on that card. The click replays the tap
 * on the card, returns it to its place, calls SendContinue and hides the overlay a second later.
 * The overlay starts hidden because Start calls Close after subscribing.
 */
using System.Linq;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TutorialUIHandSelect : MonoBehaviour {
    private Image _bgImage;
    /// <summary>
    /// Lazily caches the required Image; Unity's bool check also re-fetches it if the cached
    /// component was destroyed.
    /// </summary>
    private Image bgImage {
        get {
            if (_bgImage)
            {
                return _bgImage;
            }
            else
            {
                return _bgImage = GetComponent<Image>();
            }
        }
    }

    [SerializeField]
    private FieldHandsController mineFieldHandsController;
    [SerializeField]
    private Transform selectHandElement;

    /// <summary>
    /// SelectStart runs 0.1 seconds after the event; Start still subscribes before Close
    /// deactivates the object, and the subscription ends only on destroy.
    /// </summary>
    private void Start() {
        // 手札選択
        BattleTutorial.Instance.ProcessAsObservable.Where(x => x.Key == "HandSelect").Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Delay(System.TimeSpan.FromSeconds(0.1f))
            .Subscribe(x =>
        {
            SelectStart(x.GetValue("CardId"));
        });
        Close();
    }

    private void Close(){
        // 選択終了
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Matches by comparing each hand card's Id, as a string, with key and skips slots whose Card
    /// is null; with no match the overlay stays active with raycasts on and nothing else happens.
    /// </summary>
    public void SelectStart(string key) {
        gameObject.SetActive(true);
        bgImage.raycastTarget = true;

        UIHandCardController selectCard =
            mineFieldHandsController
                .CardListAsReactiveCollection
                .FirstOrDefault(x => {
                    if(x.Card == null) {
                        return false;
                    }
                    return
                        x.Card.GetValue("Id").ValueToString() == key;
                });
        if (selectCard == null)  {
            // カードが存在しない場合は無視
            return;
        }

        // The click handler restores this parent and anchored position; z is forced to 0 both
        // while the card is lifted and after it is restored.
        Transform backUpPealent = selectCard.transform.parent;
        RectTransform rt = selectCard.GetComponent<RectTransform>();
        Vector3 localPosition = rt.anchoredPosition3D;
        selectCard.transform.SetParent(selectHandElement, true);
        localPosition.z = 0;
        rt.anchoredPosition3D = localPosition;

        // The click subscription is made only once GetTapEffect hands back the tap object; Take(1)
        // limits it to one click and AddTo(this) ties it to this component.
        StartCoroutine(BattleTutorial.Instance.GetTapEffect(selectCard.transform.position,
        (tapObject) => {
                selectCard.buttonComponent.OnClickAsObservable().TakeUntilDestroy(selectCard).Take(1).Subscribe(_ =>
            {
                selectCard.EmulateTap();
                tapObject.KickTrigger(1);
                selectCard.transform.SetParent(backUpPealent, true);
                rt.anchoredPosition3D = localPosition;
                bgImage.raycastTarget = false;
                // Invoke looks Close up by name, so renaming that method stops the delayed hide
                // without any compile error.
                Invoke("Close",1f);
                BattleTutorial.Instance.TapGuardObject.SetActive(true);
                BattleTutorial.Instance.SendContinue();
                mineFieldHandsController.SetCardIds();
            }).AddTo(this);
        }));
    }
}
