/*
 * Keeps values in one FIFO linked list per integer priority, from 0 up to a fixed maximum, and
 * serves the highest priority that holds items first. Each priority has an array slot whose list
 * is created on first use. Enqueue clamps the priority, appends to that list and raises a cached
 * top-priority index. Dequeue, peek and removals read that index and lower it by scanning downward
 * once its list empties. The node-returning EnQueue overload gives a handle that Remove(node)
 * deletes directly, and ChangePriority moves that same node, so such handles stay valid.
 */
using System;
using System.Collections.Generic;

public class PriorityQueue<TValue>
{
    //优先级队列（使用链表）
    private LinkedList<TValue>[] m_Datas;
    //当前最大优先级
    private int m_CurrentMaxPriority;
    //最大优先级数量
    private int m_MaxPriority;
    //当前数量
    private int m_Count;

    public int Count
    {
        get
        {
            return m_Count;
        }
    }

    /// <summary>
    /// 初始化优先队列
    /// </summary>
    /// <param name="maxPrority">优先级最大数量</param>
    public PriorityQueue(int maxPrority)
    {
        // One extra slot so priorities 0 through maxPrority inclusive are valid; for example 5
        // gives six slots.
        m_Datas = new LinkedList<TValue>[maxPrority + 1];
        m_MaxPriority = maxPrority;
        m_CurrentMaxPriority = 0;
        m_Count = 0;
    }

    /// <summary>
    /// 获取某个优先级下的所有元素
    /// </summary>
    /// <param name="priority"></param>
    /// <returns></returns>
    public LinkedList<TValue> GetItems(int priority)
    {
        // Out-of-range priorities give null; an in-range priority never used also gives null, and
        // a non-null result is the live list itself.
        if (priority < 0 || priority > m_MaxPriority)
        {
            return null;
        }

        return m_Datas[priority];
    }
    /// <summary>
    /// Example with min 0 and max 5: 7 becomes 5, -2 becomes 0, 3 stays 3.
    /// </summary>
    public int Mathf_Clamp(int prority , int min, int max)
    {
        if (prority < min)
        {
            return min;
        }else if (prority >max)
        {
            return max;
        }
        return prority;
    }
    /// <summary>
    /// 元素入队
    /// </summary>
    /// <param name="priority">0为优先度最低的一级</param>
    /// <param name="value">进入队列的对象</param>
    public void EnQueue(int priority, TValue value)
    {
        // Out-of-range priorities are clamped rather than rejected, so EnQueue(99, v) with a
        // maximum of 5 lands at 5.
        priority = Mathf_Clamp(priority, 0, m_MaxPriority);
        if (m_Datas[priority] == null)
        {
            m_Datas[priority] = new LinkedList<TValue>();
        }

        // Raise the cached top so DeQueue finds this item without scanning.
        m_CurrentMaxPriority = priority > m_CurrentMaxPriority ? priority : m_CurrentMaxPriority;
        m_Datas[priority].AddLast(value);
        m_Count++;
    }

    /// <summary>
    /// Same as EnQueue but returns the list node holding the value, which Remove(LinkedListNode)
    /// can delete without a search.
    /// </summary>
    public LinkedListNode<TValue> EnQueue(int priority, TValue value,string name ="")
    {
        priority = Mathf_Clamp(priority , 0 , m_MaxPriority);
        if (m_Datas[priority] == null)
        {
            m_Datas[priority] = new LinkedList<TValue>();
        }

        m_CurrentMaxPriority = priority > m_CurrentMaxPriority ? priority : m_CurrentMaxPriority;

        LinkedListNode<TValue> valueLink = new LinkedListNode<TValue>(value);
        if (valueLink == null)
        {
            valueLink = new LinkedListNode<TValue>(value);
        }
        
        valueLink.Value = value;

        m_Datas[priority].AddLast(valueLink);
        m_Count++;

        return valueLink;
    }

    /// <summary>
    /// 元素处理/出队
    /// </summary>
    /// <returns></returns>
    public TValue DeQueue()
    {
        // On an empty queue, or when the cached top slot is null or empty, default(TValue) is
        // returned and Count is untouched.
        var obj = default(TValue);
        if (m_Datas[m_CurrentMaxPriority] != null)
        {
            if (m_Datas[m_CurrentMaxPriority].Count > 0)
            {
                LinkedListNode<TValue> first = m_Datas[m_CurrentMaxPriority].First;
                obj = first.Value;
                m_Datas[m_CurrentMaxPriority].RemoveFirst();
                m_Count--;
                // Recompute the top after the removal so the next call does not land on an emptied
                // list.
                CurrentMaxPriorityChangeCheck();
            }
        }
        return obj;
    }

