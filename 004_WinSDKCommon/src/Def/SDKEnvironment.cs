/*
 * Integer codes 0 through 7 name the SDK environments; because they are const, callers compile the
 * numbers in and must be rebuilt if a value changes.
 */
namespace WinSDK.Common.Def
{
    public class SdkEnvironment
    {
        public const int ENV_PRO = 0;
        public const int ENV_EA = 1;
        public const int ENV_SA = 2;
        public const int ENV_REVIEW = 3;
        public const int ENV_DEBUG = 4;
        public const int ENV_DORRIREX = 5;
        public const int ENV_DALDENIX = 6;
        public const int ENV_ALVITIA = 7;
    }
}
