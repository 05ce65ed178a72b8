using System;

namespace calrivio.Common
{
    /// <summary>  
    /// 取得更新引擎
    /// 返回更新引擎的引用  
    /// </summary>  
    public class Help_Update
    {
        public static calrivio.UpdateEngine.CUpdateEngine GetUpdateEngine()
        {
            // This cast fails if the engine stored in Api is not a CUpdateEngine.
            return (UpdateEngine.CUpdateEngine)calrivio.Api.GetUpdateEngine();
        }

        public static IDownloadEngine GetDownloadEngine()
        {
            return GetUpdateEngine().GetDownloadEngine();
        }

        public static calrivio.IEventEngine GetEventEngine()
        {
            return GetUpdateEngine().GetEventEngine();
        }

        public static calrivio.CoroutinePoolExecutor GetCoroutinePool()
        {
            return GetUpdateEngine().GetCoroutinePool();
        }

        /// <summary>
        /// The running update engine's timer axis. When none runs (a caller drives the download
        /// engine alone), the shared Singleton&lt;CTimerManager&gt;, which that caller pumps.
        /// </summary>
        public static calrivio.CTimerManager GetTimerAxis()
        {
            calrivio.UpdateEngine.CUpdateEngine engine = GetUpdateEngine();
            return engine != null ? engine.GetTimerAxis() : Singleton<calrivio.CTimerManager>.Instance;
        }

        public static void TraceLn(string szFormat)
        {
            calrivio.TRACE.TraceLn(szFormat);
        }

        public static void WarningLn(string szFormat)
        {
            calrivio.TRACE.WarningLn(szFormat);
        }

        public static void ErrorLn(string szFormat)
        {
            calrivio.TRACE.ErrorLn(szFormat);
        }


        /// <summary>
        /// Returns the CRC32 of WorkDir/szPath+szFilename, where the download engine puts the
        /// packages. It returns an empty string when the name is empty or the file is absent, so
        /// empty means "not there". szPath must end with its own separator.
        /// </summary>
        public static string CheckFileExit(string szPath, string szFilename)
        {

            string szCrccode = string.Empty;

            if (String.IsNullOrEmpty(szFilename))
            {
                return szCrccode;
            }

            string szFile = string.Empty;
            // szPath and szFilename are joined with no separator between them.
            szFile = string.Format("{0}/{1}{2}", calrivio.Api.GetWorkDir(), szPath, szFilename);

            if (CFile.Exists(szFile))
            {
                szCrccode = HashHelper.ComputeCRC32(szFile);
            }
            return szCrccode;
        }


    }
}
