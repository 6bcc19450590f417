/*
 * Finishes a card summon. It deletes the shared CardSummoningTemp object, clears the "Summoning"
 * State on every Anima card of PlayerOne and PlayerTwo, and can replace the next process with one
 * injected through ArgumentsInjection. Every call returns Running.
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
  public class CardSummoningEnd : Behavior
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
      //CardSummoningで作成したデータの削除
      Core.Data.Object temp = manager.GetObject("CardSummoningTemp");
      // Once CardSummoningTemp is removed here, CardSelectWnd no longer adds PreData to its later
      // selection messages.
      if (temp != null)
      {
        Manager.Instance.Remove("CardSummoningTemp");
      }

      // 各プレイヤのデータ
      foreach (var item in this.playerKeys)
      {
        // Each player's data must hold an Anima object; card State values other than "Summoning"
        // are left unchanged.
        var plyObj = manager.GetObject(item.ToString());

        // アニマのデータ
        var plyAnima = plyObj.GetObject("Anima");

        // アニマの置き場
        var anEd = plyAnima.GetObjectKeys();
        foreach (var card in anEd)
        {
          var cObj = plyAnima.GetObject(card);
          var state = cObj.GetValue("State");

          // 状態データが召喚中の場合
          if (state.ValueToString() == "Summoning")
          {
            state.Overwrite(new Core.Data.Value.String(string.Empty));
          }
        }
      }

      // 次のプロセスが登録されている場合は差し替え
      if (!string.IsNullOrEmpty(param.nextProcess) && !string.IsNullOrEmpty(this.nextProcess))
      {
        // The override applies only when an earlier step already set a next process. If Next was
        // never injected, the existing next process is kept.
        param.nextProcess = this.nextProcess;
        // NextArgs replaces the whole argument container with the single set named by the JSON
        // name; without NextArgs, the earlier arguments stay.
        if (this.nextArgs != null)
        {
          param.args = new ArgumentsContainer();
          param.args.Set(this.nextArgsName, this.nextArgs);
        }
      }

      return result;
    }

    /// <summary>
    /// 引数データを参照したプロセスの中身の変更
    /// </summary>
    /// <param name="args">プロセスの引数</param>
    public override void ArgumentsInjection(Arguments args)
    {
      if (args != null)
      {
        var val = args.GetValue("Next");
        if (val != null)
        {
          this.nextProcess = val.ValueToString();
        }

        val = args.GetValue("NextArgs");
        if (val != null)
        {
          // 引数
          Core.Command.Communication.JSONCommunicateObject JsonValue = new Core.Command.Communication.JSONCommunicateObject();
          // NextArgs is a JSON command object: its name becomes the set name and every key is
          // added as a string. For example, name "Charge" with key Count "2" gives a set Charge
          // holding Count="2".
          JsonValue.ConvertFromJson(val.ValueToString());

          this.nextArgsName = JsonValue.name;
          this.nextArgs = new Arguments();
          foreach (var key in JsonValue.keys)
          {
            this.nextArgs.Add(key, "string", JsonValue.GetValue(key));
          }
        }
      }
    }
  }
}
