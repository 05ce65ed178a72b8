/*
 * Installs the contents of one downloaded package into a setup directory, running as a coroutine.
 * StartSetupThread stores the package path, target directory and overwrite flag, then queues this
 * runnable with the coroutine pool; OnExcute reads those fields back. OnExcute walks the package's
 * file list. Each .mpk entry that is a patch package, or already exists at the target, goes
 * through MergeMPK, and every other entry is extracted directly. MergeMPK reports its outcome in
 * m_bRet, which OnExcute reads through GetRet after the nested coroutine ends, and SetupCallback
 * turns merge progress into engine progress. After a successful reload of asset bundle info, the
 * handler given to SetProcessHandle is notified, so it must be set before OnExcute reaches that
 * point.
 */
using System;
using System.IO;
using System.Collections.Generic;
using calrivio.Common;
using calrivio.FileSystem;

namespace calrivio.UpdateEngine
{
    /// <summary>
    /// Runnable that OnExcute drives through the coroutine pool; CanCancel returns false and
    /// OnCanceled does nothing, so a run is not interrupted from outside.
    /// </summary>
    public class SetupMPK : IRunnable //安装MPK
    {
        // MPK
        private string g_mpk_path;
        /// <summary>
        /// Root install directory; OnExcute and CheckValidity each turn it into an absolute,
        /// normalized path with a trailing slash before building file paths from it.
        /// </summary>
        private string g_setup_dir;
        /// <summary>
        /// Set by MergeMPK just before AddMemoryMpk so that SetupCallback's messages name the
        /// package being merged.
        /// </summary>
        private string g_setup_mpk;//正在安装的MPK包

        //回调
        private UpdateFlow_Execute m_hProcess;

        /// <summary>
        /// When false, OnExcute skips any entry whose target file already exists, whether it would
        /// be merged or extracted.
        /// </summary>
        private bool m_bOverwrite = false;
        /// <summary>
        /// Outcome of the most recent MergeMPK run; each exit path of MergeMPK sets it, and
        /// OnExcute reads it through GetRet right after the merge coroutine finishes.
        /// </summary>
        private bool m_bRet = false;
        /// <summary>
        /// Set true only at the very end of CheckValidity, once list cleanup and the list write are
        /// done.
        /// </summary>
        private bool m_bCheckValidity = false;
        private bool m_bCopySucc = false;

        /// <summary>
        /// Static, so the once-per-second message throttle is shared by every instance; it holds
        /// the tick count truncated to uint.
        /// </summary>
        private static uint s_dwLastTick = 0;

        /// <summary>
        /// PKGPROC callback for AddMemoryMpk. It maps stream progress to a percentage, e.g.
        /// curStream 3 of maxStreamCount 8 gives 300/8 = 37 in integer math, and clamps anything
        /// above 100.
        /// </summary>
        private bool SetupCallback(string streamName, uint curStream, uint maxStreamCount, PkgBlock block)
        {
            // A zero stream count returns false instead of dividing by zero.
            if (maxStreamCount == 0)
                return false;

            int nProgress = (int)(curStream*100/maxStreamCount);
            if (nProgress > 100)
                nProgress = 100;

            // An unchanged percentage returns early, so the engine is not re-set and no message is
            // sent.
            if (nProgress == Help_Update.GetUpdateEngine().GetProgress())
                return true;

            Help_Update.GetUpdateEngine().SetProgress(nProgress);

            // The stored tick is widened through ulong to long before subtracting. Because it
            // starts at 0, the first message appears as soon as the tick count passes 1000, and
            // later messages appear at most once per 1000 ticks.
            if (Api.GetTickCount() - (long)(ulong)s_dwLastTick > 1000)
            {
                s_dwLastTick = (uint)Api.GetTickCount();
                string szMsg="";
                szMsg = string.Format(Api._GT("正在安装资源文件[{0}]...{1:d}%"), g_setup_mpk, nProgress);

                Help_Update.GetUpdateEngine().OutputMsg(szMsg);
            }

            return true;
        }

        ///////////////////////////////////////////////////
        private DFP_RESULT dirFileProc(bool isFile,string absolutePath,
            string relativePath,string name,object userdata)
        {
            // Directory visitor. Scanning stops at the first file whose relative path contains
            // ".nm!" after its first character, and the bool array userdata records it.
            if(isFile)
            {
                String filter_id = relativePath;
                // IndexOf > 0 requires the marker after the first character, so a relative path
                // that begins with ".nm!" does not count; the Length check rejects paths of four
                // characters or fewer.
                if (filter_id.Length > 4 && filter_id.IndexOf(".nm!") > 0 )
                {
                    ((Boolean[])userdata)[0] = true;
                    // Breaking ends the directory walk at the first match, since one match is
                    // enough to answer the question.
                    return DFP_RESULT.DFR_BREAK;
                }
            }
            return DFP_RESULT.DFR_CONTINUE;
        }

