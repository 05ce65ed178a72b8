/*
 * Counts app time and in-role time on a background thread and reports both as an "onlineTime" user
 * event. Counting runs only between onResume and onPause. Each 2-second tick adds 2 to app time,
 * and also to role time when a role is logged in. A report is sent when app time reaches the
 * heartbeat value and on every onPause. Each report resets both counters, so a report covers only
 * the time since the previous one.
 */
using System;
using System.Threading;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;

namespace WinSDK.Client
{
    public class OnlineTimeManagerImpl : OnlineTimeManager
    {
        public const string TAG = "OnlineTimeManager";
        private Thread _OnlineTimeThread;
        private long mRoleOnlineTime = 0;
        private long mAppOnlineTime = 0;
        /// <summary>
        /// Same units as the counters: with 2 added per tick, 300 is reached after 150 ticks, about
        /// five minutes of resumed time.
        /// </summary>
        private long mHeartbeatTime = 300L;

        private bool mResume = false;

        public OnlineTimeManagerImpl()
        {
            try
            {
                // The thread starts with the instance but counts nothing until onResume sets the
                // flag; as a background thread it does not keep the process alive.
                _OnlineTimeThread = new Thread(run);
                _OnlineTimeThread.IsBackground = true;
                _OnlineTimeThread.Start();
            }
            catch (Exception e)
            {
                TRACE.DebugLog("OnlineTimeManager " + e.Message);
            }
        }

        public void onResume()
        {
            mResume = true;
        }
        public void onPause()
        {
            mResume = false;
            reportOnlineTimeInternal();
        }

        public void run()
        {
            bool roleLogin;
            while (true)
            {
                // The role login state is read on every pass, before the pause check.
                roleLogin = Q1Sdk.sharedInstance().isRoleLogin();
                try
                {
                    if (!mResume)
                    {
                        // While paused, it polls once a second without counting.
                        Thread.Sleep(1000);
                        continue;
                    }
                    mAppOnlineTime += 2;

                    if (roleLogin)
                    {
                        mRoleOnlineTime += 2;
                    }
                    // At 300 the report goes out from this thread, and the reset brings both
                    // counters back to 0 for the next cycle.
                    if (mAppOnlineTime >= mHeartbeatTime)
                    {
                        reportOnlineTimeInternal();
                    }
                    Thread.Sleep(2 * 1000);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The extra field takes the form "AppOnline=300;GameOnline=120", with values taken before
        /// the reset below.
        /// </summary>
        public void reportOnlineTimeInternal()
        {
            var eventParams = new EventParams.Builder()
                    .userId(Q1Utils.getUserId())
                    .roleId(ReportSpUtils.id())
                    .roleName(ReportSpUtils.name())
                    .serverId(ReportSpUtils.serverId())
                    .roleLevel(ReportSpUtils.level())
                    .vipLevel(ReportSpUtils.vipLevel())
                    .action("onlineTime")
                    .extra("AppOnline=" + mAppOnlineTime.ToString() + ";GameOnline=" + mRoleOnlineTime.ToString())
                    .build();
            Singleton<Reporter>.Instance.trackUserEvent(eventParams);
            mRoleOnlineTime = 0;
            mAppOnlineTime = 0;

        }
    }
}
