using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Facebook.Unity;
using Host;
using ServerStandIn;
using UnityEngine;
using Xunit;
using static Tests.Players;

namespace Tests
{
	/// <summary>
	/// Jobs 1 to 5 and 27 as a player runs them: the start program against the server stand-in.
	/// </summary>
	public class LoginJobTests
	{
		// Job 1: a server that accepts another client version stops the start at the notice, whose
		// OK opens the store page.
		[Fact]
		public void OutdatedClientShowsTheMismatchNoticeAndOpensTheStore()
		{
			using (GameServer newer = new GameServer(Server.FreePort(), 7))
			{
				newer.Start();
				string output = new Device { ServerUrl = newer.Url.TrimEnd('/') }.Run("wait 5", "texts", "UINotice.buttonEvent 0", "wait 1");

				Assert.Contains("textTitle: Version Mismatch", output);
				Assert.Contains("Application.OpenURL: http://127.0.0.1:8380/store-android", output);
				Assert.DoesNotContain("Download Game Content", output);
			}
		}

		// Job 2: after the version check the content download counts up to 100 %, then the
		// login buttons show.
		[Fact]
		public void ContentDownloadCountsUpToAHundredPercent()
		{
			string[] commands = new string[] { "wait 3" };
			for (int i = 0; i < 60; i++)
			{
				commands = Steps(commands, "wait 0.1", "texts");
			}
			string output = new Device().Run(Steps(commands, "wait 1", "texts"));

			Assert.Contains("Request [Check Client Version] Success", output);
			Assert.Matches(@"loginText_Status: Download Game Content (5[1-9]|[6-9]\d)\.\d\d%", output);
			Assert.Contains("loginText_Status: Download Game Content 100.00%", output);
			Assert.Contains("[01_UI/loginModeGroup]", output);
		}

		// Job 3: a guest reaches character select; the next start on the device finds the same
		// guest, with the character it made.
		[Fact]
		public void GuestLoginGoesThroughDownloadToCharacterSelectAndComesBack()
		{
			Device device = new Device();
			string first = device.Run(Steps(GuestToSelect, Create(0, null, "Guest_Keeper")));
			string output = device.Run(Steps(GuestToSelect, "texts"));

			Assert.Contains("Request [Check Client Version] Success", first);
			Assert.Contains("Choose Login As Guest", output);
			Assert.Contains("[01_UI/groupCharacterSelectPanel]", output);
			Assert.Contains("List0/uiGameObject[0]/uiText[0]: Guest_Keeper", output);
		}

		// Job 4: a new Facebook token gets status 0 and registers; the next start on that device
		// signs in with the kept cookie (FBReLogin) and another device with the same token gets
		// status 1, both to the same account.
		[Fact]
		public async Task FacebookSignInRegistersThenFindsTheAccountByCookieAndByToken()
		{
			string token = NewName("token_");
			string name = NewName("Fb_");
			Device first = Verified(token);
			string registered = first.Run(Register(name, false, false));
			string[] both = await Task.WhenAll(Task.Run(() => first.Run("wait 7", "UIInitialize.loginMethod 1", "wait 3", "texts")),
				Task.Run(() => Verified(token).Run("wait 7", "UIInitialize.loginMethod 1", "wait 3", "texts")));

			Assert.Contains("{\"status\":0}", registered);
			// The transfer reply's account, a JSON string inside the reply.
			Assert.Contains("\\\"NickName\\\":\\\"" + name + "\\\"", registered);
			foreach (string output in both)
			{
				Assert.Contains("{\"status\":1,", output);
				Assert.Contains("\"NickName\":\"" + name + "\"", output);
				Assert.Contains("[01_UI/loginStartGroup]", output);
			}
			// The same device resumes with its cookie; the other one signs in with the token.
			Assert.Contains("Cookie enabled: True", both[0]);
			Assert.DoesNotContain("Success Response", both[0]);
			Assert.Contains("Success Response", both[1]);
		}

		// Job 5, from the lobby: a guest registers through Option -> Register; the nickname is
		// typed, checked, and the guest's save goes to the new verified account.
		[Fact]
		public void RegisteringFromTheLobbyTransfersTheGuestSave()
		{
			string name = NewName("Reg_");
			string output = Verified().Run(Steps(GuestToSelect, Create(0, null, "Guest_Mover"), EnterLobby(),
				"UILobby.modeSelect 90", "wait 1", "UICustomize.optionRegister", "wait 3",
				"UIInitialize.nickNameSet", "type short", "wait 0.1", "UIInitialize.nickNameSetOK", "wait 0.5", "texts", "UINotice.buttonEvent 0", "wait 0.5",
				"UIInitialize.nickNameSet", "type " + name, "wait 0.1", "UIInitialize.nickNameSetOK", "wait 1", "texts",
				"UINotice.buttonEvent 2", "wait 4", "UIInitialize.loginStartGame", "wait 2", "texts"));

			Assert.Contains("textContent: Your name is invalid please try again.", output);
			Assert.Contains("Request [Check Account Name] Success", output);
			Assert.Contains("textTitle: Transfer Save Data", output);
			Assert.Contains("Transfer Data True", output);
			Assert.Contains("\\\"accountType\\\":1", output);
			Assert.Contains("\\\"NickName\\\":\\\"" + name + "\\\"", output);
			// The verified account's select screen holds the guest's character.
			Assert.Contains("List0/uiGameObject[0]/uiText[0]: Guest_Mover", output.Split("Transfer Data True")[1]);
		}

