/*
 * Singleton battle menu. Each action hides the menu after opening a deck sort view or a settings
 * prefab, or after a surrender. Givup asks for confirmation first; ForceWin needs none and names
 * the opponent's side as the one giving up. Both disable the win and give-up buttons. Outside
 * Single mode they send the surrender over the network. In Single mode they record it on
 * GameEngine and call SendContinue if the UI is waiting for a turn. Debug objects start hidden.
 */
using UnityEngine;
using Revolve.Utility.MonoBehaviour;
using UnityEngine.UI;
using UniRx;

public class MenuController : SingletonMonoBehaviour<MenuController>
{
    public Button winButton;
    public Button givupButton;
    public GameObject SortGameObjectMine;
    public GameObject SortGameObjectOp;
    public GameObject[] debugObjects;
    public GameObject battleConfigPrefab;
    

    protected override void OnStart()
    {
        // Every listed debug object is hidden when the menu starts.
        foreach (GameObject go in debugObjects) { go.SetActive(false); }
    }

    private bool isTurnWait;

    public void ShowMenu()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Givup()
    {
        // Take(1) keeps only the first answer, and Where passes only OK, so cancel does nothing.
        Assets.Revolve.Scripts.Battle.View.UIController.Instance.BattlePopupAsObservable(R_M.Title("8_2_2", "ギブアップしますか？"), R_M.Msg("8_2_2", "敗北となりドロップアイテムを\n手に入れることはできません。"), "OK", "キャンセル")
            .Take(1)
            .Where(x=>x)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                if(x)
                {
                    // Disabling both buttons first keeps a second surrender from being sent.
                    winButton.interactable = false;
                    givupButton.interactable = false;
                    // Outside Single mode the surrender goes over the network; in Single it is
                    // recorded locally and the flow resumed if it is waiting.
                    if (GameEngine.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single)
                    {
                        NetworkEngine.Instance.SendGiveup(GameEngine.Instance.GetControllerType("Mine").ToString());
                    }
                    else
                    {
                        GameEngine.Instance.GiveupControllerType = GameEngine.Instance.GetControllerType("Mine").ToString();
                        if (Assets.Revolve.Scripts.Battle.View.UIController.Instance.IsTurnWait)
                        {
                            Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
                        }
                    }
                }
            }
        );

        // Runs right after subscribing, so the menu closes without waiting for the popup's answer.
        Close();
    }

    public void ForceWin()
    {
        winButton.interactable = false;
        givupButton.interactable = false;
        if (GameEngine.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single)
        {
            // Mirrors Givup but gives up for the opponent's "Op" controller type and asks no
            // confirmation.
            NetworkEngine.Instance.SendGiveup(GameEngine.Instance.GetControllerType("Op").ToString());
        } else
        {
            GameEngine.Instance.GiveupControllerType = GameEngine.Instance.GetControllerType("Op").ToString();
            if (Assets.Revolve.Scripts.Battle.View.UIController.Instance.IsTurnWait)
            {
                // Only resumes the flow if it is blocked waiting; otherwise the recorded type is
                // left for the engine to read.
                Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
            }
        }
            
        Close();
    }

    public void DeckSortMine()
    {
        // Opens the local player's deck sort view and hides the menu.
        SortGameObjectMine.SetActive(true);
        Close();
    }

    public void DeckSortOp()
    {
        SortGameObjectOp.SetActive(true);
        Close();
    }

    public void ShowSettings()
    {
        //instance
        var go = Instantiate(battleConfigPrefab);
        // The prefab is parented to the menu's parent with its world position kept, then its scale
        // and local position are reset, so it sits at that parent's origin at unit scale.
        go.transform.SetParent(transform.parent,true);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        Close();

    }
}
