/*
 * Two numbers, RemainTime and TotalTime, as settable properties with no logic.
 */
namespace WinSDK.Client
{
    public class PreventAddictionResult
    {
        public long RemainTime { get; set; }
        public long TotalTime { get; set; }
    }
}
