/*
 * Provides byte-level ciphers, opening of disk files from a flag word, and a registry of file
 * systems that are searched in order. Encrypt keeps a table of mask-tagged cipher pairs: encrypt
 * applies each entry whose mask bits are all set in the requested mask in ascending order, and
 * decrypt applies them in descending order. CFileEngine holds an ordered list of IFileSystem
 * instances, which are directories or .mpk packages on disk or in memory. Open and Request ask
 * each file system in list order and take the first that answers, and Open falls back to a plain
 * file on disk. GetFileEngine creates a single engine lazily and Close discards it.
 */
using System;
using calrivio.Common;
using System.IO;
using System.Collections.Generic;

namespace calrivio.FileSystem
{
    public class Encrypt
    {
        //===================================

        const UInt32 CRYPT_TYPE_MAP = 0x00000002;	//密文映射
        const UInt32 CRYPT_TYPE_XOR = 0x00000004;	//异或加密
        /// <summary>
        /// An index, not a mask: registerCrypt and unregisterCrypt start scanning the table at
        /// entry 4.
        /// </summary>
        const UInt32 CRYPT_TYPE_USER_INDEX = 0x00000004;	//自定义加密方法
        /// <summary>
        /// Covers the masks 1 &lt;&lt; 4 through 1 &lt;&lt; 7 that registerCrypt gives to entries 4
        /// to 7.
        /// </summary>
        const UInt32 CRYPT_TYPE_USER_MASK = 0x000000F0;	// 自定义加密mask

        //===================================
        static readonly byte[] encode_buf = {
		 74,   4,  13, 175, 180, 207,  18, 206,  26,  55,  97,  57,  96, 149, 190,  37,
		228, 110, 252,  27, 231,  73, 230, 103, 246, 197, 203,  47,  39, 212, 104, 178,
		  1,  82, 208,  70,  17,  32, 251, 157, 169,   2, 245, 143,  61, 130, 211, 255,
		 11, 184, 242,  77, 142, 129,  44, 171,  95, 196,  65,  41,  64, 250, 192, 191,
		 51,  16,  33,  22, 176, 113, 131, 150, 141,  43,  35,  59, 249, 193, 229, 114,
		226,  28,  38, 240, 115,  54,  99,  86,  49,  78, 107,  85,  98, 121, 198, 145,
		  0,  53, 177,  42, 166,  66, 223, 235,  60,  81, 234, 151,  87, 148, 140, 128,
		 52,  92, 210, 118, 164, 233, 133, 232, 187, 120, 224, 181, 173,  15, 135, 112,
		221, 174, 244, 217, 102,  84, 111, 204,  76, 119,  62, 205, 241, 117,  10, 161,
		 40, 155, 154, 126,  75, 152, 153,  71, 254, 165, 247, 183, 163, 225, 159, 188,
		147,  68,  58,   8, 137,  34, 238, 185,  69, 214,   6,   9, 201, 189,  20,  12,
		182,  94, 156, 122, 101,  89, 170,  25,  91, 124,  24,  67, 146,  19,  21, 123,
		237, 213, 199,  23, 239, 134, 144, 194, 116, 100, 243, 220, 108,  56,   5,  29,
		200,  14, 236, 106,  50, 218, 215, 195, 219, 139,  36, 179,  93,  46, 186, 162,
		216,   3, 136, 125, 127, 105, 138, 253, 202,  79,  48, 158, 160, 209,  90,  83,
		222,  63, 132, 172, 248, 167,  45,  31,  30, 227,  88,  80, 109,  72,   7, 168 };

