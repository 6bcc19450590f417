/*
 * Opens a card detail dialog for a preview key and hides itself when that dialog closes. Requests
 * are ignored while this object is active, so only one preview shows at a time. ForceClose closes
 * the detail and the dialog transition, then clears the stored controller.
 */
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using UniRx;


public class CardPreviewController : MonoBehaviour
{
    private CardDetailController _cardDetailController;

    private readonly bool _isSystem = true;

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
        // Setup activates the object, so this filter drops requests that arrive while a preview is
        // already showing.
        UIController.Instance.CardPreviewAsObservable
            .Where(_ => !gameObject.activeInHierarchy)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => Setup(x))
            .AddTo(this);
    }

    private void Setup(string key)
    {
        // キーからカードを検索
        var spt = key.Split('/');
        // The key's last '/' segment names the card under "Game/Card".
        var temObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(string.Format("Game/Card/{0}", spt.Last()));
        if(temObj != null)
        {
            gameObject.SetActive(true);
            // The close callback clears the reference so that a later ForceClose does not close
            // this detail a second time.
            _cardDetailController = CardDetailAction.OpenCardDetailFirst(GameEngine.Instance.GetCardmodel(temObj), () =>
            {
                gameObject.SetActive(false);
                _cardDetailController = null;
            }, _isSystem);
            return;
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 強制的に閉じる
    /// </summary>
    public void ForceClose()
    {
        // Only closes something if a preview is open; the object is hidden either way.
        if(_cardDetailController != null)
        {
            _cardDetailController.CloseDetail();
            TransitionSystem.closeDialog(_isSystem);
            _cardDetailController = null;
        }

        gameObject.SetActive(false);
    }
}
