/*
 * List counterpart of SafeDict: disposing a SafeList, for example at the end of a using block,
 * releases it to SafeListPool's static per-type pool for reuse.
 */
using System.Collections.Generic;
using System;
public class SafeList<T> : List<T>, IDisposable
{
    public void Dispose()
    {
        SafeListPool<T>.Release(this);
    }
}

public static class SafeListPool<T>
{
    // Object pool to avoid allocations.
    private static readonly ObjectPool<SafeList<T>> s_ListPool = new ObjectPool<SafeList<T>>(null, l => l.Clear());

    public static SafeList<T> Get()
    {
        return s_ListPool.Get();
    }

    public static void Release(SafeList<T> toRelease)
    {
        s_ListPool.Release(toRelease);
    }
}
