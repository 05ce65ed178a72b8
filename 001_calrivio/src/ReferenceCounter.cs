/*
 * Counts references per key, each key mapping to a pooled ReferenceData that holds its count and
 * removal mode. When a count drops to zero the key is either removed at once or appended to an
 * idle list, oldest first. A lookup map backs that list so a key can be pulled out directly when
 * retained again. A size limit evicts the oldest idle key, one per check, and onItemRemove reports
 * removals made by release, eviction, ClearUnusedRecords and RemoveUnusedItems. Idle list nodes
 * are recycled through a static stack shared by all counters of the same T.
 */
using System.Collections.Generic;

public class RandomObject
{
    int ct;
    public int Weight
	{
		get => ct;
		set => ct = value;
	}
}
public class ReferenceCounter<T>
{
    /// <summary>
    /// When true, ReleaseReference checks the size limit and Update runs culling; together with
    /// includeActivedNumWhenCull it also makes RetainReference check the limit.
    /// </summary>
    public bool autoCullRecord = true;
    /// <summary>
    /// Chooses what the limit counts: all records when true, only idle ones when false.
    /// </summary>
    public bool includeActivedNumWhenCull = true;
    public int maxNumBeforeCull = 20;
    public int maxNumBeforeDeepCull = 100;
    /// <summary>
    /// Threshold compared in CheckMaxNumLimit.
    /// </summary>
    public int maxNum = 200;
    public float idleTimeBeforeCull = 10f;

    public delegate void OnItemRemovedDelegate(T key);
    public OnItemRemovedDelegate onItemRemove;

    private Dictionary<T, ReferenceData<T>> referenceRecord = new Dictionary<T, ReferenceData<T>>();

    /// <summary>
    /// Static, so ReferenceData objects are shared across every counter with the same T; Reset,
    /// which zeroes count and mode, is handed to the pool as a callback.
    /// </summary>
    private static ObjectPool<ReferenceData<T>> m_ReferenceDataPool =
        new ObjectPool<ReferenceData<T>>(rd => rd.Reset(), null);
    /// <summary>
    /// Keys whose count reached zero, in the order they became idle; the front is evicted first.
    /// </summary>
    private LinkedList<T> m_IdleItems = new LinkedList<T>();
    /// <summary>
    /// Finds a key's idle node without walking the list.
    /// </summary>
    private Dictionary<T, LinkedListNode<T>> m_IdleItemLookMap = new Dictionary<T, LinkedListNode<T>>();
    private static Stack<LinkedListNode<T>> m_LinkedListNodePool = new Stack<LinkedListNode<T>>();

    // 添加对key的引用
    public void RetainReference(T key)
    {
        if (!referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            rd = m_ReferenceDataPool.Get();
            // A new key starts at a count of 1.
            rd.Retain();
            referenceRecord.Add(key, rd);
            if (includeActivedNumWhenCull && autoCullRecord)
            {
                CheckMaxNumLimit();
            }
        }
        else
        {
            // A zero count means the key may sit in the idle list; taking it out stops it being
            // evicted while in use. Keys not in the idle list are ignored there.
            if (rd.refCount == 0)
                RemoveFromIdleRecord(key);
            rd.Retain();
        }
    }
    
    //取消对key的引用，若引用为0则进入引用记录空闲条目
    public void ReleaseReference(T key, bool removeWhenNoUsed = false)
    {
        // Unknown keys are ignored.
        if (referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            rd.Release();
            // NeverRemove records stay at zero and never enter the idle list.
            if (rd.refCount == 0 && rd.removeMode != RecordRemoveMode.NeverRemove)
            {
                // removeWhenNoUsed forces immediate removal for this call even in Default mode.
                if (removeWhenNoUsed || rd.removeMode == RecordRemoveMode.RemoveWhenNoUsed)
                {
                    RemoveReferenceRecord(key, rd);
                }
                else
                {
                    // Default mode keeps the record but makes it evictable; being appended, it is
                    // the last candidate for eviction.
                    AddToIdleRecord(key);
                    if (autoCullRecord)
                    {
                        CheckMaxNumLimit();
                    }
                }
            }
        }
    }

    // 获得引用点的引用计数
    public int GetReferenceCount(T key)
    {
        if (referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            return rd.refCount;
        }
        return 0;
    }
    
    // 获得引用点的持有者
    public HashSet<T> GetReferenceHolds(T key)
    {
        return null;
    }

    // 配置此条记录的生命周期
    public void ConfigReferenceRecord(T key, RecordRemoveMode mode)
    {
        // A record created here has no Retain and is not put in the idle list, so the size limit
        // cannot evict it; configuring before the first Retain lets the mode apply at the first
        // release.
        if (!referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            rd = m_ReferenceDataPool.Get();
            referenceRecord.Add(key, rd);
        }
        rd.removeMode = mode;
    }
    
    // 获得此条记录的删除模式
    public RecordRemoveMode GetRecordRemoveMode(T key)
    {
        if (referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            return rd.removeMode;
        }
        // Unknown keys report Default.
        return RecordRemoveMode.Default;
    }
    
