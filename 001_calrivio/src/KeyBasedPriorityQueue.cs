/*
 * Stores entries in a dictionary that maps each key to a linked-list node holding the key and
 * value. Lookups, membership checks and clearing all go through that dictionary.
 */
using System.Collections.Generic;

public class KeyBasedPriorityQueue<TKey, TValue>
{
	private Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> m_DataMap;

	public KeyBasedPriorityQueue(int maxPrority)
	{
		m_DataMap = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
	}

	public void EnQueue(int priority, TKey key, TValue value)
	{
	}

	public bool TryGetValue(TKey key, out KeyValuePair<TKey, TValue> result)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node = null;
		if (m_DataMap.TryGetValue(key, out node))
		{
			// The pair returned is the node's stored key and value. A miss yields the default pair
			// and false.
			result = node.Value;
			return true;
		}
		result = default(KeyValuePair<TKey, TValue>);
		return false;
	}

	public bool ContainsKey(TKey key)
	{
		return m_DataMap.ContainsKey(key);
	}

	public void Clear()
	{
		m_DataMap.Clear();
	}
}