        /////////////////////////////////////////////////////////////
        public Boolean has_nm_file()
        {
            // Scans the work directory, not the setup directory, so the result reflects the
            // running client's files.
            string setup_dir = Api.GetWorkDir();
            // A one-element array lets dirFileProc write its answer back through the object
            // userdata parameter.
            Boolean[] has_file = { false };

            // The visitor sets has_file[0] when it finds a ".nm!" file.
            CPath.BrowseDirectoryEx(setup_dir,"",new DirFileProc(this.dirFileProc),(object)has_file,1,false,false);

            // Remains false when the walk finds no matching file, including when the directory is
            // empty.
            return has_file[0];
        }

        ////////////////////////////////////////////////////////////
        private Boolean patch_is_nm_status(String patch_dir)
        {
            // Same scan as has_nm_file, but over the directory the caller passes in; MergeMPK
            // passes the parent of the target package.
            bool[] has_file = { false };

            CPath.BrowseDirectoryEx(patch_dir,"",new DirFileProc(this.dirFileProc),(object)has_file,1,false,false);
            
            return has_file[0];
        }

        /////////////////////////////////////////////////////
        //合并MPK
        private System.Collections.IEnumerator MergeMPK(calrivio.Common.CStream stream, //in
            calrivio.Common.IPkgOperation pkg, //in
            string mpk_name, //in
            string target_path) //in
        {
            TRACE.TraceLn("开始合并:"+mpk_name);

            // target_path is concatenated as-is, so it must end with a separator; OnExcute passes
            // a path it has already given a trailing slash.
            string target_file = target_path+mpk_name;
            // CheckMPK fails only when no .mpk, .seg.mpk or .old.mpk exists at the target. With
            // nothing to merge into, the stream is extracted whole unless a marker file shows
            // syncing is still under way.
            if (!CheckMPK(target_file))
            {
                CPath tmp_path = new CPath(target_file, true);
                tmp_path.str = tmp_path.getParentDir();
                string tmp_msg = "";
                // Finding a marker file in the target's folder aborts the merge with m_bRet false,
                // so OnExcute stops the whole install.
                if(patch_is_nm_status(tmp_path.str) == true) {
                    tmp_msg = string.Format(Api._GT("系统检测到网吧同步过程还未结束，此时不能进行更新操作，请稍等再试，或找网吧管理员进行更新！[{1}]"), g_mpk_path,target_file);
                    Help_Update.GetUpdateEngine().OutputErrorMsg(tmp_msg);
                    Help_Update.ErrorLn("CheckMPK failed:" + target_file);
                    m_bRet = false;

                    yield break;
                }
                TRACE.TraceLn("Extract mpk stream to directory:"+mpk_name);

                // Extraction runs as a nested coroutine; its success is read afterwards through
                // pkg.GetRet rather than from the yield.
                yield return new WaitForIEnumerator(pkg.ExtractStreamToDir(stream, mpk_name, target_path));
                if (!pkg.GetRet())
                {
                    String szMsg="";
                    szMsg = string.Format(Api._GT("安装资源文件失败!请确定文件是否被占用或重起后再更新![{0}/{1}]"), target_path,target_file);
                    Help_Update.GetUpdateEngine().OutputErrorMsg(szMsg);
                    Help_Update.ErrorLn("extractStreamToDir failed:" + target_file);
                    m_bRet = false;

                    yield break;
                }

                TRACE.TraceLn("结束合并(扩展):"+mpk_name);
                // A successful extraction counts as a successful merge, and the in-memory merge
                // below is never reached.
                m_bRet = true;

                yield break;
            }

            //直接把整个mpk读入内存
            CStream wholeStream = pkg.OpenStream(mpk_name);
            // From here on the target package exists, so its entry is loaded from the source
            // package and merged into it.
            if (wholeStream == null)
            {
                String szMsg="";
                szMsg = string.Format(Api._GT("读取流文件{0}失败!"), mpk_name);
                Help_Update.GetUpdateEngine().OutputErrorMsg(szMsg);
                Help_Update.ErrorLn(szMsg);
                m_bRet = false;
                yield break;
            }

            TRACE.WarningLn("open stream:"+mpk_name);
            // Each failure between here and AddMemoryMpk sets m_bRet false and ends the coroutine,
            // leaving the source stream in whatever state it reached.
            if (!wholeStream.Open(0x00000111 )) 
            {
                String szMsg="";
                szMsg = string.Format(Api._GT("打开流文件{0}失败!"), mpk_name);
                Help_Update.GetUpdateEngine().OutputErrorMsg(szMsg);
                Help_Update.ErrorLn(szMsg);
                m_bRet = false;
                yield break;
            }

            // A second package object, separate from pkg, is opened on the target file so the
            // merge writes into the installed package.
            IPkgOperation pMpk = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (pMpk == null) 
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("创建资源文件对象失败,请联系官网客服!"));
                Help_Update.ErrorLn("createPkgOperation failed");
                m_bRet = false;
                yield break;
            }
            
