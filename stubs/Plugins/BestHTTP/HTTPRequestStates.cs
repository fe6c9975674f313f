// Stand-in for the BestHTTP library: the states a request goes through. The game compares only
// with Finished and Error; a timeout ends in ConnectionTimedOut or TimedOut with no response.
namespace BestHTTP
{
	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		ConnectionTimedOut,
		TimedOut
	}
}
