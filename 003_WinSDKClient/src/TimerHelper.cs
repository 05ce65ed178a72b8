/*
 * Runs one System.Threading.Timer whose callback, on a thread-pool thread, does the job chosen by
 * the TimerType given to the constructor. That job is either an anti-addiction request, which
 * stops the timer when it fails, or a token expiry check. TimerTask starts the timer and must run
 * before Release.
 */
using System;
using System.Threading;
using WinSDK.Common;
using WinSDK.Client.Interface.Service;
using WinSDK.Client.Sdk.Callback;

namespace WinSDK.Client
{
    public class TimerHelper
    {
        public Timer stateTimer;
        private readonly TimerType mTimerType;
        private int mDueTime;
        private int mPeriod;

        public TimerHelper( TimerType timerType )
        {
            mTimerType = timerType;

        }


        private void ExcuteTimer( object state )
        {
            switch ( mTimerType )
            {
                case TimerType.PreventAddiction:
                    PreventAddiction();
                    break;
                case TimerType.RefreshToken:
                    RefreshToken();
                    break;
                default:
                    break;

            }
        }

        public void TimerTask( int dueTime, int period )
        {
            mDueTime = dueTime;
            mPeriod = period;
            stateTimer = new Timer( new TimerCallback( ExcuteTimer ), null, dueTime, period );
        }


        private void PreventAddiction()
        {
            PreventAddictionCallback callback = new PreventAddictionCallback();

            callback.OnFailure = () =>
            {

                Release();

            };
            HttpRequestHelper.PreventAddiction( callback, false );

        }

        private void RefreshToken()
        {

            UserInfo userInfo = IOC.GetService<UserManager>().getUserInfo();

            DateTime localtime = Api.StampToDateTime(userInfo.getExp(), false);

            DateTime newTime = IOC.GetService<UserService>().parseRefreshToken( IOC.GetService<UserManager>().getRefreshToken() );


            DateTime currentTime = TimeZone.CurrentTimeZone.ToLocalTime( DateTime.Now );

            // ts is now minus the access-token expiry and ts2 is now minus the refresh-token
            // expiry, so both are negative while still valid.
            TimeSpan ts = currentTime - localtime;

            TimeSpan ts2 = currentTime - newTime;
            if ( ts.TotalSeconds < 0 )
            {

                // Skips work while the access token has over an hour left and the refresh token
                // over 24 hours. Example: an access expiry 30 minutes ahead gives -0.5 h, so the
                // code falls through to refreshSession while the refresh token is valid.
                if ( ts.TotalSeconds / 3600 < -1 && ( ts2.TotalSeconds / 3600 ) < -24 )
                {
                    return;
                }

            }
            // An expired refresh token cannot renew the session, so the user is sent back to
            // login.
            if ( ts2.TotalSeconds > 0 )
            {
                IOC.GetService<ViewManager>().showLogin();

            }
            else
            {


                RefreshSessionCallback callback = new RefreshSessionCallback();

                HttpRequestHelper.refreshSession( callback, false );

            }


        }




        public void Release()
        {
            // Change(-1, -1) stops further callbacks before disposing. Release dereferences
            // stateTimer, so it must run once and only after TimerTask.
            stateTimer.Change( -1, -1 );
            stateTimer.Dispose();
            stateTimer = null;
        }
    }


}
