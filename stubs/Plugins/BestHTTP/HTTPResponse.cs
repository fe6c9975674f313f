// Stand-in for the BestHTTP library: the reply to a request that reached the server.
using System.Collections.Generic;
using BestHTTP.Cookies;

namespace BestHTTP
{
	public class HTTPResponse
	{
		private readonly string reason;

		internal HTTPResponse(int statusCode, string reason, string text)
		{
			this.StatusCode = statusCode;
			this.reason = reason;
			this.DataAsText = text;
		}

		public int StatusCode { get; private set; }

		public bool IsSuccess
		{
			get { return (this.StatusCode >= 200 && this.StatusCode < 300) || this.StatusCode == 304; }
		}

		// The body as UTF-8 text.
		public string DataAsText { get; private set; }

		// The cookies this reply set, or null when it set none.
		public List<Cookie> Cookies { get; internal set; }

		public override string ToString()
		{
			return "HTTPResponse " + this.StatusCode + " " + this.reason;
		}
	}
}
