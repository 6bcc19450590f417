/*
 * Row mapping for a skill table. It adds three integer columns to the skill id, xml id and
 * parameter: auto_flag, seal_flag and select_flag.
 */
using SQLiteTool;

public class GimmickSkillData
{
    [SQLColumnName("skill_id")]
    public string SkillId;

    [SQLColumnName("xml_id")]
    public string XmlId;

    [SQLColumnName("param")]
    public string Params;

    [SQLColumnName("auto_flag")]
    public int AutoType;

    [SQLColumnName("seal_flag")]
    public int Seal;

    [SQLColumnName("select_flag")]
    public int SelectFlag;
}