        static readonly byte[] decode_buf = {
		 96, 32, 41, 225, 1, 206, 170, 254, 163, 171, 142, 48, 175, 2, 209, 125,
		 65, 36, 6, 189, 174, 190, 67, 195, 186, 183, 8, 19, 81, 207, 248, 247,
		 37, 66, 165, 74, 218, 15, 82, 28, 144, 59, 99, 73, 54, 246, 221, 27,
		 234, 88, 212, 64, 112, 97, 85, 9, 205, 11, 162, 75, 104, 44, 138, 241,
		 60, 58, 101, 187, 161, 168, 35, 151, 253, 21, 0, 148, 136, 51, 89, 233,
		 251, 105, 33, 239, 133, 91, 87, 108, 250, 181, 238, 184, 113, 220, 177, 56,
		 12, 10, 92, 86, 201, 180, 132, 23, 30, 229, 211, 90, 204, 252, 17, 134,
		 127, 69, 79, 84, 200, 141, 115, 137, 121, 93, 179, 191, 185, 227, 147, 228,
		 111, 53, 45, 70, 242, 118, 197, 126, 226, 164, 230, 217, 110, 72, 52, 43,
		 198, 95, 188, 160, 109, 13, 71, 107, 149, 150, 146, 145, 178, 39, 235, 158,
		 236, 143, 223, 156, 116, 153, 100, 245, 255, 40, 182, 55, 243, 124, 129, 3,
		 68, 98, 31, 219, 4, 123, 176, 155, 49, 167, 222, 120, 159, 173, 14, 63,
		 62, 77, 199, 215, 57, 25, 94, 194, 208, 172, 232, 26, 135, 139, 7, 5,
		 34, 237, 114, 46, 29, 193, 169, 214, 224, 131, 213, 216, 203, 128, 240, 102,
		 122, 157, 80, 249, 16, 78, 22, 20, 119, 117, 106, 103, 210, 192, 166, 196,
		 83, 140, 50, 202, 130, 42, 24, 154, 244, 76, 61, 38, 18, 231, 152, 47 };
        //===================================

        #region  memory

        static bool encode_map(ref byte[] buf, UInt32 len, UInt32 key)
        {
            // Replaces each of the first len bytes with the encode_buf entry at that byte's value.
            // len must not exceed buf.Length, or the indexing throws.
            for (int i = 0; i < len; i++)
                buf[i] = encode_buf[buf[i]];
            return true;
        }

        static bool decode_map(ref byte[] buf, UInt32 len, UInt32 key)
        {
            // Same substitution as encode_map, but looked up in decode_buf.
            for (int i = 0; i < len; i++)
                buf[i] = decode_buf[buf[i]];
            return true;
        }
        #endregion

        #region  Encrypt
        public static bool encrypt(ref byte[] buffer, UInt32 size, UInt32 key, UInt32 mask)
        {
            // A null or empty buffer fails, while a zero mask succeeds without changing anything.
            if (buffer == null || size == 0)
            {
                return false;
            }
            if (mask == 0)
            {
                return true;
            }

            bool bRet = false;
            // Index 0 holds the empty entry with mask 0 and is skipped; encrypt runs the entries in
            // ascending index order and decrypt undoes them in descending order.
            for (int i = 1; i < g_cryptFuncTable.Length; ++i)
            {
                // An entry matches only when all of its mask bits are in mask. For mask 6 both the
                // map entry (2) and the XOR entry (4) match, so encrypt maps and then XORs, while
                // decrypt XORs and then maps. Any function that fails stops the loop and returns
                // false.
                if ((mask & g_cryptFuncTable[i].mask) == g_cryptFuncTable[i].mask)
                {
                    bRet = true;
                    CRYPT_FUNS encode = g_cryptFuncTable[i].encrypt;
                    if (encode != null && !encode(ref buffer, size, key))
                        return false;
                }
            }

            return bRet;
        }

        public static bool decrypt(ref byte[] buffer, UInt32 size, UInt32 key, UInt32 mask)
        {
            if (buffer == null || size == 0)
            {
                return false;
            }
            if (mask == 0)
            {
                return true;
            }

            bool bRet = false;
            for (int i = g_cryptFuncTable.Length - 1; i >= 1; --i)
            {
                if ((mask & g_cryptFuncTable[i].mask) == g_cryptFuncTable[i].mask)
                {
                    bRet = true;
                    CRYPT_FUNS decode = g_cryptFuncTable[i].decrypt;
                    if (decode != null && !decode(ref buffer, size, key))
                        return false;
                }
            }
            return bRet;
        }
        #endregion

        #region  CRYPT_TABLE

        /// <summary>
        /// Entries 1 and 2 hold the built-in ciphers, and StringHash.makeMap serves both directions
        /// of entry 2. Entries 3 to 7 start empty with mask 0, and registerCrypt fills them from
        /// entry 4 upward.
        /// </summary>
        static CryptFunsTable[] g_cryptFuncTable = {
		new CryptFunsTable(){mask = 0, encrypt = null, decrypt = null},
		new CryptFunsTable(){mask = CRYPT_TYPE_MAP, encrypt = encode_map, decrypt = decode_map},
		new CryptFunsTable(){mask = CRYPT_TYPE_XOR, encrypt = StringHash.makeMap, decrypt = StringHash.makeMap},
		new CryptFunsTable(),
		new CryptFunsTable(),	// user define function table.
		new CryptFunsTable(),
		new CryptFunsTable(),
		new CryptFunsTable()
		};

