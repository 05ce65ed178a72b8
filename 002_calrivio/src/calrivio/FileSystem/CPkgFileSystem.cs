/*
 * Loads a package from a byte array or from an absolute local file path, checks its fixed-size
 * header, then reads the encrypted block table and hash table into lists of structs. Each Open
 * variant calls Close before building its stream, so tables and any owned stream from an earlier
 * package are dropped first. Each table is read whole, decrypted in place, then marshalled one
 * entry at a time and dumped to the trace log. The async read callbacks pass results on to the
 * CAsyncPkgStream given as userdata and then release it.
 */
using System;
using System.Runtime.InteropServices;
using calrivio.Common;
namespace calrivio.FileSystem
{
	public class CPkgFileSystem : IFileSystem,IAsyncFileHandler
	{
		/// <summary>
		/// Package stream; Close releases it only while m_isExternStream is false.
		/// </summary>
		CStream m_fsPkg;
		/// <summary>
		/// Filled by ReadHashTable in stored order and emptied by Close.
		/// </summary>
		System.Collections.Generic.List<PkgHash> m_aHash;
		/// <summary>
		/// Filled by ReadBlockTable in stored order and emptied by Close.
		/// </summary>
		System.Collections.Generic.List<PkgBlock> m_aBlock;
		bool m_isMemoryPkg;
		bool m_isExternStream;
		IAsyncFile m_asyncfile;
		public CPkgFileSystem ()
		{
			m_aHash = new System.Collections.Generic.List<PkgHash>();
			m_aBlock = new System.Collections.Generic.List<PkgBlock>();

		}
		
		public bool Open( byte[] data ) 
		{
			// The buffer must be strictly larger than the header, so a header-only buffer is
			// rejected before anything is released.
			if(data == null || data.Length <= Api.Size(typeof(PkgHeader))) return false;
			
			// Releases the previous package before the new memory stream replaces m_fsPkg.
			Close();
			m_isMemoryPkg = true;
			m_fsPkg = new CMemoryStream(data);
			
			m_fsPkg.SeekToBegin();
			if(!m_fsPkg.Open(273u)) 
			{
				Close();
				return false;
			}
			
			PkgHeader header = new PkgHeader();
			if( m_fsPkg.Read<PkgHeader>(ref header) <= 0 || (!IsValidHeader(ref header)) )
			{
				Help_Update.WarningLn("PkgFileSystem::open, header error:");
				Close();
				return false;
			}
			
			{
				// The block table is read first, and the hash table is read only if that succeeds,
				// because || short-circuits.
				if(!ReadBlockTable(ref header, m_fsPkg) || !ReadHashTable(ref header, m_fsPkg) )
				{
					Help_Update.WarningLn("PkgFileSystem::open, read block or hash table error:");
					Close();
					return false;
				}
			}

			return true;
		}
		
		public bool Open(CStream stream )
		{
			return true;
		}

		public bool Request(string streamName, IAsyncStreamSink sink, object userdata, uint priority)
		{
			return true;
		}
		
		public bool Open(string streamSysPath)
		{
			// These path checks run before Close, so a rejected path leaves any currently loaded
			// package untouched.
			if(streamSysPath == null || streamSysPath.Length <= 0)
			{
				return false;
			}
			// check it is a local path
			if( !CPath.IsAbsolutePath(streamSysPath) )
			{
				return false;
			}
			// check it is a valid file
			if( !CPath.IsFile(streamSysPath) )
			{
				return false;
			}
			
			Close();
			m_isMemoryPkg = false;
			m_fsPkg = new CFileStream();

			m_fsPkg.SetPath(streamSysPath);
			
			if(!m_fsPkg.Open(273u)) 
			{
				Close();
				return false;
			}
			
			PkgHeader header = new PkgHeader();
			if( m_fsPkg.Read<PkgHeader>(ref header) <= 0 || (!IsValidHeader(ref header)) )
			{
				Help_Update.WarningLn("PkgFileSystem::open, header error:"+streamSysPath);
				Close();
				return false;
			}
			
			// A nonzero low byte in reserved sends the open down the OnRestore path instead of
			// reading the two tables.
			if( (header.reserved & 0xFF) != 0x00 )
			{
				if(!OnRestore())
				{
					Help_Update.WarningLn("PkgFileSystem::open, try to restore package failed:"+streamSysPath);
					Close();
					return false;
				}
			}
			else
			{
				if(!ReadBlockTable(ref header, m_fsPkg) || !ReadHashTable(ref header, m_fsPkg) )
				{
					Help_Update.WarningLn("PkgFileSystem::open, read block or hash table error:" + streamSysPath);
					Close();
					return false;
				}
			}
			
			return true;
		}

