/*
 * Three strings start empty and are filled from Q1MetaUtils only when init is called.
 */
using System;
namespace WinSDK.Client
{
    public class InitConfig
    {
        public String serverUrl = "";
        public String appId = "";
        public String thinking_appid = "";

        public void init()
        {
            serverUrl = Q1MetaUtils.thinkingServerUrl();
            thinking_appid = Q1MetaUtils.thinkingAppId();
            appId = Q1MetaUtils.appId();
        }
    }
}
