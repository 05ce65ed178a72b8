using System;

namespace calrivio.Common
{
    /// <summary>
    /// The running update engine and the parts of it that others use; apart from the trace
    /// helpers of Help_Update.cs, since they need the update engine to compile.
    /// </summary>
    public partial class Help_Update
    {
        public static calrivio.UpdateEngine.CUpdateEngine GetUpdateEngine()
        {
            // This cast fails if the engine stored in Api is not a CUpdateEngine.
            calrivio.UpdateEngine.CUpdateEngine ptrUpdateEngine = (UpdateEngine.CUpdateEngine)calrivio.Api.GetUpdateEngine();
            return ptrUpdateEngine;
        }

        public static IDownloadEngine GetDownloadEngine()
        {
            IDownloadEngine dl = GetUpdateEngine().GetDownloadEngine();
            return dl;
        }

        public static calrivio.IEventEngine GetEventEngine()
        {
            calrivio.IEventEngine pEventEngine = GetUpdateEngine().GetEventEngine();
            return pEventEngine;
        }

        public static calrivio.CoroutinePoolExecutor GetCoroutinePool()
        {
            calrivio.CoroutinePoolExecutor pCoroutinePool = GetUpdateEngine().GetCoroutinePool();
            return pCoroutinePool;
        }
    }
}
