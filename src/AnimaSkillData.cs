/*
 * Row mapping for a skill table: skill id, xml id and parameter string.
 */
using SQLiteTool;

public class AnimaSkillData
{
    [SQLColumnName("skill_id")]
    public string SkillId;

    [SQLColumnName("xml_id")]
    public string XmlId;

    [SQLColumnName("param")]
    public string Params;
}
