/*
 * Holds the string keys for stored session, token, login, policy, identity-check, red-packet and
 * user-center values. The fields are static but neither const nor readonly, so any code can
 * reassign a key at run time, and every later read of that field sees the new string. Nearly every
 * value starts with q1_.
 */
namespace WinSDK.Common.Def
{
    public class SpConstants
    {
        public static string SP_NAME_PRI_POLICY = "q1_pri_policy";
        public static string SP_NAME_PRI_POLICY_VER = "q1_pri_policy_ver";
        /// <summary>
        /// This is the one value with a cb_ prefix instead of q1_, so code that matches keys by the
        /// q1_ prefix would skip it.
        /// </summary>
        public static string SP_NAME_CHECKED_PRI_POLICY = "cb_pri_policy";
        public static string SP_NAME_NEED_ID_AUTH = "q1_need_id_auth";
        public static string SP_NAME_SESSION = "q1_session";
        public static string SP_NAME_LOGIN_TIME = "q1_login_time";
        public static string SP_NAME_START_NUM = "q1_start_num";
        public static string SP_NAME_OPEN_INFO = "q1_open_info";
        public static string SP_NAME_USER_ID = "q1_user_id";
        public static string SP_NAME_ROLE_ID = "q1_role_id";
        public static string SP_NAME_TRIAL = "q1_trial";
        public static string SP_NAME_FIRST_TIME_IMEI = "q1_first_time_get_imei";
        public static string SP_NAME_ID_AUTH_STATUS = "q1_id_auth_status";
        public static string SP_NAME_OAID = "q1_oaid";
        public static string SP_NAME_REFRESH_TOKEN = "q1_refresh_token";
        public static string SP_NAME_ACCESS_TOKEN = "q1_access_token";
        public static string SP_NAME_SAVE_PHONE = "q1_save_phone";
        public static string SP_NAME_SAVE_LOGIN_TYPE = "q1_save_login_type";
        public static string SP_NAME_RADID = "q1_radid";
        public static string SP_NAME_RSID = "q1_rsid";
        public static string SP_NAME_CHANNEL_PRI_POLICY = "q1_channel_pri_policy";
        public static string SP_NAME_NEED_MENDER = "q1_need_mender_flag";
        public static string SP_NAME_POLICY = "q1_policy";
        public static string SP_NAME_REGISTER = "q1_login_register";
        public static string SP_NAME_LOGIN = "q1_login";
        public static string SP_NAME_ONEKEY_LOGIN = "q1_onekey_login";
        public static string SP_NAME_LOGIN_PAGE = "q1_login_page";
        public static string SP_VISITOR_BIND_PHONE = "q1_visitor_bind_phone";
        public static string SP_RED_PACKET_ISEXIST = "q1_redpacket_isexist";
        public static string SP_WX_CODE = "q1_wx_code";
        /// <summary>
        /// Values do not always follow field names: SP_WALLET_CODE holds q1_wallet_amount and
        /// SP_USER_CENTER_TAB_INDEX holds q1_tab_index, so search by value when tracing stored
        /// data.
        /// </summary>
        public static string SP_WALLET_CODE = "q1_wallet_amount";
        public static string SP_REDPACKET_ID = "q1_redpacket_id";
        public static string SP_ALIPAY_ID = "q1_alipayapp_id";
        public static string SP_WEIXIN_ID = "q1_weixinapp_id";
        public static string SP_IS_SHOW_USER_CENTER = "q1_show_user_center";
        public static string SP_USER_CENTER_TAB_INDEX = "q1_tab_index";
        public static string SP_REG_ACCOUNT = "q1_reg_account";
        public static string SP_REG_PASS = "q1_reg_pass";

        /// <summary>
        /// The value reverses the word order of the field name: it is q1_edit_save, not
        /// q1_save_edit.
        /// </summary>
        public static string SP_SAVE_EDIT = "q1_edit_save";
    }
}