		public bool Find(string streamName)
		{
			return true;
		}
		
		public CStream Get(string streamName)
		{
			return null;
		}
		
		/// <summary>
		/// Each step checks for null first, so Close can run on a fresh or already closed instance,
		/// and it returns true in every case.
		/// </summary>
		public bool Close()
		{
			if( m_asyncfile != null )
			{
				m_asyncfile.Release();
				m_asyncfile = null;
			}

			if( m_aHash != null )
			{
				m_aHash.Clear();
			}
			
			if( m_aBlock != null )
			{
				m_aBlock.Clear();
			}
			
			if( !m_isExternStream && m_fsPkg != null )
			{
				m_fsPkg.Release();
				m_fsPkg = null;
			}
			
			m_isMemoryPkg = false;
			return true;
		}
		
		public void Release()
		{
			
		}
		
		#region IAsyncFileHandler impl

		public void HandleReadSuccess (IAsyncFile file, ulong pos, byte[] data, int len, object userdata)
		{
			// userdata must be a CAsyncPkgStream or null; any other type makes the cast throw
			// InvalidCastException. After forwarding the data, the handler releases the stream it
			// was handed.
			CAsyncPkgStream asyncStream = (CAsyncPkgStream)userdata;
			
			if(asyncStream != null){
				asyncStream.OnReadSuccess(data, len);
				asyncStream.Release();
			}
			asyncStream = null;
		}

		public void HandleWriteSuccess (IAsyncFile file, ulong pos, int len, object userdata)
		{

		}

		public void HandleReadFailed (IAsyncFile file, uint err, ulong pos, int expect_bytes, object userdata)
		{
			// Same contract as the success path, except the stream is only told that the read
			// failed.
			CAsyncPkgStream asyncStream = (CAsyncPkgStream)userdata;
			
			if(asyncStream != null)
			{
				asyncStream.OnReadFailed();
				asyncStream.Release();
			}
			asyncStream = null;
		}

		public void HandleWriteFailed (IAsyncFile file, uint err, ulong pos, int len, object userdata)
		{

		}
		#endregion
		
		#region private interface =======================================
		
		bool OnRestore()
		{
			return true;
		}
		
		/// <summary>
		/// The first four UTF-8 bytes of PKG_ID and PKG_VER are read as uints in machine byte order
		/// and compared to the header fields. The remaining checks require the layout header, list,
		/// block table [btOff, htOff), hash table [htOff, pkgSize). For example, with btOff 100,
		/// htOff 160 and pkgSize 200, btSize must be 60 and htSize 40, and each must be a whole
		/// multiple of its entry size. pkgSize is not compared with the real stream length.
		/// </summary>
		bool IsValidHeader(ref PkgHeader header)
		{
			byte[] tmpid = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_ID);
			uint id = System.BitConverter.ToUInt32(tmpid, 0);
			
			byte[] tmpver = System.Text.Encoding.UTF8.GetBytes(EMPkgStruct_Def.PKG_VER);
			uint ver = System.BitConverter.ToUInt32(tmpver, 0);
			
			bool isValid = ( header.id == id
			        && header.ver == ver
			        && (long)header.blockOff ==  Api.Size(typeof(PkgHeader))
			        && (long)header.pkgSize > Api.Size(typeof(PkgHeader))
			        && header.lstOff >= header.blockOff
			        && header.lstOff <	header.btOff
			        && header.btOff > header.lstOff
			        && header.btOff < header.htOff
			        && header.btSize > 0
			        && header.btSize == header.htOff - header.btOff
			        && (long)header.btSize % Api.Size(typeof(PkgBlock)) == 0
			        && header.htOff > header.btOff
			        && header.htOff < header.pkgSize
			        && header.htSize > 0
			        && header.htSize == header.pkgSize - header.htOff
			     	&& (long)header.htSize % Api.Size(typeof(PkgHash)) ==0
			);
			
			return isValid;
		}
		
		bool ReadBlockTable( ref PkgHeader header , CStream stream )
		{
			stream.Seek((int)header.btOff, System.IO.SeekOrigin.Begin);
			
			// This integer division is exact because IsValidHeader already required btSize to be a
			// multiple of the entry size.
			uint blockCount = header.btSize / (uint)Api.Size(typeof(PkgBlock));

			byte[] data = new byte[header.btSize];
   
			// The list is cleared before reading, so a short read or failed decrypt returns false
			// with m_aBlock empty.
			m_aBlock.Clear();
			
			if(stream.Read(data, 0, (int)header.btSize) != (int)header.btSize
			|| !Encrypt.decrypt(ref data, header.btSize, StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_TABLE, 3), 2)
			)
			{
				return false;
			}
			