            TRACE.WarningLn("open mpk:"+target_file);
            if (!pMpk.OpenPackage(target_file))
            {
                String szMsg="";
                szMsg = string.Format(Api._GT("打开资源包出错,客户端安装不完整,网吧用户发生该问题可尝试重起电脑或找管理员进行更新![{0}]"), target_file);
                Help_Update.GetUpdateEngine().OutputErrorMsg(szMsg);
                Help_Update.ErrorLn("openPackage failed:" + target_file);
                // When Dump.exe exists in the callback directory, the code only logs a warning;
                // nothing is run.
                String tmp = Singleton<UpdateScheme>.Instance.GetCallbackDir();
                tmp += "Dump.exe";
                if (CPath.IsFile(tmp))
                {
                    Help_Update.WarningLn("shellExecute Dump.exe");
                }

                m_bRet = false;
                yield break;
            }

            // The entire stream is buffered at once; Read takes an int count, so the length is
            // cast and one Read call must return data.
            long buffer_size = wholeStream.Length;
            byte[] buffer = new byte[buffer_size];

            Help_Update.WarningLn("load stream to memory, len:" + buffer_size);
            // A Read that returns zero or less is treated as failure, so an empty stream aborts
            // the merge.
            if (buffer == null || wholeStream.Read(buffer, 0, (int)buffer_size) <= 0) 
            {
                String szMsg="";
                szMsg = string.Format(Api._GT("读取资源文件{0}失败!len={1:d}"), mpk_name, buffer_size);
                Help_Update.GetUpdateEngine().OutputErrorMsg(szMsg);
                buffer = null;
                Help_Update.ErrorLn(szMsg);
                m_bRet = false;
                yield break;
            }

