namespace calrivio.Common
{
    public enum EMReportQAType
    {
        ERQAT_TYPE_U3ATTACH_PATCH = 3,      // 开始安装更新包
    }

    /// <summary>
    /// Reports the steps of an update (1 started, 2 downloaded, 3 installing); no report server is
    /// named, so the steps go to the trace log.
    /// </summary>
    public class PCReport
    {
        private static PCReport s_instance = new PCReport();

        public static PCReport Instacne()
        {
            return s_instance;
        }

        public void Q1StartEventReported(int nStep, string szInfo)
        {
            TRACE.TraceLn(string.Format("PCReport step {0} {1}", nStep, szInfo));
        }
    }
}
