/*
 * A singleton holding one IProfiler slot; SetProfiler calls compile in only when
 * OpenDebugInfo_Profiler or ENABLE_PROFILER is defined.
 */
using System.Diagnostics;

namespace calrivio
{
    public interface IProfiler
    {
    }

    public class ProfilerManager : Singleton<ProfilerManager>
    {
        #region 内存检测
        private IProfiler m_Profiler;
        //添加内存监视器的调用
        [Conditional("OpenDebugInfo_Profiler")]
        [Conditional("ENABLE_PROFILER")]
        public void SetProfiler(IProfiler profiler) {}
        #endregion
    }
}
