/*
 * Maps strings case-insensitively to int hashes, steering around collisions by re-hashing with a
 * rising seed offset. InitPool(string[]) hashes every distinct string and records each hash that
 * two strings reached. GetHash then skips any recorded hash the same way. GetSerializeData and
 * InitPool(List<int>) save and restore only that recorded set, so GetHash can give the same
 * results without the strings. One InitPool must run before GetHash.
 */
using System;
using System.Collections.Generic;

public class StringHashPool {
    public StringHashPool() {

    }

    private HashSet<int> m_ConflitHashes;

    public void InitPool(string[] strs) {
        if (m_ConflitHashes == null)
            m_ConflitHashes = new HashSet<int>();
        else
            m_ConflitHashes.Clear();
        //先生成全部的hash放到dic里，计算非冲突值
        Dictionary<int,string> dic = new Dictionary<int, string>();
        List<string> conflitList = new List<string>(strs.Length);
        HashSet<string> added = new HashSet<string>();
        for (var i = 0; i < strs.Length; i++)
        {
            // Dedupe ignoring case, since Hash lowercases; otherwise "A" and "a" would collide
            // with each other.
            if (added.Add(strs[i].ToLower()))
                conflitList.Add(strs[i]);
        }

        var offset = 0;
        while (conflitList.Count > 0)
        {
            var str1 = conflitList[0];
            offset = 0;
            var hash = Hash(str1, offset++);
            // 出错
            while (dic.ContainsKey(hash))
            {
                Console.WriteLine("Conflict detected! str1:" + str1 + ";str2:" + dic[hash] + ";hash:" + hash);
                if (!m_ConflitHashes.Contains(hash))
                {
                    conflitList.Add(dic[hash]);
                    // The key stays, with a null value, so any later string landing here also
                    // moves on to its next offset.
                    dic[hash] = null;
                    m_ConflitHashes.Add(hash);
                }

                hash = Hash(str1, offset++);
            }

            dic.Add(hash, str1);
            conflitList.Remove(str1);
        }
    }
    
    public void InitPool(List<int> serializedDatas) {
        if (m_ConflitHashes == null)
            m_ConflitHashes = new HashSet<int>();
        else
            m_ConflitHashes.Clear();
        for (var i = 0; i < serializedDatas.Count; i++)
        {
            m_ConflitHashes.Add(serializedDatas[i]);
        }
    }
     
    public List<int> GetSerializeData() {       
        var serializedData = new List<int>(m_ConflitHashes.Count);
        foreach (var hash in m_ConflitHashes)
            serializedData.Add(hash);
        return serializedData;
    }

    public int GetHash(string str) {
        return FindHash(str);
    }
    
    /// <summary>
    /// Recurses with offset+1 until the hash is not recorded.
    /// </summary>
    private int FindHash(string path, int offset = 0) {
        var hash = Hash(path, offset);
        if (m_ConflitHashes == null)
        {
            calrivio.TRACE.ErrorLn("m_ConflitHashes == null，字符串哈希池没有初始化");
            return hash;
        }

        return m_ConflitHashes.Contains(hash) ? FindHash(path, offset + 1) : hash;
    }

    /// <summary>
    /// The seed is 5381+offset; each char adds hash*33 plus the lowercased char, and overflow
    /// wraps. For example, "a" at offset 0 gives 5381*33+97 = 177670.
    /// </summary>
    private int Hash(string str, int offset = 0) {
        var hash = 5381 + offset;
        for (var i = 0; i < str.Length; i++)
            hash = (hash << 5) + hash + char.ToLower(str[i]);
        return hash;
    }
}
