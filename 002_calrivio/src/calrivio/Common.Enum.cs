/*
 * Two sets of file-open options whose values are each a distinct single bit, so members can be
 * ORed into one combined value.
 */
namespace calrivio
{
    namespace Common
    {
        /// <summary>
        /// 物理文件的打开模式
        /// </summary>
        public enum EMOpenMode
        {
            READ        = 1,    // 只读
            WRITE       = 2,    // 只写
            OPEN        = 4,    // 打开
            ONLY_OPEN   = 8,    // 只打开不存在的文件不存在失败返回
            ALWAYS_CREATE = 16, // 总是新建
        }

        /// <summary>
        /// Access bits sit in the low nibble, sharing bits at 0x10 and 0x20, and existence or
        /// creation bits at 0x100 and 0x200.
        /// </summary>
        public enum EMOpenFlags  
        {
            modeRead         = 1,
            modeWrite        = 2,
            shareRead        = 0x10,
            shareWrite       = 0x20,
            modeExist        = 0x100,
            modeCreate       = 0x200,
        }
    }
}
