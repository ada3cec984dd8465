/*
 * Wraps an HttpWebRequest to send one asynchronous HTTP request and report the outcome through
 * events. Send starts a one-shot timeout timer. It then either asks for the request stream, where
 * GetRequestStreamHandler writes Body and asks for the response, or asks for the response at once.
 * GetResponseHandler reads the whole body into a WebResponse and raises StatusChanged, Completed,
 * and then Succeeded or Failed. WebExceptions go to ResolveRequestException, and a timeout raises
 * only Failed. The callbacks run on other threads and coordinate through Timedout, _inProgress and
 * _invalidByError.
 */
using System.IO;
using System.Net;

using Tordedex.Library.Log;

namespace Tordedex.Library.Web
{
	using System;
	using System.Threading;

	public class WebRequest
	{
		#region HTTP Methods

		public const string METHOD_OPTIONS    = "OPTIONS";
		public const string METHOD_GET        = "GET";
		public const string METHOD_HEAD       = "HEAD";
		public const string METHOD_POST       = "POST";
		public const string METHOD_PUT        = "PUT";
		public const string METHOD_DELETE     = "DELETE";
		public const string METHOD_TRACE      = "TRACE";
		public const string METHOD_CONNECT    = "CONNECT";

		#endregion

		#region Handlers
		#region GetRequestBodyHandler

		/// <summary>
		/// Callback of BeginGetRequestStream; AsyncState is the WebRequest passed by Send. If the
		/// timeout already fired, it returns without writing. Otherwise it writes all of Body,
		/// closes the stream, and only then asks for the response with the same state.
		/// </summary>
		protected static void GetRequestStreamHandler(IAsyncResult result)
		{
			var request = (WebRequest) result.AsyncState;

			if (request.Logging)
				Logger.Debug("Next: Request Stream acquired!");
			if (request.Timedout)
				return;

			Stream requestStream = null;

			try
			{
				requestStream = request.HttpRequest.EndGetRequestStream(result);
				requestStream.Write (request.Body, 0, request.Body.Length);
				requestStream.Close ();

#pragma warning disable 618
				request.HttpRequest.BeginGetResponse(GetResponseHandler, request);
#pragma warning restore 618
			}
			catch (WebException we)
			{
				// Only WebException is caught here; any other exception thrown while writing is
				// not handled in this method.
				ResolveRequestException(request, we);
			}
			finally
			{
				if (requestStream != null)
					requestStream.Close ();
			}
		}

		#endregion

		#region GetResponseHandler

		/// <summary>
		/// Callback of BeginGetResponse; it returns at once when the timeout already fired, so a
		/// late response raises no events.
		/// </summary>
		protected static void GetResponseHandler(IAsyncResult result)
		{
			var request = (WebRequest) result.AsyncState;

			if (request.Logging)
				Logger.Debug("Next: Response acquired!");
			if (request.Timedout)
				return;

			Stream             httpResponseStream = null;
			StreamReader       httpResponseReader = null;

			try
			{
				// HttpWebRequest throws a WebException from EndGetResponse for 4xx and 5xx
				// statuses, with the response attached, so those normally reach
				// ResolveRequestException rather than the branches below.
				request.HttpResponse = (HttpWebResponse) request.HttpRequest.EndGetResponse(result);
				httpResponseStream = request.HttpResponse.GetResponseStream();
				httpResponseReader = new StreamReader(httpResponseStream);

				string responseString = httpResponseReader.ReadToEnd();
				httpResponseReader.Close();

				request.Response = new WebResponse(responseString, request);
				// Status name, then number; for example, HttpStatusCode.OK gives OK 200.
				request.Response.Message = request.HttpResponse.StatusCode + " " + (int)request.HttpResponse.StatusCode;
				request.Response.StatusType = WebResponseStatusType.HttpStatus;
				request.Response.HttpStatus = request.HttpResponse.StatusCode;

				httpResponseStream.Close();

				// Cleared before any event is raised, so handlers already see the request as
				// finished.
				request._inProgress = false;

				if (!request.Timedout && request.Response.HttpStatus != 0)
					request.OnStatusChanged();

				// A status below 400 counts as success, so 204 raises Completed then Succeeded;
				// 400 or above, or 0, raises Completed then Failed. Both branches are skipped if
				// the timeout fired meanwhile.
				if (!request.Timedout && request.Response.HttpStatus < HttpStatusCode.BadRequest && request.Response.HttpStatus != 0)
				{
					request.OnCompleted();
					request.OnSucceeded();
				}
				else if (!request.Timedout && (request.Response.HttpStatus >= HttpStatusCode.BadRequest || request.Response.HttpStatus == 0))
				{
					request.OnCompleted();
					request.OnFailed();
				}
			}
			catch (WebException we)
			{
				ResolveRequestException(request, we);
			}
			finally
			{
				if (httpResponseStream != null)
					httpResponseStream.Close ();
				if (httpResponseReader != null)
					httpResponseReader.Close ();
				// The HttpWebResponse is closed only here, after the events, so handlers can still
				// read live fields such as Response.Headers during them; afterwards only the
				// copied Body, Message and HttpStatus stay usable.
				if (request.HttpResponse != null)
					request.HttpResponse.Close ();
			}
		}

