/*
 * Lets the UI pick cards and copies the chosen card objects to an output path in the shared data.
 * The first call formats its settings with injected accessors, lists every child of the search
 * path, sends a "Target" state message with the allowed Min and Max, and returns Break. Later
 * calls keep returning Break until a "Select" command arrives. The selected cards are then added
 * to the output object, which is created when missing, and Running is returned.
 */
namespace Game.Battle.Effect.Action
{
  using System.Collections.Generic;
  using System.Linq;
  using Core.Command.Communication;
  using Core.Data;
  using Core.Data.Value;
  using Core.Data.Value.Accessor;
  using Core.DependencyInjection;
  using Core.Process;

  /// <summary>
  /// カード選択
  /// </summary>
  public class CardSelectWnd : Behavior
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
    /// 出力先
    /// </summary>
    private string _outPath;

    /// <summary>
    /// 検索パス
    /// </summary>
    private string _path;

    /// <summary>
    /// 対象プレイヤー
    /// </summary>
    private string _host;

    /// <summary>
    /// 最大個数
    /// </summary>
    private string _max = "1";

    /// <summary>
    /// 最小数
    /// </summary>
    private string _min = "1";

    /// <summary>
    /// 待機中か
    /// </summary>
    private bool _isWait;

    #region Behavior override methods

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
        // Formatting overwrites the template fields themselves, and _init is set here and never
        // cleared in this class, so the substitution happens once per instance.
        if (this._formatValues != null)
        {
          // 文字列置換
          var vals = this._formatValues.ToArray();
          this._outPath = string.Format(this._outPath, vals);
          this._path = string.Format(this._path, vals);
          this._host = string.Format(this._host, vals);

          // Max and Min default to "1", stay strings, and may carry placeholders too.
          this._max = string.Format(this._max, vals);
          this._min = string.Format(this._min, vals);
        }

        this._init = true;
      }

      // 通信を終了する状態の場合
      if (this._isWait)
      {
        result = ProcessResult.Break;

        if (param.communicator.HasCommand)
        {
          string commandClone = param.communicator.GetCommand();
          Core.Command.Communication.JSONCommunicateObject data = new Core.Command.Communication.JSONCommunicateObject();
          data.ConvertFromJson(commandClone);

          // Commands other than Select are consumed by GetCommand, and the wait goes on.
          if (data.name == "Select")
          {
            // 選択したカードを出力先に登録
            Core.Data.Object outData = Manager.Instance.GetObject(this._outPath);
            // The output object is created on demand, so it exists after any Select, even when no
            // card matched.
            if (outData == null)
            {
              outData = new Core.Data.Object();
              Manager.Instance.Set(this._outPath, outData);
            }

            var dataValue = data.GetValue("Cards");
            this._isWait = false;

            // カード情報を取得
            if (dataValue != null)
            {
              // Cards is a comma list of keys looked up under "Game/Card", not under the search
              // path, and keys missing there are skipped; for example, "C1,C9" with only C1
              // present adds just C1.
              var dataKeys = dataValue.Split(new char[] { ',' });
              Core.Data.Object selectObj = Manager.Instance.GetObject("Game/Card");
              foreach (var key in dataKeys)
              {
                // 移動前オブジェクト取得
                Core.Data.Object sendObj = selectObj.GetObject(key);

                // 移動先にオブジェクト登録
                if (sendObj != null)
                {
                  outData.AddObject(key, sendObj);
                }
              }
            }

            result = ProcessResult.Running;
          }
        }
      }
      else
      {
        result = ProcessResult.Break;
        this._isWait = true;

        // 通信先のパスを作る
        var dataKeys = Manager.Instance.GetObject(this._path).GetObjectKeys().Select(x => (this._path + "/" + x)).ToArray();

        // 選択用の情報を作って
        Core.Command.Communication.JSONCommunicateObject jsonData = new Core.Command.Communication.JSONCommunicateObject();
        // Each child key of the search path is sent with the path in front: "PlayerOne/Deck" with
        // children C1 and C2 sends "PlayerOne/Deck/C1,PlayerOne/Deck/C2". The search path must
        // exist.
        jsonData.SetName("State");
        jsonData.SetValue("Name", "Target");
        jsonData.SetValue("Type", "Deck");
        jsonData.SetValue("Host", this._host);
        jsonData.SetValue("Max", this._max);
        jsonData.SetValue("Min", this._min);
        jsonData.SetValue("Cards", string.Join(",", dataKeys));

        // While a summon is pending in CardSummoningTemp, the message also names that object as
        // PreData.
        Core.Data.Object temp = Manager.Instance.GetObject("CardSummoningTemp");
        if (temp != null)
        {
          jsonData.SetValue("PreData", "CardSummoningTemp");
        }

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
      if (args != null)
      {
        // Each argument is optional; a missing one keeps its previous value, including the "1"
        // defaults of Max and Min.
        var val = args.GetValue("Out");
        if (val != null)
        {
          this._outPath = val.ValueToString();
        }

        val = args.GetValue("Path");
        if (val != null)
        {
          this._path = val.ValueToString();
        }

        val = args.GetValue("Host");
        if (val != null)
        {
          this._host = val.ValueToString();
        }

        val = args.GetValue("Max");
        if (val != null)
        {
          this._max = val.ValueToString();
        }

        val = args.GetValue("Min");
        if (val != null)
        {
          this._min = val.ValueToString();
        }
      }
    }

    #endregion
  }
}
