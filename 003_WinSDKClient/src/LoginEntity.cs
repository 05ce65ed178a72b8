/*
 * Holds a refresh token, an access token, a real name and a mobile as auto-properties. Each
 * get/set method pair wraps the same property, so either access style sees the same value.
 */
using System;


namespace WinSDK.Client
{
    [Serializable]
    public class LoginEntity
    {
        /// <summary>
        /// The properties have public setters, so object initializers or serializers can fill them
        /// without going through the set methods.
        /// </summary>
        public String refreshToken{ get; set; }
        public String accessToken { get; set; }
        public String realName { get; set; }
        public String mobile { get; set; }

        public String getMobile()
        {
            return mobile;
        }

        public void setMobile(String mobile)
        {
            this.mobile = mobile;
        }

        public String getRealName()
        {
            return realName;
        }

        public void setRealName(String realName)
        {
            this.realName = realName;
        }

        public String getRefreshToken()
        {
            return refreshToken;
        }

        public void setRefreshToken(String refreshToken)
        {
            this.refreshToken = refreshToken;
        }

        public String getAccessToken()
        {
            return accessToken;
        }

        public void setAccessToken(String accessToken)
        {
            this.accessToken = accessToken;
        }

        public override String ToString()
        {
            // Null properties render as empty quotes, because concatenation treats null as an
            // empty string.
            return "LoginEntity{" +
                   "refreshToken='" + refreshToken + '\'' +
                   ", accessToken='" + accessToken + '\'' +
                   ", realName='" + realName + '\'' +
                   ", mobile='" + mobile + '\'' +
                   '}';
        }
    }
}
