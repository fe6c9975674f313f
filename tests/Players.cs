using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Tests
{
	/// <summary>
	/// The steps a player takes through the start program, as commands for Device.Run: a guest
	/// login, a verified account's register and sign-in, making a character and entering the lobby.
	/// </summary>
	internal static class Players
	{
		// A guest login up to the character select screen.
		public static readonly string[] GuestToSelect = { "wait 7", "UIInitialize.loginMethod 0", "wait 3", "UIInitialize.loginStartGame", "wait 2" };

		// The same device signs in again with its cookie and presses Start.
		public static readonly string[] SignIn = { "wait 7", "UIInitialize.loginMethod 1", "wait 4", "UIInitialize.loginStartGame", "wait 2" };

		// A name the server has not seen in this run (its rule: 6 to 32 of a-z, A-Z, 0-9, _).
		public static string NewName(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		// A device signed in as a Facebook user (FB_ACCESS_TOKEN): the given token, else a new one.
		public static Device Verified(string token = null)
		{
			return new Device { Environment = { { "FB_ACCESS_TOKEN", token ?? NewName("token_") } } };
		}

		// A device whose guest save (the player's earlier play as a guest) is already on it.
		public static Device WithGuestSave(Device device, string guestSave)
		{
			Directory.CreateDirectory(device.SavesFolder);
			File.WriteAllText(Path.Combine(device.SavesFolder, "GuestData.json"), guestSave);
			return device;
		}

		// The guest save on the device.
		public static JsonNode GuestSave(Device device)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(device.SavesFolder, "GuestData.json")));
		}

		// Facebook sign-in with a new token: the nickname (a new one when null) is typed and checked,
		// then the transfer (Yes to the prompt when the device holds a guest save) makes the account;
		// with start, Start goes on to the select screen.
		public static string[] Register(string nickName = null, bool transferGuestSave = false, bool start = true)
		{
			List<string> steps = new List<string> { "wait 7", "UIInitialize.loginMethod 1", "wait 2", "UIInitialize.nickNameSet", "type " + (nickName ?? NewName("Nick_")),
				"wait 0.1", "UIInitialize.nickNameSetOK", "wait 1" };
			if (transferGuestSave)
			{
				steps.Add("UINotice.buttonEvent 2");
			}
			if (start)
			{
				steps.AddRange(new string[] { "wait 3", "UIInitialize.loginStartGame", "wait 2" });
			}
			return steps.ToArray();
		}

		// The select screen's create panel on that slot: class (0 swordsman, 1 archer, 2 magician;
		// null keeps the panel's) and the name typed on the touch keyboard.
		public static string[] Create(int slot, int? classIndex, string name)
		{
			return Steps("UICharacterManager.selectCharacter " + slot, "UICharacterManager.selectCreateCharacter", "wait 1",
				classIndex == null ? new string[0] : new string[] { "UICharacterManager.createSelectClass " + classIndex },
				"UICharacterManager.createSetName", "type " + name, "wait 0.2", "UICharacterManager.createCharacter", "wait 2");
		}

		// From the select screen into the lobby (choosing the character of that slot first), then
		// the wait for the lobby to load.
		public static string[] EnterLobby(int seconds = 8, int? slot = null)
		{
			return Steps(slot == null ? new string[0] : new string[] { "UICharacterManager.selectCharacter " + slot },
				"UICharacterManager.selectEnterLobby", "wait " + seconds);
		}

		// A new verified player in the lobby with a new character made in slot 0.
		public static string[] ToLobby(string nickName, string characterName, int seconds = 8)
		{
			return Steps(Register(nickName), Create(0, null, characterName), EnterLobby(seconds));
		}

		// Taps the other player's unit label in the lobby (the units spawn one by one over 6 s).
		public static string[] TapUnit(string nickName)
		{
			return new string[] { "wait 3", "tap " + nickName, "wait 1" };
		}

		// Commands and lists of commands joined in order.
		public static string[] Steps(params object[] parts)
		{
			return parts.SelectMany(p => p is string ? new string[] { (string)p } : (string[])p).ToArray();
		}
	}
}
