/*
 * Holds UInt32 log event codes 1, 2, 3, 4, 9, 11, 12 and 13; they are static, not const, so they
 * are reassignable and cannot be switch labels.
 */
using System;

namespace WinSDK.Common.Def
{
	public class TencentLogConstants
	{
		public static UInt32 LOGIN = 0x00000001;//登录

		public static UInt32 REGISTER = 0x00000002;//注册

		public static UInt32 ACCEPT = 0x00000003;//接受协议

		public static UInt32 INVITE = 0x00000004;//实名认证接口跳转信息查询

		public static UInt32 LOGOUT = 0x00000009;//退出游戏

		public static UInt32 ROLE_LOGIN = 0x0000000b;//角色登录

		public static UInt32 CREATE_ROLE = 0x0000000c;//创建角色	

		public static UInt32 ROLE_LOGOUT = 0x0000000d;//角色退出
	}
}
