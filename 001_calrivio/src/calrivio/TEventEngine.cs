/*
 * Routes events to sink objects subscribed under a key built from an event ID, a source type and a
 * source ID and packed into one ulong. Subscibe adds an entry to a pooled list for that key.
 * UnSubscibe removes the entry at once, or only flags it while the sink is inside a call, so that
 * a running dispatch can drop it later. The public Fire notifies subscribers of the exact source
 * ID when it is nonzero, then subscribers of source ID 0, and stops when a handler returns false.
 * A depth counter shared by nested Fire calls and per-entry call counts limit recursion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace calrivio
{
    class TEventEngine
    {
        /// <summary>
        /// Lists come from ListPool and are released back to it when they become empty, and at the
        /// same time their key is removed from the map.
        /// </summary>
        Dictionary<ulong, List<SSubscibeInfo<IEventSink>>> m_mapSafeSink;
        /// <summary>
        /// Nesting depth of the private Fire. It is incremented on entry and decremented on every
        /// return path, so it stays balanced across nested dispatches.
        /// </summary>
        Int32 m_nFireLayerNum;
        /// <summary>
        /// The counter reaches 20 on the 20th nested entry, and that call is refused, so at most 19
        /// nested levels dispatch.
        /// </summary>
        Int32 m_fire_max_layerNum = 20;
        /// <summary>
        /// If an entry's call count has reached 5 when the loop comes to it, the whole dispatch
        /// returns false.
        /// </summary>
        Int32 m_ref_max_layerNum = 5;
        /// <summary>
        /// Its Start result decides whether dispatch goes on to the next sink.
        /// </summary>
        OnEventObject m_fireEventObject = null;
        public TEventEngine(OnEventObject fireEventObject)
        {
            m_nFireLayerNum = 0;
            m_fireEventObject = fireEventObject;
            m_mapSafeSink = new Dictionary<ulong, List<SSubscibeInfo<IEventSink>>>();
        }
        public Boolean Subscibe(IEventSink pSink, UInt16 wEventID, Byte bSrcType, UInt32 dwSrcID, String pszDesc)
        {
            if (pSink == null)
            {
                return false;
            }
            else if (bSrcType < 0)
            {
                if (pszDesc == null)
                    TRACE.WarningLn("SrcType == 0, invalid parameter, event=" + wEventID);
                else
                    TRACE.WarningLn("SrcType == 0, invalid parameter, event=" + wEventID + " desc=" + pszDesc);
                return false;
            }
            else
            {
                // Fields are set before Init and before GetEventKeyValue, in the same order here,
                // in UnSubscibe and in Fire, so that all three produce matching keys.
                SEventKey evkey = new SEventKey();
                evkey._key.m_wEventID = wEventID;
                evkey._key.m_srcType = bSrcType;
                evkey._key.m_dwSrcID = dwSrcID;
                evkey.Init();
                SSubscibeInfo<IEventSink> info = new SSubscibeInfo<IEventSink>();
                info.Init(pSink, pszDesc);

                ulong ekey = evkey.GetEventKeyValue();
                if (m_mapSafeSink.ContainsKey(ekey) == false)
                {
                    List<SSubscibeInfo<IEventSink>> one_list = ListPool<SSubscibeInfo<IEventSink>>.Get();
                    one_list.Add(info);
                    m_mapSafeSink.Add(ekey, one_list);
                    return true;
                }
                List<SSubscibeInfo<IEventSink>> list = m_mapSafeSink[ekey];
                // Only an entry that is not flagged counts as a duplicate. A sink flagged during a
                // dispatch can therefore be added again as a new entry while the old one waits for
                // cleanup. A true duplicate returns true without adding anything.
                for (Int32 i = 0; i != list.Count; ++i)
                {
                    SSubscibeInfo<IEventSink> _info = list[i];
                    if (_info.pSink == pSink && _info.m_bRemoveFlag == false)
                    {
                        if (pszDesc == null)
                            TRACE.WarningLn("Repeat Subscribe, EventID=" + wEventID + " SrcType=" + bSrcType);
                        else
                            TRACE.WarningLn("Repeat Subscribe, EventID=" + wEventID + " Desc=" + pszDesc + " m_dwSrcID=" + dwSrcID);
                        return true;
                    }
                }
                //else insert
                list.Add(info);
                return true;
            }
        }

        public Boolean UnSubscibe(IEventSink pSink, UInt16 wEventID, Byte bSrcType, UInt32 dwSrcID)
        {
            if (pSink == null)
            {
                return false;
            }
            SEventKey evkey = new SEventKey();
            evkey._key.m_wEventID = wEventID;
            evkey._key.m_srcType = bSrcType;
            evkey._key.m_dwSrcID = dwSrcID;
            evkey.Init();
            ulong ekey = evkey.GetEventKeyValue();
            List<SSubscibeInfo<IEventSink>> list = null;
            if (m_mapSafeSink.ContainsKey(ekey))
            {
                list = m_mapSafeSink[ekey];
                // The scan runs backwards and stops at the first match, so only the most recently
                // added entry for this sink is affected. The method returns true even when no
                // entry matches.
                for (Int32 i = list.Count - 1; i >= 0; --i)
                {
                    SSubscibeInfo<IEventSink> info = list[i];
                    if (info.pSink == pSink)
                    {
                        if (info.m_nCallCount == 0)
                        {
                            list.RemoveAt(i);
                            info.Clean();
                            if (list.Count == 0)
                            {
                                ListPool<SSubscibeInfo<IEventSink>>.Release(list);
                                m_mapSafeSink.Remove(ekey);
                            }
                        }
                        else
                            info.m_bRemoveFlag = true;
                        break;
                    }
                }
            }
            return true;
        }
        public Boolean Fire(UInt16 wEventID, Byte bSrcType, UInt32 dwSrcID, Object pContext)
        {
            SEventKey evkey = new SEventKey();
            evkey._key.m_wEventID = wEventID;
            evkey._key.m_srcType = bSrcType;
            evkey._key.m_dwSrcID = dwSrcID;
            evkey.Init();
            Boolean ret = false;
            // Example: Fire(7, 2, 100, ctx) first notifies sinks on key (7, 2, 100), then sinks on
            // (7, 2, 0). With a source ID of 0, only the second pass runs, so those sinks are not
            // called twice.
            if (evkey._key.m_dwSrcID != 0)
            {
                ret = Fire(ref evkey, wEventID, bSrcType, dwSrcID, pContext);
                if (ret == false)
                    return false;
            }
            // Only the key changes here; handlers still receive the caller's original dwSrcID.
            evkey._key.m_dwSrcID = 0;
            evkey.Init();
            ret = Fire(ref evkey, wEventID, bSrcType, dwSrcID, pContext);
            if (ret == false)
                return false;
            return true;
        }
        public void OutputAnalyseInfo()
        {
        }
        public void OutputSubscibeEventStatInfo(bool bExecuteCenter)
        {
            Dictionary<Int32, int> map_stat = new Dictionary<Int32, int>();
            // Reports how many distinct keys are in the map, with the label chosen by
            // bExecuteCenter.
            if (bExecuteCenter)
                TRACE.WarningLn("Execute-Event pool, nodes:" + m_mapSafeSink.Count);
            else
                TRACE.WarningLn("Vote-Event pool, nodes:" + m_mapSafeSink.Count);

            foreach (Int32 nEventID in map_stat.Keys)
            {
                if (bExecuteCenter)
                    TRACE.TraceLn("Execute-Event, EventID:" + nEventID + ", Size:" + map_stat[nEventID]);
                else
                    TRACE.TraceLn("Vote-Event, EventID:" + nEventID + ", Size:" + map_stat[nEventID]);
            }
        }
        Boolean Fire(ref SEventKey eventkey, UInt16 wEventID, Byte bSrcType, UInt32 dwSrcID, Object pContext)
        {
            // Every exit below undoes this increment before returning.
            m_nFireLayerNum++;
            if (m_nFireLayerNum >= m_fire_max_layerNum)
            {
                TRACE.ErrorLn("Event engine error, endless loop, EventID:" + wEventID + " SrcType:" + bSrcType);
                m_nFireLayerNum--;
                return false;
            }

            ulong ekey = eventkey.GetEventKeyValue();
            if (m_mapSafeSink.ContainsKey(ekey))
            {
                List<SSubscibeInfo<IEventSink>> list = m_mapSafeSink[ekey];
                // Count is read again on each pass because entries can be removed during the loop.
                for (Int32 i = 0; i < list.Count; ++i)
                {
                    SSubscibeInfo<IEventSink> info = list[i];
                    if (info.m_nCallCount >= m_ref_max_layerNum)
                    {
                        TRACE.ErrorLn("Fatal error, a event is endless loop, EventID:" + wEventID);
                        m_nFireLayerNum--;
                        return false;
                    }

                    if (info.m_bRemoveFlag == false)
                    {
                        Boolean ret = false;
                        Int32 tickstart = Environment.TickCount;
                        // Add and Sub bracket the call. UnSubscibe reads m_nCallCount to decide
                        // whether to remove the entry now or only flag it.
                        info.Add();

                        // An exception is logged and ret stays false, so the dispatch stops after
                        // a handler throws.
                        try
                        {
                            ret = m_fireEventObject.Start(info.pSink, wEventID, bSrcType, dwSrcID, pContext);
                        }
                        catch (Exception e)
                        {
                            TRACE.ErrorLn(e.Message);
                            TRACE.ErrorLn(e.StackTrace);
                        }

                        info.Sub();
                        // Example: a call that takes 450 ms logs a warning only. A call that takes
                        // 30000 ms or more also logs an error.
                        Int32 dt = Environment.TickCount - tickstart;
                        if (dt >= (10 * 30))
                        {
                            TRACE.WarningLn("Low performance event call, Cost:" + dt + " EventID:" + wEventID);
                            if (dt >= 30000)
                            {
                                TRACE.ErrorLn("Low performance event call, Cost:" + dt + " EventID:" + wEventID);
                            }
                        }

                        // The handler may have unsubscribed itself during the call. The flagged
                        // entry is removed here once no call on it is still running.
                        if (info.m_bRemoveFlag)
                        {
                            if (info.m_nCallCount == 0)
                            {
                                list.Remove(info);
                                info.Clean();
                                if (list.Count == 0)
                                {
                                    ListPool<SSubscibeInfo<IEventSink>>.Release(list);
                                    m_mapSafeSink.Remove(ekey);
                                    m_nFireLayerNum--;
                                    // If the list is now empty it has already gone back to the
                                    // pool, so the loop cannot continue and the handler's result
                                    // is returned directly.
                                    return ret;
                                }
                                // Steps back so that the entry that shifted into this slot is not
                                // skipped.
                                --i;
                            }
                        }
                        if (ret == false)
                        {
                            m_nFireLayerNum--;
                            return false;
                        }
                    }
                    else
                    {
                        // A flagged entry that is not being called is cleaned up when the loop
                        // reaches it.
                        if (info.m_nCallCount == 0)
                        {
                            list.Remove(info);
                            info.Clean();
                            if (list.Count == 0)
                            {
                                ListPool<SSubscibeInfo<IEventSink>>.Release(list);
                                m_mapSafeSink.Remove(ekey);
                                // Leaves the loop because the list is empty. The shared exit then
                                // decrements the depth counter and returns true.
                                break;
                            }
                            --i;
                        }
                    }
                }
            }
            m_nFireLayerNum--;
            return true;
        }
    }
}
