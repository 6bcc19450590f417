/*
 * Shows a card-check view in the UI and pauses until the UI answers "Continue". The first call
 * after Setup fills the Path and Type templates with injected accessors, sends a "Play" CardCheck
 * message and returns Break. Later calls keep returning Break until a Continue command arrives,
 * and then return Running.
 */
namespace Game.Battle.Effect.Action
{
  using System.Collections.Generic;
  using System.Linq;
  using Core.Data;
  using Core.Data.Value;
  using Core.Data.Value.Accessor;
  using Core.DependencyInjection;
  using Core.Process;

  /// <summary>
  /// カード確認
  /// </summary>
  public class CardCheck : Behavior
  {
    /// <summary>
    /// 初期化判定
    /// </summary>
    private bool _init;

    /// <summary>
    /// カードのインスタンス
    /// </summary>
    private List<IAccessor> _formatValues;

    /// <summary>
    /// 検索パス
    /// </summary>
    private string _path;

    #region パス
    private string path;
    #endregion

    /// <summary>
    /// チェックタイプ
    /// </summary>
    private string _checkType;

    #region タイプ
    private string checkType;
    #endregion

    /// <summary>
    /// 待機中か
    /// </summary>
    private bool _isWait;

    #region Behavior override methods

    /// <summary>
    /// 初期化関数
    /// </summary>
    protected internal override void Setup()
    {
      // Only _init is reset, so the next run formats the templates again.
      this._init = false;
    }

    /// <summary>
    /// 処理本体
    /// </summary>
    /// <param name="param">ここの処理に必要な要素</param>
    /// <returns>処理の結果</returns>
    protected internal override ProcessResult Processing(ProcessingParam param)
    {
      ProcessResult result = ProcessResult.Running;

      if (!this._init)
      {
        // The formatted text is written to path and checkType, which leaves _path and _checkType
        // as templates, so each run after Setup starts from the unformatted text.
        this.path = this._path;
        this.checkType = this._checkType;

        if (this._formatValues != null)
        {
          // 文字列置換
          var vals = this._formatValues.ToArray();
          // Injected accessors fill {0}, {1} and so on in injection order, for example in a Path
          // of "{0}/Hand" with one accessor.
          this.path = string.Format(this._path, vals);
          this.checkType = string.Format(this._checkType, vals);
        }

        this._init = true;
      }

      // 通信を終了する状態の場合
      if (this._isWait)
      {
        result = ProcessResult.Break;

        // GetCommand takes the pending command, so any command other than Continue is consumed and
        // the behavior keeps waiting.
        if (param.communicator.HasCommand)
        {
          string commandClone = param.communicator.GetCommand();
          Core.Command.Communication.JSONCommunicateObject data = new Core.Command.Communication.JSONCommunicateObject();
          data.ConvertFromJson(commandClone);

          if (data.name == "Continue")
          {
            this._isWait = false;
            result = ProcessResult.Running;
          }
        }
      }
      else
      {
        result = ProcessResult.Break;
        // isWait is set along with the message, so the following calls wait for the answer instead
        // of sending again.
        this._isWait = true;

        Core.Command.Communication.JSONCommunicateObject jsonData = new Core.Command.Communication.JSONCommunicateObject();
        jsonData.SetName("Play");
        jsonData.SetValue("Prefab", "CardCheck");

        jsonData.SetValue("Path", path);
        jsonData.SetValue("Type", checkType);

        param.communicator.Send(jsonData.ConvertToJson());
      }

      return result;
    }

    /// <summary>
    /// プロセスに直接渡されたインスタンスのデータを反映する
    /// </summary>
    /// <param name="name">振る舞いで利用するインスタンスの名前</param>
    /// <param name="instance">振る舞いで利用するインスタンス</param>
    public override void InstanceInjection(string name, object instance)
    {
      if (this._formatValues == null)
      {
        this._formatValues = new List<IAccessor>();
      }

      this._formatValues.Add((IAccessor)instance);
    }

    /// <summary>
    /// 引数データを参照したプロセスの中身の変更
    /// </summary>
    /// <param name="args">プロセスの引数</param>
    public override void ArgumentsInjection(Arguments args)
    {
      // Path and Type are optional; a missing one keeps its previous template.
      if (args != null)
      {
        var val = args.GetValue("Path");
        if (val != null)
        {
          this._path = val.ValueToString();
        }

        val = args.GetValue("Type");
        if (val != null)
        {
          this._checkType = val.ValueToString();
        }
      }
    }

    #endregion
  }
}