        private static int registerCrypt(CRYPT_FUNS encryptFuns, CRYPT_FUNS decryptFuns)
        {
            if (encryptFuns == null || decryptFuns == null)
            {
                return 0;
            }

            // Takes the first entry from 4 upward that has no functions and gives it mask 1 <<
            // index, then returns that mask: successive registrations get 0x10, 0x20, 0x40 and
            // 0x80. It returns 0 if either function is null and -1 once entries 4 to 7 are all
            // taken.
            for (int iIndex = (int)CRYPT_TYPE_USER_INDEX; iIndex < g_cryptFuncTable.Length; ++iIndex)
            {
                if (g_cryptFuncTable[iIndex].encrypt == null && g_cryptFuncTable[iIndex].decrypt == null)
                {
                    g_cryptFuncTable[iIndex].mask = (UInt32)1 << iIndex;
                    g_cryptFuncTable[iIndex].encrypt = encryptFuns;
                    g_cryptFuncTable[iIndex].decrypt = decryptFuns;

                    return (int)g_cryptFuncTable[iIndex].mask;
                }
            }

            return -1;
        }

        private static bool unregisterCrypt(UInt32 mask)
        {
            // Only the 0xF0 bits count, so the built-in entries 1 and 2 are never cleared. Every
            // user entry whose mask lies within the given bits is cleared; for example, 0x30
            // clears entries 4 and 5. The method returns true whether or not anything matched.
            mask &= CRYPT_TYPE_USER_MASK;
            if (mask == 0x00000000)
            {
                return false;
            }

            for (UInt32 iIndex = CRYPT_TYPE_USER_INDEX; iIndex < g_cryptFuncTable.Length; ++iIndex)
            {
                if ((mask & g_cryptFuncTable[iIndex].mask) == g_cryptFuncTable[iIndex].mask)
                {
                    g_cryptFuncTable[iIndex].mask = 0;
                    g_cryptFuncTable[iIndex].encrypt = null;
                    g_cryptFuncTable[iIndex].decrypt = null;
                }
            }

            return true;
        }

        private static int getCryptCount()
        {
            // Starts at 1 for entry 0 and adds one for each later entry that has a function. With
            // only the built-in entries set, it returns 3.
            int iRet = 1;
            for (int i = 1; i < g_cryptFuncTable.Length; ++i)
            {
                if (g_cryptFuncTable[i].encrypt != null || g_cryptFuncTable[i].decrypt != null)
                    ++iRet;
            }
            return iRet;
        }

        #endregion
    }


    public class CFileEX
    {
        public static FileStream Open(string path, UInt32 flags)
        {
            FileAccess faccess = FileAccess.ReadWrite;
            FileMode fmode = FileMode.OpenOrCreate;
            FileShare fshare = FileShare.None;

            // Bit 1 asks for read and bit 2 for write. Both together give ReadWrite, bit 2 alone
            // gives Write, and with neither set the access stays ReadWrite.
            if ((flags & 1) == 1)
                faccess = FileAccess.Read;
            if ((flags & 2) == 2)
                if (faccess == FileAccess.Read)
                {
                    faccess = FileAccess.ReadWrite;
                }
                else
                {
                    faccess = FileAccess.Write;
                }
            // Bit 16 shares reading and bit 32 shares writing. With both set the later check wins,
            // so only writing is shared.
            if ((flags & 16) == 16)
                fshare = FileShare.Read;
            if ((flags & 32) == 32)
                fshare = FileShare.Write;

            // Bit 256 requires an existing file and takes precedence over 512; otherwise the file
            // is created if it is missing. Example: 273 = 256 + 16 + 1 opens an existing file
            // read-only and shares reads.
            if ((flags & 256) == 256)
                fmode = FileMode.Open;
            else if ((flags & 512) == 512)
                fmode = FileMode.OpenOrCreate;

            FileStream stream = null;
            try
            {
                stream = File.Open(path, fmode, faccess, fshare);
            }
            catch (Exception exc)
            {
                // Any exception from File.Open is logged together with the mode, access and share
                // that were used, and the caller gets null.
                Help_Update.ErrorLn("CreateFile '" + path + "' failed, error id=" + exc.ToString() + ", mode=" + fmode + ", access=" + faccess + "share =" + fshare);
                return null;
            }

            return stream;
        }
    }

