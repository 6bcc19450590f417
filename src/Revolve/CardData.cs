/*
 * Holds one card row read through the SQLite tool. Each public field is bound to the column named
 * in its SQLColumnName attribute, so a field can be renamed freely, but the attribute string must
 * match the column exactly. That includes "gimmic_skill" next to "gimmick_timing" and
 * "gimmick_desc". Element, race, level and the cost, power and flag values are integers, while
 * skill, timing and description texts are strings.
 */
using SQLiteTool;
using UnityEngine;

namespace Revolve {
namespace Card {
/// <summary>
/// カードデータクラス
/// </summary>
public class CardData
{
  [SQLColumnName("id")]
  public string Id;              // カードID

  [SQLColumnName("image_id")]
  public string ImageId;         // カード画像番号

  [SQLColumnName("silhouette_color")]
  public string SilhouetteColor; // シルエットカード色

  [SQLColumnName("name")]
  public string Name;            // カード名

  [SQLColumnName("element")]
  public int Element;            // カード属性

  [SQLColumnName("race")]
  public int Race;               // カード種族

  [SQLColumnName("level")]
  public int Level;              // カードレベル

  [SQLColumnName("chg_cost")]
  public int ChgCost;            // 変化コスト

  [SQLColumnName("atk_cost")]
  public int AtkCost;            // 攻撃コスト

  [SQLColumnName("power")]
  public int Power;              // カードパワー

  [SQLColumnName("atk_count")]
  public int AtkCount;           // 攻撃回数

  [SQLColumnName("reach")]
  public int Reach;              // 間合い

  [SQLColumnName("attack_priority")]
  public int AttackPriority;     // 攻撃優先度

  [SQLColumnName("anti_battle_destruction")]
  public int AntiBattleDestruction; // 戦闘破壊耐性

  [SQLColumnName("anima_skill")]
  public string AnimaSkill;      // アニマスキル

  [SQLColumnName("anima_timing")]
  public string AnimaTiming;     // アニマタイミング

  [SQLColumnName("anima_desc")]
  public string AnimaDesc;       // アニマ内容

  [SQLColumnName("gimmic_skill")]
  public string GimmicSkill;     // ギミックスキル

  [SQLColumnName("gimmick_timing")]
  public string GimmickTiming;   // ギミックタイミング

  [SQLColumnName("gimmick_desc")]
  public string GimmickDesc;     // ギミック内容

  [SQLColumnName("available")]
  public int Available;          // 使用可能状態 0:不可 1:可

  [SQLColumnName("reality")]
  public int Reality;            // 具現化

  [SQLColumnName("ef_id")]
  public int EffectId;           // エフェクトID
};

}
}
