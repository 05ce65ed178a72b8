using System.Collections.Generic;
using System.IO;

namespace WinSDK.Common.Def.Utils
{
    /// <summary>
    /// The SDK's preference folder (work directory\q1sdk) and its "key=value" preference file.
    /// </summary>
    public static class StreamPrefs
    {
        private static Dictionary<string, string> sPrefs = new Dictionary<string, string>();

        /// <summary>
        /// Makes the folder the SDK keeps its files in and reads the preference file in it, if
        /// there is one. With bClear the values read before are dropped first.
        /// </summary>
        public static void Load(string dir, string fileName, bool bClear)
        {
            Directory.CreateDirectory(dir);
            if (bClear)
            {
                sPrefs.Clear();
            }
            string path = Path.Combine(dir, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                {
                    sPrefs[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
        }
    }
}
