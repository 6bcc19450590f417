/*
 * Builds a set of buttons, one per entry under a player's data node of the configured type, each
 * cloned from a hidden template prefab. UpdateButtons first destroys the previous set through
 * Removes. It then reads the player node from the Core.Data.Manager singleton and gives each
 * button's SelectAnimaButtonController the two callbacks held in the public action fields, so
 * those fields must be assigned before UpdateButtons runs. For type "Anima", a button is enabled
 * only when its AttackPriority equals the player's highest; other types follow the setActive flag
 * alone.
 */
using UnityEngine;
using Core.Data;
using System.Linq;
using System.Collections.Generic;
using Core.Utility;

public class SelectAnimaButtons : MonoBehaviour
{
    /// <summary>
    /// Each button controller gets the delegate held here at creation, so reassigning this field
    /// later does not change buttons that already exist.
    /// </summary>
    public System.Action<CardController> AttackPushAction;
    public System.Action<CardController> CardPushAction;

    [SerializeField]
    GameObject ButtonPrefab;

    [SerializeField]
    string type;

    /// <summary>
    /// Buttons created by UpdateButtons; Removes destroys them and empties this list.
    /// </summary>
    List<GameObject> buttons = new List<GameObject>();

    void Start ()
    {
        // The template stays inactive; each clone is activated separately in UpdateButtons.
        ButtonPrefab.SetActive(false);
    }

    public void Removes()
    {
        // The loop walks backward so removing the last element leaves earlier indices valid;
        // Destroy takes effect at the end of the frame, while the list removal is immediate.
        for (int i = buttons.Count -1; i >= 0; --i)
        {
            Destroy(buttons[i]);
            buttons.Remove(buttons[i]);
        }
        buttons.Clear();
    }

    public void UpdateButtons(bool setActive, string playerKey)
    {
        Removes();
        var Obj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(playerKey);

        // The inspector-set type picks which child node of the player is listed.
        var Data = Obj.GetObject(type);
        if (Data.HasObject)
        {
            var keys = Data.GetObjectKeys();
            if (type == "Anima")
            {
                var Keys = new List<Core.Data.Object>();
                // Keys are visited last to first, so buttons appear in reverse key order.
                for (int i = keys.Length - 1; i >= 0; --i)
                {
                    string key = keys[i];
                    string objKey = string.Format("{0}/{1}/{2}", playerKey, type, key);
                    var Obj1 = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(objKey);
                    Keys.Add(Obj1);
                    
                }
                // For example, priorities 3, 5 and 5 give a maximum of 5, so only the two entries
                // with 5 get enabled buttons when setActive is true.
                var maxAnima = Keys.Max(x => x.GetValue("AttackPriority").ValueToInteger());
                foreach (var item in Keys)
                {
                    var IsAttackable = item.GetValue("AttackPriority").ValueToInteger() >= maxAnima;
                    var Button = Instantiate(ButtonPrefab);
                    Button.transform.SetParent(transform, false);
                    Button.transform.localScale = Vector3.one;
                    Button.SetActive(true);
                    // The button key uses the entry's DataId value rather than the enumerated key.
                    string Key = string.Format("{0}/{1}/{2}", playerKey, type, item.GetValue("DataId").ValueToString());
                    SelectAnimaButtonController Controller = Button.GetComponent<SelectAnimaButtonController>();
                    Controller.Setup(setActive && IsAttackable, item, Key);
                    Controller.AttackPushAction = AttackPushAction;
                    Controller.CardPushAction = CardPushAction;
                    buttons.Add(Button);
                }
            }
            else
            {
                for (int i = keys.Length - 1; i >= 0; --i)
                {
                    string key = keys[i];
                    var Button = Instantiate(ButtonPrefab);
                    Button.transform.SetParent(transform, false);
                    Button.transform.localScale = Vector3.one;
                    Button.SetActive(true);
                    var Obj1 = Data.GetObject(key);
                    string Key = string.Format("{0}/{1}/{2}", playerKey, type, key);
                    SelectAnimaButtonController Controller = Button.GetComponent<SelectAnimaButtonController>();
                    Controller.Setup(setActive, Obj1, Key);
                    Controller.AttackPushAction = AttackPushAction;
                    Controller.CardPushAction = CardPushAction;
                    buttons.Add(Button);
                }
            }
        }
    }
}
