using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The start, driven in-process as the host does it: splash, version check, content download,
	/// then a guest login up to the Start button.
	/// </summary>
	[Collection("In-process engine")]
	public class StartTests
	{
		[Fact]
		public void GuestLoginReachesStartButtonInProcess()
		{
			Directory.SetCurrentDirectory(Device.Repository);
			GameHost.Setup(Path.Combine(Path.GetTempPath(), "start-" + System.Guid.NewGuid().ToString("N")));
			GameHost.Start(Server.Url);
			Assert.True(EngineHost.RunUntil(() => UIInitialize.main.checkingVersionResult == UIInitialize.checkingVersionResults.Match, 15f));
			Assert.True(EngineHost.RunUntil(() => GameHost.Execute("texts").Contains("[01_UI/loginModeGroup]"), 15f));

			GameHost.Execute("UIInitialize.loginMethod 0");

			Assert.True(EngineHost.RunUntil(() => GameHost.Execute("texts").Contains("[01_UI/loginStartGroup]"), 15f));
			Assert.Equal(DataStateAccount.AccountTypes.Guest, DataManager.dataAccount.accountType);
		}
	}
}
