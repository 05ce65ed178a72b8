/*
 * Holds the client's version name as a mutable static string.
 */
namespace WinSDK.Client.Def.Config
{

    public class BuildConfig
    {
       public static string VERSION_NAME = "2.0";

    }
}