            Help_Update.WarningLn("addMemoryMpk");
            // Assigned before the merge so that progress messages from SetupCallback show this
            // package's name.
            g_setup_mpk = mpk_name;
            pMpk.SetCryptMask(0);
            // The compress mask comes from the Update/compress ini key and defaults to 0; the
            // crypt mask is fixed at 0.
            pMpk.SetCompressMask((uint)(Singleton<UpdateIni>.Instance.GetInt("Update","compress",0)));
            pMpk.SetOptimization(true);
            pMpk.SetRatioWaterLine(0.95f);
            // Merges the buffered package into the opened target and reports progress through
            // SetupCallback while it runs.
            bool bRet = pMpk.AddMemoryMpk(buffer,(uint)buffer_size,true,
                new PKGPROC(SetupCallback));
            if (!bRet)
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("合并资源文件失败,请检查是否拥有足够磁盘空间,另可查看log.html文件中的错误日志,并联系官网客服!"));
                buffer = null;
                Help_Update.ErrorLn("addMemoryMpk failed");
                m_bRet = false;
                yield break;
            }

            // The segment ratio must be read before ClosePackage; it feeds the clean-fragment
            // decision below.
            float ratio = pMpk.CalcSegmentRatio();
            // Releases happen in order: the buffer, then the target package, then the source
            // stream, before the file size is read from disk.
            buffer = null;
            pMpk.ClosePackage();
            pMpk.Release();
            pMpk = null;
            wholeStream.Release();
            wholeStream = null;

            System.IO.FileInfo fi = new FileInfo(target_file);
            long file_size = fi.Length;
            // Both conditions must hold. For a 1 GiB file at ratio 0.25, 0.25 GiB = 256 MiB
            // exceeds 128 MiB, so the flag is set; at ratio 0.1 the product is about 102 MiB and
            // the ratio is under 0.2, so it is not. OnExcute clears the flag at the start of each
            // run.
            if (file_size*ratio > 128*1024*1024f && ratio > 0.2  )
            {
                Help_Update.GetUpdateEngine().SetCleanFragment(true); 
            }

            TRACE.TraceLn("结束合并:"+mpk_name);
            m_bRet = true;
        }

        /////////////////////////////////////////////////////////////
        public Object StartSetupThread(string mpk_name,
            string setup_dir,
            bool bOverwrite)
        {
            // Stores the arguments for OnExcute, queues this object at normal priority and returns
            // null in every case.
            TRACE.TraceLn("SetupMPK StartSetupThread!");
            g_mpk_path = mpk_name;
            g_setup_dir = setup_dir;
            m_bOverwrite = bOverwrite;

            Help_Update.GetCoroutinePool().ExcuteOperation((IRunnable)this, RunnablePriority.PRI_NORMAL);

            return null;
        }


        /// <summary>
        /// Returns true on both paths as shown; the MicroClient=1 path only skips the two trace
        /// lines.
        /// </summary>
        public bool CheckMPKs() {

            //网吧客户端使用
            int microClient = Singleton<UpdateIni>.Instance.GetInt("Update", "MicroClient", 0);
            if (microClient == 1)
            {
                return true;
            }
            TRACE.TraceLn("开始检查MPKs");
            bool bret = true;
            TRACE.TraceLn("结束检查MPKs");
            return bret;
        }

        /// <summary>
        /// Makes sure a package exists at mpk_path, renaming a fallback file into place when
        /// needed, so a call can move files on disk as a side effect.
        /// </summary>
        public bool CheckMPK(string mpk_path)//in
        {
            // An empty path fails at once without touching the file system.
            if (mpk_path == String.Empty)
                return false;
            //先使用后缀名为.seg.mpk的.如果先使用.mpk的,将把之前失败的下载段所在的
            //.seg.mpk对下载包的完整性进行判断,导致直到把所有的下载段的数据都读完后才会提示更新失败
            string mpk_name = mpk_path;
            CPath mpk_file = new CPath(mpk_name,true);
            //去掉.mpk后缀
            string seg_mpk_head = mpk_file.getParentDir();
            seg_mpk_head += "/";
            seg_mpk_head += mpk_file.getFileTitle();
            // The lookup order is the exact .mpk, then .seg.mpk, then .old.mpk. The first fallback
            // found is moved onto the .mpk name, so a later call finds that file directly.
            if (!(CPath.IsFile(mpk_name))) {
                string seg_mpk_name = seg_mpk_head;
                seg_mpk_name += ".seg.mpk";
                if (!(CPath.IsFile(seg_mpk_name))) {
                    string old_mpk_name = seg_mpk_head;
                    old_mpk_name += ".old.mpk";
                    if (!(CPath.IsFile(old_mpk_name))) {
                        // Logs the missing file and fails only when none of the three candidates
                        // exists.
                        Help_Update.ErrorLn("CheckMPKs(), file missing:" + mpk_name);
                        return false;
                    }
                    CFile.Move(old_mpk_name,mpk_name);
                }
                else {
                    CFile.Move(seg_mpk_name,mpk_name);
                }
            }
            return true;
        }

        public System.Collections.IEnumerator OnExcute()
        {
            // Cleared first so that only merges in this run can turn clean-fragment on.
            Help_Update.GetUpdateEngine().SetCleanFragment(false);
            Int64 nDiskFreeSize = Singleton<Dependence>.Instance.GetDiskFreeSpace();
            // A negative free-space value means the query failed; the failure is logged and the
            // install continues.
            if (nDiskFreeSize < 0)
            {
                Help_Update.ErrorLn(Api._NGT("取磁盘剩余空间失败"));
            }
            else if (nDiskFreeSize < 200*1024*1024)
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("磁盘剩余空间低于200M,更新过程可能会失败,请腾出更多空间后重试！"));
                Help_Update.ErrorLn(Api._NGT("磁盘剩余空间低于200M,当前容量：") + nDiskFreeSize);
                Help_Update.GetUpdateEngine().SetProgress(0);
                yield break;
            }

            //检查MPK有效性
            if (Singleton<UpdateIni>.Instance.GetInt("Update", "CheckMPK", 1) == 1) {
                if (!CheckMPKs()) {
                    // The error message depends on whether a marker file is still present in the
                    // work directory.
                    if (has_nm_file()) {
                        Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("客户端文件还在同步中可尝试重起客户端!"));
                    } else {
                        Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("客户端文件不完整,可尝试重起客户端!"));
                    }
                    yield break;
                }
            }

            Help_Update.GetUpdateEngine().OutputMsg(Api._GT("正在安装资源文件,请耐心等待..."));
            Help_Update.GetUpdateEngine().SetProgress(0);



            TRACE.TraceLn("开始安装:" + g_mpk_path);
            ///////////////////////////////////////////////////////////////////
            //初始化
            IPkgOperation pkg = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (pkg == null)
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("创建资源文件对象失败,请联系官网客服!"));
                pkg = null;
                yield break;
            }

            TRACE.TraceLn("open mpk:" + g_mpk_path);
            // On an open failure the package is closed and released before the coroutine ends.
            if (!pkg.OpenPackage(g_mpk_path))
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("打开临时资源文件失败,请联系官网客服!"));
                pkg.ClosePackage();
                pkg.Release();
                pkg = null;
                yield break;
            }

            // The list includes the package's own list file, which the loop skips; the trace
            // prints total_num-1 for that reason.
            List<string> file_list = pkg.GetFileList();//取出pkg里的所有mpk文件
            int total_num = file_list.Count;
            // Counts entries taken by the extract branch (including Delete and Mark); skipped
            // entries and merged packages do not advance it.
            UInt32 tmp_index = 0;

            TRACE.TraceLn("install "+(total_num-1)+" streams");
            //先重置一下进度
            Help_Update.GetUpdateEngine().SetProgress(0);
            int currentProject = Help_Update.GetUpdateEngine().GetCurrentProject();
            UPDATE_PROJECT project_info = Singleton<UpdateScheme>.Instance.GetProjectInfo(currentProject);
            // Without project info the install ends silently, before any entry is written.
            if(project_info == null)
            {
                yield break;
            }

            // The local version is captured now and later stored in the asset bundle entry written
            // for this package.
            int nLocalVersion = project_info.nLocalVersion;
            //记录安装mpk时间
            int nBeginTick = Api.GetTickCount();

            // The absolute path with a trailing slash lets later code build target paths by plain
            // concatenation.
            CPath setup_dir_path = new CPath(g_setup_dir, true);
            CPath.ToggleFullPath(ref setup_dir_path);
            setup_dir_path.addTailSlash();
            setup_dir_path.normalize();

            calrivio.Common.PCReport.Instacne().Q1StartEventReported((int)calrivio.Common.EMReportQAType.ERQAT_TYPE_U3ATTACH_PATCH, "");
            //生效mpk包列表
            for (int i = 0; i < file_list.Count; i++)
            {
                string file_name = file_list[i];
                if (file_name == EMPkgStruct_Def.PKG_LIST_FILE_NAME)
                {
                    continue;
                }

                // The counter shown is tmp_index, while the total is the full list count, list
                // file included.
                string update_msg = string.Format(Api._GT("正在安装({0}/{1})，请勿关闭，否则将造成无法正常运行游戏，此过程不消耗任何流量...."), tmp_index, file_list.Count);
                Help_Update.GetUpdateEngine().OutputMsg(update_msg);

                string lower_name = file_name.ToLower();
                // Backslashes become forward slashes so the File.Exists and CPath checks see one
                // separator style.
                string setup_path = string.Format("{0}{1}", setup_dir_path.str, file_name).Replace("\\","/");

                if(m_bOverwrite == false && File.Exists(setup_path))
                    continue;

                // Matching is by substring on the lower-cased name, so ".mpk" anywhere in the path
                // counts, not just as the suffix.
                bool isMPK = (lower_name.IndexOf(".mpk") >= 0);
                bool isPatchMPK = false;
                if(isMPK)
                {
                    isPatchMPK = (lower_name.IndexOf("patch.mpk") >= 0);
                    if(!isPatchMPK)
                        isPatchMPK = (lower_name.IndexOf("patch_u.mpk") >= 0);
                    if(!isPatchMPK)
                        isPatchMPK = (lower_name.IndexOf("patch_s.mpk") >= 0);

                }

                // A package is merged only when its target already exists or its name marks it as
                // a patch; a new non-patch .mpk falls through and is extracted like any other
                // file.
                if(isMPK && (CPath.IsFile(setup_path) || isPatchMPK))
                {
                    CPkgStream stream = new CPkgStream();
                    // A fresh stream is passed in every time; MergeMPK uses it only on its extract
                    // path.
                    yield return new WaitForIEnumerator(MergeMPK(stream, pkg, file_name, setup_dir_path.str));
                    if (GetRet())
                    {
                        TRACE.TraceLn("MergeMPK OK");
                    }
                    else
                    {
                        // Any merge failure, which MergeMPK has reported, ends the install; the
                        // version is not recorded.
                        pkg.ClosePackage();
                        pkg.Release();
                        yield break;
                    }
                }
                else
                {
                    //当压缩目录为Neice或yace时强制压缩
                    uint force_compress_mask = 0;
                    uint final_compress_mask = 0;

                    String lower_file_name = lower_name;
                    // The lower-cased name is checked, so the directory match ignores case.
                    if(lower_file_name.IndexOf("data/neice") >= 0 ||lower_file_name.IndexOf("data/yace")>=0) {
                        force_compress_mask = 1;
                        final_compress_mask = 2;
                    }

                    String str_file_name = file_name.Replace("\\", "/");
                    // Drops the first path segment, e.g. "Data/ui/a.ab" becomes "ui/a.ab"; a name
                    // with no slash gives IndexOf -1, so Substring(0) keeps it whole. The result
                    // is used only in traces.
                    str_file_name = str_file_name.Substring(str_file_name.IndexOf("/")+1);

                    CStream wholeStream = null;

                    AssetBundleListInfo pInfo = new AssetBundleListInfo();
                    // nSetupType is always 0 here, so the branch taken depends on which
                    // EM_DLST_SETUP_TYPE member has value 0; if none does, wholeStream stays null
                    // for the extraction.
                    pInfo.nSetupType = 0;

                    if (pInfo.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_EXTRACT)
                    {
                        wholeStream = new CPkgStream();
                    }
                    else if (pInfo.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_DELETE)
                    {
                        TRACE.TraceLn("SetupMPK OnExcute:Delete ,szSrcFileName=" + str_file_name);
                        // Delete and Mark entries only advance the counter and log; no file is
                        // touched at this point.
                        tmp_index++;
                        continue;
                    }
                    else if (pInfo.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_MARK)
                    {
                        TRACE.TraceLn("SetupMPK OnExcute:Mark ,szSrcFileName=" + str_file_name);
                        tmp_index++;
                        continue;
                    }

                    yield return new WaitForIEnumerator(pkg.ExtractStreamToDir(wholeStream, file_name, setup_dir_path.str,
                                                final_compress_mask,force_compress_mask));
                    // A failed extraction closes and releases the package and ends the install
                    // without recording a version.
                    if (!pkg.GetRet())
                    {
                        Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("安装资源文件失败!"));
                        System.Console.WriteLine(string.Format("安装资源文件失败!请确定文件是否被占用或重起后再更新![{0}/{1}]", setup_dir_path.str, file_name));
                        pkg.ClosePackage();
                        pkg.Release();
                        yield break;
                    }

                    tmp_index++;

                    // Progress is the share of list entries handled, e.g. 3 of 10 gives 30; the
                    // list file counts in the total, so 100 is reached only after the loop.
                    int writeProgress = (int)((float)tmp_index * 1.0f / (total_num  * 1.0f ) * 100);
                    Help_Update.GetUpdateEngine().SetProgress(writeProgress);

                }

            }//file_list


            TRACE.TraceLn("SetupMPK:OnExcute 安装步骤完成");

            // Each progress update is followed by a one-frame yield so the change can be shown
            // before the next step.
            Help_Update.GetUpdateEngine().SetProgress(100);
            yield return new WaitForOneFrame();

            Help_Update.GetUpdateEngine().OutputMsg(Api._GT("安装完成...."));

            Help_Update.GetUpdateEngine().SetProgress(100);
            yield return new WaitForOneFrame();

            // Takes the text after the last "/" in the package path; an entry is written only if
            // that text parses as an integer, e.g. ".../1005" gives 1005, while a name like
            // "patch.mpk" writes nothing.
            string szMpkName = g_mpk_path.Substring(g_mpk_path.LastIndexOf("/") + 1);
            int iMpkName = 0;
            if (Int32.TryParse(szMpkName, out iMpkName))
            {
                AssetBundleListInfo assetBundleInfo = new AssetBundleListInfo();
                // The entry is marked as both external and local and carries the version read from
                // project info before the loop.
                assetBundleInfo.szName = iMpkName;
                assetBundleInfo.nVer = nLocalVersion;
                assetBundleInfo.nExternal = 1;
                assetBundleInfo.nLocal = 1;

                // The entry is added and the list file rewritten before the reload below, so the
                // reload sees the new entry.
                Singleton<ResourceConfigManager>.Instance.AddAssetBundleListData(assetBundleInfo);
                Singleton<ResourceConfigManager>.Instance.WriteAssetBundleListBin();
            }

            TRACE.TraceLn("SetupMPK:CheckValidity 开始验证");
            yield return new WaitForIEnumerator(Singleton<ResourceConfigManager>.Instance.ReloadAssetBundleInfo());

            // On reload failure only messages are written; the package is not closed here and the
            // handler is not notified.
            if (!Singleton<ResourceConfigManager>.Instance.GetReloadSucc())
            {
                Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_VALIDITY_ERROR);
                Help_Update.ErrorLn("SetupMPK ReloadAssetBundleInfo Fail , szMpkName=" + szMpkName);
            }
            else
            {
                // Sets the first-run preference to 1 when it is not already 1.
                int nFirstRun = IniHelper.PlayerPrefGetInt("AppFristRun", 0);
                if (nFirstRun != 1)
                {
                    IniHelper.PlayerPrefSetInt("AppFristRun", 1);
                }

                // Logs the elapsed ticks since the start of installation, taken before the loop.
                TRACE.WarningLn("用时:" + (Api.GetTickCount()-nBeginTick));

                TRACE.TraceLn("结束安装:" + g_mpk_path);

                Help_Update.GetUpdateEngine().OutputMsg(Api._GT("安装完成..."));
            
                Help_Update.GetUpdateEngine().SetProgress(100);

                pkg.ClosePackage();
                pkg.Release();
                pkg = null;
                // The package is released before a forced collection, freeing the memory used by
                // the install.
                System.GC.Collect();

                // Notifies the handler passed to SetProcessHandle; this call is made on the
                // success path only.
                m_hProcess.OnEvent(null);
            }
            yield break;
        }

        //下载和安装过程
        public void SetProcessHandle(UpdateFlow_Execute Handle)
        {
            // Must be called before a successful OnExcute reaches its final notification.
            m_hProcess = Handle;
        }

        public void OnCanceled()
        {
        }

        public bool GetRet()
        {
            return m_bRet;
        }

        
        /// <summary>
        /// Checks installed files in two passes: first it hashes each file in res_list while
        /// updating progress, then it applies the Delete and Mark entries from the bin data to the
        /// asset bundle list and to files on disk.
        /// </summary>
        private System.Collections.IEnumerator CheckValidity(List<string> res_list, BinParser bin)
        {
            CPath setup_dir_path = new CPath(g_setup_dir, true);
            CPath.ToggleFullPath(ref setup_dir_path);
            setup_dir_path.addTailSlash();
            setup_dir_path.normalize();

            // Entries equal to this path, or to the package list file, are counted but not hashed.
            string struct_mpk = string.Format("Data/{0}", "2");
            UInt32 file_index = 0;
            //验证mpk有效性
            int total_num = res_list.Count;

            Help_Update.GetUpdateEngine().SetProgress(0);
            for( int tmp_index = 0;tmp_index<res_list.Count;tmp_index++) {
                
                string update_msg = string.Format(Api._GT("正在验证 ({0}/{1})，请勿关闭，否则将造成无法正常运行游戏，此过程不消耗任何流量...."), file_index, res_list.Count);
                Help_Update.GetUpdateEngine().OutputMsg(update_msg);

                string name = res_list[tmp_index];

                // Only the separators are normalized here; nothing is lower-cased, so these
                // comparisons are case-sensitive.
                string lower_name = name.Replace("\\","/");
                if(lower_name == EMPkgStruct_Def.PKG_LIST_FILE_NAME || lower_name == struct_mpk)
                {
                    file_index += 1;
                    continue;
                }
                lower_name = lower_name.Substring(lower_name.IndexOf("/")+1);
                TRACE.TraceLn("SetupMPK CheckValidity  name===>" + lower_name);


                string setup_path = string.Format("{0}/{1}", setup_dir_path.str, name).Replace("\\","/");
                String crc = HashHelper.ComputeCRC32(setup_path);

                // A file whose CRC comes back null or empty is counted as done without updating
                // progress or yielding a frame.
                if (string.IsNullOrEmpty(crc))
                {
                    file_index += 1;
                    continue;
                }


                file_index += 1;
                // Same share-of-list formula as OnExcute, e.g. 5 of 20 gives 25.
                int writeProgress = (int)(((float)file_index * 1.0f / (total_num * 1.0f)) * 100);
                Help_Update.GetUpdateEngine().SetProgress(writeProgress);

                yield return new WaitForOneFrame();
            }

            Help_Update.GetUpdateEngine().SetProgress(100);
            yield return new WaitForOneFrame();

            // Only values that cast to AssetBundleListInfo are processed; all other database
            // entries are skipped.
            Dictionary<int,BinDatabase> data = bin.GetAllData();
            foreach(KeyValuePair<int, BinDatabase> kvp in data)
            {    
                AssetBundleListInfo info = kvp.Value as AssetBundleListInfo; 
                if (info == null)
                {
                    continue;
                }
                else if(info.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_DELETE ||
                        info.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_MARK)
                {
                    // Delete removes the entry from the asset bundle list; both Delete and Mark
                    // remove the file on disk.
                    if (info.nSetupType == (Int32)EM_DLST_SETUP_TYPE.EM_DLST_SETUP_TYPE_DELETE)
                    {
                        Singleton<ResourceConfigManager>.Instance.RemoveAssetBundleListData(info.szName);
                    }
                    string showPath = string.Format("{0}Data/{1}", setup_dir_path.str, info.szName);

                    // For names from 51 to 100 whose szMain contains "scripts/", the file removed
                    // is the one named by szMain instead of the one named by szName.
                    if (info.szName <= 100 && info.szName > 50 && !string.IsNullOrEmpty(info.szMain) && info.szMain.Contains("scripts/"))
                    {
                        showPath = string.Format("{0}Data/{1}", setup_dir_path.str, info.szMain);
                    }

                    if(System.IO.File.Exists(showPath))
                    {
                        try
                        {
                            // A failed delete is logged as a warning, and the loop continues with
                            // the next entry.
                            System.IO.File.Delete(showPath);
                        }
                        catch (System.Exception ex)
                        {
                            Help_Update.WarningLn("SetupMPK CheckValidity:" + ex.Message);
                        }
                        TRACE.TraceLn("删除成功:" + showPath);
                    }
                }
            }

            // The list is written once after all removals, then the validity flag is set.
            Singleton<ResourceConfigManager>.Instance.WriteAssetBundleListBin();
            m_bCheckValidity = true;
        }

        //提取文件信息
        private System.Collections.IEnumerator GetAssetBundleListAddFile(
            IPkgOperation pMpk,//in
            string szPath,//in
            UInt32 compMask = 0,//in
            UInt32 cryptMask = 0 )//in
        {
            // Deletes any earlier copy of the list entry under the application base folder, then
            // extracts that entry from the given package into szPath.
            string szSrcFileName = string.Empty;
            string showPath = string.Format("Data\\{0}", "2");
            GetAssetBundlePath(showPath, out szSrcFileName);
            bool isExist = System.IO.File.Exists(szSrcFileName);
            if (isExist)
                System.IO.File.Delete(szSrcFileName);

            CPkgStream pAssetBundleList = new CPkgStream();
            // The two masks are passed in cryptMask, compMask order, matching the parameter order
            // of this method.
            yield return new WaitForIEnumerator(pMpk.ExtractStreamToDir(pAssetBundleList,showPath ,szPath, cryptMask,compMask));

            // On failure the error is only reported; nothing is returned to the caller.
            if (!pMpk.GetRet())
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("安装资源文件失败!"));
                System.Console.WriteLine(string.Format("安装资源文件失败!请确定文件是否被占用或重起后再更新![{0}/{1}]",szPath, showPath));
            }
        }

        //获取资源列表文件路径
        private void GetAssetBundlePath(string name, out string sz_Path)
        {
            // Uses the application base directory of the current AppDomain as the root folder.
            string appPersistentDataPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            sz_Path = string.Format("{0}/{1}", appPersistentDataPath, name);

        }

        private System.Collections.IEnumerator CopyFile(string szSrcFileName, //in
            string szDesFileName ) //in
        {
            string szDesPath;
            // The destination must contain a "/"; its directory part is everything before the last
            // one, and it is created when missing.
            szDesPath = szDesFileName.Substring(0, szDesFileName.LastIndexOf("/"));
            if (!System.IO.Directory.Exists(szDesPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(szDesPath);
                }
                catch (Exception ex)
                {
                    // A failure to create the directory is logged and execution continues.
                    Help_Update.ErrorLn(ex.Message);
                }
            }
            
            // The prefixed name is assigned only to the local parameter.
            szSrcFileName = string.Format(Api.AppendFilePrefix(szSrcFileName));
            yield return null;
        }

        public bool CanCancel()
        {
            // Reports that a run of this installer cannot be cancelled.
            return false;
        }
    }
}
