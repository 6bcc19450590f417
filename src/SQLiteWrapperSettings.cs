using UnityEngine;

/// <summary>
/// Settings the SQLiteWrapper API uses.
/// </summary>
public static class SQLiteWrapperSettings
{
    /// <summary>
    /// Name of the DB.
    /// </summary>
    public const string DBName = "mast-DB";

    /// <summary>
    /// Always ends with "/" because callers append the file name directly.
    /// </summary>
    public static string GetDBPath()
    {
        return Application.persistentDataPath + "/";
    }

}