	//-----------------------------------------------------------------------------------

	internal class CFileEngine
	{
		/// <summary>
		/// Index 0 is asked first, so inserting a file system at a low index gives it priority over
		/// those added before it.
		/// </summary>
		private List<IFileSystem>		m_listStreamSystem = null;
		/// <summary>
		/// Guards the list changes made by AddFindPath, AddMemoryPkg, RemoveFileSystem and
		/// InsertFileSystem. Release sets it to null, so those methods cannot be used on a released
		/// engine.
		/// </summary>
		private CMutex					m_mutex = null;

		public CFileEngine()
		{
			m_listStreamSystem = new List<IFileSystem>();
			m_mutex = new CMutex();
		}

		public void Release()
		{
			for (int i = 0; i < m_listStreamSystem.Count; i++)
			{
				// Each non-null file system is released before the list is cleared.
				IFileSystem fs = m_listStreamSystem[i];
				if (fs != null)
				{
					fs.Release();
					fs = null;
				}
			}
			m_listStreamSystem.Clear();

			m_mutex = null;
		}

		// manager
		public IFileSystem AddFindPath(string pPath, bool isEncode = false)
		{
			m_mutex.Lock();
			// The file system is opened while the lock is held and then appended last, so it is
			// searched after all existing ones. A path that fails to open adds nothing and returns
			// null.
			IFileSystem iFsys = OpenFileSystem(pPath, isEncode);
			if (iFsys != null)
				m_listStreamSystem.Add(iFsys);
			m_mutex.Unlock();
			return iFsys;
		}

		public IFileSystem AddMemoryPkg(byte[] data)
		{
			m_mutex.Lock();
			// Appended after the existing entries; returns null when the bytes do not open as a
			// package.
			IFileSystem iFsys = OpenFileSystemFromMemory(data);
			if (iFsys != null)
				m_listStreamSystem.Add(iFsys);
			m_mutex.Unlock();
			return iFsys;
		}

		public bool Request(string streamName, IAsyncStreamSink sink, object userdata = null, UInt32 priority = 0)
		{
			for (int i = 0; i < m_listStreamSystem.Count; i++)
			{
				IFileSystem fs = m_listStreamSystem[i];
				if (fs!=null)
				{
					// The first file system whose Request returns true ends the search; false
					// means no file system accepted the name.
					if (fs.Request(streamName, sink, userdata, priority))
					{
						return true;
					}
				}
			}

			return false;
		}

		// io
		public CStream Open(string pFileName, UInt32 flags = 273)
		{
			int i = 0;
			IFileSystem iFsys;
			CStream stream;

			// search from path list
			for (; i < m_listStreamSystem.Count; i++)
			{
				iFsys = m_listStreamSystem[i];
				if (iFsys != null)
				{
					stream = iFsys.Get(pFileName);
					if (stream == null)
					{
						continue;
					}

					// A stream that a file system returns but that fails to open is released, and
					// the search moves on to the next file system.
					if (stream.Open(flags))
					{
						return stream;
					}
					else
					{
						stream.Release();
						stream = null;
					}
				}
			}

			// Only when no file system supplies a stream that opens is the name resolved to a full
			// path and opened directly from disk.
			CPath path = new CPath(pFileName, true, 0, 0);
			CPath.ToggleFullPath(ref path);
			if (CPath.IsFile(path.str))
			{
				CFileStream pFileStream = new CFileStream();
				pFileStream.SetPath(path.str);
				if (pFileStream.Open(flags))
				{
					return pFileStream;
				}
				else
				{
					pFileStream.Release();
					pFileStream = null;
				}
			}
			
			return null;
		}

		public CStream Open(IFileSystem pStreamSystem, string pFileName, UInt32 flags = 273)
		{
			CStream stream;

			// Asks only the given file system, with no fallback to disk; pStreamSystem must not be
			// null.
			stream = pStreamSystem.Get(pFileName);
			if (stream != null)
			{
				if (stream.Open(flags))
				{
					return stream;
				}
				else
				{
					stream.Release();
					stream = null;
				}
			}

			return null;
		}

