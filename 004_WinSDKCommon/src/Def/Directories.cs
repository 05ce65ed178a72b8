/*
 * Log folder path held in a static string, empty until code assigns it.
 */
namespace WinSDK.Common.Def
{
    public static class Directories
    {
        public static string logDirectory = "";
    }
}
