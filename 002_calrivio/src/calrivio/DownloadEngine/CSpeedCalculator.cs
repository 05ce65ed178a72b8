using calrivio.Common;

namespace calrivio.DownloadEngine
{
    public class CSpeedCalculator
    {
        /// <summary>
        /// None of the members below are assigned yet; every method is empty and SpeedValue always
        /// returns 0.
        /// </summary>
        private object m_SamplesPtr;		// 样本(兼容启动进程之前创建的对象)
        private uint m_StartIndex;		// 有效样本起始下标（持续多久的速度）
        private uint m_EndIndex;			// 有效样本结束下标
        private uint m_Cycle;				// 持续多久速度
        /// <summary>
        /// Bytes are divided by this unit: 1 gives bytes, 1024 kilobytes, 1024*1024 megabytes.
        /// </summary>
        private uint m_Unit;				// 采样环境单位， 1 BYTES, 1024 KBYTES, 1024 * 1024 MBYTES

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cycle"></param> 持续多长时间的速度
        /// <param name="unit"></param> 速度单位
        public CSpeedCalculator(uint cycle, uint unit = 1)
        {
        }

        public CSpeedCalculator(ref CSpeedCalculator calculator)
        {
        }
        /// <summary>
        /// 析构函数
        /// </summary>
        ~CSpeedCalculator()
        {
        }

        /// <summary>
        /// 更新样本数据
        /// </summary>
        /// <param name="tickcount"></param> 时间
        public void Update(uint tickcount)
        {
        }

        /// <summary>
        /// 清理非有效样本
        /// </summary>
        /// <param name="start_index"></param> 起始下标
        /// <param name="end_index"></param>	结束下标
        public void Clean(uint start_index, uint end_index)
        {
        }

        public void AddBytes(uint bytes)
        {
        }

        /// <summary>
        /// Always returns 0 whatever bytes were added, so callers cannot use this value for a rate.
        /// </summary>
        public ulong SpeedValue()
        {
            return 0L;
        }

        public void Clear()
        {
        }
    }
}
