// Stand-in for the BugTrace crash and log reporting SDK, which no package registry serves: only
// the members the SDK calls. Reports at or above the minimum level are kept in the durable file
// (one line each) and, when a server URL is set, posted to it as JSON.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace WinSDK.BugTrace
{
    public enum TraceLevel
    {
        Debug,
        Warning,
        Error,
        Crash,
    }

    public class BugTraceConfig
    {
        public string AppID;
        public string UUID;
        public string ServerUrl;
        public int SDKEnvironment;
        public bool EnableStackTrace;
        public bool EnableSystemEventLog;
        public string DurableDirectoryPath;
        public bool EnableConsoleInput;
        public int MaxCacheItems;
        public bool EnableDurable;
        public int MaxQueueItems;
        public TraceLevel MinimumLevel;
        public bool IsStartSDKCheckAndSendTempFileTrace;
        public bool IsAppendTempFile;
        public bool IsDeleteTempFileWhenExit;
        public string Suffix;
    }

    public static class BugTraceSDK
    {
        private static readonly object sLock = new object();
        private static BugTraceConfig sConfig;

        public static void Init(Action<BugTraceConfig> configure, Action<bool> onInit)
        {
            BugTraceConfig config = new BugTraceConfig();
            configure(config);
            lock (sLock)
            {
                if (config.EnableDurable && !string.IsNullOrEmpty(config.DurableDirectoryPath) && !config.IsAppendTempFile)
                {
                    File.WriteAllText(config.DurableDirectoryPath, "");
                }
                sConfig = config;
            }
            onInit(true);
        }

        public static void Release()
        {
            lock (sLock)
            {
                if (sConfig != null && sConfig.IsDeleteTempFileWhenExit && File.Exists(sConfig.DurableDirectoryPath ?? ""))
                {
                    File.Delete(sConfig.DurableDirectoryPath);
                }
                sConfig = null;
            }
        }

        public static void ReportInfo<T>(int code, string tag, string message) { report<T>(TraceLevel.Debug, code, tag, message); }
        public static void ReportWarning<T>(int code, string tag, string message) { report<T>(TraceLevel.Warning, code, tag, message); }
        public static void ReportError<T>(int code, string tag, string message) { report<T>(TraceLevel.Error, code, tag, message); }
        public static void ReportCrash<T>(int code, string tag, string message) { report<T>(TraceLevel.Crash, code, tag, message); }

        private static void report<T>(TraceLevel level, int code, string tag, string message)
        {
            BugTraceConfig config;
            lock (sLock)
            {
                config = sConfig;
            }
            if (config == null || level < config.MinimumLevel)
            {
                return;
            }
            string json = JsonConvert.SerializeObject(new
            {
                appId = config.AppID,
                uuid = config.UUID,
                environment = config.SDKEnvironment,
                level = level.ToString(),
                code,
                tag,
                source = typeof(T).FullName,
                message,
                stack = config.EnableStackTrace ? Environment.StackTrace : null,
                time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            });
            lock (sLock)
            {
                if (config.EnableDurable && !string.IsNullOrEmpty(config.DurableDirectoryPath))
                {
                    File.AppendAllText(config.DurableDirectoryPath, json + Environment.NewLine);
                }
            }
            if (!string.IsNullOrEmpty(config.ServerUrl))
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.Encoding = Encoding.UTF8;
                        client.UploadString(config.ServerUrl, json);
                    }
                }
                catch (WebException e)
                {
                    TRACE.WarningLn("BugTraceSDK: " + e.Message);
                }
            }
        }
    }
}
