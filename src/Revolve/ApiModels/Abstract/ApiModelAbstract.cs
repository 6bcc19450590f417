/*
 * Base for API model singletons. It passes string encoding and decoding of any type to an injected
 * IDataFormatter, logs errors through Unity, and treats only HTTP status 200 as success.
 */
using UnityEngine;
using Revolve.Utility.DataFormatter.Interface;
using Revolve.Utility.MonoBehaviour;

namespace Revolve.ApiModels.Abstract
{
	public class ApiModelAbstract<T> : Singleton<T> where T : class, new()
	{

		protected IDataFormatter dataFormatter;

		public ApiModelAbstract(IDataFormatter dataFormatter)
		{
			this.dataFormatter = dataFormatter;
		}

		public virtual string StringEncode<U>(U dataObject)
		{
			return dataFormatter.StringEncode<U>(dataObject);
		}

		public virtual U StringDecode<U>(string encodedObject)
		{
			return dataFormatter.StringDecode<U>(encodedObject);
		}

		protected virtual void OnError(System.Exception error)
		{
			UnityEngine.Debug.LogException(error);
		}

		public virtual bool CheckStatus(int statusCode)
		{
			// Other 2xx codes such as 201 or 204 return false.
			return statusCode == 200;
		}
	}
}
