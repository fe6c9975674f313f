/*
 * Result of an access token refresh, adding the refreshed AccessToken.
 */
namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
