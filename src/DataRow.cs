using System.Collections.Generic;


/// <summary>
/// Represents a data row from an Sql Data Table
/// </summary>
public class DataRow : Dictionary<string, object>
{
	public DataRow() : base() { }
	/// <summary>
	/// Accessor of an object by its column name
	/// </summary>
	/// <param name="column"></param>
	/// <returns></returns>
	public new object this[string column]
	{
		get
		{
			// A missing column reads as null instead of throwing KeyNotFoundException.
			return (ContainsKey(column)) ? base[column] : null;
		}
		// Setting an unknown column adds it. This indexer hides the base one, so it only applies
		// through a DataRow reference.
		set
		{
			if (ContainsKey(column))
				base[column] = value;
			else
				Add(column, value);
		}
	}
}
