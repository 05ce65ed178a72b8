/*
 * Supplies device information on Windows. Only getUuid is implemented; every other member throws
 * NotSupportedException, so callers must not reach them.
 */
using System;
using WinSDK.Client.SDKUI;

namespace WinSDK.Client
{
    class DeviceManagerImpl : DeviceManager
    {

        public const String TAG = "DeviceManager";
        public void exit()
        {
            throw new NotSupportedException();
        }



        public string getAndroidId()
        {
            throw new NotSupportedException();
        }
        public string getImei()
        {
            throw new NotSupportedException();
        }



        public string getOaidSync()
        {
            throw new NotSupportedException();
        }

        public int getScreenWidth()
        {
            throw new NotSupportedException();
        }

        public string getUuid()
        {
            // Prefers the UUID held by the SDK instance, and falls back to
            // ControlHelper.GetActiveMac when that is null or empty.
            if (!String.IsNullOrEmpty(Singleton<Q1Sdk>.Instance.GetUUID()  ))
            {
                return Singleton<Q1Sdk>.Instance.GetUUID();
            }
            return ControlHelper.GetActiveMac();
        }

        public Boolean isFullScreenWithNotch()
        {
            throw new NotSupportedException();
        }


        public Boolean isSimulator()
        {
            throw new NotSupportedException();
        }



    }
}
