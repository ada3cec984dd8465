/*
 * Holds the outcome of one WebRequest: the body text and a status copied either from the HTTP
 * reply or from a WebException, with StatusType telling which of HttpStatus and ExceptionStatus
 * applies. The other properties read through Request.HttpResponse each time, so they give real
 * values only while that response is set and open. When it is missing, the string properties
 * return placeholder text, and the rest return 0 or null on any exception.
 */
using System;
using System.Net;
using Tordedex.Library.Log;

namespace Tordedex.Library.Web
{
	public enum WebResponseStatusType
	{
		HttpStatus,
		WebExceptionStatus
	}

	public class WebResponse
	{
		public string StatusDescription { get { return !HasHttpResponse ? "HttpResponse is null. StatusDescription n/a." : Request.HttpResponse.StatusDescription;  } }
		public string ContentType { get { return !HasHttpResponse ? "HttpResponse is null. ContentType n/a." : Request.HttpResponse.ContentType;  } }
		public string Method { get { return !HasHttpResponse ? "HttpResponse is null. Method n/a." : Request.HttpResponse.Method; } }
		public long ContentLength
		{
			get
			{
				try
				{
					return Request.HttpResponse.ContentLength;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}
		public Uri ResponseUri
		{
			get
			{
				try
				{
					return Request.HttpResponse.ResponseUri;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
		public CookieCollection Cookies
		{
			get
			{
				try
				{
					return Request.HttpResponse.Cookies;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
		public WebHeaderCollection Headers  
		{ 
			get 
			{
				try
				{
					return Request.HttpResponse.Headers;
				}
				catch (Exception)
				{
					return null;
				}

			} 
		}

		public WebResponseStatusType StatusType { get; set; }
		public HttpStatusCode HttpStatus { get; set; }
		public WebExceptionStatus ExceptionStatus { get; set; }
		public string Body { get; protected set; }
		public string Message { get; set; }
		public WebException Exception { get; protected internal set; }
		public WebRequest Request { get; protected set; }
		public bool HasHttpResponse { get { return Request != null && Request.HttpResponse != null; } }

		public WebResponse (string body, WebRequest request)
		{
			Body = body;
			Request = request;
		}

		/// <summary>
		/// Drops the link to the request, so HasHttpResponse turns false, and sets HttpStatus to 0,
		/// which the request's handlers treat as no status.
		/// </summary>
		public void Reset()
		{
			Body = string.Empty;
			Message = string.Empty;
			Request = null;
			StatusType = WebResponseStatusType.HttpStatus;
			HttpStatus = 0;
			ExceptionStatus = WebExceptionStatus.Success;
		}
	}
}