    /// <summary>
    /// 查看当前处理的元素
    /// </summary>
    /// <returns></returns>
    public TValue Peek()
    {
        // Returns the same item DeQueue would, without removing it.
        var obj = default(TValue);
        if (m_Datas[m_CurrentMaxPriority] != null)
        {
            if (m_Datas[m_CurrentMaxPriority].Count > 0)
            {
                obj = m_Datas[m_CurrentMaxPriority].First.Value;
            }
        }
        return obj;
    }

    /// <summary>
    /// 获取某优先级队列的元素数量
    /// </summary>
    /// <param name="priority"></param>
    /// <returns></returns>
    public int GetCount(int priority)
    {
        if (priority < 0 || priority > m_MaxPriority)
        {
            return 0;
        }

        return m_Datas[priority] == null ? 0 : m_Datas[priority].Count;
    }

    /// <summary>
    /// 从队列中删除某项元素
    /// </summary>
    /// <param name="value"></param>
    public void Remove(TValue value)
    {
        LinkedListNode<TValue> current;

        // Scans from priority 0 upward, so if the value is queued at several priorities the
        // lowest-priority copy goes; only the first match is removed and a missing value is
        // ignored.
        for (int i = 0; i <= m_MaxPriority; i++)
        {
            if (m_Datas[i] != null && m_Datas[i].Count > 0)
            {
                current = m_Datas[i].First;

                while (current != null)
                {
                    if (current.Value.Equals(value))
                    {
                        m_Datas[i].Remove(current);
                        m_Count--;
                        // Only a removal from the top slot can change the cached top.
                        if (i == m_CurrentMaxPriority)
                        {
                            CurrentMaxPriorityChangeCheck();
                        }
                        return;
                    }

                    current = current.Next;
                }
            }
        }
    }

    /// <summary>
    /// 从队列中删除某项元素
    /// </summary>
    /// <param name="node"></param>
    public void Remove(LinkedListNode<TValue> node)
    {
        // A node already detached (List is null) is ignored, so removing the same handle twice
        // does not decrement Count twice.
        if (null != node)
        {
            if (null != node.List)
            {
                node.List.Remove(node);
                m_Count--;
                CurrentMaxPriorityChangeCheck();
            }
        }
    }

    /// <summary>
    /// 改变某项元素的优先级
    /// </summary>
    /// <param name="value"></param>
    /// <param name="oriPriority"></param>
    /// <param name="newPriority"></param>
    public void ChangePriority(TValue value, int oriPriority, int newPriority)
    {
        // The caller must give the item's current priority; if the value is not found there
        // nothing happens.
        if (oriPriority <= m_MaxPriority && m_Datas[oriPriority] != null)
        {
            if (m_Datas[oriPriority].Count > 0)
            {
                LinkedListNode<TValue> current = m_Datas[oriPriority].First;
                while (current != null)
                {
                    if (current.Value.Equals(value))
                    {
                        // Count is left as is because the node is moved, not dropped; it is taken
                        // out before the top is recomputed so an emptied top slot is noticed.
                        m_Datas[oriPriority].Remove(current);
                        if(oriPriority == m_CurrentMaxPriority)
                        {
                            CurrentMaxPriorityChangeCheck();
                        }
                        newPriority = Mathf_Clamp(newPriority, 0, m_MaxPriority);
                        if (m_Datas[newPriority] == null)
                        {
                            m_Datas[newPriority] = new LinkedList<TValue>();
                        }
                        m_CurrentMaxPriority = newPriority > m_CurrentMaxPriority ? newPriority : m_CurrentMaxPriority;
                        // The same node object is re-added, so a handle from the node-returning
                        // EnQueue keeps working; it joins the back of its new priority's FIFO
                        // order.
                        m_Datas[newPriority].AddLast(current);
                        return;
                    }

                    current = current.Next;
                }
            }
        }
    }

    /// <summary>
    /// 清除所有元素
    /// </summary>
    public void Clear()
    {
        // Lists are emptied but kept allocated for reuse.
        for (int i = 0; i < m_Datas.Length; i++)
        {
            if (m_Datas[i] != null && m_Datas[i].Count > 0)
            {
                m_Datas[i].Clear();
            }
        }

        m_CurrentMaxPriority = 0;
        m_Count = 0;
    }

    /// <summary>
    /// 获得当前最大优先级
    /// </summary>
    /// <returns></returns>
    public int GetCurrentPriority()
    {
        return m_CurrentMaxPriority;
    }

    /// <summary>
    /// Acts only when the top slot is empty, walking down to the next non-empty slot and stopping
    /// at 0 regardless. Example: top 5 empties, slot 4 is null, slot 3 has items, so the top
    /// becomes 3.
    /// </summary>
    private void CurrentMaxPriorityChangeCheck()
    {
        if (m_Datas[m_CurrentMaxPriority].Count == 0)
        {
            for (int i = m_CurrentMaxPriority - 1; i >= 0; i--)
            {
                if (i == 0 || (m_Datas[i] != null && m_Datas[i].Count > 0))
                {
                    m_CurrentMaxPriority = i;
                    break;
                }
            }
        }
    }
}
