/*
 * Holds key-value settings in one static Dictionary shared by every caller. Each put method
 * inserts a key or overwrites it with a boxed value. Each get method casts the stored object back
 * and returns a default for a missing key.
 */
using System.Collections.Generic;

namespace WinSDK.Client
{
    public class SpUtils
    {
        /// <summary>
        /// Every type shares one key space. A value must be read with the same type it was written
        /// with: after putLong("k", 5), getInt("k") throws InvalidCastException, because unboxing
        /// requires the exact type.
        /// </summary>
        public static Dictionary<string, object> sMap = new Dictionary<string, object>();

        public SpUtils()
        {
        }

        public static void init(Context context)
        {
        }

        /// <summary>
        /// A null value is stored as given, and getString then returns null rather than "".
        /// </summary>
        public static void putString(string key, string value)
        {
            if(sMap.ContainsKey(key))
            {
                sMap[key] = value;
            }
            else
                sMap.Add(key, value);
        }

        public static void putInt(string key, int value)
        {
            if (sMap.ContainsKey(key))
            {
                sMap[key] = value;
            }
            else
                sMap.Add(key, value);
        }

        public static void putLong(string key, long value)
        {
            if (sMap.ContainsKey(key))
            {
                sMap[key] = value;
            }
            else
                sMap.Add(key, value);
        }

        public static void putBoolean(string key, bool value)
        {
            if (sMap.ContainsKey(key))
            {
                sMap[key] = value;
            }
            else
                sMap.Add(key, value);
        }

        public static int getInt(string key)
        {
            return getInt(key, 0);
        }

        /// <summary>
        /// The default applies only to a missing key; a key holding a non-int value throws on the
        /// cast instead.
        /// </summary>
        public static int getInt(string key, int defValue)
        {
            if (sMap.ContainsKey(key))
            {
                return (int)sMap[key];
            }
            else
                return defValue;
        }

        public static long getLong(string key)
        {
            if (sMap.ContainsKey(key))
            {
                return (long)sMap[key];
            }
            else
                return 0;
        }

        /// <summary>
        /// Returns "" for a missing key. There is no overload that takes a default value.
        /// </summary>
        public static string getString(string key)
        {
            if(sMap.ContainsKey(key))
            {
                return (string)sMap[key];
            }
            return "";

        }

        public static bool getBoolean(string key)
        {
            return getBoolean(key, false);
        }

        public static bool getBoolean(string key, bool defValue)
        {
            if (sMap.ContainsKey(key))
            {
                return (bool)sMap[key];
            }
            return defValue;
        }
        

        /// <summary>
        /// Empties the whole shared map, including the role data that ReportSpUtils keeps.
        /// </summary>
        public static void clear()
        {
            sMap.Clear();
        }

        public static void recover(CFile sp)
        {
        }

        public static void save(CFile sp)
        {
            
        }
    }
}
