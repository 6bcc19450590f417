/*
 * Singleton formatter that encodes objects to JSON text and decodes them back with Json.NET
 * default settings; both methods are virtual so they can be overridden.
 */
using Revolve.Utility.DataFormatter.Interface;

namespace Revolve.Utility.DataFormatter
{
	public class Json : Revolve.Utility.MonoBehaviour.Singleton<Json>, IDataFormatter
	{
		public virtual string StringEncode<T>(T dataObject)
		{
			return
				Newtonsoft.Json.JsonConvert.SerializeObject(
					dataObject
					);
		}

		public virtual T StringDecode<T>(string encodedObject)
		{
			return
				Newtonsoft.Json.JsonConvert.DeserializeObject<T>(
					encodedObject
					);
		}
	}


}
