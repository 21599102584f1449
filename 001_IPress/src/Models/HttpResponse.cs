/*
 * Wraps the outcome of an HTTP call as a result flag plus an optional status code; the generic
 * subclass adds typed content.
 */
using System.Net;

namespace IPress.Models
{
	public class HttpResponse
	{
		public HttpResponse()
		{
		}

		/// <summary>
		/// Each read creates a new instance, so a caller can modify it without affecting any other
		/// caller.
		/// </summary>
		public static HttpResponse Successful => new HttpResponse { Result = HttpResult.Ok };

		public static HttpResponse Unsuccessful => new HttpResponse { Result = HttpResult.Failed };

		public HttpResult Result { get; set; }

		public HttpStatusCode? StatusCode { get; set; }
	}

	public class HttpResponse<T> : HttpResponse
	{
		public HttpResponse()
		{
		}

		public HttpResponse(T content)
		{
			Result = HttpResult.Ok;
			Content = content;
		}

		public static HttpResponse<T> SuccessfulResponse => new HttpResponse<T> { Result = HttpResult.Ok };

		public static HttpResponse<T> UnsuccessfulResponse => new HttpResponse<T> { Result = HttpResult.Failed };

		public T Content { get; set; }
	}
}