    // 只有引用计数为0的时候有意义，否则会出现没有其他引用计数/（引用者）的记录一直占着此记录。
    public void RemoveRecord(T key)
    {
        // Unlike the private removal path, this does not raise onItemRemove.
        if (referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
        {
            m_ReferenceDataPool.Release(rd);
            referenceRecord.Remove(key);
            RemoveFromIdleRecord(key);
        }
    }

    public void ClearRecords()
    {
        // Idle nodes go back to the node pool and are detached by the m_IdleItems.Clear below;
        // onItemRemove is not raised.
        foreach (var kv in m_IdleItemLookMap)
        {
            m_LinkedListNodePool.Push(kv.Value);
        }
        referenceRecord.Clear();
        m_IdleItemLookMap.Clear();
        m_IdleItems.Clear();
    }


    public void ClearUnusedRecords()
    {
        // Works on a copy so the idle map can be cleared up front; only idle records are removed,
        // so zero-count NeverRemove records are kept.
        var idleItemLookMap = new Dictionary<T, LinkedListNode<T>>(m_IdleItemLookMap);
        m_IdleItemLookMap.Clear();
        foreach (var kv in idleItemLookMap)
        {
            LinkedListNode<T> node = kv.Value;
            // Detach before pushing so the pooled node can later be added to a list again.
            m_IdleItems.Remove(node);
            m_LinkedListNodePool.Push(node);
        
            if (referenceRecord.TryGetValue(kv.Key, out ReferenceData<T> rd))
            {
                m_ReferenceDataPool.Release(rd);
                referenceRecord.Remove(kv.Key);
                onItemRemove?.Invoke(kv.Key);
            }
        }
    }

    public int GetRecordCount()
    {
        return referenceRecord.Count;
    }
    
    public Dictionary<T, ReferenceData<T>>.KeyCollection GetAllRecords()
    {
        // Live view that changes with later retains and removals; enumerating it while those
        // happen throws.
        return referenceRecord.Keys;
    }

    public void Update()
    {
        if (autoCullRecord)
        {
            CullReferenceRecord();
        }
    }

    #region 调试

    /// <summary>
    /// Default: idle and evictable at zero; RemoveWhenNoUsed: dropped at zero; NeverRemove: kept at
    /// zero.
    /// </summary>
    public enum RecordRemoveMode
    {
        Default,
        RemoveWhenNoUsed,
        NeverRemove
    }

    public class ReferenceData<T1>
    {
        public RecordRemoveMode removeMode = RecordRemoveMode.Default;
        public int refCount {get; private set;}
        public float lastRefTime {get; private set;}
        public HashSet<T1> m_Holders = new HashSet<T1>();

        public void Retain()
        {
            refCount += 1;
        }

        public void Release()
        {
            refCount -= 1;
        }

        public void Reset()
        {
            refCount = 0;
            removeMode = RecordRemoveMode.Default;
        }
    }
    
    /// <summary>
    /// Calls to this method are removed at compile time unless UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void AddRetainMark(T key, T holder) {}

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void AddReleaseMark(T key, T holder) {}
    #endregion

    public void RemoveUnusedItems()
    {
        // Keys are gathered first because removing from referenceRecord while enumerating it would
        // throw. Every zero-count record is removed, whatever its removeMode.
        List<T> tempList = ListPool<T>.Get();
        foreach (var kv in referenceRecord)
        {
            if (kv.Value.refCount == 0)
            {
                tempList.Add(kv.Key);
            }
        }
        for (var i = 0; i < tempList.Count; ++i)
        {
            RemoveReferenceRecord(tempList[i], referenceRecord[tempList[i]]);
        }
        ListPool<T>.Release(tempList);
    }

    /// <summary>
    /// Shared removal path: returns the data to its pool, drops the key from the record map and the
    /// idle list, then raises onItemRemove.
    /// </summary>
    private void RemoveReferenceRecord(T key, ReferenceData<T> rd)
    {
        m_ReferenceDataPool.Release(rd);
        referenceRecord.Remove(key);
        RemoveFromIdleRecord(key);
        onItemRemove?.Invoke(key);
    }

    private void CullReferenceRecord()
    {
    }

    private int GetCurrentItemNum()
    {
        return includeActivedNumWhenCull ? referenceRecord.Count : m_IdleItems.Count;
    }

    /// <summary>
    /// Evicts at most one record per call, the oldest idle key. Example: maxNum 200, all records
    /// counted, 201 records and one idle key, so that key goes and the count returns to 200; with
    /// no idle keys nothing is removed even above the limit.
    /// </summary>
    private bool CheckMaxNumLimit()
    {
        if (GetCurrentItemNum() > maxNum && m_IdleItems.Count > 0)
        {
            T key = m_IdleItems.First.Value;
            if (referenceRecord.TryGetValue(key, out ReferenceData<T> rd))
            {
                RemoveReferenceRecord(key, rd);
                return true;
            }
        }

        return false;
    }

    private void AddToIdleRecord(T key)
    {
        // Reuses a pooled node if there is one; Value is overwritten either way.
        var node = m_LinkedListNodePool.Count == 0 ? new LinkedListNode<T>(key) : m_LinkedListNodePool.Pop();
        node.Value = key;
        m_IdleItems.AddLast(node);
        m_IdleItemLookMap.Add(key, node);
    }

    private void RemoveFromIdleRecord(T key)
    {
        if (m_IdleItemLookMap.TryGetValue(key, out var node))
        {
            // The node must leave the list before being pooled, since AddLast throws for a node
            // still in a list.
            m_IdleItems.Remove(node);
            m_LinkedListNodePool.Push(node);    //important
            m_IdleItemLookMap.Remove(key);
        }
    }
}
