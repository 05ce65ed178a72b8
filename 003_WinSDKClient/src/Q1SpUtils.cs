/*
 * Reads and writes persistent SDK settings through the GameIni singleton, each under a fixed "q1_"
 * key, with two methods taking the key from the caller. Getters return a fixed default while a key
 * has never been written. Flags are stored as ints, not bools, so callers compare against specific
 * values. getLoginType is the only getter that also writes, normalising an out-of-range value back
 * into the store.
 */
using System.Text;
namespace WinSDK.Client
{
    public class Q1SpUtils
    {
        /// <summary>
        /// True only when the stored int is exactly 1; an absent key reads as 0. Because
        /// saveAgreePrivacyPolicy accepts any int, a stored 2 reads back as not agreed.
        /// </summary>
        public static bool hasAgreePrivacyPolicy()
        {		
            return (Singleton<GameIni>.Instance.GetInt("q1_pri_policy", 0) == 1);
        }

        public static void saveAgreePrivacyPolicy(int flag)
        {
            Singleton<GameIni>.Instance.SetInt("q1_pri_policy", flag);
        }

        public static string getOaid()
        {
            return Singleton<GameIni>.Instance.GetString("q1_oaid", "");
        }

        public static void saveOaid(string oaid)
        {
            Singleton<GameIni>.Instance.SetString("q1_oaid", oaid);
        }

        /// <summary>
        /// The number of this start: 1 until incrementStartNum has stored a count.
        /// </summary>
        public static int getStartNum()
        {
            return Singleton<GameIni>.Instance.GetInt("q1_start_num", 1);
        }

        /// <summary>
        /// Read-modify-write through getStartNum: with nothing stored, 1 is read and 2 is written,
        /// and the next call writes 3.
        /// </summary>
        public static void incrementStartNum()
        {
            Singleton<GameIni>.Instance.SetInt("q1_start_num", Q1SpUtils.getStartNum() + 1);
        }

        public static string getUserId()
        {
            return Singleton<GameIni>.Instance.GetString("q1_user_id", "");
        }

        public static void saveUserId(string userId)
        {
            Singleton<GameIni>.Instance.SetString("q1_user_id", userId);
        }

        public static void saveAccessToken(string accessToken)
        {
            Singleton<GameIni>.Instance.SetString("q1_access_token", accessToken);
        }

        public static void saveRefreshToken(string refreshToken)
        {
            Singleton<GameIni>.Instance.SetString("q1_refresh_token", refreshToken);
        }

        public static string getAccessToken()
        {
            return Singleton<GameIni>.Instance.GetString("q1_access_token", "");
        }

        public static string getRefreshToken()
        {
            return Singleton<GameIni>.Instance.GetString("q1_refresh_token", "");
        }

        public static void savePhone(string phone)
        {
            Singleton<GameIni>.Instance.SetString("q1_save_phone", phone);
        }

        public static string getSavePhone()
        {
            return Singleton<GameIni>.Instance.GetString("q1_save_phone", "");
        }

        public static void saveLoginType(int type)
        {
            Singleton<GameIni>.Instance.SetInt("q1_save_login_type", type);
        }

        /// <summary>
        /// The default, used when no type has been saved, comes from
        /// ConfigManager.getLoginMainPage. Example: a stored 5 or a default of 0 becomes 2, and 2
        /// is saved back; 1 and 2 are returned unchanged, as is any negative value, which the check
        /// does not catch.
        /// </summary>
        public static int getLoginType()
        {
            int result = Singleton<GameIni>.Instance.GetInt("q1_save_login_type", IOC.GetService<ConfigManager>().getLoginMainPage());
            if (result == 0 || result > 2)
            {
                result = 2;
                Q1SpUtils.saveLoginType(result);
            }
            return result;
        }


        public static string getRadid()
        {
            return Singleton<GameIni>.Instance.GetString("q1_radid", "");
        }

        public static string getRsid()
        {
            return Singleton<GameIni>.Instance.GetString("q1_rsid", "");
        }

        public static void saveRadid(string radid)
        {
            Singleton<GameIni>.Instance.SetString("q1_radid", radid);
        }

        public static void saveRsid(string rsid)
        {
            Singleton<GameIni>.Instance.SetString("q1_rsid", rsid);
        }

        /// <summary>
        /// Returns an int flag that is 1 until saveShouldShowChannelPriPolicy stores another value.
        /// </summary>
        public static int shouldShowChannelPrivacyPolicy()
        {
            return Singleton<GameIni>.Instance.GetInt("q1_channel_pri_policy", 1);
        }

        public static void saveShouldShowChannelPriPolicy(int flag)
        {
            Singleton<GameIni>.Instance.SetInt("q1_channel_pri_policy", flag);
        }

        /// <summary>
        /// Also defaults to 1 while nothing has been saved under its key.
        /// </summary>
        public static int needMender()
        {
            return Singleton<GameIni>.Instance.GetInt("q1_need_mender_flag", 1);
        }
        public static void saveNeedMender(int flag)
        {
            Singleton<GameIni>.Instance.SetInt("q1_need_mender_flag", flag);
        }

        /// <summary>
        /// The caller supplies the GameIni key; getPolicy uses its second argument only as the
        /// default for a key that is absent.
        /// </summary>
        public static void savePolicy(string key, int isSeleted)
        {
            Singleton<GameIni>.Instance.SetInt(key, isSeleted);
        }

        public static int getPolicy(string key, int isSeleted)
        {
            return Singleton<GameIni>.Instance.GetInt(key, isSeleted);
        }
    }
}
