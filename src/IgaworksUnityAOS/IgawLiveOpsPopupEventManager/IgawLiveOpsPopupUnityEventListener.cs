/*
 * Callbacks for a popup click and a popup cancel-button click.
 */
namespace IgaworksUnityAOS.IgawLiveOpsPopupEventManager
{
    internal interface IgawLiveOpsPopupUnityEventListener
    {
        void onPopupClick();

        void onCancelPopupBtnClick();
    }
}
