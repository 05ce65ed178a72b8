using System;

namespace WinSDK.Common.Def.Utils
{
    public static class TimeUtils
    {
        /// <summary>
        /// Unix time in seconds, as text.
        /// </summary>
        public static string getNowTimeStamp()
        {
            return Api.CurrentTimeStamp(false);
        }

        /// <summary>
        /// Local date and time, "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string currentTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
