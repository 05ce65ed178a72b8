/*
 * Extends Result with a UserInfo reference that stays null until setUserInfo stores one, which
 * getUserInfo then returns unchanged.
 */
namespace WinSDK.Client
{
    public class LoginResult : Result
    {
        private UserInfo mUserInfo = null;

        public UserInfo getUserInfo()
        {
            return mUserInfo;
        }

        public void setUserInfo(UserInfo userInfo)
        {
            mUserInfo = userInfo;
        }
    }
}
