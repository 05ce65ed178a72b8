/*
 * Operation type codes 1 to 5, held in static uint fields that can be reassigned because they are
 * not const.
 */
namespace WinSDK.Common.Def
{
    public class OptypeConstants
    {
        public static uint PAY_OP = 1;
        public static uint MESSAGE_POST = 2;
        public static uint WRITE_OP = 3;
        public static uint READ_OP = 4;
        public static uint OTHERS = 5;
    }
}
