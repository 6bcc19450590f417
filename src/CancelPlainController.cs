/*
 * Turns a click on this object's own collider into a one-shot cancel signal. A caller activates
 * the object through CancelClickAsObservable. While enabled, each mouse-down is raycast from the
 * main camera, and a hit on this transform calls SendCancel, which emits once, completes the
 * stream and hides the object again.
 */
using UnityEngine;
using System;
using UniRx;
using Revolve.Utility.MonoBehaviour;
using Revolve.Scripts.Battle;
using UnityEngine.EventSystems;

public class CancelPlainController : UnityEngine.MonoBehaviour
{
    [SerializeField]
    private Camera mainCamera;

    private Subject<Unit> cancelClickSubject;

    private bool _checkUi;

    public System.IObservable<Unit> CancelClickAsObservable(bool uiCheck = true)
    {
        // Only an inactive object gets a new subject, so repeated calls while active share one
        // stream but still overwrite the UI-check flag.
        if (!gameObject.activeInHierarchy) {
            if (cancelClickSubject != null) {
                cancelClickSubject.Dispose ();
				cancelClickSubject = null;

            }

            cancelClickSubject = new Subject<Unit>();
            gameObject.SetActive(true);
        }

        _checkUi = uiCheck;

        return cancelClickSubject.AsObservable();
    }

    void Start()
    {
        // Starts hidden, so no clicks are watched until a caller asks for them.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // With _checkUi set, clicks over UI for pointer id 0 are dropped.
        BattleMouseInput.Instance.MouseButtonDownAsObservable
            .Where(_ => !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0) || !_checkUi)
            .Select(_ => UnityEngine.Input.mousePosition)
            .Select(x =>
            {
                var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hGui;
                return Physics.Raycast(ray, out hGui) ?
                            new { State = true, Hit = hGui } :
                            new { State = false, Hit = hGui };

            })
            .TakeUntilDisable(this)
            .Subscribe(x =>
                {
                    if (x.State)
                    {
                        if(x.Hit.transform == transform) {
                            SendCancel ();
                        }
                    }
                });
    }

    public void SendCancel() {
        if (cancelClickSubject != null) {
            cancelClickSubject.OnNext (Unit.Default);
            cancelClickSubject.OnCompleted ();
            cancelClickSubject.Dispose ();
			cancelClickSubject = null;
            gameObject.SetActive (false);
        }

        // The info view closes on every call, even when no subject is pending.
        BattleInfoView.Instance.Close ();
    }




}
