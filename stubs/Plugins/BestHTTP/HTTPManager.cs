// Stand-in for the BestHTTP library: the global timeouts, the shared HttpClient and the per-frame
// pump that runs finished requests' callbacks on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();
		private static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();
		private static HTTPCallbackPump pump;

		// Defaults for new requests; each request copies them when it is created.
		public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);

		// Called by HTTPRequest.Send on the main thread: makes sure the pump exists and returns a
		// client whose connections time out after connectTimeout.
		internal static HttpClient Prepare(TimeSpan connectTimeout)
		{
			if (pump == null)
			{
				GameObject go = new GameObject("HTTPManager");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				pump = go.AddComponent<HTTPCallbackPump>();
			}
			HttpClient client;
			if (!clients.TryGetValue(connectTimeout, out client))
			{
				// Cookies are handled by CookieJar, the time limit per request by HTTPRequest.
				SocketsHttpHandler handler = new SocketsHttpHandler
				{
					ConnectTimeout = connectTimeout,
					UseCookies = false,
					UseProxy = false
				};
				client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				clients.Add(connectTimeout, client);
			}
			return client;
		}

		// Called from a worker thread when a request has its outcome.
		internal static void Enqueue(HTTPRequest request)
		{
			finished.Enqueue(request);
		}

		// Called once per frame by the pump, on the main thread.
		internal static void OnUpdate()
		{
			HTTPRequest request;
			while (finished.TryDequeue(out request))
			{
				request.CallCallback();
			}
		}
	}

	// Hidden object that survives scene loads and drains finished requests every frame.
	internal sealed class HTTPCallbackPump : MonoBehaviour
	{
		private void Update()
		{
			HTTPManager.OnUpdate();
		}
	}
}
