/*
 * Callbacks for display ad load success, load failure and close.
 */
namespace IgawDisplayAd.Common
{
    internal interface IEventCallbackListener
    {
        void AdLoadSuccess();

        void AdLoadFailed(int errorCode, string errorMessage);

        void AdClose();
    }
}
