// Stand-in for the Facebook SDK for Unity's AccessToken and IFacebookCallbackHandler
// (Facebook.Unity): the signed-in user's token, which no one gets here since nobody signs in; the
// handler interface is only the base of src's IMobileFacebookCallbackHandler.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public string UserId { get; private set; }
	}

	internal interface IFacebookCallbackHandler
	{
	}
}
