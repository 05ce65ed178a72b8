/*
 * Helpers that turn payment parameters into strings and report events, and that supply device and
 * app details on a PC. wrapperPayExtra packs PayParams into a semicolon list.
 * getPaymentEventParams adds the role name and level last saved in ReportSpUtils.
 * generatePaymentUrl appends a query string to the host from Router. Several device getters return
 * fixed values, the network getters read only the first interface or address found, and user id,
 * rsid and radid come from the Q1SpUtils store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using WinSDK.Common.Def.Params;

namespace WinSDK.Client
{
    public class Q1Utils
    {
        /// <summary>
        /// Fields are appended without escaping, and money has no trailing separator. Example:
        /// orderNo "A1", serverId 3, money 6 give "orderNo=A1;…;serverId=3;money=6".
        /// </summary>
        public static string wrapperPayExtra(PayParams payParams)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("orderNo=" + payParams.orderNo + ";");
            sb.Append("orderItem=" + payParams.orderItem + ";");
            sb.Append("orderSign=" + payParams.orderSign + ";");
            sb.Append("currencyType=" + payParams.currencyType + ";");
            sb.Append("developerPayload=" + payParams.developerPayload + ";");
            sb.Append("serverId=" + payParams.serverId.ToString() + ";");
            sb.Append("money=" + payParams.money);

            return sb.ToString();
        }

        /// <summary>
        /// Role name and level are not taken from PayParams. They are the values last written into
        /// SpUtils by ReportSpUtils, so they are "" and 0 if no role has been saved or after
        /// clearRoleInfo.
        /// </summary>
        public static EventParams getPaymentEventParams(PayParams payParams, string extra)
        {
            EventParams parameters = new EventParams.Builder()
            .serverId(payParams.serverId)
            .userId(payParams.userId)
            .amount(payParams.money)
            .roleId(payParams.roleId)
            .roleName(ReportSpUtils.name())
            .roleLevel(ReportSpUtils.level())
            .orderNo(payParams.orderNo)
            .payCurrencyType(payParams.currencyType)
            .extra(extra)
            .build();

            return parameters;
        }

        /// <summary>
        /// The host from Router.getHost("") is followed directly by "?", with thirteen placeholders
        /// filled in order {0} to {12}. Values are inserted without URL encoding. The os slot
        /// always receives "PC" from getOs.
        /// </summary>
        public static string generatePaymentUrl(PayParams parameters)
        {
            StringBuilder sb = new StringBuilder();

            string url = Router.getHost("");
            sb.Append(url);
            sb.Append(String.Format("?UserID={0}&money={1}&GameID={2}&serverid={3}&OrderItem={4}&OrderNO={5}&OrderSign={6}&uuid={7}&pid={8}&os={9}&gamename={10}&actorid={11}&developerPayload={12}",
                    parameters.userId,  parameters.money, Q1MetaUtils.appId(), parameters.serverId, parameters.orderItem, parameters.orderNo, parameters.orderSign, Q1Utils.uuid(),
                    Q1MetaUtils.pid(), Q1Utils.getOs(), Q1Utils.getApplicationName(), parameters.roleId, parameters.developerPayload));

            return sb.ToString();
        }

        /// <summary>
        /// Returns one of two fixed key strings, chosen by Q1Sdk's debug flag.
        /// </summary>
        public static string appLogKey()
        {
            return (Q1Sdk.sharedInstance().isDebug() ? "12345678" : "YOUR_APP_LOG_KEY");
        }
        /// <summary>
        /// Returns the NetworkInterfaceType name of the first interface in the list, for example
        /// "Ethernet", whether or not that interface is up. "LAN" is returned only when the system
        /// lists no interfaces at all.
        /// </summary>
        public static string connectionType()
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface item in nics)
            {
                IPInterfaceProperties adapterProperties = item.GetIPProperties();
                return item.NetworkInterfaceType.ToString();
            }
            return "LAN";
        }

        public static string getVersion()
        {
            return Q1MetaUtils.iversion();
        }

        public static string uuid()
        {
            return Q1MetaUtils.uuid();
        }
        /// <summary>
        /// On this platform imei, imeiMD5, androidId and oaid each return an empty string.
        /// </summary>
        public static string imei()
        {
            return "";
        }
        public static string imeiMD5()
        {
            return "";
        }
        public static string androidId()
        {
            return "";
        }

        public static string oaid()
        {
            return "";
        }

        /// <summary>
        /// Returns the physical address of the first listed interface as hex digits without
        /// separators, which may be empty for some interface types. It returns "" when no
        /// interfaces exist.
        /// </summary>
        public static string getLocalMac()
        {
            List<string> list = new List<string>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface item in nics)
            {
                return item.GetPhysicalAddress().ToString();
            }
            return "";
        }

        /// <summary>
        /// Resolves the local host name and returns the first InterNetwork (IPv4) address. The ipv4
        /// argument does not change this. The result is "" when the host name is empty or no IPv4
        /// address is found.
        /// </summary>
        public static string getIpAddress(bool ipv4)
        {
            string AddressIP = "";


            string hostName = Dns.GetHostName();   //获取本机名
            if(string.IsNullOrEmpty(hostName))
            {
                return AddressIP;
            }

            IPAddress[] addressList = Dns.GetHostAddresses(hostName);   //会返回所有地址，包括IPv4和IPv6
            foreach (IPAddress _IPAddress in addressList)
            {
                if (_IPAddress.AddressFamily == AddressFamily.InterNetwork)
                    return _IPAddress.ToString();
            }
            return AddressIP;
        }

        public static string location()
        {
            return "";
        }

        /// <summary>
        /// The same constant fills the os field of generatePaymentUrl.
        /// </summary>
        public static string getOs()
        {
            return "PC";
        }

        public static string getUserId()
        {
            return Q1SpUtils.getUserId();
        }

        public static void setUserId(string szUserId)
        {
            Q1SpUtils.saveUserId(szUserId);
        }

        public static string getPid()
        {
            return Q1MetaUtils.pid();
        }

        public static string getAppId()
        {
            return Q1MetaUtils.appId();
        }

        public static string getOaid()
        {
            return "";
        }

        /// <summary>
        /// Reads the ApplicationName from the current AppDomain's setup information; this value
        /// also fills gamename in the payment URL.
        /// </summary>
        public static string getApplicationName()
        {
            return System.AppDomain.CurrentDomain.SetupInformation.ApplicationName;
        }

        public static bool isSimulator()
        {
            return false;
        }

        /// <summary>
        /// rsid and radid read the GameIni keys that Q1SpUtils.saveRsid and saveRadid write.
        /// </summary>
        public static string rsid()
        {
            return Q1SpUtils.getRsid();
        }

        public static string radid()
        {
            return Q1SpUtils.getRadid();
        }
    }
}
