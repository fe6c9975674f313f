// Stand-in for the Facebook SDK: the base of the callback-handler interface that
// src/Facebook/Unity/Mobile/IMobileFacebookCallbackHandler.cs extends. Nothing implements it.
namespace Facebook.Unity
{
	internal interface IFacebookCallbackHandler
	{
	}
}
