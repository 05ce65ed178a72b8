/*
 * Caches the ToString text of enum values per enum type, so repeated lookups of the same value
 * return the stored string instead of formatting it again. A static constructor builds the one
 * instance for each TEnum and rejects non-enum structs; that exception surfaces as a
 * TypeInitializationException when the type is first used. EnumKeyDictionary is a plain Dictionary
 * subtype serving as the cache.
 */
using System;
using System.Collections.Generic;

namespace calrivio
{
    /// <summary>
    /// A dictionary keyed by an enum.
    /// </summary>
    public class EnumKeyDictionary<TEnum, TValue> : Dictionary<TEnum, TValue> where TEnum : struct
    {
    }

    /// <summary>
    /// 枚举帮助类，用于缓存枚举的string
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public class EnumHelper<TEnum> where TEnum: struct
	{
        static EnumHelper()
        {
            instance = new EnumHelper<TEnum>();
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum should be an enumerated type");
            }
        }

        protected static EnumHelper<TEnum> instance;

        public static EnumHelper<TEnum> Instance
        {
            get
            {
                return instance;
            }
        }
        EnumKeyDictionary<TEnum, string> enum2EnumString = new EnumKeyDictionary<TEnum, string>();

        protected EnumHelper()
        {
        }

        public string GetEnumCacheName(TEnum e)
        {
            string enumStrCache;
            if (!enum2EnumString.TryGetValue(e, out enumStrCache))
            {
                enumStrCache = e.ToString();
                enum2EnumString.Add(e, enumStrCache);
            }
            return enumStrCache;
        }
	}
}
