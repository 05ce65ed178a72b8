/*
 * Holds data resources keyed by their ID string and rejects a second resource whose ID is already
 * present. Lookups go by ID directly, or by a linear scan that matches both ID and port.
 * GetFirstResource and GetNextResource share one stored enumerator, so a walk starts with
 * GetFirstResource, and the map must not change during it.
 */
using System;
using System.Collections.Generic;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
    public class CResourceManager
    {
        Dictionary<String, IDataResource> m_ResourceMap;
        /// <summary>
        /// Walk position shared by GetFirstResource and GetNextResource.
        /// </summary>
        Dictionary<String, IDataResource>.Enumerator m_ResourceMapIter;

        public CResourceManager()
        {
            m_ResourceMap = new Dictionary<String, IDataResource>();
        }

        /// <summary>
        /// Returns false on a duplicate ID and keeps the resource that was stored first.
        /// </summary>
        public Boolean AddResource(IDataResource res)
        {
            // 是否重复
            if (m_ResourceMap.ContainsKey(res.GetID()))
            {
                return false;
            }

            // 添加
            m_ResourceMap.Add(res.GetID(), res);

            return true;
        }

       

        public void DelResource(IDataResource res)
        {
            IDataResource finder = null;
            if (m_ResourceMap.TryGetValue(res.GetID(), out finder))
            {                
                 // Release is called on the stored instance found by ID, which can be a different
                 // object from res, before the entry is removed.
                 finder.Release();
                m_ResourceMap.Remove(res.GetID());
            }
        }

        public IDataResource FindResource(String resID)
        {
            IDataResource resFind = null;
            if (m_ResourceMap.TryGetValue(resID, out resFind))
            {
                return resFind;
            }
            return null;
        }

        public IDataResource FindResource(String ip, UInt16 port)
        {
            foreach (KeyValuePair<String, IDataResource> pairs in m_ResourceMap)
			{
				IDataResource resource = pairs.Value;
				// The ip argument is compared with the resource's ID, which is also the map key,
				// and the port must match too.
				if (String.Compare(resource.GetID(), ip) == 0
					&& resource.GetPort() == port)
				{
					return resource;
				}
			}
            
            return null;
        }

        // 枚举数据用户对象
        public IDataResource GetFirstResource()
        {
            // Restarts the shared walk. On an empty map, MoveNext fails and the default pair's
            // Value is returned.
            m_ResourceMapIter = m_ResourceMap.GetEnumerator();
            m_ResourceMapIter.MoveNext();
            return m_ResourceMapIter.Current.Value;
        }

        public IDataResource GetNextResource()
        {
            
            // 遍历执行客户端数据的各种管理命令
            if (m_ResourceMapIter.MoveNext())
            {
                return m_ResourceMapIter.Current.Value;
            }
            return null;
        }

        public int GetResourceCount()
        {
            return m_ResourceMap.Count;
        }
       
        public void ClearAllResource()
        {
            // Unlike DelResource, this empties the map without calling Release on any resource.
            m_ResourceMap.Clear();
        }     
    }
}
