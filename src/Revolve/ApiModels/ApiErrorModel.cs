/*
 * Carries an API error's HTTP status and its JSON-mapped body (code, message, transition) as an
 * exception whose Message prefers the body's message. NewTimeOutException builds a fixed error
 * with code "999", status 999 and the title transition.
 */
using System;

namespace Revolve.ApiModels {
	public class ApiException : System.Exception {

		/// <summary>
		/// Values for ApiExceptionModelData.TransitionCode.
		/// </summary>
		public const int TransitionCodeTitle = 0;
		public const int TransitionCodeMyPage = 1;

		public ApiException( ApiExceptionModelData data, int statusCode ) {
			HttpStatusCode = statusCode;
			this.ModelData = data;
		}

		public int HttpStatusCode { get; private set; }

		public ApiExceptionModelData ModelData { get; private set; }

		public override string Message {
			get {
				// A null or empty body message falls back to the base Exception message; ModelData
				// must be non-null here.
				return (!String.IsNullOrEmpty( ModelData.Message )) ? ModelData.Message : base.Message;
			}
		}

		/// <summary>
		/// タイムアウトエラー
		/// </summary>
		/// <returns>The time out exception.</returns>
		/// <param name="url">URL.</param>
		public static ApiException NewTimeOutException ( string url = "" ) {
			ApiExceptionModelData exceptionData = new ApiExceptionModelData();

			exceptionData.Code = "999";
			exceptionData.Message = "通信に失敗しました。";
			exceptionData.TransitionCode = TransitionCodeTitle;
			return new ApiException ( exceptionData, 999 );
		}
	}
	public class ApiExceptionModelData {
		/// <summary>
		/// Newtonsoft.Json maps the JSON keys code, message and transition onto these fields.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("code")]
		public String Code;
		[Newtonsoft.Json.JsonProperty("message")]
		public String Message;
		[Newtonsoft.Json.JsonProperty("transition")]
		public int TransitionCode;
	}
}
