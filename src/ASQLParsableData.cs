using System.Linq;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Parsable data class to be inherited from for any data loaded using ASQLParsableData.
/// </summary>
public class ASQLParsableData
{

	/// <summary>
	/// Delimiter used to join keys.
	/// </summary>
	public const string COL_SP = "|";

	/// <summary>
	/// Loads a value from the database into this ASQLParsable object
	/// </summary>
	/// <param name="reader"> Row read from the database </param>
	public virtual void LoadData<T>(DataRow reader) where T : ASQLParsableData {
		
		// Each column is matched to a public instance property of T by name, ignoring case.
		foreach(KeyValuePair<string, object> entry in reader ){
			
			string fieldName = entry.Key;

			PropertyInfo property = typeof(T).GetProperty(fieldName,
			                                              BindingFlags.IgnoreCase | BindingFlags.Public |
			                                              BindingFlags.Instance);
			if(property!=null){
				// The value is assigned as stored, with no conversion, so the property type must
				// match the stored value's type or SetValue throws.
				property.SetValue(this, entry.Value, null);
			}
			else{
				// An unmatched column is only logged, and the remaining columns still load.
				UnityEngine.Debug.LogWarning("field found in DB not reflected in class. property : "+fieldName+" in class : "+typeof(T).ToString());
			}
		}
	}

	/// <summary>
	/// Raises the SQL data loaded event.
	/// </summary>
	public virtual void OnSQLDataLoaded() {
	}
	/// <summary>
	/// Combines keys in to a ASQLparsable key.
	/// </summary>
	public static string JoinKeys(params string[] keys){
		// Example: JoinKeys("10", "3") gives "10|3".
		return string.Join(COL_SP, keys);
	}
}
