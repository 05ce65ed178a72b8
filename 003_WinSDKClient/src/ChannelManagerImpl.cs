using System;

namespace WinSDK.Client
{
    /// <summary>
    /// Keeps the radid and rsid in game.ini (Q1SpUtils), where the logs read them; the clipboard
    /// check does nothing.
    /// </summary>
    public class ChannelManagerImpl : ChannelManager
    {

        public const String TAG = "ChannelService";

        public void checkClipboard(Context context)
        {

        }

        public String getRadid()
        {
            return Q1SpUtils.getRadid();

        }

        public String getRsid()
        {
            return Q1SpUtils.getRsid();


        }

        public void setRadidAndRsid(String radid, String rsid)
        {
            Q1SpUtils.saveRadid(radid);
            Q1SpUtils.saveRsid(rsid);

        }
    }
}
