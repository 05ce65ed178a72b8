/*
 * Loads a binary translation catalog and answers text lookups against it, returning the input
 * unchanged when no catalog is loaded or no entry matches. Construction runs Init, which reads the
 * catalog path from locale.ini under the application's full path, or falls back to a fixed file
 * name beside it, and then calls load. load parses a header, a table of per-entry index records
 * and two blocks of NUL-terminated message ids and message strings, each section checked against
 * the same four-byte marker, and sorts entries into three maps by flag bits. The getText overloads
 * and the gettext_* wrappers read those maps, and Release clears them so Init can run again.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;
namespace calrivio
{
    public class GettextCatalog : Singleton<GettextCatalog>
    {

        //-----------------------------
        //翻译完成（utf8->ucs2)mo map
        //-----------------------------
        private Dictionary<msg_item, string> m_utf8map;
        //-----------------------------
        //翻译完成(ucs2->ucs2) mo map
        //-----------------------------
        private Dictionary<msg_item, string> m_csvxml_map;

        //----------------------------
        //非 UTF-8 字符串的翻译资源索引
        //----------------------------
        private Dictionary<string, trans_item> m_ucs2map;

        //-----------
        //message id
        //-----------
        private byte[] m_msgid_buffer;

        //-----------
        //Mssage id索引列表
        //-----------
        private byte[] m_msgid_list;

        //-----------
        //Message Str
        //-----------
        private byte[] m_msgstr_buffer;

        //-----------
        //Message Str索引列表
        //-----------
        private byte[] m_msgstr_list;
        //-----------
        //资源已加载标置
        //-----------
        private bool m_initialised;
		/// <summary>
		/// Init sets this to the four UTF-8 bytes of "BCMO" read as a uint in machine byte order.
		/// load requires the header id and both section markers to equal it.
		/// </summary>
		uint MO_BOM = 0;
		/// <summary>
		/// Guards Init: once it is true, Init returns early until Release resets it. It is set even
		/// when no catalog file loads.
		/// </summary>
		bool m_bInit = false;
		/// <summary>
		/// Only Init sets this, and only when its load succeeds. While it is false, every lookup
		/// method returns its input unchanged.
		/// </summary>
		bool m_bHaveMo = false;
		// 构造函数
		public GettextCatalog ()
		{		
			TRACE.TraceLn("mo :mo");
			Init ();
		}

		~GettextCatalog()
		{
			m_utf8map.Clear();
			m_csvxml_map.Clear();
			foreach(KeyValuePair<string,trans_item> a in m_ucs2map)
			{
				trans_item Item;
				Item=a.Value;
				if (Item.need_delete)
				{
					Item.str=null;
				}
			}				
			m_ucs2map.Clear();
		}

		//释放资源
		public void Release()
		{
			TRACE.TraceLn("mo Release");
			// Clearing m_bInit lets a later Init rebuild the maps. Init also resets m_initialised,
			// so load reads the file again.
			m_bInit = false;
			m_utf8map.Clear();
			m_csvxml_map.Clear();
			foreach(KeyValuePair<string,trans_item> a in m_ucs2map)
			{
				trans_item Item;
				Item=a.Value;
				if (Item.need_delete)
				{
					Item.str=null;
				}
			}				
			m_ucs2map.Clear();
		}
		// 初始化
		public void Init()
		{
			TRACE.TraceLn("mo :Init");
			if (m_bInit ) {
				TRACE.ErrorLn("mo :m_bInit");
				return;
			}
			byte[] tem =System.Text.Encoding.UTF8.GetBytes( "BCMO");
			MO_BOM = BitConverter.ToUInt32(tem, 0);
			m_initialised = false;
			m_utf8map = new Dictionary<msg_item, string>();

			m_csvxml_map = new Dictionary<msg_item, string>();
			m_ucs2map = new Dictionary<string, trans_item>();
			// The directory from CPath's full path serves both for locale.ini and for the fallback
			// catalog file.
			CPath path = new CPath ("", true);
			CPath.ToggleFullPath(ref  path);
			string strPath = path.str;
		
			strPath = string.Format("{0}/{1}.ini", strPath , "locale");
			INIParser ini = new INIParser();
			ini.Open(strPath);
			string szMoPath = ini.ReadValue("Intl", "mofile", "");
		
			// An empty or missing Intl/mofile value falls back to a fixed file name in the same
			// directory. If that file is absent too, no catalog is loaded and lookups stay
			// pass-through.
			if (string.IsNullOrEmpty(szMoPath))
			{
				szMoPath = string.Format("{0}/{1}", path.str,"888888");
				TRACE.TraceLn("Load mo file :szMoPath=" + szMoPath );
				//mo配置为空代表正常简体
				if (!File.Exists(szMoPath))
				{
					TRACE.ErrorLn("Load mo file fail: File Not Exists;szMoPath=" + szMoPath);
                    szMoPath = string.Empty;
				}
			}
		
			if (!string.IsNullOrEmpty(szMoPath))
			{
				if (load(szMoPath))
				{
					TRACE.TraceLn("Load mo file successed: " + szMoPath );
					m_bHaveMo = true;
				}
				else
				{
					TRACE.ErrorLn("Load mo file fail: " + szMoPath);
				}

			}		
			// This is set whether or not load succeeded, so another Init call does not retry a
			// failed load.
			m_bInit = true;
		}


		public bool load(string mofile)
		{
			// Once a catalog has loaded, later calls, including those through init_intl, return
			// true without reading the new file.
			if (m_initialised) {
				return true;
			}
			uint nRead;
			nRead=0;
			if (!File.Exists(mofile)){
				return false;
			}
			FileStream f;//文件流
			f=new FileStream(mofile, FileMode.Open, FileAccess.Read, FileShare.Read);

			if (f == null) {
                TRACE.ErrorLn("Open mofile failed: " + mofile);
                f.Dispose();
				return false;
			}

			//-------------
			//读取HEAD数据
			//-------------
			mo_header_t mo_header = new mo_header_t();
			// Read<T> returns the number of bytes read, and only zero or less counts as failure,
			// so a short header is still checked below with its missing bytes left zero. The
			// header must carry the marker id and an entry count from 1 to 0x00fffffe.
			if(Read(f,ref mo_header)<=0)
			{
				f.Dispose();
				
				return false;
			}

			//-------------
			//检查HEAD数据
			//-------------
			if (mo_header.id != MO_BOM || mo_header.num == 0 ||
				mo_header.num >= 0x00ffffff) {
				TRACE.ErrorLn ("Invalid mo header: " + mofile);
                f.Dispose();
				return false;
			}

			//---------------
			//读取索引列表数据
			//---------------
			mo_node_info_t[] mo_node_info_list= new mo_node_info_t[mo_header.num];
			if (mo_node_info_list==null)
			{
			    f.Dispose();
				return false;
			}
			// Each index record is a packed 9-byte mo_node_info_t: one flag byte, then two offsets
			// into the id and string blocks.
			for(int i=0;i<mo_header.num;i++)
			{
				if(Read(f,ref mo_node_info_list[i] )<=0)
                {
                    f.Dispose();
                    return false;
                }
			}

			//----------
			//读取BOM标记
			//----------
			nRead=0;
			// The same marker must separate the index table from the id block and, further down,
			// the id block from the string block.
			if (Read (f,ref  nRead) <= 0 || nRead != MO_BOM) {
			    f.Dispose();
				return false;
			}


			//-----------------
			//读取MsgId资源数据
			//-----------------
			byte[] msgid=new byte[mo_header.msgid_size + 4];
			byte[] msgid_list=new byte[mo_header.msgid_size];
			// The id block holds msgid_size bytes of NUL-terminated UTF-8 strings, which the
			// records' msgid_offset values point into.
			if (f.Read(msgid_list, 0, (int)mo_header.msgid_size) <= 0) {
                
                f.Dispose();
				return false;
			}
			
			//-----------
			//读取BOM标记
			//-----------
			if (Read (f, ref  nRead) <= 0 || nRead != MO_BOM) {
                f.Dispose();
                return false;
			}

			byte[] msgstr=new byte[mo_header.msgstr_size+4];
			byte[] msgstr_list=new byte[mo_header.msgstr_size];
			// The string block is read the same way and is addressed by msgstr_offset. The stream
			// is disposed once this block is read.
			if (f.Read(msgstr_list, 0, (int)mo_header.msgstr_size) <= 0) {
                f.Dispose();
				return false;
			}
			f.Dispose();

			//-------------
			//清理索引数据
			//-------------
			m_msgid_buffer=msgid;
			m_msgid_list=msgid_list;
			m_msgstr_buffer=msgstr;
			m_msgstr_list=msgstr_list;
			//-----------
			//清理索引map
			//-----------
			m_utf8map.Clear();
            //---------
            //创建索引表
            //---------
			for (uint i = 0; i < mo_header.num; i++) {

				// A record can land in more than one map: flag 1 or 0x40 puts it in m_ucs2map
				// keyed by the id string, flag 2 in m_utf8map, and flag 4 or 8 in m_csvxml_map,
				// the last two keyed by msg_item. Any zero-length id or string makes load return
				// false with m_initialised left false.
				mo_node_info_t mo_node_info = mo_node_info_list[i];
                
                //------------
				//UTF-8-STRING
				//------------
				if (((mo_node_info.flags & 1 ) == 1 ) || (mo_node_info.flags & 0x40) == 0x40) {

					//------------------
					//让我们做映射匹配吧
					//------------------
					int index = (int)(mo_node_info.msgstr_offset);
					// StrLen counts bytes up to the next NUL, so the UTF-8 decode never takes in
					// the terminator.
					int nLen = StrLen (m_msgstr_list, index);
					if (nLen <= 0) {
						TRACE.ErrorLn ("mo load:nLen<=0");
						return false;
					}
					string msgstr2 = System.Text.Encoding.UTF8.GetString (m_msgstr_list, index, nLen);

				    index = (int)(mo_node_info.msgid_offset);
					nLen = StrLen (m_msgid_list, (int)(mo_node_info.msgid_offset));
					if (nLen <= 0) {
						TRACE.ErrorLn ("mo load:nLen<=0" + " szStr=" + msgstr2);
						return false;
					}
					string msgid2=System.Text.Encoding.UTF8.GetString(m_msgid_list,index,nLen);
					trans_item trans_item;
					trans_item.need_delete = false;
					trans_item.str = msgstr2;

					// Entries from the file carry need_delete false. A duplicate id overwrites the
					// earlier entry.
					m_ucs2map[msgid2]=trans_item;

				}


				//------------
				//UTF-8-INFO
				//------------
				if ((mo_node_info.flags & 2) == 2) {

					//------------------
					//让我们做映射匹配吧
					//------------------
					int index = (int)(mo_node_info.msgid_offset);
					int nLen = StrLen(m_msgid_list, (int)(mo_node_info.msgid_offset));
					if (nLen <= 0) {
						TRACE.ErrorLn ("mo load:nLen<=0");
						return false;
					}


					string msgid2 = System.Text.Encoding.UTF8.GetString (m_msgid_list,index,nLen);

					index = (int)(mo_node_info.msgstr_offset);
					nLen = StrLen (m_msgstr_list, index);
					if (nLen <= 0) {
						TRACE.ErrorLn ("mo load:nLen<=0" + " szStr=" + msgid2);
						return false;
					}

					string msgstr2 =  System.Text.Encoding.UTF8.GetString (m_msgstr_list, index, nLen);
					msg_item item;
					item.str = msgid2;
					// len is the decoded string's char count, not its UTF-8 byte count, and a
					// lookup must pass the same value to match. For example, an id "Über" stored
					// from 5 UTF-8 bytes gets len 4.
					item.len = item.str.Length;
					
					m_utf8map[item]= msgstr2;
				}

				//------------
				//##CSV##,##XML##
				//------------
				if ((mo_node_info.flags & 4) == 4 || (mo_node_info.flags & 8) == 8 ) {

					//------------------
					//让我们做映射匹配吧
					//------------------
					int index = (int)(mo_node_info.msgid_offset);
					int nLen = StrLen(m_msgid_list, (int)(mo_node_info.msgid_offset));
					if (nLen <= 0) {
						TRACE.ErrorLn( "mo load:nLen<=0" );
						return false;
					}
					string msgid2 =System.Text.Encoding.UTF8.GetString (m_msgid_list,index,nLen);

					index = (int)(mo_node_info.msgstr_offset);
					nLen = StrLen (m_msgstr_list, index);
					if (nLen <= 0)
					{
						TRACE.ErrorLn ("mo load:nLen<=0" + " szStr=" + msgid2);
						return false;
					}

					string msgstr2 =System.Text.Encoding.UTF8.GetString (m_msgstr_list, index, nLen);

					msg_item item;
					item.str = msgid2;
					item.len = item.str.Length;
					
					m_csvxml_map[item]= msgstr2;
				}
			}
			// Setting this on success is what makes later load calls return early.
			m_initialised = true;
			return true;
		}

		public void Printf(uint type, string strDes = "")
		{
			if (!m_bHaveMo) {
				return;
			}
            // Type 0x40 dumps m_ucs2map, type 2 dumps m_utf8map and any other type dumps
            // m_csvxml_map. An empty strDes prints every entry; otherwise only keys containing
            // strDes are printed. All output goes through the error trace.
            switch (type)
            {
                case (uint)(0x40):
                    using( Dictionary<string, trans_item>.Enumerator mID= m_ucs2map.GetEnumerator())
                    {
                        while (mID.MoveNext())
                        {
                            if (strDes == "" || mID.Current.Key.IndexOf(strDes) >= 0)
                            {
                                TRACE.ErrorLn(mID.Current.Key + " " + mID.Current.Value.str);
                            }
                        }
                    }
                    
                return;
                default:
                    Dictionary<msg_item, string> au = (type == (uint)(2))? m_utf8map : m_csvxml_map;
                    if (!(au.Count>0))
                    {
                        return;
                    }
                using (Dictionary<msg_item, string>.Enumerator mID = au.GetEnumerator())
                {
                    while (mID.MoveNext())
                    {
                        if (strDes == "" || mID.Current.Key.str.IndexOf(strDes) >= 0)
                        {
                            TRACE.ErrorLn(mID.Current.Key.str + " " + mID.Current.Key.len + " " + mID.Current.Value);
                        }
                   
                        
                    }
                }            
              return;
            }
        }


	// 获取文本内容
     public string getText(string utf8_str, int utf8_len, uint type)
		{
			// A lookup matches on both text and length, because msg_item has no custom equality
			// and the default struct comparison needs both str and len to equal the stored pair.
			// Type 2 uses m_utf8map and any other type uses m_csvxml_map.
			if (!m_bHaveMo)
			{
				return utf8_str;
			}
			if (string.IsNullOrEmpty(utf8_str))
			{
				return utf8_str;
			}
			//--------------
			//check utf8 flag
			//--------------
			Dictionary<msg_item, string> ar = (type == 2) ? m_utf8map :
			m_csvxml_map;
			
			if (!(ar.Count>0))
			{
				return utf8_str;
			}
			// Example: with ("Save", 4) stored, a call with len 4 returns the translation, while a
			// call with len 5 misses and returns "Save" unchanged.
			var item = new msg_item { str = utf8_str, len = utf8_len };
			string res;
			
			if (ar.TryGetValue(item, out res )){
				return res;
			}

			return utf8_str;
		}
		public string getText(string ucs2_str)
		{
			if (!m_bHaveMo)
			{
				return ucs2_str;
			}
			if (string.IsNullOrEmpty(ucs2_str))
			{
				return ucs2_str;
			}

			trans_item res;

			if (m_ucs2map.TryGetValue(ucs2_str,out res) ) 
			{
                
				return res.str;
			}

			// On a miss the input is stored as its own translation with need_delete true, so the
			// next lookup of the same text finds it. The map grows by one entry for each distinct
			// untranslated string.
			string res2 = (ucs2_str);
			trans_item item;
			item.need_delete = true;
			item.str = res2;
			m_ucs2map[ucs2_str]= item;

			return res2;
		}

		// 类模块初始化方法
		public bool init_intl(string mo_path, string text_domain)
		{
			// Builds the path mo_path\text_domain.mo, so ("lang", "app") gives lang\app.mo. It
			// does not set m_bHaveMo, so the lookup methods stay pass-through unless Init's own
			// load succeeded.
			if (string.IsNullOrEmpty(mo_path) || string.IsNullOrEmpty(text_domain))
			{
				return false;
			}
			string moFile=mo_path+"\\"+text_domain+".mo";
			if (!load(moFile))
				return false;

			return true;
		}

		// 文本翻译
		public string gettext_utf8(string utf8_msgid, int utf8_len, uint msgType)
		{
			if (!m_bHaveMo)
			{
				return utf8_msgid;
			}
			if (string.IsNullOrEmpty(utf8_msgid))
			{
				return utf8_msgid;
			}
			// int.MaxValue means "use the string's own length": ("OK", int.MaxValue, 2) looks up
			// the key ("OK", 2).
			return getText(utf8_msgid, utf8_len == int.MaxValue ? utf8_msgid.Length : utf8_len, msgType);
		}
		public string gettext_ucs2(string ucs2_msgid)
		{
			if (!m_bHaveMo)
			{
				return ucs2_msgid;
			}
			if (string.IsNullOrEmpty(ucs2_msgid))
			{
				return ucs2_msgid;
			}
			return getText(ucs2_msgid);
		}

		//读取文件头
		private int Read<T>(FileStream fs, ref T sValue)
		{
			//---------------------------
			//结构大小
			//----------------------------
			int size = Marshal.SizeOf (typeof(T));
			// Marshal.SizeOf gives the unmanaged size: 32 for mo_header_t, 9 for the packed
			// mo_node_info_t and 4 for uint.
			if(size == 0)
			{
				return 0;
			}

			object obj = null;  
			IntPtr allocIntPtr = Marshal.AllocHGlobal(size);

			byte[] sBytes = new byte[size];
			// A short read leaves the tail of sBytes zero, and the struct is still built from it.
			// The return value is the real byte count, which is 0 at end of stream.
			int nRead = fs.Read(sBytes, 0, size);

			try
			{

				Marshal.Copy(sBytes, 0, allocIntPtr, size);
				obj = Marshal.PtrToStructure(allocIntPtr, typeof(T));
			}
			finally
			{
				Marshal.FreeHGlobal(allocIntPtr);

			}
			if(obj!=null)
			{
				sValue = (T)obj;
			}
			return nRead;
		}
		///<summary>
		///判断及获取unsigned char 数组长度
		///</summary>
		///<param name="Buff">要判断的unsigned char 数组</param>
		///<param name="nOffset">判断的开始位置</param>
		///<returns>返回值为nOffset偏移后的字符串长度</returns>
		private int StrLen (byte[] Buff, int nOffset)
		{
			int iLen = 0;
			// Counts bytes from nOffset up to the first NUL or the end of the buffer. For
			// {65,66,0,67}, offset 0 gives 2, offset 3 gives 1, and offset 4 or more gives 0.
			if(nOffset >= Buff.Length)
			{
				   return iLen; 
			}

			for (int i = nOffset; i < Buff.Length; i++)
			{
				if (Buff [i] == 0)
				{
					break;
				}
				iLen++;
			}
			return iLen;
		}


		//头部结构
		public struct mo_header_t
		{
			/// <summary>
			/// Eight uints in the default sequential layout, so Read&lt;T&gt; consumes 32 bytes for
			/// the header.
			/// </summary>
			public uint  id;/*标识*/
			public  uint ver;/*版本*/
			public uint type;/*编码类型*/
			public uint num;/*编码条目个数*/
			public uint msgid_size;/*id总长度*/
			public uint msgstr_size;/*str总长度*/
			public uint reserve1;
			public uint reserve2;
		}



		//mo索引结构
		[StructLayout(LayoutKind.Sequential,Pack=1,CharSet=CharSet.Unicode)]
		public struct mo_node_info_t
		{
			/// <summary>
			/// Pack=1 keeps each record at 9 bytes with no padding after this flag byte.
			/// </summary>
			public byte flags;/*可用数据范围*/
			
			public uint msgid_offset;/*msgid的索引*/
			
			public uint msgstr_offset;/*msgstr的索引*/
			

		}

		/// <summary>
		/// Used as a dictionary key. Because equality compares both fields, a lookup must supply
		/// the same len that load stored.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1,CharSet=CharSet.Unicode)]
        public struct msg_item
        {
            public string str;
            public int len;//字符串长度，用于快速验证
        }

		public struct trans_item
		{
			/// <summary>
			/// True for entries that getText(string) adds for untranslated input, and false for
			/// entries loaded from the file.
			/// </summary>
			public bool need_delete;


			public string str;
		}
	}




}