			int offset = 0;
			int length = Marshal.SizeOf(typeof(PkgBlock));
			// One unmanaged buffer is reused for every entry: each pass copies that entry's bytes
			// in, then builds the struct from the buffer.
			IntPtr ptr = Marshal.AllocHGlobal(length);
   
			for ( uint i = 0; i < blockCount; ++ i )
			{
				PkgBlock block = new PkgBlock();
				try
				{
					Marshal.Copy(data, offset, ptr, length);
					block = (PkgBlock)Marshal.PtrToStructure(ptr, typeof(PkgBlock));
				}
				catch
				{
					Help_Update.WarningLn("CPkgFileSystem ReadBlockTable PtrToStructure Fail");
					return false;
				}
    
				// offset advances by exactly one entry size, so entry i is read from byte i times
				// the entry size of the decrypted table.
				offset += Marshal.SizeOf(typeof(PkgBlock));
				m_aBlock.Add(block);
			}
			
			Marshal.FreeHGlobal(ptr);
			
			// Logs every parsed entry between begin and end markers through TRACE.WarningLn.
			string str = string.Format("BEGIN DUMP BLOCK TABLE ******************\n");
			TRACE.WarningLn(str);
			for ( uint i = 0; i < blockCount; ++i )
			{
				string tmp = string.Format("bt[{0:d}]: flags={1:d}, fSize = {2:d}, cSize ={3:d}, fOffset ={4:d}, seek = {5:d}\n",
				                           i, 
				                           m_aBlock[(int)i].flags,
				                           m_aBlock[(int)i].fSize,
				                           m_aBlock[(int)i].cSize,
				                           m_aBlock[(int)i].fOffset,
				                           m_aBlock[(int)i].seek);
				TRACE.WarningLn(tmp);
			}
			string last = string.Format("END DUMP BLOCK TABLE ********************\n");
			TRACE.WarningLn(last);
			return true;
		}
		
		bool ReadHashTable( ref PkgHeader header , CStream stream)
		{
			stream.Seek((int)header.htOff, System.IO.SeekOrigin.Begin);
			// This division is exact because the header check required htSize to be a multiple of
			// the hash entry size.
			int hashCount = (int)header.htSize / Api.Size(typeof(PkgHash));
			byte[] data = new byte[header.htSize];
			
			// Cleared before the read, as in ReadBlockTable, so any failure leaves m_aHash empty.
			m_aHash.Clear();

			// The table bytes are decrypted in place with a key derived from KEY_HASH_TABLE before
			// they are parsed.
			if(stream.Read(data, 0, (int)header.htSize) != (int)header.htSize 
			|| !Encrypt.decrypt(ref data, header.htSize, StringHash.hashString(EMPkgStruct_Def.KEY_HASH_TABLE, 3), 2)
			)
			{
				return false;
			}
			
			int offset = 0;
			int length = Marshal.SizeOf(typeof(PkgHash));
			IntPtr ptr = Marshal.AllocHGlobal(length);
   
			// Read the hash fragment header
			for ( int i = 0; i < hashCount; ++ i )
			{
				PkgHash hash = new PkgHash();

				try
				{
					Marshal.Copy(data, offset, ptr, length);
					hash = (PkgHash)Marshal.PtrToStructure(ptr, typeof(PkgHash));
				}
				catch
				{
					Help_Update.WarningLn("CPkgFileSystem ReadHashTable PtrToStructure Fail");
					return false;
				}
				
				offset += Marshal.SizeOf(typeof(PkgHash));
				// Entries are appended in table order, so a list index matches the entry's
				// position in the stored table.
				m_aHash.Add(hash);
			}
			
			Marshal.FreeHGlobal(ptr);
			string str = string.Format("BEGIN DUMP HASH TABLE *******************\n");
			TRACE.WarningLn(str);
			for (int i = 0; i < hashCount; ++ i )
			{				
				// Each logged line holds the three key fields and the entry's blkIndex.
				string tmp = string.Format("ht[{0:d}]: name ={1:d}, name1 = {2:d}, name2 = {3:d}, blkIndex = {4:d}\n",
				                             i,
				                             m_aHash[i].key.name,
				                             m_aHash[i].key.name1,
				                             m_aHash[i].key.name2,
				                             m_aHash[i].blkIndex);
				TRACE.WarningLn(tmp);
			}
			string last = string.Format("END DUMP HASH TABLE *********************\n");
			TRACE.WarningLn(last);
			return true;
		}
		
		
		#endregion
	}
}
