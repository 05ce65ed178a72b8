/*
 * Disables a control, or the clicking of a Link, while a countdown runs, and re-enables it when
 * the count reaches zero or Stop is called. The constructor disables the target at once and sets
 * up a System.Timers.Timer, and Start begins the ticking. On each Elapsed tick the remaining time
 * goes to SetTextView, which writes the count after the base text and then lowers the remaining
 * time by one interval. SetTextView makes its UI changes through Invoke when it runs off the UI
 * thread. At zero it restores the plain text, re-enables the target and stops the timer.
 */
using System;
using WinSDK.Client;
using WinSDK.Common;
using WinSDK.Common.Def;
using static WinSDK.Client.SDKUI.CommonUI.LinkLableCustom;
using WinSDK.Common.Def.Utils;
using Newtonsoft.Json;
using System.Windows.Forms;
using WinSDK.Client.SDKUI;

namespace WinSDK.Client {
    public class CountDownTimerHelper {
        /// <summary>
        /// Can be any object: only a Control gets its text and Enabled changed, and only a Link
        /// gets AllowClick changed.
        /// </summary>
        private Object mTextView;
        private String mText;
        private System.Timers.Timer mTimer;

        private long mMillisInFuture;
        private long mCurrentMillisInFuture;
        private long mCountDownInterval;
        /// <summary>
        /// When false, the text is never touched, but enabling and disabling still happen.
        /// </summary>
        private bool mIsShowText = false;


        /// <summary>
        /// countDownInterval must be positive because it is the timer period and also the divisor
        /// for the displayed count. The target is disabled here, before Start is called.
        /// </summary>
        public CountDownTimerHelper(Object textView, String text, long millisInFuture, long countDownInterval, bool isShowText = true) {

            if (countDownInterval <= 0) {
                throw new Exception("countDownInterval must be more than zero");
            }

            this.mIsShowText = isShowText;
            this.mTextView = textView;
            if(mTextView is System.Windows.Forms.Control)
                ((System.Windows.Forms.Control)mTextView).Enabled = false;
            if (mTextView is Link)
                ((Link)mTextView).AllowClick = false;
            this.mText = text;
            this.mCurrentMillisInFuture = mMillisInFuture = millisInFuture;
            this.mCountDownInterval = countDownInterval;
            this.mTimer = new System.Timers.Timer();
            mTimer.Elapsed += MTimer_Tick;

            // Timer.Interval is a double in milliseconds; the value passes through an int cast
            // first.
            mTimer.Interval = (int)countDownInterval;
        }

        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread. With 60000 ms and a 1000 ms interval,
        /// the ticks show "(60s)", "(59s)" … "(1s)", and the next tick at 0 takes the else branch.
        /// If the total is not a multiple of the interval, the remainder goes negative: 2500/1000
        /// shows 2, then 1, and then -500 counts as finished.
        /// </summary>
        private void MTimer_Tick(object sender,EventArgs e) {
            if (mCurrentMillisInFuture > 0) {

               SetTextView(mCurrentMillisInFuture, mCountDownInterval);
                // Decremented after the display, so the first tick shows the full starting value.
                mCurrentMillisInFuture = mCurrentMillisInFuture - mCountDownInterval;
            } else {
                SetTextView(0, mCountDownInterval);
            }
        }

        /**
         * Start countdown.
         */
        public void Start() {
            mTimer.Start();
        }

        /**
         * Cancel countdown.
         */
        public void Stop() {
            // Ends the countdown at once by going through the same zero path, which restores the
            // text and re-enables the target.
            mTimer.Stop();
            SetTextView(0, mCountDownInterval);
        }

        /// <summary>
        /// The count shown is millisInFuture / countDownInterval in whole units, e.g. 5000/1000
        /// gives "(5s)". A value of 0 is the signal to finish.
        /// </summary>
        private void SetTextView(long millisInFuture, long countDownInterval) {
            if (millisInFuture != 0) {
                
                if (mIsShowText) {
                    Control tempControl = mTextView as Control;

                    if (tempControl.InvokeRequired) {

                        tempControl.Invoke(new Action(() => {
                            ((Control)mTextView).Text = mText + "(" + (millisInFuture / countDownInterval) + "s)";//不能在异步线程里操作UI
                        }));
                    }
                    else
                        ((Control)mTextView).Text = mText + "(" + (millisInFuture / countDownInterval) + "s)";
                    
                }
            } else {
                if (mIsShowText) {
                    Control tempControl = mTextView as Control;

                    if (tempControl.InvokeRequired) {
                        tempControl.Invoke(new Action(() => {
                            ((Control)mTextView).Text = mText;//不能在异步线程里操作UI
                        }));
                    }
                    else {
                        ((Control)mTextView).Text = mText;
                    }
                }
                // Re-enabling does not depend on mIsShowText, so a hidden countdown still releases
                // the control.
                if(mTextView is Control) {
                    Control tempCntrol = mTextView as Control;
                    if(tempCntrol.InvokeRequired) {
                        tempCntrol.Invoke(new Action(() => {
                            ((Control)mTextView).Enabled = true;
                        }));
                    }else {
                        ((Control)mTextView).Enabled = true;
                    }
                }
                if (mTextView is Link) {
                    ((Link) mTextView).AllowClick = true;
                }
                // Stops further Elapsed events; after Stop the timer only restarts through Start.
                mTimer.Stop();
            }
        }
    }
}
