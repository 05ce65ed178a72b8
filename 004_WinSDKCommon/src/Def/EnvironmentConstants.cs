/*
 * Names the sentinel value -1 for a custom environment.
 */
namespace WinSDK.Common.Def
{
    public class EnvironmentConstants
    {
        public const int Customize_Environment = -1;
    }
}
