/*
 * Asks Windows whether the machine has an internet connection by calling InternetGetConnectedState
 * from wininet through P/Invoke. connected() returns that call's boolean, and getNetworkStatus
 * returns the same answer by delegating to connected().
 */
using System.Runtime.InteropServices;

namespace WinSDK.Client
{
    public class NetWorkHelper
    {
        /// <summary>
        /// 判断网络连接状态
        /// </summary>
        /// <param name="connectionDescription"></param>
        /// <param name="reservedValue"></param>
        /// <returns></returns>
        [DllImport("wininet")]
        private extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);
        /// <summary>
        /// 检查网络连接，InternetGetConnectedState方法需要引用WinInet.dll
        /// </summary>
        /// <returns></returns>
        public static bool connected()
        {
            // Receives the connection flags that the API writes out; only the boolean return value
            // is used, so the flags are discarded.
            int i = 0;
            
            if (InternetGetConnectedState(out i, 0))
            {
                return true;
            }
            return false;
        }

        public static bool getNetworkStatus()
        {
            if (!connected())
            {
                return false;
            }
            return true;
        }
    }
}
