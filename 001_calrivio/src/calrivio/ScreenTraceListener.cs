/*
 * Keeps the most recent trace messages in memory as strings; onTrace stores every message
 * regardless of level.
 */
using System;
using System.Collections.Generic;

namespace calrivio
{
    public class ScreenTraceListener : TraceListener
    {
        // 窗口显示的最多行数
        private List<string> mLines = new List<string>();

        public bool bShow = false;

        /**
        屏幕显示
        */


        public bool Create(EMTraceLevel nLevel = EMTraceLevel.Trace)
        {
            // NOTE: 构造函数不进行真正的工作 用户调用此方法才是真正的工作开始
            m_nLevel = nLevel;
            return true;
        }

        // 工作主体函数: 处理具体的输出字符职责
        public override void onTrace(DateTime time, string msg, EMTraceLevel level)
        {
            string putin = msg;
            PushMsg(putin);
        }

        /// <summary>
        /// Joins the arguments with ", "; a null argument throws NullReferenceException at
        /// ToString.
        /// </summary>
        public void PushMsg(params object[] objs)
        {
            string msg = "";
            for (int i = 0; i < objs.Length; i++)
            {
                if (0 == i)
                {
                    msg += objs[i].ToString();
                }
                else
                {
                    msg = msg + ", " + objs[i].ToString();
                }
            }
            // Removing before adding whenever more than 1000 lines are held keeps the list at no
            // more than 1001 lines.
            if (mLines.Count > 1000)
            {
                mLines.RemoveAt(0);
            }


            mLines.Add(msg);
        }

    }
}
