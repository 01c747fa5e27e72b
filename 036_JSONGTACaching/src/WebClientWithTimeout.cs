/*
 * Replaces WebClient's request creation so every HTTP request uses one millisecond value for both
 * the connect and read/write timeouts.
 */
using System;
using System.Net;

namespace JSON.GTA.Caching
{
	public class WebClientWithTimeout : System.Net.WebClient
	{
		private int _timeout;

		public WebClientWithTimeout(int timeout)
		{
			_timeout = timeout;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			// The cast requires an HTTP or HTTPS address; other schemes throw here.
			HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
			request.Timeout = _timeout;
			request.ReadWriteTimeout = _timeout;
			return request;
		}
	}
}
