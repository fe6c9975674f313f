// Stand-in for the BestHTTP library: the global cookie jar. Cookies that replies set are kept and
// sent again to their host; Persist saves the jar as JSON to <persistentDataPath>/Cookies/Library
// and Load reads it back. Used on the main thread only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using UnityEngine;
using NetCookie = System.Net.Cookie;

namespace BestHTTP.Cookies
{
	public static class CookieJar
	{
		private static CookieContainer container = new CookieContainer();
		private static string folder;

		public static void SetupFolder()
		{
			CookieJar.folder = System.IO.Path.Combine(Application.persistentDataPath, "Cookies");
		}

		// Replaces the jar with what was last persisted, as at a start of the app; an empty jar
		// when nothing was.
		public static void Load()
		{
			CookieJar.container = new CookieContainer();
			string file = CookieJar.LibraryFile();
			if (!File.Exists(file))
			{
				return;
			}
			foreach (StoredCookie stored in JsonSerializer.Deserialize<List<StoredCookie>>(File.ReadAllText(file)))
			{
				NetCookie cookie = new NetCookie(stored.Name, stored.Value, stored.Path, stored.Domain);
				cookie.Expires = stored.Expires;
				cookie.Secure = stored.Secure;
				if (!cookie.Expired)
				{
					CookieJar.container.Add(cookie);
				}
			}
		}

		public static void Persist()
		{
			string file = CookieJar.LibraryFile();
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			List<StoredCookie> stored = CookieJar.Live().Select(c => new StoredCookie
			{
				Name = c.Name,
				Value = c.Value,
				Domain = c.Domain,
				Path = c.Path,
				Expires = c.Expires,
				Secure = c.Secure
			}).ToList();
			File.WriteAllText(file, JsonSerializer.Serialize(stored));
		}

		public static List<Cookie> GetAll()
		{
			return CookieJar.Live().Select(CookieJar.Convert).ToList();
		}

		// The Cookie header value for a request to uri ("" when no cookie matches).
		internal static string Header(Uri uri)
		{
			return CookieJar.container.GetCookieHeader(uri);
		}

		// Parses a reply's Set-Cookie headers, keeps the cookies in the jar when keep is true, and
		// returns them (null when none could be read).
		internal static List<Cookie> Received(Uri uri, string[] setCookieHeaders, bool keep)
		{
			CookieContainer reply = new CookieContainer();
			foreach (string header in setCookieHeaders)
			{
				try
				{
					reply.SetCookies(uri, header);
				}
				catch (CookieException e)
				{
					Debug.LogWarning("Cookie ignored: " + header + " (" + e.Message + ")");
				}
			}
			CookieCollection cookies = reply.GetAllCookies();
			if (cookies.Count == 0)
			{
				return null;
			}
			if (keep)
			{
				CookieJar.container.Add(cookies);
			}
			return cookies.Select(CookieJar.Convert).ToList();
		}

		private static IEnumerable<NetCookie> Live()
		{
			return CookieJar.container.GetAllCookies().Where(c => !c.Expired);
		}

		private static Cookie Convert(NetCookie cookie)
		{
			return new Cookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path);
		}

		private static string LibraryFile()
		{
			if (CookieJar.folder == null)
			{
				CookieJar.SetupFolder();
			}
			return System.IO.Path.Combine(CookieJar.folder, "Library");
		}

		private sealed class StoredCookie
		{
			public string Name { get; set; }
			public string Value { get; set; }
			public string Domain { get; set; }
			public string Path { get; set; }
			public DateTime Expires { get; set; }
			public bool Secure { get; set; }
		}
	}
}