		// check
		public bool IsExist(string pFileName)
		{
			// search from path list
			for (int i = 0; i < m_listStreamSystem.Count; i++)
			{
				IFileSystem iFsys = m_listStreamSystem[i];
				if (iFsys != null)
				{
					if (iFsys.Find(pFileName))
					{
						return true;
					}
				}
			}

			// The disk check uses pFileName as given, without the full-path conversion that Open
			// applies.
			if (CPath.IsFile(pFileName)) return true;
			return false;
		}

		public void RemoveFileSystem(IFileSystem fs)
		{
			m_mutex.Lock();
			for (int i = 0; i < m_listStreamSystem.Count; i++)
			{
				IFileSystem curr = m_listStreamSystem[i];
				// Compares by reference, and only the first match is removed.
				if (curr == fs)
				{
					m_listStreamSystem.Remove(fs);
					break;
				}
			}
			m_mutex.Unlock();
		}

		public void InsertFileSystem(IFileSystem fs, int index)
		{
			if (fs == null)
			{
				return;
			}

			m_mutex.Lock();
			// An index outside 0 to Count - 1 appends, so both Count and -1 add at the end; a null
			// fs is ignored before this point.
			if (index >= 0 && index < m_listStreamSystem.Count)
			{
				m_listStreamSystem.Insert(index, fs);
			}
			else
			{
				m_listStreamSystem.Add(fs);
			}
			m_mutex.Unlock();
		}

		//-------------------------------------------------------------------  

		private static CFileEngine s_fe = null;

		public static CFileEngine GetFileEngine()
		{
			// The shared engine is created on first use without locking. After Close, the next
			// call creates a fresh, empty engine.
			if (s_fe == null)
				s_fe = new CFileEngine();

			return s_fe;
		}

		public static bool Close()
		{
			if (s_fe == null)
			{
				return true;
			}

			// Releases every registered file system and forgets the engine; with no engine, Close
			// does nothing and still returns true.
			s_fe.Release();
			s_fe = null;
			return true;
		}

		public static IFileSystem OpenFileSystem(string szPath, bool isEncode = false)
		{
			if (szPath == null || szPath.Length <= 0)
				return null;

			IFileSystem iFileSystem = null;
			CPath path = new CPath(szPath, true, 0, 0);
			CPath.ToggleFullPath(ref path);

			// A directory becomes a CStdFileSystem that carries the isEncode setting. A file is
			// accepted as a CPkgFileSystem only if its full path ends in ".mpk" with exactly that
			// case, so isEncode affects directories only.
			if (CPath.IsDirectory(path.str))
			{
				CStdFileSystem pStdFs = new CStdFileSystem();
				if (pStdFs != null) pStdFs.SetEncode(isEncode);
                iFileSystem = pStdFs;
			}
			else if (CPath.IsFile(path.str))
			{
				string format = path.str.Substring(path.str.Length - 4, 4);
				if (String.Compare(format, ".mpk") == 0)
				{
					iFileSystem = new CPkgFileSystem();
				}
			}

			// 使用文件系统流打开
			if (iFileSystem == null || !iFileSystem.Open(path.str))
			{
				// Unsupported paths and failed opens both end here: a file system that was created
				// is released before the error is logged and null is returned.
				if (iFileSystem != null)
					iFileSystem.Release();
				iFileSystem = null;
                Help_Update.ErrorLn("OpenFileSystem failed: " + path.str);
			}

			return iFileSystem;
		}

		public static IFileSystem OpenFileSystemFromMemory(byte[] data)
		{
			// Data shorter than a PkgHeader is rejected before any file system is created. If the
			// package fails to open, the instance is released and null is returned.
			if (data == null || data.Length < Api.Size(typeof(PkgHeader)))
				return null;

			CPkgFileSystem pPkgFileSystem = new CPkgFileSystem();
			if (pPkgFileSystem == null)
				return null;

			// 使用文件系统流打开
			if (!pPkgFileSystem.Open(data))
			{
				pPkgFileSystem.Release();
				pPkgFileSystem = null;
			}

			return pPkgFileSystem;
		}

        public static MemoryStream ReadTextFileToMemoryStream(string filename, bool add_terminating_char = false)
		{
			return new MemoryStream();
		}
	}
}
