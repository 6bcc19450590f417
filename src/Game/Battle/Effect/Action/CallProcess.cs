/*
 * Switches the running process to the one named by the injected Next argument, optionally passing
 * arguments parsed from a NextArgs JSON string. When accessor instances are injected, both strings
 * are treated as format templates. The switch is made once per Setup, and later calls return
 * Running.
 */
namespace Game.Battle.Effect.Action
{
  using System.Collections.Generic;
  using Core.Command.Communication;
  using Core.Data;
  using Core.Data.Value.Accessor;
  using Core.Process;
  using Core.DependencyInjection;

  /// <summary>
  /// プロセス変更
  /// </summary>
  public class CallProcess : Behavior
  {
    /// <summary>
    /// 変更先のプロセス名
    /// </summary>
    private string nextProcess;

    /// <summary>
    /// 変更先のプロセスに渡す引数
    /// </summary>
    private string nextArgs;

    /// <summary>
    /// プロセス呼び出し済みかどうか
    /// </summary>
    private bool wait;

    /// <summary>
    /// カードのインスタンス
    /// </summary>
    private List<IAccessor> formatValues;

    #region Behavior override methods

    /// <summary>
    /// 振る舞いのセットアップ
    /// </summary>
    protected internal override void Setup()
    {
      base.Setup();
      // Clearing wait on every Setup lets the behavior redirect again each time it starts.
      this.wait = false;
    }

    /// <summary>
    /// 処理実行
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    protected internal override ProcessResult Processing(ProcessingParam param)
    {
      ProcessResult result = ProcessResult.Running;

      var nextProcess = this.nextProcess;
      var nextArgs = this.nextArgs;
      if (this.formatValues != null)
      {
        // Injected accessors fill {0}, {1} and so on in injection order; for example, with one
        // accessor, "Attack{0}" takes its formatted value at {0}. Without injection, the strings
        // are used unchanged.
        nextProcess = this.nextProcess == null ? null : string.Format(this.nextProcess, this.formatValues.ToArray());
        nextArgs = this.nextArgs == null ? null : string.Format(this.nextArgs, this.formatValues.ToArray());
      }

      // An empty Next leaves the process unchanged and returns Running.
      if (!this.wait && !string.IsNullOrEmpty(nextProcess))
      {
        // ロック
        this.wait = true;

        // 次に実行するプロセスを登録
        param.nextProcess = nextProcess;

        if (!string.IsNullOrEmpty(nextArgs))
        {
          Arguments valArgs = new Arguments();
          var JsonValue = new Core.Command.Communication.JSONCommunicateObject();
          JsonValue.ConvertFromJson(nextArgs);

          foreach (var key in JsonValue.keys)
          {
            valArgs.Add(key, "string", JsonValue.GetValue(key));
          }

          // A fresh container replaces any existing arguments; it holds one set keyed by the JSON
          // name, with all its keys as strings.
          param.args = new ArgumentsContainer();
          param.args.Set(JsonValue.name, valArgs);
        }

        // Break is returned only on the call that registers the switch.
        result = ProcessResult.Break;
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
          this.nextArgs = val.ValueToString();
        }
      }
    }

    /// <summary>
    /// プロセスに直接渡されたインスタンスのデータを反映する
    /// </summary>
    /// <param name="name">振る舞いで利用するインスタンスの名前</param>
    /// <param name="instance">振る舞いで利用するインスタンス</param>
    public override void InstanceInjection(string name, object instance)
    {
      if (this.formatValues == null)
      {
        this.formatValues = new List<IAccessor>();
      }

      this.formatValues.Add((IAccessor)instance);
    }
    #endregion
  }
}
