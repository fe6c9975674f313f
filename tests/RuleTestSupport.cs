using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Facebook.Unity;
using Host;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// The game started in-process for the rule tests, as its first scene starts it: the engine
	/// reset, the start program's scenes and prefabs, then GameManager.Initialize (the process
	/// manager with NetworkManager, ClientManager, DataManager...). The game keeps static state, so
	/// each start first puts back what a fresh process holds.
	/// </summary>
	internal static class InProcessGame
	{
		// The Facebook token the process started with (FB_ACCESS_TOKEN); tests that sign in set
		// their own, and Stop puts it back.
		static string accessToken;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void CaptureAccessToken()
		{
			accessToken = FB.AccessTokenSetting;
		}

		/// <summary>
		/// Starts the game with its saves in the given folder (a new one when null), as a restart
		/// on the same device does; returns the folder.
		/// </summary>
		public static string Start(string savesFolder = null)
		{
			savesFolder = Prepare(savesFolder);
			GameManager.Initialize();
			EngineHost.Frame();
			return savesFolder;
		}

		/// <summary>
		/// Loads the first scene with the splash already passed (the login buttons' state), so the
		/// test presses the buttons; requests go to the given server.
		/// </summary>
		public static string StartAtLogin(string server, string savesFolder = null)
		{
			savesFolder = Prepare(savesFolder);
			UIInitialize.mode = UIInitialize.Modes.Login;
			GameHost.Start(server);
			EngineHost.Frame();
			return savesFolder;
		}

		static string Prepare(string savesFolder)
		{
			savesFolder = savesFolder ?? Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
			GameHost.Setup(savesFolder);
			EngineHost.ResourcesPath = Path.Combine(Device.Repository, "Resources");
			ResetStatics();
			return savesFolder;
		}

		/// <summary>
		/// Ends the run: the Facebook token, every object destroyed and the statics back to a fresh
		/// process's, so that the next in-process test starts clean.
		/// </summary>
		public static void Stop()
		{
			FB.AccessTokenSetting = accessToken;
			EngineHost.Reset();
			ResetStatics();
		}

		static void ResetStatics()
		{
			GameManager.Initialized = false;
			UIInitialize.mode = UIInitialize.Modes.Splash;
			UISound.sounds.Clear();
			Config.systemConfig = new Config.SystemConfig();
			Config.userConfig = new Config.UserConfig();
			DataBase.database.Clear();

			DataManager.dataAccount = new DataStateAccount();
			DataManager.unitData = new List<DataStateUnit>();
			DataManager.unitData_Friend = new List<DataStateUnit>();
			DataManager.unitData_Guild = new List<DataStateUnit>();
			DataManager.unitDataSent = false;
			DataManager.guestList = new DataStateCharacter[0];
			DataManager.mercenaryList = new DataStateCharacter[0];
			DataManager.mercenary = null;
			DataManager.mercenaryEnabled = false;
			DataManager.questUnlockCost = 0;
			DataManager.questCompleteNotices = new List<DataManager.QuestCompleteNotice>();
			DataManager.rankSoloData = new DataManager.RankSoloData();
			DataManager.rankGuildData = new DataManager.RankGuildData();
			DataManager.assetResourceType = DataManager.AssetResourceTypes.LocalResource;
			DataManager.assetBundleLoaded.Clear();
			DataManager.assetBundleStreamingList.Clear();
			DataManager.battleData = null;
			DataManager.battleProgress = new DataManager.BattleProgress();
			DataManager.characterBattleParameter = new DataManager.CharacterBattleParameter();
			DataManager.mercenaryBattleParameter = new DataManager.MercenaryBattleParameter();
			DataManager.monsterState = new Dictionary<int, DataStateMonster>();
			ClientManager.monsters.Clear();
			DataManager.monsterDamageScore = new Dictionary<int, int>();
			DataManager.battleLoadSaveFlag = false;

			PremiumShop.initialized = false;
			PremiumShop.Currency = new PremiumShop.ProductGroup();
			PremiumShop.Avatar = new PremiumShop.ProductGroup();
			PremiumShop.Booster = new PremiumShop.ProductGroup();
			PremiumShop.Items = new PremiumShop.ProductGroup();
			PremiumShop.allItem = new PremiumShop.DataList<PremiumShop.item>();
			PremiumShop.allBundle = new PremiumShop.DataList<PremiumShop.bundle>();
			StoreManager.storeMetaData.Clear();
		}

		/// <summary>
		/// A guest login (the first login button) with one character of the class made in slot 0,
		/// as the select screen makes it.
		/// </summary>
		public static DataStateCharacter GuestWithCharacter(int charClass, string name)
		{
			NetworkManager.main.Guest_Initialize();
			NetworkManager.main.reqCreateCharacter(0, charClass, name);
			return DataManager.dataAccount.getCurrentCharacter();
		}
	}

	/// <summary>
	/// A request as a loopback listener received it.
	/// </summary>
	internal sealed class ReceivedRequest
	{
		public string Path;
		// Form fields in the order they were sent.
		public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public string Field(string name)
		{
			foreach (KeyValuePair<string, string> f in this.Fields)
			{
				if (f.Key == name)
				{
					return f.Value;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// What a loopback listener answers: status, body and a delay.
	/// </summary>
	internal sealed class Answer
	{
		public int Status = 200;
		public string Body = string.Empty;
		public int DelayMilliseconds;
	}

	/// <summary>
	/// An HTTP listener on a free port of 127.0.0.1 standing where the game's server would be; it
	/// records each request and answers with what the test's function returns.
	/// </summary>
	internal sealed class Loopback : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Func<ReceivedRequest, Answer> answer;
		public readonly string Url;
		public readonly ConcurrentQueue<ReceivedRequest> Requests = new ConcurrentQueue<ReceivedRequest>();

		public Loopback(Func<ReceivedRequest, Answer> answer)
		{
			this.answer = answer;
			this.Url = "http://127.0.0.1:" + Server.FreePort();
			this.listener.Prefixes.Add(this.Url + "/");
			this.listener.Start();
			Task.Run(this.Serve);
		}

		/// <summary>
		/// An address where nothing listens: a connection to it is refused.
		/// </summary>
		public static string Refusing()
		{
			return "http://127.0.0.1:" + Server.FreePort();
		}

		async Task Serve()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await this.listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => this.Reply(context));
			}
		}

		async Task Reply(HttpListenerContext context)
		{
			ReceivedRequest request = new ReceivedRequest { Path = context.Request.Url.AbsolutePath };
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				request.Fields.Add(new KeyValuePair<string, string>(
					WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)),
					eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1))));
			}
			this.Requests.Enqueue(request);
			Answer a = this.answer(request) ?? new Answer { Status = 404 };
			try
			{
				if (a.DelayMilliseconds > 0)
				{
					await Task.Delay(a.DelayMilliseconds);
				}
				context.Response.StatusCode = a.Status;
				byte[] bytes = Encoding.UTF8.GetBytes(a.Body);
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = bytes.Length;
				await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// The client gave up (a timeout): nothing to answer.
			}
		}

		public void Dispose()
		{
			this.listener.Close();
		}
	}
}
