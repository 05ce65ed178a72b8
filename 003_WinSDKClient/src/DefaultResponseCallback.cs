/*
 * A base response callback that leaves onSuccess and onFailure to subclasses and manages the
 * loading view: onStart shows it only after setShowLoading(true), and onFinish always dismisses
 * it.
 */
using WinSDK.Common;
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public abstract class DefaultResponseCallback<T> : ResponseCallback<T>
    {
        protected bool mIsShowLoading = false;
        public abstract void onSuccess(Response<T> data);
        public abstract void onFailure(int errorCode, string message);

        public void setShowLoading(bool showLoading)
        {
            mIsShowLoading = showLoading;
        }

        public void onStart()
        {
            if (mIsShowLoading) IOC.GetService<ViewManager>().showLoading();
        }

        public void onFinish()
        {
            IOC.GetService<ViewManager>().dismissLoading();
        }
    }
}