		#endregion

		#region ResolveRequestException

		/// <summary>
		/// Builds a Response with an empty body from a WebException and reports failure. It sets
		/// _invalidByError, which makes Send throw until Dispose clears it.
		/// </summary>
		protected static void ResolveRequestException(WebRequest request, WebException e)
		{
			if (request.Logging)
				Logger.Debug ("Caught Exception in Response Acquisition! " + e.Message);

			request._invalidByError = true;
			request.Response = new WebResponse(string.Empty, request);
			request.Response.Message = e.Message;
			request.Response.Exception = e;

			var httpResponse = e.Response as HttpWebResponse;

			if (httpResponse != null) // That means the server returned 40x/50x HTTP status code
			{
				request.HttpResponse = httpResponse;
				request.Response.StatusType = WebResponseStatusType.HttpStatus;
				request.Response.HttpStatus = httpResponse.StatusCode;
			}
			else // That means the request was not completed
			{
				request.Response.StatusType = WebResponseStatusType.WebExceptionStatus;
				request.Response.ExceptionStatus = e.Status;
			}

			request._inProgress = false;

			// StatusChanged is raised only when the server answered with a status, so a
			// connection-level failure raises just Completed and Failed. If the timeout already
			// fired, all three are skipped because TimeoutTimerElapsed has reported the outcome.
			if (request.Response.StatusType == WebResponseStatusType.HttpStatus && !request.Timedout)
				request.OnStatusChanged();

			if (!request.Timedout)
			{
				request.OnCompleted();
				request.OnFailed();
			}
		}

		#endregion
		#endregion
		#region Events

		public delegate void WebRequestEventHandler           (object sender, WebRequestEventArgs eventArgs);
		/// <summary>
		/// Type of the callback handed to WebRequestEventArgs, so that a handler can set this
		/// request's suppression flag.
		/// </summary>
		public delegate void SupressEventHandler              (bool supressEvents);

		/// <summary>
		/// Raised on a normal reply or on an HTTP error reply, before Completed; suppression does
		/// not affect it.
		/// </summary>
		public event WebRequestEventHandler StatusChanged;

		public event WebRequestEventHandler Completed;
		public event WebRequestEventHandler Succeeded;
		public event WebRequestEventHandler Failed;

		public event WebRequestEventHandler Aborted;

		#endregion
		#region Properties

		#region HttpRequest properties

		/// <summary>
		/// These forward straight to HttpRequest, so they must be set before Send, and they throw
		/// NullReferenceException after Dispose has cleared HttpRequest.
		/// </summary>
		public string            UserAgent            { get { return HttpRequest.UserAgent;    }   set { HttpRequest.UserAgent = value;    } }
		public string            ContentType          { get { return HttpRequest.ContentType;  }   set { HttpRequest.ContentType = value;  } }
		public long              ContentLength        { get { return HttpRequest.ContentLength; }  set { HttpRequest.ContentLength = value; } }
		public string           Method               { get { return HttpRequest.Method;       }  set { HttpRequest.Method = value;       } }
		public ICredentials     Credentials          { get { return HttpRequest.Credentials;  }  set { HttpRequest.Credentials = value;  } }
		public WebHeaderCollection Headers            { get { return HttpRequest.Headers;      }  set { HttpRequest.Headers = value;      } }

		#endregion
		#region HttpResponse properties

		/// <summary>
		/// Reports Accepted whenever no HttpWebResponse exists, including after a timeout or a
		/// connection failure. Otherwise it gives the code copied into Response, which stays
		/// readable after the HttpWebResponse is closed.
		/// </summary>
		public HttpStatusCode StatusCode { get { return HttpResponse != null && Response != null ? Response.HttpStatus : HttpStatusCode.Accepted; } }

		#endregion
		#region General properties

		public bool Logging { get; set; }
		public string Url { get; protected set; }
		/// <summary>
		/// Set by the timeout callback and cleared when Send starts a new timer; both async
		/// handlers check it and drop late results.
		/// </summary>
		public bool Timedout { get; protected set; }
		public WebResponse Response { get; protected set; }
		public HttpWebRequest HttpRequest { get; protected set; }
		public HttpWebResponse HttpResponse { get; protected set; }

