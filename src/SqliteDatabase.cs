using System;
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