		// Job 27: the Option tab shows the verified account, the sound settings are saved 3 s
		// after the last change, and Exit quits.
		[Fact]
		public void OptionShowsTheAccountKeepsTheSoundSettingsAndExits()
		{
			string token = NewName("token_");
			Device device = Verified(token);
			string output = device.Run(Steps(ToLobby(NewName("Opt_"), NewName("Hero_")), "UILobby.modeSelect 90", "wait 1", "texts",
				"UILobby.tabSelect 1", "wait 0.5", "UICustomize.optionBGMChange 0.25", "UICustomize.optionSFXEnable false", "wait 3.5",
				"UICustomize.optionExitGame", "wait 1"));

			Assert.Contains("optionTexts[2]: Facebook Account\\n" + token, output);
			Assert.Contains("Application.Quit", output);
			string settings = File.ReadAllText(Path.Combine(device.SavesFolder, "UserConfig.json"));
			Assert.Contains("\"bgmVolume\":0.25", settings);
			Assert.Contains("\"sfxEnabled\":false", settings);
		}
	}

	/// <summary>
	/// The registration rules the login jobs rest on, through the game's own code in-process
	/// against a loopback server: the nickname checks, and the failed sign-in or transfer that
	/// leaves the player at the login buttons.
	/// </summary>
	[Collection("In-process engine")]
	public class LoginRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		static string Screen()
		{
			return GameHost.Execute("texts");
		}

		// Types a nickname on the touch keyboard, then presses OK.
		static void EnterNickName(string typed)
		{
			GameHost.Execute("UIInitialize.nickNameSet");
			GameHost.Execute("type " + typed);
			EngineHost.Frame();
			GameHost.Execute("UIInitialize.nickNameSetOK");
		}

		static void DismissNotice()
		{
			GameHost.Execute("UINotice.buttonEvent 0");
			Assert.True(EngineHost.RunUntil(() => !Screen().Contains("textContent"), 5f));
		}

		static Answer Reply(params object[] pairs)
		{
			System.Collections.Generic.Dictionary<string, object> body = new System.Collections.Generic.Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				body[(string)pairs[i]] = pairs[i + 1];
			}
			return new Answer { Body = JsonSerializer.Serialize(body) };
		}

		[Fact]
		public void NicknameIsCheckedLocallyThenByTheServer()
		{
			using (Loopback server = new Loopback(delegate(ReceivedRequest r)
			{
				switch (r.Field("mode"))
				{
					case "FBLogin":
						return Reply("status", 0);
					case "checkName":
						return Reply("state", r.Field("name") == "Bad Name!" ? 0 : r.Field("name") == "Taken_Name" ? 2 : 1);
					case "transfer":
						return Reply("status", 1, "data", "{\"accountType\":1,\"NickName\":\"" + r.Field("name") + "\"}");
				}
				return null;
			}))
			{
				FB.AccessTokenSetting = "token-new";
				InProcessGame.StartAtLogin(server.Url);
				UIInitialize.main.loginMethod(1);
				Assert.True(EngineHost.RunUntil(() => Screen().Contains("nickNameText: Your Name"), 10f));

				// Under 6 characters, or left blank (the default text comes back), never
				// reaches the server.
				foreach (string local in new string[] { "abcde", "   " })
				{
					EnterNickName(local);
					Assert.True(EngineHost.RunUntil(() => Screen().Contains("textContent: Your name is invalid"), 5f));
					DismissNotice();
				}
				EnterNickName("Bad Name!");
				Assert.True(EngineHost.RunUntil(() => Screen().Contains("textContent: Your name is invalid"), 5f));
				DismissNotice();
				EnterNickName("Taken_Name");
				Assert.True(EngineHost.RunUntil(() => Screen().Contains("textContent: Your name is already exist"), 5f));
				DismissNotice();
				EnterNickName("Fresh_Name");
				Assert.True(EngineHost.RunUntil(() => DataManager.dataAccount.NickName == "Fresh_Name", 5f));

				Assert.Equal(new string[] { "Bad Name!", "Taken_Name", "Fresh_Name" },
					server.Requests.Where(r => r.Field("mode") == "checkName").Select(r => r.Field("name")).ToArray());
			}
		}

		[Fact]
		public void FailedSignInOrTransferLeavesThePlayerAtTheLoginButtons()
		{
			using (Loopback server = new Loopback(delegate(ReceivedRequest r)
			{
				switch (r.Field("mode"))
				{
					case "FBLogin":
						return Reply("status", 0);
					case "checkName":
						return Reply("state", 1);
					case "transfer":
						// The name was taken between the check and the transfer.
						return Reply("status", 0);
				}
				return null;
			}))
			{
				InProcessGame.StartAtLogin(server.Url);

				// No sign-in: the Facebook login fails before any request.
				FB.AccessTokenSetting = string.Empty;
				UIInitialize.main.loginMethod(1);
				EngineHost.Run(1.5f);
				Assert.Contains("[01_UI/loginModeGroup]", Screen());
				Assert.Empty(server.Requests);

				// No guest save on this device, so the transfer goes without asking.
				FB.AccessTokenSetting = "token-late";
				UIInitialize.main.loginMethod(1);
				Assert.True(EngineHost.RunUntil(() => Screen().Contains("nickNameText: Your Name"), 10f));
				EnterNickName("Late_Name");
				Assert.True(EngineHost.RunUntil(() => server.Requests.Any(r => r.Field("mode") == "transfer"), 5f));
				EngineHost.Run(2f);

				Assert.Equal("no", server.Requests.Single(r => r.Field("mode") == "transfer").Field("data"));
				string screen = Screen();
				Assert.Contains("[01_UI/loginModeGroup]", screen);
				Assert.DoesNotContain("Connecting to server", screen);
				Assert.DoesNotContain(server.Requests, r => r.Path == "/Lobby" || r.Path == "/Rank");
				Assert.Equal(DataStateAccount.AccountTypes.Guest, DataManager.dataAccount.accountType);
			}
		}
	}
}
