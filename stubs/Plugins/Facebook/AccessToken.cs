// Stand-in for the Facebook SDK: the access token of a login result.
namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId)
		{
			this.TokenString = tokenString;
			this.UserId = userId;
		}

		public string TokenString { get; private set; }

		public string UserId { get; private set; }
	}
}
