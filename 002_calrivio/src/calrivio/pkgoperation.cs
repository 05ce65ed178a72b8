/*
 * Reads and writes a single-file package laid out as a header, then stream data blocks each
 * preceded by a BlockInfo record, then a file-name list stored as block 0, an encrypted block
 * table and an encrypted hash table, with the header's offsets locating each part. Opening loads
 * the two tables and the name list into m_aBlock, m_aHash and m_aFileList; name lookups
 * binary-search the sorted hash list for a block index, and a name's position in the list equals
 * its block index. Adding writes new data at lstOff, over the old list and tables, and
 * FlushPackage then writes the list, tables and header again after it, so the stream position must
 * equal m_filePos before any append or flush. Extraction methods are coroutines that report
 * through m_bRet, read via GetRet, and merging another package is guarded by a .bak copy of the
 * metadata plus a flag in the header's reserved field that OpenPackage detects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using calrivio.Common;

namespace calrivio{
namespace FileSystem
{
    /// <summary>
    /// Implements IPkgOperation over one package stream at a time; every create or open first calls
    /// Clear, so one instance never holds two packages.
    /// </summary>
    public class PkgOperation : IPkgOperation
    {
        /// <summary>
        /// Bytes (10 MiB) that InnerAddMpk keeps free on disk: it fails at once when free space is
        /// below this and subtracts it from the budget each stream is checked against.
        /// </summary>
        public const int    RESERVE_DISK_SIZE = 10*1024*1024;
        	
    	/// <summary>
    	/// True when the package came from a byte array; such packages get no file title appended
    	/// to their work or save paths.
    	/// </summary>
    	private bool			        m_isMemoryPkg;
        /// <summary>
        /// The open package stream, file- or memory-backed; almost every operation returns false or
        /// fails while it is null or not open.
        /// </summary>
        private CStream                 m_fsPkg;
        /// <summary>
        /// Hash records kept sorted by key so SearchHashPos can binary-search them; each blkIndex
        /// points into m_aBlock.
        /// </summary>
        private List<PkgHash>           m_aHash = new List<PkgHash>();
        /// <summary>
        /// Block table; entry 0 describes the file-name list and entry i the stream whose name is
        /// m_aFileList[i].
        /// </summary>
        private List<PkgBlock>          m_aBlock = new List<PkgBlock>();

        /// <summary>
        /// Default extraction folder: the work directory, plus the package file's title for file
        /// packages.
        /// </summary>
        private CPath                   m_workPath;
        /// <summary>
        /// Names in block order with the list's own name first; rename and extraction index it with
        /// block indexes, so it must stay aligned with m_aBlock.
        /// </summary>
        private List<string>            m_aFileList = new List<string>();

        /// <summary>
        /// Write cursor in the package. Appends write at the stream's current position, so it must
        /// match that position; after a flush it equals the package size.
        /// </summary>
        private uint                    m_filePos;
        /// <summary>
        /// In-memory header; lstOff marks the end of stream data, where the name list, the tables
        /// and therefore the next append go.
        /// </summary>
        private PkgHeader               m_header;
        /// <summary>
        /// Crypt mask for streams written from now on; AddBuffer stores its low four bits in block
        /// flags bits 12-15. Clear leaves it unchanged, so it carries over between packages.
        /// </summary>
        private uint                    m_cryptMask;
        /// <summary>
        /// Compress mask for streams written from now on, stored in block flags bits 8-11; empty
        /// streams are never compressed.
        /// </summary>
        private uint                    m_compressMask;
        /// <summary>
        /// Compressed output is kept only if shorter than the original length times this value;
        /// SetRatioWaterLine clamps it to 0..1.
        /// </summary>
        private float                   m_RatioWaterLine = 1.0f;
        /// <summary>
        /// Enables the ratio check above; when false any successful compression is kept.
        /// </summary>
        private bool                    m_optimization = true;
        
        /// <summary>
        /// Set when OpenPackage took the metadata from the .bak file; InnerAddMpk then does not
        /// write a new backup over it.
        /// </summary>
        private bool                    m_isRestore = false;

    	/// <summary>
    	/// Scratch read buffer handed to ReserveBuffer together with m_size.
    	/// </summary>
    	private byte[]                  m_buffer = null;
        private int					    m_size = 0;

    	/// <summary>
    	/// Set by every metadata change; FlushPackage rewrites list, tables and header only while
    	/// it is set.
    	/// </summary>
    	private bool					m_needFlush = false;

        /// <summary>
        /// Returns the one shared instance, creating it on first use. Clear on any instance resets
        /// the shared reference, so the next call after that creates a fresh one.
        /// </summary>
        public static IPkgOperation CreatePkgOperation()
        {
            if (s_pPkgOperation == null) {
                s_pPkgOperation = new PkgOperation();
            }
            return s_pPkgOperation;
        }

        private static IPkgOperation s_pPkgOperation = null;

        /// <summary>
        /// Result of the last coroutine (ExtractPackage, ExtractStream, ExtractStreamToDir,
        /// ExtractDir); callers read it through GetRet after the enumerator has finished.
        /// </summary>
        private bool m_bRet = false;
	 
	    /// <summary>
	    /// Sets defaults only; no stream exists until CreatePackage or OpenPackage runs.
	    /// </summary>
	    public PkgOperation()
        {
		    m_isMemoryPkg = false;
    	    m_fsPkg = null;
    	
            m_buffer = null;
            m_size = 0;

            m_needFlush = false;

            m_filePos = 0;

            m_workPath = new CPath(Api.GetWorkDir(), true);
            m_workPath.isFile(false);

            m_header = new PkgHeader();

            m_cryptMask = 2; //crypt block
            m_compressMask = 0;
            m_optimization = true;

            m_isRestore = false;
    	    m_RatioWaterLine = 1.0f;
        }

        /// <summary>
        /// Finalizer; Clear closes and releases the stream if one is still held.
        /// </summary>
        ~PkgOperation()
        {
            Clear();
        }

        /// <summary>
        /// Closes and releases the stream, empties the three tables and nulls m_workPath, so
        /// methods that read m_workPath.str need a package to be created or opened again first.
        /// </summary>
        private void Clear()
        {
    	    if ( m_fsPkg != null ) {
    		    m_fsPkg.Close();
                m_fsPkg.Release();
    		    m_fsPkg = null;
    	    }

            if (m_aHash != null) {
                m_aHash.Clear();
            }
    	    if (m_aBlock != null) {
    		    m_aBlock.Clear();
    	    }
    	    if (m_aFileList != null) {
    		    m_aFileList.Clear();
    	    }
            m_filePos = 0;
    	    m_workPath = null;
    	    m_isMemoryPkg = false;
            m_buffer = null;
            // Drops the shared instance reference whichever instance is being cleared.
            s_pPkgOperation = null;
        }

        public void Release()
        {
    	    Clear();
        }

        /// <summary>
        /// Uses the current masks as defaults, which Clear does not reset.
        /// </summary>
        public bool CreatePackage(string filename)
        {
          	return CreatePackage(string.Empty, filename, (EMCryptType)m_cryptMask, (EMCompressType)m_compressMask);
        }

        /// <summary>
        /// Creates an empty package, optionally filled from dir recursively, and flushes it so the
        /// file is valid at once. After the header write m_filePos and lstOff equal the header
        /// size, block 0 is a placeholder for the list and the list's own name takes list slot 0.
        /// Each file under dir is appended through FILEPROC without flushing; one forced flush then
        /// writes list, tables and final header. If the file cannot be opened everything is cleared
        /// and false returned.
        /// </summary>
        public bool CreatePackage(string dir, string filename, EMCryptType cryptMask = EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType compressMask = EMCompressType.COMP_TYPE_EMPTY)
        {
            Clear();

            m_cryptMask = (uint)cryptMask;
            m_compressMask = (uint)compressMask;

            PkgHash hash_file_list = new PkgHash(
                  new PkgHashKey(EMPkgStruct_Def.PKG_LIST_FILE_NAME),
                  0);

            m_isMemoryPkg = false;

            m_fsPkg = new CFileStream();
            m_fsPkg.SetPath(filename);
            if (m_fsPkg.Open(514u))
            {
                m_workPath = new CPath(Api.GetWorkDir(), true);
                m_workPath.addTailSlash();
                m_workPath.str += m_fsPkg.GetPath().getFileTitle();

                m_header = new PkgHeader();

                // Id and version are the first four bytes of the UTF-8 constants read as a uint in
                // machine byte order; IsValidHeader and RewriteHeader compute them the same way.
                byte[] id_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_ID);
                uint id = System.BitConverter.ToUInt32(id_byte, 0);
                byte[] ver_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_VER);
                uint ver = System.BitConverter.ToUInt32(ver_byte, 0);

                m_header.id = id;
                m_header.ver = ver;
                // The header goes out with zero offsets for now; RewriteHeader overwrites it
                // during the flush below.
                byte[] by = Api.StructToBytes(m_header);
                m_fsPkg.Write(by, 0, by.Length);

                m_filePos += (uint)by.Length;
                // streams are added from the end of the data, which is right after the header
                m_header.lstOff = m_filePos;
                // Slot 0 in both list and block table belongs to the name list, which keeps every
                // later name at the same index as its block.
                AddNameToFileList(EMPkgStruct_Def.PKG_LIST_FILE_NAME);
                m_aBlock.Add(new PkgBlock());
                // Hash entry for the list file pointing at block 0, so FindStream and ReadFileList
                // can locate the list.
                AddHashItem(hash_file_list);

                if (dir != string.Empty)
                {
                    CPath.BrowseDirectory(
                       dir, "",
                       new DIRPROC(DIRPROC),
                       new FILEPROC(FILEPROC),
                       this,
                       (uint)(CPath.BD_FLAG.BD_FLAGS_RECURSIVE | CPath.BD_FLAG.BD_FLAGS_INCLUDE_EMPTYDIR), true);
                }

                // Forced so the flush writes list, tables and header even when dir is empty and
                // nothing else set the flag.
                m_needFlush = true;
                FlushPackage();
                return true;
            }

    		Clear();
            return false;
    	}

        /// <summary>
        /// Opens an existing package file for reading and writing. The header must pass
        /// IsValidHeader; a nonzero low byte in reserved marks an unfinished merge, and the
        /// metadata is then taken from the .bak file by OnRestore instead of the package. Otherwise
        /// both tables are read and decrypted and the name list rebuilt from the list stream. Any
        /// failure clears the instance and returns false.
        /// </summary>
        public bool OpenPackage(string filename)
        {
            Clear();

            m_isMemoryPkg = false;

            m_fsPkg = new CFileStream();
            m_fsPkg.SetPath(filename);
            if (!m_fsPkg.Open(259u))
            {
                Help_Update.WarningLn("openPackage, open failed:" + filename);
            }
            else
            {
                m_workPath = new CPath(Api.GetWorkDir(), true);
                // m_isMemoryPkg was just set false, so the title is always appended here.
                if (!m_isMemoryPkg)
                {
                    m_workPath.addTailSlash();
                    m_workPath.str += m_fsPkg.GetPath().getFileTitle();
                }

                if (m_fsPkg.Read(ref m_header) <= 0 || !IsValidHeader(m_header))
                {
                    // pkg or header error
                    Help_Update.WarningLn("openPackage, header error:" + filename);
                }
                else
                {
                    // The cursor now sits just past the header; writers move it to lstOff before
                    // appending.
                    m_filePos += (uint)Api.Size(typeof(PkgHeader));
                    // The low byte is set only on disk by SetUpdatingFlag during InnerAddMpk and
                    // cleared by RewriteHeader, so a nonzero value means the last merge did not
                    // finish.
                    if ((m_header.reserved & 0xFF) != 0)
                    {
                        // need to restore information
                        if (OnRestore())
                        {
                            m_isRestore = true;
                            return true;
                        }
                        //error
                        Help_Update.WarningLn("openPackage, try to restore package failed:" + filename);
                    }
                    else if (!ReadBlockTable(ref m_header, m_fsPkg) || !ReadHashTable(ref m_header, m_fsPkg))
                    {
                        // read blockTable or hashTable error
                        Help_Update.WarningLn("openPackage, read block or hash table error:" + filename);
                    }
                        // recreate file list
                    else if (!ReadFileList())
                    {
                        // read file list error
                        Help_Update.WarningLn("openPackage, read file list error:" + filename);
                    }
                    else return true;
                }
            }

            Clear();
            return false;
        }

        /// <summary>
        /// Opens a package held in memory; len is not read, the whole array is used. The same
        /// header, table and list steps run as for a file, but a package marked as mid-update
        /// cannot be restored from memory and fails. The work path stays the bare work directory.
        /// </summary>
        public bool OpenPackage(byte[] data, uint len)
        {
            if(data == null || data.Length <= 0)
            {
                return false;
            }

            Clear();

            m_isMemoryPkg = true;
            m_fsPkg = new CMemoryStream(data);
            if (!m_fsPkg.Open(273u))
            {
                Help_Update.WarningLn("memory package, open failed");
            }
            else
            {
                m_workPath = new CPath(Api.GetWorkDir(), true);
                if (!m_isMemoryPkg)
                {
                    m_workPath.addTailSlash();
                    m_workPath.str += m_fsPkg.GetPath().getFileTitle();
                }

                if (m_fsPkg.Read(ref m_header) <= 0 || !IsValidHeader(m_header))
                {
                    // pkg or header error
                    Help_Update.WarningLn("memory package, header error");
                }
                else
                {
                    m_filePos += (uint)Api.Size(typeof(PkgHeader));
                    if ((m_header.reserved & 0xFF) != 0)
                    {
                        // need to restore information
                        Help_Update.WarningLn("memory package, 'reserved' field error");
                    }
                    else if (!ReadBlockTable(ref m_header, m_fsPkg) || !ReadHashTable(ref m_header, m_fsPkg))
                    {
                        // read blockTable or hashTable error
                        Help_Update.WarningLn("memory package, block or hash table error");
                    }
                        // recreate file list
                    else if (!ReadFileList())
                    {
                        // read file list error
                        Help_Update.WarningLn("memory package, read file list error");
                    }
                    else return true;
                }
            }

            Clear();
            return false;
        }

        /// <summary>
        /// Coroutine writing every existing stream to disk, with the result left in m_bRet. Without
        /// path, files go under m_workPath; with path, under its full form plus the package title
        /// for file packages. The loop starts at 1 to skip the name list, skips removed entries,
        /// and skips with a warning any name that resolves outside the save folder. Single save
        /// failures do not change the result, which is true once the loop ends.
        /// </summary>
        public IEnumerator ExtractPackage(string path ="")
        {
            if (m_workPath.str == string.Empty)
	        {
                m_bRet =  false;
                yield break;
	        }

	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
                m_bRet =  false;
                yield break;
	        }

            // if no file list, cancel
	        if(!ReadFileList())
	        {
                m_bRet =  false;
                yield break;
	        }

	        CPath savepath;
	        if(path != string.Empty)
	        {
		        savepath = new CPath(path,true);
	        }
	        else
	        {
		        savepath = new CPath(m_workPath);
	        }

	        if ( path != string.Empty )
	        {
		        // to full path
		        CPath.ToggleFullPath(ref savepath);
		        if ( !m_isMemoryPkg )
		        {
			        savepath.addTailSlash();
			        savepath.str += m_fsPkg.GetPath().getFileTitle();
		        }
	        }

	        // The whole target folder tree is created before any file is saved.
	        CPath.CreateDirectoryRecursive( savepath.str );

	        uint length = (uint)m_aBlock.Count;
	        for (int i =1; i<length; i++)
	        {
		        if ((m_aBlock[i].flags & CPkgStream.E_PBF_ExistFile) != 0)
		        {
			        CPkgStream fsStream = new CPkgStream();

			        CPath savefile = new CPath(savepath);
			        savefile.addTailSlash();
			        savefile.str += m_aFileList[i];

			        // Joining a name that holds .. segments can leave the folder; IsInsideDir
			        // compares the resolved paths.
			        if (!IsInsideDir(savepath.str, savefile.str))
			        {
				        Help_Update.WarningLn("extractPackage, entry outside target dir:" + m_aFileList[i]);
				        continue;
			        }

					// The block goes to SetStreamInfo by ref and is stored back, so any change it
					// makes stays in the table.
					PkgBlock block = m_aBlock[i];
			        fsStream.SetStreamInfo(m_fsPkg, ref block);
					m_aBlock[i] = block;

			        if ( fsStream.Open(273u))
			        {
				        fsStream.Save(string.Empty, savefile.str);
			        }
		        }
	        }

            m_bRet =  true;
            yield break;
        }

        public bool ClosePackage()
        {
            Clear();
            return true;
        }

        /// <summary>
        /// True when file resolves to a path inside baseDir. The base is normalized to end in
        /// exactly one separator, so with base /out/pkg the file /out/pkg/a passes while
        /// /out/pkgx/a and /out/pkg/../x (resolving to /out/x) fail. The comparison ignores case.
        /// Any exception from GetFullPath, such as for an empty path, yields false.
        /// </summary>
        private static bool IsInsideDir(string baseDir, string file)
        {
            try
            {
                string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(file);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds or replaces a stream from the first size bytes of buffer. AddBuffer reads the data
        /// through GetBuffer, so the stream must expose its array; the rewrap keeps it visible and
        /// limits Length to size. When size is not smaller than Length the buffer is used as it is.
        /// </summary>
        public bool AddStream(string name, MemoryStream buffer, uint size, bool existReplace = true, bool refresh = true)
        {
            // Only the first size bytes of buffer are the stream's.
            if (buffer != null && size < buffer.Length)
                buffer = new MemoryStream(buffer.GetBuffer(), 0, (int)size, true, true);
            return InnerAddStream(name, buffer, existReplace , refresh);
        }

        /// <summary>
        /// Adds the file at path under name; the file is read fully into memory first.
        /// </summary>
        public bool AddStream(string name, string path, bool existReplace = true, bool refresh = true)
        {
            return InnerAddStream(name, path, existReplace, refresh);
        }

        /// <summary>
        /// Index into m_aHash for name, or -1 when it is missing or no package is open. Removed
        /// streams keep their hash entry, so they are still found here.
        /// </summary>
        public int FindStream(string name)
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return -1;
            }

            PkgHashKey key = new PkgHashKey(name);
            int pos = SearchHashPos(key);
            return ((pos >= 0) && (pos < m_aHash.Count)) ? pos : -1;
        }

        /// <summary>
        /// The block describing name, or a default PkgBlock when the name is unknown or its block
        /// index is out of range; removed streams still return their block.
        /// </summary>
        public PkgBlock GetStreamInfo(string name)
        {
            int pos = FindStream(name);
            if (pos >= 0)
            {
                int i = (int)m_aHash[pos].blkIndex;

                if (i >= m_aBlock.Count)
                {
                    return new PkgBlock();
                }

                return m_aBlock[i];
            }

            return new PkgBlock();
        }

        /// <summary>
        /// Returns a new CPkgStream set up on the stream's block, or null when the name is unknown,
        /// its index out of range or the stream marked removed. InnerAddMpk opens, reads and then
        /// releases the result.
        /// </summary>
        public CStream OpenStream(string name)
        {
            int pos = FindStream(name);
            if (pos >= 0)
            {
                int i = (int)m_aHash[pos].blkIndex;

                if (i >= m_aBlock.Count)
                {
                    return null;
                }

				PkgBlock block = m_aBlock[i];

                if ((block.flags & CPkgStream.E_PBF_ExistFile)!= 0)
                {
                    CPkgStream fsStream = new CPkgStream();
                    //set info
                    fsStream.SetPath(name);
                    fsStream.SetStreamInfo(m_fsPkg, ref block);
                    m_aBlock[i] = block;

                    return fsStream;
                }
            }

            return null;
        }

        /// <summary>
        /// Coroutine saving one stream to a file. A given filename is made absolute and used as the
        /// full target path; otherwise the target is m_workPath plus name. m_bRet is false when
        /// there is no work path, no open package or no such name.
        /// </summary>
        public IEnumerator ExtractStream( CStream stream, string name, string filename = "", uint cryptMask = 0, uint compressMask = 0)
        {
            if (m_workPath.str.Length <= 0)
	        {
                m_bRet =  false;
                yield break;
	        }

	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
                m_bRet =  false;
                yield break;
	        }

	        int pos = FindStream(name);
            if (pos < 0)
            {
                m_bRet =  false;
                yield break;
            }

            CPath path;
	        if(filename != string.Empty)
	        {
		        path = new CPath(filename,true);
				CPath.ToggleFullPath(ref path);
	        }
	        else
	        {
		        path = new CPath(m_workPath);
		        path.addTailSlash();
		        path.str +=  name;
	        }

            // path already names the file, so nothing is appended to it.
            yield return new WaitForIEnumerator(ExtractStream(stream, m_aHash[pos].blkIndex, path.str, "", cryptMask, compressMask));
        }

        /// <summary>
        /// Coroutine saving one stream under a folder: dir, or the work path when dir is empty. A
        /// null stream, missing package or unknown name sets m_bRet false without saving.
        /// </summary>
        public IEnumerator ExtractStreamToDir(CStream stream, string name, string dir = "", uint cryptMask = 0, uint compressMask = 0)
        {
            if (stream == null)
            {
                m_bRet = false;
                yield break;
            }

            if (m_workPath.str.Length <= 0)
            {
                m_bRet = false;
                yield break;
            }

            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                m_bRet = false;
                yield break;
            }

            int pos = FindStream(name);
            if (pos < 0)
            {
                m_bRet = false;
                yield break;
            }

            CPath path;
            if (dir != string.Empty)
            {
                path = new CPath(dir, true);
            }
            else
            {
                path = new CPath(m_workPath.str, true);
            }

            // Removes every occurrence of this literal segment from the name, not only a leading
            // one.
            name = name.Replace("yz1_pc\\", "");
            // The entry is saved as path + name: it must stay inside the folder that path names
            // up to its last slash.
            if (!IsInsideDir(path.str.Substring(0, path.str.LastIndexOf('/') + 1), (path.str + name).Replace("\\", "/")))
            {
                // Also reached when path has no '/': the base then becomes empty, GetFullPath
                // throws inside IsInsideDir and it returns false.
                Help_Update.WarningLn("ExtractStreamToDir, entry outside target dir:" + name);
                m_bRet = false;
                yield break;
            }
            // Folder and name go separately to the private ExtractStream, which hands both to
            // AsynSave.
            yield return new WaitForIEnumerator(ExtractStream(stream, m_aHash[pos].blkIndex,  path.str, name, cryptMask, compressMask));
        }

        /// <summary>
        /// Renames one stream and flushes at once; an empty old or new name fails.
        /// </summary>
        public bool RenameStream(string name, string newName)
        {
            if(name == string.Empty)
	        {
		        return false;
	        }

	        if(newName == string.Empty)
	        {
		        return false;
	        }

            return InnerRenameStream(name, newName, true);
        }

        /// <summary>
        /// Marks one stream removed and flushes; its data, block, hash entry and list name stay in
        /// the package.
        /// </summary>
        public bool RemoveStream(string name)
        {
            if(name == string.Empty)
	        {
		        return false;
	        }

            return InnerRemoveStream(name, true);
        }

        /// <summary>
        /// Adds every file under absoluteDir recursively, each under the relative name
        /// BrowseDirectory hands to FILEPROC, then flushes once. The cursor moves to lstOff first
        /// because appends write at the stream position. When BrowseDirectory returns false the
        /// flush is skipped.
        /// </summary>
        public bool AddDir(ref CPath absoluteDir, ref CPath relativeDir, bool existReplace = true)
        {
            if(absoluteDir.str == string.Empty)
	        {
		        return false;
	        }

	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
		        return false;
	        }

	        m_filePos = m_header.lstOff;
	        m_fsPkg.Seek((int)m_filePos, SeekOrigin.Begin);

	        // add dir
	        return CPath.BrowseDirectory( 
		        absoluteDir.str, 
		        relativeDir.str,
		        new DIRPROC(DIRPROC), 
		        new FILEPROC(FILEPROC), 
		        this,
		        (uint)(CPath.BD_FLAG.BD_FLAGS_RECURSIVE | CPath.BD_FLAG.BD_FLAGS_INCLUDE_EMPTYDIR) ,
		        true) 
			        &&
		        FlushPackage();
        }

        /// <summary>
        /// Merges another package file into this one via InnerAddMpk, reading it through the
        /// instance CreatePkgOperation returns. ret starts true, so a source that cannot be opened
        /// yields true with nothing copied; the source is closed and released either way.
        /// </summary>
        public bool AddMpk(string sourceFilename, bool replaceExist, PKGPROC proc)
        {
            bool ret = true;
            IPkgOperation srcPkg = CreatePkgOperation();
            if (srcPkg != null)
            {
                if (srcPkg.OpenPackage(sourceFilename))
                {
                    ret = InnerAddMpk(srcPkg, replaceExist, proc);
                }
                srcPkg.ClosePackage();
                srcPkg.Release();
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Same as AddMpk with the source package held in a byte array.
        /// </summary>
        public bool AddMemoryMpk(byte[] data, uint len, bool replaceExist, PKGPROC proc)
        {
            bool ret = true;
            IPkgOperation srcPkg = CreatePkgOperation();
            if (srcPkg != null)
            {
                if (srcPkg.OpenPackage(data, len))
                {
                    ret = InnerAddMpk(srcPkg, replaceExist, proc);
                }
                srcPkg.ClosePackage();
                srcPkg.Release();
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Writes the header with the low bit of reserved set, or with its low byte cleared, and
        /// then puts the in-memory field back, so only the on-disk copy changes. Example: reserved
        /// 0 is written as 0x00000001 when setting, and 0x00000201 as 0x00000200 when clearing. The
        /// stream is left just past the header, so callers must seek before appending.
        /// </summary>
        void SetUpdatingFlag(bool setting)
        {
            uint old_reserved = m_header.reserved;
            if (setting)
            {
                m_header.reserved |= 0x01;
            }
            else
            {
                m_header.reserved &= 0xFFFFFF00;
            }
            m_fsPkg.SeekToBegin();
            Byte[] by = Api.StructToBytes(m_header);
            m_fsPkg.Write(by, 0, by.Length);
            m_header.reserved = old_reserved;
        }

        /// <summary>
        /// Deletes the package's .bak file if it exists; always returns true.
        /// </summary>
        bool RemoveBackupFile()
        {
            string filename = m_fsPkg.GetPath().str;
            filename += (".bak");
            if (CFile.Exists(filename))
            {
                CFile.Delete(filename);
            }
            return true;
        }

        /// <summary>
        /// Saves the metadata to the package's .bak file: the header followed by everything from
        /// lstOff to the end, that is the list block (btOff - lstOff bytes), the block table and
        /// the hash table. Example: lstOff 5000, btOff 5300, btSize 240 and htSize 160 give the
        /// header size plus 700 bytes. The stored header keeps the package's own offsets; OnRestore
        /// recomputes them for the backup. A failed read or save returns false.
        /// </summary>
        bool OnBackup()
        {
            bool ret = false;
            string name = m_fsPkg.GetPath().str;
            name += (".bak");
            int size = Api.Size(typeof(PkgHeader)) + (int)m_header.btSize + (int)m_header.htSize + (int)(m_header.btOff - m_header.lstOff);

            byte[] szBuffer = new byte[size];

            // read header
            m_fsPkg.SeekToBegin();
            if (m_fsPkg.Read(szBuffer, 0, Api.Size(typeof(PkgHeader))) <= 0)
            {
                szBuffer = null;
                return ret;
            }

            // read filelist, blocktable, hashtable
            m_fsPkg.Seek((int)m_header.lstOff, SeekOrigin.Begin);
            if (m_fsPkg.Read(szBuffer, Api.Size(typeof(PkgHeader)), size - Api.Size(typeof(PkgHeader))) <= 0)
            {
                szBuffer = null;
                return ret;
            }

            // save
            CMemoryStream pBackup = new CMemoryStream(szBuffer);
            ret = pBackup.Save(string.Empty, name);

            szBuffer = null;
            return ret;
        }

        /// <summary>
        /// Loads block table, hash table and name list from the .bak file rather than the package.
        /// The backup holds header, list, block table and hash table back to back, so their offsets
        /// are derived from its length. The stream is closed before every return after it was
        /// opened.
        /// </summary>
        bool OnRestore()
        {
            string filename = m_fsPkg.GetPath().str;
            filename += (".bak");

            CFileStream pBackup = new CFileStream(filename);
            if (!pBackup.Open(273u))
            {
                Help_Update.WarningLn("onRestore, open failed:" + filename);
                return false;
            }

            if (pBackup.Read(ref m_header) <= 0 || !IsValidHeader(m_header))
            {
                // file count correct, pos(here is needed) and block size(here can be ignored)
                Help_Update.WarningLn("onRestore, header error:" + filename);
                pBackup.Close();
                return false;
            }
            uint length = pBackup.Length;

            PkgHeader old_header = m_header;
            // Example: a backup of length 1000 with htSize 160 and btSize 240 gives htOff 840,
            // btOff 600, and the list starts right after the header.
            old_header.htOff = length - old_header.htSize;
            old_header.btOff = old_header.htOff - old_header.btSize;
            old_header.lstOff = (uint)Api.Size(typeof(PkgHeader));

            if (!ReadBlockTable(ref old_header, pBackup) || !ReadHashTable(ref old_header, pBackup))
            {
                // read blockTable or hashTable error
                Help_Update.WarningLn("onRestore, read block or hash table error:" + filename);
                pBackup.Close();
                return false;
            }

            // recreate file list
            CPkgStream fileList = new CPkgStream();
            string fileName = "";

            // Block 0 describes the list; only its offset is redirected to the list's position in
            // the backup.
            PkgBlock block = m_aBlock[0];
            block.fOffset = old_header.lstOff;
            if (!fileList.SetStreamInfo(pBackup, ref block) || !fileList.Open(273u))
            {
                Help_Update.WarningLn("onRestore, setStreamInfo or open error:" + filename);
                pBackup.Close();
                return false;
            }

            int blockCount = m_aBlock.Count;
            bool ret = true;
            // Same line parsing as ReadFileList.
            for (int i = 0; i < blockCount && ret; ++i)
            {
                fileName = "";
                int size = 512;
                ret = fileList.ReadString(out fileName, ref size);
                int str_size = fileName.Length;
                if (str_size <= 0)
                    continue;

                if (fileName[str_size - 1] == '\r' || fileName[str_size - 1] == '\n')
                {
                    fileName = fileName.Remove(str_size - 1, 1);
                }
                if (str_size > 1 && (fileName[str_size - 2] == '\r' || fileName[str_size - 2] == '\n'))
                {
                    fileName = fileName.Remove(str_size - 2, 1);
                }

                m_aFileList.Add(fileName);
            }
            pBackup.Close();
            return ret;
        }

        /// <summary>
        /// Copies every stream of pMpk into this package, replacing same-named ones, and flushes
        /// once. Order matters: free-space check, metadata backup (skipped after a restore),
        /// on-disk updating flag, per-stream copy, then FlushPackage, whose header rewrite clears
        /// the flag, or an explicit flag reset when nothing was added. The .bak file is deleted
        /// only when every step succeeded.
        /// </summary>
        bool InnerAddMpk(IPkgOperation pMpk, bool replaceExist, PKGPROC proc)
        {
            bool ret = true;
            // 辅助变量
            List<String>   info = pMpk.GetFileList();
            // Progress total excludes the list file itself.
            uint count = (uint)(info.Count - 1);
            uint current = 0;
            bool hasAdded = false;
            bool tempOK = false;

            // 检查磁盘容量
            long diskCapacity = Singleton<Dependence>.Instance.GetDiskFreeSpace();
            if (diskCapacity < RESERVE_DISK_SIZE)
            {
                Help_Update.WarningLn("innerAddMpk, disk free space too small:" + diskCapacity);
                return false;
            }
            // What remains is the budget each stream's estimate is taken from; 50 MiB free leaves
            // 40 MiB.
            diskCapacity -= RESERVE_DISK_SIZE;

            // 备份
            if (!m_isRestore)
            {
                if (!OnBackup())
                {
                    Help_Update.WarningLn("innerAddMpk, backup infomation failed:" + m_fsPkg.GetPath());
                    return false;
                }
            }

            // 更新标志
            SetUpdatingFlag(true);

            // 逐文件处理
            for (int i = 0; i < info.Count; ++i)
            {
                //filename
                string name = info[i];

                // 忽略列表文件
                if (name == EMPkgStruct_Def.PKG_LIST_FILE_NAME)
                {
                    continue;
                }

                // 处理流
                CStream stream = pMpk.OpenStream(name);
                // Missing or removed streams are skipped without counting as errors.
                if (stream == null)
                {
                    continue;
                }

	            // 获取原始大小
                uint newSize = stream.Length;

                // empty file
                if (newSize == 0)
                {
                    // Empty streams skip the disk check and reading; an empty MemoryStream is
                    // added in their place.
                    if (!(tempOK = InnerAddStream(name, new MemoryStream(), true, false)))
                    {
                        Help_Update.WarningLn("innerAddMpk, innerAddStream1 failed, stream:" + name);
                        ret = false;
                    }
                }
                else
                {
                    // 磁盘检查（额外考虑列表文件，添加的头、块以及其他）
                    long needSize = (long)(Api.Size(typeof(PkgBlock)) + Api.Size(typeof(PkgHash)) + name.Length + 2 + Api.Size(typeof(BlockInfo)) + newSize);
                    if (needSize > diskCapacity)
                    {
                        Help_Update.WarningLn("innerAddMpk, disk full, stream:" + name);
                        ret = false;
                        stream.Release();
                        break;
                    }
                    diskCapacity -= needSize;

                    // 处理流
                    if (!stream.Open(273u))
                    {
                        Help_Update.WarningLn("innerAddMpk, open failed, stream:" + name);
                        ret = false;
                        stream.Release();
                        break;
                    }

                    // 缓冲区处理
                    byte[] newData = RequestCommonBuffer((int)newSize);
                    if (newData == null)
                    {
                        Help_Update.WarningLn("innerAddMpk, new failed, stream:" + name + ", size:" + newSize);
                        ret = false;
                        stream.Release();
                        break;
                    }
                    if (stream.Read(newData, 0, (int)newSize) <= 0)
                    {
                        Help_Update.WarningLn("innerAddMpk, read failed, stream:" + name + ", size:" + newSize);
                        ret = false;
                        stream.Release();
                        break;
                    }

                    // 添加数据         
                    MemoryStream buffer = new MemoryStream(newData, 0, (int)newSize, true, true);
                    if (!(tempOK = InnerAddStream(name, buffer, true, false)))
                    {
                        Help_Update.WarningLn("innerAddMpk, innerAddStream2 failed, stream:" + name + ", size:" + newSize);
                        ret = false;
                    }
                    buffer.Close();
                    buffer.Dispose();
                }

                // Marks that data was written, so the flush below runs even if a later stream
                // fails.
                stream.Release();
                hasAdded = true;

                // process notice
                if (proc != null)
                {
                    // Reports the block just written, with its new flags and sizes.
                    proc(name, ++current, count, GetStreamInfo(name));
                }

                // if error, stop and return
                if (!tempOK)
                {
                    // Stops at the first failed add; the skip paths above leave tempOK as it was.
                    break;
                }
            }

            // flush or put back flag
            if (hasAdded)
            {
                // The flush rewrites the header with reserved 0, which also clears the updating
                // flag.
                FlushPackage();
            }
            else
            {
                SetUpdatingFlag(false);
            }

            // remove the back
            if (ret)
            {
                RemoveBackupFile();
            }

            return ret;
        }

        /// <summary>
        /// Coroutine extracting every list entry under dir, or the whole package when dir is empty.
        /// An entry matches when it begins with dir followed by '/': with dir "ui", "ui/a.png"
        /// matches while "uix/a.png" and "ui" do not. Each match goes through ExtractStreamToDir
        /// and the first failure ends the walk with m_bRet false; a removed entry under dir also
        /// fails there, since its block lacks the existence flag.
        /// </summary>
        public IEnumerator ExtractDir(CStream stream, string dir, string saveDir = "", uint cryptMask = 0, uint compressMask = 0)
        {
            if (m_workPath.str.Length <= 0)
            {
                m_bRet = false;
                yield break;
            }

            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                m_bRet = false;
                yield break;
            }

            if (dir == string.Empty)
            {
                yield return  new WaitForIEnumerator(ExtractPackage(saveDir));
            }
            else
            {
                string _dir = dir;
                int index = 0;

                int dirlength = _dir.Length;
                string str;

                int length;
                for (; index < m_aFileList.Count; ++index)
                {
                    length = m_aFileList[index].Length;

                    if (length <= dirlength)
                    {
                        continue;
                    }

                    str = m_aFileList[index].Substring(0, dirlength);

                    if (str == _dir && (m_aFileList[index])[dirlength] == '/')
                    {
                        yield return new WaitForIEnumerator(ExtractStreamToDir(stream, m_aFileList[index], saveDir, cryptMask, compressMask));

                        if (!m_bRet)
                        {
                            m_bRet = false;
                            yield break;
                        }
                    }
                }
            }

            m_bRet = true;
            yield break;
        }

        /// <summary>
        /// Renames every stream under dir to the same path under newDir and flushes once. Trailing
        /// slashes are removed from both, and the rest of each name after dir, starting at its '/',
        /// is appended to newDir: "ui/a.png" with dir "ui/" and newDir "gui" becomes "gui/a.png".
        /// Each rename skips its own flush, and the result of a single rename is not checked.
        /// </summary>
        public bool RenameDir(string dir, string newDir)
        {
            if (dir == string.Empty)
            {
                return false;
            }

            if (newDir == string.Empty)
            {
                return false;
            }

            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            CPath _path = new CPath(dir, true);
            CPath _newPath = new CPath(newDir, true);

            // 去掉尾部分隔符
            _path.removeTailSlash();
            _newPath.removeTailSlash();

            // rename all files
            int i = 0;
            int length = _path.str.Length;
            CPath partPath = new CPath();
            CPath partNewPath = new CPath();
            for (; i < m_aFileList.Count; ++i)
            {
                string temp = m_aFileList[i];
                int templength = m_aFileList[i].Length;

                if (templength <= length)
                {
                    continue;
                }

                partPath.str = temp.Substring(0, length);

                if (partPath.str != _path.str)
                {
                    continue;
                }

                if (temp[length] != '/')
                {
                    continue;
                }

                // prepare new path
                partNewPath.str = _newPath.str + temp.Substring(length);

                // rename
                InnerRenameStream(m_aFileList[i], partNewPath.str, false);
            }

            // flush
            m_filePos = m_header.lstOff;
            m_fsPkg.Seek((int)m_filePos, SeekOrigin.Begin);

            return FlushPackage();
        }

        /// <summary>
        /// Marks every stream under relativeDir removed, by the same prefix rule as RenameDir, then
        /// flushes once; m_needFlush is set for each match.
        /// </summary>
        public bool RemoveDir(string relativeDir)
        {
            if (relativeDir == string.Empty)
            {
                return false;
            }

            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            CPath _path = new CPath(relativeDir, true);
            // 去掉尾部分隔符
            _path.removeTailSlash();

            // remove all files
            int i = 0;
            int length = _path.str.Length;
            for (; i < m_aFileList.Count; ++i)
            {
                string temp = m_aFileList[i];
                int templength = m_aFileList[i].Length;

                if (templength <= length)
                {
                    continue;
                }

                string partPath = temp.Substring(0, length);

                if (partPath != _path.str)
                {
                    continue;
                }

                if (temp[length] != '/')
                {
                    continue;
                }

                // remove
                InnerRemoveStream(m_aFileList[i], false);
                m_needFlush = true;
            }

            // flush
            m_filePos = m_header.lstOff;
            m_fsPkg.Seek((int)m_filePos, SeekOrigin.Begin);

            return FlushPackage();
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it affect the instance;
        /// removed names are still in it.
        /// </summary>
        public List<string> GetFileList()
        {
            return m_aFileList;
        }

        /// <summary>
        /// Sets the given bits in the crypt mask and returns the new mask.
        /// </summary>
        public uint AddCryptMask(uint cryptMask)
        {
            return m_cryptMask |= cryptMask;
        }

        /// <summary>
        /// Clears the given bits and returns the new mask.
        /// </summary>
        public uint RemoveCryptMask(uint cryptMask)
        {
            return m_cryptMask &= ~cryptMask;
        }

        public uint  GetCryptMask()
        {
            return m_cryptMask;
        }

        /// <summary>
        /// Replaces the mask and returns the previous one.
        /// </summary>
        public uint SetCryptMask(uint cryptMask)
        {
            uint oldValue = m_cryptMask;
            m_cryptMask = cryptMask;
            return oldValue;
        }

        /// <summary>
        /// Sets the given bits in the compress mask and returns the new mask.
        /// </summary>
        public uint AddCompressMask(uint compressMask)
        {
            return m_compressMask |= compressMask;
        }

        /// <summary>
        /// Clears the given bits and returns the new mask.
        /// </summary>
        public uint RemoveCompressMask(uint compressMask)
        {
            return m_compressMask &= ~compressMask;
        }

        public uint GetCompressMask()
        {
            return m_compressMask;
        }

        /// <summary>
        /// Replaces the mask and returns the previous one.
        /// </summary>
        public uint SetCompressMask(uint compressMask)
        {
            uint oldValue = m_compressMask;
            m_compressMask = compressMask;
            return oldValue;
        }

        public void SetOptimization(bool optimization)
        {
            m_optimization = optimization;
        }

        public bool IsOptimization()
        {
            return m_optimization;
        }

        /// <summary>
        /// Clamps to 0..1: 1.5 becomes 1 and -0.2 becomes 0. At 0 no compressed result passes the
        /// check in AddBuffer while optimization is on.
        /// </summary>
        public void SetRatioWaterLine(float ratioWaterLine)
        {
            if (ratioWaterLine > 1) 
                ratioWaterLine = 1;
            if (ratioWaterLine < 0) 
                ratioWaterLine = 0;
            m_RatioWaterLine = ratioWaterLine;
        }

        public float GetRatioWaterLine()
        {
            return m_RatioWaterLine;
        }

        /// <summary>
        /// When m_needFlush is set, writes the name list, block table and hash table in that order
        /// from m_filePos, then the header. The stream must already be at m_filePos, which callers
        /// ensure by seeking to lstOff; each writer advances m_filePos and the header stores the
        /// final value as pkgSize. The four writers' results are not checked, so the return is true
        /// whenever a package is open.
        /// </summary>
        public bool FlushPackage()
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            if (m_needFlush)
            {
                // write file list at the end of pkg file
                AddFileListToPkg();

                // write blockTable at the end of pkg file
                WriteBlockTable();

                // write hashTable at the end of pkg file
                WriteHashTable();

                // re-rewrite header information
                RewriteHeader();

                Help_Update.WarningLn("flushPackage, filepos: " + m_filePos);
                m_needFlush = false;
            }
            else
            {
                Help_Update.WarningLn("flushPackage, not need flush");
            }
            
            return true;
        }

        /// <summary>
        /// Writes one stream's data and updates block, hash and list bookkeeping. The data is
        /// compressed (kept only if small enough) and then encrypted. An existing stream whose
        /// stored size is at least the new one is overwritten in place at its block offset;
        /// otherwise BlockInfo and data are appended at the stream's current position, which must
        /// equal m_filePos, and lstOff moves past them. For the name list (isFileList) block 0 is
        /// written and the hash table is left alone.
        /// </summary>
        bool AddBuffer(string name, MemoryStream buffer, bool isFileList, bool update)
        {
            if (buffer == null)
            {
                Help_Update.WarningLn("PkgOperation AddBuffer buffer==null");
                return false;
            }

	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
		        return false;
	        }

            byte[] newBuffer = null;
            uint newLength = 0;

            // handle buffer firstly
            byte[] temp_buffer = buffer.GetBuffer();
            uint needLength = (uint)buffer.Length;
            int originalLength = (int)buffer.Length;
            // Empty streams are never compressed, and the crypt step is skipped for them as well
            // since it sits inside the needLength check.
            uint p_compMask = needLength != 0 ? m_compressMask : 0;
            uint p_cryptMask = m_cryptMask;

            if (needLength != 0)
            {
                // 处理压缩
                if (p_compMask != 0)
                {
                    newLength = (uint)(originalLength * 2 + 1024);
                    newBuffer = new byte[newLength];

                    MemoryStream oBuffer = new MemoryStream();
                    // The output stream is pre-sized to twice the input plus 1024 bytes; its
                    // Position after Docompress gives the compressed length.
                    oBuffer.SetLength(newLength);
                    Compress compress = new Compress();
                    if (!compress.Docompress(oBuffer, buffer, p_compMask))
                    {
                        Help_Update.WarningLn("compress failed, stream:" + name + ", size:" + originalLength);
                        newBuffer = null;
                        newLength = 0;
                        p_compMask = 0;
                    }
                    else
                    {
                        newBuffer = oBuffer.GetBuffer();
                        newLength = (uint)oBuffer.Position;
	    			    // optimalize the compress operation, cancel it if compressed lenth is too long.
		    		    if (m_optimization && (newLength >= (uint)(originalLength * m_RatioWaterLine)))
                        {
				            newBuffer = null;
				            newLength = 0;
				            p_compMask = 0;
			            }
                        else
                        {
                            // From here the compressed bytes replace the input for encryption and
                            // writing.
                            temp_buffer = newBuffer;
				            needLength = newLength;
			            }
    		        }

                    newBuffer = oBuffer.GetBuffer();
                    oBuffer.Close();
                    oBuffer.Dispose();
                }

                if (p_cryptMask != 0)
                {
                    // The key comes from KEY_BLOCK_BUFFER, the same value new blocks store in
                    // block.seek; an encryption failure returns false before anything is written.
                    if (!Encrypt.encrypt(ref temp_buffer, needLength,
                        StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_BUFFER, 3),
                        p_cryptMask))
                    {
                        Help_Update.WarningLn("encrypt failed, stream:" + name + ", size:" + needLength);
                        newBuffer = null;
                        return false;
                    }
                }
            }

	        // check is need to add
			PkgBlock block = new PkgBlock();
            int blockIndex = 0;
            int hashPos = -1;
	        // Only regular streams may be overwritten in place; the list block is always appended.
	        bool _replace = (update && !isFileList);
	        if (_replace)
	        {
		        hashPos = FindStream(name);
		        if (hashPos >= 0)
		        {
			        blockIndex = (int)m_aHash[hashPos].blkIndex;
                    if (blockIndex >= m_aBlock.Count)
                    {
                        return false;
                    }
                    block = m_aBlock[blockIndex];
                    // An in-place overwrite needs the old slot to be big enough. Example: old
                    // cSize 100 and 80 new bytes overwrite; 120 new bytes are appended as a new
                    // copy and the old bytes are left unreferenced.
                    if (block.cSize < needLength)
				        _replace = false;
		        }
	        }

	        // if exist, replace it
	        if (_replace)
	        {
		        // setting flag
		        uint old_flags = block.flags;
		        // Flag bits 24-31 hold a major and bits 16-23 a minor counter, the minor one
		        // carrying into the major. Example: 0x01FF0013 has major 1 and minor 0xFF; after
		        // the bump major is 2 and minor 0, giving 0x02000013 before the mask bits are
		        // added. A major already at 0xFF stays there with a warning.
		        uint old_version = (old_flags & 0xFF000000) >> 24;
		        uint old_index = (old_flags & 0x00FF0000) >> 16;
                if ((++old_index) > (uint)0xFF)
                {
                    old_index = 0;
                    if ((++old_version) > (uint)0xFF)
                    {
                        Help_Update.WarningLn("addBuffer, major overflow, stream:" + name);
                        old_version = (uint)0xFF;
                    }
                }
                old_version <<= 24;
                old_version &= 0xFF000000;
                old_index <<= 16;
                old_index &= 0x00FF0000;
		
		        // reflag
		        block.flags = 0x00000013u |
			        old_version | old_index |
			        ( ( 0xF000 & (p_cryptMask << 12) ) ) |
			        ( ( 0x0F00 & (p_compMask << 8) ) );
        		
                // Bit 0x04 of the old flags is carried over; the base bits 0x13 replace the rest.
                if ((old_flags & 0x04u) != 0)
                {
			        block.flags |= 0x04u;
                }

		        // rebuild block
                block.fSize = (uint)originalLength;
		        block.cSize = needLength;

		        // info
		        BlockInfo info = new BlockInfo();
		        // info.size counts the BlockInfo record plus the stored bytes; the record is
		        // written before the data.
		        info.size = (uint)Api.Size(typeof(BlockInfo)) + needLength;
		        info.prevPos = 0;
		        info.nextPos = 0;

                // The rewrite starts at the block's old offset, overwriting its BlockInfo and
                // data.
                m_filePos = block.fOffset;

		        // write buffer to pkg
		        m_fsPkg.Seek((int)m_filePos, SeekOrigin.Begin);

                byte[] by = Api.StructToBytes(info);

                m_fsPkg.Write(by, 0, by.Length);
                m_fsPkg.Write(temp_buffer, 0, (int)needLength);

		        // rewrite block table
                m_aBlock[blockIndex] = block;
	        }
	        // not exist, add it...  not replace, add it
	        else
	        {
		        block.fSize = (uint)originalLength;
		        block.cSize = needLength;

		        // flag block
                block.flags = 0x01000011u |
			        ( ( 0xF000 & (p_cryptMask << 12) ) ) |
			        ( ( 0x0F00 & (p_compMask << 8) ) );

		        // When the name already existed but could not be rewritten in place, the new block
		        // takes over its index, gains bit 0x02 and keeps the old bit 0x04; a fresh block
		        // starts at major 1, minor 0.
		        if (hashPos >= 0)
		        {
			        block.flags |= 0x02u;
			        block.flags |= (m_aBlock[blockIndex].flags & 0x04u);
		        }

		        // msg
		        block.fOffset = m_filePos;
                // fOffset points at the BlockInfo written next, at the current stream position,
                // which must equal m_filePos.
                block.seek = StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_BUFFER, 3);

		        // 写入块尾 BlockInfo
				BlockInfo info = new BlockInfo();
		        info.size = (uint)Api.Size(typeof(BlockInfo)) + needLength;
		        info.prevPos = 0;
		        info.nextPos = 0;

                // write buffer to pkg
                byte[] by = Api.StructToBytes(info);

                // Appended at the stream's current position; no seek is done on this path.
                m_fsPkg.Write(by, 0, by.Length);
                m_fsPkg.Write(temp_buffer, 0, (int)needLength);
	        }
	        // Every successful write leaves tables that only a flush makes persistent.
	        m_needFlush = true;

            // for file list, we need to set block to index zero individually
            if (isFileList)
                m_aBlock[0] = block;
	        else        
	        {        
			    // add it...  not replace, add it
		        if (!_replace)
		        {
			        // A brand-new name gets the next block index and a hash entry; InnerAddStream
			        // then adds it to the list, keeping list and block indexes equal.
			        if (hashPos < 0)
			        {
				        PkgHash hash = new PkgHash(
				        new PkgHashKey(name),
				        (uint)m_aBlock.Count);

				        m_aBlock.Add(block);

				        AddHashItem(hash);
			        }
                    else
                    {
                        // An existing name keeps its index and hash entry; only its block record
                        // now points at the new copy.
                        m_aBlock[blockIndex] = block;
                    }
		        }
	        }

	        // set filepos to the end
	        if(_replace)
	        {
		        // After an in-place rewrite the cursor returns to the end of stream data, ready
		        // for the next append or flush.
		        m_filePos = m_header.lstOff;
		        m_fsPkg.Seek((int)m_filePos, SeekOrigin.Begin);
	        }
	        else
	        {
		        // For the list, lstOff stays where AddFileListToPkg set it, at the list's start,
		        // and m_filePos moves on to where the block table goes.
		        m_filePos += needLength + (uint)Api.Size(typeof(BlockInfo));
                if (!isFileList)
		            m_header.lstOff = m_filePos;
	        }

            newBuffer = null;
            return true;
        }

        /// <summary>
        /// Adds a stream from memory, or replaces it when existReplace allows. Both paths first
        /// move cursor and stream to lstOff, so an append lands after the last stream data, over
        /// the old list and tables that the next flush writes again. Only new names are added to
        /// the list. With refresh false the caller must flush later.
        /// </summary>
        bool InnerAddStream(string name, MemoryStream buffer, bool existReplace, bool refresh)
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            bool exist =  (FindStream(name) >=0 );

            if(!existReplace && exist)
	        {
		        return false;
	        }

            if(!exist)
            {
		        m_filePos = m_header.lstOff;
		        m_fsPkg.Seek( (int)m_filePos, SeekOrigin.Begin);

		        if(AddBuffer(name, buffer, false, false))
		        {
			        AddNameToFileList(name);

			        if(refresh)
			        {
				        return FlushPackage();
			        }

			        return true;
		        }
	        }
	        // 存在
	        else
	        {
		        m_filePos = m_header.lstOff;
		        m_fsPkg.Seek( (int)m_filePos, SeekOrigin.Begin);

		        if(AddBuffer(name, buffer, false, true))
		        {
			        if(refresh)
			        {
				        return FlushPackage();
			        }

			        return true;
		        }
	        }

	        return false;
        }

        /// <summary>
        /// Reads the whole file at path into memory and adds it under name. A zero-length file is
        /// added as an empty stream with a warning; a read that returns nothing fails the add.
        /// </summary>
        bool InnerAddStream(string name, string path, bool existReplace, bool refresh)
        {
	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
		        return false;
	        }

	        // check
	        if(name == string.Empty || path == string.Empty)
	        {
		        return false;
	        }

            // open file to get the length
            CFileStream fsTemp = new CFileStream(path);
            fsTemp.Open(273u);
            uint length = fsTemp.Length;

            byte[] buffer = null;
            if (length == 0)
            {
                Help_Update.WarningLn("InnerAddStream(" + path + "), file size equal to 0!");
            }

            if (length != 0)
            {
                if (!fsTemp.Open(273u))
                {
                    return false;
                }

                // read buffer, this act maybe failed if length is two big
                buffer = new byte[length];

                if (fsTemp.Read(buffer, 0, (int)length) <= 0)
                {
                    fsTemp.Close();
                    return false;
                }

                fsTemp.Close();
            }

            // add data
            MemoryStream _buffer = new MemoryStream();
            if (buffer != null)
                _buffer.Write(buffer, 0, buffer.Length); //stream position equal to length after wirte;
            bool ret = InnerAddStream(name, _buffer, existReplace, refresh);
            _buffer.Close();
            _buffer.Dispose();
            buffer = null;

            return ret;
        }

        /// <summary>
        /// Saves the block at index through the caller's stream. path is normalized (./ and ../
        /// resolved) and must be absolute, and the block must exist and not be marked removed.
        /// cryptMask and compressMask are packed in the block-flag layout for AsynSave: crypt 2 and
        /// compress 1 give 0x2000 | 0x0100 = 0x2100. The save runs even when opening failed; m_bRet
        /// is true only if both succeeded.
        /// </summary>
        IEnumerator ExtractStream(
    	        CStream stream,
    	        uint index,
                string path,
                string name,
                uint cryptMask,
                uint compressMask)
        {
	        if (m_workPath.str.Length <= 0)
	        {
                m_bRet =  false;
                yield break;
	        }

	        if (m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
                m_bRet =  false;
                yield break;
	        }

	        if (path == string.Empty)
	        {
                m_bRet =  false;
                yield break;
	        }

	        CPath _path = new CPath(path,true);
	        _path.normalize(); //规范化路经表示  ./ ../

	        path = _path.str;

	        if (!CPath.IsAbsolutePath(path))
	        {
                m_bRet =  false;
                yield break;
	        }

	        if (index >= (uint)m_aBlock.Count)
	        {
                m_bRet =  false;
                yield break;
	        }

	        // ready parameters
	        if ((m_aBlock[(int)index].flags & CPkgStream.E_PBF_ExistFile) != 0)
	        {
				PkgBlock block = m_aBlock[(int)index];
		        stream.SetStreamInfo(m_fsPkg, ref block);
				m_aBlock[(int)index] = block;

		        uint cryptofmt = (0xF000 & (cryptMask << 12)) | (0x0F00 & (compressMask << 8));

                yield return new WaitForIEnumerator(stream.AsynOpen(273u));
                bool arbRet = stream.GetRet();
                if (arbRet == false)
                {
                    Help_Update.ErrorLn("PkgOperation ExtractStream: Open Fail");
                }

                yield return new WaitForIEnumerator(stream.AsynSave(path, name, cryptofmt));
                bool asbRet = stream.GetRet();
                if (asbRet == false)
                { 
                    Help_Update.ErrorLn("PkgOperation ExtractStream: Save Fail");
                }
                m_bRet = (arbRet && asbRet);
            }
	        else
	        {
                m_bRet =  false;
                yield break;
	        }
        }

        /// <summary>
        /// Renames one stream by changing its list slot and hash entry; block and data stay where
        /// they are. The list slot at the block index must hold the old name, which relies on list
        /// and block order matching. Removed streams cannot be renamed. If newName already has a
        /// hash entry, AddHashItem overwrites it to point at this block.
        /// </summary>
        bool InnerRenameStream(string name, string newName, bool refresh)    
        {
	        if(name == string.Empty)
	        {
		        return false;
	        }

	        if(newName == string.Empty)
	        {
		        return false;
	        }

	        if(m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
		        return false;
	        }

	        // 检测文件是否存在
	        int pos = FindStream(name);
            if (pos >= 0)
	        {
				int i = (int)m_aHash[pos].blkIndex;
                if (i >= m_aBlock.Count)
                {
                    return false;
                }

		        // 已经被删除...该流被无视了
		        if((m_aBlock[i].flags & CPkgStream.E_PBF_ExistFile) != 0)
		        {
			        // 检查LIST正确性
			        if(!(m_aFileList.Count > 0))
			        {
				        return false;
			        }

			        // 检查文件名正确性
			        if( m_aFileList[i] != name)
			        {
				        return false;
			        }

			        // 文件所对应索引
			        m_aFileList[i] = newName;

			        // 移除“旧”hash记录
			        m_aHash.Remove(m_aHash[pos]);

			        // 添加“新”hash记录
			        PkgHash hash = new PkgHash(
				        new PkgHashKey(newName),
				        (uint)i);

			        AddHashItem(hash);
			        m_needFlush = true;

			        // 刷新
			        if(refresh)
			        {
				        m_filePos = m_header.lstOff;
				        m_fsPkg.Seek( (int)m_filePos, SeekOrigin.Begin);

				        return FlushPackage();
			        }

			        return true;
		        }
	        }

	        return false;
        }

        /// <summary>
        /// Clears only the existence bit in the stream's block; data, hash entry and list name
        /// remain, so FindStream still finds the name but it cannot be opened or extracted, and
        /// adding it again takes the replace path.
        /// </summary>
        bool InnerRemoveStream(string name, bool refresh)
        {
	        if(name == string.Empty)
	        {
		        return false;
	        }

            if (m_fsPkg == null || !m_fsPkg.IsOpen())
	        {
		        return false;
	        }

	        // 检测文件是否存在
	        int pos = FindStream(name);
            if (pos >= 0)
	        {
				int i = (int)m_aHash[pos].blkIndex;
                if (i >= m_aBlock.Count)
                {
                    return false;
                }

				PkgBlock block = m_aBlock[i];
		        block.flags &= ~CPkgStream.E_PBF_ExistFile;
                m_aBlock[i] = block;
		        m_needFlush = true;

		        // 刷新
		        if (refresh)
		        {
			        m_filePos = m_header.lstOff;
			        m_fsPkg.Seek( (int)m_filePos, SeekOrigin.Begin);
			        return FlushPackage();
		        }

		        return true;
	        }

	        return false;
        }

        /// <summary>
        /// Rebuilds m_aFileList from the list stream found through the hash table. At most one line
        /// per block is read, each up to 512 characters, stopping early once ReadString returns
        /// false. One trailing line-end character and one before it are removed: "a/b.txt\r\n"
        /// first loses the '\n', then the '\r' at the old second-to-last position. Empty lines are
        /// skipped. ExtractPackage calls this too, so the list is reread each time.
        /// </summary>
        bool ReadFileList()
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            if (!(m_aHash.Count > 0))
            {
                return false;
            }

            if (!(m_aBlock.Count > 0))
            {
                return false;
            }

            m_aFileList.Clear();

            CPkgStream fileList = new CPkgStream();

            int fi = FindStream(EMPkgStruct_Def.PKG_LIST_FILE_NAME);
            if (fi < 0 || fi >= m_aHash.Count)
            {
                return false;
            }

            if (fi < 0)
                return false;

            string fileName = "";

            if (m_aHash[fi].blkIndex >= m_aBlock.Count)
            {
                return false;
            }

            PkgBlock block = m_aBlock[(int)m_aHash[fi].blkIndex];
            if (!fileList.SetStreamInfo(m_fsPkg, ref block) || !fileList.Open(273u))
            {
                return false;
            }
            m_aBlock[(int)m_aHash[fi].blkIndex] = block;

            int blockCount = m_aBlock.Count;
            bool ret = true;
            for (uint j = 0; j < blockCount && ret; ++j)
            {
                fileName = "";
                int size = 512;
                ret = fileList.ReadString(out fileName, ref size);
                int str_size = fileName.Length;
                if (str_size <= 0)
                    continue;

                if (fileName[str_size - 1] == '\r' || fileName[str_size - 1] == '\n')
                {
                    fileName = fileName.Remove(str_size - 1, 1);
                }
                if (str_size > 1 && (fileName[str_size - 2] == '\r' || fileName[str_size - 2] == '\n'))
                {
                    fileName = fileName.Remove(str_size - 2, 1);
                }

                m_aFileList.Add(fileName);
            }

            return ret;
        }

        void AddNameToFileList(string name)
        {
            m_aFileList.Add(name);
        }

        /// <summary>
        /// Serializes the names as UTF-8, each followed by CR LF, and appends them as the list
        /// block at the current position. Example: names "x" and "ab" give 1+2+2+2 = 7 bytes before
        /// compression. lstOff is set to that position first, since AddBuffer does not move lstOff
        /// for the list.
        /// </summary>
        bool AddFileListToPkg()
        {
	        byte[] blank = new byte[2];
            blank[0] = 0x0D;
            blank[1] = 0x0A;

            MemoryStream memoryStream = new MemoryStream();

            bool ret = true;
	        for(int i=0 ; i<m_aFileList.Count && ret; ++i)
	        {
		        string name = m_aFileList[i];

                byte[] name_byte = System.Text.Encoding.UTF8.GetBytes(name);

                memoryStream.Write(name_byte, 0, name_byte.Length);
                memoryStream.Write(blank, 0, blank.Length);
	        }

	        if(!ret)
		        return false;

            m_header.lstOff = m_filePos;
	        ret = AddBuffer(EMPkgStruct_Def.PKG_LIST_FILE_NAME, memoryStream , true , false );

            memoryStream.Close();
            memoryStream.Dispose();
	        return ret;
        }

        /// <summary>
        /// Reads btSize bytes at btOff, decrypts them with the KEY_BLOCK_TABLE key and type 1, and
        /// replaces m_aBlock with btSize / sizeof(PkgBlock) records in file order. Header and
        /// stream are parameters so OnRestore can read from the backup. m_aBlock stays unchanged
        /// when reading or decrypting fails.
        /// </summary>
        bool ReadBlockTable(ref PkgHeader header, CStream stream)
        {
            if (stream == null || !stream.IsOpen())
            {
                return false;
            }

            stream.Seek((int)header.btOff, SeekOrigin.Begin);

            uint count = header.btSize / (uint)Api.Size(typeof(PkgBlock));
            byte[] szBlock = new byte[header.btSize];

            // 读block tables
            if ((stream.Read(szBlock, 0, (int)header.btSize) <= 0) ||
                !Encrypt.decrypt(
                    ref szBlock,
                    header.btSize,
                    StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_TABLE, 3),
                (uint)EMCryptType.CRYPT_TYPE_1)
                )
            {
                return false;
            }

            m_aBlock.Clear();

            int cur_stru = 0;
            int structsize = Marshal.SizeOf(typeof(PkgBlock));
            IntPtr ptr = Marshal.AllocHGlobal(structsize);
            for (int i = 0; i < count; ++i)
            {
                PkgBlock blocktable = new PkgBlock();
                try
                {
                    Marshal.Copy(szBlock, cur_stru, ptr, structsize);
                    blocktable = (PkgBlock)Marshal.PtrToStructure(ptr, typeof(PkgBlock));
                }
                catch
                {
                    Help_Update.WarningLn("PkgOperation ReadHashTable PtrToStructure Fail");
                    return false;
                }
                cur_stru += Marshal.SizeOf(typeof(PkgBlock));

                m_aBlock.Add(blocktable);
            }

            Marshal.FreeHGlobal(ptr);

            return true;
        }

        /// <summary>
        /// Serializes m_aBlock, encrypts it and writes it at the current position, recording its
        /// offset and size in the header. Example: 12 blocks of S bytes give btSize 12*S, and
        /// m_filePos advances by that much to where the hash table goes.
        /// </summary>
        bool WriteBlockTable()
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            int block_size = Api.Size(typeof(PkgBlock));
            uint szBlock = (uint)(block_size * m_aBlock.Count);

            // 记录当前使用的表的起始位置
            m_header.btOff = m_filePos;

            // 记录使用大小
            m_header.btSize = szBlock;

            // 分配空间
            byte[] szBuffer = new byte[szBlock];

            int buffer_ptr = 0;
            // 创建blockTable缓冲
            for (int i = 0; i < m_aBlock.Count; ++i)
            {
                byte[] by = Api.StructToBytes(m_aBlock[i]);
                System.Buffer.BlockCopy(by, 0, szBuffer, buffer_ptr, block_size);
                buffer_ptr += block_size;
            }
	
	        // 写入文件末尾
            if (!Encrypt.encrypt(ref szBuffer, szBlock,
                StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_TABLE, 3),
                (uint)EMCryptType.CRYPT_TYPE_1))
            {
        		return false;
	        }

	        // block_table
            m_fsPkg.Write(szBuffer, 0, (int)szBlock);

	        m_filePos += szBlock;

	        return true;
        }

        /// <summary>
        /// Inserts item in key order, or overwrites the entry that already has its key, so each key
        /// appears once. Example: with three entries and a key between the second and third,
        /// SearchHashPos returns -3 and -(-3)-1 = 2 is the insert position.
        /// </summary>
        bool AddHashItem(PkgHash item)
        {
            int pos = SearchHashPos(item.key);

            if (pos < 0)
            {
                pos = -pos - 1;

                if (pos < m_aHash.Count)
                {
                    m_aHash.Insert(pos, item);
                }
                else
                {
                    m_aHash.Add(item);
                }
            }
            else
            {
                m_aHash[pos] = item;
            }

            return true;
        }
	
        /// <summary>
        /// Removes the entry with item's key only if it points at the same block; a missing key
        /// counts as success and a different block as failure.
        /// </summary>
        bool RemoveHashItem(PkgHash item)
        {
            int pos = SearchHashPos(item.key);

            if (pos < 0)
            {
                return true;
            }

            if (m_aHash[pos].blkIndex == item.blkIndex)
            {
                m_aHash.Remove(m_aHash[pos]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Binary search of the sorted hash list using PkgHashKey comparisons. Returns the index on
        /// a match, else -(insert position) - 1, which is negative even for position 0 (-1), so the
        /// sign tells found from not found.
        /// </summary>
        int SearchHashPos(PkgHashKey key)
        {
            int leftpos = 0;
            int rightpos = m_aHash.Count - 1;

            while (leftpos <= rightpos)
            {
                int midpos = (leftpos + rightpos) / 2;

                if (key == m_aHash[midpos].key)
                {
                    return midpos;
                }
                else if (key < m_aHash[midpos].key)
                {
                    rightpos = midpos - 1;
                }
                else
                {
                    leftpos = midpos + 1;
                }
            }

            return -leftpos - 1;
        }

        /// <summary>
        /// Same as ReadBlockTable for the hash table at htOff with the KEY_HASH_TABLE key. File
        /// order is kept, so SearchHashPos depends on the table having been written sorted, which
        /// WriteHashTable does from the sorted list.
        /// </summary>
        bool ReadHashTable(ref PkgHeader header, CStream stream)
	    {
            if (stream == null || !stream.IsOpen())
            {
                return false;
            }

            stream.Seek((int)header.htOff, SeekOrigin.Begin);

            uint count = header.htSize / (uint)Api.Size(typeof(PkgHash)); // hash count
            byte[] szHash = new byte[header.htSize];

            // 读hash tables

            if ((stream.Read(szHash, 0, (int)header.htSize) <= 0) ||
                !Encrypt.decrypt
                (
                    ref szHash,
                    header.htSize,
                    StringHash.hashString(EMPkgStruct_Def.KEY_HASH_TABLE, 3),
                    (uint)EMCryptType.CRYPT_TYPE_1
                ))
            {
                return false;
            }

            m_aHash.Clear();
            int cur_stru = 0;
            int structsize = Marshal.SizeOf( typeof(PkgHash) );
            IntPtr ptr = Marshal.AllocHGlobal( structsize );
            for (int i = 0; i < count; ++i)
            {
                PkgHash hashtable = new PkgHash();
                try
                {
                    Marshal.Copy(szHash, cur_stru, ptr, structsize );
                    hashtable = (PkgHash)Marshal.PtrToStructure(ptr, typeof(PkgHash));
                }
                catch
                {
                    Help_Update.WarningLn("PkgOperation ReadHashTable PtrToStructure Fail");
                    return false;
                }
                cur_stru += Marshal.SizeOf(typeof(PkgHash));

                m_aHash.Add(hashtable);
            }

            Marshal.FreeHGlobal( ptr );

            return true;
        }

        /// <summary>
        /// Serializes the sorted hash list, encrypts it and writes it right after the block table;
        /// m_filePos then marks the package end that RewriteHeader stores as pkgSize.
        /// </summary>
        bool WriteHashTable()
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            int hash_size = Api.Size(typeof(PkgHash));
            uint szHash = (uint)(hash_size * m_aHash.Count);

            // 记录起始位置
            m_header.htOff = m_filePos;

            // 记录使用大小
            m_header.htSize = szHash;

            // 分配内存空间
            byte[] szBuffer = new byte[szHash];

            // 创建缓冲
            int buffer_ptr = 0;
            for (int i = 0; i < m_aHash.Count; ++i)
            {
                byte[] by = Api.StructToBytes(m_aHash[i]);

                System.Buffer.BlockCopy(by, 0, szBuffer, buffer_ptr, hash_size);
                buffer_ptr += hash_size;
            }

            // 写入文件末尾
            if (!Encrypt.encrypt(
                ref szBuffer,
                szHash,
                StringHash.hashString(EMPkgStruct_Def.KEY_HASH_TABLE, 3),
                (uint)EMCryptType.CRYPT_TYPE_1
                ))
            {
                return false;
            }

            m_fsPkg.Write(szBuffer, 0, (int)szHash);

            m_filePos += szHash;

	        return true;
        }

        /// <summary>
        /// Checks id and version, then the layout: blockOff equals the header size, the list starts
        /// at lstOff, the block table at btOff and the hash table at htOff ending exactly at
        /// pkgSize, with both tables nonempty and whole multiples of their record sizes. Example:
        /// lstOff 40, btOff 100, btSize 60, htOff 160, htSize 40 and pkgSize 200 pass with a header
        /// of at most 40 bytes if the record sizes divide 60 and 40.
        /// </summary>
        bool IsValidHeader(PkgHeader header)
        {
            byte[] id_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_ID);
            uint id = System.BitConverter.ToUInt32(id_byte, 0);
            byte[] ver_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_VER);
            uint ver = System.BitConverter.ToUInt32(ver_byte, 0);
    	    return
    		    header.id == id 
    			    &&
    		    header.ver == ver 
    			    &&
    		    header.blockOff == (uint)Api.Size(typeof(PkgHeader))
    			    &&
    		    header.pkgSize > (uint)Api.Size(typeof(PkgHeader)) 
    			    &&
    		    header.lstOff >= header.blockOff 
    			    &&
    		    header.lstOff < header.btOff
    			    &&
    		    header.btOff > header.lstOff && header.btOff < header.htOff 
    			    &&
    		    header.btSize > 0 && header.btSize == (header.htOff - header.btOff)
    			    &&
    		    0 == (header.btSize % (uint)Api.Size(typeof(PkgBlock)))
    			    &&
    		    header.htOff > header.btOff && header.htOff < header.pkgSize
    			    &&
    		    header.htSize > 0 && header.htSize == (header.pkgSize - header.htOff)
    			    &&
    		    0 == (header.htSize % (uint)Api.Size(typeof(PkgHash)));
        }

        /// <summary>
        /// Fills id, version, pkgSize (the current cursor), blockOff and a zero reserved field and
        /// writes the header at the start; reserved 0 also clears the flag set by SetUpdatingFlag.
        /// The result compares stream length before and after the write with the header size;
        /// FlushPackage ignores it.
        /// </summary>
        bool RewriteHeader()
        {
            if (m_fsPkg == null || !m_fsPkg.IsOpen())
            {
                return false;
            }

            // 构造头部
            byte[] id_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_ID);
            uint id = System.BitConverter.ToUInt32(id_byte, 0);
            byte[] ver_byte = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_VER);
            uint ver = System.BitConverter.ToUInt32(ver_byte, 0);

            m_header.id = id;
            m_header.ver = ver;
            m_header.pkgSize = m_filePos;
            m_header.blockOff = (uint)Api.Size(typeof(PkgHeader));
            m_header.reserved = 0;
            
            m_fsPkg.SeekToBegin();
            byte[] by = Api.StructToBytes(m_header);
            uint length = m_fsPkg.Length;
            m_fsPkg.Write(by, 0, by.Length);
            uint addtedlength = m_fsPkg.Length;
            return ((addtedlength - length) == by.Length);
        }

        /// <summary>
        /// Directory callback for BrowseDirectory; always returns true and adds nothing.
        /// </summary>
        bool DIRPROC( string absoluteDir, string relativeDir, object userdata)
        {
	        return true;
        }

        /// <summary>
        /// File callback: userdata is the PkgOperation passed to BrowseDirectory, and the file at
        /// absoluteDir is added under the name relativeDir, replacing any stream of that name,
        /// without flushing.
        /// </summary>
        bool FILEPROC( string absoluteDir, string relativeDir, object userdata)
        {
	        if(userdata == null)
            {
		        return false;
            }

	        PkgOperation pOperation = (PkgOperation)userdata;
	
	        return pOperation.InnerAddStream(relativeDir, absoluteDir, true, false) ;
        }

        /// <summary>
        /// Fraction of pkgSize not taken up by stored stream bytes (the sum of cSize over all
        /// blocks, list and removed ones included): header, BlockInfo records, tables and bytes
        /// left behind by replaced streams. Example: pkgSize 1000 and a cSize total of 700 give
        /// 0.3.
        /// </summary>
        public float CalcSegmentRatio()
        {
            int total = 0;
            for (int i = 0; i < m_aBlock.Count; ++i)
            {
                PkgBlock block = m_aBlock[i];
                total += (int)block.cSize;
            }
            return (m_header.pkgSize - total) / (float)m_header.pkgSize;
        }

        /// <summary>
        /// Returns an array of at least new_size bytes and updates buffer_size. A null buffer is
        /// first replaced by 5 MiB; a larger need allocates new_size plus half of it, so 8 MiB
        /// gives 12 MiB. A new array does not keep the old contents.
        /// </summary>
        public static byte[] ReserveBuffer(byte[] buffer, ref int buffer_size, int new_size)
        {
            if (buffer == null)
            {
                buffer_size = 5 * 1024 * 1024;
                buffer = new byte[buffer_size];
            }
        
            if (new_size > buffer_size)
            {
                buffer_size = new_size + (new_size >> 1);
                buffer = null;
                buffer = new byte[buffer_size];
            }

            return buffer;
        }

        /// <summary>
        /// Gets a scratch array of at least new_size bytes from ReserveBuffer, with m_size as its
        /// size record.
        /// </summary>
        private byte[] RequestCommonBuffer(int new_size)
        {
            return ReserveBuffer(m_buffer, ref m_size, new_size);
        }

        /// <summary>
        /// Rewrites filename compactly: every existing stream is copied into a .seg.mpk file beside
        /// it, then the original is renamed to .old.mpk, the new file moved into its place and the
        /// old one deleted. A mask of -1 keeps each stream's source crypt or compress bits, other
        /// values force them, and extensions listed in ignoreCompExtList turn compression off.
        /// Removed streams and the list file are not copied. A copy error deletes the temporary
        /// file and returns its code.
        /// </summary>
        public static EMPkgResult  CleanPackage(string filename, int cryptMask, int compressMask, 
            PKGPROC proc, float ratioWaterLine, string ignoreCompExtList)
        {
            EMPkgResult ret = EMPkgResult.PR_OK;

            if (filename == string.Empty)
            {
                return EMPkgResult.PR_ERR_PARAM;
            }

            CPath srcPath = new CPath(filename, true);
            // Temporary and old file names sit in the same folder, built from the parent dir and
            // the file title.
            string removePath =  srcPath.getParentDir();
            removePath += "//";
            removePath += srcPath.getFileTitle();
            string removePath1 = removePath;
            removePath1 += ".old.mpk";
            string tempPath = removePath;
            tempPath += ".seg.mpk";

            // open package
            CFileStream pFileStream = new CFileStream(filename);
            CFileStream pFileStream1 =  new CFileStream(tempPath);

            string ignoreList = "";
            // build up ignore list
            if (!(ignoreCompExtList == string.Empty))
            {
                // A trailing '.' closes the last extension so every entry is delimited on both
                // sides: ".png.jpg" becomes ".png.jpg.".
                ignoreList = ignoreCompExtList;
                ignoreList += '.';
                // transform to lower
                ignoreList = ignoreList.ToLower();
            }

            // read package and create temporary package
            PkgOperation srcPkg = new PkgOperation();
            if (!srcPkg.OpenPackage(filename))
                return EMPkgResult.PR_ERR_OPEN_PACKAGE;

            PkgOperation dstPkg = new PkgOperation();
            if (
                !dstPkg.CreatePackage(string.Empty, tempPath, 
                                            EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY)
                )
            {
                return EMPkgResult.PR_ERR_CREATE_PACKAGE;
            }
            // config the pkgOperation
            dstPkg.SetRatioWaterLine(ratioWaterLine);

            // copy every file every time
            // move
            List<String> info = srcPkg.GetFileList();

            uint count = (uint)(info.Count - 1);
            uint current = 0;

            // read every file and write it to temporary package
            byte[] szBuffer = null;
            int buffer_size = 0;

            for (int i = 0; i < info.Count; ++i)
            {
                // filename
                string name = info[i];
                if (name == EMPkgStruct_Def.PKG_LIST_FILE_NAME)
                    continue;

                // open stream
                CStream pStrm = srcPkg.OpenStream(name);
                if (pStrm == null)
                    continue;

                PkgBlock srcBlock = srcPkg.GetStreamInfo(name);
                // Source masks come from flag bits 12-15 and 8-11: flags 0x2100 give crypt 2 and
                // compress 1.
                uint srcCryptmask = (srcBlock.flags & 0xF000) >> 12;
                uint srcCompmask = (srcBlock.flags & 0x0F00) >> 8;

                if (!pStrm.Open(273u))
                {
                    ret = EMPkgResult.PR_ERR_OPEN_STREAM;
                    break;
                }

                // create save buffer （we can get size of this stream from srcPkg
                uint size = pStrm.Length;
                szBuffer = ReserveBuffer(szBuffer, ref buffer_size, (int)size);
                if (size > 0 && pStrm.Read(szBuffer, 0, (int)size) <= 0)
                {
                    ret = EMPkgResult.PR_ERR_READ_STREAM;
                    break;
                }

                // -1 keeps the source stream's mask.
                uint dstCryptmask = (cryptMask == -1) ? srcCryptmask : (uint)cryptMask;
                uint dstCompmask = (compressMask == -1) ? srcCompmask : (uint)compressMask;

                // build up ignoreExt-string
                if (dstCompmask != 0)
                {
                    if (ignoreList != string.Empty)
                    {
                        // An extension "JPG" becomes ".jpg." and matches ".png.jpg." by substring
                        // search.
                        CPath _path = new CPath(name, true);
                        string extName = _path.getFileExt();
                        extName = extName.Insert(0, ".");
                        extName += '.';
                        // to lower
                        extName = extName.ToLower();
                        if (ignoreList.IndexOf(extName) >= 0)
                        {
                            dstCompmask = 0;
                        }
                    }
                }

                // add stream to temporary package
                dstPkg.SetCryptMask(dstCryptmask);
                dstPkg.SetCompressMask(dstCompmask);

                MemoryStream memoryStream = new MemoryStream(szBuffer, 0, (int)size, true, true);
                // No flush per stream; the one flush happens after all copies.
                if (!dstPkg.AddStream(name, memoryStream, size, true, false))
                {
                    ret = EMPkgResult.PR_ERR_WRITE_STREAM;
                    break;
                }

                // process notice
                if (proc != null)
                {
                    proc(name, ++current, count, dstPkg.GetStreamInfo(name));
                }

                memoryStream.Close();
                memoryStream.Dispose();
                szBuffer = null;
            }

            if (ret != EMPkgResult.PR_OK)
            {
                if (CFile.Exists(tempPath))
                {
                    CFile.Delete(tempPath);
                }
                return ret;
            }

            szBuffer = null;
            srcPkg.ClosePackage();
            // The flush writes the destination's list, tables and header before the files are
            // swapped.
            dstPkg.FlushPackage();
            dstPkg.ClosePackage();

            // overwrite the original package .
            CFile.Move(filename, removePath1);
            // 必要的话检查是否正确move
            if (!CFile.Exists(removePath1))
            {
                Help_Update.WarningLn("MoveFile1 failed, file:" + filename);
                return EMPkgResult.PR_ERR_RENAME_FILE;
            }
            
            CFile.Move(tempPath, filename);
            // 必要的话检查是否正确move
            if (!CFile.Exists(filename))
            {
                Help_Update.WarningLn("MoveFile2 failed, file:" + tempPath);
                return EMPkgResult.PR_ERR_RENAME_FILE;
            }

            // The old copy is deleted only after the new file is confirmed in place.
            if (CFile.Exists(removePath1))
            {
                CFile.Delete(removePath1);
            }
            // 必要的话检查是否正确删除
            if (CFile.Exists(removePath1))
            {
                Help_Update.WarningLn("DeleteFile failed, file:" + removePath1);
                return EMPkgResult.PR_ERR_DELETE_FILE;
            }

            return ret;
        }

        /// <summary>
        /// Result of the most recent coroutine run on this instance.
        /// </summary>
        public bool GetRet()
        {
            return m_bRet;
        }
    }
}
}
