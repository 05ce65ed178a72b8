/*
 * Supplies a fixed process name and product name held in static fields.
 */
using enum2int;

namespace calrivio
{
    public class DownLoadDef
    {
        public static readonly string processName = "yzsy";
        public static readonly string productName = "远征PC互通版";

        /// <summary>
        /// Runs after the field initializers, so its values replace theirs.
        /// </summary>
        static DownLoadDef()
        {
            processName = "yzpc_4399";
            productName = "4399《远征》手游模拟器";

        }
        public static string GetProductName() { return productName; }
    }
}
