/*
 * Pairs a Dictionary subclass with a static pool per key and value type, so that a using block
 * gives the instance back: Dispose releases it to SafeDictPool, whose pool is built with a
 * callback that empties a dictionary. Do not use an instance after disposing it.
 */
using System.Collections.Generic;
using System;

    public class SafeDict<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        public void Dispose()
        {
            SafeDictPool<TKey, TValue>.Release(this);
        }
    }

    public static class SafeDictPool<TKey, TValue>
    {
        // Object pool to avoid allocations.
        private static readonly ObjectPool<SafeDict<TKey, TValue>> s_DictPool = new ObjectPool<SafeDict<TKey, TValue>>(null, l => l.Clear());

        public static SafeDict<TKey, TValue> Get()
        {
            return s_DictPool.Get();
        }

        public static void Release(SafeDict<TKey, TValue> toRelease)
        {
            s_DictPool.Release(toRelease);
        }
    }
