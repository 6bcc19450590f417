/*
 * Handles the turn-end button. A press is ignored if the turn is already ending. Otherwise it
 * plays a sound and either ends the turn directly or first asks for confirmation in a popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Revolve.Utility.MonoBehaviour;
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using UniRx;
using Revolve.Utility;
using Revolve.DataContainer;

public class TurnEndButton : MonoBehaviour {

    bool WaitTurnEndProcess = false;

    BattlePopWindow lastBattlePopWindow;

    void Start()
    {
        // If the turn end is sent while the confirmation popup is still open, that popup is
        // cancelled and forgotten.
        UIController.Instance.TurnEndSendAsObservable
            .Where(_ => lastBattlePopWindow != null)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
                lastBattlePopWindow.Cancel();
                lastBattlePopWindow = null;
            });
    }

    public void OnButton() 
	{
        var uiController = UIController.Instance;
        if (uiController.isTurnEnd)
            return;

        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_01);

        // ターンエンド確認をするか？
        if (PlayerPrefsManager.BattleTurnEndCheck
            && SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial 
            && SingletonMonoBehaviour<ObjectController>.Instance != null 
            && !SingletonMonoBehaviour<ObjectController>.Instance.CheckTurnEnd())
        {
            // Only the first answer counts, and only a true (confirm) answer ends the turn.
            uiController.BattlePopupAsObservable(R_M.Title("8_2_3", "ターンエンド確認"), R_M.Msg("8_2_3", "\nまだ行動可能ですが、\nターンエンドしますか？\n"), "ターンエンド", "キャンセル")
            .Take(1)
            .Where(x => x)
            .Subscribe(_ =>
                {
                    uiController.SetTurnEnd();
                });
            lastBattlePopWindow = FindObjectOfType<BattlePopWindow>();
            return;
        }

        uiController.SetTurnEnd();
	}
}