		/// <summary>
		/// Seconds before the request is aborted, capped at 100, so 300 becomes 100. It is read
		/// when Send starts the timer. A value of 0 fires at once, and any negative value makes the
		/// timer constructor throw ArgumentOutOfRangeException after the multiplication by 1000.
		/// </summary>
		public int Timeout 
		{
			get { return _timeout; }
			set { _timeout = Math.Min(value, 100); }
		}

		public bool HasResponse { get { return Response != null; } }
		/// <summary>
		/// A null or empty Body makes Send skip the request stream and ask for the response
		/// directly.
		/// </summary>
		public byte[] Body
		{
			get { return _body; }
			set { _body = value; }
		}

		#endregion
		#endregion

		private byte[] _body;
		protected bool _inProgress;
		protected bool _invalidByError;
		protected bool _supressEvents; // Events that will be suppressed if true (note StatusChanged and Aborted are not affected by this)
		/// <summary>
		/// This is System.Threading.Timer, brought in by the using inside the namespace, not the
		/// library's own Timer.
		/// </summary>
		protected Timer  _timeoutTimer;
		protected int _timeout;

		/// <summary>
		/// System.Net.WebRequest is spelled out because this class has the same name. The cast
		/// needs an http or https Url; other schemes give a different request type and make the
		/// cast throw InvalidCastException.
		/// </summary>
		public WebRequest (string url)
		{
			Url = url;
			Logging = false;
			Timeout = 15;
			Timedout = false;
			_body = null;
			_supressEvents = false;
			_inProgress = false;
			_invalidByError = false;

			HttpRequest = (HttpWebRequest) System.Net.WebRequest.Create(Url);
		}

		/// <summary>
		/// Clears _inProgress before calling Dispose, so Dispose does its cleanup instead of
		/// calling Abort again; without that step, the two methods would call each other endlessly.
		/// Aborted is raised before the subscribers are removed.
		/// </summary>
		public virtual void Abort()
		{
			if (Logging)
				Logger.Debug("Aborting Request To: " + Url);

			_inProgress = false;

			OnAborted();

			Dispose ();
		}

		/// <summary>
		/// Cancels the transfer and closes the response but keeps Url, Body, the Response object
		/// and the subscribers. It leaves _invalidByError and Timedout as they are.
		/// </summary>
		public virtual void Reset()
		{
			_inProgress = false;

			if (HttpRequest != null)
				HttpRequest.Abort ();

			if (HttpResponse != null)
				HttpResponse.Close ();

			if (Response != null)
				Response.Reset ();

			ResetTimeoutTimer ();
		}

		/// <summary>
		/// While a request is running, it hands over to Abort, which raises Aborted and calls back
		/// here with _inProgress cleared to do the cleanup below.
		/// </summary>
		public virtual void Dispose()
		{
			if (_inProgress)
			{
				Abort();
				return; // Do not delete any associated references
			}

			if (Logging)
				Logger.Debug ("Disposing WebRequest To " + Url);

			ResetTimeoutTimer ();

			Url = string.Empty;
			Logging = false;
			Timeout = 15;
			Timedout = false;
			Body = null;

			_supressEvents = false;
			_inProgress = false;
			_invalidByError = false;

			if (HttpRequest != null)
			{
				HttpRequest.Abort ();
				HttpRequest = null;
			}

			if (HttpResponse != null)
			{
				HttpResponse.Close ();
				HttpResponse = null;
			}

			if (Response != null)
			{
				Response.Reset ();
				Response = null;
			}

			// Removing all subscribers means a reused object starts with no handlers.
			StatusChanged = null;
			Completed = null;
			Succeeded = null;
			Failed = null;
			Aborted = null;
		}

		/// <summary>
		/// Sends the same Body again on a fresh HttpWebRequest to the same Url, with the previous
		/// request's Method, ContentType, UserAgent and Credentials.
		/// </summary>
		public virtual void Resend()
		{
			// Reset aborts the old request before its settings are copied. Send still throws if an
			// earlier WebException set _invalidByError.
			Reset ();

			var previous = HttpRequest;
			HttpRequest = (HttpWebRequest) System.Net.WebRequest.Create(Url);
			Method = previous.Method;
			ContentType = previous.ContentType;
			UserAgent = previous.UserAgent;
			Credentials = previous.Credentials;

			Send ();
		}

		public virtual void Send(string body) 
		{
			// Encoded as UTF-8; a null string makes GetBytes throw ArgumentNullException before
			// anything is sent.
			Body = System.Text.Encoding.UTF8.GetBytes (body);

			Send ();
		}

		public virtual void Send (byte[] body) 
		{
			Body = body;
			
			Send ();
		}

