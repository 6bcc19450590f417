/*
 * Row mapping for a card master record. It has text columns for id, image, name, element, race,
 * skills and their descriptions. Its integer columns hold level, charge and attack costs, power,
 * attack count, reach, attack priority and anti_battle_destruction.
 */
using SQLiteTool;

public class MasterCard
{
    [SQLColumnName("id")]
    public string Id;

    [SQLColumnName("image_id")]
    public string ImageId;

    [SQLColumnName("name")]
    public string Name;

    [SQLColumnName("element")]
    public string Element;

    [SQLColumnName("race")]
    public string Race;

    [SQLColumnName("level")]
    public int Level;

    [SQLColumnName("chg_cost")]
    public int ChgCost;

    [SQLColumnName("atk_cost")]
    public int AtkCost;

    [SQLColumnName("power")]
    public int Power;

    [SQLColumnName("atk_count")]
    public int AtkCount;

    [SQLColumnName("reach")]
    public int Reach;

    [SQLColumnName("attack_priority")]
    public int AttackPriority;

    [SQLColumnName("anti_battle_destruction")]
    public int AntiBattleDestruction;

    [SQLColumnName("anima_skill")]
    public string AnimaSkill;

    [SQLColumnName("anima_desc")]
    public string AnimaDesc;

    [SQLColumnName("gimmic_skill")]
    public string GimmicSkill;

    [SQLColumnName("gimmick_desc")]
    public string GimmickDesc;
}
