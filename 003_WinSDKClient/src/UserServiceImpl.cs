using System;
using System.IO;
using JWT;
using JWT.Serializers;
using WinSDK.Client.Interface.Service;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// The signed-in user: kept in work directory\q1sdk\userinfo.cache, encrypted, and read from
    /// the server's tokens, which are JWTs (claims of AccessToken and RefreshToken). The client
    /// holds no key of the server, so it decodes them without checking their signature.
    /// </summary>
    public class UserServiceImpl : UserService
    {
        private const string KEY = "WELVOBEX";

        private readonly JwtDecoder mDecoder = new JwtDecoder(new JsonNetSerializer(), new JwtBase64UrlEncoder());

        private static string getPath()
        {
            return Api.GetWorkDir() + CommConstants.PRIVATE_FILE_NAME + "\\" + CommConstants.USER_INFO_FILE;
        }

        public void saveUserInfo(UserInfo info)
        {
            if (info == null)
            {
                return;
            }
            try
            {
                EncryptToFileUtil.WriteSerializeDataToFile(getPath(), KEY, info);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn("saveUserInfo failed, " + e.Message);
            }
        }

        /// <summary>
        /// The saved user, or null when none is saved.
        /// </summary>
        public UserInfo getCacheUserInfo()
        {
            try
            {
                return EncryptToFileUtil.ReadSerializeDataFromFile<UserInfo>(getPath(), KEY);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn("getCacheUserInfo failed, " + e.Message);
                return null;
            }
        }

        public void deleteUserInfo()
        {
            if (File.Exists(getPath()))
            {
                File.Delete(getPath());
            }
        }

        public UserInfo parseAccessToken(string accessToken)
        {
            AccessToken token = mDecoder.DecodeToObject<AccessToken>(accessToken);
            UserInfo info = new UserInfo();
            info.setUserId(token.UserId);
            info.setUserName(token.UserName);
            info.setVisitor(token.IsVisitor);
            info.setIsBindMobile(token.IsBindMobile);
            info.setIsPassWord(token.IsPassWord);
            info.setRealNameStatus(token.RealNameStatus);
            info.setNoneKid(token.NoneKid);
            info.setMobileNumber(token.MobileNumber);
            info.setExp(token.exp);
            info.setNewUser("true".Equals(token.IsNewUser, StringComparison.OrdinalIgnoreCase));
            info.setSession(accessToken);
            return info;
        }

        /// <summary>
        /// When the refresh token expires, in local time.
        /// </summary>
        public DateTime parseRefreshToken(string refreshToken)
        {
            RefreshToken token = mDecoder.DecodeToObject<RefreshToken>(refreshToken);
            return Api.StampToDateTime(token.exp, false);
        }
    }
}
