/*
 * Wraps an inner callback for a request described by a Builder. Responses with a non-zero error
 * code become onFailure calls, error-free responses go to onSuccess, and failures other than code
 * 403 are forwarded unchanged. A null response is ignored, and callback must be set on the
 * builder.
 */
using System.Collections.Generic;
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class Q1ResponseCallback<T> : DefaultResponseCallback<T>
    {
        private string url;
        private bool isShowLoading;
        private string method;
        private Dictionary<string, object> paras;
        private InnerCallback<T> callback;

        public Q1ResponseCallback(Builder<T> builder)
        {
            url = builder.GetUrl();
            isShowLoading = builder.GetIsShowLoading();
            method = builder.GetMethod();
            paras = builder.GetParas();
            callback = builder.GetCallback();
            setShowLoading(isShowLoading);
        }

        /// <summary>
        /// Declared with new, so it hides the base method, and calls through a base-class or
        /// interface reference run the base onStart, which checks the same flag set in the
        /// constructor.
        /// </summary>
        public new void onStart()
        {
            if (isShowLoading)
            {
                IOC.GetService<ViewManager>().showLoading();
            }
        }

        public new void onFinish()
        {
            IOC.GetService<ViewManager>().dismissLoading();
        }

        public override void onSuccess(Response<T> response)
        {
            if (response == null)
            {
                return;
            }
            if (response.getErrorCode() != 0)
            {
                callback.onFailure(response.getErrorCode(), response.getMessage());
            }
            else
            {
                T result = response.getResult();
                callback.onSuccess(response);
            }
        }

        public override void onFailure(int code, string message)
        {
            TRACE.DebugLog("onFailure:" + message);
            // Code 403 goes to refreshSessionInternal instead of the inner callback, so that
            // callback is never told of this failure.
            if (code == 403)
            {
                refreshSessionInternal();
            }
            else
            {
                callback.onFailure(code, message);
            }
        }

        private void refreshSessionInternal()
        {
            UserManager userManager = IOC.GetService<UserManager>();
        }
    }
}
