/*
 * Processes the built-in asset list, a binary file named "5" in the application base directory.
 * StartUpdateThread resets state and queues OnExcute on the coroutine pool. OnExcute reads each
 * AssetBundleListInfo name into a queue and then waits frame by frame until the queue is empty.
 * The file request callbacks drain the queue, mark finished bundles as external in
 * ResourceConfigManager and drop them from the list file. Afterwards the list file is written back
 * and deleted, the bundle list is reloaded, and control returns to the main flow through
 * m_hProcess. SetProcessHandle must be called before StartUpdateThread, because OnExcute ends by
 * calling OnEvent on that handle.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

using calrivio.Common;

namespace calrivio.UpdateEngine
{
    public class UpdateBuiltInAsset : IRunnable, IMicroClientRequestHandler
    {
        UpdateFlow_Execute m_hProcess;							// 主流程句柄
        /// <summary>
        /// Holds the queue length right after reading, and serves as the denominator for progress.
        /// </summary>
        int m_nAssetTotal;
        /// <summary>
        /// Is set only when the list file exists; it stays null otherwise.
        /// </summary>
        BinParser m_builtInAssetBin;
        List<string> m_builtInAssetList;
        /// <summary>
        /// Becomes true only when ProcessBuiltInAsset finds the queue empty.
        /// </summary>
        bool m_bDownloadFinish;

        #region interface
        public bool CanCancel()
        {
            return false;
        }
        public void OnCanceled()
        {
        }
        public void SetProcessHandle(UpdateFlow_Execute Handle)					// 设置回调方法
        {
            m_hProcess = Handle;
        }

        public object StartUpdateThread()
        {
            TRACE.TraceLn("UpdateBuiltInAsset StartUpdateThread!");
            m_nAssetTotal = 0;
            m_builtInAssetList = new List<string>();
            m_builtInAssetBin = null;
            m_bDownloadFinish = false;
            // Runs OnExcute as a coroutine at the highest priority and returns immediately.
            Help_Update.GetCoroutinePool().ExcuteOperation(this, RunnablePriority.PRIORITY_MAX);
            return null;
        }

        public IEnumerator OnExcute()
        {
            Help_Update.GetUpdateEngine().OutputMsg(Api._GT("正在获取资源更新配置,请耐心等待..."));
            Help_Update.GetUpdateEngine().SetProgress(0);

            // 取资源列表
            if (!ReadBuiltInAssetList())
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_READBUILTINASSET_ERROR, 1);
                yield break;
            }

            // When the list file is missing, the queue is empty and this call sets
            // m_bDownloadFinish right away.
            ProcessBuiltInAsset();

            // Polls once per frame. After a failed download nothing sets the flag, so the loop
            // keeps waiting.
            while (!m_bDownloadFinish)
            {
                yield return new WaitForOneFrame();
            }

            if (m_builtInAssetBin != null)
            {
                // Writes back the list records that were not removed by OnFileRequestSuccess, then
                // deletes the list file. A failed delete is only logged.
                m_builtInAssetBin.WriteBin();
                m_builtInAssetBin.Dispose();
                string szFileName = string.Format("{0}/{1}",
                        AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "5");
                if (File.Exists(szFileName))
                {
                    try
                    {
                        File.Delete(szFileName);
                    }
                    catch 
                    {
                        Help_Update.ErrorLn("UpdateFlow_BuiltInAsset delete file error! fileName:" + szFileName);
                    }
                }
            }

            // Rewrites and reloads the bundle list only when the file listed at least one asset.
            if ( m_nAssetTotal > 0)
            {
                Singleton<ResourceConfigManager>.Instance.WriteAssetBundleListBin();
                yield return new WaitForIEnumerator(Singleton<ResourceConfigManager>.Instance.ReloadAssetBundleInfo());
                if (!Singleton<ResourceConfigManager>.Instance.GetReloadSucc())
                {
                    Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_VALIDITY_ERROR);
                    Help_Update.ErrorLn("UpdateBuiltInAsset ReloadAssetBundleInfo Fail!");
                    // Stops without calling m_hProcess.OnEvent, so the main flow does not advance
                    // past this step.
                    yield break;
                }
                GC.Collect();
            }
            // ReadBuiltInAssetList treats a missing list file as an error only when this flag is
            // 1.
            IniHelper.PlayerPrefSetInt("BuiltInAssetUpdated", 0);
            Help_Update.GetUpdateEngine().SetProgress(100);
            yield return new WaitForOneFrame();
            m_hProcess.OnEvent(null);
        }
        #endregion interface

        /// <summary>
        /// Removes empty names from the head of the queue and stops at the first non-empty one,
        /// leaving it in place until a callback removes it. With a total of 4 and 3 names left, it
        /// shows "(2/4)" and 25%. An empty queue sets the finish flag, and since the loop body
        /// never runs then, the division by m_nAssetTotal cannot be by zero.
        /// </summary>
        private void ProcessBuiltInAsset()
        {
            for (; m_builtInAssetList.Count > 0; m_builtInAssetList.RemoveAt(0))
            {
                string szInfo = string.Format(Api._GT("正在下载最新资源包({0}/{1})，请稍候...."), m_nAssetTotal - m_builtInAssetList.Count + 1, m_nAssetTotal);
                Help_Update.GetUpdateEngine().OutputMsg(szInfo);

                // 进度
                float fProcess = (float)(m_nAssetTotal - m_builtInAssetList.Count) / (float)m_nAssetTotal * 100.0f;
                Help_Update.GetUpdateEngine().SetProgress((int)fProcess);

                if (!string.IsNullOrEmpty(m_builtInAssetList[0]))
                {
                    TRACE.TraceLn("UpdateFlow_BuiltInAsset::Request download file:" + m_builtInAssetList[0]);

                    return;
                }
            }

            if (m_builtInAssetList.Count == 0)
            {
                m_bDownloadFinish = true;
            }
        }

        private bool ReadBuiltInAssetList()
        {
            string szFileName = string.Format("{0}/{1}", 
                AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "5");

            if (!File.Exists(szFileName))
            {
                // A missing list file counts as nothing to do, unless the flag says the file was
                // expected.
                if (IniHelper.PlayerPrefGetInt("BuiltInAssetUpdated", 0) == 1)
                {
                    Help_Update.ErrorLn("UpdateFlow_BuiltInAsset file isn't exist! fileName:5");
                    return false;
                }
                else
                {
                    return true;
                }
            }

            m_builtInAssetBin = new BinParser(szFileName);
            m_builtInAssetBin.ReadBin();
            Dictionary<int, BinDatabase> AssetInfo = m_builtInAssetBin.GetAllData();
            AssetBundleListInfo data;
            // Queues only AssetBundleListInfo records, using their szName text.
            foreach (BinDatabase bd in AssetInfo.Values)
            {
                data = bd as AssetBundleListInfo;
                if (data != null)
                {
                    m_builtInAssetList.Add(data.szName.ToString());
                }
            }

            m_nAssetTotal = m_builtInAssetList.Count;

            return true;
        }

        #region HTTP_Response_Handler
        /// <summary>
        /// Removes the finished path from the queue. A path that parses as an int is treated as a
        /// bundle ID. That record is dropped from the list file and the bundle is marked external
        /// with nExternal = 1, and the bundle list is written at once. A non-numeric path skips
        /// these steps, and the queue then advances either way.
        /// </summary>
        public void OnFileRequestSuccess(string filePath, object userData)
        {
            // remove it and download next file
            if (m_builtInAssetList.Contains(filePath))
            {
                m_builtInAssetList.Remove(filePath);
            }

            int nBundleID = 0;
            if (int.TryParse(filePath, out nBundleID))
            {
                // change assetbundle list , set bundle external
                if (m_builtInAssetBin != null)
                {
                    m_builtInAssetBin.RemoveData(nBundleID);
                }
                AssetBundleListInfo bundle = Singleton<ResourceConfigManager>.Instance.GetAssetBundleListData(nBundleID);
                if (bundle != null)
                {
                    bundle.nExternal = 1;
                    Singleton<ResourceConfigManager>.Instance.AddAssetBundleListData(bundle);
                    Singleton<ResourceConfigManager>.Instance.WriteAssetBundleListBin();
                }
            }

            ProcessBuiltInAsset();
        }

        public void OnFileRequestFailed(string filePath, DGlobalErrorCode errorCode, object userData)
        {
            // A failure for a path that is not in the queue is ignored, and processing moves on.
            if (!m_builtInAssetList.Contains(filePath))
            {
                ProcessBuiltInAsset();
                return;
            }

            Help_Update.ErrorLn("UpdateFlow_BuiltInAsset File Download Failed! fileName:" + filePath + ",errorCode=" + errorCode);
            Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("资源包下载失败..."), 1);

            // Saves and disposes the list file but leaves the queue and m_bDownloadFinish
            // unchanged.
            if (m_builtInAssetBin != null)
            {
                m_builtInAssetBin.WriteBin();
                m_builtInAssetBin.Dispose();
            }
        }

        #endregion HTTP_Response_Handler
    }
}
