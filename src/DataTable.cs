using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the rows and columns of a query result
/// </summary>
public class DataTable
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DataTable"/> class.
	/// </summary>
	public DataTable()
	{
		Columns = new List<string>();
		Rows = new List<DataRow>();
	}

	/// <summary>
	/// Gets or sets the columns.
	/// </summary>
	/// <value>The columns.</value>
	public List<string> Columns {get;set;}

	/// <summary>
	/// Gets or sets the rows.
	/// </summary>
	/// <value>The rows.</value>
	public List<DataRow> Rows {get;set;}

	/// <summary>
	/// Accessor a rows from its row number
	/// </summary>
	/// <param name="row"></param>
	/// <returns></returns>
	public DataRow this[ int row ]
	{
		get
		{
			return Rows[row];
		}
	}
	/// <summary>
	/// returns the corresponding list of Dictionaries
	/// </summary>
	/// <returns></returns>
	public List<Dictionary<string,object>> GetResult()
	{
		// Rows are added by reference, so editing a returned dictionary edits this table's row.
		List<Dictionary<string, object>> result = new List<Dictionary<string, object>>() ;
		Rows.ForEach(x=>result.Add(x));
		return result;
	}

	/// <summary>
	/// Adds a DataRow from an object array
	/// </summary>
	/// <param name="values"></param>
	public void AddRow(object[] values)
	{
		// Values map to Columns by position, so Columns must be filled before any row is added.
		if(values.Length != Columns.Count)
			throw new IndexOutOfRangeException("The number of values in the row must match the number of column");

		DataRow row = new DataRow();
		for (int i = 0; i < values.Length; i++)
			row[Columns[i]] = values[i];
		Rows.Add(row);
	}
}
