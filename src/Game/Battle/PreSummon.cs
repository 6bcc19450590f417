/*
 * Marks the card that CardSummoningTemp's Key points to with State "PreSummon", and returns
 * Running on every call.
 */
namespace Game.Battle
{
  using Core.Data;
  using Core.DependencyInjection;
  using Core.Process;

  /// <summary>
  /// カード召喚
  /// </summary>
  public class PreSummon : Behavior
  {
    #region Behavior override methods

    /// <summary>
    /// 処理実行
    /// </summary>
    /// <param name="param">処理パラメータ</param>
    /// <returns>処理の実行結果</returns>
    protected internal override ProcessResult Processing(ProcessingParam param)
    {
      // CardSummoningTemp and its Key are required, and the key needs at least two slash segments;
      // for example, "PlayerOne/Hand/C12" finds card C12 in PlayerOne/Hand.
      Core.Data.Object temp = Manager.Instance.GetObject("CardSummoningTemp");
      // 召喚するカードのキー
      var setKeys = temp.GetValue("Key").ValueToString().Split('/');
      // 召喚するカードのオブジェクト取得
      Core.Data.Object cardsObj = Manager.Instance.GetObject(setKeys[0] + "/" + setKeys[1]);
      Core.Data.Object cardObj = cardsObj.GetObject(setKeys[setKeys.Length - 1]);

      cardObj.GetValue("State").Overwrite(new Core.Data.Value.String("PreSummon"));
      return ProcessResult.Running;
    }

    /// <summary>
    /// 引数データを参照したプロセスの中身の変更
    /// </summary>
    /// <param name="args">プロセスの引数</param>
    public override void ArgumentsInjection(Arguments args)
    {
    }

    #endregion
  }
}