		/// <summary>
		/// Throws InvalidOperationException while a send is running or after a WebException, and
		/// leaves the state untouched.
		/// </summary>
		public virtual void Send()
		{
			if (_inProgress || _invalidByError)
			{
				if (Logging)
					Logger.Error("Could not Send the request it is allready InProgress(" + _inProgress + ") or InvalidByError(" + _invalidByError + ")");

				throw new InvalidOperationException("Could not Send the request it is allready InProgress(" + _inProgress + ") or InvalidByError(" + _invalidByError + ")");
			}

			// The flag is set and the timer started before the async call, so the timeout covers
			// the stream and the response alike.
			_inProgress = true;
			InitializeTimeoutTimer ();

			if (Logging)
				Logger.Debug("Sending Request...");

			if (Body != null && Body.Length != 0)
			{
				if (Logging)
					Logger.Debug("Next: Requesting Request Stream");

#pragma warning disable 618
				HttpRequest.BeginGetRequestStream(GetRequestStreamHandler, this);
#pragma warning restore 618
			}
			else // sending a body-less request
			{
				if (Logging)
					Logger.Debug("Next: Requesting Response (body-less request)");

#pragma warning disable 618
				HttpRequest.BeginGetResponse(GetResponseHandler, this);
#pragma warning restore 618
			}
		}

		/// <summary>
		/// Disposes any earlier timer and clears Timedout, so a resent request starts fresh.
		/// </summary>
		protected virtual void InitializeTimeoutTimer()
		{
			
			ResetTimeoutTimer ();
			Timedout = false;

			// One-shot timer: an infinite period disables repeats. Its due time is Timeout seconds,
			// e.g. 15 gives 15000 ms. The callback runs on a thread-pool thread, so it can overlap
			// the async callbacks.
			_timeoutTimer = new Timer((state) => TimeoutTimerElapsed(this), this, Timeout * 1000, System.Threading.Timeout.Infinite);
		}

		protected virtual void ResetTimeoutTimer()
		{
			// Taken in one step, so two threads cannot both dispose it.
			var timer = Interlocked.Exchange(ref _timeoutTimer, null);
			if (timer != null)
			{
				timer.Dispose ();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Timedout is set before Abort, so a handler woken by the
		/// abort, or one still in flight, either returns early or, in ResolveRequestException,
		/// raises no events.
		/// </summary>
		protected virtual void TimeoutTimerElapsed(WebRequest sender)
		{
			if (Logging)
				Logger.Debug ("Request Timedout! Url: " + Url);

			Timedout = true;
			HttpRequest.Abort ();
			ResetTimeoutTimer ();
			// Cleared before Failed is raised, as in GetResponseHandler.
			_inProgress = false;

			ErrorOnTimeout ();
		}

		/// <summary>
		/// Reports the timeout as HTTP 408 with the Message RequestTimeout 408, and raises only
		/// Failed, not StatusChanged or Completed.
		/// </summary>
		protected virtual void ErrorOnTimeout()
		{
			Response = new WebResponse(string.Empty, this);
			Response.StatusType = WebResponseStatusType.HttpStatus;
			Response.HttpStatus = HttpStatusCode.RequestTimeout;
			Response.Message = HttpStatusCode.RequestTimeout + " " + (int)HttpStatusCode.RequestTimeout;

			if (HttpResponse != null)
			{
				HttpResponse.Close ();
			}

			OnFailed ();
		}

		/// <summary>
		/// Given to the event args of Aborted, StatusChanged and Completed. Setting SupressEvents
		/// to true in one of them stops the later Completed, Succeeded and Failed events, and the
		/// flag stays set until Dispose.
		/// </summary>
		protected virtual void SupressEventsHandler(bool supressEvents) 
		{
			_supressEvents = supressEvents;
		}

		/// <summary>
		/// Every raiser disposes the timeout timer first, so no timeout can fire after an outcome
		/// has been reported.
		/// </summary>
		protected virtual void OnAborted()
		{
			ResetTimeoutTimer ();
			if (Aborted != null)
				Aborted (this, new WebRequestEventArgs (this, SupressEventsHandler));
		}

		protected virtual void OnStatusChanged()
		{
			ResetTimeoutTimer ();
			if (StatusChanged != null)
				StatusChanged (this, new WebRequestEventArgs (this, SupressEventsHandler));
		}

		protected virtual void OnCompleted()
		{
			ResetTimeoutTimer ();
			if (_supressEvents)
				return;

			if (Completed != null)
				Completed (this, new WebRequestEventArgs(this, SupressEventsHandler));
		}

		/// <summary>
		/// Its event args carry no suppression callback, so setting SupressEvents there changes
		/// nothing on the request.
		/// </summary>
		protected virtual void OnSucceeded()
		{
			ResetTimeoutTimer ();
			if (_supressEvents)
				return;

			if (Succeeded != null)
				Succeeded (this, new WebRequestEventArgs(this));
		}

		protected virtual void OnFailed()
		{
			ResetTimeoutTimer ();
			if (_supressEvents)
				return;

			if (Failed != null)
				Failed (this, new WebRequestEventArgs(this));
		}
	}
}
