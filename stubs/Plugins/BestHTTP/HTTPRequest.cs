// Stand-in for the BestHTTP library: a form request sent with HttpClient on a worker thread. Its
// callback runs later on the main thread, from HTTPManager's per-frame pump.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Cookies;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPRequest
	{
		private readonly Uri uri;
		private readonly HTTPMethods method;
		private readonly OnRequestFinishedDelegate callback;
		private readonly TimeSpan connectTimeout;
		private readonly TimeSpan timeout;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		// Written by the worker before the request is queued, read by the pump after.
		private HTTPRequestStates outcome;
		private Exception outcomeException;
		private HTTPResponse outcomeResponse;
		private string[] setCookies;

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.method = methodType;
			this.callback = callback;
			this.connectTimeout = HTTPManager.ConnectTimeout;
			this.timeout = HTTPManager.RequestTimeout;
			this.State = HTTPRequestStates.Initial;
			this.IsCookiesEnabled = true;
			this.Cookies = new List<Cookie>();
		}

		public HTTPRequestStates State { get; private set; }

		public Exception Exception { get; private set; }

		public bool IsCookiesEnabled { get; set; }

		// Cookies sent with this request in addition to the jar's.
		public List<Cookie> Cookies { get; set; }

		// Form fields, sent in call order; a name may repeat.
		public void AddField(string fieldName, string value)
		{
			this.fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		// Starts the request and returns at once.
		public HTTPRequest Send()
		{
			HttpClient client = HTTPManager.Prepare(this.connectTimeout);
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(this.method.ToString().ToUpperInvariant()), this.uri);
			if (this.fields.Count > 0)
			{
				message.Content = new FormUrlEncodedContent(this.fields);
			}
			if (this.IsCookiesEnabled)
			{
				List<string> pairs = new List<string>();
				string jar = CookieJar.Header(this.uri);
				if (jar.Length > 0)
				{
					pairs.Add(jar);
				}
				pairs.AddRange(this.Cookies.Select(c => c.Name + "=" + c.Value));
				if (pairs.Count > 0)
				{
					message.Headers.Add("Cookie", string.Join("; ", pairs));
				}
			}
			this.State = HTTPRequestStates.Processing;
			Task.Run(() => this.Run(client, message));
			return this;
		}

		private async Task Run(HttpClient client, HttpRequestMessage message)
		{
			using (CancellationTokenSource cts = new CancellationTokenSource(this.timeout))
			{
				try
				{
					using (HttpResponseMessage reply = await client.SendAsync(message, cts.Token))
					{
						string text = await reply.Content.ReadAsStringAsync(cts.Token);
						IEnumerable<string> values;
						this.setCookies = reply.Headers.TryGetValues("Set-Cookie", out values) ? values.ToArray() : new string[0];
						this.outcomeResponse = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, text);
						this.outcome = HTTPRequestStates.Finished;
					}
				}
				catch (OperationCanceledException) when (cts.IsCancellationRequested)
				{
					this.outcome = HTTPRequestStates.TimedOut;
					this.outcomeException = new TimeoutException("The request took longer than " + this.timeout + ".");
				}
				catch (Exception e) when (e.InnerException is TimeoutException)
				{
					// SocketsHttpHandler's ConnectTimeout elapsed.
					this.outcome = HTTPRequestStates.ConnectionTimedOut;
					this.outcomeException = e.InnerException;
				}
				catch (Exception e)
				{
					this.outcome = HTTPRequestStates.Error;
					this.outcomeException = e;
				}
			}
			message.Dispose();
			HTTPManager.Enqueue(this);
		}

		// Runs on the main thread: keeps the reply's cookies, sets the final state and calls back.
		internal void CallCallback()
		{
			if (this.outcomeResponse != null && this.setCookies.Length > 0)
			{
				this.outcomeResponse.Cookies = CookieJar.Received(this.uri, this.setCookies, this.IsCookiesEnabled);
			}
			this.State = this.outcome;
			this.Exception = this.outcomeException;
			try
			{
				if (this.callback != null)
				{
					this.callback(this, this.outcomeResponse);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
