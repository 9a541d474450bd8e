/*
 * Callbacks for native ad loading: success delivers every text, image URL and size field, and
 * failure delivers an error code and message.
 */
namespace IgawDisplayAd.NativeAd
{
    internal interface INativeAdEventCallbackListener
    {
        void AdLoadSuccess(string title, string iconImgURL, int iconHeight, int iconWidth, string summary_description, string detail_description, string screenshotsImgURL, int screenShotsHeight, int screenShotsWidth, string rating, string action);

        void AdLoadFailed(int errorCode, string errorMessage);
    }
}
