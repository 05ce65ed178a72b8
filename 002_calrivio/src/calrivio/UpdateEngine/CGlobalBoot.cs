/*
 * Create builds the update engine and registers it with Api before initialising it, so Help_Update
 * can already reach it during that step. If initialisation fails, Create logs an error and returns
 * false, and the engine stays registered.
 */
using System;
using calrivio;
using calrivio.DownloadEngine;
using calrivio.Common;

namespace calrivio.UpdateEngine
{
    public class CGlobalBoot
    {
        public CUpdateEngine m_UpdateEngine = null;
        
        public Boolean Create()
        {
            //创建唯一的资源加载引擎实例
            m_UpdateEngine = new calrivio.UpdateEngine.CUpdateEngine();
            //设置更新引擎接口的指针
            calrivio.Api.SetUpdateEngine(m_UpdateEngine);  
            //初始化更新引擎
            if (!m_UpdateEngine.Create())
            {
                calrivio.Common.Help_Update.ErrorLn(calrivio.Api._NGT("更新引擎初始化失败!请查看官方网站相关说明或联系官方客服人员"));
                return false;
            }

            return true;
        }
        public void Release()
        { 
        }
    }
}
