/*
 * Tests WebRequest against a local HttpListener, which each test class instance starts on a free
 * port and closes in Dispose. The server answers every request with its method and a body chosen
 * by the path. Each test records the request's events in a BlockingCollection as they come and
 * then takes them one by one with a timeout. This checks both the order and the content of
 * StatusChanged, Completed, Succeeded, Failed and Aborted.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using WebRequest = Tordedex.Library.Web.WebRequest;
using WebRequestEventArgs = Tordedex.Library.Web.WebRequestEventArgs;
using WebResponseStatusType = Tordedex.Library.Web.WebResponseStatusType;

namespace Tordedex.Tests.Library
{
	/// <summary>
	/// Runs the requests against an HttpListener on 127.0.0.1 that the test class starts.
	/// </summary>
	public class WebRequestTests : IDisposable
	{
		private const int WaitMilliseconds = 20000;
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _baseUrl;
		/// <summary>
		/// Belongs to one instance, and xUnit makes a new instance per test, so /count starts at
		/// answer 1 in each test.
		/// </summary>
		private int _counted;

		public WebRequestTests()
		{
			_baseUrl = "http://127.0.0.1:" + FreePort() + "/";
			_listener.Prefixes.Add(_baseUrl);
			_listener.Start();
			Task.Run(Serve);
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free port. The probe is stopped so the port can be
			// taken by the listener or, in one test, left with nothing listening.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				// GetContextAsync throws once Dispose has closed the listener, which ends the
				// loop.
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				// Each request is answered on its own task so that /slow does not hold up the
				// others.
				_ = Task.Run(() => Answer(context));
			}
		}

		private async Task Answer(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath;
			// The body is the path unless a path below replaces it. "/hello" answers "GET /hello",
			// "/echo" the request body, "/count" a running count, "/missing" a 404, and "/slow"
			// answers after five seconds.
			var body = path;
			if (path == "/echo") body = new StreamReader(context.Request.InputStream).ReadToEnd();
			if (path == "/count") body = "answer " + Interlocked.Increment(ref _counted);
			if (path == "/missing") context.Response.StatusCode = 404;
			if (path == "/slow") await Task.Delay(5000);
			context.Response.ContentType = "text/plain";

			// Write errors are swallowed because a client that timed out or aborted may already
			// have closed the connection.
			try
			{
				var bytes = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + body);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		private static BlockingCollection<string> Record(WebRequest request)
		{
			var events = new BlockingCollection<string>();
			request.StatusChanged += (sender, e) => events.Add("StatusChanged");
			request.Completed += (sender, e) => events.Add("Completed");
			// Records the response message, such as "OK 200", followed by the body.
			request.Succeeded += (sender, e) => events.Add("Succeeded " + e.Response.Message + " " + e.Response.Body);
			request.Failed += (sender, e) => events.Add("Failed " + e.Response.Message);
			request.Aborted += (sender, e) => events.Add("Aborted");
			return events;
		}

		// Reads the header-related properties inside the handler, as a user would.
		private static string Headers(WebRequestEventArgs e)
		{
			// Returns the exception's type name instead of throwing, so a failing read shows up as
			// a wrong event rather than as an exception inside the handler.
			try { return e.Response.StatusDescription + " " + e.Response.ContentType + " " + e.Response.Method; }
			catch (Exception ex) { return ex.GetType().Name; }
		}

		private static string Next(BlockingCollection<string> events)
		{
			string next;
			// TryTake waits up to WaitMilliseconds, and false means the event never came.
			Assert.True(events.TryTake(out next, WaitMilliseconds), "no event came");
			return next;
		}

		[Fact]
		public void GetAnsweredOkRaisesStatusChangedCompletedAndSucceeded()
		{
			var request = new WebRequest(_baseUrl + "hello");
			var events = Record(request);
			// Added after Record, so its entry follows the Succeeded entry.
			request.Succeeded += (sender, e) => events.Add(Headers(e));
			request.Send();

			Assert.Equal("StatusChanged", Next(events));
			Assert.Equal("Completed", Next(events));
			Assert.Equal("Succeeded OK 200 GET /hello", Next(events));
			Assert.Equal("OK text/plain GET", Next(events));
			Assert.Equal(HttpStatusCode.OK, request.Response.HttpStatus);

			// Once the response is closed (Headers then gives null), StatusCode still gives the code.
			SpinWait.SpinUntil(() => request.Response.Headers == null, WaitMilliseconds);
			Assert.Equal(HttpStatusCode.OK, request.StatusCode);
		}

		[Fact]
		public void PostSendsItsBody()
		{
			var request = new WebRequest(_baseUrl + "echo");
			var events = Record(request);
			request.Method = WebRequest.METHOD_POST;
			request.Send("posted body");

			Assert.Equal("StatusChanged", Next(events));
			Assert.Equal("Completed", Next(events));
			Assert.Equal("Succeeded OK 200 POST posted body", Next(events));
		}

		[Fact]
		public void NotFoundFailsWithItsStatusAndTheRequestCannotBeSentAgain()
		{
			var request = new WebRequest(_baseUrl + "missing");
			var events = Record(request);
			request.Failed += (sender, e) => events.Add(Headers(e));
			request.Send();

			Assert.Equal("StatusChanged", Next(events));
			Assert.Equal("Completed", Next(events));
			Assert.StartsWith("Failed", Next(events));
			Assert.Equal("Not Found text/plain GET", Next(events));
			Assert.Equal(WebResponseStatusType.HttpStatus, request.Response.StatusType);
			Assert.Equal(HttpStatusCode.NotFound, request.Response.HttpStatus);
			Assert.Throws<InvalidOperationException>(() => request.Send());
		}

		[Fact]
		public void NothingListeningFailsWithAWebExceptionStatus()
		{
			// A fresh free port with nothing listening. No StatusChanged arrives, Completed comes
			// first, and the failure is a WebExceptionStatus rather than an HTTP status.
			var request = new WebRequest("http://127.0.0.1:" + FreePort() + "/");
			var events = Record(request);
			request.Send();

			Assert.Equal("Completed", Next(events));
			Assert.StartsWith("Failed", Next(events));
			Assert.Equal(WebResponseStatusType.WebExceptionStatus, request.Response.StatusType);
			Assert.NotEqual(WebExceptionStatus.Success, request.Response.ExceptionStatus);
		}

		[Fact]
		public void ServerSlowerThanTheTimeoutFailsWithRequestTimeout()
		{
			var request = new WebRequest(_baseUrl + "slow");
			var events = Record(request);
			// Much shorter than the five-second /slow answer, so the request fails with 408 before
			// any StatusChanged or Completed.
			request.Timeout = 1;
			// A Failed handler may dispose the request: it is no longer in progress, so no Aborted.
			request.Failed += (sender, e) => { events.Add(e.Response.HttpStatus + ", then Dispose"); request.Dispose(); };
			request.Send();

			Assert.Equal("Failed RequestTimeout 408", Next(events));
			Assert.Equal("RequestTimeout, then Dispose", Next(events));
			Assert.False(events.TryTake(out _, 500));
		}

		[Fact]
		public void AbortRaisesAborted()
		{
			var request = new WebRequest(_baseUrl + "slow");
			var events = Record(request);
			request.Send();
			// Aborting while /slow is still pending makes Aborted the first event and clears
			// HttpRequest.
			request.Abort();

			Assert.Equal("Aborted", Next(events));
			Assert.Null(request.HttpRequest);
		}

		[Fact]
		public void ResendSendsTheSameRequestAgain()
		{
			var request = new WebRequest(_baseUrl + "count");
			var events = Record(request);
			request.Method = WebRequest.METHOD_PUT;
			request.Send("first");
			Assert.Equal("StatusChanged", Next(events));
			Assert.Equal("Completed", Next(events));
			Assert.Equal("Succeeded OK 200 PUT answer 1", Next(events));

			// The counter reaching 2 shows that a second request reached the server, with the PUT
			// method kept.
			request.Resend();
			Assert.Equal("StatusChanged", Next(events));
			Assert.Equal("Completed", Next(events));
			Assert.Equal("Succeeded OK 200 PUT answer 2", Next(events));
		}
	}
}
