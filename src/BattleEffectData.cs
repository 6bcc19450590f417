/*
 * Row mapping whose fields are filled from the named SQLite columns of a battle effect record,
 * with direction_set and release_wait read as booleans.
 */
using SQLiteTool;

public class BattleEffectData
{
    [SQLColumnName("id")]
    public int Id;

    [SQLColumnName("category_id")]
    public int CategoryId;    

    [SQLColumnName("name")]
    public string Name;

    [SQLColumnName("state")]
    public int State;

    [SQLColumnName("data_type")]
    public string DataType;

    [SQLColumnName("direction_set")]
    public bool DirectionSet;

    [SQLColumnName("release_wait")]
    public bool ReleaseWait;

    [SQLColumnName("value")]
    public string Value;
}
