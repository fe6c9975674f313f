// Stand-in for the Facebook SDK: sign-in without a sign-in service. Init completes at once; a login
// answers with the access token set by the environment variable FB_ACCESS_TOKEN (or FB.AccessTokenSetting),
// so a run can sign in as different users, and with an error when no token is set.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
	public static class FB
	{
		// The token and user id a login returns; empty token = the login fails.
		public static string AccessTokenSetting { get; set; } = Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN") ?? string.Empty;
		public static string UserIdSetting { get; set; } = Environment.GetEnvironmentVariable("FB_USER_ID") ?? string.Empty;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			FB.IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LoginResult result;
			if (string.IsNullOrEmpty(FB.AccessTokenSetting))
			{
				result = new LoginResult("No access token is set (FB_ACCESS_TOKEN).", null, null, null);
			}
			else
			{
				Dictionary<string, object> values = new Dictionary<string, object>
				{
					{ "access_token", FB.AccessTokenSetting },
					{ "user_id", FB.UserIdSetting }
				};
				result = new LoginResult(null, values, JsonSerializer.Serialize(values), new AccessToken(FB.AccessTokenSetting, FB.UserIdSetting));
				FB.IsLoggedIn = true;
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		private sealed class LoginResult : ILoginResult
		{
			public LoginResult(string error, IDictionary<string, object> resultDictionary, string rawResult, AccessToken accessToken)
			{
				this.Error = error;
				this.ResultDictionary = resultDictionary;
				this.RawResult = rawResult;
				this.AccessToken = accessToken;
			}

			public string Error { get; private set; }

			public IDictionary<string, object> ResultDictionary { get; private set; }

			public string RawResult { get; private set; }

			public bool Cancelled
			{
				get { return false; }
			}

			public AccessToken AccessToken { get; private set; }
		}
	}
}
