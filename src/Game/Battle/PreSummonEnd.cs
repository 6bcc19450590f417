/*
 * Closes the pre-summon step by reading CardSummoningTemp and then deleting it. Unless Cancel is
 * true, it forwards the summon parameters to the UI as a "Set" message and returns Running. When
 * cancelled, it plays a CancelSummon effect, clears the card's State and returns Finish. Without
 * the temp object it does nothing and returns Running.
 */
namespace Game.Battle
{
  using System;
  using System.Collections.Generic;
  using Core;
  using Core.Data;
  using Core.DependencyInjection;
  using Core.Process;
  using Game.Battle.Effect;
  using Revolve.Utility.MonoBehaviour;
  using Assets.Revolve.Scripts.Battle.View;

  /// <summary>
  /// カード召喚終了
  /// </summary>
  public class PreSummonEnd : Behavior
  {
    /// <summary>
    /// プレイヤーキー
    /// </summary>
    private GameEngine.ControllerType[] playerKeys = new GameEngine.ControllerType[] { global::GameEngine.ControllerType.PlayerOne, global::GameEngine.ControllerType.PlayerTwo };

    /// <summary>
    /// 次に実行するプロセス
    /// </summary>
    private string nextProcess;

    /// <summary>
    /// 次に実行するプロセスの引数
    /// </summary>
    private Arguments nextArgs;

    /// <summary>
    /// 次に実行するプロセスの引数の名前
    /// </summary>
    private string nextArgsName;

    /// <summary>
    /// 処理実行
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    protected internal override ProcessResult Processing(ProcessingParam param)
    {
      // 初期値は、続行
      ProcessResult result = ProcessResult.Running;

      // データ関連のマネージャー
      var manager = Manager.Instance;
      Core.Data.Object temp = manager.GetObject("CardSummoningTemp");
      if (temp != null)
      {
        // Cancel must be present in the temp object; a value that reads as false sends the Set
        // message.
        if (temp.GetValue("Cancel").ValueToBoolean() == false)
        {
          var jsonData = new Core.Command.Communication.JSONCommunicateObject();
          jsonData.SetName("Set");
          jsonData.SetValue("Type", temp.GetValue("Type").ValueToString());
          jsonData.SetValue("Key", temp.GetValue("Key").ValueToString());
          jsonData.SetValue("Player", temp.GetValue("Player").ValueToString());
          jsonData.SetValue("ToPlayer", temp.GetValue("ToPlayer").ValueToString());
          jsonData.SetValue("UseChage", temp.GetValue("UseChage").ValueToString());
          jsonData.SetValue("ToPosition", temp.GetValue("ToPosition").ValueToString());

          // The Set message goes through UIController's communicator, not param.communicator, and
          // repeats Type, Key, both players, UseChage and ToPosition as strings.
          UIController.Instance.Communicator.Send(jsonData.ConvertToJson());
        }
        else
        {
          string tempType = temp.GetValue("Type").ValueToString();
          string toPlayer = temp.GetValue("ToPlayer").ValueToString();
          var TempSetKeys = temp.GetValue("Key").ValueToString().Split('/');

          // 中止
          var jsonData = new Core.Command.Communication.JSONCommunicateObject();
          jsonData.SetName("Play");
          jsonData.SetValue("Prefab", "CancelSummon");
          jsonData.SetValue("Type", tempType);
          jsonData.SetValue("Time", "0.5");
          // The cancel key points at the destination slot: toPlayer PlayerTwo, type Anima and a
          // Key ending in C12 give "PlayerTwo/Anima/C12".
          jsonData.SetValue("Key", string.Format("{0}/{1}/{2}", toPlayer, tempType, TempSetKeys[TempSetKeys.Length - 1]));
          jsonData.SetValue("ToPosition", temp.GetValue("ToPosition").ValueToString());

          param.communicator.Send(jsonData.ConvertToJson());

          // 召喚するカードのキー
          var setKeys = temp.GetValue("Key").ValueToString().Split('/');
          // 召喚するカードのオブジェクト取得
          Core.Data.Object cardsObj = Manager.Instance.GetObject(setKeys[0] + "/" + setKeys[1]);
          Core.Data.Object cardObj = cardsObj.GetObject(setKeys[setKeys.Length - 1]);

          // Clearing State undoes the "PreSummon" mark that PreSummon put on the card.
          cardObj.GetValue("State").Overwrite(new Core.Data.Value.String(string.Empty));
          result = ProcessResult.Finish;
        }

        // The temp object is removed in both branches, so CardSummoningEnd and CardSelectWnd find
        // none afterwards.
        Core.Utility.Singleton<Core.Data.Manager>.Instance.Remove("CardSummoningTemp");
      }

      return result;
    }

    /// <summary>
    /// 引数データを参照したプロセスの中身の変更
    /// </summary>
    /// <param name="args">プロセスの引数</param>
    public override void ArgumentsInjection(Arguments args)
    {
      
    }
  }
}
