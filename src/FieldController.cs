/*
 * Controls which slots on one player's field can be tapped as targets, for both anima and gimmick
 * slots. Start subscribes to UI streams. A card target request turns selection on or off for each
 * slot kind, using flags keyed by the player name. Sending a target turns both kinds off, and the
 * end of the battle scene reactivates the GameObject. The select methods clear the previous state
 * first, then resolve an optional comma-separated "Cards" list through Manager. Only occupied
 * slots holding a listed card become tappable.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Data;
using Core.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = Core.Data.Object;

public class FieldController : MonoBehaviour
{
    #region プロパティ
    public List<AnimaObjectController> AnimaObjectControllers;

    public List<GimmickObjectController> GimmickObjectControllers;

    [SerializeField]
    private string player;

    /// <summary>
    /// The side name builds the flag keys Start reads, so player "P1" reads "P1Anima" and
    /// "P1Gimmick".
    /// </summary>
    public string Player => player;
    

    private enum SelectFlagEnum
    {
        MineAnima,
        MineGimmick,
        OpAnima,
        OpGimmick,
        MineEmptyAnima,
        MineEmptyGimmick,
        OpEmptyAnima,
        OpEmptyGimmick,
        Mine,
        Op,
    }

    private struct TergetFindData
    {
        public SelectFlagEnum selectFlag;
        public TergetEffectType effectType;
    }

    private enum TergetEffectType
    {
        Set,
        Attack,
        Terget,
        Random,
    }

    private struct TergetData
    {
        public TergetEffectType effectType;
        public List<ObjectControllerBase> objectDatas;
    }

    private string from;
    #endregion


    private void Start()
    {
        var ui = UIController.Instance;

        ui.BattleSceneFinishAsObservable.Subscribe(_ => { gameObject.SetActive(true); }).AddTo(this);

        // Anima and gimmick use two separate subscriptions on the same filtered stream, so one
        // request can enable one kind and disable the other.
        ui.SelectTergetProcessAsObservable.Where(x => x.GetValue("Type") == "Card")
            .Where(x => ui.CheckUser(x)).Subscribe(x =>
            {
                var anima = x.GetValueToBoolean(player + "Anima");
                if (anima)
                {
                    CardSelectAnima(x);
                }
                else
                {
                    AnimaSelectDisable();
                }
            }).AddTo(this);

        ui.SelectTergetProcessAsObservable.Where(x => x.GetValue("Type") == "Card")
            .Where(x => ui.CheckUser(x)).Subscribe(x =>
            {
                var anima = x.GetValueToBoolean(player + "Gimmick");
                if (anima)
                {
                    CardSelectGimmick(x);
                }
                else
                {
                    GimmickSelectDisable();
                }
            }).AddTo(this);

        // Sending any target clears both kinds, whichever one was enabled.
        ui.SendSelectTergetAsObservable.Subscribe(_ =>
        {
            AnimaSelectDisable();
            GimmickSelectDisable();
        }).AddTo(this);
    }

    /// <summary>
    /// Searches anima slots before gimmick slots and skips empty slots (Card null). Returns the
    /// first card whose Key matches, or null when none does.
    /// </summary>
    public GameObject GetObject(string key)
    {

        var c = AnimaObjectControllers
            .Where(x => x.Card != null)
            .Select(x => x.Card).FirstOrDefault(x => x.Key == key);

        if (c != null)
        {
            return c.gameObject;
        }

        var c2 = GimmickObjectControllers
            .Where(x => x.Card != null)
            .Select(x => x.Card).FirstOrDefault(x => x.Key == key);

        if (c2 != null)
        {
            return c2.gameObject;
        }

        return null;
    }

    public void AnimaSelectDisable()
    {
        AnimaObjectControllers.ForEach(x =>
        {
            if (!x.IsSummon) return;
            // Only anima slots with Index 0 to 2 take part in selection. Higher indices are left
            // alone here and in CardSelectAnima.
            if (x.Index >= 3) return;
            x.SetTapMode(false);
            x.AllEffectRemove();
        });
    }

    public void GimmickSelectDisable()
    {
        GimmickObjectControllers.ForEach(x =>
        {
            if (!x.IsActive) return;
            x.SetTapMode(false);
            x.AllEffectRemove();
        });
    }

    public void CardSelectAnima(JSONCommunicateObject jco)
    {
        // Clearing first drops tap mode and effects left over from the previous request.
        AnimaSelectDisable();

        var cards = jco.GetValue("Cards");
        List<Object> selectCards = null;
        // If "Cards" is missing or empty, selectCards stays null and every eligible slot becomes
        // tappable. Ids that Manager cannot resolve are dropped, so "a,b" with only "a" known
        // filters to that one card.
        if (!string.IsNullOrEmpty(cards))
        {
            var ss = cards.Split(',');

            selectCards = ss.Select(t => Manager.Instance.GetObject(t)).Where(obj => obj != null).ToList();
        }

        AnimaObjectControllers.ForEach(x =>
        {
            if (!x.IsSummon) return;
            if (x.Index >= 3) return;
            if (selectCards != null)
            {
                var o = x.Card.Card;
                // A slot whose card is not in the list, compared with ==, gets its collider
                // disabled so it cannot be tapped, and it skips tap mode.
                if (!selectCards.Exists(y => o == y))
                {
                    x.collider.enabled = false;
                    return;
                }
            }

            x.SetTapMode(true);
        });
    }


    public void CardSelectGimmick(JSONCommunicateObject jco)
    {
        GimmickSelectDisable();

        var cards = jco.GetValue("Cards");
        List<Object> selectCards = null;
        if (!string.IsNullOrEmpty(cards))
        {
            var ss = cards.Split(',');

            selectCards = ss.Select(t => Manager.Instance.GetObject(t)).Where(obj => obj != null).ToList();
        }

        GimmickObjectControllers.ForEach(x =>
        {
            // Gimmick slots are checked with IsActive instead of IsSummon and have no index limit.
            if (!x.IsActive) return;

            if (selectCards != null)
            {
                var o = x.Card.Card;
                if (!selectCards.Exists(y => o == y))
                {
                    x.collider.enabled = false;
                    return;
                }
            }

            x.SetTapMode(true);
        });
    }

    /// <summary>
    /// Passes a State message to the local communicator, asking it to enter Attack targeting with
    /// guideId as the attacker.
    /// </summary>
    void OnCardButton(string cardId, string guideId)
    {
        var jo = new JSONCommunicateObject();
        jo.SetName("State");
        jo.SetValue("Name", "Target");
        jo.SetValue("Type", "Attack");
        jo.SetValue("From", guideId);
        UIController.Instance.Communicator.Recieve(jo.ConvertToJson());
    }

    /// <summary>
    /// Sends the attack to the server side, from the stored from value to the tapped card's
    /// guideId.
    /// </summary>
    void OnTargetCardButton(string cardId, string guideId)
    {
        var jo = new JSONCommunicateObject();
        jo.SetName("Attack");
        jo.SetValue("From", from);
        jo.SetValue("To", guideId);
        UIController.Instance.Communicator.Send(jo.ConvertToJson());
    }
}
