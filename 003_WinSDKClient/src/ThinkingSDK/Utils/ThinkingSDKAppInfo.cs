/*
 * Exposes the library's name and version from ThinkingSDKPublicConfig; the app version and
 * identifier are fixed literal strings, not values looked up at run time.
 */
using System;
using WinSDK.Client.ThinkingSDK.Config;
namespace WinSDK.Client.ThinkingSDK.Utils
{
	public class ThinkingSDKAppInfo
	{
		public static String LibVersion()
		{
			return ThinkingSDKPublicConfig.Version();
		}

		public static String LibName()
		{
			return ThinkingSDKPublicConfig.Name();
		}

		public static String AppVersion()
		{
			return "Application.version";
		}

		public static String AppIdentifier()
		{
			return "Application.identifier";
		}
	}
}
