/*
 * Event data giving the request and its current Response. Setting SupressEvents forwards the value
 * to the request's callback when one was supplied, which silences the later Completed, Succeeded
 * and Failed events. The public constructor supplies no callback.
 */
using System;

namespace Tordedex.Library.Web
{
	public class WebRequestEventArgs : EventArgs
	{
		protected bool _supressEvents;

		public WebRequest Request { get; protected set; }
		public WebResponse Response { get { return Request.Response; } }

		public bool SupressEvents
		{
			get
			{
				return _supressEvents;
			}
			set
			{
				_supressEvents = value;
				if (Handler != null)
					Handler (_supressEvents);
			}
		}

		protected WebRequest.SupressEventHandler Handler { get; set; }

		public WebRequestEventArgs (WebRequest request): this(request, null)
		{
		}

		protected internal WebRequestEventArgs(WebRequest request, WebRequest.SupressEventHandler handler)
		{
			Request = request;
			Handler = handler;
			_supressEvents = false;
		}
	}
}
