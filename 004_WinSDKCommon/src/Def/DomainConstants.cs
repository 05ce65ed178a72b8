/*
 * Two domain identifiers held in static uint fields, which can be reassigned because they are not
 * const.
 */
namespace WinSDK.Common.Def
{
    public class DomainConstants
    {
        public static uint QQ_ZONE = 1;
        public static uint QQ_GAME = 10;
    }
}
