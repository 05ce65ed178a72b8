/*
 * Declares a class that holds only a tag constant and an empty constructor.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class RedPacketMangerImpl
    {
        public const string TAG = "RedPacketManger";

        public RedPacketMangerImpl()
        {

        }

    }
}
