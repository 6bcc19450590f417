using System;
using System.Linq;
using System.Collections.Generic;


/// <summary>
/// Object contact point for all SQL requests
/// </summary>
public class SQLiteWrapper
{
    private SqliteDatabase sqlBase;

    /// <summary>
    /// Reached only through GetInstance. The instance is set before the database opens.
    /// </summary>
    private SQLiteWrapper ()
    {
        instance = this;
        this.SQLInit ();
    }

    public bool IsInitialized { get; private set; }
    private string GetDBFullPath()
    {
        var dbName = string.Empty;

        // No separator is added here, so GetDBPath must end with "/". This gives the same file
        // SetUpDb copies to.
        dbName = SQLiteWrapperSettings.GetDBPath() + "mast-DB.db";


        return dbName;

    }
    public void SQLInit()
    {
        // Repeat calls do nothing until CloseDB clears the flag.
        if(IsInitialized) return;
        string s = this.GetDBFullPath ();
        sqlBase = new SqliteDatabase(s);
        IsInitialized = true;
    }

    /// <summary>
    /// Execute the request in the built query
    /// </summary>
    /// <returns>The first column of the first result row, or 0</returns>
    public int ExecuteQuery(string commandText)
    {
        int lastID = 0;
        DataTable table = sqlBase.ExecuteQuery (commandText , null);
        if (table.Rows.Count > 0)
        {
            // The unboxing cast works only when the first cell holds an int. Any other type throws
            // InvalidCastException, and a null cell throws NullReferenceException.
            lastID = (int)table.Rows[0][table.Columns[0]];
        }

        return lastID;
    }
    public int SelectQuery (string commandText, out List<Dictionary<string,object>> data)
    {
        return SelectQuery (commandText, null, out data);
    }
    /// <summary>
    /// Returns the number of rows, not an ID.
    /// </summary>
    public int SelectQuery (string commandText, List<object> parameters, out List<Dictionary<string,object>> data)
    {
        int lastID = 0;
        data = new List<Dictionary<string, object>>() ;
        DataTable table = sqlBase.ExecuteQuery (commandText,parameters);
        data = table.GetResult();
        lastID = table.Rows.Count;
        return lastID;
    }

    /// <summary>
    /// EXECUTE THE SQL REQUEST
    /// use this method for non-query execution
    /// </summary>
    public void ExecuteNonQuery(string commandText)
    {
        sqlBase.ExecuteScript(commandText);
    }
    public void ExecuteNonQuery(string commandText , List<object> paras)
    {
        sqlBase.ExecuteNonQuery(commandText , paras);
    }


    public void DeleteDatabase()
    {
        sqlBase.DeleteDatabase();
    }


    /// <summary>
    /// Uses data from an sql command object to mirror the databse structure
    /// </summary>
    /// <param name="sqlFileContent">Sql file content.</param>
    public void MirrorDBFromSQLCommand(string sqlFileContent)
    {
        // The whole file content goes to the single-argument ExecuteNonQuery, which uses
        // ExecuteScript.
        ExecuteNonQuery(sqlFileContent);
    }

    /// <summary>
    /// Populates the class from reader data.
    /// </summary>
    /// <param name="reader">Reader.</param>
    /// <param name="dataContainer">Data container.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    private void populateClassFromReaderData<T>(DataRow reader, ref T dataContainer) where T : ASQLParsableData{
        // Properties are filled before OnSQLDataLoaded, so the hook sees the loaded values.
        dataContainer.LoadData<T>(reader);
        dataContainer.OnSQLDataLoaded();
    }

    /// <summary>
    /// Closes the database and releases everything from memory. Proper usage of this would be to call ClassName = null;
    /// </summary>
    public void CloseDB()
    {
        // The singleton survives closing. Call SQLInit again before querying, because GetInstance
        // does not reopen the database.
        sqlBase.Close();
        sqlBase = null;
        IsInitialized = false;
    }

    // インスタンス(このインスタンスのみでのみ使用される)
    static private SQLiteWrapper instance = null;
    #region Settings
    /// <summary>
    /// Only logs in Editor Mode.
    /// </summary>
    /// <param name="log">Log.</param>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void SQLLog(string log){
        UnityEngine.Debug.Log(log);
    }

    #endregion

    /// <summary>
    /// シングルトンパターン
    /// </summary>
    public static SQLiteWrapper GetInstance
    {
        get
        {
            // Created on first access with no locking. That first access opens the database.
            if (instance == null)
            {
                instance = new SQLiteWrapper();
            }
            return instance;
        }
    }
}
