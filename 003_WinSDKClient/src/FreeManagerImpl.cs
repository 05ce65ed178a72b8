/*
 * Starts a payment flow by normalizing the developer payload, reporting the payment start and then
 * picking one of three views from the current user's state and two config flags. Visitors get a
 * hint instead of payment unless visitor payment is enabled (config value 1). Registered users may
 * be sent to payment authentication first. Before either hint view is shown, the params are stored
 * under "freeParams" in the SDK's shared params.
 */
using System;
using System.Text;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class FreeManagerImpl : FreeManager
    {
        public const string TAG = "FreeManager";
        private readonly ViewManager mViewManager;
        public FreeManagerImpl(ViewManager viewManager)
        {
            mViewManager = viewManager;
        }
        public void free(PayParams paras)
        {
            var extra = Q1Utils.wrapperPayExtra(paras);
            urlEncodeDeveloperPayload(paras);
            Singleton<Reporter>.Instance.trackPayBegin(paras);
            var configManager = IOC.GetService<ConfigManager>();
            var userInfo = IOC.GetService<UserManager>().getUserInfo();
            // The payment start has already been tracked at this point, so a missing user still
            // yields a begin event but no view.
            if (null == userInfo)
            {
                TRACE.DebugLog("free failed, userInfo is null");
                return;
            }
            if (userInfo.isVisitor() && !(configManager.getVisitorPay() == 1))
            {
                savePayParams(paras);
                mViewManager.showVisitorFreeHint();
            }
            else
            {
                // True for every real-name status except 2.
                bool realNameStatus = !(userInfo.getRealNameStatus() == 2);
                // All four conditions must hold: for example, a registered user with
                // payAuthenticate 0, noneKid 0 and real-name status 1 sees authentication, while
                // status 2 goes straight to the free center.
                if (!userInfo.isVisitor() && configManager.getPayAuthenticate() != 1 && userInfo.getNoneKid() == 0 && realNameStatus)
                {
                    savePayParams(paras);
                    mViewManager.showPayAuthentication();
                }
                else
                    mViewManager.showFreeCenter(paras);
            }
        }
        /// <summary>
        /// Empty payloads are left unchanged, and if the byte conversion throws, the original
        /// string is kept.
        /// </summary>
        private void urlEncodeDeveloperPayload(PayParams paras)
        {
            if (TextUtils.isEmpty(paras.developerPayload))
            {
                return;
            }

            string result;
            try
            {
                var bytes = Encoding.UTF8.GetBytes(paras.developerPayload);
                result = Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                result = paras.developerPayload;
            }
            paras.developerPayload = result;
        }

        private void savePayParams(PayParams paras)
        {
            Q1Sdk.sharedInstance().putSharedParams("freeParams", paras);
        }
    }
}
