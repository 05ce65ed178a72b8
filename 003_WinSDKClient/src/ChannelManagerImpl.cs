using System;

namespace WinSDK.Client
{
    /// <summary>
    /// Every member is an empty stub: the getters return empty strings and the setters ignore their
    /// input.
    /// </summary>
    public class ChannelManagerImpl : ChannelManager
    {

        public const String TAG = "ChannelService";

        public void checkClipboard(Context context)
        {

        }

        public String getRadid()
        {
            return "";

        }

        public String getRsid()
        {
            return "";


        }

        public void setRadidAndRsid(String radid, String rsid)
        {


        }
    }
}
