/*
 * Implements LoginManager as a no-op. isSupport always returns false, and every other method,
 * including init, oneKeyLogin and those taking an InnerCallback, has an empty body. As a result,
 * callbacks passed in are never invoked and no login view is shown or hidden.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class ShanYanLoginManagerImpl : LoginManager
    {
        public const string TAG = "ShanYanLoginManager";

        public void finishAuthActivity()
        {

        }

        public void getPhoneInfo(InnerCallback<int> callback)
        {

        }

        public void hideCustomLoadingView()
        {

        }

        public void init(InnerCallback<int> callback)
        {

        }

        public void initAsync()
        {

        }

        public bool isSupport()
        {
            return false;
        }

        public void oneKeyLogin()
        {

        }

        public void setLoadingViewVisibility(bool visibility)
        {

        }

        public void showCustomLoading()
        {

        }

        public void startAuthentication(InnerCallback<int> callback)
        {

        }
    }
}
