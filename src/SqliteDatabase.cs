using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Thrown on a database error
/// </summary>
public class SqliteException : System.Exception
{
	/// <summary>
	/// Used to instantiate an exception object with a given message
	/// </summary>
	/// <param name="message"></param>
	public SqliteException ( string message ) : base (message) {}
}
/// <summary>
/// A SQLite database file, run through Microsoft.Data.Sqlite. Values come back as long, double, string,
/// byte[] or null, as SQLite stores them.
/// </summary>
public class SqliteDatabase
{
	private string pathDB;
	private Microsoft.Data.Sqlite.SqliteConnection connection;

	/// <summary>
	/// Opens (or creates) the database file at the given path.
	/// </summary>
	public SqliteDatabase ( string dbName )
	{
		pathDB = dbName;
		Open ();
	}

	private void Open ()
	{
		try {
			connection = new Microsoft.Data.Sqlite.SqliteConnection ("Data Source=" + pathDB);
			connection.Open ();
		} catch (Microsoft.Data.Sqlite.SqliteException e) {
			throw new SqliteException ("Could not open database file: " + pathDB + " " + e.Message);
		}
	}

	/// <summary>
	/// Runs a query and returns its rows; parameters (may be null) bind to the query's ? marks in order.
	/// </summary>
	public DataTable ExecuteQuery ( string query, List<object> parameters )
	{
		var dataTable = new DataTable ();
		Run (query, parameters, command => {
			using (var reader = command.ExecuteReader ()) {
				for (int i = 0; i < reader.FieldCount; i++)
					dataTable.Columns.Add (reader.GetName (i));
				while (reader.Read ()) {
					var values = new object[reader.FieldCount];
					for (int i = 0; i < reader.FieldCount; i++)
						values[i] = reader.IsDBNull (i) ? null : reader.GetValue (i);
					dataTable.AddRow (values);
				}
			}
		});
		return dataTable;
	}

	/// <summary>
	/// Runs one statement with parameters bound to its ? marks in order.
	/// </summary>
	public void ExecuteNonQuery ( string query, List<object> parameters )
	{
		Run (query, parameters, command => command.ExecuteNonQuery ());
	}

	/// <summary>
	/// Runs every statement of the text, one after the other.
	/// </summary>
	public void ExecuteScript ( string script )
	{
		Run (script, null, command => command.ExecuteNonQuery ());
	}

	private void Run ( string query, List<object> parameters, Action<Microsoft.Data.Sqlite.SqliteCommand> action )
	{
		if (connection == null)
			throw new SqliteException ("SQLite database is not open.");
		try {
			using (var command = connection.CreateCommand ()) {
				command.CommandText = parameters == null ? query : NumberParameters (query);
				if (parameters != null) {
					for (int i = 0; i < parameters.Count; i++)
						command.Parameters.AddWithValue ("?" + (i + 1), parameters[i] ?? DBNull.Value);
				}
				action (command);
			}
		} catch (Microsoft.Data.Sqlite.SqliteException e) {
			throw new SqliteException ("SQLite error: " + e.Message + " (" + query + ")");
		}
	}

	/// <summary>
	/// Gives each ? mark outside quotes its number (?1, ?2 ...), the form Microsoft.Data.Sqlite binds by name.
	/// </summary>
	private static string NumberParameters ( string query )
	{
		var result = new System.Text.StringBuilder ();
		char quote = '\0';
		int number = 0;
		foreach (char c in query) {
			if (quote != '\0') {
				if (c == quote) quote = '\0';
			} else if (c == '\'' || c == '"') {
				quote = c;
			} else if (c == '?') {
				result.Append ('?').Append (++number);
				continue;
			}
			result.Append (c);
		}
		return result.ToString ();
	}

	/// <summary>
	/// Closes the database and deletes its file.
	/// </summary>
	public void DeleteDatabase ()
	{
		Close ();
		File.Delete (pathDB);
	}

	public void Close ()
	{
		if (connection != null) {
			connection.Dispose ();
			connection = null;
		}
	}
}

/// <summary>
/// Sqlite3 local DB for devices
/// </summary>
public static class SQLiteStartUp{
	/// <summary>
	/// Set before the copy starts, so setup runs once per process and a failed copy is not retried
	/// in the same run.
	/// </summary>
	private static bool isCall = false;
	/// <summary>
	/// アプリ起動時にDBを吐き出し
	/// </summary>
	public static void SetUpDb(){
		if (isCall)
			return;
		isCall = true;

		string path = System.IO.Path.Combine(SQLiteWrapperSettings.GetDBPath(),"mast-DB.db");
		string data = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath,"mast-DB.db");
		// An existing database on the device is never overwritten, so a newer bundled file does
		// not replace it.
		if(!File.Exists(path)) {
	        if ( data.Contains( "://" ) ) {
	            UnityEngine.WWW www = new UnityEngine.WWW( data );
				while ( !www.isDone ) {
				}
				// On a load error nothing is written and nothing is logged.
				if ( string.IsNullOrEmpty( www.error ) ) {
					File.WriteAllBytes( path, www.bytes );
				}
			}
			else if (File.Exists(data))
			{
				File.Copy(data,path,true);
			}
			else
			{
				UnityEngine.Debug.Log ("ERROR: the file DB doesn't exist in the StreamingAssets Folder, please copy it there.");
			}
		}

		// The wrapper is created only after the copy step, so it opens the copied file.
		SQLiteWrapper sql = SQLiteWrapper.GetInstance;

	}
}
