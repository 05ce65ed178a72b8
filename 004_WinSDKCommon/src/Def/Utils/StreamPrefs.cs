using System.IO;

namespace WinSDK.Common.Def.Utils
{
    /// <summary>
    /// The SDK's preference folder (work directory\q1sdk).
    /// </summary>
    public static class StreamPrefs
    {
        /// <summary>
        /// Makes the folder the SDK keeps its files in. Nothing in the SDK reads a value of the
        /// preference file, so it is not read.
        /// </summary>
        public static void Load(string dir, string fileName, bool bClear)
        {
            Directory.CreateDirectory(dir);
        }
    }
}
