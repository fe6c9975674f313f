using Xunit;

namespace Tests
{
	/// <summary>
	/// Jobs 1 to 3 as a player runs them: the start program against the server stand-in.
	/// </summary>
	public class LoginJobTests
	{
		[Fact]
		public void GuestLoginGoesThroughDownloadToCharacterSelect()
		{
			string output = new Device().Run("wait 7", "UIInitialize.loginMethod 0", "wait 3", "UIInitialize.loginStartGame", "wait 2", "texts");

			Assert.Contains("Request [Check Client Version] Success", output);
			Assert.Contains("Choose Login As Guest", output);
			Assert.Contains("[01_UI/groupCharacterSelectPanel]", output);
		}
	}
}
