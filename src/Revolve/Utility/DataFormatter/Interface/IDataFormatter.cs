namespace Revolve.Utility.DataFormatter.Interface
{
	/// <summary>
	/// Turns objects into strings and back; Json is the implementation the API models use.
	/// </summary>
	public interface IDataFormatter
	{
		string StringEncode<T>(T dataObject);

		T StringDecode<T>(string encodedObject);
	}
}
